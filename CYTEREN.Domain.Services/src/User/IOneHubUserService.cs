/*
 * Gets users by id, by list or by search, caches a user, resolves names and fetches avatars.
 */
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.User.Models;

namespace CYTEREN.Domain.Services.User
{
    public interface IOneHubUserService : IOneHubService
    {
        OneHubUser CacheUser(OneHubUser user);

        string TryResolveUserName(string userId);

        Task<OneHubUser?> GetUserAsync(string userId);

        /// <summary>
        /// All parameters are optional; a bare call uses Unspecified ordering and direction, with
        /// limit and offset at 0.
        /// </summary>
        Task<List<OneHubUser>> GetUsersAsync(
            OneHubUserOrderBy orderBy = OneHubUserOrderBy.Unspecified,
            OneHubOrderDirection orderDirection = OneHubOrderDirection.Unspecified,
            int limit = 0,
            int offset = 0);

        Task<List<OneHubUser>> SearchUsersAsync(string searchTerm, params OneHubUserSearchType[] userSearchTypes);

        /// <summary>
        /// The avatar bytes may be null.
        /// </summary>
        Task<byte[]?> GetAvatarAsync(string userId);
    }
}
