/*
 * Values are explicit: StartTime is 3 and Duration is 4, and no member is 2.
 */
namespace CYTEREN.Domain.Services.Journal.Models
{
    public enum OneHubJournalOrderBy
    {
        Unspecified = 0,

        Id = 1,

        StartTime = 3,

        Duration = 4
    }
}
