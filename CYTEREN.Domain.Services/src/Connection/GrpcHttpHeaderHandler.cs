using System.Net;
using System.Net.Http.Headers;
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Connection;

public class GrpcHttpHeaderHandler : DelegatingHandler
{
    /// <summary>
    /// Kept as a function so each request reads the current token.
    /// </summary>
    private Func<string> _accessTokenProvider;
    
    public GrpcHttpHeaderHandler(Func<string> accessTokenProvider)
    {
        _accessTokenProvider = accessTokenProvider;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Acquire Bearer token. AccessTokenProvider needs to be aquired for every request since it
        // can provider a new token per request and can change overtime.
        var accessToken = _accessTokenProvider();

        // Add Bearer token
        if (!string.IsNullOrEmpty(accessToken))
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

        // Deal with different User-Agents, needed for dynamic password authentication
        request.Headers.Remove("User-Agent");
        // The existing User-Agent is removed first because adding would otherwise append a second
        // value.
        request.Headers.TryAddWithoutValidation("User-Agent", HttpClientFactoryService.UserAgent);

        try
        {
            // Send request and receive response
            return await base.SendAsync(request, cancellationToken);
        }
        catch (OperationCanceledException _)
        {
            // A cancelled request is passed on to the caller, so
            // callers can tell it apart from success.
            throw;
        }
    }
}
