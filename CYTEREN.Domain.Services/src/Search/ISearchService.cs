/*
 * Runs a search tagged with a search id, streams results as change sets, and signals completion
 * with a string.
 */
using DynamicData;
using CYTEREN.Domain.Services.Search.Models;

namespace CYTEREN.Domain.Services.Search
{
    public interface ISearchService : IDisposable
    {
        IObservable<string> SearchFinished { get; }

        IObservable<IChangeSet<SearchResult>> SearchResults();

        /// <summary>
        /// Groups are left out and Outlook is included unless the caller says otherwise.
        /// </summary>
        void Search(string searchTerm, string searchId, bool includeGroups = false, bool includeOutlook = true);
    }
}
