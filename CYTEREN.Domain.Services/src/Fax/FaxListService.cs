/*
 * Keeps a filtered list of fax entries in step with a fax service. GetEntriesAsync loads a page
 * from the server for the current filter. The service's created, moved and deleted events are each
 * handed to the base class's Enqueue, so every list change from an event runs as a queued task. A
 * new entry only reaches the list when it matches the active folder, group and time range and also
 * passes the base class check. The three event subscriptions share one CompositeDisposable, which
 * is released in Dispose.
 */
using DynamicData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using CYTEREN.Domain.Services.Fax.Models;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Fax
{
    public class FaxListService : Common.ListService<OneHubFaxEntry, FaxListFilter>, IFaxListService
    {
        private readonly IOneHubFaxService _oneHubFaxService;
        private bool _disposed;
        /// <summary>
        /// Set once in the constructor: all folders, last seven days, all groups, newest first.
        /// </summary>
        protected override FaxListFilter DefaultFilter { get; }
        protected override string Permission => "fax";

        /// <summary>
        /// Holds the three fax event subscriptions so that Dispose(true) can end them together.
        /// </summary>
        private readonly CompositeDisposable _cleanUp = new();

        /// <summary>
        /// The service may be passed as null and is run through ValidateUtils.EnsureService before
        /// any subscription is made on it.
        /// </summary>
        public FaxListService(IOneHubFaxService oneHubFaxService = null)
            : base(null, null)
        {
            // Assigned services
            _oneHubFaxService = ValidateUtils.EnsureService(oneHubFaxService);

            //Set up fax filter defaults
            DefaultFilter = new(FaxFolder.All, Common.TimeFilter.LastSeven, Group.Models.GroupFilter.All,
                Common.ListSort.Newest);

            // Subscribe to fax events
            _oneHubFaxService.FaxEntryCreated.Subscribe(OnFaxEntryCreated).DisposeWith(_cleanUp);
            _oneHubFaxService.FaxEntryMoved.Subscribe(OnFaxEntryMoved).DisposeWith(_cleanUp);
            _oneHubFaxService.FaxEntryDeleted.Subscribe(OnFaxEntryDeleted).DisposeWith(_cleanUp);
        }

        /// <summary>
        /// Turns the UI folder into a server folder before fetching. Incoming maps to New, and the
        /// server keeps Old and New apart, so that case makes two calls with the same RequestCount
        /// and StartOffset. The Old entries are added ahead of the New ones, so with RequestCount
        /// 20 the result can hold two batches of 20.
        /// </summary>
        protected override async Task<List<OneHubFaxEntry>> GetEntriesAsync()
        {
            List<OneHubFaxEntry> faxEntries = [];

            var faxFolder = ConvertFaxFolder(ListFilter?.FaxFolder);

            if (faxFolder == OneHubFaxFolder.New)
            {
                // Request old fax entries also
                faxEntries.AddRange(await _oneHubFaxService.GetFaxesAsync(
                    ListFilter.StartDate, ListFilter.EndDate, OneHubFaxFolder.Old, ListFilter.SortBy,
                    ListFilter.OrderDirection, ListFilter.GroupId, ListFilter.RequestCount, StartOffset));
            }

            // Get fax list 
            faxEntries.AddRange(await _oneHubFaxService.GetFaxesAsync(
                ListFilter.StartDate, ListFilter.EndDate, faxFolder, ListFilter.SortBy,
                ListFilter.OrderDirection, ListFilter.GroupId, ListFilter.RequestCount, StartOffset));

            return faxEntries;
        }

        /// <summary>
        /// Exposes the base class list contents directly.
        /// </summary>
        public IEnumerable<OneHubFaxEntry> Items => List.Items;

        /// <summary>
        /// Only asks the server to delete. The local entry is removed by OnFaxEntryDeleted when the
        /// service raises FaxEntryDeleted.
        /// </summary>
        public async Task DeleteEntryAsync(string faxId)
        {
            await _oneHubFaxService.DeleteFaxEntryAsync(faxId);
        }

        /// <summary>
        /// The local entry is changed before the server call is awaited, so the list shows the new
        /// folder at once.
        /// </summary>
        public async Task MoveEntryAsync(string faxId, OneHubFaxFolder faxFolder)
        {
            // Update local version without waiting
            foreach (var item in List.Items)
            {
                if (item.Id.Equals(faxId))
                {
                    item.SetFaxFolder(faxFolder);
                    // If the private folder is selected in the ui, we dont need
                    // to change the list filter, since it listens for fax property changes
                    if (faxFolder == OneHubFaxFolder.Private && ListFilter.FaxFolder != FaxFolder.Private)
                    {
                        // A fax moved to Private leaves any view that is not showing Private.
                        List.Remove(item);
                    }

                    // Ids are taken as unique, so only the first match is updated and the loop
                    // stops here, right after any Remove.
                    break;
                }
            }

            // Update folder on server
            await _oneHubFaxService.MoveFaxEntryAsync(faxId, faxFolder);
        }

        /// <summary>
        /// Rejects null, then entries outside the active filter, and only then applies the base
        /// class rule.
        /// </summary>
        protected override bool CanInsertListEntry(OneHubFaxEntry listEntry)
        {
            if (listEntry == null)
            {
                return false;
            }

            if (!IsFaxListEntryMatchingFilter(listEntry))
            {
                return false;
            }

            return base.CanInsertListEntry(listEntry);
        }

        private void OnFaxEntryCreated(OneHubFaxEntry faxEntry)
        {
            // Insertion runs on the thread pool inside the queued task.
            Enqueue(async () => await Task.Run(() => InsertListEntry(faxEntry)));
        }

        /// <summary>
        /// Only updates the folder of an entry already in the list; an unknown id is ignored. The
        /// entry is not removed here even if its new folder no longer matches the filter.
        /// </summary>
        private void OnFaxEntryMoved((string Id, OneHubFaxFolder FaxFolder) faxProperties)
        {
            Enqueue(() => Task.Run(() =>
                {
                    var faxListEntry = GetListEntry(faxProperties.Id);
                    if (faxListEntry != null)
                    {
                        // Skips SetFaxFolder when the folder is unchanged, so a repeated event
                        // causes no update.
                        if (!faxListEntry.FaxFolder.Equals(faxProperties.FaxFolder))
                        {
                            faxListEntry.SetFaxFolder(faxProperties.FaxFolder);
                        }
                    }
                })
            );
        }

        /// <summary>
        /// Removal is queued like the other events, so it keeps its order relative to inserts and
        /// moves.
        /// </summary>
        private void OnFaxEntryDeleted(string id) => Enqueue(() => Task.Run(() => DeleteListEntry(id)));

        /// <summary>
        /// An entry matches only when the folder, group and time checks all pass.
        /// </summary>
        private bool IsFaxListEntryMatchingFilter(OneHubFaxEntry faxListEntry)
        {
            // Folder compare is uninlined for debugging readability
            bool IsFolderValid()
            {
                // Ignore fax folder combination filter "All"
                var faxFolder = ConvertFaxFolder(ListFilter?.FaxFolder);
                // Unspecified comes from a null filter or from All, and it accepts every folder.
                var isFolderValid = faxFolder == OneHubFaxFolder.Unspecified ||
                                    faxListEntry.FaxFolder == faxFolder;

                // Account for separate old and new inbox
                // We don't need to check old inbox if we already match new inbox
                if (!isFolderValid)
                {
                    // Old and New count as one inbox. With the Incoming filter (New), an entry in
                    // Old still matches here.
                    isFolderValid = faxListEntry.FaxFolder switch
                    {
                        OneHubFaxFolder.Old or OneHubFaxFolder.New when
                            faxFolder is OneHubFaxFolder.Old or OneHubFaxFolder.New => true,
                        _ => false
                    };
                }

                return isFolderValid;
            }

            // A null or empty group id in the filter accepts every group.
            bool IsGroupValid() =>
                string.IsNullOrEmpty(ListFilter?.GroupId) ||
                faxListEntry.GroupId == ListFilter?.GroupId;

            bool IsTimeValid()
            {
                // The range is inclusive at both ends. With a null ListFilter both lifted
                // comparisons are false, so no entry passes.
                return faxListEntry.Timestamp >= ListFilter?.StartDate &&
                       faxListEntry.Timestamp <= ListFilter?.EndDate;
            }

            return IsFolderValid() && IsGroupValid() && IsTimeValid();
        }

        /// <summary>
        /// All falls into the default arm, as does any value not listed, so it also gives
        /// Unspecified.
        /// </summary>
        private OneHubFaxFolder ConvertFaxFolder(FaxFolder? faxFolder) => faxFolder switch
        {
            null => OneHubFaxFolder.Unspecified,
            FaxFolder.Incoming => OneHubFaxFolder.New,
            FaxFolder.Private => OneHubFaxFolder.Private,
            FaxFolder.Outgoing => OneHubFaxFolder.Sent,
            _ => OneHubFaxFolder.Unspecified
        };

        /// <summary>
        /// _disposed makes the subscription cleanup run only once, but base.Dispose is called on
        /// every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _cleanUp.Dispose();
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }
    }
}
