/*
 * Reads and edits the call journal and streams its changes: new entries, comment updates,
 * called-back updates and deletions.
 */
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Journal.Models;

namespace CYTEREN.Domain.Services.Journal
{
    public interface IOneHubJournalService : IOneHubService
    {
        IObservable<OneHubJournalEntry> JournalEntryCreated { get; }

        IObservable<OneHubJournalComment> JournalEntryCommentUpdated { get; }

        IObservable<OneHubJournalCalledBack> JournalEntryCalledBackUpdated { get; }

        /// <summary>
        /// A deletion emits only a string, not a whole entry.
        /// </summary>
        IObservable<string> JournalEntryDeleted { get; }

        /// <summary>
        /// One query takes a start and end time, direction, answer type, search term, ordering,
        /// group, and limit and offset for paging.
        /// </summary>
        Task<List<OneHubJournalEntry>> GetJournalAsync(DateTime filterFrom, DateTime filterUntil,
            OneHubCallDirection callDirection, OneHubJournalEntryAnswerType entryAnswerType, string searchTerm,
            OneHubJournalOrderBy orderBy, OneHubOrderDirection orderDirection, string groupId, int limit, int offset);

        Task DeleteJournalEntryAsync(string id);

        Task EditJournalEntryCommentAsync(string id, string comment);

        Task ClearJournalEntryCommentAsync(string id);

        Task ToggleJournalEntryCalledBackAsync(string id, bool calledBack);
    }
}
