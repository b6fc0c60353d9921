/*
 * Keeps an observable, paged list of address-book contacts fetched from a contact service, and
 * runs each page load as a work item on the base queue, which gets a concurrency limit of 50. A
 * plain load appends the next page, starting at the current item count. A reload cancels pending
 * loads, clears and disposes the held contacts, then fetches again from offset zero.
 * Connection-status and "addressbook" permission events trigger reloads or cache clears. Pending
 * loads share a list of cancellation sources guarded by _lock, and each queued item removes and
 * disposes its own source when it ends.
 */
using DynamicData;
using NLog;
using ReactiveUI;
using SolvaRia.Utils.Utils;
using Splat;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Connection.Models;
using CYTEREN.Domain.Services.Contact.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CYTEREN.Domain.Services.Contact
{
    public class AddressBookService : AsyncQueue<Func<Task>>, IAddressBookService
    {
        private readonly NLog.Logger _logger = NLogConfigurator.GetLogger4CurrentClass();
        private bool _disposed;
        private readonly CompositeDisposable _cleanUp = new();
        private readonly IOneHubContactService _oneHubContactService;
        private readonly SourceList<OneHubContact> _contacts = new();
        /// <summary>
        /// Cancellation sources of loads that are queued or running; reloads and ClearCache cancel
        /// them.
        /// </summary>
        private readonly List<CancellationTokenSource> _tokenSources = [];
        private readonly object _lock = new();
        private readonly AddressBookFilter _defaultFilter;

        /// <summary>
        /// Filter read by loads when they execute; if it is null at that point, _defaultFilter is
        /// used instead.
        /// </summary>
        private AddressBookFilter _addressBookFilter;
        private bool _isConnected;
        /// <summary>
        /// Separates the first connection, which triggers no reload, from later reconnects.
        /// </summary>
        private bool _wasEverConnected;

        /// <summary>
        /// The next page starts after the items already held, e.g. with 100 contacts loaded the
        /// next fetch uses offset 100; after a reload clears the list it is 0.
        /// </summary>
        private int StartOffset => _contacts.Count;

        public AddressBookService(
            IOneHubConnectionService oneHubConnectionService = null,
            IOneHubContactService oneHubContactService = null,
            Me.IOneHubMeService oneHubMeService = null)
            : base(concurrencyLimit: 50)
        {
            // The contact service falls back to the Splat locator, while the other two services go
            // through EnsureService.
            _oneHubContactService = oneHubContactService ?? Locator.Current.GetService<IOneHubContactService>();
            oneHubConnectionService = Domain.Utils.ValidateUtils.EnsureService(oneHubConnectionService);
            oneHubMeService = Domain.Utils.ValidateUtils.EnsureService(oneHubMeService);

            _defaultFilter = new AddressBookFilter(
                                    OneHubContactFolder.All,
                                    string.Empty,
                                    new SortBy(SortByProperty.LastName, true));

            oneHubConnectionService.ServicesConnectionStatusChanged
                .Subscribe(OnConnectionStateChanged)
                .DisposeWith(_cleanUp);

            // Only "addressbook" permission events flagged as changed pass, and
            // DistinctUntilChanged drops repeats of the same grant state.
            oneHubMeService.PermissionChanged
                .Where(x => x.Name == "addressbook" && x.IsChanged)
                .Select(x => x.Granted)
                .DistinctUntilChanged()
                .Subscribe(OnPermissionChanged)
                .DisposeWith(_cleanUp);
        }

        protected override async Task HandleQueuedObjectAsync(Func<Task> queuedObject)
        {
            await queuedObject();
        }

        public IObservable<IChangeSet<OneHubContact>> ConnectContacts()
            => _contacts.Connect();

        public void Load(AddressBookFilter addressBookFilter, bool reload)
        {
            // While disconnected nothing is queued, but a reload's filter is stored so the reload
            // on reconnect uses it; a non-reload filter is dropped.
            if (!_isConnected)
            {
                if (addressBookFilter != null && reload)
                {
                    _addressBookFilter = addressBookFilter;
                }
                return;
            }

            _logger.Trace(reload ? "Enqueue reload list" : "Enqueue load list");

            CancellationToken token;
            CancellationTokenSource tokenSource = new();
            // Older sources are cancelled before the new one is added, so a reload never cancels
            // itself but does cancel every earlier pending load.
            lock (_lock)
            {
                if (reload)
                {
                    _tokenSources.ForEach(x => x.Cancel());
                }
                token = tokenSource.Token;
                _tokenSources.Add(tokenSource);
            }

            Func<Task> load = async () =>
            {
                // A load cancelled while waiting in the queue does nothing.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                _logger.Trace(reload ? "Execute reload list" : "Execute load list");

                // The filter is swapped and the list emptied before fetching, so StartOffset is 0
                // for the reload's first page.
                if (reload)
                {
                    if (addressBookFilter != null)
                    {
                        _addressBookFilter = addressBookFilter;
                    }

                    // Items are captured before Clear and disposed only after subscribers have
                    // seen them removed.
                    IReadOnlyList<OneHubContact> removed = _contacts.Items;
                    _contacts.Clear();
                    foreach (OneHubContact contact in removed)
                    {
                        contact.Dispose();
                    }
                }

                if (_addressBookFilter == null)
                {
                    _addressBookFilter = _defaultFilter;
                }

                List<OneHubContact> contacts = await _oneHubContactService.GetContactsAsync(
                                                                              _addressBookFilter.PageSize,
                                                                              StartOffset,
                                                                              _addressBookFilter.SearchTerm,
                                                                              _addressBookFilter.ContactFolder.Id,
                                                                              ConvertToContactDisplayType(_addressBookFilter.SortByProperty),
                                                                              _addressBookFilter.OrderDirection);

                // A page whose load was cancelled during the fetch, by a reload or a disconnect,
                // is discarded.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                if (contacts.Count == 0)
                {
                    return;
                }

                // New contacts whose Id is already in the list are skipped, so overlapping pages
                // add no duplicates.
                HashSet<string> existingIds = _contacts.Items.Select(c => c.Id).ToHashSet();
                _contacts.AddRange(contacts.Where(c => !existingIds.Contains(c.Id)));
            };

            Enqueue(async () =>
            {
                try
                {
                    await load();
                }
                finally
                {
                    lock (_lock)
                    {
                        // Remove returns false when ClearCache has already cancelled, disposed and
                        // cleared this source, so it is never disposed twice.
                        if (_tokenSources.Remove(tokenSource))
                        {
                            tokenSource.Dispose();
                        }
                    }
                }
            });
        }

        private OneHubContactDisplayType ConvertToContactDisplayType(SortByProperty sortByProperty)
        {
            // Any sort property without a mapping becomes Unspecified.
            return sortByProperty switch
            {
                SortByProperty.LastName => OneHubContactDisplayType.Surname,
                SortByProperty.FirstName => OneHubContactDisplayType.Name,
                SortByProperty.Company => OneHubContactDisplayType.Company,
                _ => OneHubContactDisplayType.Unspecified,
            };
        }

        private void OnConnectionStateChanged(OneHubServicesConnectionStatus servicesConnectionStatus)
        {
            // Trace: first Connected=true passes the check below and only sets _wasEverConnected;
            // a disconnect clears the cache and returns; the next Connected=true reloads with the
            // stored filter.
            var wasConnected = _isConnected;
            _isConnected = servicesConnectionStatus.Connected;

            if (!_isConnected)
            {
                ClearCache();
            }

            if (wasConnected || !_isConnected)
            {
                return;
            }

            if (!_wasEverConnected)
            {
                _wasEverConnected = true;
                return;
            }

            Load(_addressBookFilter, reload: true);
        }

        private void OnPermissionChanged(bool isGranted)
        {
            // Granting reloads with the current filter, and revoking empties the list.
            if (isGranted)
            {
                Load(_addressBookFilter, reload: true);
            }
            else
            {
                ClearCache();
            }
        }

        private void ClearCache()
        {
            // Every pending source is cancelled and disposed, so items still in the queue return
            // at their first token check.
            lock (_lock)
            {
                _tokenSources.ForEach(x =>
                {
                    x.Cancel();
                    x.Dispose();
                });
                _tokenSources.Clear();
            }

            IReadOnlyList<OneHubContact> contacts = _contacts.Items;
            _contacts.Clear();
            foreach (OneHubContact contact in contacts)
            {
                contact.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Subscriptions are disposed first so no connection or permission event can queue
                // a load while the list is being torn down.
                if (disposing)
                {
                    _cleanUp.Dispose();
                    ClearCache();
                    _contacts?.Dispose();
                }
                _disposed = true;
            }

            base.Dispose(disposing);
        }
    }
}
