using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using NLog;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Connection.Models;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Common;

/// <summary>
/// A server-backed list that loads through a serial queue, clears itself when the connection drops
/// or the permission is revoked, and reloads when it returns. The queue is capped at 50 items by
/// the base constructor argument.
/// </summary>
public abstract class ListService<TModel, TFilter> : AsyncQueue<Func<Task>>
    where TModel : IListEntry
    where TFilter : ListFilter
{
    /// <summary>
    /// Used both as the queue capacity and as the largest list size kept on live inserts.
    /// </summary>
    private const int MaxEntriesBeforeDiscard = 50;
    
    private bool _disposed;

    private readonly CompositeDisposable _cleanUp = new();
    
    protected SourceList<TModel> List { get; } = new();
    /// <summary>
    /// Separates the first connect, where loading is left to callers, from reconnects, which
    /// trigger a reload.
    /// </summary>
    private bool _wasEverConnected;

    protected abstract TFilter DefaultFilter { get; }

    protected abstract string Permission { get; }

    /// <summary>
    /// Get all entries with the max amount from StartOffset.
    /// </summary>
    /// <returns></returns>
    protected abstract Task<List<TModel>> GetEntriesAsync();

    protected readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();
    protected TFilter? ListFilter { get; set; }

    /// <summary>
    /// This is computed from the List.Count property.
    /// The List.Count plus the SourceList.RequestCount equals the number of entries requested.
    /// Make sure to sort the List in the same way when inserting or deleting entries so that the next offset is correct.
    /// </summary>
    protected int StartOffset => List.Count;

    protected bool IsConnected { get; private set; }

    protected ListService(IOneHubConnectionService? oneHubConnectionService = null, IOneHubMeService? oneHubMeService = null) : base(MaxEntriesBeforeDiscard)
    {
        oneHubConnectionService = ValidateUtils.EnsureService(oneHubConnectionService);
        oneHubMeService = ValidateUtils.EnsureService(oneHubMeService);
        
        // Only real changes to this list's own permission are acted on.
        oneHubMeService.PermissionChanged.Where(permission => permission.Name == Permission && permission.IsChanged)
            .Select(permission => permission.Granted)
            .Subscribe(OnPermissionChanged)
            .DisposeWith(_cleanUp);
        
        oneHubConnectionService.ServicesConnectionStatusChanged.Subscribe(OnConnectionStateChanged).DisposeWith(_cleanUp);
    }

    protected override async Task HandleQueuedObjectAsync(Func<Task> queuedObject)
    {
        await queuedObject.Invoke().ConfigureAwait(false);
    }

    /// <summary>
    /// Connect to the list to receive a changeset, which represents the modified list entries.
    /// Make sure to dispose the emitted changeset after using it to prevent memory leaks.
    /// </summary>
    /// <returns>Observable changeset</returns>
    public IObservable<IChangeSet<TModel>> Connect()
    {
        return List.Connect();
    }

    /// <summary>
    /// Load or reload the list data from the server. The list will only be available after calling this method. Don't call this method if not necessary, as it will overwrite the list!
    /// </summary>
    /// <param name="listFilter">filter for the requested items</param>
    /// <param name="reload">If true, the list entries will be reloaded and the old entries will be removed before</param>
    public void Load(TFilter? listFilter, bool reload)
    {
        // While disconnected nothing is queued; a reload filter is remembered so the reload on
        // reconnect uses it.
        if (!IsConnected)
        {
            // we don't want to wait for the connection to be established for loading the list, so we save the filter for the already queued reload
            if (listFilter != null && reload)
            {
                ListFilter = listFilter;
            }

            return;
        }

        Logger.Debug($"Load list {typeof(TModel).Name}, reload: {reload}");
        
        // With the queue, we make sure that the list Load or Reload methods are not executed while the data is being fetched
        Enqueue(async () =>
        {
            Logger.Trace(reload ? "Execute reload list" : "Execute load list");
            
            if (reload)
            {
                if(listFilter != null)
                {
                    ListFilter = listFilter;    
                }
                
                CleanUpData();
            }
            
            // Falls back to the default filter on the first load, or when no filter was ever
            // given.
            ListFilter ??= DefaultFilter;
            
            // update start and end date, which are constructed with DateTime.Today at instantiation.
            // So if the app will be running longer than a day this will cause an error because DateTime.Today is not updated and is static from the instantiation of the filter ListFilter
            ListFilter.UpdateTimePeriod();
            
            var entries = await GetEntriesAsync();
            // Pages are appended, so StartOffset grows by the number of entries fetched.
            List.AddRange(entries);
        });
    }

    protected void InsertListEntry(TModel? listEntry)
    {
        if (!CanInsertListEntry(listEntry))
        {
            return;
        }

        // The discarded entry is disposed outside Edit, after subscribers have seen its removal.
        TModel? removedItem = default;
        List.Edit(innerList =>
        {
            // The order the response items are added depends on the sort order of the list filter
            if (ListFilter?.OrderDirection == OneHubOrderDirection.Ascending)
            {
                innerList.Add(listEntry!);
            }
            else // descending
            {
                innerList.Insert(0, listEntry!);
            }
            
            // Once the list holds 50 entries, each insert drops the last entry, so the list stays
            // at 50 at most.
            removedItem = DiscardOldestListEntryWhenCramped(innerList);
        });

        removedItem?.Dispose();
    }

    protected void DeleteListEntry(string? id)
    {
        var listEntry = GetListEntry(id);
        if (listEntry == null)
        {
            return;
        }
        
        List.Remove(listEntry);
        
        listEntry.Dispose();
    }

    protected TModel? GetListEntry(string? entryId)
    {
        // Throws if two entries share the id; inserts prevent this through IsEntryPresent.
        return List.Items.SingleOrDefault(listEntry => listEntry.Id.Equals(entryId));
    }

    protected virtual void OnPermissionChanged(bool isGranted)
    {
        if (isGranted)
        {
           Load(ListFilter, true);
        }
        else
        {
            CleanUpData();
        }
    }
    
    /// <summary>
    /// Rejects null, duplicate ids, and ascending lists that already hold a full page or more,
    /// where the new entry belongs to a page not yet fetched.
    /// </summary>
    protected virtual bool CanInsertListEntry(TModel? listEntry)
    {
        if (listEntry == null)
        {
            return false;
        }
        
        if (IsEntryPresent(listEntry))
        {
            return false;
        }
        
        // If we have a prepend list we don't have to check the request count and we can just insert the entry
        if (ListFilter?.OrderDirection == OneHubOrderDirection.Ascending
            && ListFilter.RequestCount <= StartOffset)
        {
            return false;
        }

        return true;
    }

    protected virtual void OnConnect()
    {
    }

    protected virtual void OnDisconnect()
    {
    }

    private TModel? DiscardOldestListEntryWhenCramped(IList<TModel> innerList)
    {
        // Both checks return nothing to dispose; removal happens only above 50 entries.
        if (innerList.Count <= 0)
        {
            return default;
        }

        if (innerList.Count <= MaxEntriesBeforeDiscard)
        {
            return default;
        }

        var lastIndex = innerList.Count - 1;
        var itemToRemove = innerList[lastIndex];
        innerList.Remove(itemToRemove);

        return itemToRemove;
    }

    private void OnConnectionStateChanged(OneHubServicesConnectionStatus servicesConnectionStatus)
    {
        var wasConnected = IsConnected;

        // Every disconnect status clears data, even a repeated one.
        IsConnected = servicesConnectionStatus.Connected;

        if (!IsConnected)
        {
            CleanUpData();
            OnDisconnect();
        }
        
        if (!wasConnected && IsConnected)
        {
            OnConnect();

            if (!_wasEverConnected)
            {
                _wasEverConnected = true;
                return;
            }
            
            Load(ListFilter, true);
        }
    }

    private bool IsEntryPresent(TModel model)
    {
        return List.Items.Any(item => item.Id == model.Id);
    }

    /// <summary>
    /// Items is read before Clear so that the removed entries can still be disposed afterwards.
    /// </summary>
    private void CleanUpData()
    {
        var list = List.Items;
        List.Clear();

        foreach (var model in list)
        {
            model.Dispose();
        }
    }
    
    /// <summary>
    /// Subscriptions are disposed first, so no event can refill the list during cleanup.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                _cleanUp.Dispose();
                CleanUpData();
                List.Dispose();
            }
            
            _disposed = true;
        }
        
        base.Dispose(disposing);
    }
}
