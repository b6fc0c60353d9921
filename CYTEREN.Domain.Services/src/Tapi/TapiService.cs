/*
 * Bridges the phone service's call model and the TSP client base class in both directions.
 * Commands from the TAPI side (place, answer, hold, transfer and the rest) go to IPhoneService as
 * tasks that nothing awaits. Call groups and their participants are watched through DynamicData,
 * and each participant's relevant changes are throttled, turned into a ClientCall and pushed with
 * SetCallState. Subscriptions are kept in one dictionary keyed by id so that removal events can
 * dispose them. Server connection and SIP registration flags are combined: the service registers
 * while either is true and unregisters when both are false.
 */
using System.Collections.Concurrent;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using Splat;
using SolvaRia.Utils.Utils;
using SolvaRia.TspClient;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Call.Phone.Models;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.SIP;
using CYTEREN.Domain.Services.SIP.Models;
using Model = SolvaRia.TspClient.Model;

namespace CYTEREN.Domain.Services.Tapi;

/// <summary>
/// Overrides the base class's On* command hooks and feeds call state and connection state back
/// through its members.
/// </summary>
public class TapiService : TspClientApi, ITapiService
{
    private readonly IPhoneService _phoneService;
    private readonly ISipService _sipService;
    /// <summary>
    /// Stays null if none was passed and none is registered, in which case phone numbers pass
    /// through unconverted.
    /// </summary>
    private readonly IPhoneNumberConverterService? _phoneNumberConverterService;
    private readonly NLog.Logger _logger = NLogConfigurator.GetLogger4CurrentClass();
    /// <summary>
    /// Holds one subscription per call-group id and one per participant id, so a removal event can
    /// find and dispose the matching subscription.
    /// </summary>
    private readonly ConcurrentDictionary<string, IDisposable> _disposableSubscriptions = new();
    /// <summary>
    /// Last known server connection flag, compared against new values to skip repeats.
    /// </summary>
    private bool _isLoggedIn;
    /// <summary>
    /// Last known SIP registration flag, used with _isLoggedIn to choose between register and
    /// unregister.
    /// </summary>
    private bool _isSipLoggedIn;
    /// <summary>
    /// Holds the enum's default value until SetTapiCallerIdFormat is called.
    /// </summary>
    private PhoneNumberFormat _tapiCallerIdFormat;

    /// <summary>
    /// Any dependency not passed in is resolved from Splat's locator, and appId and tapiLinePrefix
    /// go straight to the base constructor. The subscriptions made here are not stored, so they
    /// last as long as their sources do.
    /// </summary>
    public TapiService(IOneHubConnectionService? oneHubConnectionService = null,
        IPhoneService? phoneService = null,
        ISipService? sipService = null,
        IPhoneNumberConverterService? phoneNumberConverterService = null,
        string appId = "6C098B3E-AEA0-470F-81C5-9FBC53AD0FB0",
        string tapiLinePrefix = "CYTEREN") : base(appId, tapiLinePrefix)
    {
        _phoneService = phoneService ?? Splat.Locator.Current.GetService<IPhoneService>();
        _sipService = sipService ?? Splat.Locator.Current.GetService<ISipService>();
        _phoneNumberConverterService = phoneNumberConverterService ?? Splat.Locator.Current.GetService<IPhoneNumberConverterService>();
        oneHubConnectionService ??= Splat.Locator.Current.GetService<IOneHubConnectionService>();
        // Reduces each connection status to its Connected flag before handing it on.
        oneHubConnectionService.ServicesConnectionStatusChanged
            .Select(connectionState => connectionState.Connected)
            .Subscribe(HandleConnectionState);
        _sipService.SipRegistrationStateChanged.Subscribe(OnSipRegistrationStateEvent);
        // Runs after _phoneService is assigned, because the observer chain starts from
        // _phoneService.Connect().
        ConnectCallObserver();
    }

    public async Task SetLogLevelAsync(int logLevel)
    {
        // Runs the base class's synchronous SetLogLevel on the thread pool so the caller can await
        // it.
        await Task.Run(() => SetLogLevel(logLevel));
    }

    public void SetTapiCallerIdFormat(PhoneNumberFormat callerIdFormat)
    {
        _tapiCallerIdFormat = callerIdFormat;
    }

    protected override void OnPlaceCall(string phoneNumber, string requestedClientCallId)
    {
        // An empty or null number is ignored before any metric is tracked.
        if (string.IsNullOrEmpty(phoneNumber))
        {
            return;
        }

        Tracking.TrackMetrics("PlaceCall", "TAPI");
        // The override returns at once and the placed call completes in the background. The
        // requested client call id is passed on so later state updates can be matched to this
        // request.
        Task.Run(async () => await _phoneService.PlaceCallWithPhoneAsync(phoneNumber, string.Empty, PhoneNumberSource.IsFromTapi, requestedClientCallId));
    }

    protected override void OnAcceptCall(string clientCallId)
    {
        Task.Run(async () => await _phoneService.AnswerCallAsync(clientCallId));
    }

    protected override void OnHoldCall(string clientCallId)
    {
        Task.Run(async () => await _phoneService.HoldAsync(clientCallId));
    }

    protected override void OnResumeCall(string clientCallId)
    {
        Task.Run(async () => await _phoneService.ResumeAsync(clientCallId));
    }

    protected override void OnTransferCall(string clientCallId, string clientCallIdOnHold)
    {
        Task.Run(async () => await _phoneService.TransferAsync(clientCallId, clientCallIdOnHold));
    }

    protected override void OnForwardCall(string clientCallId, string phoneNumber)
    {
        Task.Run(async () => await _phoneService.ForwardAsync(clientCallId, phoneNumber, PhoneNumberSource.IsFromTapi));
    }

    protected override void OnAttendedTransferCall(string clientCallId, string phoneNumber)
    {
        // An attended transfer starts as a consultation call to the number, linked to the existing
        // call by its id.
        Task.Run(async () => await _phoneService.PlaceConsultationCallAsync(phoneNumber, clientCallId, PhoneNumberSource.IsFromTapi));
    }

    protected override void OnPlayDtmf(string clientCallId, string digits)
    {
        Task.Run(async () => await _phoneService.PlayDtmfAsync(clientCallId, digits));
    }

    protected override void OnHangupCall(string clientCallId)
    {
        Task.Run(async () => await _phoneService.HangupCallAsync(clientCallId));
    }

    private void ConnectCallObserver()
    {
        // Connect() yields a change set of call groups, and each add or remove of a group drives
        // the handlers below.
        _phoneService.Connect()
            .OnItemAdded(callGroup =>
            {
                _logger.Info($"Callgroup {callGroup.CallGroupId} added");

                // The group's participant subscription is stored under the group id, and TryAdd
                // leaves an existing entry for that id in place.
                _disposableSubscriptions.TryAdd(callGroup.CallGroupId, callGroup.CallParticipants
                    .ToObservableChangeSet()
                    .OnItemAdded(participant =>
                    {
                        _logger.Info($"CallParticipant {participant.CallParticipantId} added");
                        // Throttle waits for 100 ms without change before emitting, and the state
                        // is then read from the participant itself. For example, changes at 0, 40
                        // and 90 ms give one update at about 190 ms.
                        _disposableSubscriptions.TryAdd(participant.CallParticipantId, participant.HasTapiRelevantDataChanged
                            .Throttle(TimeSpan.FromMilliseconds(100))
                            .Subscribe(_ =>
                            {
                                _logger.Info($"CallParticipant {participant.CallParticipantId} UCI call state: {participant.CallState}");
                                var clientCall = ClientCallFromParticipant(participant);
                                // States that map to None are not sent: an unknown direction while
                                // provisional, or an unmapped call state.
                                if (clientCall.ClientCallState == Model.ClientCallState.CallStateNone)
                                {
                                    return;
                                }

                                SetCallState(clientCall);
                            }));
                    })
                    .OnItemRemoved(participant =>
                    {
                        // Because the handler is registered with invokeOnUnsubscribe set to true,
                        // it also runs for each remaining participant when the group subscription
                        // is disposed.
                        _logger.Info($"CallParticipant {participant.CallParticipantId} removed");
                        try
                        {
                            // Only a participant whose subscription is still stored gets
                            // RemoveCall, so a second removal for the same id does nothing.
                            if (!_disposableSubscriptions.TryRemove(participant.CallParticipantId, out var subscription))
                            {
                                return;
                            }
                            // The call is removed from the base class before the throttled
                            // subscription is disposed.
                            RemoveCall(participant.CallParticipantId);
                            subscription.Dispose();
                        }
                        catch (Exception e)
                        {
                            _logger.Error(e);
                        }
                    }, true)
                    .Subscribe());
            })
            .OnItemRemoved(callGroup =>
            {
                _logger.Info($"Callgroup {callGroup.CallGroupId} removed");
                try
                {
                    // Disposing the group subscription also ends its participant tracking; the
                    // entry is removed, so a group coming back with the same id is tracked again.
                    if (_disposableSubscriptions.TryRemove(callGroup.CallGroupId, out var subscription))
                    {
                        subscription.Dispose();
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e);
                }
            }, true)
            .Subscribe();
    }

    /// <summary>
    /// Builds a new ClientCall snapshot on every update, and IsCaller is true only for outbound
    /// calls. CallReason starts as the SIP call's status code, or 0 when there is no SIP call.
    /// </summary>
    private Model.ClientCall ClientCallFromParticipant(CallParticipant callParticipant)
    {
        var clientCall = new Model.ClientCall
        {
            ClientCallId = callParticipant.CallParticipantId,
            IsCaller = callParticipant.CallDirection == Services.Call.Models.OneHubCallDirection.Outbound,
            OwnNumber = ConvertPhoneNumberForTapi(callParticipant.OwnNumber),
            OwnName = callParticipant.OwnName,
            PeerNumber = ConvertPhoneNumberForTapi(callParticipant.PeerNumber),
            PeerName = callParticipant.PeerName,
            ForwarderNumber = ConvertPhoneNumberForTapi(callParticipant.ForwarderNumber),
            ForwarderName = callParticipant.ForwarderName,
            CallReason = callParticipant?.SipCall?.SipStatusCode ?? 0
        };

        // Forward types with no match here, including none at all, map to CallForwardType.None.
        clientCall.ForwardType = callParticipant.ForwardType switch
        {
            Services.Call.Models.OneHubForwardType.Interactive => Model.CallForwardType.Interactive,
            Services.Call.Models.OneHubForwardType.Unconditional => Model.CallForwardType.Unconditionally,
            Services.Call.Models.OneHubForwardType.Busy => Model.CallForwardType.Busy,
            Services.Call.Models.OneHubForwardType.NoReply => Model.CallForwardType.Timeout,
            Services.Call.Models.OneHubForwardType.Pickup => Model.CallForwardType.Pickup,
            Services.Call.Models.OneHubForwardType.BlindTransfer => Model.CallForwardType.BlindTransfer,
            Services.Call.Models.OneHubForwardType.Transfer => Model.CallForwardType.Transfer,
            Services.Call.Models.OneHubForwardType.BlindTransferNoReply => Model.CallForwardType.BlindTransferTimeout,
            _ => Model.CallForwardType.None
        };

        // When a callback on busy is possible, CallReason is set to 486 (SIP Busy Here), whatever
        // status code was copied above.
        if (callParticipant.IsCallbackOnBusyPossible)
        {
            clientCall.CallReason = 486;
        }

        switch (callParticipant.CallState)
        {
            // A provisional call becomes Incoming when inbound and Outgoing when outbound. Any
            // other direction gives None, which the caller filters out.
            case Services.Call.Models.OneHubCallState.Provisional:
                {
                    if (callParticipant.CallDirection == Services.Call.Models.OneHubCallDirection.Inbound)
                    {
                        clientCall.ClientCallState = Model.ClientCallState.CallStateIncoming;
                    }
                    else if (callParticipant.CallDirection == Services.Call.Models.OneHubCallDirection.Outbound)
                    {
                        clientCall.ClientCallState = Model.ClientCallState.CallStateOutgoing;
                    }
                    else
                    {
                        clientCall.ClientCallState = Model.ClientCallState.CallStateNone;
                    }

                    break;
                }

            case Services.Call.Models.OneHubCallState.Ringing:
                {
                    clientCall.ClientCallState = Model.ClientCallState.CallStateRinging;
                    break;
                }

            case Services.Call.Models.OneHubCallState.RingBack:
                {
                    clientCall.ClientCallState = Model.ClientCallState.CallStateRingBack;
                    break;
                }

            case Services.Call.Models.OneHubCallState.Connected:
                {
                    clientCall.ClientCallState = Model.ClientCallState.CallStateConnected;
                    break;
                }

            case Services.Call.Models.OneHubCallState.Parked:
                {
                    clientCall.ClientCallState = Model.ClientCallState.CallStateParked;
                    break;
                }

            case Services.Call.Models.OneHubCallState.Disconnected:
                {
                    clientCall.ClientCallState = Model.ClientCallState.CallStateHangup;
                    break;
                }

            case Services.Call.Models.OneHubCallState.Consult:
                {
                    clientCall.ClientCallState = Model.ClientCallState.CallStateConsult;
                    break;
                }

            case Services.Call.Models.OneHubCallState.ConferenceActive:
                {
                    clientCall.ClientCallState = Model.ClientCallState.CallStateConferenceActive;
                    break;
                }

            case Services.Call.Models.OneHubCallState.ConferenceConsult:
                {
                    clientCall.ClientCallState = Model.ClientCallState.CallStateConferenceConsult;
                    break;
                }

            case Services.Call.Models.OneHubCallState.ConferenceInactive:
                {
                    clientCall.ClientCallState = Model.ClientCallState.CallStateConferenceInactive;
                    break;
                }

            default:
                {
                    clientCall.ClientCallState = Model.ClientCallState.CallStateNone;
                    break;
                }
        }

        return clientCall;
    }

    private string? ConvertPhoneNumberForTapi(string? phoneNumber)
    {
        // Without a converter, numbers are returned exactly as received.
        if (_phoneNumberConverterService == null)
        {
            return phoneNumber;
        }

        // Null or empty numbers skip conversion and stay null or empty.
        if (string.IsNullOrEmpty(phoneNumber))
        {
            return phoneNumber;
        }

        // Uses the format last set through SetTapiCallerIdFormat. Before that call, the enum's
        // default format applies.
        return _phoneNumberConverterService.ConvertPhoneNumber(phoneNumber, PhoneNumberSource.IsUciCallerId, _tapiCallerIdFormat);
    }

    private void HandleConnectionState(bool connected)
    {
        // Hands the update to the base class's Enqueue instead of running it inside the
        // subscription callback.
        Enqueue(() => SetConnectionState(connected));
    }

    private void OnSipRegistrationStateEvent(SipRegistrationStateEvent sipRegistrationStateEvent)
    {
        Enqueue(() => SetSipLoggedIn(sipRegistrationStateEvent.IsRegistered));
    }

    private async Task SetConnectionState(bool isLoggedIn)
    {
        // A value equal to the stored one is a no-op, so repeated notifications do not register
        // again.
        if (isLoggedIn == _isLoggedIn)
        {
            return;
        }

        _isLoggedIn = isLoggedIn;
        // Task.Run picks the parameterless overload, which looks at both flags together.
        await Task.Run(SetConnectionState);
    }

    private async Task SetSipLoggedIn(bool isSipLoggedIn)
    {
        if (isSipLoggedIn == _isSipLoggedIn)
        {
            return;
        }

        _isSipLoggedIn = isSipLoggedIn;
        // A change in SIP registration alone is enough to re-evaluate registration.
        await Task.Run(SetConnectionState);
    }

    private async Task SetConnectionState()
    {
        // For example, connected with SIP not registered calls RegisterAsync(true, false), and
        // only both flags false leads to UnRegister.
        if (_isLoggedIn || _isSipLoggedIn)
        {
            await RegisterAsync(_isLoggedIn, _isSipLoggedIn);
        }
        else
        {
            UnRegister();
        }
    }
}
