using CYTEREN.Domain.Services.Common;
using Newtonsoft.Json.Linq;

namespace CYTEREN.Domain.Services.Authentication.Models;

/// <summary>
/// Reads the sign-in configuration the server publishes at its authority: the OpenID discovery
/// document (token and revocation endpoints) with the server's own entries (edge node id, password
/// change page, gRPC address, web view address).
/// </summary>
public class OAuthConfigReader(IHttpClientFactoryService httpClientFactoryService)
{
    private const string DiscoveryPath = ".well-known/openid-configuration";

    public string? TokenEndpoint { get; private set; }

    public string? RevocationEndpoint { get; private set; }

    public string? EdgeNodeId { get; private set; }

    public string? PasswordChangeUrl { get; private set; }

    public string? GrpcEndpointUrl { get; private set; }

    public string? WebViewBaseUrl { get; private set; }

    /// <summary>
    /// A configuration was read that names a token endpoint.
    /// </summary>
    public bool HasValidConfig => !string.IsNullOrEmpty(TokenEndpoint);

    /// <summary>
    /// Reads the configuration of the authority (e.g. "https://host:port/"); on failure the code tells
    /// why and the previous configuration is cleared.
    /// </summary>
    public async Task<ConnectionStateCode> ReadOAuthConfiguration(string authority, CancellationToken cancellationToken)
    {
        Clear();
        try
        {
            using var httpClient = httpClientFactoryService.CreateHttpClient(30, false);
            using var response = await httpClient.GetAsync(new Uri(new Uri(authority), DiscoveryPath), cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                return response.StatusCode.ToConnectionStateCode();
            }

            var configuration = JObject.Parse(await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false));
            TokenEndpoint = (string?)configuration["token_endpoint"];
            RevocationEndpoint = (string?)configuration["revocation_endpoint"];
            EdgeNodeId = (string?)configuration["edge_node_id"];
            PasswordChangeUrl = (string?)configuration["password_change_url"];
            GrpcEndpointUrl = (string?)configuration["grpc_endpoint"];
            WebViewBaseUrl = (string?)configuration["webview_base_url"];
            return ConnectionStateCode.Ok;
        }
        catch (HttpRequestException ex)
        {
            return ex.HttpRequestError.ToConnectionStateCode();
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            return ConnectionStateCode.Cancelled;
        }
        catch (OperationCanceledException)
        {
            return ConnectionStateCode.Timeout;
        }
        catch (Newtonsoft.Json.JsonException)
        {
            return ConnectionStateCode.NotFound;
        }
    }

    public void Clear()
    {
        TokenEndpoint = null;
        RevocationEndpoint = null;
        EdgeNodeId = null;
        PasswordChangeUrl = null;
        GrpcEndpointUrl = null;
        WebViewBaseUrl = null;
    }
}
