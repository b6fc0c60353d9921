/*
 * User is 0, so default(PresenceTarget) is User.
 */
namespace CYTEREN.Domain.Services.Presence.Models
{
    public enum PresenceTarget
    {
        User = 0,

        Group = 1
    }
}
