/*
 * Turns call journal entries into call list entries and pushes them onto the connection's event
 * queue. On request, RequestCallProtocolAsync pages through the journal and enqueues one redial
 * list event with the collected entries. Journal created and deleted notifications, subscribed in
 * the constructor, enqueue call list change events as they happen. The connection whose EventQueue
 * receives every event is shared by all of these, and the subscription handle is released by
 * Dispose.
 */
using NLog;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Call.Phone.Models;
using CYTEREN.Domain.Services.Group.Models;
using CYTEREN.Domain.Services.Journal;
using CYTEREN.Domain.Services.Journal.Models;
using CYTEREN.Domain.WCF.Model;
using CYTEREN.Domain.WCF.Model.Events;
using CYTEREN.Domain.WCF.Wcf;
using SolvaRia.Utils.Utils;
using Splat;

namespace CYTEREN.Domain.Wcf;

public sealed class WcfCallListApi : CallListApi, IDisposable
{
    private readonly IOneHubJournalService? _oneHubJournalService;
    private readonly IPhoneNumberConverterService? _phoneNumberConverterService;
    private readonly IDisposable? _cleanUp;
    private readonly ConnectionApi _connectionApi;
    private readonly Logger _logger = NLogConfigurator.GetLogger4CurrentClass();

    public WcfCallListApi(
        ConnectionApi connectionApi,
        IOneHubJournalService? oneHubJournalService = null,
        IPhoneNumberConverterService? phoneNumberConverterService = null)
    {
        // Explicit arguments take precedence; otherwise the services come from the Splat locator,
        // and either one may stay null if nothing is registered.
        _oneHubJournalService = oneHubJournalService ?? Locator.Current.GetService<IOneHubJournalService>();
        _phoneNumberConverterService = phoneNumberConverterService ?? Locator.Current.GetService<IPhoneNumberConverterService>();
        _connectionApi = connectionApi;
        var journalEntryCreatedSubscribe = _oneHubJournalService?.JournalEntryCreated.Subscribe(OnJournalEntryCreated);
        var journalEntryDeletedSubscribe = _oneHubJournalService?.JournalEntryDeleted.Subscribe(OnJournalEntryDeleted);
        // Both subscriptions are released together on Dispose; when the journal service is null
        // they are null and disposing does nothing.
        _cleanUp = System.Reactive.Disposables.Disposable.Create(() =>
        {
            journalEntryCreatedSubscribe?.Dispose();
            journalEntryDeletedSubscribe?.Dispose();
        });
    }

    public override async Task RequestCallProtocolAsync(int maxCount, bool showGroupCalls, bool suppressDuplicates, string requestId, bool isManualRequest)
    {
        _logger.Trace("Request call list entries");
        // The window runs from 30 days before now to one day ahead, in local time.
        var dateFrom = DateTime.Now.AddDays(-30);
        var dateTo = DateTime.Now.AddDays(1);
        // An empty group id is passed when group calls are wanted; otherwise the filter uses the
        // default own-group id.
        var groupId = showGroupCalls ? string.Empty : GroupFilter.GroupIdDefaultOwn;
        const int loadBatchSize = 20;
        var offset = 0;
        var hasMoreEntries = true;
        var resultBatch = new List<UccCallListEntry>();
        var alreadyAddedPhoneNumbers = new HashSet<string>();
        // A manual request ignores maxCount and keeps loading until the journal returns a short
        // page; otherwise loading stops once maxCount entries are collected. A maxCount of zero or
        // less without a manual request skips the loop and sends an empty list with hasMoreEntries
        // true.
        while ((resultBatch.Count < maxCount) || isManualRequest)
        {
            var isLimitReached = false;
            var journalEntries = await _oneHubJournalService!.GetJournalAsync(dateFrom, 
                dateTo,
                OneHubCallDirection.Unspecified,
                OneHubJournalEntryAnswerType.Unspecified,
                string.Empty,
                OneHubJournalOrderBy.StartTime,
                Services.Common.OneHubOrderDirection.Descending,
                groupId,
                loadBatchSize,
                offset);

            foreach (var journalEntry in journalEntries)
            {
                if ((resultBatch.Count >= maxCount) && !isManualRequest)
                {
                    isLimitReached = true;
                    break;
                }

                var phoneNumber = journalEntry.RemoteParticipant.Number;
                // Entries arrive newest first, so duplicate suppression keeps only the most recent
                // call per remote number.
                if (suppressDuplicates && alreadyAddedPhoneNumbers.Contains(phoneNumber))
                {
                    continue;
                }
                
                if (suppressDuplicates)
                {
                    alreadyAddedPhoneNumbers.Add(phoneNumber);
                }

                resultBatch.Add(new UccCallListEntry
                {
                    Id = journalEntry.Id,
                    IsGroupCall = !string.IsNullOrEmpty(journalEntry.GroupId),
                    GroupName = journalEntry.GroupName,
                    Name = journalEntry.RemoteParticipant.Name,
                    PhoneNumber = journalEntry.RemoteParticipant.Number,
                    CalledNumber = journalEntry.LocalParticipant.Number,
                    Timestamp = journalEntry.StartTimestamp,
                    Duration = journalEntry.Duration,
                    Inbound = journalEntry.CallDirection == OneHubCallDirection.Inbound,
                    CallResult = journalEntry.AnswerType,
                });
            }

            offset += loadBatchSize;
            // hasMoreEntries stays true when the limit cut off a page. Example with maxCount 25:
            // the first page adds 20, then the second page adds 5 and stops at its sixth entry, so
            // 25 entries are sent with hasMoreEntries true. If that second page held only 5
            // entries, the short page sets it to false instead.
            if (isLimitReached)
            {
                break;
            }

            // A page smaller than the batch size means the journal has no further entries in the
            // window.
            if (journalEntries.Count < loadBatchSize)
            {
                hasMoreEntries = false;
                break;
            }
        }

        _logger.Trace($"Collected {resultBatch.Count} call list entries");
        _connectionApi.EventQueue.Enqueue(new UccRedialListChangedEvent(resultBatch, requestId, hasMoreEntries));
    }

    private void OnJournalEntryCreated(OneHubJournalEntry journalEntry)
    {
        _connectionApi.EventQueue.Enqueue(new UccCdrListChangedEvent(new UccCallListEntry
        {
            Id = journalEntry.Id,
            IsGroupCall = !string.IsNullOrEmpty(journalEntry.GroupId),
            GroupName = journalEntry.GroupId,
            Name = journalEntry.RemoteParticipant.Name,
            PhoneNumber = ConvertPhoneNumber(journalEntry),
            CalledNumber = journalEntry.RemoteParticipant.Number,
            Timestamp = journalEntry.StartTimestamp,
            Duration = journalEntry.Duration,
            Inbound = journalEntry.CallDirection == OneHubCallDirection.Inbound,
            CallResult = journalEntry.AnswerType
        }, false));
    }

    private void OnJournalEntryDeleted(string id)
    {
        _connectionApi.EventQueue.Enqueue(new UccCdrListChangedEvent([id]));
    }

    /// <summary>
    /// Inbound calls use the remote number and every other direction uses the local number. Either
    /// number is passed through the converter, which strips the own country code if configured to.
    /// </summary>
    private string ConvertPhoneNumber(OneHubJournalEntry journalEntry)
    {
        var callDirection = journalEntry.CallDirection;
        var remoteNumber = journalEntry.RemoteParticipant.Number;
        var localNumber = journalEntry.LocalParticipant.Number;

        return callDirection switch
        {
            OneHubCallDirection.Inbound => _phoneNumberConverterService!.StripOwnCountryCodeIfConfigured(remoteNumber, PhoneNumberSource.IsUciCallList),
            _ => _phoneNumberConverterService!.StripOwnCountryCodeIfConfigured(localNumber, PhoneNumberSource.IsUciCallList)
        };
    }

    public void Dispose()
    {
        _cleanUp?.Dispose();
    }
}
