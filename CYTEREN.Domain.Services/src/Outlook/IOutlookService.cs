/*
 * Connects to an Outlook account through Microsoft Graph, caches contact folders, searches
 * contacts and resolves numbers to names.
 */
using DynamicData;
using Microsoft.Graph.Models;
using CYTEREN.Domain.Services.Outlook.Models;

namespace CYTEREN.Domain.Services.Outlook
{
    public interface IOutlookService : IDisposable
    {
        IObservable<bool> IsConnectedChanged { get; }

        /// <summary>
        /// Paired with CacheContactsAsync, this streams a bool tied to the caching step.
        /// </summary>
        IObservable<bool> IsCachingFinishedChanged { get; }

        string ConnectedUsername { get; }

        bool IsConnected { get; }

        IObservable<IChangeSet<ContactFolderEx>> CachedContactFolders();

        Task<bool> TryConnectAsync();

        Task<bool> TryDisconnectAsync();

        Task CacheContactsAsync();

        /// <summary>
        /// Fully qualified to Graph's Contact type, and the search can be cancelled through the
        /// token.
        /// </summary>
        Task<List<Microsoft.Graph.Models.Contact>> SearchContactsAsync(string searchTerm, CancellationToken cancellationToken);

        string ResolveNumberToName(string number);

        void UpdatePreferredContactFolders(List<string> preferredContactFolderIds);
    }
}
