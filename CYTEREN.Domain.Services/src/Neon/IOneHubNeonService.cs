/*
 * Fetches a token asynchronously; the result may be null.
 */
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Neon
{
    public interface IOneHubNeonService : IOneHubService
    {
        Task<string?> GetTokenAsync();
    }
}
