/*
 * Keeps an in-memory cache of queues, their agents, their waiting calls and their statistics,
 * filled by three server-streaming gRPC subscriptions that start when the service activates. Each
 * streamed event is routed by its oneof case to a handler. Under the single `_caching` lock, the
 * handler looks up the per-queue SourceList or model and changes it, so subscribers obtained
 * through ConnectQueueAgents and ConnectQueueCalls receive the changes as DynamicData change sets.
 * Consumers may connect before a queue is known, because connecting creates an empty list under
 * that queue id for later events to fill. Teardown empties every cache, and GrabQueueCallAsync
 * sends a grab request through the base class retry helper.
 */
using DynamicData;
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Jalvotro.Onehub.Api.V1.Queue;
using Jalvotro.Onehub.Api.V1.Types;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Queue.Models;
using CYTEREN.Domain.Utils;
using CYTEREN.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CYTEREN.Domain.Services.Queue;

public class OneHubQueueService : OneHubService<QueueService.QueueServiceClient>, IOneHubQueueService
{
    #region Caching

    /// <summary>
    /// Queue models keyed by queue id. Only CacheQueue adds to it, and a removed-from-queue event
    /// deletes from it.
    /// </summary>
    private readonly Dictionary<string, OneHubQueue> _queues = new();
    /// <summary>
    /// Agent lists keyed by queue id. ConnectQueueAgents creates one empty, or CacheQueue creates
    /// one filled. Once a list exists, CacheQueue refills it in place, so existing subscribers keep
    /// receiving changes.
    /// </summary>
    private readonly Dictionary<string, SourceList<OneHubQueueAgent>> _queueAgentSources = new();
    /// <summary>
    /// Waiting-call lists keyed by queue id. Only ConnectQueueCalls creates them, so
    /// OnQueueCallAdded drops calls for any queue whose list has not yet been requested.
    /// </summary>
    private readonly Dictionary<string, SourceList<OneHubQueueCall>> _queueCallSources = new();
    /// <summary>
    /// Statistics keyed by queue id, created by whichever comes first: GetQueueStatistics or the
    /// first statistics event for that queue.
    /// </summary>
    private readonly Dictionary<string, OneHubQueueStatistics> _queueStatistics = new();
    /// <summary>
    /// One lock guards all four dictionaries and the lists they hold. The three stream loops run
    /// independently of the public accessors, and every handler takes this lock before touching
    /// shared state.
    /// </summary>
    private readonly object _caching = new();

    #endregion Caching

    /// <summary>
    /// The connection service is optional and is passed unchanged to the base class.
    /// </summary>
    public OneHubQueueService(IOneHubConnectionService? oneHubConnectionService = null) : base(oneHubConnectionService)
    {
    }

    /// <summary>
    /// Returns Connect on the shared list for this queue, so every subscriber to the same queue
    /// observes one list. When no list exists yet, an empty one is registered, and CacheQueue fills
    /// it once the queue arrives.
    /// </summary>
    public IObservable<IChangeSet<OneHubQueueAgent>> ConnectQueueAgents(string queueId)
    {
        lock (_caching)
        {
            if (_queueAgentSources.TryGetValue(queueId, out SourceList<OneHubQueueAgent>? sourceList))
                return sourceList.Connect();

            sourceList = new SourceList<OneHubQueueAgent>();
            _queueAgentSources.Add(queueId, sourceList);
            return sourceList.Connect();
        }
    }

    /// <summary>
    /// The only place a call list is created. Queue-call events for a queue are ignored until some
    /// caller has connected to it here.
    /// </summary>
    public IObservable<IChangeSet<OneHubQueueCall>> ConnectQueueCalls(string queueId)
    {
        lock (_caching)
        {
            if (_queueCallSources.TryGetValue(queueId, out SourceList<OneHubQueueCall>? sourceList))
                return sourceList.Connect();

            sourceList = new SourceList<OneHubQueueCall>();
            _queueCallSources.Add(queueId, sourceList);
            return sourceList.Connect();
        }
    }

    /// <summary>
    /// Copies the values under the lock so the caller can enumerate without holding it. The
    /// OneHubQueue objects in the copy are the same instances the event handlers modify.
    /// </summary>
    public List<OneHubQueue> GetQueues()
    {
        lock (_caching)
        {
            return _queues.Values.ToList();
        }
    }

    /// <summary>
    /// Returns the cached instance the statistics stream later updates in place, so a caller
    /// holding it sees later values. When the instance has to be created, it starts with only the
    /// queue id until the first statistics event arrives.
    /// </summary>
    public OneHubQueueStatistics GetQueueStatistics(string queueId)
    {
        lock (_caching)
        {
            if (_queueStatistics.TryGetValue(queueId, out OneHubQueueStatistics? queueStatistics))
                return queueStatistics;
            else
            {
                queueStatistics = new OneHubQueueStatistics(queueId);
                // TryGetValue has just failed inside the same lock, so this add succeeds.
                _queueStatistics.TryAdd(queueId, queueStatistics);
                return queueStatistics;
            }
        }
    }

    /// <summary>
    /// Returns without sending when either id is null or empty. Any failure is logged and
    /// swallowed, so the caller cannot tell whether the grab succeeded.
    /// </summary>
    public async Task GrabQueueCallAsync(string queueId, string callId, string? phoneId = null)
    {
        if (string.IsNullOrEmpty(queueId) || string.IsNullOrEmpty(callId))
            return;

        try
        {
            // The call id string goes through OneHubUtils.ConvertToGrpcCallId rather than being
            // wrapped directly like the queue id.
            GrabQueueCallRequest request = new()
            {
                QueueId = new QueueId { Id = queueId },
                CallId = OneHubUtils.ConvertToGrpcCallId(callId)
            };
            // PhoneId stays unset when no phone id is given, rather than being sent as an empty
            // id.
            if (!string.IsNullOrEmpty(phoneId))
                request.PhoneId = new PhoneId { Id = phoneId };

            // Runs through the base class retry helper, which supplies the client and a
            // cancellation token for each attempt.
            await ExecuteWithRetryAsync(
                async (service, cancelToken) => await service.GrabQueueCallAsync(request, cancellationToken: cancelToken));
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Base activation runs before the three subscriptions are registered. Each subscription is a
    /// delegate that receives a client and a cancellation token, and disposes its stream when the
    /// read loop ends.
    /// </summary>
    protected override async Task ActivateServiceAsync()
    {
        await base.ActivateServiceAsync();

        SubscribeEvents(
            async (service, cancellationToken) =>
            {
                using AsyncServerStreamingCall<QueueEventResponse> stream =
                    service.SubscribeQueueEvents(new Empty(), cancellationToken: cancellationToken);
                // Events are applied one at a time in arrival order. Oneof cases without a branch,
                // including an unset case, are skipped.
                await foreach (QueueEventResponse queueEventResponse in stream.ResponseStream.ReadAllAsync(cancellationToken))
                    switch (queueEventResponse.QueueEventCase)
                    {
                        case QueueEventResponse.QueueEventOneofCase.AddedToQueue:
                            OnAddedToQueue(queueEventResponse.AddedToQueue);
                            break;
                        case QueueEventResponse.QueueEventOneofCase.RemovedFromQueue:
                            OnRemovedFromQueue(queueEventResponse.RemovedFromQueue);
                            break;
                        case QueueEventResponse.QueueEventOneofCase.QueueNameChanged:
                            OnQueueNameChanged(queueEventResponse.QueueNameChanged);
                            break;
                        case QueueEventResponse.QueueEventOneofCase.QueueAgentAdded:
                            OnQueueAgentAdded(queueEventResponse.QueueAgentAdded);
                            break;
                        case QueueEventResponse.QueueEventOneofCase.QueueAgentRemoved:
                            OnQueueAgentRemoved(queueEventResponse.QueueAgentRemoved);
                            break;
                        case QueueEventResponse.QueueEventOneofCase.QueueAgentLoggedOn:
                            OnQueueAgentLoggedOn(queueEventResponse.QueueAgentLoggedOn);
                            break;
                        case QueueEventResponse.QueueEventOneofCase.QueueAgentLoggedOff:
                            OnQueueAgentLoggedOff(queueEventResponse.QueueAgentLoggedOff);
                            break;
                        case QueueEventResponse.QueueEventOneofCase.QueueAgentPauseStateChanged:
                            OnQueueAgentPauseStateChanged(queueEventResponse.QueueAgentPauseStateChanged);
                            break;
                    }
            }
        );

        SubscribeEvents(
            async (service, cancellationToken) =>
            {
                using AsyncServerStreamingCall<QueueCallEventResponse> stream =
                    service.SubscribeQueueCallEvents(new Empty(), cancellationToken: cancellationToken);
                // Call events go to handlers that locate the call by queue id and call id in the
                // call list created by ConnectQueueCalls.
                await foreach (QueueCallEventResponse queueCallEventResponse in stream.ResponseStream.ReadAllAsync(cancellationToken))
                    switch (queueCallEventResponse.QueueCallEventCase)
                    {
                        case QueueCallEventResponse.QueueCallEventOneofCase.QueueCallAdded:
                            OnQueueCallAdded(queueCallEventResponse.QueueCallAdded);
                            break;

                        case QueueCallEventResponse.QueueCallEventOneofCase.QueueCallRemoved:
                            OnQueueCallRemoved(queueCallEventResponse.QueueCallRemoved);
                            break;
                        case QueueCallEventResponse.QueueCallEventOneofCase.QueueCallStateChanged:
                            OnQueueCallStateChanged(queueCallEventResponse.QueueCallStateChanged);
                            break;
                        case QueueCallEventResponse.QueueCallEventOneofCase.QueueCallConnected:
                            OnQueueCallConnected(queueCallEventResponse.QueueCallConnected);
                            break;
                        case QueueCallEventResponse.QueueCallEventOneofCase.QueueCallPositionChanged:
                            OnQueueCallPositionChanged(queueCallEventResponse.QueueCallPositionChanged);
                            break;
                        case QueueCallEventResponse.QueueCallEventOneofCase.QueueCallAgentsChanged:
                            OnQueueCallAgentsChanged(queueCallEventResponse.QueueCallAgentsChanged);
                            break;
                    }
            }
        );

        SubscribeEvents(
            async (service, cancellationToken) =>
            {
                using AsyncServerStreamingCall<QueueStatisticsEventResponse> stream =
                    service.SubscribeQueueStatisticsEvents(new Empty(), cancellationToken: cancellationToken);
                // Statistics events carry a queue id and a full statistics message, not a change
                // kind, so every event is either an update or a first insert.
                await foreach (QueueStatisticsEventResponse queueStatisticsEventResponse in stream.ResponseStream.ReadAllAsync(cancellationToken))
                {
                    string queueId = queueStatisticsEventResponse.QueueId.Id;
                    Logger.Trace($"The queue statistics of queue {queueId} changed");

                    lock (_caching)
                    {
                        // An existing instance is updated in place, so references handed out by
                        // GetQueueStatistics stay current. Otherwise a new instance is built from
                        // this event's data.
                        if (TryGetOneHubQueueStatistics(queueId, out OneHubQueueStatistics? oneHubQueueStatistics) && oneHubQueueStatistics is not null)
                            oneHubQueueStatistics.Update(queueStatisticsEventResponse.QueueStatistics);
                        else
                        {
                            oneHubQueueStatistics = new OneHubQueueStatistics(queueId, queueStatisticsEventResponse.QueueStatistics);
                            _queueStatistics.TryAdd(queueId, oneHubQueueStatistics);
                        }
                    }
                }
            }
        );
    }

    /// <summary>
    /// Empties the dictionaries under the lock before base teardown. The SourceLists are only
    /// dropped, not cleared, so earlier subscribers keep their last items but receive no further
    /// changes, and the next Connect call creates a fresh list.
    /// </summary>
    protected override async Task CompleteTeardownAsync()
    {
        lock (_caching)
        {
            _queues.Clear();
            _queueAgentSources.Clear();
            _queueCallSources.Clear();
            _queueStatistics.Clear();
        }
        await base.CompleteTeardownAsync();
    }

    /// <summary>
    /// The caller must hold `_caching`. If the id is already cached, TryAdd fails and the old
    /// OneHubQueue stays in `_queues`, yet the agent list below is still refilled from the new
    /// queue's agents.
    /// </summary>
    private void CacheQueue(Jalvotro.Onehub.Api.V1.Queue.Queue queue)
    {
        OneHubQueue oneHubQueue = new(queue);

        string queueId = oneHubQueue.Id;
        if (!_queues.TryAdd(queueId, oneHubQueue))
            Logger.Warn($"Failed to add queue {queueId}");

        if (TryGetQueueAgents(queueId, out SourceList<OneHubQueueAgent>? queueAgentSource))
        {
            // Edit applies the clear and the refill as one batch, so subscribers get a single
            // change set rather than an empty list followed by a refill.
            queueAgentSource!.Edit(list =>
            {
                list.Clear();
                list.AddRange(oneHubQueue.QueueAgents);
            });
        }
        else
        {
            queueAgentSource = new SourceList<OneHubQueueAgent>();
            queueAgentSource.AddRange(oneHubQueue.QueueAgents);
            if (!_queueAgentSources.TryAdd(queueId, queueAgentSource))
                Logger.Warn($"Failed to add queue agent source of queue {queueId}");
        }
    }

    /// <summary>
    /// One event can carry several queues. Each is cached under its own lock acquisition.
    /// </summary>
    private void OnAddedToQueue(AddedToQueueEvent addedToQueueEvent)
    {
        foreach (Jalvotro.Onehub.Api.V1.Queue.Queue queue in addedToQueueEvent.Queues)
        {
            string queueId = queue.QueueId.Id;
            Logger.Debug($"Add queue {queue.Name} ({queueId})");
            lock (_caching)
            {
                CacheQueue(queue);
            }
        }
    }

    /// <summary>
    /// Removes the queue from all four caches. Lists already handed to subscribers are detached,
    /// not emptied.
    /// </summary>
    private void OnRemovedFromQueue(RemovedFromQueueEvent removedFromQueueEvent)
    {
        string queueId = removedFromQueueEvent.QueueId.Id;
        Logger.Debug($"Remove queue {queueId}");
        lock (_caching)
        {
            _queues.Remove(queueId);
            _queueAgentSources.Remove(queueId);
            _queueCallSources.Remove(queueId);
            _queueStatistics.Remove(queueId);
        }
    }

    /// <summary>
    /// Changes only the name on the cached model. A name change for an unknown queue is logged and
    /// ignored.
    /// </summary>
    private void OnQueueNameChanged(QueueNameChangedEvent queueNameChangedEvent)
    {
        string queueId = queueNameChangedEvent.QueueId.Id;
        string queueName = queueNameChangedEvent.Name;
        Logger.Debug($"Change queue name of queue {queueId} to {queueName}");
        lock (_caching)
        {
            if (!_queues.TryGetValue(queueId, out OneHubQueue? queue))
            {
                Logger.Warn($"Failed to update queue name of queue {queueId}");
                return;
            }

            queue.SetName(queueName);
        }
    }

    /// <summary>
    /// Dropped when the queue has no agent list. There is no duplicate check, so a second added
    /// event for the same user adds a second entry.
    /// </summary>
    private void OnQueueAgentAdded(QueueAgentAddedEvent queueAgentAddedEvent)
    {
        string queueId = queueAgentAddedEvent.QueueId.Id;
        QueueAgent queueAgent = queueAgentAddedEvent.QueueAgent;
        Logger.Debug($"Add queue agent {queueAgent.UserId} to queue {queueId}");
        lock (_caching)
        {
            if (!TryGetQueueAgents(queueId, out SourceList<OneHubQueueAgent>? queueAgentSource))
                return;

            queueAgentSource!.Add(new OneHubQueueAgent(queueAgent));
        }
    }

    /// <summary>
    /// Removes the first agent in this queue's list whose UserId matches. Does nothing if the queue
    /// or the agent is missing.
    /// </summary>
    private void OnQueueAgentRemoved(QueueAgentRemovedEvent queueAgentRemovedEvent)
    {
        string userId = queueAgentRemovedEvent.UserId.Id;
        string queueId = queueAgentRemovedEvent.QueueId.Id;
        Logger.Debug($"Remove queue agent {userId} from queue {queueId}");
        lock (_caching)
        {
            if (!TryGetQueueAgents(queueId, out SourceList<OneHubQueueAgent>? queueAgentSource))
                return;

            if (!TryGetQueueAgent(userId, queueAgentSource!.Items, out OneHubQueueAgent? queueAgent))
                return;

            queueAgentSource.Remove(queueAgent!);
        }
    }

    /// <summary>
    /// Looks up the agent by queue and user. If either is unknown, the event is dropped.
    /// </summary>
    private void OnQueueAgentLoggedOn(QueueAgentLoggedOnEvent queueAgentLoggedOnEvent)
    {
        string userId = queueAgentLoggedOnEvent.UserId.Id;
        string queueId = queueAgentLoggedOnEvent.QueueId.Id;
        Logger.Debug($"Log on queue agent {userId} of queue {queueId}");
        lock (_caching)
        {
            if (!TryGetQueueAgent(queueId, userId, out OneHubQueueAgent? queueAgent))
                return;

            queueAgent!.SetLoggedIn(true);
        }
    }

    /// <summary>
    /// Mirrors OnQueueAgentLoggedOn, setting the logged-in flag to false.
    /// </summary>
    private void OnQueueAgentLoggedOff(QueueAgentLoggedOffEvent queueAgentLoggedOffEvent)
    {
        string userId = queueAgentLoggedOffEvent.UserId.Id;
        string queueId = queueAgentLoggedOffEvent.QueueId.Id;
        Logger.Debug($"Log off queue agent {userId} from queue {queueId}");
        lock (_caching)
        {
            if (!TryGetQueueAgent(queueId, userId, out OneHubQueueAgent? queueAgent))
                return;

            queueAgent!.SetLoggedIn(false);
        }
    }

    /// <summary>
    /// The event carries no queue id, so the pause flag is applied to the user's entry in every
    /// cached queue. Within each list, only the first entry with that user id is changed.
    /// </summary>
    private void OnQueueAgentPauseStateChanged(QueueAgentPauseStateChangedEvent queueAgentPauseStateChangedEvent)
    {
        string userId = queueAgentPauseStateChangedEvent.UserId.Id;
        bool isInQueuePause = queueAgentPauseStateChangedEvent.InQueuePause;
        Logger.Trace($"Update queue agent {userId} pause state to {isInQueuePause}");
        lock (_caching)
        {
            foreach (SourceList<OneHubQueueAgent>? queueAgentSource in _queueAgentSources.Values)
                if (!TryGetQueueAgent(userId, queueAgentSource.Items, out OneHubQueueAgent? queueAgent))
                    continue;
                else
                    queueAgent!.SetInQueuePause(isInQueuePause);
        }
    }

    /// <summary>
    /// The queue id is read inside the loop but is the same for every call. If the call list is
    /// missing, the return leaves the whole method, so either all of the event's calls are added or
    /// none are.
    /// </summary>
    private void OnQueueCallAdded(QueueCallAddedEvent queueCallAddedEvent)
    {
        foreach (QueueCall queueCall in queueCallAddedEvent.QueueCalls)
        {
            string queueId = queueCallAddedEvent.QueueId.Id;
            CallId callId = queueCall.CallId;
            Logger.Debug($"Add queue call {callId} from {queueCall.CallerNumber} to queue {queueId} on position {queueCall.Position}");
            lock (_caching)
            {
                if (!TryGetQueueCallsCache(queueId, out SourceList<OneHubQueueCall>? queueCallSource))
                    return;

                OneHubQueueCall newQueueCall = new(queueId, queueCall);
                queueCallSource?.Add(newQueueCall);

                // Logs the bot output carried with the new call.
                Logger.Debug($"iQueue bot result: {newQueueCall.BotOutput.ToDebugString()}");
            }
        }
    }

    /// <summary>
    /// After removing the call, clears the call from every agent in that queue still associated
    /// with this call id. Passing null user ids means no agent is exempt.
    /// </summary>
    private void OnQueueCallRemoved(QueueCallRemovedEvent queueCallRemovedEvent)
    {
        string queueId = queueCallRemovedEvent.QueueId.Id;
        string callId = queueCallRemovedEvent.CallId.Id;
        Logger.Debug($"Remove queue call {callId} to queue {queueId}");
        lock (_caching)
        {
            if (!TryGetQueueCallsCache(queueId, out SourceList<OneHubQueueCall>? queueCallSource))
                return;

            if (!TryGetQueueCall(callId, queueCallSource!.Items, out OneHubQueueCall? queueCall))
                return;

            queueCallSource.Remove(queueCall!);

            if (!TryGetQueueAgents(queueId, out SourceList<OneHubQueueAgent>? queueAgentSource))
                return;

            UnassignQueueCallAgents(queueAgentSource!.Items, callId, null);
        }
    }

    /// <summary>
    /// The protobuf enum is cast by its numeric value, so OneHubQueueCallState has to keep the same
    /// numbering as the wire enum.
    /// </summary>
    private void OnQueueCallStateChanged(QueueCallStateChangedEvent queueCallStateChangedEvent)
    {
        string queueId = queueCallStateChangedEvent.QueueId.Id;
        string callId = queueCallStateChangedEvent.CallId.Id;
        OneHubQueueCallState queueCallState = (OneHubQueueCallState)queueCallStateChangedEvent.QueueCallState;

        Logger.Debug($"Update queue call {callId} state to {queueCallState} of queue {queueId}");

        lock (_caching)
        {
            if (!TryGetQueueCall(queueId, callId, out OneHubQueueCall? queueCall))
                return;

            queueCall!.SetState(queueCallState);
        }
    }

    /// <summary>
    /// The gRPC timestamp goes through TimeUtils.ConvertFromGrpcTimestamp before it is stored on
    /// the call.
    /// </summary>
    private void OnQueueCallConnected(QueueCallConnectedEvent queueCallConnectedEvent)
    {
        string callId = queueCallConnectedEvent.CallId.Id;
        string queueId = queueCallConnectedEvent.QueueId.Id;
        DateTime connectedTime = TimeUtils.ConvertFromGrpcTimestamp(queueCallConnectedEvent.ConnectedTime);
        Logger.Debug($"Update queue call {callId} connected time {connectedTime} of queue {queueId}");
        lock (_caching)
        {
            if (!TryGetQueueCall(queueId, callId, out OneHubQueueCall? queueCall))
                return;

            queueCall!.SetConnectedTime(connectedTime);
        }
    }

    /// <summary>
    /// Stores the position the server sends; the other calls' positions are left as they are.
    /// </summary>
    private void OnQueueCallPositionChanged(QueueCallPositionChangedEvent queueCallPositionChangedEvent)
    {
        string queueId = queueCallPositionChangedEvent.QueueId.Id;
        string callId = queueCallPositionChangedEvent.CallId.Id;
        int position = queueCallPositionChangedEvent.Position;

        Logger.Debug($"Update queue call {callId} position to {position} of queue {queueId}");
        lock (_caching)
        {
            if (!TryGetQueueCall(queueId, callId, out OneHubQueueCall? queueCall))
                return;

            queueCall!.SetPosition(position);
        }
    }

    /// <summary>
    /// Requires both the call and the queue's agent list. Agents not in the new list lose this
    /// call, then each listed agent is set to it. Example: previously A and B, now B and C gives A
    /// unassigned, B set again, C assigned. Listed users absent from the queue's agent list are
    /// skipped.
    /// </summary>
    private void OnQueueCallAgentsChanged(QueueCallAgentsChangedEvent queueCallAgentsChangedEvent)
    {
        string queueId = queueCallAgentsChangedEvent.QueueId.Id;
        string callId = queueCallAgentsChangedEvent.CallId.Id;

        Logger.Debug($"Update queue call {callId} agent assignments of queue {queueId}");
        lock (_caching)
        {
            if (!TryGetQueueCall(queueId, callId, out OneHubQueueCall? queueCall))
                return;

            if (!TryGetQueueAgents(queueId, out SourceList<OneHubQueueAgent>? queueAgentSource))
                return;

            IEnumerable<OneHubQueueAgent> queueAgents = queueAgentSource!.Items;
            RepeatedField<UserId> userIds = queueCallAgentsChangedEvent.UserIds;

            UnassignQueueCallAgents(queueAgents, callId, userIds);
            AssignQueueCallAgents(userIds, queueAgentSource, queueCall!);
        }
    }

    /// <summary>
    /// An agent loses its call only if its associated call has this id and it is not among userIds.
    /// With userIds null, every agent on the call is cleared.
    /// </summary>
    private static void UnassignQueueCallAgents(IEnumerable<OneHubQueueAgent> queueAgents, string callId, RepeatedField<UserId>? userIds = null)
    {
        foreach (OneHubQueueAgent queueAgent in queueAgents)
        {
            OneHubQueueCall? associatedCall = queueAgent.AssociatedCall;
            if (associatedCall is not null && associatedCall.CallId.Equals(callId))
                if (userIds is null || !userIds.Any(userId => userId.Id.Equals(queueAgent.UserId)))
                    queueAgent.SetCall(null);
        }
    }

    /// <summary>
    /// User ids with no matching agent in the list are skipped; the lookup logs each miss.
    /// </summary>
    private void AssignQueueCallAgents(RepeatedField<UserId> userIds, SourceList<OneHubQueueAgent> queueAgentSource, OneHubQueueCall queueCall)
    {
        foreach (UserId userId in userIds)
            if (TryGetQueueAgent(userId.Id, queueAgentSource.Items, out OneHubQueueAgent? queueAgent))
                queueAgent!.SetCall(queueCall);
    }

    /// <summary>
    /// Queue-scoped lookup, not to be confused with the overload taking (userId, list). It logs
    /// only when the queue's list is missing, not when the user is absent from it.
    /// </summary>
    private bool TryGetQueueAgent(string queueId, string userId, out OneHubQueueAgent? queueAgent)
    {
        queueAgent = null;
        if (TryGetQueueAgents(queueId, out SourceList<OneHubQueueAgent>? queueAgents))
        {
            queueAgent = queueAgents!.Items.FirstOrDefault(qA => qA.UserId.Equals(userId));
            return queueAgent is not null;
        }

        Logger.Debug($"The queue agent {userId} in the queue {queueId} was not found");
        return false;
    }

    /// <summary>
    /// Searches an already-obtained list and logs when no agent has the given user id.
    /// </summary>
    private bool TryGetQueueAgent(string userId, IEnumerable<OneHubQueueAgent> queueAgents, out OneHubQueueAgent? queueAgent)
    {
        queueAgent = queueAgents.FirstOrDefault(ohQueueAgent => ohQueueAgent.UserId.Equals(userId));
        if (queueAgent is null)
        {
            Logger.Debug($"The queue agent {userId} was not found");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Takes no lock of its own, so callers must already hold `_caching`.
    /// </summary>
    private bool TryGetQueueAgents(string queueId, out SourceList<OneHubQueueAgent>? queueAgentSource)
    {
        queueAgentSource = null;
        if (_queueAgentSources.TryGetValue(queueId, out queueAgentSource))
            return true;

        Logger.Debug($"The queue agent source for queue {queueId} was not found");
        return false;
    }

    /// <summary>
    /// Like the queue-scoped agent lookup, it logs only when the call list is missing. An unknown
    /// call id just returns false.
    /// </summary>
    private bool TryGetQueueCall(string queueId, string callId, out OneHubQueueCall? queueCall)
    {
        queueCall = null;
        if (TryGetQueueCallsCache(queueId, out SourceList<OneHubQueueCall>? queueCallSource))
        {
            queueCall = queueCallSource?.Items.FirstOrDefault(qC => qC.CallId.Equals(callId));
            return queueCall is not null;
        }

        Logger.Debug($"The queue call {callId} in the queue {queueId} was not found");
        return false;
    }

    /// <summary>
    /// Searches an already-obtained call list by exact CallId match and logs misses.
    /// </summary>
    private bool TryGetQueueCall(string callId, IEnumerable<OneHubQueueCall> queueCalls, out OneHubQueueCall? queueCall)
    {
        queueCall = queueCalls.FirstOrDefault(qC => qC.CallId.Equals(callId));
        if (queueCall is null)
        {
            Logger.Debug($"The queue call {callId} was not found");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Takes no lock of its own, so callers must already hold `_caching`.
    /// </summary>
    private bool TryGetQueueCallsCache(string queueId, out SourceList<OneHubQueueCall>? queueCallSource)
    {
        queueCallSource = null;

        if (_queueCallSources.TryGetValue(queueId, out queueCallSource))
            return true;

        Logger.Debug($"The queue call source for queue {queueId} was not found");
        return false;
    }

    /// <summary>
    /// Used only by the statistics stream, inside its lock. A miss is logged before the caller
    /// creates the entry.
    /// </summary>
    private bool TryGetOneHubQueueStatistics(string queueId, out OneHubQueueStatistics? oneHubQueueStatistics)
    {
        oneHubQueueStatistics = null;
        if (_queueStatistics.TryGetValue(queueId, out oneHubQueueStatistics))
            return true;

        Logger.Debug($"The queue statistics for queue {queueId} was not found");
        return false;
    }
}
