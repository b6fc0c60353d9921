/*
 * Serves call list entries as two DynamicData streams, all entries and redials, plus a synchronous
 * Items view. Load applies a filter and can force a reload.
 */
using DynamicData;
using CYTEREN.Domain.Services.Journal.Models;

namespace CYTEREN.Domain.Services.Journal
{
    public interface ICallListService : IDisposable
    {
        IObservable<IChangeSet<OneHubJournalEntry>> Connect();

        IEnumerable<OneHubJournalEntry> Items { get; }

        IObservable<IChangeSet<OneHubJournalEntry>> ConnectRedials();

        void Load(CallListFilter listFilter, bool reload);

        Task DeleteEntryAsync(string callId);
    }
}
