/*
 * No member is zero, so default(OneHubRedirectTargetType) names no member.
 */
namespace CYTEREN.Domain.Services.Redirect.Models
{
    public enum OneHubRedirectTargetType
    {
        PhoneNumber = 1,

        Mailbox = 2
    }
}
