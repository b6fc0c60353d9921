/*
 * Unspecified is 0 and so is the default sort key.
 */
namespace CYTEREN.Domain.Services.User.Models
{
    public enum OneHubUserOrderBy
    {
        Unspecified = 0,

        FirstName = 1,

        LastName = 2
    }
}
