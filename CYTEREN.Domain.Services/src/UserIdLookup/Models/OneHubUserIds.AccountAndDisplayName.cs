/*
 * The account, display name and optional internal id for one user, fixed after construction.
 */
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.UserIdLookup.Models
{
    public class OneHubUserIds(OneHubUserId? internalId, string account, string displayName)
    {
        public OneHubUserId? InternalId { get; } = internalId;

        public string? Account { get; } = account;

        public string? DisplayName { get; } = displayName;
    }
}
