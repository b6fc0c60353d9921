/*
 * Unspecified is 0, so an unset value is Unspecified.
 */
namespace CYTEREN.Domain.Services.Journal.Models
{
    public enum OneHubJournalEntryAnswerType
    {
        Unspecified = 0,

        Answered = 1,

        Missed = 2
    }
}
