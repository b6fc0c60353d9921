/*
 * Keeps client-side presence state for users and groups on top of a gRPC presence service. Callers
 * subscribe ids, and the service caches one reference-counted state object per id, which a server
 * event stream then mutates and pushes to two ReplaySubjects. SubscribeSingleAsync and
 * SubscribeManyAsync raise the count for each caller and, outside resubscription, only contact the
 * server for ids not yet cached. UnsubscribeManyAsync lowers the count and sends an unsubscribe
 * only once it drops to zero or below. ActivateServiceAsync opens the event stream, re-sends every
 * cached id, then dispatches events to the On* handlers, which update only ids present in the
 * caches. GetAlwaysRedirects and GetTelephonyDetails are one-shot queries that never touch the
 * caches.
 */
using Jalvotro.Onehub.Api.V1.Presence;
using Jalvotro.Onehub.Api.V1.Types;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Group;
using CYTEREN.Domain.Services.Presence.Models;
using CYTEREN.Domain.Services.Redirect.Models;
using CYTEREN.Domain.Services.User;
using CYTEREN.Domain.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace CYTEREN.Domain.Services.Presence
{
    /// <summary>
    /// ExecuteWithRetryAsync, SubscribeEvents and the activate and teardown hooks overridden below
    /// come from the base class; every server call here goes through ExecuteWithRetryAsync with the
    /// client it supplies.
    /// </summary>
    public class OneHubPresenceService : OneHubService<PresenceService.PresenceServiceClient>, IOneHubPresenceService
    {
        /// <summary>
        /// Both name services are used only to put readable names into log lines; no state decision
        /// depends on them.
        /// </summary>
        private readonly IOneHubUserService _oneHubUserService;
        private readonly IOneHubGroupService _oneHubGroupService;

        /// <summary>
        /// A ReplaySubject with buffer size 1 keeps a single last value across all ids, so a late
        /// subscriber receives only the most recent change of whichever user changed last, not the
        /// latest state of every user.
        /// </summary>
        private readonly ReplaySubject<OneHubUserPresenceState> _userPresenceStateChanged;
        private readonly ReplaySubject<OneHubGroupPresenceState> _groupPresenceStateChanged;

        /// <summary>
        /// One shared object per id: the same instance is returned to every subscriber, carries the
        /// reference count, and is mutated in place by the event handlers, so emitted values and
        /// values returned earlier are the same live object.
        /// </summary>
        private readonly ConcurrentDictionary<string, OneHubUserPresenceState> _userPresenceStates;
        private readonly ConcurrentDictionary<string, OneHubGroupPresenceState> _groupPresenceStates;
        /// <summary>
        /// Keys are "user:&lt;id&gt;" or "group:&lt;id&gt;", so a user and a group with the same
        /// id, e.g. "user:42" and "group:42", never share one in-flight call; an entry exists only
        /// while its call runs, because the Lazy removes itself in its finally block.
        /// </summary>
        private readonly ConcurrentDictionary<string, Lazy<Task<OneHubPresenceState>>> _inflightSingleSubscriptions;
        /// <summary>
        /// One lock shared by both caches; it pairs each reference-count change with the cache
        /// lookup, insertion or removal that goes with it, so a subscribe hit cannot raise the
        /// count of an entry that an unsubscribe is removing at the same moment.
        /// </summary>
        private readonly object _refCountLock = new object();

        public OneHubPresenceService(
            IOneHubConnectionService oneHubConnectionService = null,
            IOneHubUserService oneHubUserService = null,
            IOneHubGroupService oneHubGroupService = null)
            : base(oneHubConnectionService)
        {
            // Both dependencies pass through ValidateUtils.EnsureService before being stored; the
            // connection service is handed to the base constructor unchanged.
            _oneHubUserService = ValidateUtils.EnsureService(oneHubUserService);
            _oneHubGroupService = ValidateUtils.EnsureService(oneHubGroupService);

            _userPresenceStateChanged = new ReplaySubject<OneHubUserPresenceState>(1);
            _groupPresenceStateChanged = new ReplaySubject<OneHubGroupPresenceState>(1);

            _userPresenceStates = new ConcurrentDictionary<string, OneHubUserPresenceState>();
            _groupPresenceStates = new ConcurrentDictionary<string, OneHubGroupPresenceState>();
            _inflightSingleSubscriptions = new ConcurrentDictionary<string, Lazy<Task<OneHubPresenceState>>>();
        }

        /// <summary>
        /// AsObservable hides the subject's identity, so consumers can observe changes but cannot
        /// push values into it or complete it.
        /// </summary>
        public IObservable<OneHubUserPresenceState> UserPresenceStateChanged => _userPresenceStateChanged.AsObservable();

        public IObservable<OneHubGroupPresenceState> GroupPresenceStateChanged => _groupPresenceStateChanged.AsObservable();

        /// <summary>
        /// Returns the shared cached state for the user with its reference count raised by one, or
        /// null when the server sends no state or the subscription fails inside
        /// SubscribeSingleAsync. Each non-null result holds one reference that a later
        /// UnsubscribeUserPresenceStatesAsync call releases.
        /// </summary>
        public async Task<OneHubUserPresenceState> SubscribeUserPresenceStateAsync(string userId)
        {
            ValidateUtils.EnsureNotNullOrEmpty(userId, nameof(userId));
            return await SubscribeSingleAsync<OneHubUserPresenceState, UserPresenceState>(
                userId,
                _userPresenceStates,
                logLabel: "user",
                buildRequest: id => new SubscribePresenceStatesRequest
                {
                    UserIdList = new UserIdList { UserIds = { OneHubUtils.ConvertToGrpcUserId(id) } },
                    ReturnPresenceStates = true
                },
                selectStateFromResponse: response => response.PresenceStates.First().UserPresenceState,
                extractId: state => state.UserId.Id,
                convert: state => OneHubUtils.ConvertToUserPresenceState(state),
                logInitialState: state =>
                {
                    // This logger callback runs once, inside the shared gRPC call, and not once
                    // per caller that awaits it.
                    var userName = _oneHubUserService.TryResolveUserName(state.Id);
                    Logger.Debug($"Initial presence state for user {state.Id} ({userName}): TelephonyState={state.TelephonyState}, DndEnabled={state.DoNotDisturb}, RedirectEnabled={state.RedirectEnabled}, ChatState={state.ChatState}, ChatStateMessage='{state.ChatStateMessage}'");
                });
        }

        public async Task<OneHubGroupPresenceState> SubscribeGroupPresenceStateAsync(string groupId)
        {
            ValidateUtils.EnsureNotNullOrEmpty(groupId, nameof(groupId));
            // Same flow as the user variant, with group ids in the request and group names in the
            // log line.
            return await SubscribeSingleAsync<OneHubGroupPresenceState, GroupPresenceState>(
                groupId,
                _groupPresenceStates,
                logLabel: "group",
                buildRequest: id => new SubscribePresenceStatesRequest
                {
                    GroupIdList = new GroupIdList { GroupIds = { OneHubUtils.ConvertToGrpcGroupId(id) } },
                    ReturnPresenceStates = true
                },
                selectStateFromResponse: response => response.PresenceStates.First().GroupPresenceState,
                extractId: state => state.GroupId.Id,
                convert: state => OneHubUtils.ConvertToGroupPresenceState(state),
                logInitialState: state =>
                {
                    var groupName = _oneHubGroupService.TryResolveGroupName(state.Id);
                    Logger.Debug($"Initial presence state for group {state.Id} ({groupName}): TelephonyState={state.TelephonyState}, RedirectEnabled={state.RedirectEnabled}");
                });
        }

        /// <summary>
        /// The public entry always passes resubscribe false, so ids already cached are counted
        /// locally instead of being sent again.
        /// </summary>
        public async Task<List<OneHubUserPresenceState>> SubscribeUserPresenceStatesAsync(List<string> userIds)
        {
            return await SubscribeUserPresenceStatesAsync(userIds, resubscribe: false);
        }

        /// <summary>
        /// Re-sends every id currently cached so the server tracks them again, e.g. after the event
        /// stream is reopened. The key list is a snapshot, so ids added or removed while the call
        /// runs are not reflected. An empty cache returns without any server call.
        /// </summary>
        private async Task ReSubscribeUserPresenceStatesAsync()
        {
            var storedIds = _userPresenceStates.Keys.ToList();
            if (storedIds.Count == 0)
            {
                return;
            }

            // resubscribe true sends all stored ids and leaves their reference counts untouched,
            // since their holders already own references.
            await SubscribeUserPresenceStatesAsync(storedIds, resubscribe: true);
        }

        /// <summary>
        /// Shared by the public subscribe and by ReSubscribeUserPresenceStatesAsync. The callbacks
        /// tell SubscribeManyAsync how to build the user request, pick user states out of the
        /// response and key them by user id.
        /// </summary>
        private async Task<List<OneHubUserPresenceState>> SubscribeUserPresenceStatesAsync(List<string> userIds, bool resubscribe)
        {
            // This check runs before SubscribeManyAsync and outside its try block, so whatever it
            // raises for null or empty input reaches the caller instead of being logged.
            ValidateUtils.EnsureNotNullOrEmpty(userIds, nameof(userIds));

            return await SubscribeManyAsync<OneHubUserPresenceState, UserPresenceState>(
                userIds,
                _userPresenceStates,
                logLabel: "user",
                resubscribe: resubscribe,
                buildRequest: ids => new SubscribePresenceStatesRequest
                {
                    UserIdList = new UserIdList { UserIds = { ids.Select(OneHubUtils.ConvertToGrpcUserId) } },
                    ReturnPresenceStates = true
                },
                selectStatesFromResponse: response => response.PresenceStates.Select(ps => ps.UserPresenceState),
                extractId: state => state.UserId.Id,
                convert: state => OneHubUtils.ConvertToUserPresenceState(state),
                logInitialState: state =>
                {
                    var userName = _oneHubUserService.TryResolveUserName(state.Id);
                    Logger.Debug($"Initial presence state for user {state.Id} ({userName}): TelephonyState={state.TelephonyState}, DndEnabled={state.DoNotDisturb}, RedirectEnabled={state.RedirectEnabled}, ChatState={state.ChatState}, ChatStateMessage='{state.ChatStateMessage}'");
                });
        }

        /// <summary>
        /// The public entry always passes resubscribe false, so cached group ids are counted
        /// locally instead of being re-sent.
        /// </summary>
        public async Task<List<OneHubGroupPresenceState>> SubscribeGroupPresenceStatesAsync(List<string> groupIds)
        {
            return await SubscribeGroupPresenceStatesAsync(groupIds, resubscribe: false);
        }

        /// <summary>
        /// Snapshot of the cached group ids; an empty cache skips the server call, otherwise every
        /// id is re-sent with counts left unchanged.
        /// </summary>
        private async Task ReSubscribeGroupPresenceStatesAsync()
        {
            var storedIds = _groupPresenceStates.Keys.ToList();
            if (storedIds.Count == 0)
            {
                return;
            }

            await SubscribeGroupPresenceStatesAsync(storedIds, resubscribe: true);
        }

        /// <summary>
        /// Group counterpart of the private user overload, with the same validation placed outside
        /// SubscribeManyAsync's error handling.
        /// </summary>
        private async Task<List<OneHubGroupPresenceState>> SubscribeGroupPresenceStatesAsync(List<string> groupIds, bool resubscribe)
        {
            ValidateUtils.EnsureNotNullOrEmpty(groupIds, nameof(groupIds));

            return await SubscribeManyAsync<OneHubGroupPresenceState, GroupPresenceState>(
                groupIds,
                _groupPresenceStates,
                logLabel: "group",
                resubscribe: resubscribe,
                buildRequest: ids => new SubscribePresenceStatesRequest
                {
                    GroupIdList = new GroupIdList { GroupIds = { ids.Select(OneHubUtils.ConvertToGrpcGroupId) } },
                    ReturnPresenceStates = true
                },
                selectStatesFromResponse: response => response.PresenceStates.Select(ps => ps.GroupPresenceState),
                extractId: state => state.GroupId.Id,
                convert: state => OneHubUtils.ConvertToGroupPresenceState(state),
                logInitialState: state =>
                {
                    var groupName = _oneHubGroupService.TryResolveGroupName(state.Id);
                    Logger.Debug($"Initial presence state for group {state.Id} ({groupName}): TelephonyState={state.TelephonyState}, RedirectEnabled={state.RedirectEnabled}");
                });
        }

        /// <summary>
        /// Releases one reference per listed id. Ids that are not cached are skipped silently, and
        /// the server is told only about ids whose count reaches zero or below.
        /// </summary>
        public async Task UnsubscribeUserPresenceStatesAsync(string[] userIds)
        {
            ValidateUtils.EnsureNotNullOrEmpty(userIds, nameof(userIds));

            await UnsubscribeManyAsync(
                userIds,
                _userPresenceStates,
                logLabel: "user",
                buildRequest: ids => new UnsubscribePresenceStatesRequest
                {
                    UserIdList = new UserIdList
                    {
                        UserIds = { ids.Select(OneHubUtils.ConvertToGrpcUserId) }
                    }
                });
        }

        /// <summary>
        /// Group counterpart of the user unsubscribe, with the same reference-count rules applied
        /// to the group cache.
        /// </summary>
        public async Task UnsubscribeGroupPresenceStatesAsync(string[] groupIds)
        {
            ValidateUtils.EnsureNotNullOrEmpty(groupIds, nameof(groupIds));

            await UnsubscribeManyAsync(
                groupIds,
                _groupPresenceStates,
                logLabel: "group",
                buildRequest: ids => new UnsubscribePresenceStatesRequest
                {
                    GroupIdList = new GroupIdList
                    {
                        GroupIds = { ids.Select(OneHubUtils.ConvertToGrpcGroupId) }
                    }
                });
        }

        /// <summary>
        /// Sends one Redirect detail request for a user or group and converts every redirect in the
        /// response to OneHubRedirect. Any exception is logged and swallowed, and the list
        /// collected so far is returned, which is empty when the call itself failed.
        /// </summary>
        public async Task<List<OneHubRedirect>> GetAlwaysRedirects(string targetId, PresenceTarget presenceTarget)
        {
            ValidateUtils.EnsureNotNullOrEmpty(targetId, nameof(targetId));

            var redirects = new List<OneHubRedirect>();
            try
            {
                // The target decides whether the request carries a user id or a group id; see
                // CreatePresenceDetailsRequest.
                var request = CreatePresenceDetailsRequest(targetId, presenceTarget, PresenceDetailType.Redirect);
                var response = await ExecuteWithRetryAsync(async (service, cancelToken) => await service.GetPresenceDetailsAsync(request, cancellationToken: cancelToken).ResponseAsync);

                var userName = _oneHubUserService.TryResolveUserName(targetId);
                // A null response or a response with zero redirects leaves the list empty and only
                // logs.
                if (response != null && response.RedirectDetails.Redirects.Count > 0)
                {
                    redirects.AddRange(response.RedirectDetails.Redirects.Select(r => new OneHubRedirect(r)));
                    // The joined detail string is built only for the debug log and is not part of
                    // the result.
                    var redirectDetails = string.Join(", ",
                        redirects.Select(r => $"RedirectId='{r.RedirectId}', " +
                                              $"PhoneNumber='{r.PhoneNumber}', " +
                                              $"RedirectType={r.RedirectType}, " +
                                              $"Target='{r.TargetDisplayText}', " +
                                              $"Enabled={r.Enabled}, " +
                                              $"Visible={r.Visible}, " +
                                              $"Timeout={r.Timeout}"));
                    Logger.Debug($"Redirects returned for {targetId} ({userName}): {redirects.Count}. Details: [{redirectDetails}]");
                }
                else
                {
                    Logger.Debug($"No redirects returned for {targetId} ({userName})");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return redirects;
        }

        /// <summary>
        /// Sends one Telephony detail request and maps each entry to OneHubTelephonyDetail. As with
        /// redirects, errors are logged and swallowed, and an empty or partially filled list is
        /// returned.
        /// </summary>
        public async Task<List<OneHubTelephonyDetail>> GetTelephonyDetails(string targetId, PresenceTarget presenceTarget)
        {
            ValidateUtils.EnsureNotNullOrEmpty(targetId, nameof(targetId));

            var telephonyDetails = new List<OneHubTelephonyDetail>();
            try
            {
                var request = CreatePresenceDetailsRequest(targetId, presenceTarget, PresenceDetailType.Telephony);
                var response = await ExecuteWithRetryAsync(async (service, cancelToken) => await service.GetPresenceDetailsAsync(request, cancellationToken: cancelToken).ResponseAsync);

                var userName = _oneHubUserService.TryResolveUserName(targetId);
                if (response != null && response.TelephonyDetails.TelephonyDetails_.Count > 0)
                {
                    telephonyDetails.AddRange(response.TelephonyDetails.TelephonyDetails_.Select(t =>
                        new OneHubTelephonyDetail(
                            t.Description,
                            t.Number,
                            (Call.Models.OneHubCallState)t.CallState,
                            t.Duration.ToTimeSpan(),
                            Suppressed: false)));

                    var telephonyDetailsString = string.Join(", ",
                        telephonyDetails.Select(t =>
                            $"Description='{t.Description}', " +
                            $"Number='{t.Number}', " +
                            $"CallState={t.CallState}, " +
                            $"Duration={t.Duration}"));

                    Logger.Debug($"Telephony details returned for {targetId} ({userName}): {telephonyDetails.Count}. Details: [{telephonyDetailsString}]");
                }
                else
                {
                    Logger.Debug($"No telephony details returned for {targetId} ({userName})");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return telephonyDetails;
        }

        /// <summary>
        /// Runs the base activation first, then registers the event-stream delegate with
        /// SubscribeEvents; each run of that delegate re-sends the cached ids before any event is
        /// read.
        /// </summary>
        protected override async Task ActivateServiceAsync()
        {
            await base.ActivateServiceAsync();

            SubscribeEvents(async (service, cancellationToken) =>
            {
                // The using declaration disposes the streaming call when the delegate exits,
                // whether the stream ends, is cancelled or throws.
                using var stream = service.SubscribePresenceEvents(new Empty(), cancellationToken: cancellationToken);
                // The stream call is started before resubscribing, and reading only begins after
                // both resubscribe calls finish. Because resubscribe mode leaves counts alone,
                // repeated runs of this delegate do not inflate references.
                await ReSubscribeUserPresenceStatesAsync();
                await ReSubscribeGroupPresenceStatesAsync();

                // ReadAllAsync ends when the server completes the stream; cancellation through the
                // token ends it with an exception instead.
                await foreach (var presenceEvent in stream.ResponseStream.ReadAllAsync(cancellationToken))
                {
                    // Event cases not listed below are read and ignored.
                    switch (presenceEvent.PresenceEventCase)
                    {
                        case PresenceEventResponse.PresenceEventOneofCase.PresenceStateSubscribed:
                            OnPresenceStateSubscribed(presenceEvent.PresenceStateSubscribed);
                            break;

                        case PresenceEventResponse.PresenceEventOneofCase.TelephonyStateChanged:
                            OnTelephonyStateChanged(presenceEvent.TelephonyStateChanged);
                            break;

                        case PresenceEventResponse.PresenceEventOneofCase.ChatStateChanged:
                            OnChatStateChanged(presenceEvent.ChatStateChanged);
                            break;

                        case PresenceEventResponse.PresenceEventOneofCase.ChatStateMessageChanged:
                            OnChatStateMessageChanged(presenceEvent.ChatStateMessageChanged);
                            break;

                        case PresenceEventResponse.PresenceEventOneofCase.DoNotDisturbStatusChanged:
                            OnDoNotDisturbChanged(presenceEvent.DoNotDisturbStatusChanged);
                            break;

                        case PresenceEventResponse.PresenceEventOneofCase.RedirectStatusChanged:
                            OnRedirectActiveChanged(presenceEvent.RedirectStatusChanged);
                            break;

                        case PresenceEventResponse.PresenceEventOneofCase.PresenceStateUnsubscribed:
                            OnPresenceStateUnsubscribed(presenceEvent.PresenceStateUnsubscribed);
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Disposes each cached user and group state and then clears both caches before the base
        /// teardown runs. Any subscriber still holding a returned state keeps a disposed object.
        /// </summary>
        protected override async Task CompleteTeardownAsync()
        {
            foreach (var state in _userPresenceStates.Values)
            {
                state.Dispose();
            }
            _userPresenceStates.Clear();

            foreach (var state in _groupPresenceStates.Values)
            {
                state.Dispose();
            }
            _groupPresenceStates.Clear();

            await base.CompleteTeardownAsync();
        }

        /// <summary>
        /// Overwrites all tracked fields of the cached state with the server's snapshot and emits
        /// it once. For a user that means five fields, for a group two. Snapshots for ids not in
        /// the cache are only logged.
        /// </summary>
        private void OnPresenceStateSubscribed(PresenceStateSubscribedEvent e)
        {
            switch (e.PresenceState.PresenceStateCase)
            {
                case PresenceState.PresenceStateOneofCase.UserPresenceState:

                    var userState = e.PresenceState.UserPresenceState;
                    var userId = userState.UserId.Id;

                    var name = _oneHubUserService.TryResolveUserName(userId);
                    Logger.Debug($"Presence state subscribed for user {userId} ({name}): TelephonyState={userState.TelephonyState}, DndEnabled={userState.DndEnabled}, RedirectEnabled={userState.RedirectEnabled}, ChatState={userState.ChatState}, ChatStateMessage='{userState.ChatStateMessage}'");

                    if (TryGetUserPresenceState(userId, out var oneHubUserPresenceState))
                    {
                        // The casts keep numeric values, so the gRPC telephony and chat enums must
                        // line up number for number with OneHubTelephonyState and OneHubChatState.
                        oneHubUserPresenceState.SetTelephonyState((OneHubTelephonyState)userState.TelephonyState);
                        oneHubUserPresenceState.SetDoNotDisturb(userState.DndEnabled);
                        oneHubUserPresenceState.SetRedirectEnabled(userState.RedirectEnabled);
                        oneHubUserPresenceState.SetChatState((OneHubChatState)userState.ChatState);
                        oneHubUserPresenceState.SetChatStateMessage(userState.ChatStateMessage);
                        // A single OnNext comes after all setters, so observers never see a
                        // half-updated snapshot through this path.
                        _userPresenceStateChanged.OnNext(oneHubUserPresenceState);
                    }
                    break;

                case PresenceState.PresenceStateOneofCase.GroupPresenceState:

                    var groupState = e.PresenceState.GroupPresenceState;
                    var groupId = groupState.GroupId.Id;

                    var groupName = _oneHubGroupService.TryResolveGroupName(groupId);
                    Logger.Debug($"Presence state subscribed for group {groupId} ({groupName}): TelephonyState={groupState.TelephonyState}, RedirectEnabled={groupState.RedirectEnabled}");

                    if (TryGetGroupPresenceState(groupId, out var oneHubGroupPresenceState))
                    {
                        oneHubGroupPresenceState.SetTelephonyState((OneHubTelephonyState)groupState.TelephonyState);
                        oneHubGroupPresenceState.SetRedirectEnabled(groupState.RedirectEnabled);
                        _groupPresenceStateChanged.OnNext(oneHubGroupPresenceState);
                    }
                    break;
            }
        }

        /// <summary>
        /// The event's target picks the user or the group cache. Targets of any other kind are
        /// ignored, and ids that are not cached are only logged.
        /// </summary>
        private void OnTelephonyStateChanged(TelephonyStateChangedEvent e)
        {
            var state = e.TelephonyState;
            switch (e.TargetCase)
            {
                case TelephonyStateChangedEvent.TargetOneofCase.UserId:
                    var userId = e.UserId.Id;

                    var userName = _oneHubUserService.TryResolveUserName(userId);
                    Logger.Debug($"Telephony state for user {userId} ({userName}) changed. TelephonyState={state}.");
                    if (TryGetUserPresenceState(userId, out var oneHubUserPresenceState))
                    {
                        oneHubUserPresenceState.SetTelephonyState((OneHubTelephonyState)state);
                        _userPresenceStateChanged.OnNext(oneHubUserPresenceState);
                    }
                    break;
                case TelephonyStateChangedEvent.TargetOneofCase.GroupId:
                    var groupId = e.GroupId.Id;

                    var groupName = _oneHubGroupService.TryResolveGroupName(groupId);
                    Logger.Debug($"Telephony state for group {groupId} ({groupName}) changed. TelephonyState={state}.");
                    if (TryGetGroupPresenceState(groupId, out var oneHubGroupPresenceState))
                    {
                        oneHubGroupPresenceState.SetTelephonyState((OneHubTelephonyState)state);
                        _groupPresenceStateChanged.OnNext(oneHubGroupPresenceState);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Chat state exists only for users, so there is no group branch; an uncached user id only
        /// produces a log line.
        /// </summary>
        private void OnChatStateChanged(ChatStateChangedEvent e)
        {
            var userId = e.UserId.Id;
            var chatState = e.ChatState;

            var userName = _oneHubUserService.TryResolveUserName(userId);
            Logger.Debug($"Chat state for user {userId} ({userName}) changed. ChatState={chatState}.");

            if (!TryGetUserPresenceState(userId, out var oneHubUserPresenceState))
            {
                return;
            }

            oneHubUserPresenceState.SetChatState((OneHubChatState)chatState);
            _userPresenceStateChanged.OnNext(oneHubUserPresenceState);
        }

        /// <summary>
        /// Replaces only the chat message of a cached user and emits the state; uncached ids are
        /// logged and dropped.
        /// </summary>
        private void OnChatStateMessageChanged(ChatStateMessageChangedEvent e)
        {
            var userId = e.UserId.Id;
            var chatStateMessage = e.ChatStateMessage;

            var userName = _oneHubUserService.TryResolveUserName(userId);
            Logger.Debug($"Chat state message for user {userId} ({userName}) changed. ChatStateMessage='{chatStateMessage}'.");

            if (!TryGetUserPresenceState(userId, out var oneHubUserPresenceState))
            {
                return;
            }

            oneHubUserPresenceState.SetChatStateMessage(chatStateMessage);
            _userPresenceStateChanged.OnNext(oneHubUserPresenceState);
        }

        /// <summary>
        /// Updates the do-not-disturb flag of a cached user only; groups have no such flag in this
        /// code.
        /// </summary>
        private void OnDoNotDisturbChanged(DoNotDisturbStatusChangedEvent e)
        {
            var userId = e.UserId.Id;

            var userName = _oneHubUserService.TryResolveUserName(userId);
            bool enabled = e.DndEnabled;

            Logger.Debug($"DnD state for user {userId} ({userName}) changed. DndEnabled={enabled}.");

            if (!TryGetUserPresenceState(userId, out var oneHubUserPresenceState))
            {
                return;
            }

            oneHubUserPresenceState.SetDoNotDisturb(enabled);
            _userPresenceStateChanged.OnNext(oneHubUserPresenceState);
        }

        /// <summary>
        /// Same user/group dispatch as the telephony handler, but it changes only the redirect
        /// flag. A target that is neither user nor group falls through the switch.
        /// </summary>
        private void OnRedirectActiveChanged(RedirectStatusChangedEvent e)
        {
            var redirectEnabled = e.RedirectEnabled;
            switch (e.TargetCase)
            {
                case RedirectStatusChangedEvent.TargetOneofCase.UserId:
                    var userId = e.UserId.Id;

                    var userName = _oneHubUserService.TryResolveUserName(userId);
                    Logger.Debug($"Redirect state for user {userId} ({userName}) changed. RedirectEnabled={redirectEnabled}.");

                    if (TryGetUserPresenceState(userId, out var oneHubUserPresenceState))
                    {
                        oneHubUserPresenceState.SetRedirectEnabled(redirectEnabled);
                        _userPresenceStateChanged.OnNext(oneHubUserPresenceState);
                    }
                    break;

                case RedirectStatusChangedEvent.TargetOneofCase.GroupId:
                    var groupId = e.GroupId.Id;

                    var groupName = _oneHubGroupService.TryResolveGroupName(groupId);
                    Logger.Debug($"Redirect state for group {groupId} ({groupName}) changed. RedirectEnabled={redirectEnabled}.");

                    if (TryGetGroupPresenceState(groupId, out var oneHubGroupPresenceState))
                    {
                        oneHubGroupPresenceState.SetRedirectEnabled(redirectEnabled);
                        _groupPresenceStateChanged.OnNext(oneHubGroupPresenceState);
                    }
                    break;
            }
        }
        /// <summary>
        /// UnsubscribeManyAsync removes the cache entry before it sends the unsubscribe request, so
        /// an expected event finds no entry and only logs at debug. An entry still present means
        /// the server dropped a subscription this service still holds. The handler only warns and
        /// leaves the cache unchanged.
        /// </summary>
        private void OnPresenceStateUnsubscribed(PresenceStateUnsubscribedEvent e)
        {
            switch (e.TargetCase)
            {
                case PresenceStateUnsubscribedEvent.TargetOneofCase.UserId:

                    var userId = e.UserId.Id;

                    if (_userPresenceStates.ContainsKey(userId))
                    {
                        Logger.Warn($"Unexpected unsubscribe of presence state for user {userId}");
                    }
                    else
                    {
                        Logger.Debug($"Presence state unsubscribed for user {userId}");
                    }
                    break;

                case PresenceStateUnsubscribedEvent.TargetOneofCase.GroupId:

                    var groupId = e.GroupId.Id;

                    if (_groupPresenceStates.ContainsKey(groupId))
                    {
                        Logger.Warn($"Unexpected unsubscribe of presence state for group {groupId}");
                    }
                    else
                    {
                        Logger.Debug($"Presence state unsubscribed for group {groupId}");
                    }
                    break;
            }
        }

        /// <summary>
        /// TryGetValue on a ConcurrentDictionary throws ArgumentNullException for a null key; the
        /// catch logs it, and the method then reports false with a null state.
        /// </summary>
        private bool TryGetUserPresenceState(string userId, out OneHubUserPresenceState oneHubPresenceState)
        {
            oneHubPresenceState = null;
            try
            {
                _userPresenceStates.TryGetValue(userId, out oneHubPresenceState);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return oneHubPresenceState != null;
        }

        /// <summary>
        /// Group twin of the lookup above: the same null handling and the same false result when
        /// the id is not cached.
        /// </summary>
        private bool TryGetGroupPresenceState(string groupId, out OneHubGroupPresenceState oneHubGroupPresenceState)
        {
            oneHubGroupPresenceState = null;
            try
            {
                _groupPresenceStates.TryGetValue(groupId, out oneHubGroupPresenceState);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return oneHubGroupPresenceState != null;
        }

        /// <summary>
        /// Every PresenceTarget value other than User, not just an explicit group value, is sent as
        /// a group id.
        /// </summary>
        private static GetPresenceDetailsRequest CreatePresenceDetailsRequest(string targetId, PresenceTarget presenceTarget, PresenceDetailType detailType)
        {
            var request = new GetPresenceDetailsRequest
            {
                PresenceDetailType = detailType
            };

            switch (presenceTarget)
            {
                case PresenceTarget.User:
                    request.UserId = OneHubUtils.ConvertToGrpcUserId(targetId);
                    break;

                default:
                    request.GroupId = OneHubUtils.ConvertToGrpcGroupId(targetId);
                    break;
            }

            return request;
        }

        /// <summary>
        /// Subscribes a single presence state with double-checked caching and decoupled inflight dedup.
        /// </summary>
        /// <param name="id">User ID or group ID.</param>
        /// <param name="cache">State cache to check/populate.</param>
        /// <param name="logLabel">Log prefix ("user" or "group").</param>
        /// <param name="buildRequest">Builds the subscribe request for this entity.</param>
        /// <param name="selectStateFromResponse">Selects the per-entity state from the response.</param>
        /// <param name="extractId">Extracts the entity ID from the gRPC state.</param>
        /// <param name="convert">Converts gRPC state to domain state.</param>
        /// <param name="logInitialState">Logs the initial state after subscription.</param>
        private async Task<TDomain> SubscribeSingleAsync<TDomain, TGrpcState>(
            string id,
            ConcurrentDictionary<string, TDomain> cache,
            string logLabel,
            Func<string, SubscribePresenceStatesRequest> buildRequest,
            Func<SubscribePresenceStatesResponse, TGrpcState> selectStateFromResponse,
            Func<TGrpcState, string> extractId,
            Func<TGrpcState, TDomain> convert,
            Action<TDomain> logInitialState)
            where TDomain : OneHubPresenceState
        {
            // The Lazy catches its own errors and returns null; this outer catch covers failures
            // outside it, such as the cache lookups. The method as a whole reports failure by
            // returning null, never by throwing.
            try
            {
                // Fast-path cache hit — locked so it cannot interleave with the last unsubscribe
                lock (_refCountLock)
                if (cache.TryGetValue(id, out var cached))
                {
                    // Each caller that receives the state adds exactly one reference, whether it
                    // hit the cache here or waited on the shared call below.
                    var refCount = cached.IncrementRefCount();
                    Logger.Trace($"Return cached presence state for {logLabel} {id} -> {refCount}");
                    return cached;
                }

                // Lazy deduplicates concurrent gRPC calls for the same entity;
                // GetOrAdd stores exactly one Lazy per key.
                var key = $"{logLabel}:{id}";
                // Under contention GetOrAdd may run this factory more than once, but that is
                // harmless: constructing a Lazy starts nothing, and only the Lazy that ends up
                // stored is ever evaluated through Value.
                await _inflightSingleSubscriptions.GetOrAdd(key, inFlightKey => new Lazy<Task<OneHubPresenceState>>(async () =>
                {
                    try
                    {
                        // Double-check: the cached state may have just arrived in a prior gRPC call
                        if (cache.TryGetValue(id, out var existing))
                        {
                            return existing;
                        }

                        // From here on, only one caller per key runs this code; every other caller
                        // awaits the same Task.
                        Logger.Debug($"Subscribe presence state for {logLabel} {id}");
                        var request = buildRequest(id);
                        var response = await ExecuteWithRetryAsync(async (service, cancelToken) => await service.SubscribePresenceStatesAsync(request, cancellationToken: cancelToken).ResponseAsync);

                        // A null response or an empty state list ends the shared call with null;
                        // all waiting callers then find nothing in the cache and return null.
                        if (response?.PresenceStates is null || response.PresenceStates.Count == 0)
                        {
                            Logger.Trace($"No presence state returned for {logLabel} id {id}");
                            return null;
                        }

                        var grpcState = selectStateFromResponse(response);
                        var extractedId = extractId(grpcState);
                        Logger.Trace($"Cache presence state for {logLabel} {id}");
                        // The state is keyed by the id from the response. GetOrAdd keeps an entry
                        // another path added meanwhile, and any object convert builds for a lost
                        // race is discarded. No reference is counted here; every awaiting caller
                        // counts its own below.
                        var state = cache.GetOrAdd(extractedId, _ => convert(grpcState));
                        logInitialState(state);
                        // Read the latest entry from the cache to avoid returning a potentially disposed stale object
                        return cache.TryGetValue(id, out var latest) ? latest : null;
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        return null;
                    }
                    finally
                    {
                        // Removing the entry once the call finishes means a later subscribe, for
                        // example after the last unsubscribe removed the state, starts a fresh
                        // server call instead of reusing this completed Task.
                        _inflightSingleSubscriptions.TryRemove(inFlightKey, out _);
                    }
                }, LazyThreadSafetyMode.ExecutionAndPublication)).Value.ConfigureAwait(false);

                // Retrieve the shared result by reading from the cache directly
                lock (_refCountLock)
                if (cache.TryGetValue(id, out var presenceState))
                {
                    var refCount = presenceState.IncrementRefCount();
                    Logger.Trace($"Return cached presence state for {logLabel} {id} -> {refCount}");
                    return presenceState;
                }

                // Reached when the shared call produced no state, when an unsubscribe removed the
                // entry before this lookup, or when the response id differs from the requested id.
                return null;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Subscribes multiple presence states with partial-cache-hit logic.
        /// </summary>
        /// <param name="ids">Entity IDs to subscribe.</param>
        /// <param name="cache">State cache to check/populate.</param>
        /// <param name="logLabel">Log prefix ("user" or "group").</param>
        /// <param name="resubscribe">Whether this is a resubscription (no cache hit).</param>
        /// <param name="buildRequest">Builds the subscribe request for the subset.</param>
        /// <param name="selectStatesFromResponse">Selects per-entity states from the response.</param>
        /// <param name="extractId">Extracts the entity ID from the gRPC state.</param>
        /// <param name="convert">Converts gRPC state to domain state.</param>
        /// <param name="logInitialState">Logs the initial state after subscription.</param>
        private async Task<List<TDomain>> SubscribeManyAsync<TDomain, TGrpcState>(
            List<string> ids,
            ConcurrentDictionary<string, TDomain> cache,
            string logLabel,
            bool resubscribe,
            Func<List<string>, SubscribePresenceStatesRequest> buildRequest,
            Func<SubscribePresenceStatesResponse, IEnumerable<TGrpcState>> selectStatesFromResponse,
            Func<TGrpcState, string> extractId,
            Func<TGrpcState, TDomain> convert,
            Action<TDomain> logInitialState)
            where TDomain : OneHubPresenceState
        {
            // result holds only states whose count this call has raised, so the catch block can
            // release exactly those references.
            var result = new List<TDomain>();
            try
            {
                var missedIds = new List<string>();

                // In resubscribe mode every id counts as a miss, so the whole list is sent to the
                // server again.
                var logPrefix = resubscribe ? "Resubscribe" : "Subscribe";
                foreach (var id in ids)
                {
                    // Lookup and increment happen under the same lock. A duplicate id is handled
                    // once per occurrence: if "a" appears twice and is cached, its count rises by
                    // two and it appears twice in the result.
                    lock (_refCountLock)
                    if (!resubscribe && cache.TryGetValue(id, out var cached))
                    {
                        var refCount = cached.IncrementRefCount();
                        Logger.Trace($"Return cached presence state for {logLabel} {id} -> {refCount}");
                        result.Add(cached);
                    }
                    else
                    {
                        missedIds.Add(id);
                        Logger.Debug($"{logPrefix} presence state for {logLabel} {id}");
                    }
                }

                // When every id was a cache hit, no server call is made and the cached states are
                // returned.
                if (missedIds.Count == 0)
                {
                    return result;
                }

                var request = buildRequest(missedIds);
                var response = await ExecuteWithRetryAsync(async (service, cancelToken) => await service.SubscribePresenceStatesAsync(request, cancellationToken: cancelToken).ResponseAsync);

                // With an empty response only the cache hits are returned. The missed ids are
                // neither retried nor reported, so the caller has to compare lengths to notice
                // them.
                if (response?.PresenceStates is null || response.PresenceStates.Count == 0)
                {
                    Logger.Trace("No presence states returned");
                    return result;
                }

                // Results follow the ids the server returned, not the requested list. For a
                // request of [a, b, c] where b is cached, the result is b first, then a and c in
                // the server's order, and any id the server omits is simply absent.
                foreach (var grpcState in selectStatesFromResponse(response))
                {
                    var id = extractId(grpcState);
                    TDomain state;
                    long refCount = 0;
                    lock (_refCountLock)
                    {
                        // In resubscribe mode GetOrAdd returns the existing object unchanged, so
                        // the values carried in the response are not applied to it here.
                        state = cache.GetOrAdd(id, _ => convert(grpcState));
                        // Resubscription adds no reference, because the holders of these entries
                        // already own theirs.
                        if (!resubscribe) refCount = state.IncrementRefCount();
                    }
                    result.Add(state);

                    if (!resubscribe)
                    {
                        Logger.Trace($"Cache and return presence state for {logLabel} {id} -> {refCount}");
                        // The initial-state log is skipped on resubscribe, so reconnects do not
                        // repeat it for every cached id.
                        logInitialState(state);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // On failure, every reference taken in this call is released, both the cache hits
                // and the new entries. Entries that GetOrAdd inserted stay in the cache with their
                // lowered count.
                if (!resubscribe)
                {
                    foreach (var state in result)
                    {
                        state.DecrementRefCount();
                    }
                }
            }
            // Any exception discards partial results and releases the references already added.
            return new List<TDomain>();
        }

        /// <summary>
        /// Unsubscribes multiple presence states using reference counting.
        /// Only sends the unsubscribe request when reference count reaches zero.
        /// </summary>
        /// <param name="ids">Entity IDs to unsubscribe.</param>
        /// <param name="cache">State cache to decrement/remove.</param>
        /// <param name="logLabel">Log prefix ("user" or "group").</param>
        /// <param name="buildRequest">Builds the unsubscribe request for the subset with zero refcount.</param>
        private async Task UnsubscribeManyAsync<TDomain>(
            IEnumerable<string> ids,
            ConcurrentDictionary<string, TDomain> cache,
            string logLabel,
            Func<List<string>, UnsubscribePresenceStatesRequest> buildRequest)
            where TDomain : OneHubPresenceState
        {
            // Errors anywhere in this method, including a failed unsubscribe call, are logged and
            // not rethrown, so the caller cannot tell that an unsubscribe failed.
            try
            {
                var idsToUnsubscribe = new List<string>();

                foreach (var id in ids)
                {
                    // The decrement and the possible removal share one lock section with subscribe
                    // hits, so no subscriber can take a reference to an entry between its last
                    // release and its removal.
                    lock (_refCountLock)
                    if (cache.TryGetValue(id, out var cached))
                    {
                        var refCount = cached.DecrementRefCount();
                        Logger.Trace($"Decremented ref count for {logLabel} {id} -> {refCount}");
                        // Only the release that brings the count to zero or below triggers
                        // removal. For example, if DecrementRefCount returns 1 the id stays cached
                        // and nothing is sent; when a later call returns 0 the id is removed and
                        // included in the request.
                        if (refCount <= 0)
                        {
                            idsToUnsubscribe.Add(id);
                            Logger.Debug($"Unsubscribe presence state for {logLabel} {id}");
                            // The entry leaves the cache before the server is told, so events
                            // arriving in between are ignored by the handlers. If the request then
                            // fails, the entry stays removed locally.
                            cache.Remove(id, out var state);
                        }
                    }
                }

                // If every listed id is still referenced, or none of them was cached, no server
                // call is made.
                if (idsToUnsubscribe.Count == 0)
                {
                    return;
                }

                var request = buildRequest(idsToUnsubscribe);
                // The response is not inspected; success means only that ExecuteWithRetryAsync
                // completed without throwing.
                await ExecuteWithRetryAsync(async (service, cancelToken) => await service.UnsubscribePresenceStatesAsync(request, cancellationToken: cancelToken).ResponseAsync);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}
