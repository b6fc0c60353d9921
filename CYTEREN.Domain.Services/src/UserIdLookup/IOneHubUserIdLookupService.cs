/*
 * Resolves an account id, a user id or an internal user id to the same set of ids; each result is
 * nullable.
 */
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.UserIdLookup.Models;

namespace CYTEREN.Domain.Services.UserIdLookup
{
    public interface IOneHubUserIdLookupService : IOneHubService
    {
        Task<OneHubUserIds?> GetUserIdsFromAccountId(string accountId);

        Task<OneHubUserIds?> GetUserIdsFromUserId(string userId);

        Task<OneHubUserIds?> GetUserIdsFromOneHubUserId(string oneHubUserId);
    }
}
