/*
 * No member is zero, so default(OneHubGroupSearchType) names no member.
 */
namespace CYTEREN.Domain.Services.Group.Models
{
    public enum OneHubGroupSearchType
    {
        Name = 1,

        PhoneNumber = 2
    }
}
