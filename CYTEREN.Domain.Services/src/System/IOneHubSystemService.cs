/*
 * Exposes the server's version and web server config, streams global line config changes, and
 * fetches the OAuth config asynchronously.
 */
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.System.Models;

namespace CYTEREN.Domain.Services.System
{
    public interface IOneHubSystemService : IOneHubService
    {
        IObservable<OneHubGlobalLineConfig> GlobalLineConfigChanged { get; }

        Version ServerVersion { get; }

        OneHubWebServerConfig WebServerConfig { get; }

        Task<OneHubOAuthConfig> GetOAuthConfigAsync();
    }
}
