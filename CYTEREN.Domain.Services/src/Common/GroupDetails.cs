/*
 * Pairs a group with its presence state; Id reads straight through to Group.Id.
 */
using CYTEREN.Domain.Services.Group.Models;
using CYTEREN.Domain.Services.Presence.Models;

namespace CYTEREN.Domain.Services.Common;

public record GroupDetails(OneHubGroup Group, OneHubGroupPresenceState PresenceState)
{
    public string Id => Group.Id;
}
