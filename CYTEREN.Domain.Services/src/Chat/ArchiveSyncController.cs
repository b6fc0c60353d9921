/*
 * Keeps local chat history in step with the server's message archive by paging through XMPP IQ
 * requests. A ten-minute timer calls StartSync, which sends a collection-list request. Each list
 * page triggers one retrieve request per listed conversation plus the next list page, and each
 * retrieve page hands its messages to ChatService and asks for the next page. Pending requests sit
 * in two dictionaries keyed by stanza ID, so replies can be matched to them, and a five-second
 * timer drops any older than a minute. Both timers stay disabled until
 * StartAutomaticChatHistorySynchronization arms them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using LoggerFactor = SolvaRia.Utils.Utils.NLogConfigurator;
using NLog;
using org.jivesoftware.smack;
using org.jivesoftware.smack.packet;
using CYTEREN.Domain.Services.Chat.Models;
using CYTEREN.Utils;

namespace CYTEREN.Domain.Services.Chat;

public sealed class ArchiveSyncController : IDisposable
{
    private readonly NLog.Logger _logger;
    private readonly ChatService? _chatService;

    /// <summary>
    /// Calls StartSync; it is created disabled (due time and period -1) and is only armed by
    /// StartAutomaticChatHistorySynchronization.
    /// </summary>
    private readonly Timer _syncChatHistoryTimer;
    /// <summary>
    /// Expires pending requests, so a reply that never arrives cannot keep IsSyncInProgress true
    /// and block StartSync indefinitely.
    /// </summary>
    private readonly Timer _syncChatHistoryWaitForResponsesTimer;
    /// <summary>
    /// Pending list requests keyed by stanza ID; this dictionary is also the one lock object that
    /// guards both dictionaries, _lastSync and IsSynchronized.
    /// </summary>
    private readonly ConcurrentDictionary<string, IqCollectionListRequest> _syncRunningCollectionListRequests = new ConcurrentDictionary<string, IqCollectionListRequest>();
    /// <summary>
    /// Pending retrieve requests keyed by stanza ID; a chat reply whose ID is not here is ignored.
    /// </summary>
    private readonly ConcurrentDictionary<string, IqCollectionRetrieveRequest> _syncRunningCollectionRetrieveRequests = new ConcurrentDictionary<string, IqCollectionRetrieveRequest>();
    /// <summary>
    /// Latest archived time seen so far; DateTime.MinValue means no earlier sync, so StartSync then
    /// asks for the whole archive.
    /// </summary>
    private DateTime _lastSync = DateTime.MinValue;
    /// <summary>
    /// Passed on to ChatService with every batch of archived messages.
    /// </summary>
    private string _ownJabberId = string.Empty;

    /// <summary>
    /// Set by an empty list page or by the last page of a list or retrieve answer; reset to false
    /// by StopAutomaticChatHistorySynchronization.
    /// </summary>
    public bool IsSynchronized { get; private set; } = false;

    public ArchiveSyncController(ChatService chatService, string agentName)
    {
        _logger = LoggerFactor.GetLogger4CurrentClass(agentName);
        _chatService = chatService;
        _syncChatHistoryTimer = new Timer(OnSyncChatHistoryTimer_Elapsed, null, -1, -1);
        _syncChatHistoryWaitForResponsesTimer = new Timer(OnSyncChatHistoryWaitForResponsesTimer_Elapsed, null, -1, -1);
        IsSynchronized = false;
    }

    /// <summary>
    /// Stop runs first and clears earlier pending requests and state; then the sync timer fires
    /// after one second and every ten minutes after that, and the timeout check runs every five
    /// seconds.
    /// </summary>
    internal void StartAutomaticChatHistorySynchronization(DateTime lastSync, string ownJabberId)
    {
        lock (_syncRunningCollectionListRequests)
        {
            try
            {
                StopAutomaticChatHistorySynchronization();
                _ownJabberId = ownJabberId;
                _lastSync = lastSync;
                _syncChatHistoryTimer.Change(1000, 600000);
                _syncChatHistoryWaitForResponsesTimer.Change(5000, 5000);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Clears pending requests, resets all sync state and disables both timers; Dispose calls this
    /// before it releases the timers.
    /// </summary>
    public void StopAutomaticChatHistorySynchronization()
    {
        lock (_syncRunningCollectionListRequests)
        {
            try
            {
                ClearSyncRequestsLists();
                IsSynchronized = false;
                _ownJabberId = string.Empty;
                _lastSync = DateTime.MinValue;
                _syncChatHistoryTimer?.Change(-1, -1);
                _syncChatHistoryWaitForResponsesTimer?.Change(-1, -1);
            }
            catch (Exception)
            {
            }
        }
    }

    private void OnSyncChatHistoryTimer_Elapsed(object sender)
    {
        StartSync();
    }

    /// <summary>
    /// Removes each pending request whose Timestamp is at least one minute old, so a request sent
    /// 61 seconds ago is dropped and the next StartSync can run again.
    /// </summary>
    private void OnSyncChatHistoryWaitForResponsesTimer_Elapsed(object sender)
    {
        lock (_syncRunningCollectionListRequests)
        {
            if (_syncRunningCollectionListRequests.IsEmpty && _syncRunningCollectionRetrieveRequests.IsEmpty)
                return;

            var currentDateTime = DateTime.Now;
            var timeout = new TimeSpan(0, 1, 0);

            List<string> timedOutStanzaIds = [];

            foreach (var pendingRequest in _syncRunningCollectionListRequests.Values)
            {
                var diff = currentDateTime - pendingRequest.Timestamp;
                if (diff >= timeout)
                {
                    timedOutStanzaIds.Add(pendingRequest.getStanzaId());
                    _logger.Warn($"IqCollectionListRequest timed out: {pendingRequest.Timestamp}");
                }
            }

            foreach (string id in timedOutStanzaIds)
            {
                _syncRunningCollectionListRequests.TryRemove(id, out _);
            }

            // Cleared so that the retrieve pass collects only its own timed-out IDs.
            timedOutStanzaIds.Clear();

            foreach (var pendingRequest in _syncRunningCollectionRetrieveRequests.Values)
            {
                var diff = currentDateTime - pendingRequest.Timestamp;
                if (diff >= timeout)
                {
                    timedOutStanzaIds.Add(pendingRequest.getStanzaId());
                    _logger.Warn($"IqCollectionRetrieveRequest timed out: {pendingRequest.Timestamp}");
                }
            }

            foreach (string id in timedOutStanzaIds)
            {
                _syncRunningCollectionRetrieveRequests.TryRemove(id, out _);
            }
        }
    }

    /// <summary>
    /// A pass counts as running while any list or retrieve request is still waiting for a reply or
    /// for its timeout.
    /// </summary>
    private bool IsSyncInProgress() {

        lock (_syncRunningCollectionListRequests)
        {
            return !_syncRunningCollectionListRequests.IsEmpty || !_syncRunningCollectionRetrieveRequests.IsEmpty;
        }
    }

    private void ClearSyncRequestsLists()
    {
        lock (_syncRunningCollectionListRequests)
        {
            // With nothing pending there is nothing to clear, and the trace message is skipped.
            if (!IsSyncInProgress())
                return;

            _logger.Trace("Stop synchronization.");
            _syncRunningCollectionListRequests.Clear();
            _syncRunningCollectionRetrieveRequests.Clear();
        }
    }

    /// <summary>
    /// Starts one sync pass, unless the chat service is not logged in or an earlier pass still has
    /// pending requests.
    /// </summary>
    private void StartSync()
    {
        if (_chatService?.IsLoggedIn != true)
            return;

        _logger.Trace("");
        lock (_syncRunningCollectionListRequests)
        {
            if (IsSyncInProgress())
            {
                return;
            }

            // The start is set 2 hours 1 minute before the last sync so that it overlaps the
            // previous pass; a last sync at 10:00 asks from 07:59. MinValue is left unchanged so
            // the whole archive is fetched, and the guard keeps the subtraction from going below
            // MinValue.
            DateTime start = _lastSync;
            if (start != DateTime.MinValue)
            {
                var gap = new TimeSpan(0, 2, 1, 0);
                if (start > DateTime.MinValue + gap)
                {
                    start -= gap;
                }
            }

            _logger.Trace($"Update since: {start} {start.Kind}");
            // An empty partner ID and an end of MaxValue ask for every conversation from start on,
            // beginning at index 0.
            RequestChatHistoryCollectionList(string.Empty, start, DateTime.MaxValue, 0);
        }
    }

    /// <summary>
    /// The request is registered before it is sent, so a reply arriving on another thread finds it.
    /// If sending throws, the exception is logged and the entry stays until the timeout check
    /// removes it.
    /// </summary>
    private void RequestChatHistoryCollectionList(string withJabberId, DateTime start, DateTime end, int after)
    {
        if (_chatService?.OpenFireConnection is null)
            return;

        try
        {
            IqCollectionListRequest packet = new IqCollectionListRequest(withJabberId, start, end, after);
            lock (_syncRunningCollectionListRequests)
            {
                _syncRunningCollectionListRequests[packet.getStanzaId()] = packet;
            }

            _logger.Trace($"Start time: {start}, after: {after}, request ID: {packet.getStanzaId()}");
            _chatService.LogPacket(true, packet, nameof(RequestChatHistoryCollectionList));
            _chatService.OpenFireConnection.sendStanza(packet);
        }
        catch (Exception exception)
        {
            _logger.Error(exception);
        }
    }

    /// <summary>
    /// Works like RequestChatHistoryCollectionList but for one conversation: start names the
    /// collection and after is the index to page from.
    /// </summary>
    private void RequestChatHistoryCollection(string withJabberId, string start, int after)
    {
        if (_chatService?.OpenFireConnection is null)
            return;

        try
        {
            IqCollectionRetrieveRequest packet = new IqCollectionRetrieveRequest(withJabberId, start, after);
            lock (_syncRunningCollectionListRequests)
            {
                _syncRunningCollectionRetrieveRequests[packet.getStanzaId()] = packet;
            }

            _logger.Trace($"With: {withJabberId}, start time: {start}, start index: {after}, request ID: {packet.getStanzaId()}");
            _chatService.LogPacket(true, packet, nameof(RequestChatHistoryCollection));
            _chatService.OpenFireConnection.sendStanza(packet);
        }
        catch (Exception exception)
        {
            _logger.Error(exception);
        }
    }

    /// <summary>
    /// Handles one page of the collection list. It queues a retrieve for each conversation on the
    /// page, then either ends the list or asks for the next page.
    /// </summary>
    internal void OnIqCollectionListReceived(IqCollectionListPacket packet)
    {
        string stanzaId = packet.getStanzaId();
        _logger.Trace(stanzaId);
        _chatService?.LogPacket(false, packet, nameof(OnIqCollectionListReceived));

        lock (_syncRunningCollectionListRequests)
        {
            // Replies with unknown or already expired stanza IDs are dropped.
            if (!_syncRunningCollectionListRequests.TryRemove(stanzaId, out var iqCollectionListRequest))
                return;

            int receivedChatsCount = packet.Chats.Count;
            if (receivedChatsCount == 0)
            {
                IsSynchronized = true;
                return;
            }

            foreach (CollectionListChatElement collectionListChatElement in packet.Chats)
            {
                // Entries whose partner address contains "@chatrooms." get no retrieve request.
                if (!collectionListChatElement.With.Contains("@chatrooms."))
                {
                    RequestChatHistoryCollection(collectionListChatElement.With, collectionListChatElement.Start, 0);
                }
            }

            int firstIndex = packet.Set.IndexAt;
            int totalCount = packet.Set.Count;
            var isFirstPage = firstIndex == 0;
            // Example: first index 0 with 30 chats received and 75 available gives lastIndex 30,
            // which is not the last page, so the next request pages from 30. A page at index 60
            // with 15 chats reaches 75 and ends the list.
            int lastIndex = firstIndex + receivedChatsCount;
            bool isLastPage = lastIndex >= totalCount;
            _logger.Trace($"Count received: {receivedChatsCount}, count available: {totalCount}, index first received: {firstIndex}, is first page: {isFirstPage}, is last page: {isLastPage}");
            if (isLastPage)
            {
                // Start of the last received chat is the latest known chat message -> update the last sync time accordingly
                CollectionListChatElement latestChat = packet.Chats[packet.Chats.Count - 1];
                string lastMessageStartString = latestChat.Start;
                DateTime lastMessageStartDateTime = TimeStampFromSync(lastMessageStartString);
                // _lastSync only ever moves forward, even if a page reports an older start.
                if (lastMessageStartDateTime > _lastSync)
                {
                    _lastSync = lastMessageStartDateTime;
                }

                IsSynchronized = true;
                return;
            }

            // The next page keeps the original request's start, so the paging window does not
            // shift between pages.
            RequestChatHistoryCollectionList(string.Empty, iqCollectionListRequest.StartUtc,
                DateTime.MaxValue, lastIndex);
        }
    }

    /// <summary>
    /// Parses the timestamp with the invariant culture, converts it to UTC and adds offsetSeconds;
    /// a string that cannot be parsed logs a warning and yields the current UTC time instead.
    /// </summary>
    private DateTime TimeStampFromSync(string lastSyncUtcString, int offsetSeconds = 0)
    {
        if (!DateTime.TryParse(lastSyncUtcString, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var lastSync))
        {
            _logger.Warn("Could not parse timestamp: " + lastSyncUtcString);
            return DateTime.UtcNow;
        }

        if (offsetSeconds != 0)
            lastSync = lastSync.AddSeconds(offsetSeconds);
        return lastSync;
    }

    /// <summary>
    /// Handles one page of messages from a single conversation. On the last page it updates
    /// _lastSync; it then passes the messages to ChatService and requests the next page if there is
    /// one.
    /// </summary>
    internal void OnIqChatReceived(IqChatPacket packet)
    {
        string stanzaId = packet.getStanzaId();
        _logger.Trace(stanzaId);
        _chatService?.LogPacket(false, packet, nameof(OnIqChatReceived));

        lock (_syncRunningCollectionListRequests)
        {
            if (!_syncRunningCollectionRetrieveRequests.TryRemove(stanzaId, out var iqCollectionRetrieveRequest))
                return;

            int receivedMessagesCount = packet.Messages.Count;
            // An empty page ends paging for this conversation without touching IsSynchronized or
            // ChatService.
            if (receivedMessagesCount == 0) 
                return;

            int firstIndex = packet.Set.IndexAt;
            int totalCount = packet.Set.Count;
            var isFirstPage = firstIndex == 0;
            int lastIndex = firstIndex + packet.Messages.Count;
            bool isLastPage = lastIndex >= totalCount;
            _logger.Trace($"Count received: {receivedMessagesCount}, count available: {totalCount}, index first received: {firstIndex}, is first page: {isFirstPage}, is last page: {isLastPage}");

            if (isLastPage)
            {
                // Last received message is the latest known chat message -> update the last sync time accordingly
                ChatMessageElement latestMessage = packet.Messages[packet.Messages.Count - 1];
                int lastMessageSeconds = latestMessage.Seconds;
                // The message's Seconds are added to the collection start, so a start T with 90
                // seconds gives T plus 90 s.
                DateTime lastMessageStartDateTime = TimeStampFromSync(iqCollectionRetrieveRequest.Start, lastMessageSeconds);
                if (lastMessageStartDateTime > _lastSync)
                {
                    _lastSync = lastMessageStartDateTime;
                }

                IsSynchronized = true;
            }
            
            // Runs after the _lastSync update, so the last page already passes the new value.
            _chatService?.OnReceivedArchivedMessages(packet.Messages, iqCollectionRetrieveRequest.Start, iqCollectionRetrieveRequest.With, _lastSync, _ownJabberId);

            if (isLastPage)
                return;
            
            // Same partner and collection, continuing from the index just past this page.
            RequestChatHistoryCollection(iqCollectionRetrieveRequest.With, iqCollectionRetrieveRequest.Start, lastIndex);
        }
    }

    /// <summary>
    /// Stopping first clears pending requests and disables both timers before they are disposed.
    /// </summary>
    public void Dispose()
    {
        StopAutomaticChatHistorySynchronization();
        _syncChatHistoryTimer?.Dispose();
        _syncChatHistoryWaitForResponsesTimer?.Dispose();
    }
}
