/*
 * Handles group memberships, logging on to and off groups, and group lookup by search, id or name.
 */
using DynamicData;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Group.Models;

namespace CYTEREN.Domain.Services.Group
{
    public interface IOneHubGroupService : IOneHubService
    {
        /// <summary>
        /// Emits the whole membership list on each change, while Connect yields DynamicData change
        /// sets instead.
        /// </summary>
        IObservable<List<OneHubGroupMembership>> GroupMembershipsChanged { get; }

        IObservable<IChangeSet<OneHubGroupMembership>> Connect();

        Task LogOnAsync(string groupId);

        Task LogOffAsync(string groupId);

        Task<List<OneHubGroupMembership>> GetGroupMembershipsAsync();

        Task<List<OneHubGroup>> SearchGroupsAsync(string searchTerm,
            params OneHubGroupSearchType[] groupSearchTypes);

        /// <summary>
        /// Synchronous, with a non-nullable string result, unlike GetGroupNameAsync, whose result
        /// can be null.
        /// </summary>
        string TryResolveGroupName(string groupId);

        Task<OneHubGroup?> GetGroupAsync(string groupId);

        Task<string?> GetGroupNameAsync(string groupId);
    }
}
