/*
 * No member is zero, so default(OneHubUserSearchType) names no member.
 */
namespace CYTEREN.Domain.Services.User.Models
{
    public enum OneHubUserSearchType
    {
        Name = 1,

        Email = 2,

        PhoneNumber = 3,

        ChatId = 4,

        UserId = 5
    }
}
