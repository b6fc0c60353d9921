/*
 * Sort keys for redirects; Unspecified is 0 and so is the default value.
 */
namespace CYTEREN.Domain.Services.Redirect.Models
{
    public enum OneHubRedirectOrderBy
    {
        Unspecified = 0,

        Type = 1,

        CalledNumber = 2,

        GroupId = 3,

        Enabled = 4,

        DestinationType = 5
    }
}
