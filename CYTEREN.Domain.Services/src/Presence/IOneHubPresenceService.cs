/*
 * Subscribes to and unsubscribes from user and group presence, streams presence changes, and reads
 * always-redirects and telephony details.
 */
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Presence.Models;
using CYTEREN.Domain.Services.Redirect.Models;

namespace CYTEREN.Domain.Services.Presence
{
    public interface IOneHubPresenceService : IOneHubService
    {
        IObservable<OneHubUserPresenceState> UserPresenceStateChanged { get; }

        IObservable<OneHubGroupPresenceState> GroupPresenceStateChanged { get; }

        /// <summary>
        /// The user call returns a non-null state, while the group call may return null; the list
        /// forms take many ids at once.
        /// </summary>
        Task<OneHubUserPresenceState> SubscribeUserPresenceStateAsync(string userId);

        Task<OneHubGroupPresenceState?> SubscribeGroupPresenceStateAsync(string groupId);

        Task<List<OneHubUserPresenceState>> SubscribeUserPresenceStatesAsync(List<string> userIds);

        Task<List<OneHubGroupPresenceState>> SubscribeGroupPresenceStatesAsync(List<string> groupIds);

        /// <summary>
        /// params lets callers pass any number of ids, including none.
        /// </summary>
        Task UnsubscribeUserPresenceStatesAsync(params string[] userIds);

        Task UnsubscribeGroupPresenceStatesAsync(params string[] groupIds);

        /// <summary>
        /// PresenceTarget tells whether targetId is a user id or a group id.
        /// </summary>
        Task<List<OneHubRedirect>> GetAlwaysRedirects(string targetId,
            PresenceTarget presenceTarget);

        Task<List<OneHubTelephonyDetail>> GetTelephonyDetails(string targetId, 
            PresenceTarget presenceTarget);
    }
}
