/*
 * Keeps this client's view of its telephone calls by merging call updates from the OneHub services
 * with local SIP call events into one list of CallGroup objects, which callers observe through
 * DynamicData. Incoming call, conference, callback-on-busy and SIP events are handed to Enqueue.
 * The queued handlers update call groups under _lock and then run CommonCallEventHandling, which
 * links SIP calls to groups, picks the primary group and pushes an audio state to the SIP,
 * headset, ringer and busy-light services. User actions look up a participant or group by ID,
 * check its Is...Possible flag and forward the request to the matching OneHub service. Actions
 * that start or resume a call first run TryHoldOrDisconnectPrimaryCall to clear the way.
 * Soft-phone registration follows both the connection status and the UseSoftPhone flag, and a lost
 * connection tears down the SIP device and clears all local call state.
 */
using DynamicData;
using NLog;
using OneHub.Client.Csharp.Internal;
using SolvaRia.Headsets.Headsets;
using SolvaRia.PjProject;
using SolvaRia.PjProject.Models;
using SolvaRia.Utils.Utils;
using Splat;
using CYTEREN.Domain.Models.Events;
using CYTEREN.Domain.Services.Audio;
using CYTEREN.Domain.Services.BusyLight;
using CYTEREN.Domain.Services.Call.CallBackOnBusy;
using CYTEREN.Domain.Services.Call.ConferenceCall;
using CYTEREN.Domain.Services.Call.ConferenceCall.Models;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Call.Phone.Models;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Connection.Models;
using CYTEREN.Domain.Services.Headsets;
using CYTEREN.Domain.Services.SIP;
using CYTEREN.Domain.Services.SipDevice;
using CYTEREN.Domain.Services.Voicemail;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.Me.Models;
using CYTEREN.Domain.Utils;
using CYTEREN.Utils.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CYTEREN.Domain.Services.Call.Phone
{
    /// <summary>
    /// The queued items are Task-returning delegates: each event handler wraps its work with
    /// Enqueue, and HandleQueuedObjectAsync awaits the delegate and logs its exceptions. The call
    /// group list, the SIP call cache and the audio state are therefore updated from these queued
    /// delegates rather than directly on the thread that raised the event.
    /// </summary>
    public class PhoneService : SolvaRia.Utils.Utils.AsyncQueue<Func<Task>>, IPhoneService
    {
        private readonly NLog.Logger _logger;
        /// <summary>
        /// A single disposable that releases every subscription made in the constructor; Dispose
        /// releases it once.
        /// </summary>
        private readonly IDisposable _cleanUp;

        private readonly ISipService _sipService;
        private readonly IRingerService _ringerService;
        private readonly IBusyLightService _busyLightService;
        private readonly IHeadsetService _headsetService;

        private readonly IPhoneNumberConverterService _phoneNumberConverterService;
        private readonly IOneHubCallService _oneHubCallService;
        private readonly IOneHubConferenceCallService _oneHubConferenceCallService;
        private readonly IOneHubCallBackOnBusyService _oneHubCallBackOnBusyService;
        private readonly IOneHubMeService _oneHubMeService;
        private readonly IOneHubSipDeviceService _oneHubSipDeviceService;
        private readonly IOneHubVoicemailService _oneHubVoicemailService;
        private readonly IOneHubConnectionService _oneHubConnectionService;

        /// <summary>
        /// Written only by CalculateAudioState and passed on inside each AudioStateEvent; it is
        /// Connected, Ringing or Idle depending on which branch there matched.
        /// </summary>
        private PhoneAudioState _phoneAudioState;
        /// <summary>
        /// First group that PhoneUtils.IsCallRinging accepts, refreshed by CalculateAudioState;
        /// AnswerCallAsync uses its primary participant when no participant ID is given.
        /// </summary>
        private CallGroup? _ringingCallGroup;
        /// <summary>
        /// Set only through SetPrimaryCallGroup from DeterminePrimaryCallGroup; HangupCallAsync
        /// with an empty ID hangs up this group's primary participant, and CalculateAudioState
        /// reads its SIP call.
        /// </summary>
        private CallGroup? _primaryCallGroup;
        /// <summary>
        /// Snapshot of the SIP calls seen by the last CalculateAudioState run; they let that method
        /// detect a change by reference and let headset events match a PjCallId.
        /// </summary>
        private SipCall? _connectedSipCall;
        private SipCall? _ringingSipCall;

        /// <summary>
        /// Last number passed to PlaceCallWithPhoneAsync that was not one of the user's own
        /// numbers; the headset Redial action dials it again together with its source.
        /// </summary>
        private string? _redialPhoneNumber;
        private PhoneNumberSource _redialPhoneNumberSource = PhoneNumberSource.IsFromUnknownSource;

        /// <summary>
        /// A BehaviorSubject so that a late subscriber immediately receives the current soft-phone
        /// flag, which is false when the service is constructed.
        /// </summary>
        private readonly BehaviorSubject<bool> _useSoftPhoneChanged;

        /// <summary>
        /// Cache of SIP calls keyed by SipCallId, filled and pruned by OnSipCallStateAsync and
        /// cleared by CleanUp; ValidateSipCallAssignment and TryFindActiveSipCall read from it.
        /// </summary>
        private readonly Dictionary<string, SipCall> _sipCallDictionary = new Dictionary<string, SipCall>();
        /// <summary>
        /// One CancellationTokenSource per provisional call ID, guarding its five-second check;
        /// every access takes _lock.
        /// </summary>
        private readonly Dictionary<string, CancellationTokenSource> _provisionalCallTimeouts = new();

        /// <summary>
        /// Loaded on the first IsOwnPhoneNumberAsync call and reset to null by CleanUp, so the
        /// numbers are fetched again after a reconnect.
        /// </summary>
        private List<OneHubPhoneNumber>? _ownPhoneNumbers;
        /// <summary>
        /// The list of call groups that Connect exposes; it is edited only through AddCallGroup,
        /// RemoveCallGroup and ClearCallGroups, which also publish the count and active flag.
        /// </summary>
        private readonly SourceList<CallGroup> _callGroupSourceList = new SourceList<CallGroup>();
        /// <summary>
        /// Each ReplaySubject keeps one value, so a new subscriber immediately receives the latest
        /// primary group, call count, active flag or failed phone name.
        /// </summary>
        private readonly ReplaySubject<CallGroup> _primaryCallGroupChanged = new ReplaySubject<CallGroup>(1);
        private readonly ReplaySubject<int> _ongoingCallsCountChanged = new ReplaySubject<int>(1);
        private readonly ReplaySubject<bool> _isCallActiveSubject = new ReplaySubject<bool>(1);
        private readonly ReplaySubject<string> _callOnChosenPhoneFailedSubject = new ReplaySubject<string>(1);

        /// <summary>
        /// Maps a provisional call ID to the participant ID the caller asked for;
        /// OnCallUpdatedAsync removes the entry on the first update for that call, so the value is
        /// applied only once.
        /// </summary>
        private readonly Dictionary<string, string?> _requestedCallParticipantIds = new Dictionary<string, string?>();

        public IObservable<CallGroup> PrimaryCallGroupChanged => _primaryCallGroupChanged.AsObservable();
        public IObservable<int> OngoingCallsCountChanged => _ongoingCallsCountChanged.AsObservable();
        public IObservable<bool> IsCallActiveChanged => _isCallActiveSubject.AsObservable();

        /// <summary>
        /// OneHub user reference (if available), otherwise destination number
        /// </summary>
        public IObservable<string> CallOnChosenPhoneFailedChanged => _callOnChosenPhoneFailedSubject.AsObservable();
        public IObservable<bool> UseSoftPhoneChanged => _useSoftPhoneChanged.AsObservable();

        /// <summary>
        /// Read by RegisterSipDeviceAsync: when true, a freshly registered soft phone is also made
        /// the primary phone.
        /// </summary>
        public bool SelectSoftPhoneOnLogin { get; set; }
        /// <summary>
        /// Read by AnswerSipCallAsync: when true, answering a local SIP call also makes the soft
        /// phone the primary phone.
        /// </summary>
        public bool SelectSoftPhoneOnAcceptingCall { get; set; }
        public bool UseSoftPhone { get; private set; }

        /// <summary>
        /// Guards call group updates and lookups and the provisional timeout dictionary. C# lock
        /// statements are re-entrant on the same thread, so the nested lock blocks in
        /// TryHoldOrDisconnectPrimaryCall do not block themselves.
        /// </summary>
        private readonly object _lock = new();

        private bool _disposed = false;
        /// <summary>
        /// Hash of the last call group dump written to the log; DumpCallGroups skips a dump whose
        /// text hashes to the same value.
        /// </summary>
        private int _lastLogMessageHash = 0;

        public PhoneService(ISipService? sipService = null,
            IPhoneNumberConverterService? phoneNumberConverterService = null,
            IOneHubCallService? oneHubCallService = null,
            IOneHubConferenceCallService? oneHubConferenceCallService = null,
            IOneHubCallBackOnBusyService? oneHubCallBackOnBusyService = null,
            IOneHubMeService? oneHubMeService = null,
            IOneHubSipDeviceService? oneHubSipDeviceService = null,
            IOneHubVoicemailService? oneHubVoicemailService = null,
            IOneHubConnectionService? oneHubConnectionService = null,
            IHeadsetService? headsetService = null,
            IRingerService? ringerService = null,
            IBusyLightService? busyLightService = null,
            string? agentName = null) : base(50)
        {
            // The logger name is derived from the current class and the optional agentName.
            _logger = NLogConfigurator.GetLogger4CurrentClass(agentName);

            // Core services go through ValidateUtils.EnsureService, while headset, ringer and busy
            // light fall back to Splat's locator and may still be null; this is why later uses of
            // those three are null-conditional.
            _sipService = ValidateUtils.EnsureService(sipService);
            _headsetService = headsetService ?? Splat.Locator.Current.GetService<IHeadsetService>();
            _ringerService = ringerService ?? Splat.Locator.Current.GetService<IRingerService>();
            _busyLightService = busyLightService ?? Splat.Locator.Current.GetService<IBusyLightService>();

            _phoneNumberConverterService = ValidateUtils.EnsureService(phoneNumberConverterService);
            _oneHubCallService = ValidateUtils.EnsureService(oneHubCallService);
            _oneHubConferenceCallService = ValidateUtils.EnsureService(oneHubConferenceCallService);
            _oneHubCallBackOnBusyService = ValidateUtils.EnsureService(oneHubCallBackOnBusyService);
            _oneHubMeService = ValidateUtils.EnsureService(oneHubMeService);
            _oneHubSipDeviceService = ValidateUtils.EnsureService(oneHubSipDeviceService);
            _oneHubVoicemailService = ValidateUtils.EnsureService(oneHubVoicemailService);
            _oneHubConnectionService = ValidateUtils.EnsureService(oneHubConnectionService);

            // Created after UseSoftPhone has its default, so the first value replayed to
            // subscribers is false until SetUseSoftPhoneAsync runs.
            _useSoftPhoneChanged = new BehaviorSubject<bool>(UseSoftPhone);

            // call ob OneHub
            var callUpdatedSubscription = _oneHubCallService.CallUpdated
                .Subscribe(OnCallUpdated);

            // call offer by OneHub to this client
            var callAcceptCallRequestSubscription = _oneHubCallService.AcceptCallRequested
                .Subscribe(OnAcceptCallRequested);

            // conference call updated
            var conferenceCallUpdatedSubscription = _oneHubConferenceCallService.ConferenceCallParticipantUpdated
                .Subscribe(OnConferenceCallUpdated);

            // callback on busy request changed
            var callBackOnBusyStateChangedSubscription = _oneHubCallService.CallBackOnBusyRequestChanged
                .Subscribe(OnCallbackOnBusySubscriberCall);

            // call state change through SIP
            var sipCallSubscription = _sipService.SipCallEvent
                .Subscribe(OnSipCallState);

            // On connect the soft phone is registered only when UseSoftPhone is set, started
            // without awaiting and with throwIfError false, so a missing permission is logged and
            // not thrown. On disconnect the SIP device is destroyed at once, while clearing
            // groups, the SIP cache and timeouts is queued so it runs through the same queue as
            // the call event handlers.
            var connectionStatusSubscription = _oneHubConnectionService.ServicesConnectionStatusChanged
                .Select(connectionState => connectionState.Connected)
                .SubscribeWithErrorLogging(_logger, "Subscription for ConnectionStatusChanged",
                    (isConnected) =>
                    {
                        if (isConnected)
                        {
                            _logger.Debug("Connected");
                            if (!UseSoftPhone)
                            {
                                return;
                            }

                            _ = RegisterSipDeviceAsync(false);
                            return;
                        }

                        _logger.Debug("Disconnected");
                        DestroySipDevice();
                        Enqueue(() =>
                        {
                            CleanUp();
                            return Task.CompletedTask;
                        });
                    });

            // Null when no headset service was supplied or resolved, in which case no headset
            // events are handled.
            var headsetActionSubscription = _headsetService?.HeadsetActionPressed
                .Subscribe(OnHeadsetActionEvent);

            // Collects every subscription so that Dispose can release all of them with one call;
            // the headset subscription may be null.
            _cleanUp = Disposable.Create(() =>
            {
                callUpdatedSubscription.Dispose();
                callAcceptCallRequestSubscription.Dispose();
                conferenceCallUpdatedSubscription.Dispose();
                callBackOnBusyStateChangedSubscription.Dispose();
                sipCallSubscription.Dispose();
                connectionStatusSubscription.Dispose();
                headsetActionSubscription?.Dispose();
            });
        }

        public async Task SetUseSoftPhoneAsync(bool useSoftPhone)
        {
            // The flag is stored and published before any registration work, so observers see the
            // new value even if registration later throws.
            _logger.Debug($"{useSoftPhone}");

            UseSoftPhone = useSoftPhone;
            _useSoftPhoneChanged.OnNext(useSoftPhone);

            // Turning the soft phone off tears down the SIP device regardless of the connection
            // state.
            if (!useSoftPhone)
            {
                DestroySipDevice();
                return;
            }

            // only if connection active
            if (!_oneHubConnectionService.ServicesConnected())
            {
                // Without a connection nothing is registered now; the connection status
                // subscription registers the device once the services report Connected and
                // UseSoftPhone is still true.
                return;
            }

            // throwIfError is true here, so a missing autoprovisioning permission surfaces to the
            // caller as an exception.
            await RegisterSipDeviceAsync(true);
        }

        public async Task<List<string>> GetParkedCallParticipantIdsAsync(string? callGroupId = null)
        {
            // A null or empty callGroupId searches every group, while an unknown ID yields an
            // empty list. For example, with groups A (Parked, participants p1 and p2) and B
            // (Connected), a null ID returns [p1, p2], "B" returns [] and "X" returns [].
            return await Task.Run(() =>
            {
                var parkedCallParticipants = new List<string>();

                var relevantCallGroups = _callGroupSourceList.Items;
                var callGroups = new List<CallGroup>();

                if (string.IsNullOrEmpty(callGroupId))
                {
                    callGroups.AddRange(relevantCallGroups);
                }
                else
                {
                    var callGroup = relevantCallGroups.FirstOrDefault(callGroup => callGroup.CallGroupId == callGroupId);
                    if (callGroup != null)
                    {
                        callGroups.Add(callGroup);
                    }
                }

                foreach (var cg in callGroups.Where(callGroup => callGroup.CallState == OneHubCallState.Parked))
                {
                    parkedCallParticipants.AddRange(cg.CallParticipants.Select(callParticipant => callParticipant.CallParticipantId));
                }

                return parkedCallParticipants;
            });
        }

        public bool HasParkedCalls()
        {
            // True as soon as any call group is in the Parked state.
            return _callGroupSourceList.Items.Any(callGroup => callGroup.CallState == OneHubCallState.Parked);
        }

        public bool IsConferenceOngoing()
        {
            // A group counts as a conference when it carries a non-empty ConferenceRoomId.
            return _callGroupSourceList.Items.Any(callGroup => !string.IsNullOrEmpty(callGroup.ConferenceRoomId));
        }

        public string GetRunningConferenceCallGroupId()
        {
            var callGroup = _callGroupSourceList.Items.FirstOrDefault(callGroup => !string.IsNullOrEmpty(callGroup.ConferenceRoomId));
            // Returns the first conference group's ID, or string.Empty when no group has a
            // conference room.
            return callGroup?.CallGroupId ?? string.Empty;
        }

        #region Phone Actions

        public async Task PlaceCallWithPhoneAsync(string phoneNumber, string phoneId, PhoneNumberSource phoneNumberSource,
            string? requestedCallParticipantId = "")
        {
            // Steps: reject own numbers, remember the number for redial, clear the way for a new
            // call, normalise the number, show a provisional call, then ask OneHub to dial under
            // the provisional ID.
            _logger.Debug($"Place call to {phoneNumber}, phone {phoneId}, source {phoneNumberSource}");

            // Dialling one of the user's own numbers is silently ignored; IsOwnPhoneNumberAsync
            // compares the raw input with each resolved own number by exact string equality.
            if (await IsOwnPhoneNumberAsync(phoneNumber)) return;

            // Stored before the hold attempt, so the headset Redial action can retry this number
            // even if placing the call stops below.
            _redialPhoneNumber = phoneNumber;
            _redialPhoneNumberSource = phoneNumberSource;

            // Returns false while a conference led by someone else is active or while an outbound
            // provisional call is younger than three seconds; in both cases no call is placed.
            var success = await TryHoldOrDisconnectPrimaryCall();
            if (!success)
            {
                return;
            }

            var phoneNumberCleaned = CleanAndFixDialString(phoneNumber, phoneNumberSource);
            // An empty result from the converter aborts silently; no provisional call is created.
            if (string.IsNullOrEmpty(phoneNumberCleaned)) return;

            // The provisional call appears in the UI before OneHub is contacted, and its ID is
            // reused as the requested UCI call ID.
            var provisionalCallId = await CreateProvisionalCallAsync(phoneNumberCleaned, phoneId, requestedCallParticipantId);

            _logger.Info($"Place call to {phoneNumber}, phone {phoneId}, source {phoneNumberSource} -> {phoneNumberCleaned}, requested UCI Call ID {provisionalCallId}");
            var dialedPhoneNumber = await _oneHubCallService.PlaceCallAsync(phoneNumberCleaned, provisionalCallId, phoneId);

            // OneHub must return exactly the requested provisional ID. An empty or different ID
            // cancels the five-second check and removes the provisional call from the OneHub call
            // service.
            if (string.IsNullOrEmpty(dialedPhoneNumber) || !dialedPhoneNumber.Equals(provisionalCallId))
            {
                _logger.Error($"Returned UCI call ID {dialedPhoneNumber}, but requested call ID was {provisionalCallId}. Remove call.");
                CancelProvisionalCallTimeout(provisionalCallId);
                _oneHubCallService.RemoveCall(provisionalCallId);
            }
        }

        private async Task<string> CreateProvisionalCallAsync(string phoneNumberCleaned, string phoneId, string? requestedCallParticipantId)
        {
            // A fresh GUID serves both as the local call ID and as the UCI call ID requested from
            // OneHub.
            var provisionalCallId = Guid.NewGuid().ToString();

            // Only a non-empty participant ID is remembered; TryAdd leaves an existing entry for
            // the same call ID untouched.
            if (!string.IsNullOrEmpty(requestedCallParticipantId))
                _requestedCallParticipantIds.TryAdd(provisionalCallId, requestedCallParticipantId);

            var dialedPhone = await _oneHubMeService.GetPhoneByIdAsync(phoneId);
            // Falls back to the primary phone's name when phoneId does not resolve to a phone, and
            // to null when there is no primary phone either.
            var dialedPhoneName = dialedPhone?.Name ?? _oneHubMeService.PrimaryPhone?.Name;

            // The returned OneHubCall is fed through OnCallUpdated, so it reaches the call group
            // list through the same queue as server updates.
            var provisionalCall =
                _oneHubCallService.CreateProvisionalCall(provisionalCallId, phoneNumberCleaned, dialedPhoneName);

            // let UI shows 'dialing'
            OnCallUpdated(provisionalCall);

            // Starts the five-second check that reports a failed call on the chosen phone if no
            // SIP call has been linked by then.
            StartProvisionalCallTimeout(provisionalCallId);

            return provisionalCallId;
        }

        public async Task AnswerCallAsync()
        {
            _logger.Debug("Answer call with primary call");
            // A null participant ID makes the overload answer the primary participant of the
            // currently ringing call group.
            await AnswerCallAsync(null);
        }

        public async Task AnswerCallAsync(string? callParticipantId)
        {
            _logger.Debug("Answer call CallParticipantId: " +  callParticipantId);

            // With a null ID the ringing group's primary participant is used; otherwise the
            // participant is looked up across all groups under _lock.
            var callParticipant = callParticipantId == null
                ? _ringingCallGroup?.PrimaryCallParticipant
                : GetCallParticipantFromId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            // A ringing local SIP call is preferred; accepting the call elsewhere is tried only
            // when that is not possible, and with neither option the request is only logged.
            if (callParticipant.IsAnswerLocalSipCallPossible)
            {
                Tracking.TrackMetrics("AnswerCall", "AnswerSipCall");
                await AnswerSipCallAsync(callParticipant);
            }
            else if (callParticipant.IsAcceptCallElsewherePossible)
            {
                Tracking.TrackMetrics("AnswerCall", "AcceptCallElsewhere");
                await AcceptCallElsewhereAsync(callParticipant);
            }
            else
            {
                _logger.Info("Cannot answer call CallParticipantId: " + callParticipantId);
                return;
            }
        }

        private async Task AnswerSipCallAsync(CallParticipant callParticipant)
        {
            // Repeats the caller's check so that the method is correct on its own, then requires a
            // SIP call that has not been answered yet.
            if (!callParticipant.IsAnswerLocalSipCallPossible)
            {
                _logger.Info("Cannot answer call, CallParticipant has no ringing SIP call");
                return;
            }

            var sipCall = callParticipant.SipCall;
            if (sipCall == null)
            {
                return;
            }

            if (sipCall.Answered)
            {
                _logger.Info($"Call with participant {callParticipant} has already been answered");
                return;
            }

            // Other active calls are put on hold or hung up before answering; if that fails, the
            // ringing call is left untouched.
            var success = await TryHoldOrDisconnectPrimaryCall();
            if (!success)
            {
                return;
            }

            _logger.Info($"PjSUA Call ID: {sipCall.PjCallId}");
            // The SIP call is answered before the soft phone is made primary, so a slow or failing
            // primary-phone change does not delay the audio.
            _sipService.AnswerCall(sipCall);

            // Make SIP device a primary phone
            if (!SelectSoftPhoneOnAcceptingCall)
            {
                // Without SelectSoftPhoneOnAcceptingCall the primary phone is not changed.
                return;
            }

            _logger.Trace("Answering SIP call -> ensure that softphone is primary phone");
            // An unset soft-phone name is turned into an empty string and stops the primary-phone
            // change with an info log.
            string sipDeviceName = _oneHubSipDeviceService.SoftPhoneName ?? string.Empty;
            if (string.IsNullOrEmpty(sipDeviceName))
            {
                _logger.Info("Cannot set primary phone - Softphone name is null or empty");
                return;
            }

            await SetSipDeviceAsPrimaryPhone(sipDeviceName);
        }

        private async Task AcceptCallElsewhereAsync(CallParticipant callParticipant)
        {
            // Builds a small JSON object naming this machine, the Windows user and the user domain
            // from Environment, and sends it with the call ID as context for accepting the call
            // elsewhere.
            var machineInfo =
                $"\r\n{{ \r\n  \"machine\": \"{Environment.MachineName}\",\r\n  \"user\": \"{Environment.UserName}\",\r\n  \"domain\": \"{Environment.UserDomainName}\"\r\n}}";
            _logger.Info(callParticipant.CallId + ", " + machineInfo);
            await _oneHubCallService.AcceptCallElsewhereAsync(callParticipant.CallId, machineInfo);
        }

        public async Task HangupCallAsync()
        {
            _logger.Debug("Hangup primary call");
            // An empty ID makes the overload hang up the primary participant of the primary call
            // group.
            await HangupCallAsync(string.Empty);
        }

        public async Task HangupCallAsync(string callParticipantId)
        {
            _logger.Info("Hangup CallParticipantId: " + callParticipantId);

            // An empty ID selects the primary group's primary participant; any other ID is looked
            // up across all groups.
            var callParticipant = string.IsNullOrEmpty(callParticipantId)
                ? _primaryCallGroup?.PrimaryCallParticipant
                : GetCallParticipantFromId(callParticipantId);

            if (callParticipant == null) return; // call was obviously already hung up

            var sipCall = callParticipant.SipCall;
            // Read before any hangup request, so the provisional check below uses the state the
            // participant had when the hangup started.
            var isProvisional = callParticipant.CallState == OneHubCallState.Provisional;

            // A participant already flagged IsDeclinedManually, for example by an earlier call to
            // this method, is ended locally: its SIP call is hung up if that has not happened yet,
            // and a Disconnected update is queued.
            if (callParticipant.IsDeclinedManually)
            {
                // local hangup
                // HangupCall does call SIP device in this case -> we've checked for a ringing SIP call

                if (sipCall != null && !sipCall.HangUpCalled)
                {
                    // when incoming call is ringing, we need to call HangupCall to stop the ringing tone
                    var reason = sipCall.IsRinging ? 486 : 0;
                    // 486 is the SIP status "Busy Here", used while the incoming SIP call still
                    // rings; otherwise 0 is passed to the SIP service.
                    _logger.Info($"PjSUA Call ID: {sipCall.PjCallId}, reason {reason}");
                    _sipService.HangupCall(sipCall, reason);
                }

                // The synthetic Disconnected update goes through OnCallUpdated, so the group is
                // updated and removed through the queue like a server update.
                OnCallUpdated(new OneHubCall(callParticipant.CallId, OneHubCallState.Disconnected, OneHubCallDirection.Unspecified));
            }
            else
            {
                // The flag is set before the OneHub request, so a second hangup for the same
                // participant takes the local branch.
                callParticipant.IsDeclinedManually = true;
                _logger.Info("UCI Call ID: " + callParticipant.CallId);
                await _oneHubCallService.HangupCallAsync(callParticipant.CallId);

                // A provisional call gets its Disconnected update right away, using the state
                // captured before the request.
                if (isProvisional)
                {
                    OnCallUpdated(new OneHubCall(callParticipant.CallId, OneHubCallState.Disconnected, OneHubCallDirection.Unspecified));
                }
            }
        }

        public async Task BruteForceHangupAllCalls()
        {
            // Collects the primary participant of every group first, so that the later hangups and
            // list edits do not run while the list is being enumerated.
            _logger.Debug("");

            var listCallIds = new List<string>();
            var listSipCalls = new List<SipCall>();

            try
            {
                foreach (var callGroup in _callGroupSourceList.Items)
                {
                    var candidate = callGroup.PrimaryCallParticipant;
                    if (candidate != null)
                    {
                        listCallIds.Add(candidate.CallId);

                        var sipCall = candidate.SipCall;
                        if (sipCall != null)
                        {
                            listSipCalls.Add(sipCall);
                        }
                    }
                }

                // Each UCI call is hung up on OneHub, removed from the OneHub call service and
                // disconnected locally; a failure is logged and the next call is still processed.
                foreach (var uciCallId in listCallIds)
                {
                    try
                    {
                        await _oneHubCallService.HangupCallAsync(uciCallId);
                        _oneHubCallService.RemoveCall(uciCallId);
                        OnCallUpdated(new OneHubCall(uciCallId, OneHubCallState.Disconnected, OneHubCallDirection.Unspecified));
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex);
                    }
                    
                }

                // SIP calls are hung up after all UCI calls, each with status 200 passed through,
                // and each failure is logged separately.
                foreach (var sipCall in listSipCalls)
                {
                    try
                    {
                        _sipService.HangupCall(sipCall, 200);

                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

        }

        public async Task HoldAsync(string callParticipantId)
        {
            _logger.Info("Hold CallParticipantId: " + callParticipantId);
            // Like the other participant actions: an unknown ID means the call is gone and nothing
            // happens, and a false Is...Possible flag only logs.
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            if (!callParticipant.IsHoldCallPossible)
            {
                _logger.Info("Hold call not possible in current state");
                return;
            }

            _logger.Info("Hold UCI Call ID: " + callParticipant.CallId);
            await _oneHubCallService.HoldCallAsync(callParticipant.CallId);
        }

        public async Task ResumeAsync(string callParticipantId)
        {
            _logger.Info("Resume CallParticipantId: " + callParticipantId);
            var callParticipant  = GetCallParticipantFromId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            if (!callParticipant.IsResumeCallPossible)
            {
                _logger.Info("Resume call not possible in current state");
                return;
            }

            // Other active calls are put on hold or hung up first, so resuming does not leave two
            // calls connected at once.
            var success = await TryHoldOrDisconnectPrimaryCall();
            if (!success)
            {
                return;
            }

            _logger.Info("Resume UCI Call ID: " + callParticipant.CallId);
            await _oneHubCallService.ResumeCallAsync(callParticipant.CallId);
        }

        public async Task ParkAndOrbitAsync(string callParticipantId, string parkAndOrbitNumber, string phoneId)
        {
            _logger.Info($"ParkAndOrbit CallParticipantId: {callParticipantId}, parkAndOrbitNumber {parkAndOrbitNumber}, phone {phoneId}");
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            if (!callParticipant.IsParkAndOrbitPossible)
            {
                _logger.Info("Park & orbit call not possible in current state");
                return;
            }
            
            _logger.Info($"ParkAndOrbit UCI Call ID: {callParticipant.CallId}, parkAndOrbitNumber {parkAndOrbitNumber}, phone {phoneId}");
            // The park-and-orbit number and phone ID are passed to OneHub without normalisation
            // through CleanAndFixDialString.
            await _oneHubCallService.ParkAndOrbitAsync(callParticipant.CallId, parkAndOrbitNumber, phoneId);
        }

        public async Task SwitchPhoneAsync(string callParticipantId)
        {
            _logger.Info("SwitchPhone CallParticipantId: " + callParticipantId);
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            if (!callParticipant.IsSwitchPhonePossible)
            {
                _logger.Info("Switch phone not possible in current state or not licsended");
                return;
            }
            
            _logger.Info("SwitchPhone UCI Call ID: " + callParticipant.CallId);
            // Requires IsSwitchPhonePossible, which also reflects whether the feature is licensed
            // according to the log text.
            await _oneHubCallService.SwitchPhoneAsync(callParticipant.CallId);
        }

        public async Task ForwardAsync(string callParticipantId, string destinationNumber, PhoneNumberSource phoneNumberSource, string? destinationName = null)
        {
            // Forwarding to one of the user's own numbers is silently ignored, just like dialling
            // it.
            if (await IsOwnPhoneNumberAsync(destinationNumber)) return;

            _logger.Info($"Forward CallParticipantId: {callParticipantId} to {destinationNumber}, source {phoneNumberSource}");
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            if (!callParticipant.IsForwardCallPossible)
            {
                _logger.Info("Forward call not possible in current state");
                return;
            }

            // The destination is normalised only after the participant checks, and an empty result
            // aborts before any call data is written.
            var dialString = CleanAndFixDialString(destinationNumber, phoneNumberSource);
            if (string.IsNullOrEmpty(dialString)) return;

            // store target name in call data under a specific key if available
            await _oneHubCallService.SetCallDataAsync(callParticipant.CallId, "ReturnedBlindTransferDestination", destinationName ?? destinationNumber);
            
            // The name, or the number when no name is given, is stored under
            // ReturnedBlindTransferDestination before the forward request, so it is already
            // present when the call is forwarded.
            _logger.Info($"Forward UCI Call ID: {callParticipant.CallId} to {destinationNumber}, source {phoneNumberSource}");

            await _oneHubCallService.ForwardCallAsync(callParticipant.CallId, dialString);
        }

        public async Task TransferAsync(string callParticipantIdActive, string callParticipantIdOnHold)
        {
            _logger.Info("Transfer CallParticipantId: " + callParticipantIdActive + " to " + callParticipantIdOnHold);
            // Both participants are looked up before either null check; a missing one aborts the
            // transfer, and the source is checked before the destination.
            var callParticipantActive = GetCallParticipantFromId(callParticipantIdActive);
            var callParticipantOnHold = GetCallParticipantFromId(callParticipantIdOnHold);
            if (callParticipantActive == null) return; // call was obviously already hung up
            if (callParticipantOnHold == null) return; // call was obviously already hung up

            if (!callParticipantActive.IsTransferSourcePossible)
            {
                _logger.Info($"Transfer participant {callParticipantActive} not possible in current state");
                return;
            }

            if (!callParticipantOnHold.IsTransferDestinationPossible)
            {
                _logger.Info($"Transfer call to participant {callParticipantOnHold} not possible in current state");
                return;
            }

            _logger.Info("Transfer UCI Call ID: " + callParticipantActive.CallId + " to " + callParticipantOnHold.CallId);
            // The active participant's call is transferred to the held participant's call, both
            // addressed by UCI call ID.
            await _oneHubCallService.TransferCallAsync(callParticipantActive.CallId, callParticipantOnHold.CallId);
        }

        public async Task TransferToVoicemailBoxAsync(string callParticipantId, string mailboxId)
        {
            _logger.Info("TransferToVoicemailBox CallParticipantId: " + callParticipantId + " to " + mailboxId);
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            if (!callParticipant.IsTransferToVoicemailBoxPossible)
            {
                _logger.Info("Transfer call to voicemail box not possible in current state");
                return;
            }

            _logger.Info("TransferToVoicemailBox UCI Call ID: " + callParticipant.CallId + " to " + mailboxId);
            // The transfer goes through the voicemail service rather than the call service, using
            // the participant's UCI call ID and the mailbox ID.
            await _oneHubVoicemailService.TransferToVoicemailBoxAsync(callParticipant.CallId, mailboxId);
        }

        public async Task PlayDtmfAsync(string callParticipantId, string dtmfString)
        {
            _logger.Info("PlayDtmf CallParticipantId: " + callParticipantId + ", " + dtmfString);
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            // The SIP call is read before the state check but used only afterwards, when
            // IsPlayDtmfPossible is true.
            var sipCall = callParticipant.SipCall;

            if (!callParticipant.IsPlayDtmfPossible)
            {
                _logger.Info("Play DTMF not possible in current state");
                return;
            }

            // Digits go directly into a local SIP call when the participant has one; otherwise
            // OneHub is asked to send them on the UCI call.
            if (sipCall != null)
            {
                _logger.Info($"PjSUA Call ID: {sipCall.PjCallId}, {dtmfString}");
                _sipService.DialDtmf(sipCall, dtmfString);
            }
            else
            {
                _logger.Info("UCI Call ID: " + callParticipant.CallId + ", " + dtmfString);
                await _oneHubCallService.SendDtmfAsync(callParticipant.CallId, dtmfString);
            }
        }

        public async Task MonitorAsync(string callParticipantId)
        {
            _logger.Info("Monitor CallParticipantId: " + callParticipantId);
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            if (!callParticipant.IsMonitorCallPossible)
            {
                _logger.Info("Monitor call to voicemail box not possible in current state");
                return;
            }

            _logger.Info("Monitor UCI Call ID: " + callParticipant.CallId);
            // Monitoring is requested through RecordCallAsync on the participant's UCI call.
            await _oneHubCallService.RecordCallAsync(callParticipant.CallId);
        }

        public async Task PlaceConsultationCallAsync(string phoneNumber, string callParticipantId, PhoneNumberSource phoneNumberSource)
        {
            // Consulting one of the user's own numbers is silently ignored.
            if (await IsOwnPhoneNumberAsync(phoneNumber)) return;

            _logger.Info($"PlaceConsultationCallWithPhone CallParticipantId: {callParticipantId} to {phoneNumber}, source {phoneNumberSource}");
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            if (!callParticipant.IsPlaceConsultationCallPossible)
            {
                _logger.Info("Place consulation call not possible in current state");
                return;
            }

            var dialString = CleanAndFixDialString(phoneNumber, phoneNumberSource);
            if (string.IsNullOrEmpty(dialString)) return;
            
            _logger.Info($"PlaceConsultationCallWithPhone UCI Call ID: {callParticipant.CallId} to {phoneNumber}, source {phoneNumberSource}");
            // The returned consultation call ID is only logged; the new call reaches the call
            // groups through later OneHub updates.
            var consultationCallId = await _oneHubCallService.PlaceConsultationCallAsync(callParticipant.CallId, dialString);
            _logger.Info("Consultation call id: " + consultationCallId);
        }

        public async Task TransferConsultationCallAsync(string callParticipantId)
        {
            _logger.Info("TransferConsultationCall CallParticipantId: " + callParticipantId);
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            if (!callParticipant.IsTransferConsultationCallPossible)
            {
                _logger.Info("Transfer consulation call not possible in current state");
                return;
            }

            // In Consult state the UCI call itself completes the consultation transfer; in every
            // other allowed state the call is transferred to the stored ConsultationCallReference.
            if (callParticipant.CallState == OneHubCallState.Consult)
            {
                // still hangs up the own SIP call (received consultation transfer request in UCI call -> hangup SIP call)
                _logger.Info("TransferConsultationCall UCI Call ID: " + callParticipant.CallId);
                await _oneHubCallService.TransferConsultationCallAsync(callParticipant.CallId);
            }
            else
            {
                // any other state: 
                // place consultation and after ringing state reached call context would hangup our call when calling TransferConsultationCallAsync again
                _logger.Info("Transfer UCI Call ID: " + callParticipant.CallId + " to " + callParticipant.ConsultationCallReference);
                await _oneHubCallService.TransferCallAsync(callParticipant.CallId, callParticipant.ConsultationCallReference);
            }
        }

        public async Task TransferToConferenceConsultationCallAsync(string callParticipantId)
        {
            _logger.Info("TransferToConferenceConsultationCall CallParticipantId: " + callParticipantId);
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            if (!callParticipant.IsTransferToConferenceConsultationCallPossible)
            {
                _logger.Info("Transfer to conference consulation call not possible in current state");
                return;
            }

            // Connected starts a new conference from the call and its consultation reference;
            // Consult and ConferenceConsult transfer into the conference consultation; any other
            // state does nothing.
            switch (callParticipant.CallState)
            {
                case OneHubCallState.Connected:
                    // initiate conference
                    _logger.Info("Conference with UCI Call IDs: " + callParticipant.CallId + " and " + callParticipant.ConsultationCallReference);
                    await _oneHubConferenceCallService.InitiateConferenceAsync(new List<string>(2) { callParticipant.CallId, callParticipant.ConsultationCallReference }, string.Empty);
                    break;

                case OneHubCallState.Consult:
                case OneHubCallState.ConferenceConsult:
                    _logger.Info("TransferToConferenceConsultationCall UCI Call ID: " + callParticipant.CallId);
                    await _oneHubConferenceCallService.TransferToConferenceConsultationCallAsync(callParticipant.CallId);
                    break;
            }
        }

        public async Task ConferenceAsync(List<string> callParticipantIds)
        {
            _logger.Info("Conference CallParticipantIds: " + callParticipantIds.ToDebugString());
            List<string> callIds = new List<string>();

            // Unknown IDs and participants that cannot join are skipped. For example, IDs [a, b,
            // c] where b no longer exists and c is not IsConferencePossible leave only a's UCI
            // call ID, and the conference is still started with that one ID.
            foreach (var id in callParticipantIds)
            {
                var callParticipant = GetCallParticipantFromId(id);
                if (callParticipant != null)
                {
                    if (!callParticipant.IsConferencePossible)
                    {
                        _logger.Info("Conference not possible for call participant " + callParticipant.CallParticipantId);
                        continue;
                    }

                    callIds.Add(callParticipant.CallId);
                }
            }

            // Only when every participant was skipped is the conference not started.
            if (callIds.Count == 0)
            {
                _logger.Info("Conference not possible, no participants (left)");
                return;
            }

            _logger.Info("Conference UCI Call IDs: " + callIds.ToDebugString());
            await _oneHubConferenceCallService.InitiateConferenceAsync(callIds, string.Empty);
        }

        public async Task GrabVoicemailBoxCallerAsync(string callParticipantId)
        {
            _logger.Info("GrabVoicemailBoxCallerWithPhone CallParticipantId: " + callParticipantId);
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            if (!callParticipant.IsGrabVoicemailBoxCallPossible)
            {
                _logger.Info("Grab call from voicemail box not possible in current state");
                return;
            }

            // Other active calls are cleared first because grabbing the voicemail caller connects
            // a new call to this user.
            var success = await TryHoldOrDisconnectPrimaryCall();
            if (!success)
            {
                return;
            }

            _logger.Info("GrabVoicemailBoxCallerWithPhone UCI Call ID: " + callParticipant.CallId);
            // An empty string is passed as the second argument to GrabVoicemailBoxCallAsync.
            await _oneHubVoicemailService.GrabVoicemailBoxCallAsync(callParticipant.CallId, string.Empty);
        }

        public async Task SetMuteAsync(string callGroupId, bool muted)
        {
            await Task.Run(() =>
            {
                _logger.Info($"SetMute CallParticipantId: {callGroupId} -> mute: {muted}");

                // The parameter is a call group ID even though the log labels it as a participant
                // ID; the group's SIP call is what gets muted.
                var callGroup = GetCallGroupFromId(callGroupId);
                var sipCall = callGroup?.SipCall;

                // A group without a SIP call, or an unknown group, is left unchanged, including
                // its muted flag.
                if (sipCall == null)
                {
                    return;
                }

                // The group's muted flag is set before the SIP service is told, so the group
                // reflects the request even if the SIP call fails.
                callGroup?.SetIsMuted(muted);

                _logger.Info($"SetMute PjSUA Call ID: {sipCall.PjCallId}, mute: {muted}");
                _sipService.SetMute(sipCall, muted);
            });
        }

        #endregion


        #region Conference Actions

        public async Task TransferToConferenceAsync(string callGroupConferenceId, string callParticipantToTransferId)
        {
            _logger.Info("TransferToConference CallGroupConferenceId:  " + callGroupConferenceId + ", CallParticipantId: " + callParticipantToTransferId);
            var callParticipant = GetCallParticipantFromId(callParticipantToTransferId);
            if (callParticipant == null) return; // call was obviously already hung up

            // The participant must be able to act as a transfer source before the conference group
            // is even looked up.
            if (!callParticipant.IsTransferSourcePossible)
            {
                _logger.Info("Cannot transfer call participant " + callParticipant.CallParticipantId + " in current state");
                return;
            }

            var callGroup = GetCallGroupFromId(callGroupConferenceId);
            if (callGroup == null) return; // call was obviously already hung up

            _logger.Info("TransferToConference conference room: " + callGroup.ConferenceRoomId + ", UCI call ID: " + callParticipant.CallId);
            // The participant's UCI call is moved into the target group's conference room.
            await _oneHubConferenceCallService.TransferToConferenceAsync(callGroup.ConferenceRoomId, callParticipant.CallId);
        }

        public async Task CallNumberToConferenceAsync(string callGroupConferenceId, string phoneNumber, PhoneNumberSource phoneNumberSource)
        {
            _logger.Info($"CallNumberToConference CallGroupConferenceId:  {callGroupConferenceId}, phoneNumber: {phoneNumber}, source: {phoneNumberSource}");
            var callGroup = GetCallGroupFromId(callGroupConferenceId);
            if (callGroup == null) return; // call was obviously already hung up

            // A group without a conference room cannot receive a dialled-in participant, so the
            // call stops here.
            if (string.IsNullOrEmpty(callGroup.ConferenceRoomId)) return;

            var dialString = CleanAndFixDialString(phoneNumber, phoneNumberSource);
            if (string.IsNullOrEmpty(dialString)) return;

            _logger.Info("CallNumberToConference conference room: " + callGroup.ConferenceRoomId + ", phoneNumber: " + phoneNumber);
            // The number is normalised first, and an empty result stops the call before OneHub is
            // contacted.
            await _oneHubConferenceCallService.CallNumberToConferenceAsync(callGroup.ConferenceRoomId, dialString);
        }

        public async Task LeaveConferenceCallAsync(string callParticipantId)
        {
            _logger.Info("LeaveConferenceCall CallParticipantId:  " + callParticipantId);
            // The room is found through the group that contains the participant, so any
            // participant ID in a conference group can be used to leave or join it.
            var callGroup = GetCallGroupFromParticipantId(callParticipantId);
            if (callGroup == null) return; // call was obviously already hung up

            if (string.IsNullOrEmpty(callGroup.ConferenceRoomId)) return;

            _logger.Info("LeaveConferenceCall conference room: " + callGroup.ConferenceRoomId);
            await _oneHubConferenceCallService.LeaveConferenceAsync(callGroup.ConferenceRoomId);
        }

        public async Task JoinConferenceAsync(string callParticipantId)
        {
            _logger.Info("JoinConferenceCall CallParticipantId:  " + callParticipantId);
            var callGroup = GetCallGroupFromParticipantId(callParticipantId);
            if (callGroup == null) return; // call was obviously already hung up

            if (string.IsNullOrEmpty(callGroup.ConferenceRoomId)) return;

            _logger.Info("JoinConferenceCall conference room: " + callGroup.ConferenceRoomId);
            await _oneHubConferenceCallService.JoinToConferenceAsync(callGroup.ConferenceRoomId);
        }

        public async Task HangupConferenceCallAsync(string callParticipantId)
        {
            _logger.Info("HangupConferenceCall CallParticipantId: " + callParticipantId);
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            var callGroup = GetCallGroupFromParticipantId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            // Only other participants can be hung up this way, and only when the group marks this
            // user as conference admin.
            if (callParticipant.IsOwnConferenceParticipant) return;

            if (callGroup == null || callGroup.IsOwnConferenceAdmin == false) return;

            _logger.Info("HangupConferenceCallAsync UCI Call ID: " + callParticipant.CallId);

            await _oneHubCallService.HangupCallAsync(callParticipant.CallId);
        }

        public async Task QuitConferenceCallAsync(string callParticipantId)
        {
            _logger.Info("QuitConferenceCall CallParticipantId: " + callParticipantId);
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            var callGroup = GetCallGroupFromParticipantId(callParticipantId);
            // Quitting requires that the participant is the user's own and that this user is admin
            // of the room; the whole room is then ended through QuitConferenceAsync.
            if (callParticipant == null ||
                !callParticipant.IsOwnConferenceParticipant)
                return; // call was obviously already hung up

            if (callGroup == null || callGroup.IsOwnConferenceAdmin == false) return;

            if (string.IsNullOrEmpty(callGroup.ConferenceRoomId)) return;

            _logger.Info("QuitConferenceCallAsync Room ID: " + callGroup.ConferenceRoomId);
            await _oneHubConferenceCallService.QuitConferenceAsync(callGroup.ConferenceRoomId);
        }

        public async Task MuteToConferenceAsync(string callParticipantId, bool mute)
        {
            _logger.Info($"MuteToConference CallParticipantId: {callParticipantId} -> {mute}");
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            var callGroup = GetCallGroupFromParticipantId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            if (callGroup == null) return;

            // Allowed for the user's own participant or, for any participant, when this user is
            // the conference admin.
            if (callParticipant.IsOwnConferenceParticipant == false &&
                callGroup.IsOwnConferenceAdmin == false)
                return;

            _logger.Info($"MuteToConferenceAsync UCI Call ID: {callParticipant.CallId} -> {mute}");
            if (mute)
            {
                await _oneHubConferenceCallService.MuteAsync(callParticipant.CallId);
            }
            else
            {
                await _oneHubConferenceCallService.UnmuteAsync(callParticipant.CallId);
            }
        }

        public async Task OnlyOneCanSpeakInRoomAsync(string callParticipantId)
        {
            _logger.Info("OnlyOneCanSpeakInRoom CallParticipantId: " + callParticipantId);
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            var callGroup = GetCallGroupFromParticipantId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            // Restricting speech to the moderator needs admin rights on the group; the
            // participant's UCI call ID is sent.
            if (callGroup == null || callGroup.IsOwnConferenceAdmin == false) return;

            _logger.Info("OnlyOneCanSpeakInRoomAsync UCI Call ID: " + callParticipant.CallId);
            await _oneHubConferenceCallService.DisableSpeakingAllExceptModeratorAsync(callParticipant.CallId);
        }

        public async Task AllCanSpeakInRoomAsync(string callParticipantId)
        {
            _logger.Info("AllCanSpeakInRoom CallParticipantId: " + callParticipantId);
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            // Unlike the muting checks, both conditions come from the participant itself, and the
            // request addresses the whole room by its ConferenceRoomId.
            if (callParticipant == null ||
                !callParticipant.IsOwnConferenceParticipant ||
                !callParticipant.IsOwnConferenceAdmin) return; // call was obviously already hung up

            if (string.IsNullOrEmpty(callParticipant.ConferenceRoomId)) return;

            _logger.Info("AllCanSpeakInRoomAsync UCI Call ID: " + callParticipant.ConferenceRoomId);
            await _oneHubConferenceCallService.EnableSpeakingAllAsync(callParticipant.ConferenceRoomId);
        }

        public async Task ListenToConferenceAsync(string callParticipantId, bool listen)
        {
            _logger.Info("ListenToConference CallParticipantId: " + callParticipantId + $" -> {listen}");
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            var callGroup = GetCallGroupFromParticipantId(callParticipantId);
            if (callParticipant == null) return; // call was obviously already hung up

            if (callGroup == null) return;

            // Same rule as muting: the user's own participant, or any participant when this user
            // is admin.
            if (callParticipant.IsOwnConferenceParticipant == false &&
                callGroup.IsOwnConferenceAdmin == false)
                return;

            _logger.Info("ListenToConferenceAsync UCI Call ID: " + callParticipant.CallId + $" -> {listen}");
            if (listen)
            {
                await _oneHubConferenceCallService.EnableListeningAsync(callParticipant.CallId);
            }
            else
            {
                await _oneHubConferenceCallService.DisableListeningAsync(callParticipant.CallId);
            }
        }

        public async Task AllHearInRoomAsync(string callParticipantId)
        {
            _logger.Info("AllHearInRoom CallParticipantId: " + callParticipantId);
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            // Requires the user's own participant with admin rights and a known room; listening is
            // then enabled for the whole room.
            if (callParticipant == null ||
                !callParticipant.IsOwnConferenceParticipant ||
                !callParticipant.IsOwnConferenceAdmin)
                return; // call was obviously already hung up

            if (string.IsNullOrEmpty(callParticipant.ConferenceRoomId)) return;

            _logger.Info("AllHearInRoomAsync UCI Call ID: " + callParticipant.ConferenceRoomId);
            await _oneHubConferenceCallService.EnableListeningAllAsync(callParticipant.ConferenceRoomId);
        }

        public async Task RaiseHandToConferenceAsync(string callParticipantId)
        {
            _logger.Info("RaiseHandToConference CallParticipantId: " + callParticipantId);
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            // Only the user's own participant can ask to speak.
            if (callParticipant == null || !callParticipant.IsOwnConferenceParticipant)
                return; // call was obviously already hung up

            _logger.Info("WantToTalkToConference UCI Call ID: " + callParticipant.CallId);
            await _oneHubConferenceCallService.RequestToSpeakAsync(callParticipant.CallId);
        }

        #endregion


        #region Callback On Busy Actions

        public async Task RequestCallbackOnBusyAsync(string callParticipantId)
        {
            _logger.Info("RequestCallbackOnBusy CallParticipantId: " + callParticipantId);
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            // An unknown participant or one without a UCI call ID is ignored, and an impossible
            // request returns without logging.
            if (callParticipant == null ||
                string.IsNullOrEmpty(callParticipant.CallId))
                return; // call was obviously already hung up

            if (!callParticipant.IsCallbackOnBusyPossible)
                return; // not possible in current state

            _logger.Info("StartOrQuitCcBsAsync UCI Call ID: " + callParticipant.CallId);
            await _oneHubCallBackOnBusyService.ActivateCallBackOnBusyAsync(callParticipant.CallId);
        }

        public async Task RemoveCallbackOnBusyAsync(string callParticipantId)
        {
            _logger.Info("RemoveCallbackOnBusy CallParticipantId: " + callParticipantId);
            var callParticipant = GetCallParticipantFromId(callParticipantId);
            // A missing participant is logged as a warning, unlike most actions, which return
            // silently.
            if (callParticipant == null) {
                _logger.Warn("Call participant not found, probably already hanged up");
                return; 
            }

            // A participant already in the Ccbs state is handed to ActivateCallBackOnBusyAsync;
            // otherwise, if callback is possible, DeactivateCallBackOnBusyAsync is called; in any
            // other state nothing is sent.
            if (callParticipant.CallState == OneHubCallState.Ccbs)
            {
                _logger.Info("Remove running CallbackOnBusy UCI Call ID: " + callParticipant.CallId);
                await _oneHubCallBackOnBusyService.ActivateCallBackOnBusyAsync(callParticipant.CallId);
            }
            else if (callParticipant.IsCallbackOnBusyPossible)
            {
                _logger.Info("Remove CallbackOnBusy opton for UCI Call ID: " + callParticipant.CallId);
                await _oneHubCallBackOnBusyService.DeactivateCallBackOnBusyAsync(callParticipant.CallId);
            }
        }

        #endregion

        #region Grab call

        public async Task GrabCallByUserAsync(string userId, string number)
        {
            // Grabbing is refused for the user's own ID and for a number already present as a peer
            // in any current call group.
            if (!IsGrabCallAllowed(userId, number))
            {
                return;
            }

            _logger.Info("Grab call from user " + userId);

            Tracking.TrackMetrics("PlaceCall", "GrabCall");

            // Active calls are held or hung up before the grab, and a failure stops it.
            var success = await TryHoldOrDisconnectPrimaryCall();
            if (!success)
            {
                return;
            }

            await _oneHubCallService.GrabCallByUserAsync(userId);
        }

        public async Task GrabCallByGroupAsync(string groupId)
        {
            _logger.Info("Grab call from group " + groupId);

            Tracking.TrackMetrics("PlaceCall", "GrabCall");

            // Same sequence as grabbing from a user, but there is no self or duplicate-number
            // check for groups.
            var success = await TryHoldOrDisconnectPrimaryCall();
            if (!success)
            {
                return;
            }

            await _oneHubCallService.GrabCallByGroupAsync(groupId);
        }
        #endregion

        #region Private methods

        private string? CleanAndFixDialString(string phoneNumber, PhoneNumberSource phoneNumberSource)
        {
            // Normalisation is delegated to the converter service; a change is logged so the
            // dialled string can be traced back to the user's input.
            var dialString = _phoneNumberConverterService.CleanAndFixDialString(phoneNumber, phoneNumberSource);
            if (!string.Equals(phoneNumber, dialString))
            {
                _logger.Info("Converted " + phoneNumber + " -> " + dialString);
            }

            return dialString;
        }

        private async Task<bool> IsOwnPhoneNumberAsync(string phoneNumber)
        {
            // Loaded lazily from the signal phone numbers. The second null check after the await
            // keeps the list of whichever concurrent call finished first, instead of replacing it.
            if (_ownPhoneNumbers == null)
            {
                var signalPhones = await _oneHubMeService.GetSignalPhoneNumbersAsync();

                var tmpOwnNumbers = new List<OneHubPhoneNumber>();
                tmpOwnNumbers.AddRange(signalPhones.Select(number => number.PhoneNumber));

                if (_ownPhoneNumbers == null)
                {
                    _ownPhoneNumbers = tmpOwnNumbers;
                }
            }

            // The input must equal a ResolvedNumber exactly; no normalisation is applied before
            // the comparison.
            return _ownPhoneNumbers != null &&
                _ownPhoneNumbers.Any(ownPhoneNumber => ownPhoneNumber.ResolvedNumber.Equals(phoneNumber));
        }

        /// <summary>
        /// Hold any ongoing calls
        ///
        /// Used when a new call is placed or a transfer should be done in order to keep UX clean.
        /// After call or transfer is successfully established user could still resume the call if required.
        /// </summary>
        /// <returns>true = sucessful hold, false=error or no success</returns>
        private async Task<bool> TryHoldOrDisconnectPrimaryCall()
        {
            // Result rules: true when no SIP user agent exists or when no active group remains;
            // false when a conference led by someone else is active, when an outbound call is
            // younger than three seconds, or when calls are still active after about forty polling
            // passes.
            CallGroup? activeCallGroup = null;
            bool bSuccess = false;

            try
            {
                // is SIP device registered?
                if (!_sipService.HasSipUserAgent)
                {
                    // Without a registered SIP user agent there are no local calls to clear, so
                    // the caller may proceed at once.
                    bSuccess = true;
                    return bSuccess;
                }

                // tries counts passes that still found something active; with the 100 ms delay per
                // pass, forced SIP hangups start after about two seconds and the loop gives up
                // after about four, plus the time the requests take.
                int tries = 0; // overall loop retries
                var handledCallGroupIds = new HashSet<string>(); // avoid to call clean up multiple times per call group
                var handledSipCalls = new HashSet<string>(); // avoid to hang up a SIP call multiple times
                bool foundActiveSipCall;
                do
                {
                    // Reset on every pass, so each pass judges the current state of the groups and
                    // SIP calls.
                    activeCallGroup = null;
                    foundActiveSipCall = false;

                    // collect actions
                    var holdCallParticipantId = string.Empty;
                    // Actions are only collected while _lock is held and executed after it is
                    // released, because they await remote requests.
                    var callParticipantIdToHangup = string.Empty;
                    var conferenceRoomId2Leave = string.Empty;
                    var connectedSipCalls = new List<SipCall>();

                    // At most one group is acted on per pass: the scan stops at the first group
                    // that sets activeCallGroup and is not skipped with continue.
                    lock (_lock)
                    {
                        // check call groups
                        // - if active then hold call group or hang up local SIP call
                        // - if ringing  then leave it untouched
                        // - if conference then hang up further incoming new UCI calls - but need to be a admin of the current room!
                        foreach (var callGroup in _callGroupSourceList.Items)
                        {
                            // Connected and Consult groups are held, active conferences are left,
                            // and outgoing or transitional states are hung up; other states are
                            // ignored.
                            switch (callGroup.CallState)
                            {
                                case OneHubCallState.Connected:
                                case OneHubCallState.Consult:
                                    // Groups without a local SIP call play no audio here and are
                                    // skipped.
                                    if (!PhoneUtils.HasAssociatedSipCall(callGroup))
                                    {
                                        continue;
                                    }

                                    // A ringing SIP call on a connected group is left alone: the
                                    // switch ends without marking the group active.
                                    if (!PhoneUtils.IsSipCallRinging(callGroup))
                                    {
                                        activeCallGroup = callGroup;

                                        // A group that was already handled returns false and is
                                        // skipped with continue, but activeCallGroup stays set, so
                                        // the loop keeps polling until the state changes without
                                        // sending a second hold.
                                        lock (_lock)
                                        {
                                            // ReSharper disable once InconsistentlySynchronizedField
                                            if (PhoneUtils.IsUnhandledActiveCall(callGroup, handledCallGroupIds,
                                                    out holdCallParticipantId))
                                            {
                                                handledCallGroupIds.Add(callGroup.CallGroupId!);
                                            }
                                            else
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                    break;

                                // An active conference with a SIP call is left only when this user
                                // is its admin.
                                case OneHubCallState.ConferenceActive:
                                    if (!PhoneUtils.HasAssociatedSipCall(callGroup))
                                    {
                                        continue;
                                    }

                                    // Returning here aborts the whole operation with false, so a
                                    // new call never ends a conference led by someone else.
                                    if (!callGroup.IsOwnConferenceAdmin)
                                    {
                                        return false;
                                    }

                                    activeCallGroup = callGroup;

                                    // On the first pass for this group the room ID to leave is
                                    // filled in; later passes only wait for the state to change.
                                    if (PhoneUtils.IsUnhandledActiveConferenceCall(callGroup, handledCallGroupIds,
                                            out conferenceRoomId2Leave))
                                    {
                                        handledCallGroupIds.Add(callGroup.CallGroupId!);
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                    break;

                                // Outgoing and transitional states are hung up unless their SIP
                                // call is still ringing.
                                case OneHubCallState.Provisional:
                                case OneHubCallState.RingBack:
                                case OneHubCallState.ConferenceConsult:
                                case OneHubCallState.VoicemailMain:
                                case OneHubCallState.LoginLogout:
                                    // oulgoing calls: ignore when ringing associated to a sip call
                                    if (PhoneUtils.IsSipCallRinging(callGroup))
                                    {
                                        // A ringing SIP call on one of these groups is left
                                        // untouched and does not count as active.
                                        continue;
                                    }

                                    // avoid multiple calls when clicking quick
                                    if (!CanInitiateNewCall(callGroup))
                                    {
                                        // An outbound provisional call younger than three seconds
                                        // blocks a new call entirely, which stops repeated clicks
                                        // from dialling several times.
                                        return false;
                                    }

                                    activeCallGroup = callGroup;

                                    lock (_lock)
                                    {
                                        // ReSharper disable once InconsistentlySynchronizedField
                                        if (PhoneUtils.IsUnhandledOtherCall(callGroup, handledCallGroupIds,
                                                out callParticipantIdToHangup))
                                        {
                                            // On the first pass the participant to hang up is
                                            // filled in; later passes only wait for the group to
                                            // change state.
                                            handledCallGroupIds.Add(callGroup.CallGroupId!);
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                    break;
                            }

                            // Stops the scan at the first group still marked active, so only one
                            // group is processed per pass.
                            if (activeCallGroup != null)
                            {
                                break;
                            }
                        }

                        // check open SIP calls (that cannot be associated to a UCI call)
                        if (TryFindActiveSipCall(activeCallGroup?.LocalSipCallId, out var sipCall))
                        {
                            // The lookup uses the chosen group's LocalSipCallId; with no chosen
                            // group the ID is null and no SIP call is found.
                            foundActiveSipCall = true;
                            connectedSipCalls.Add(sipCall);
                        }
                    }

                    // execute collected actions
                    if (!string.IsNullOrEmpty(holdCallParticipantId))
                    {
                        // Holding goes through HoldAsync, which repeats the participant and
                        // IsHoldCallPossible checks.
                        _logger.Info("-> put call with participant on hold " + holdCallParticipantId);
                        await HoldAsync(holdCallParticipantId);
                    }

                    if (!string.IsNullOrEmpty(callParticipantIdToHangup))
                    {
                        _logger.Info("-> hang up call with particpant " + callParticipantIdToHangup);
                        // The hangup goes through HangupCallAsync, which marks the participant as
                        // declined manually on its first call.
                        await HangupCallAsync(callParticipantIdToHangup);
                    }

                    if (!string.IsNullOrEmpty(conferenceRoomId2Leave))
                    {
                        _logger.Info("-> leave conference " + conferenceRoomId2Leave);
                        // Leaves the conference room found for the group in this pass.
                        await _oneHubConferenceCallService.LeaveConferenceAsync(conferenceRoomId2Leave);
                    }

                    // avoid escape trap and consider that SIP calls are stopped in time
                    if (activeCallGroup != null || foundActiveSipCall)
                    {
                        // Counted only when something is still active; once the counter passes
                        // forty, HangupConnectedSipCalls returns false and the loop ends with the
                        // group still set.
                        tries++;
                        if (!HangupConnectedSipCalls(connectedSipCalls, handledSipCalls, tries))
                        {
                            break;
                        }

                        // Gives the queued event handlers time to apply state changes before the
                        // next pass rescans the groups.
                        await Task.Delay(100);
                    }

                } while (activeCallGroup != null || foundActiveSipCall);


                // Reached with a group still set only when the loop was ended by the try limit.
                if (activeCallGroup != null)
                {
                    _logger.Warn("Still active calls -> cannot proceed");
                    return bSuccess;
                }

                _logger.Debug("No active calls -> proceed");
            }
            catch (Exception ex)
            {
                // An exception is logged and the result falls back to whether the last pass found
                // no active group.
                _logger.Error(ex);
            }

            // After a normal exit activeCallGroup is null, so the caller gets true.
            return activeCallGroup == null;
        }

        // avoid multiple confenses when dialing in button frantically (worked with Aastra :()
        private bool CanInitiateNewCall(CallGroup? callGroup)
        {
            // Any group that is not an outbound provisional call never blocks a new call.
            if (callGroup == null ||
                callGroup.CallState != OneHubCallState.Provisional ||
                callGroup.CallDirection != OneHubCallDirection.Outbound)
            {
                return true;
            }

            // For example, an outbound provisional call whose state changed 1.2 seconds ago gives
            // false, while one 3.5 seconds old gives true.
            var timePassed = DateTime.Now - callGroup.CallStateTimeStamp;
            if (timePassed >= TimeSpan.FromSeconds(3))
            {
                return true;
            }

            _logger.Debug($"Don't place another call, we have an existing call in state Outgoing for just {timePassed}");

            return false;
        }

        /// <summary>
        /// Find a SIP call that is still active but without UCI reference
        /// </summary>
        /// <param name="sipCall"></param>
        /// <returns></returns>
        private bool TryFindActiveSipCall(string? sipCallId, out SipCall sipCall)
        {
            // The out value is null whenever the method returns false.
            sipCall = null;

            if (string.IsNullOrEmpty(sipCallId))
            {
                return false;
            }

            // avoid race situation when hanging up in bad order -> can cause crash in pjsua
            if (!_sipCallDictionary.TryGetValue(sipCallId, out sipCall))
            {
                // Only SIP calls still present in the cache are considered, so a call already
                // removed after disconnecting is not hung up again.
                return false;
            }

            // Confirmed and Ringing count as active; all other SIP states are treated as finished.
            var isActive = sipCall.CallState is SipCall.SipCallState.Confirmed or SipCall.SipCallState.Ringing;
            if (!isActive)
            {
                return false;
            }

            return true;
        }

        private bool HangupConnectedSipCalls(List<SipCall> connectedSipCalls, HashSet<string> handledSipCalls, int tries)
        {
            // Above forty passes, false is returned and the polling loop in
            // TryHoldOrDisconnectPrimaryCall ends.
            if (tries > 40)
            {
                _logger.Warn("HoldOrDisconnectPrimaryCall: After timeout there are still calls in state connected or ringback.");
                return false;
            }

            // shall not call multiple times with possible plugin non-thread safe states
            if (tries > 20)
            {
                // in case there are connected/ringback SIP calls no UCI call is assigned
                foreach (var sipCall in connectedSipCalls.Where(sipCall => handledSipCalls.Add(sipCall.SipCallId!)))
                {
                    // From pass twenty-one on, each SIP call is hung up once: handledSipCalls.Add
                    // returns false for an ID already hung up, which filters it out. Passes one to
                    // twenty send nothing and only wait.
                    _logger.Info($"Hangup SIP Call {sipCall.SipCallId}, pjsua call id {sipCall.PjCallId}, pjsua account id {sipCall.PjAccountId}");
                    _sipService.HangupCall(sipCall);
                }
            }

            return true;
        }

        private CallParticipant? GetCallParticipantFromId(string callParticipantId)
        {
            // Returns the participant from the first group whose participant IDs contain the ID,
            // or null when none does.
            lock (_lock)
            {
                var callGroup = _callGroupSourceList.Items.FirstOrDefault(cg => cg.CallParticipantIds.Contains(callParticipantId));
                return callGroup?.GetCallParticipantFromId(callParticipantId);
            }
        }

        private CallGroup? GetCallGroupFromId(string callGroupId)
        {
            lock (_lock)
            {
                // Looks up the first group with this exact CallGroupId under the lock.
                return _callGroupSourceList.Items.FirstOrDefault(cg => cg.CallGroupId == callGroupId);
            }
        }

        private CallGroup? GetCallGroupFromParticipantId(string callParticipantId)
        {
            lock (_lock)
            {
                // Same search as GetCallParticipantFromId but returns the group itself, which
                // holds the conference room and admin flags.
                return _callGroupSourceList.Items.FirstOrDefault(cg => cg.CallParticipantIds.Contains(callParticipantId));
            }
        }

        private CallGroup? GetCallGroupFromCallId(string callId)
        {
            lock (_lock)
            {
                // Matches a group by any of its UCI call IDs; the provisional timeout uses it to
                // find the group of its call.
                return _callGroupSourceList.Items.FirstOrDefault(cg => cg.CallIds.Contains(callId));
            }
        }

        /// <summary>
        /// starts task to ensure that requested call can be associated to a SIP call
        /// </summary>
        /// <param name="callId"></param>
        private void StartProvisionalCallTimeout(string callId)
        {
            // A restart for the same call ID cancels and disposes the previous source first, so
            // each call ID has at most one pending check.
            CancellationTokenSource cancellationTokenSource;

            // cancel possible existing task
            lock (_lock)
            {
                if (_provisionalCallTimeouts.Remove(callId, out var existingCancellationTokenSource))
                {
                    existingCancellationTokenSource.Cancel();
                    existingCancellationTokenSource.Dispose();
                }

                // start new one
                cancellationTokenSource = new CancellationTokenSource();
                _provisionalCallTimeouts[callId] = cancellationTokenSource;
            }

            _ = Task.Run(async () =>
            {
                try
                {
                    // make sure that we didn't need to cancel
                    await Task.Delay(TimeSpan.FromSeconds(5), cancellationToken: cancellationTokenSource.Token);

                    // check if call id has an associated SIP call
                    var callGroup = GetCallGroupFromCallId(callId);
                    // After five seconds the participant for the call is looked up again, because
                    // the group may have changed or disappeared in the meantime.
                    var callParticipant = callGroup?.CallParticipants.FirstOrDefault(cp => cp.CallId == callId);
                    // The failure is reported only when the call is still provisional and neither
                    // a local SIP call ID nor any SIP call ID from the UCI call has been linked.
                    if (callParticipant is { CallState: OneHubCallState.Provisional } &&
                        string.IsNullOrEmpty(callParticipant.LocalSipCallId) &&
                        callParticipant.SipCallIdsFromUciCall.Count == 0)
                    {
                        // Publishes the participant's phone names, or an empty string, on
                        // CallOnChosenPhoneFailedChanged.
                        _callOnChosenPhoneFailedSubject.OnNext(callParticipant.PhoneNames ?? string.Empty);
                    }
                }
                catch (TaskCanceledException)
                {
                    // expected
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
                finally
                {
                    // Whether the wait completed, was cancelled or failed, the dictionary entry
                    // for the call ID is removed and its source is cancelled and disposed.
                    CancelProvisionalCallTimeout(callId);
                }
            });
        }

        // stop timeout task
        private void CancelProvisionalCallTimeout(string callId)
        {
            // The entry is taken out under the lock, while Cancel and Dispose run outside it; an
            // unknown call ID does nothing.
            CancellationTokenSource? cancellationTokenSource = null;

            lock (_lock)
            {
                _provisionalCallTimeouts.Remove(callId, out cancellationTokenSource);
            }

            if (cancellationTokenSource != null)
            {
                try
                {
                    // A source already disposed elsewhere throws ObjectDisposedException on
                    // Cancel; that exception is ignored and Dispose is still called.
                    cancellationTokenSource.Cancel();
                }
                catch (ObjectDisposedException)
                {
                }
                cancellationTokenSource.Dispose();
            }
        }

        #endregion

        #region AsyncQueue

        protected override async Task HandleQueuedObjectAsync(Func<Task> queuedObject)
        {
            try
            {
                // Each queued handler is awaited; its exceptions are logged and not rethrown.
                await queuedObject();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        #endregion

        #region SignalR Events

        private void OnHeadsetActionEvent(HeadsetActionEvent headsetActionEvent)
        {
            try
            {
                // Headset actions are matched against the SIP calls recorded by the last
                // CalculateAudioState run, not against the call groups.
                _logger.Info($"{headsetActionEvent.HeadsetAction}, pjCallId (optional): {headsetActionEvent.PjCallId}, digits (optional): {headsetActionEvent.Digits}");

                switch (headsetActionEvent.HeadsetAction)
                {
                    case HeadsetAction.AnswerCall:
                        // Answering and rejecting apply only to the SIP call currently recorded as
                        // ringing; the headset's PjCallId must match it.
                        if (headsetActionEvent.PjCallId == _ringingSipCall?.PjCallId)
                        {
                            Tracking.TrackMetrics("AnswerCall", "AnswerSipCallByHeadset");
                            _sipService.AnswerCall(_ringingSipCall);
                        }
                        break;

                    case HeadsetAction.RejectCall:
                        if (headsetActionEvent.PjCallId == _ringingSipCall?.PjCallId)
                        {
                            // The ringing call is rejected with the SIP status 486 "Busy Here".
                            _sipService.HangupCall(_ringingSipCall, 486);
                        }
                        break;

                    case HeadsetAction.EndCall:
                        // Only the SIP call recorded as connected can be ended or receive DTMF
                        // from the headset.
                        if (headsetActionEvent.PjCallId == _connectedSipCall?.PjCallId)
                        {
                            _sipService.HangupCall(_connectedSipCall);
                        }
                        break;

                    case HeadsetAction.Redial:
                        // Without a previous number Redial does nothing, and no metric is tracked.
                        if (string.IsNullOrEmpty(_redialPhoneNumber))
                        {
                            return;
                        }

                        Tracking.TrackMetrics("PlaceCall", "Headset Redial");

                        // avoid deadlocks and freezes when placing the call from the headset event
                        _ = Task.Run(async () =>
                        {
                            // Runs on the thread pool with an empty phone ID; the lambda reads
                            // _redialPhoneNumber when it runs, not when the headset event arrived.
                            await PlaceCallWithPhoneAsync(_redialPhoneNumber, string.Empty, _redialPhoneNumberSource);
                        });

                        break;
                    case HeadsetAction.DialNumber:
                        Tracking.TrackMetrics("PlaceCall", "Headset");

                        _ = Task.Run(async () =>
                        {
                            // Digits typed on the headset are dialled as a number from an unknown
                            // source with an empty phone ID.
                            await PlaceCallWithPhoneAsync(headsetActionEvent.Digits, string.Empty, PhoneNumberSource.IsFromUnknownSource);
                        });
                        break;

                    case HeadsetAction.DialDtmf:
                        if (headsetActionEvent.PjCallId == _connectedSipCall?.PjCallId)
                        {
                            _sipService.DialDtmf(_connectedSipCall, headsetActionEvent.Digits);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        #endregion

        #region OneHub Events

        // UCI calls are a top down structure: UCI call associated to UCI event returns back SIP calls and IP phones to use via events

        internal void OnCallUpdated(OneHubCall call)
        {
            // Also fed with synthetic calls, such as the provisional call and local Disconnected
            // updates, so every change to the groups passes through the queue.
            Enqueue(() => OnCallUpdatedAsync(call));
        }

        internal async Task OnCallUpdatedAsync(OneHubCall call)
        {
            await Task.Run(() =>
            {
                _logger.Info($"{call.Id} -> {call.CallState}");
                _logger.Debug($"Local: {call.LocalParticipant.Number} / {call.LocalParticipant.Name}, " +
                              $"remote: {call.RemoteParticipant.Number} / {call.RemoteParticipant.Name}");

                // Any non-provisional update ends the five-second provisional check for that call.
                if (call.CallState != OneHubCallState.Provisional)
                {
                    CancelProvisionalCallTimeout(call.Id);
                }

                // A consultation call is matched through its ConsultationCallId as well, so the
                // consultation leg is merged into the group of the call it belongs to.
                var callGroup = _callGroupSourceList.Items
                    .FirstOrDefault(cg => cg.CallIds.Contains(call.Id) ||
                                          (call.IsConsultationCall && 
                                           !string.IsNullOrEmpty(call.ConsultationCallId) && 
                                           cg.CallIds.Contains(call.ConsultationCallId)));

                // The own country code is stripped from the call's numbers before they are copied
                // into any group.
                PhoneUtils.StripOwnCountryCodeFromNumbersIfConfigured(call,
                    number => _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(number, PhoneNumberSource.IsUciCallerId));

                // call may be referenced by TSP client by ID with respecting write lock
                _requestedCallParticipantIds.Remove(call.Id, out var requestedCallParticipantId);

                // The requested participant ID is taken out of the dictionary even when no group
                // is found, so it is applied at most once.
                if (callGroup != null)
                {
                    lock (_lock)
                    {
                        PhoneUtils.UpdateFromCall(callGroup, call, requestedCallParticipantId);
                    }
                    // A group left without participants after the update is removed from the list.
                    RemoveCallGroupWhenObsolete(callGroup);
                }
                else if (call.CallState != OneHubCallState.Disconnected)
                {
                    // A new group is created only for calls that are not Disconnected; a
                    // Disconnected update for an unknown call changes nothing but still triggers
                    // the common handling.
                    callGroup = new CallGroup(call);
                    lock (_lock)
                    {
                        PhoneUtils.UpdateFromCall(callGroup, call, requestedCallParticipantId);
                    }
                    AddCallGroup(callGroup);
                }

                // Runs after every call update, so SIP linking, the primary group and the audio
                // state always reflect the latest call.
                CommonCallEventHandling();
            });
        }

        private void OnAcceptCallRequested(OneHubAcceptCallRequested acceptCallRequested)
        {
            Enqueue(() => OnAcceptCallRequestedAsync(acceptCallRequested));
        }

        private async Task OnAcceptCallRequestedAsync(OneHubAcceptCallRequested acceptCallRequested)
        {
            var callId = acceptCallRequested.CallId;
            var phoneId = acceptCallRequested.PhoneId;

            _logger.Info($"{callId}, context={acceptCallRequested.Context}, phone={phoneId}");
            // The call group is looked up by the UCI call ID from the request.
            var callGroup = _callGroupSourceList.Items.FirstOrDefault(cg => cg.CallIds.Contains(callId));
            if (callGroup == null)
            {
                _logger.Info("Did not find call group for UCI call " + callId);
                return;
            }

            // Only an offer that can be answered with a local SIP call is accepted automatically.
            if (callGroup.IsAnswerLocalSipCallPossible == false)
            {
                _logger.Info("Call group " + callGroup.CallGroupId + " has no local SIP call that can be answered");
                return;
            }

            // a PUT message with the phoneId is only sent when a call is offered to a specific phone in combination with IVR key "To Phone"

            if (!string.IsNullOrEmpty(phoneId))
            {
                // A request for a specific phone is accepted only when the phone ID equals the
                // soft-phone name exactly.
                if (!phoneId.Equals(_oneHubSipDeviceService.SoftPhoneName))
                {
                    _logger.Info("Accept call request is intended for other phone " + phoneId);
                    return;
                }
            }

            // If the group has no primary participant, a null ID is passed and AnswerCallAsync
            // answers the ringing group's primary participant instead.
            await AnswerCallAsync(callGroup.PrimaryCallParticipant?.CallParticipantId);
        }

        internal void OnSipCallState(SipCall? sipCall)
        {
            Enqueue(() => OnSipCallStateAsync(sipCall));
        }

        internal async Task OnSipCallStateAsync(SipCall? sipCall)
        {
            await Task.Run(() =>
            {
                // A null SIP call event is ignored.
                if (sipCall == null)
                {
                    return;
                }

                _logger.Info($"Call state changed SIP call {sipCall.SipCallId} -> {sipCall.PjCallInviteInviteState}");

                // The dictionary keeps the instance first seen for an ID; later events for the
                // same ID update groups but do not replace the cached object.
                if (!_sipCallDictionary.TryGetValue(sipCall.SipCallId!, out var cachedSipCall))
                {
                    _logger.Debug("Cache SIP call");
                    cachedSipCall = sipCall;
                    _sipCallDictionary.Add(cachedSipCall.SipCallId!, cachedSipCall);
                }

                // A SIP call that already carries a group ID updates that group directly; unlinked
                // calls are matched later in ValidateSipCallAssignment.
                if (!string.IsNullOrEmpty(sipCall.CallGroupId))
                {
                    _logger.Debug("Update CallGroup " + sipCall.CallGroupId);
                    GetCallGroupFromId(sipCall.CallGroupId)?.UpdateFromSipCall(sipCall, _oneHubSipDeviceService.SoftPhoneName);
                }

                if (sipCall.IsDisconnected)
                {
                    // clean up cache
                    _logger.Debug("Remove disconnected SIP call from cache");
                    // Disconnected calls leave the cache after their group was updated, so
                    // ValidateSipCallAssignment then drops the group's reference to them.
                    _sipCallDictionary.Remove(sipCall.SipCallId!);
                }

                CommonCallEventHandling();
            });
        }

        private void SetPrimaryCallGroup(CallGroup? callGroup)
        {
            // Compared by reference, so observers are notified only when a different group object,
            // or null, becomes primary.
            if (ReferenceEquals(callGroup, _primaryCallGroup))
            {
                return;
            }

            _primaryCallGroup = callGroup;
            // Null is published too when no group qualifies as primary.
            _primaryCallGroupChanged.OnNext(_primaryCallGroup);
        }

        private void OnConferenceCallUpdated(OneHubConferenceCallParticipant conferenceCallParticipant)
        {
            Enqueue(() => OnConferenceCallUpdatedAsync(conferenceCallParticipant));
        }

        private async Task OnConferenceCallUpdatedAsync(OneHubConferenceCallParticipant conferenceCallParticipant)
        {
            await Task.Run(() =>
            {
                _logger.Info($"{conferenceCallParticipant.CallId} / {conferenceCallParticipant.ConferenceCallId} -> {conferenceCallParticipant.CallState}");
                // Matches either the conference room or one of the group's UCI call IDs; updates
                // for unknown groups are ignored and never create a group.
                var callGroup = _callGroupSourceList.Items
                    .FirstOrDefault(cg => cg.ConferenceRoomId == conferenceCallParticipant.ConferenceCallId ||
                                          cg.CallIds.Contains(conferenceCallParticipant.CallId));

                PhoneUtils.StripOwnCountryCodeFromNumbersIfConfigured(conferenceCallParticipant,
                    number => _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(number, PhoneNumberSource.IsUciCallerId));
                if (callGroup != null)
                {
                    _logger.Debug("Update call group " + callGroup.CallGroupId + " from UCI call " + conferenceCallParticipant.CallId);
                    lock (_lock)
                    {
                        PhoneUtils.UpdateFromConferenceCall(callGroup, conferenceCallParticipant);
                    }
                    RemoveCallGroupWhenObsolete(callGroup);
                }

                // Only the dump runs here; the primary group and audio state are recalculated by
                // the next call or SIP event.
                DumpCallGroups();
            });
        }

        internal void OnCallbackOnBusySubscriberCall(OneHubCallBackOnBusyRequest callBackOnBusyRequest)
        {
            Enqueue(() => OnCallbackOnBusySubscriberCallAsync(callBackOnBusyRequest));
        }

        internal async Task OnCallbackOnBusySubscriberCallAsync(OneHubCallBackOnBusyRequest callBackOnBusyRequest)
        {
            await Task.Run(() =>
            {
                _logger.Info(callBackOnBusyRequest.CallId ?? "");
                // Updates for unknown calls are ignored; no group is created from a
                // callback-on-busy request.
                var callGroup = _callGroupSourceList.Items
                    .FirstOrDefault(cg => cg.CallIds.Contains(callBackOnBusyRequest.CallId));
                if (callGroup == null)
                {
                    return;
                }

                _logger.Debug("Update call group " + callGroup.CallGroupId + " from CCBS call " + callBackOnBusyRequest.CallId);
                lock (_lock)
                {
                    // The group is updated from the callback-on-busy request under the lock, then
                    // removed if it has no participants left.
                    PhoneUtils.UpdateFromCcbsCall(callGroup, callBackOnBusyRequest);
                }

                RemoveCallGroupWhenObsolete(callGroup);
                CommonCallEventHandling();
            });
        }

        private void CleanUp()
        {
            // clean up local data
            ClearCallGroups();
            // Runs after the groups are cleared and before the recalculation, so
            // CommonCallEventHandling sees no groups and no SIP calls and reports an idle state
            // with no primary group.
            _sipCallDictionary.Clear();
            ClearProvisionalCallTimeouts();
            CommonCallEventHandling();

            // Forces the own numbers to be reloaded on the next own-number check.
            _ownPhoneNumbers = null;
        }

        private void ClearProvisionalCallTimeouts()
        {
            List<CancellationTokenSource> cancellationTokenSources;

            lock (_lock)
            {
                // The sources are copied and the dictionary cleared under the lock; cancelling
                // them afterwards makes the waiting tasks end with TaskCanceledException, and
                // their final cleanup then finds no entry.
                cancellationTokenSources = _provisionalCallTimeouts.Values.ToList();
                _provisionalCallTimeouts.Clear();
            }

            foreach (var cancellationTokenSource in cancellationTokenSources)
            {
                cancellationTokenSource.Cancel();
                cancellationTokenSource.Dispose();
            }
        }

        private void CommonCallEventHandling()
        {
            // The order matters: SIP links are repaired first so that DeterminePrimaryCallGroup
            // sees current SIP states, and the primary group is fixed before CalculateAudioState
            // reads it.
            ValidateSipCallAssignment();
            DeterminePrimaryCallGroup();
            CalculateAudioState();

            // only called here as that is the place where we have all states in place and can output complete info
            DumpCallGroups();
        }

        private void RemoveCallGroupWhenObsolete(CallGroup callGroup)
        {
            // Returns early for null, then removes the group only when it has no participants
            // left.
            if (callGroup == null)
            {
                return;
            }

            _logger.Trace($"{callGroup.CallGroupId} has participants: {callGroup.HasParticipants}");
            if (callGroup.HasParticipants)
            {
                return;
            }

            RemoveCallGroup(callGroup);
        }

        /// <summary>
        /// Correlates SIP calls with UCI calls
        /// </summary>
        private void ValidateSipCallAssignment()
        {
            // Three passes: drop references to SIP calls that are gone or disconnected, link
            // unlinked SIP calls by SIP or UCI call ID, then link still-unlinked connected calls
            // by soft-phone name.
            _logger.Trace("");

            // check if there are any SIP calls associated to call groups that don't exist anymore and clear the references in case
            foreach (var callGroup in _callGroupSourceList.Items)
            {
                if (!string.IsNullOrEmpty(callGroup.LocalSipCallId))
                {
                    // A group pointing at a SIP call that is no longer cached loses that
                    // reference.
                    if (!_sipCallDictionary.TryGetValue(callGroup.LocalSipCallId, out var sipCall))
                    {
                        _logger.Debug("Remove reference to gone SIP call " + callGroup.LocalSipCallId);

                        callGroup.RemoveSipCallReference();
                    }
                    else
                    {
                        // A disconnected SIP call is unlinked on both sides, which also lets the
                        // second pass consider it unlinked.
                        if (sipCall.IsDisconnected)
                        {
                            _logger.Debug("Remove reference to disconnected SIP call " + callGroup.LocalSipCallId);
                            callGroup.RemoveSipCallReference();
                            sipCall.CallGroupId = string.Empty;
                        }
                    }
                }
            }

            // clean up of dead call groups might invalidate SIP call references in other call groups,so first remove, calculate, then update
            foreach (var sipCall in _sipCallDictionary.Values) // may lead to collection modified exception
            {
                // Only SIP calls without a group are linked here; the first group listing the SIP
                // call ID or the SIP call's UCI call ID wins.
                if (string.IsNullOrEmpty(sipCall.CallGroupId))
                {
                    var callGroupCandidate = _callGroupSourceList.Items.FirstOrDefault(cg =>
                        cg.SipCallIds.Contains(sipCall.SipCallId!) ||
                        (!string.IsNullOrEmpty(sipCall.UciCallId) &&
                         cg.CallIds.Contains(sipCall.UciCallId)));
                    if (callGroupCandidate != null)
                    {
                        _logger.Debug("Link call group " + callGroupCandidate.CallGroupId + " -> SIP call " +
                                      sipCall.SipCallId);
                        lock (_lock)
                        {
                            callGroupCandidate.UpdateFromSipCall(sipCall, _oneHubSipDeviceService.SoftPhoneName);
                        }

                        // The SIP call records its group, so later passes and later events skip
                        // it.
                        sipCall.CallGroupId = callGroupCandidate.CallGroupId;
                    }
                }
            }

            foreach (var sipCall in _sipCallDictionary.Values) // may lead to collection modified exception
            {
                // Reached only for connected SIP calls that no ID matched; the first group with a
                // participant whose phone names contain the soft-phone name takes the call.
                if (string.IsNullOrEmpty(sipCall.CallGroupId) && sipCall.IsConnected)
                {
                    // probably UCI connection has been lost and primary phone is NOT the soft phone but another (proxied) phone
                    // if we have still a connected/holded SIP call we want to hang up (avoid stalled calls)
                    var callGroupCandidate = _callGroupSourceList.Items.FirstOrDefault(cg =>
                        cg.CallParticipants.FirstOrDefault(cp => cp.PhoneNames?.Contains(_oneHubSipDeviceService.SoftPhoneName ?? string.Empty) ?? false) != null);
                    if (callGroupCandidate != null)
                    {
                        _logger.Debug("Link call group " + callGroupCandidate.CallGroupId + " -> SIP call " + sipCall.SipCallId);
                        lock (_lock)
                        {
                            callGroupCandidate.UpdateFromSipCall(sipCall, _oneHubSipDeviceService.SoftPhoneName);
                        }

                        sipCall.CallGroupId = callGroupCandidate.CallGroupId;
                    }
                }
            }
        }

        // associate phone to SIP device
        private void CalculateAudioState()
        {
            // Recomputes which SIP call is connected and which rings, and notifies the
            // audio-related services only when either SIP call reference has changed.
            _logger.Trace("");

            // avoid lock as list is empty normally
            var ringingCallGroup = _callGroupSourceList.Items.FirstOrDefault(PhoneUtils.IsCallRinging);

            // Only the primary group's SIP call counts as connected, and only while IsConnected is
            // true.
            var connectedSipCall = _primaryCallGroup?.SipCall?.IsConnected == true ? _primaryCallGroup.SipCall : null;
            var ringingSipCall = ringingCallGroup?.SipCall;

            _ringingCallGroup = ringingCallGroup;
            // Compared by reference: a different SipCall object for the ringing call counts as a
            // change even if the IDs match.
            var ringingSipCallChanged = !ReferenceEquals(ringingSipCall, _ringingSipCall);
            // The ringing group was already stored above, so the early return still keeps
            // _ringingCallGroup current for AnswerCallAsync.
            if (ReferenceEquals(connectedSipCall, _connectedSipCall) && !ringingSipCallChanged)
            {
                return;
            }

            // adapt states, buttons etc
            SipCall? inCallSipCall = null;
            var isInternalCall = false;
            var phoneNumber = string.Empty;
            var phoneName = string.Empty;
            var canAcceptCallOnOtherDevice = false;

            // Connected beats Ringing. For example, with a connected primary call and a new
            // incoming ringing SIP call, the state is Connected, the connected call is reported,
            // and canAcceptCallOnOtherDevice is true.
            if (_primaryCallGroup != null && connectedSipCall != null)
            {
                _logger.Info("Audio connected " + _primaryCallGroup.CallGroupId);
                _phoneAudioState = PhoneAudioState.Connected;
                inCallSipCall = connectedSipCall;

                phoneNumber = _primaryCallGroup.PeerNumber;
                phoneName = _primaryCallGroup.PeerName;
                // True only when a ringing SIP call exists and changed in this run while another
                // call is connected.
                canAcceptCallOnOtherDevice = ringingSipCallChanged && ringingSipCall != null;
            }
            else if (ringingCallGroup != null && ringingSipCall != null)
            {
                // Ringing is reported only when no connected SIP call exists; whether the call is
                // internal comes from the ringing group.
                _logger.Info("Audio ringing " + ringingCallGroup.CallGroupId);
                _phoneAudioState = PhoneAudioState.Ringing;
                isInternalCall = ringingCallGroup.IsInternalCall;
                inCallSipCall = ringingCallGroup.SipCall;

                phoneNumber = ringingCallGroup.PeerNumber;
                phoneName = ringingCallGroup.PeerName;
            }
            else
            {
                // No connected and no ringing SIP call: the number and name stay empty and no SIP
                // call is passed.
                _logger.Info("Audio idle");
                _phoneAudioState = PhoneAudioState.Idle;
            }

            // The snapshots are stored before the services are notified, so headset events
            // arriving in the meantime already match the new calls.
            _ringingCallGroup = ringingCallGroup;
            _connectedSipCall = connectedSipCall;
            _ringingSipCall = ringingSipCall;

            var audioStateEvent = new AudioStateEvent(_phoneAudioState, isInternalCall, inCallSipCall,
                phoneNumber, phoneName, canAcceptCallOnOtherDevice);

            // The SIP and headset services are called synchronously; the ringer and busy light
            // tasks are started without being awaited.
            _sipService?.HandleAudioStateEvent(audioStateEvent);
            _headsetService?.HandleAudioStateEvent(audioStateEvent);
            _ = _ringerService?.HandleAudioStateEventAsync(audioStateEvent);
            
            _ = _busyLightService?.HandleAudioStateEventAsync(audioStateEvent);
        }

        private void DeterminePrimaryCallGroup()
        {
            CallGroup? newPrimaryCallGroup = null;

            lock (_lock)
            {
                // Works on a copy of the items taken under the lock.
                var callGroups = _callGroupSourceList.Items.ToList();

                // The first group whose SIP call is Confirmed wins; otherwise the first group that
                // PhoneUtils.IsCallConnected accepts; otherwise no group is primary.
                foreach (var callGroup in callGroups.Where(callGroup => callGroup.SipCallState == SipCall.SipCallState.Confirmed))
                {
                    newPrimaryCallGroup = callGroup;
                    break;
                }

                if (newPrimaryCallGroup == null)
                {
                    newPrimaryCallGroup = callGroups.FirstOrDefault(PhoneUtils.IsCallConnected);
                }
            }

            SetPrimaryCallGroup(newPrimaryCallGroup);
        }

        // call group dumps are at the end of a number of call state changes and therefore may leed to incomplete dumps for some milliseconds

        private void DumpCallGroups()
        {
            // Builds the dump only when some group asks for it via ShouldDumpToLog, and logs it
            // only when its text differs from the previous dump.
            try
            {
                bool dumpCallGroups = false;

                lock (_lock)
                {
                    foreach (var callGroup in _callGroupSourceList.Items)
                    {
                        dumpCallGroups = callGroup.ShouldDumpToLog();
                        if (dumpCallGroups)
                        {
                            break;
                        }
                    }
                }

                if (!dumpCallGroups)
                {
                    return;
                }

                var sb = new StringBuilder();
                sb.AppendLine();

                lock (_lock)
                {
                    foreach (var callGroup in _callGroupSourceList.Items)
                    {
                        callGroup.DumpToStringBuilder(sb);
                    }
                }

                var dump = sb.ToString();
                // For example, two successive events producing identical dump text yield the same
                // hash, so the second dump is skipped; any change in a group's dump text is logged
                // again.
                var hash = dump.GetHashCode();
                if (hash == _lastLogMessageHash)
                {
                    return;
                }

                _lastLogMessageHash = hash;
                _logger.Info(dump);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        #endregion

        #region DynamicData

        public IObservable<IChangeSet<CallGroup>> Connect()
        {
            _logger.Trace("Connect observer to data source");
            // Subscribers receive the current groups and then every later add, remove or clear as
            // DynamicData change sets.
            return _callGroupSourceList.Connect();
        }

        private void AddCallGroup(CallGroup callGroup)
        {
            _logger.Info(callGroup.CallGroupId ?? "");
            _callGroupSourceList.Edit(innerList =>
            {
                innerList.Add(callGroup);
            });

            // After each edit the new count and the active flag are published; adding a group
            // always publishes true.
            _ongoingCallsCountChanged.OnNext(_callGroupSourceList.Count);
            _isCallActiveSubject.OnNext(true);
        }

        private void RemoveCallGroup(CallGroup callGroup)
        {
            _logger.Info(callGroup.CallGroupId ?? "");
            _callGroupSourceList.Edit(innerList =>
            {
                innerList.Remove(callGroup);
            });

            _ongoingCallsCountChanged.OnNext(_callGroupSourceList.Count);
            // Active stays true while at least one group remains.
            _isCallActiveSubject.OnNext(_callGroupSourceList.Count > 0);
        }

        private void ClearCallGroups()
        {
            _logger.Trace("");
            _callGroupSourceList.Edit(innerList =>
            {
                innerList.Clear();
            });

            _ongoingCallsCountChanged.OnNext(_callGroupSourceList.Count);
            // Publishes a count of zero and an inactive state after all groups are removed.
            _isCallActiveSubject.OnNext(false);
        }

        #endregion

        #region Helpers

        private bool IsGrabCallAllowed(string userId, string number)
        {
            // Grabbing one's own call is refused.
            if (_oneHubMeService.IsUserMe(userId))
            {
                return false;
            }

            // Refused as well when any current call already has this number as its peer.
            if (IsNumberCalled(number))
            {
                return false;
            }

            return true;
        }

        private bool IsNumberCalled(string number)
        {
            // probably not needed to lock the call group collection (just reading, possible race conditions wont harm for this use case)
            lock (_lock)
            {
                // True as soon as any participant's PeerNumber equals the number exactly.
                foreach (var callGroup in _callGroupSourceList.Items)
                {
                    if (callGroup.CallParticipants.Any(callParticipant => callParticipant.PeerNumber == number))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void SetOwnAvatarForConferenceCall(OneHubCall call)
        {
            var conferenceCallRoomId = call.ConferenceCallRoomId;

            if (string.IsNullOrEmpty(conferenceCallRoomId))
            {
                return;
            }
        }

        #endregion

        #region Device registration

        /// <summary>
        /// Register the SIP device Favorendo, delay possible
        /// </summary>
        private async Task RegisterSipDeviceAsync(bool throwIfError)
        {
            // avoid duplicate registration if already registered
            if (_sipService.HasSipUserAgent)
            {
                // Returns at once while a SIP user agent exists, so repeated connect events do not
                // register the soft phone twice.
                return;
            }

            _logger.Debug("Ensure permission for softphone");
            // Soft-phone registration needs the uci_autoprovisioning permission; without it the
            // method throws only when throwIfError is true, otherwise it just returns.
            var hasPermission = await _oneHubMeService.EnsurePermissionGrantedAsync("uci_autoprovisioning");
            if (!hasPermission)
            {
                _logger.Debug("Permission uci_autoprovisioning for softphone not granted");
                if (throwIfError)
                {
                    throw new Exception("uci_autoprovisioning");
                }
                return;
            }

            Tracking.TrackMetrics("UseSoftPhone", true);
            // The soft phone is registered first; whether it also becomes primary depends on
            // SelectSoftPhoneOnLogin and on a non-empty device name being returned.
            var sipDeviceName = await _oneHubSipDeviceService.RegisterSoftPhoneAsync();
            if (!SelectSoftPhoneOnLogin)
            {
                return;
            }

            if (string.IsNullOrEmpty(sipDeviceName))
            {
                return;
            }

            await SetSipDeviceAsPrimaryPhone(sipDeviceName);
        }

        private void DestroySipDevice()
        {
            // Delegates the teardown of the SIP stack to the SIP service; the call groups are
            // cleared separately by CleanUp.
            _sipService.CleanUpSip();
        }

        private async Task SetSipDeviceAsPrimaryPhone(string sipDeviceName)
        {
            // Nothing is sent when the primary phone already has this name.
            if (_oneHubMeService.PrimaryPhone?.Name == sipDeviceName)
            {
                // already primary phone
                return;
            }

            try
            {
                // The name must resolve to a phone; an unknown name is logged as a warning and the
                // primary phone stays unchanged.
                var sipDevice = await _oneHubMeService.GetPhoneByNameAsync(sipDeviceName);
                if (sipDevice == null)
                {
                    _logger.Warn("The phone " + sipDeviceName + " was not found, cannot set primary phone");
                    return;
                }

                // make sip device the primary device
                await _oneHubMeService.SetPrimaryPhoneAsync(sipDevice.Id);
                // Exceptions from the lookup or the change are logged and not passed to the
                // caller, so answering a call or logging in continues either way.
                _logger.Info($"Primary phone changed to: {sipDeviceName}");
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }
        #endregion
        #region IDisposable methods

        protected override void Dispose(bool disposing)
        {
            // _disposed makes a second Dispose skip releasing the subscriptions; the base class is
            // disposed on every call.
            if (!_disposed)
            {
                if (disposing)
                {
                    // Only the subscriptions are released. The connection and headset
                    // subscriptions made in the constructor are included in _cleanUp.
                    _cleanUp?.Dispose();
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
