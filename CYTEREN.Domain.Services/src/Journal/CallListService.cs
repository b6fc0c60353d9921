/*
 * Keeps a paged, filtered call journal list on top of ListService and a separate redial list of up
 * to seven recent outbound calls. Pages come from the journal service through GetEntriesAsync,
 * using the current ListFilter and StartOffset. When caching is on, the constructor subscribes to
 * the journal service's created, comment, called-back and deleted events and mirrors them into the
 * list, with CanInsertListEntry checking live entries against the filter. The redial list is
 * reloaded on connect and when permission is granted, and cleared on disconnect or when permission
 * is revoked. Dispose releases the event subscriptions before clearing and disposing the redial
 * list.
 */
using System.Linq;
using System.Reactive.Disposables;
using DynamicData;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Group.Models;
using CYTEREN.Domain.Services.Journal.Models;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Journal;

/// <summary>
/// Core business logic for the CallList.
/// </summary>
public class CallListService : ListService<OneHubJournalEntry, CallListFilter>, ICallListService
{
    private readonly IOneHubJournalService _oneHubJournalService;
    private bool _disposed;
    private readonly IDisposable _cleanUp;
    /// <summary>
    /// When false, no journal events are subscribed, Load ignores requests and permission changes
    /// leave the redial list alone.
    /// </summary>
    private readonly bool _cacheData;


    /// <summary>
    /// Get the default ListFilter
    /// </summary>
    protected override CallListFilter DefaultFilter => new(
        callFolder: CallFolder.All,
        timeFilter: TimeFilter.LastSeven,
        groupFilter: GroupFilter.Own,
        listSort: ListSort.Newest,
        searchTerm: string.Empty);


    /// <summary>
    /// Get the Permission
    /// </summary>
    protected override string Permission => "calllist";

    /// <summary>
    /// Holds recent outbound entries, newest first, capped at seven by both the reload and
    /// UpdateRedialList; subscribers observe it through ConnectRedials.
    /// </summary>
    private readonly SourceList<OneHubJournalEntry> _redialList = new();

        /// <summary>
    /// Constructor.
    /// </summary>
    public CallListService(IOneHubConnectionService? oneHubConnectionService = null, IOneHubMeService? oneHubMeService = null,
        IOneHubJournalService? oneHubJournalService = null, bool cacheData = true) : base(oneHubConnectionService, oneHubMeService)
    {
        _oneHubJournalService = ValidateUtils.EnsureService(oneHubJournalService);
        _cacheData = cacheData;

        // Subscribing only when caching keeps an uncached instance from reacting to journal
        // events.
        if (_cacheData)
        {
            var journalEntryCreatedSubscribe = _oneHubJournalService?.JournalEntryCreated.Subscribe(OnJournalEntryCreated);
            var journalEntryCommentUpdatedSubscribe = _oneHubJournalService?.JournalEntryCommentUpdated.Subscribe(OnJournalEntryCommentUpdated);
            var journalEntryCalledBackUpdatedSubscribe = _oneHubJournalService?.JournalEntryCalledBackUpdated.Subscribe(OnJournalEntryCalledBackUpdated);
            var journalEntryDeletedSubscribe = _oneHubJournalService?.JournalEntryDeleted.Subscribe(OnJournalEntryDeleted);

            // The four subscriptions are bundled so Dispose can release them all with one call.
            _cleanUp = Disposable.Create(() =>
            {
                journalEntryCreatedSubscribe?.Dispose();
                journalEntryCommentUpdatedSubscribe?.Dispose();
                journalEntryCalledBackUpdatedSubscribe?.Dispose();
                journalEntryDeletedSubscribe?.Dispose();
            });
        }
        else
        {
            // An empty disposable lets Dispose call _cleanUp.Dispose without checking which branch
            // ran.
            _cleanUp = Disposable.Empty;
        }
    }


    /// <summary>
    /// Gets all entries.
    /// </summary>
    public IEnumerable<OneHubJournalEntry> Items => List.Items;
        
    /// <summary>
    /// Observable list of redial entries
    /// </summary>
    public IObservable<IChangeSet<OneHubJournalEntry>> ConnectRedials() => _redialList.Connect();

    /// <summary>
    /// Task to delete the entry with the given call id
    /// </summary>
    public async Task DeleteEntryAsync(string callId)
    {
        if (_oneHubJournalService == null)
        {
            return;
        }
        
        // Only the server is asked to delete; the local list changes when the service raises
        // JournalEntryDeleted and OnJournalEntryDeleted handles it.
        await _oneHubJournalService.DeleteJournalEntryAsync(callId);
    }

        /// <summary>
    /// Task to get the journal entries using the set offset
    /// </summary>
    protected override async Task<List<OneHubJournalEntry>> GetEntriesAsync()
    {
        // Before a filter has been set there is nothing to request, so an empty page is returned.
        if (_oneHubJournalService == null || ListFilter == null)
        {
            return [];
        }

        Logger.Debug($"Get CallList entries with offset {StartOffset}, count {ListFilter.RequestCount}, order {ListFilter.OrderBy}, direction {ListFilter.OrderDirection}, filter {ListFilter.SearchTerm}");
        // Filtering, sorting and paging happen on the server; StartOffset from the base class
        // selects which segment is fetched.
        return await _oneHubJournalService.GetJournalAsync(
            filterFrom: ListFilter.StartDate,
            filterUntil: ListFilter.EndDate,
            callDirection: ListFilter.Direction,
            entryAnswerType: ListFilter.AnswerType,
            searchTerm: ListFilter.SearchTerm,
            orderBy: ListFilter.OrderBy,
            orderDirection: ListFilter.OrderDirection,
            groupId: ListFilter.GroupId,
            limit: ListFilter.RequestCount,
            offset: StartOffset);
    }

    /// <summary>
    /// Loads the requested segment of the list
    /// </summary>
    public new void Load(CallListFilter? listFilter, bool reload)
    {
        // Because this hides base.Load rather than overriding it, the check only applies when Load
        // is called through a CallListService reference.
        if (!_cacheData)
        {
            return;
        }

        base.Load(listFilter, reload);
    }

    protected override void OnPermissionChanged(bool isGranted)
    {
        // The base class handles the permission change first; only afterwards is the redial list
        // reloaded or cleared.
        base.OnPermissionChanged(isGranted);

        if (!_cacheData)
        {
            return;
        }
        
        if (isGranted)
        {
            EnqueueReloadRedialList();
        }
        else
        {
            ClearRedials();
        }
    }

    /// <summary>
    /// Returns whether to insert the entry into the list
    /// </summary>
    protected override bool CanInsertListEntry(OneHubJournalEntry? listEntry)
    {
        // Live entries bypass the server-side filter, so each check here reproduces part of it
        // locally before the base class applies its own rule.
        if (listEntry == null)
        {
            return false;
        }
        
        if (!IsGroupValid(listEntry.GroupId))
        {
            return false;
        }

        if (!IsDirectionValid(listEntry.CallDirection, listEntry.AnswerType))
        {
            return false;
        }

        // An empty SearchTerm is contained in every string, so it lets all entries through; a null
        // ListFilter rejects them.
        if (!MatchesSearchTerm(listEntry.Name, listEntry.RemoteParticipant.Number))
        {
            return false;
        }
        
        return base.CanInsertListEntry(listEntry);
    }

    /// <summary>
    /// Handling the event, when connection to oneHub was established
    /// </summary>
    protected override void OnConnect()
    {
        // Reloading here refills the redial list that OnDisconnect emptied.
        EnqueueReloadRedialList();
    }

    /// <summary>
    /// Handling the event, when connection to oneHub was lost
    /// </summary>
    protected override void OnDisconnect()
    {
        ClearRedials();
    }

    /// <summary>
    /// Clears the redials
    /// </summary>
    private void ClearRedials()
    {
        _redialList.Edit(innerList => innerList.Clear());
    }

    /// <summary>
    /// Enqueues a refresh of the redial list
    /// </summary>
    private void EnqueueReloadRedialList()
    {
        // Without a connection the fetch could not run, so nothing is queued.
        if (!IsConnected)
        {
            return;
        }

        if (_oneHubJournalService == null)
        {
            return;
        }

        Logger.Trace("Enqueue reload redial list");
        // The local function is only handed to the base class's Enqueue here; the fetch happens
        // when it is run.
        Enqueue(Operation);
        return;

        async Task Operation()
        {
            Logger.Trace("Execute reload redial list");
            // fetch
            var redialList = new List<OneHubJournalEntry>();
            // The window runs from 30 days ago to one day ahead, and with outbound direction,
            // newest first, limit 7 and offset 0 it yields the seven latest outbound calls.
            var endDate = DateTime.Now.AddDays(1.0);
            var startDate = DateTime.Now.AddDays(-30.0);
            var offset = 0;
            
            var newRedialEntries = await _oneHubJournalService.GetJournalAsync(
                filterFrom: startDate,
                filterUntil: endDate,
                callDirection: OneHubCallDirection.Outbound,
                entryAnswerType: OneHubJournalEntryAnswerType.Unspecified,
                searchTerm: string.Empty,
                orderBy: OneHubJournalOrderBy.StartTime,
                orderDirection: OneHubOrderDirection.Descending,
                groupId: string.Empty,
                limit: 7,
                offset: offset);
            
            redialList.AddRange(newRedialEntries);
                
            // publish
            _redialList.Edit(innerList =>
            {
                innerList.Clear();
                innerList.AddRange(redialList);
            });
        }
    }

    /// <summary>
    /// Handling the event, when a journal entry was created
    /// </summary>
    private void OnJournalEntryCreated(OneHubJournalEntry journalEntry)
    {
        Enqueue(Operation);
        return;

        async Task Operation()
        {
            // Outbound calls go to the front of the redial list whether or not they pass the list
            // filter.
            await Task.Run(() =>
            {
                if (journalEntry.CallDirection == OneHubCallDirection.Outbound)
                {
                    UpdateRedialList(journalEntry);
                }
                InsertListEntry(journalEntry);
            });
        }
    }

    /// <summary>
    /// Handling the event, when a journal comment was updated
    /// </summary>
    private void OnJournalEntryCommentUpdated(OneHubJournalComment journalComment)
    {
        // Only entries already loaded are found; an update for an entry outside the loaded segment
        // is dropped, and a match is changed in place.
        var entry = List.Items.FirstOrDefault(x => x.Id.Equals(journalComment.Id));
        entry?.SetComment(journalComment);
    }

    /// <summary>
    /// Handling the event, when a journal called back value was updated
    /// </summary>
    private void OnJournalEntryCalledBackUpdated(OneHubJournalCalledBack journalCalledBack)
    {
        var entry = List.Items.FirstOrDefault(x => x.Id.Equals(journalCalledBack.Id));
        entry?.SetCalledBack(journalCalledBack);
    }

    /// <summary>
    /// Handling the event, when a journal entry was deleted
    /// </summary>
    private void OnJournalEntryDeleted(string id)
    {
        // Removal goes through the base class by id.
        DeleteListEntry(id);
    }

    /// <summary>
    /// Returns whether the group is valid
    /// </summary>
    private bool IsGroupValid(string? groupId)
    {
        // No group filter means every entry passes.
        if (string.IsNullOrEmpty(ListFilter?.GroupId))
        {
            return true;
        }
        
        // An entry with a group must match the filter's group exactly.
        if (!string.IsNullOrEmpty(groupId))
        {
            if (!ListFilter.GroupId.Equals(groupId))
            {
                return false;
            }
        }
        else
        {
            // An entry without a group passes only under the own-group filter; for example a
            // filter of another group id rejects it, while GroupIdDefaultOwn accepts it.
            if (!ListFilter.GroupId.Equals(GroupFilter.GroupIdDefaultOwn) && !string.IsNullOrEmpty(ListFilter.GroupId))
            {
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Returns whether the call direction is valid
    /// </summary>
    private bool IsDirectionValid(OneHubCallDirection callDirection, OneHubJournalEntryAnswerType answerType)
    {
        // A null filter or an unlisted folder such as All accepts everything; the Incoming and
        // Outgoing folders accept only Answered or Missed entries, so an outbound entry with
        // Unspecified answer type is rejected there, and Missed and Answered apply to inbound
        // calls only.
        return ListFilter?.CallFolder switch
        {
            CallFolder.Incoming => callDirection == OneHubCallDirection.Inbound && 
                                   (answerType == OneHubJournalEntryAnswerType.Answered ||
                                    answerType == OneHubJournalEntryAnswerType.Missed),
            CallFolder.Outgoing => callDirection == OneHubCallDirection.Outbound && 
                                   (answerType == OneHubJournalEntryAnswerType.Answered ||
                                    answerType == OneHubJournalEntryAnswerType.Missed),
            CallFolder.Missed => callDirection == OneHubCallDirection.Inbound && answerType == OneHubJournalEntryAnswerType.Missed,
            CallFolder.Answered => callDirection == OneHubCallDirection.Inbound && answerType == OneHubJournalEntryAnswerType.Answered,
            _ => true
        };
    }

    /// <summary>
    /// Returns whether the search term is valid
    /// </summary>
    private bool MatchesSearchTerm(string name, string number)
    {
        // Name and number are compared case-insensitively under the current culture, and a match
        // in either is enough.
        return ListFilter != null && 
               (name.Contains(ListFilter.SearchTerm, StringComparison.CurrentCultureIgnoreCase) 
                || number.Contains(ListFilter.SearchTerm, StringComparison.CurrentCultureIgnoreCase));
    }

    /// <summary>
    /// Updates the redial list
    /// </summary>
    private void UpdateRedialList(OneHubJournalEntry newCallListEntry)
    {
        // With seven entries present, inserting makes eight and RemoveRange(7, 1) drops the
        // oldest, keeping the cap at seven.
        _redialList.Insert(0, newCallListEntry);
        if (_redialList.Count > 7)
        {
            _redialList.RemoveRange(7, _redialList.Count - 7);
        }
    }

    /// <summary>
    /// Dispose pattern.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // The flag makes repeated calls skip cleanup, though base.Dispose is still reached on
        // every call.
        if (!_disposed)
        {
            if (disposing)
            {
                // Subscriptions are released first so no journal event can reach the handlers
                // while the redial list is being cleared and disposed.
                _cleanUp.Dispose();
                
                _redialList.Clear();
                _redialList.Dispose();
            }

            _disposed = true;
        }
        
        base.Dispose(disposing);
    }
}
