using System.Net.Http;

namespace CYTEREN.Domain.Services.Common;

/// <summary>
/// Implementers expose the User-Agent as a static member, so it can be read without an instance.
/// </summary>
public interface IHttpClientFactoryService
{
    public static virtual string UserAgent => HttpClientFactoryService.UserAgent;
    
    /// <summary>
    /// Create a HttpClient instance.
    /// </summary>
    HttpClient CreateHttpClient(int timeoutSeconds = 100, bool enableLogging = false);

    /// <summary>
    /// Create a HttpClient instance with a custom message handler.
    /// </summary>
    HttpClient CreateHttpClient(DelegatingHandler delegatingHandler, int timeoutSeconds = 100, bool enableLogging = false);
}
