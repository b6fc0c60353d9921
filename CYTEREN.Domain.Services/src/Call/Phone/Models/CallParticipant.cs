/*
 * Keeps the state of one call participant, as reported by call events and a bound SIP call, and
 * publishes changes through replaying observables. Most internal Set methods follow one path:
 * compare the incoming value with the stored property, return if nothing changed, otherwise store
 * it, push it to the matching subject and raise ChangedSinceLastDump. Several setters also push a
 * pulse on HasTapiRelevantDataChanged. UpdatePossibleActions derives the action flags (answer,
 * hold, transfer, conference and others) from CallState, CallDirection, the consultation reference
 * and the admin flag, and runs when a SIP call is attached or detached. ShouldDumpToLog and
 * DumpToStringBuilder together produce a text snapshot and reset the change flag.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using NLog;
using CYTEREN.Domain.Services.Call.ConferenceCall.Models;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Utils.Extensions;
using SolvaRia.PjProject.Models;

namespace CYTEREN.Domain.Services.Call.Phone.Models;

/// <summary>
/// Many properties have public setters, but only the internal Set methods fire the observables and
/// mark the instance for the dump. Assigning a property directly leaves subscribers and the dump
/// flag unaware, and a later Set call with that same value is then swallowed by its equality check.
/// </summary>
public class CallParticipant
{
    /// <summary>
    /// The SIP call bound to this participant, or null. UpdateFromSipCall replaces it and
    /// RemoveSipCallReference clears it. LocalSipCallId, ShouldDumpToLog and the dump read it.
    /// </summary>
    private SipCall _localSipCall;

    /// <summary>
    /// Each subject replays only its latest value, so a late subscriber at once receives the
    /// current state rather than waiting for the next change. A subject that has never been pushed
    /// replays nothing.
    /// </summary>
    private readonly ReplaySubject<OneHubCallState> _callStateChanged = new(1);
    private readonly ReplaySubject<DateTime> _connectedTimestampChanged = new(1);
    private readonly ReplaySubject<string> _ownNumberChanged = new(1);
    private readonly ReplaySubject<string> _ownNameChanged = new(1);
    private readonly ReplaySubject<bool> _isAnswerCallPossibleChanged = new(1);
    private readonly ReplaySubject<bool> _isGrabVoicemailBoxCallPossibleChanged = new(1);
    private readonly ReplaySubject<bool> _isResumeCallPossibleChanged = new(1);
    private readonly ReplaySubject<string> _noteChanged = new(1);
    /// <summary>
    /// SipCallIdsFromUciCall exposes this same set instance, so callers change this very set; the
    /// dump lists its entries when it has any.
    /// </summary>
    private readonly HashSet<string> _sipCallIdsFromUciCall = new();

    private readonly ReplaySubject<string> _peerNumberChanged = new(1);
    private readonly ReplaySubject<string> _peerNameChanged = new(1);
    private readonly ReplaySubject<string> _peerUserIdChanged = new(1);
    private readonly ReplaySubject<string> _peerAvatarHashChanged = new(1);
    private readonly ReplaySubject<string> _forwarderNumberChanged = new(1);
    private readonly ReplaySubject<string> _forwarderNameChanged = new(1);
    private readonly ReplaySubject<OneHubForwardType> _forwardTypeChanged = new(1);
    private readonly ReplaySubject<bool> _isCallbackOnBusyPossibleChanged = new(1);
    private readonly ReplaySubject<string> _conferenceRoomIdChanged = new(1);
    private readonly ReplaySubject<bool> _isConferencePossibleChanged = new(1);
    private readonly ReplaySubject<bool> _isConferenceMutedChanged = new(1);
    private readonly ReplaySubject<bool> _isConferenceListeningChanged = new(1);
    private readonly ReplaySubject<bool> _isConferenceTalkingChanged = new(1);
    private readonly ReplaySubject<bool> _doesWantToSpeakToConferenceChanged = new(1);
    private readonly ReplaySubject<bool> _isOwnConferenceParticipantChanged = new(1);
    private readonly ReplaySubject<bool> _isConferenceAdminChanged = new(1);
    private readonly ReplaySubject<bool> _isConsultationCallChanged = new(1);
    private readonly ReplaySubject<bool> _isTransferToConferenceConsultationCallPossibleChanged = new(1);
    private readonly ReplaySubject<string> _returnedBlindTransferDestinationChanged = new(1);
    private readonly ReplaySubject<bool> _isMonitorCallPossibleChanged = new(1);
    private readonly ReplaySubject<bool> _isMonitoringCallChanged = new(1);
    private readonly ReplaySubject<bool> _isOpenDoorPossibleChanged = new(1);
    private readonly ReplaySubject<string> _doorLineCamUrlChanged = new(1);
    private readonly ReplaySubject<string> _doorLineDtmfCodeChanged = new(1);
    private readonly ReplaySubject<string> _consultationCallReferenceChanged = new(1);
    /// <summary>
    /// Receives true from the setters for call state, callback-on-busy, own number and name, peer
    /// number and name, and the forwarder fields. Nothing in this class pushes false, so it acts as
    /// a pulse rather than a toggle.
    /// </summary>
    private readonly ReplaySubject<bool> _hasTapiRelevantDataChanged = new(1);
    private readonly ReplaySubject<bool> _isPlayDtmfPossibleChanged = new(1);
    private readonly ReplaySubject<string> _isTranscriptionReferenceChanged = new(1);
    private readonly ReplaySubject<Dictionary<string, string>> _isBotOutputChanged = new(1);

    /// <summary>
    /// One logger shared by all instances; the constructors log at Debug level and many setters at
    /// Trace level.
    /// </summary>
    private static readonly Logger Logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass();

    /// <summary>
    /// Starts true so that a new participant appears in the first dump. Most state-changing setters
    /// set it, and DumpToStringBuilder clears it.
    /// </summary>
    internal bool ChangedSinceLastDump { get; set; } = true;

    /// <summary>
    /// AsObservable lets consumers subscribe without being able to push values into the underlying
    /// subject.
    /// </summary>
    public IObservable<OneHubCallState> CallStateChanged => _callStateChanged.AsObservable();
    public IObservable<DateTime> ConnectedTimestampChanged => _connectedTimestampChanged.AsObservable();
    public IObservable<string> OwnNumberChanged => _ownNumberChanged.AsObservable();
    public IObservable<string> OwnNameChanged => _ownNameChanged.AsObservable();
    public IObservable<bool> IsAnswerCallPossibleChanged => _isAnswerCallPossibleChanged.AsObservable();
    public IObservable<bool> IsGrabVoicemailBoxCallPossibleChanged => _isGrabVoicemailBoxCallPossibleChanged.AsObservable();
    public IObservable<bool> IsResumeCallPossibleChanged => _isResumeCallPossibleChanged.AsObservable();
    public IObservable<string> NoteChanged => _noteChanged.AsObservable();

    /// <summary>
    /// Combined with ReceivedConferenceCallEvent in IsConferenceParticipant.
    /// </summary>
    internal bool ReceivedCallEvent { get; set; }
    public string CallId { get; }
    public string CallParticipantId { get; }
    public OneHubCallState CallState { get; set; }
    public OneHubCallDirection CallDirection { get; set; }
    public bool IsAnswerCallPossible { get; set; }
    public bool IsAcceptCallElsewherePossible { get; set; }
    public bool IsGrabVoicemailBoxCallPossible { get; set; }
    public bool IsHoldCallPossible { get; set; }
    public bool IsResumeCallPossible { get; set; }
    public bool IsSwitchPhonePossible { get; set; }
    public bool IsParkAndOrbitPossible { get; set; }
    public string ChannelNames { get; set; }
    public string PhoneNames { get; set; }
    public string OwnNumber { get; set; }
    public string OwnName { get; set; }
    public bool WasConnected { get; set; }
    public bool IsInternalCall { get; set; }
    public bool IsDeclinedManually { get; set; }
    public string Note { get; set; }
    /// <summary>
    /// Defaults to the construction time. SetConnectedTimestamp fires only for a different instant,
    /// so passing that same value again is silent.
    /// </summary>
    public DateTime ConnectedTimestamp { get; set; } = DateTime.Now;
    internal SipCall SipCall => _localSipCall;
    public HashSet<string> SipCallIdsFromUciCall => _sipCallIdsFromUciCall;
    /// <summary>
    /// Yields an empty string rather than null when no SIP call is bound, so callers can compare it
    /// without a null check.
    /// </summary>
    public string LocalSipCallId => _localSipCall?.SipCallId ?? string.Empty;
    /// <summary>
    /// Changed internally through SetIsAnswerLocalSipCallPossible, which follows the bound SIP
    /// call's ringing flag.
    /// </summary>
    public bool IsAnswerLocalSipCallPossible { get; set; }

    public IObservable<string> PeerNumberChanged => _peerNumberChanged.AsObservable();
    public IObservable<string> PeerNameChanged => _peerNameChanged.AsObservable();
    public IObservable<string> PeerUserIdChanged => _peerUserIdChanged.AsObservable();
    public IObservable<string> PeerAvatarHashChanged => _peerAvatarHashChanged.AsObservable();
    public string PeerNumber { get; set; }
    public string PeerName { get; set; }
    public string PeerUserId { get; set; }
    public string PeerAvatarHash { get; set; }
    public IObservable<bool> IsCallbackOnBusyPossibleChanged => _isCallbackOnBusyPossibleChanged.AsObservable();
    public bool IsCallbackOnBusyPossible { get; set; }
    public OneHubCallBackOnBusyState? CallBackOnBusyState { get; set; }

    public IObservable<string> ForwarderNumberChanged => _forwarderNumberChanged.AsObservable();
    public IObservable<string> ForwarderNameChanged => _forwarderNameChanged.AsObservable();
    public IObservable<OneHubForwardType> ForwardTypeChanged => _forwardTypeChanged.AsObservable();
    public bool IsForwardCallPossible { get; set; }
    public string ForwarderNumber { get; set; }
    public string ForwarderName { get; set; }
    public OneHubForwardType ForwardType { get; set; }

    public IObservable<string> ReturnedBlindTransferDestinationChanged => _returnedBlindTransferDestinationChanged.AsObservable();
    public bool IsTransferSourcePossible { get; set; }
    public bool IsTransferDestinationPossible { get; set; }
    public bool IsTransferToConferenceDestinationPossible { get; set; }
    public bool IsTransferToVoicemailBoxPossible { get; set; }
    public bool IsTransferConsultationCallPossible { get; set; }
    public bool IsTransferToConferenceConsultationCallPossible { get; set; }
    public string ReturnedBlindTransferDestination { get; set; }

    public IObservable<bool> IsMonitoringCallChanged => _isMonitoringCallChanged.AsObservable();
    public bool IsMonitorCallPossible { get; set; }
    public bool IsMonitoringCall { get; set; }

    public IObservable<string> ConferenceRoomIdChanged => _conferenceRoomIdChanged.AsObservable();
    public IObservable<bool> IsConferencePossibleChanged => _isConferencePossibleChanged.AsObservable();
    public IObservable<bool> IsConferenceMutedChanged => _isConferenceMutedChanged.AsObservable();
    public IObservable<bool> IsConferenceListeningChanged => _isConferenceListeningChanged.AsObservable();
    public IObservable<bool> IsConferenceTalkingChanged => _isConferenceTalkingChanged.AsObservable();
    public IObservable<bool> DoesWantToSpeakToConferenceChanged => _doesWantToSpeakToConferenceChanged.AsObservable();
    public IObservable<bool> IsOwnConferenceParticipantChanged => _isOwnConferenceParticipantChanged.AsObservable();
    public IObservable<bool> IsConferenceAdminChanged => _isConferenceAdminChanged.AsObservable();
    /// <summary>
    /// True only when conference events arrived and no regular call event did. For example,
    /// ReceivedConferenceCallEvent=true with ReceivedCallEvent=false gives true, and once
    /// ReceivedCallEvent is set the result is false.
    /// </summary>
    internal bool IsConferenceParticipant => ReceivedConferenceCallEvent && !ReceivedCallEvent;
    /// <summary>
    /// This setter is private, like those of the consultation and door-line properties below, so
    /// changes go through the matching Set method and fire its event.
    /// </summary>
    public string ConferenceRoomId { get; private set; }
    public bool IsOwnConferenceParticipant { get; private set; }
    public bool IsOwnConferenceAdmin { get; private set; }
    public bool IsConferencePossible { get; set; }
    public bool IsListeningToConference { get; set; }
    public bool IsMutedInConference { get; set; }
    public bool IsTalkingInConference { get; set; }
    public bool DoesWantToSpeakToConference { get; set; }
    public bool ReceivedConferenceCallEvent { get; set; }

    public IObservable<bool> IsConsultationCallChanged => _isConsultationCallChanged.AsObservable();
    public IObservable<string> ConsultationCallReferenceChanged => _consultationCallReferenceChanged.AsObservable();
    public bool IsConsultationCall { get; private set; }
    public string ConsultationCallReference { get; private set; }
    public bool IsPlaceConsultationCallPossible { get; set; }

    public IObservable<bool> IsOpenDoorPossibleChanged => _isOpenDoorPossibleChanged.AsObservable();
    public IObservable<string> DoorLineCamUrlChanged => _doorLineCamUrlChanged.AsObservable();
    public IObservable<string> DoorLineDtmfCodeChanged => _doorLineDtmfCodeChanged.AsObservable();
    public bool IsOpenDoorPossible { get; private set; }
    public string DoorLineDtmfCode { get; private set; }
    public string DoorLineCamUrl { get; private set; }

    public IObservable<bool> IsPlayDtmfPossibleChanged => _isPlayDtmfPossibleChanged.AsObservable();
    public bool IsPlayDtmfPossible { get; set; }

    public IObservable<bool> HasTapiRelevantDataChanged => _hasTapiRelevantDataChanged.AsObservable();

    public IObservable<string> IsTranscriptionReferenceChanged => _isTranscriptionReferenceChanged.AsObservable();
    public IObservable<Dictionary<string, string>> IsBotOutputChanged => _isBotOutputChanged.AsObservable();
    public string TranscriptionReference { get; set; }

    /// <summary>
    /// Uses the requested ID when it is non-empty and a fresh GUID otherwise. A null call throws
    /// NullReferenceException at call.Id.
    /// </summary>
    public CallParticipant(OneHubCall call, string requestedCallParticipantId = "")
    {
        CallParticipantId = string.IsNullOrEmpty(requestedCallParticipantId) ? Guid.NewGuid().ToString() : requestedCallParticipantId;
        CallId = call.Id;
        Logger.Debug(CallParticipantId + " for UCI call " + CallId);
    }

    /// <summary>
    /// Always generates a new GUID, so two instances built from the same conference participant get
    /// different IDs but share CallId.
    /// </summary>
    public CallParticipant(OneHubConferenceCallParticipant conferenceCallParticipant)
    {
        CallParticipantId = Guid.NewGuid().ToString();
        CallId = conferenceCallParticipant.CallId;
        Logger.Debug(CallParticipantId + " for conference UCI call " + CallId);
    }

    /// <summary>
    /// Binds the SIP call, which may be null, and recomputes the action flags.
    /// </summary>
    internal void UpdateFromSipCall(SipCall sipCall)
    {
        _localSipCall = sipCall;
        // Must run before UpdatePossibleActions, because IsAnswerCallPossible is derived from this
        // flag. A null SIP call counts as not ringing.
        SetIsAnswerLocalSipCallPossible(_localSipCall?.IsRinging ?? false);

        UpdatePossibleActions();
    }

    internal void RemoveSipCallReference()
    {
        // Already detached: return without recomputing actions or touching the dump flag.
        if (_localSipCall == null)
        {
            return;
        }

        _localSipCall = null;
        SetIsAnswerLocalSipCallPossible(false);
        // Set explicitly, because SetIsAnswerLocalSipCallPossible marks the dump only when its
        // flag flips, and dropping the reference should appear in the next dump in either case.
        ChangedSinceLastDump = true;

        UpdatePossibleActions();
    }

    /// <summary>
    /// An equal value is ignored. Without force, an empty or null value is ignored as well, so a
    /// filled reference survives events that omit it. Example: with the reference "A", passing ""
    /// and force=false returns at once; with force=true the reference becomes "" and subscribers
    /// receive "".
    /// </summary>
    internal void SetConsultationCallReference(string consultationCallReference, bool force)
    {
        if (consultationCallReference == ConsultationCallReference)
        {
            return;
        }

        if (!force && string.IsNullOrEmpty(consultationCallReference))
        {
            return;
        }

        ConsultationCallReference = consultationCallReference;

        _consultationCallReferenceChanged.OnNext(consultationCallReference);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Recomputes every action flag from the current state. Each target setter suppresses unchanged
    /// values, so repeated calls cause no extra events. Within this class only UpdateFromSipCall
    /// and RemoveSipCallReference call it; SetCallState and SetCallDirection do not, so the flags
    /// keep their last computed values until the SIP binding changes again.
    /// </summary>
    private void UpdatePossibleActions()
    {
        // Answering is offered when the local SIP call is ringing or the call can be accepted
        // elsewhere.
        SetIsAnswerCallPossible(IsAnswerLocalSipCallPossible || IsAcceptCallElsewherePossible);
        SetIsHoldCallPossible(CallState is OneHubCallState.Connected or OneHubCallState.Consult);
        // Resume applies only to a parked call, which is also the only state that allows being a
        // transfer destination.
        SetIsResumeCallPossible(CallState == OneHubCallState.Parked);
        SetIsSwitchPhonePossible(CallState == OneHubCallState.Connected);
        // DTMF is allowed in four states: Connected, ConferenceActive, VoicemailMain and
        // LoginLogout.
        SetIsPlayDtmfPossible(CallState is OneHubCallState.Connected or OneHubCallState.ConferenceActive or OneHubCallState.VoicemailMain or OneHubCallState.LoginLogout);
        SetIsMonitorCallPossible(CallState == OneHubCallState.Connected);
        SetIsParkAndOrbitPossible(CallState == OneHubCallState.Connected);
        // Read as (Provisional and Inbound) or Ringing or Connected. For example, a Provisional
        // outbound call gives false and a Provisional inbound call gives true.
        SetIsForwardCallPossible(CallState is OneHubCallState.Provisional && CallDirection == OneHubCallDirection.Inbound || CallState is OneHubCallState.Ringing or OneHubCallState.Connected);
        // Same Provisional-inbound rule as forwarding, but a Connected call cannot be sent to
        // voicemail.
        SetIsTransferToVoicemailBoxPossible(CallState == OneHubCallState.Provisional && CallDirection == OneHubCallDirection.Inbound || CallState == OneHubCallState.Ringing);
        SetIsTransferSourcePossible(CallState is OneHubCallState.Connected or OneHubCallState.Consult);
        SetIsTransferDestinationPossible(CallState == OneHubCallState.Parked);
        SetIsPlaceConsultationCallPossible(CallState is OneHubCallState.Connected or OneHubCallState.ConferenceActive);
        // Consult is enough on its own, while Connected also needs a non-empty consultation
        // reference. Connected with a null reference gives false; Connected with "X" gives true.
        SetIsTransferConsultationCallPossible(CallState == OneHubCallState.Consult || CallState == OneHubCallState.Connected && !string.IsNullOrEmpty(ConsultationCallReference));
        // Same rule as the line above, with ConferenceConsult accepted as well.
        SetIsTransferToConferenceConsultationCallPossible(CallState is OneHubCallState.Consult or OneHubCallState.ConferenceConsult || CallState == OneHubCallState.Connected && !string.IsNullOrEmpty(ConsultationCallReference));
        SetIsConferencePossible(CallState is OneHubCallState.Connected or OneHubCallState.Consult);
        // The or-pattern applies to CallState before && is evaluated, so this reads as admin and
        // (Connected or ConferenceActive); a participant who is not admin never gets the flag.
        SetIsTransferToConferenceDestinationPossible(IsOwnConferenceAdmin && CallState is OneHubCallState.Connected or OneHubCallState.ConferenceActive);
        // Grabbing from the voicemail box is offered only in the VoicemailLinked state.
        SetIsGrabVoicemailBoxCallPossible(CallState == OneHubCallState.VoicemailLinked);
    }

    /// <summary>
    /// Evaluates the callState argument rather than the stored CallState. The flag is true only
    /// with a non-empty DTMF code while that state is Connected.
    /// </summary>
    internal void SetIsOpenDoorPossible(string doorLineDtmfCode, OneHubCallState callState)
    {
        var value = !string.IsNullOrEmpty(doorLineDtmfCode) && callState == OneHubCallState.Connected;
        if (value == IsOpenDoorPossible)
        {
            return;
        }

        IsOpenDoorPossible = value;
        Logger.Trace($"Fire IsOpenDoorPossibleChanged {value}");
        _isOpenDoorPossibleChanged.OnNext(value);
        ChangedSinceLastDump = true;
    }

    internal void SetDoorLineDtmfCode(string doorLineDtmfCode)
    {
        if (doorLineDtmfCode == DoorLineDtmfCode)
        {
            return;
        }

        DoorLineDtmfCode = doorLineDtmfCode;
        Logger.Trace("Fire DoorLineDtmfCodeChanged " + doorLineDtmfCode);
        _doorLineDtmfCodeChanged.OnNext(doorLineDtmfCode);
        ChangedSinceLastDump = true;
    }

    internal void SetDoorLineCamUrl(string doorLineCamUrl)
    {
        if (doorLineCamUrl == DoorLineCamUrl)
        {
            return;
        }

        DoorLineCamUrl = doorLineCamUrl;
        Logger.Trace("Fire DoorLineCamUrlChanged " + doorLineCamUrl);
        _doorLineCamUrlChanged.OnNext(doorLineCamUrl);
        ChangedSinceLastDump = true;
    }

    internal void SetReturnedBlindTransferDestination(string returnedBlindTransferDestination)
    {
        if (returnedBlindTransferDestination == ReturnedBlindTransferDestination)
        {
            return;
        }

        ReturnedBlindTransferDestination = returnedBlindTransferDestination;
        Logger.Trace("Fire ReturnedBlindTransferDestinationChanged " + returnedBlindTransferDestination);
        _returnedBlindTransferDestinationChanged.OnNext(returnedBlindTransferDestination);
        ChangedSinceLastDump = true;
    }

    internal void SetNote(string note)
    {
        if (note == Note)
        {
            return;
        }

        Note = note;
        Logger.Trace("Fire NoteChanged " + note);
        _noteChanged.OnNext(note);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Fires CallStateChanged and the TAPI pulse but does not recompute the action flags.
    /// </summary>
    internal void SetCallState(OneHubCallState callState)
    {
        if (callState == CallState)
        {
            return;
        }

        CallState = callState;
        Logger.Trace($"Fire UciCallStateChanged {callState}");

        _callStateChanged.OnNext(callState);
        ChangedSinceLastDump = true;
        SetTapiChanged(true);
    }

    /// <summary>
    /// Direction has no observable, so only the dump flag records this change.
    /// </summary>
    internal void SetCallDirection(OneHubCallDirection callDirection)
    {
        if (callDirection == CallDirection)
        {
            return;
        }

        CallDirection = callDirection;
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// The property's own setter is public, but this path also fires the observable and the TAPI
    /// pulse.
    /// </summary>
    internal void SetCallbackOnBusyPossible(bool isCallbackOnBusyPossible)
    {
        if (isCallbackOnBusyPossible == IsCallbackOnBusyPossible)
        {
            return;
        }

        IsCallbackOnBusyPossible = isCallbackOnBusyPossible;
        _isCallbackOnBusyPossibleChanged.OnNext(isCallbackOnBusyPossible);
        ChangedSinceLastDump = true;
        SetTapiChanged(true);
    }

    /// <summary>
    /// Nullable comparison: null equals null, so clearing a state that is already null does
    /// nothing. No event is raised here, only the dump flag.
    /// </summary>
    internal void SetCallBackOnBusyState(OneHubCallBackOnBusyState? callBackOnBusyState)
    {
        if (callBackOnBusyState == CallBackOnBusyState)
        {
            return;
        }

        CallBackOnBusyState = callBackOnBusyState;
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Exact DateTime equality is used, so any tick difference counts as a change.
    /// </summary>
    internal void SetConnectedTimestamp(DateTime timestamp)
    {
        if (timestamp == ConnectedTimestamp)
        {
            return;
        }

        ConnectedTimestamp = timestamp;

        _connectedTimestampChanged.OnNext(timestamp);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Pushes without an equality check, so subscribers get one notification for each qualifying
    /// change, even if the value is the same as last time.
    /// </summary>
    private void SetTapiChanged(bool tapiRelevantDataChanged)
    {
        _hasTapiRelevantDataChanged.OnNext(tapiRelevantDataChanged);
    }

    internal void SetOwnNumber(string ownNumber)
    {
        if (ownNumber == OwnNumber)
        {
            return;
        }

        OwnNumber = ownNumber;

        _ownNumberChanged.OnNext(ownNumber);
        SetTapiChanged(true);
        ChangedSinceLastDump = true;
    }

    internal void SetOwnName(string ownName)
    {
        if (ownName == OwnName)
        {
            return;
        }

        OwnName = ownName;

        _ownNameChanged.OnNext(ownName);
        SetTapiChanged(true);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Validity is checked before equality so that an empty number never replaces a known one.
    /// </summary>
    internal void SetPeerNumber(string peerNumber)
    {
        if (!IsUpdatedPeerNumberValid(peerNumber))
        {
            return;
        }

        if (peerNumber == PeerNumber)
        {
            return;
        }

        PeerNumber = peerNumber;

        _peerNumberChanged.OnNext(peerNumber);
        ChangedSinceLastDump = true;
        SetTapiChanged(true);
    }

    /// <summary>
    /// Accepts any non-empty number, and an empty one only while the stored number is empty too.
    /// With "200" stored and "" incoming the result is false and the update is dropped. With null
    /// stored and "" incoming the result is true, and since "" differs from null it is stored and
    /// fired.
    /// </summary>
    private bool IsUpdatedPeerNumberValid(string peerNumber)
    {
        return !string.IsNullOrEmpty(peerNumber) || string.IsNullOrEmpty(PeerNumber);
    }

    internal void SetPeerName(string peerName)
    {
        if (!IsUpdatedPeerNameValid(peerName))
        {
            return;
        }

        if (peerName == PeerName)
        {
            return;
        }

        PeerName = peerName;

        _peerNameChanged.OnNext(peerName);
        ChangedSinceLastDump = true;
        SetTapiChanged(true);
    }

    /// <summary>
    /// Unlike the number and the name, an empty user ID does overwrite a known one, and no TAPI
    /// pulse is sent.
    /// </summary>
    internal void SetPeerUserId(string userId)
    {
        if (userId == PeerUserId)
        {
            return;
        }

        PeerUserId = userId;

        _peerUserIdChanged.OnNext(userId);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Same rule as for the peer number: an empty name cannot replace a non-empty one.
    /// </summary>
    private bool IsUpdatedPeerNameValid(string peerName)
    {
        return !string.IsNullOrEmpty(peerName) || string.IsNullOrEmpty(PeerName);
    }

    /// <summary>
    /// No TAPI pulse for avatar changes, unlike the peer number and name.
    /// </summary>
    internal void SetPeerAvatarHash(string peerAvatarHash)
    {
        if (peerAvatarHash == PeerAvatarHash)
        {
            return;
        }

        PeerAvatarHash = peerAvatarHash;

        _peerAvatarHashChanged.OnNext(peerAvatarHash);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Forwarder fields have no empty-value guard, so null or "" clears a known value and still
    /// pulses TAPI.
    /// </summary>
    internal void SetForwarderNumber(string forwarderNumber)
    {
        if (forwarderNumber == ForwarderNumber)
        {
            return;
        }

        ForwarderNumber = forwarderNumber;

        _forwarderNumberChanged.OnNext(forwarderNumber);
        ChangedSinceLastDump = true;
        SetTapiChanged(true);
    }

    internal void SetForwarderName(string forwarderName)
    {
        if (forwarderName == ForwarderName)
        {
            return;
        }

        ForwarderName = forwarderName;

        _forwarderNameChanged.OnNext(forwarderName);
        ChangedSinceLastDump = true;
        SetTapiChanged(true);
    }

    internal void SetForwardType(OneHubForwardType forwardType)
    {
        if (forwardType == ForwardType)
        {
            return;
        }

        ForwardType = forwardType;

        _forwardTypeChanged.OnNext(forwardType);
        ChangedSinceLastDump = true;
        SetTapiChanged(true);
    }

    /// <summary>
    /// Private and without a subject; its effect reaches subscribers only through
    /// IsAnswerCallPossible once UpdatePossibleActions runs.
    /// </summary>
    private void SetIsAnswerLocalSipCallPossible(bool isAnswerLocalSipCallPossible)
    {
        if (isAnswerLocalSipCallPossible == IsAnswerLocalSipCallPossible)
        {
            return;
        }

        IsAnswerLocalSipCallPossible = isAnswerLocalSipCallPossible;
        Logger.Trace($"Fire IsAnswerLocalSipCallPossible {isAnswerLocalSipCallPossible}");
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Has no observable of its own. UpdatePossibleActions reads it, so a change shows in
    /// IsAnswerCallPossible only after the next recomputation.
    /// </summary>
    internal void SetIsAcceptCallElsewherePossible(bool isAcceptCallElsewherePossible)
    {
        if (isAcceptCallElsewherePossible == IsAcceptCallElsewherePossible)
        {
            return;
        }

        IsAcceptCallElsewherePossible = isAcceptCallElsewherePossible;
        Logger.Trace($"Fire IsAcceptCallElsewherePossible {isAcceptCallElsewherePossible}");
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Fed by UpdatePossibleActions as the OR of the local-answer and accept-elsewhere flags.
    /// </summary>
    internal void SetIsAnswerCallPossible(bool isAnswerCallPossible)
    {
        if (isAnswerCallPossible == IsAnswerCallPossible)
        {
            return;
        }

        IsAnswerCallPossible = isAnswerCallPossible;
        Logger.Trace($"Fire IsAnswerCallPossibleChanged {isAnswerCallPossible}");
        _isAnswerCallPossibleChanged.OnNext(isAnswerCallPossible);
        ChangedSinceLastDump = true;
    }

    internal void SetIsGrabVoicemailBoxCallPossible(bool isGrabVoicemailBoxCallPossible)
    {
        if (isGrabVoicemailBoxCallPossible == IsGrabVoicemailBoxCallPossible)
        {
            return;
        }

        IsGrabVoicemailBoxCallPossible = isGrabVoicemailBoxCallPossible;
        Logger.Trace($"Fire IsGrabVoicemailBoxCallPossibleChanged {isGrabVoicemailBoxCallPossible}");
        _isGrabVoicemailBoxCallPossibleChanged.OnNext(isGrabVoicemailBoxCallPossible);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Hold, and likewise switch-phone, park, forward, transfer source, destination and voicemail,
    /// and place or transfer consultation, update only the property and the dump flag. None of them
    /// has an observable, so consumers read the current value when they need it.
    /// </summary>
    internal void SetIsHoldCallPossible(bool isHoldCallPossible)
    {
        if (isHoldCallPossible == IsHoldCallPossible)
        {
            return;
        }

        IsHoldCallPossible = isHoldCallPossible;
        Logger.Trace($"Fire IsHoldCallPossibleChanged {isHoldCallPossible}");
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Unlike hold, resume publishes its changes through IsResumeCallPossibleChanged.
    /// </summary>
    internal void SetIsResumeCallPossible(bool isResumeCallPossible)
    {
        if (isResumeCallPossible == IsResumeCallPossible)
        {
            return;
        }

        IsResumeCallPossible = isResumeCallPossible;
        Logger.Trace($"Fire IsResumeCallPossibleChanged {isResumeCallPossible}");

        _isResumeCallPossibleChanged.OnNext(isResumeCallPossible);
        ChangedSinceLastDump = true;
    }

    internal void SetIsSwitchPhonePossible(bool isSwitchPhonePossible)
    {
        if (isSwitchPhonePossible == IsSwitchPhonePossible)
        {
            return;
        }

        IsSwitchPhonePossible = isSwitchPhonePossible;
        Logger.Trace($"Fire IsSwitchPhonePossibleChanged {isSwitchPhonePossible}");
        ChangedSinceLastDump = true;
    }

    internal void SetIsParkAndOrbitPossible(bool isParkAndOrbitPossible)
    {
        if (isParkAndOrbitPossible == IsParkAndOrbitPossible)
        {
            return;
        }

        IsParkAndOrbitPossible = isParkAndOrbitPossible;
        Logger.Trace($"Fire IsParkAndOrbitPossibleChanged {isParkAndOrbitPossible}");
        ChangedSinceLastDump = true;
    }

    internal void SetIsForwardCallPossible(bool isForwardCallPossible)
    {
        if (isForwardCallPossible == IsForwardCallPossible)
        {
            return;
        }

        IsForwardCallPossible = isForwardCallPossible;
        Logger.Trace($"Fire IsForwardCallPossibleChanged {isForwardCallPossible}");
        ChangedSinceLastDump = true;
    }

    internal void SetIsTransferSourcePossible(bool isTransferSourcePossible)
    {
        if (isTransferSourcePossible == IsTransferSourcePossible)
        {
            return;
        }

        IsTransferSourcePossible = isTransferSourcePossible;
        Logger.Trace($"Fire IsTransferSourcePossibleChanged {isTransferSourcePossible}");
        ChangedSinceLastDump = true;
    }

    internal void SetIsTransferDestinationPossible(bool isTransferDestinationPossible)
    {
        if (isTransferDestinationPossible == IsTransferDestinationPossible)
        {
            return;
        }

        IsTransferDestinationPossible = isTransferDestinationPossible;
        Logger.Trace($"Fire IsTransferDestinationPossibleChanged {isTransferDestinationPossible}");
        ChangedSinceLastDump = true;
    }

    internal void SetIsTransferToConferenceDestinationPossible(bool isTransferToConferenceDestinationPossible)
    {
        if (isTransferToConferenceDestinationPossible == IsTransferToConferenceDestinationPossible)
        {
            return;
        }

        IsTransferToConferenceDestinationPossible = isTransferToConferenceDestinationPossible;
        Logger.Trace($"Fire IsTransferToConferenceDestinationPossibleChanged {isTransferToConferenceDestinationPossible}");
        ChangedSinceLastDump = true;
    }

    internal void SetIsTransferToVoicemailBoxPossible(bool isTransferToVoicemailBoxPossible)
    {
        if (isTransferToVoicemailBoxPossible == IsTransferToVoicemailBoxPossible)
        {
            return;
        }

        IsTransferToVoicemailBoxPossible = isTransferToVoicemailBoxPossible;
        Logger.Trace($"Fire IsTransferToVoicemailBoxPossibleChanged {isTransferToVoicemailBoxPossible}");
        ChangedSinceLastDump = true;
    }

    internal void SetIsPlayDtmfPossible(bool isPlayDtmfPossible)
    {
        if (isPlayDtmfPossible == IsPlayDtmfPossible)
        {
            return;
        }

        IsPlayDtmfPossible = isPlayDtmfPossible;
        Logger.Trace($"Fire IsPlayDtmfPossibleChanged {isPlayDtmfPossible}");

        _isPlayDtmfPossibleChanged.OnNext(isPlayDtmfPossible);
        ChangedSinceLastDump = true;
    }

    internal void SetIsMonitorCallPossible(bool isMonitorCallPossible)
    {
        if (isMonitorCallPossible == IsMonitorCallPossible)
        {
            return;
        }

        IsMonitorCallPossible = isMonitorCallPossible;
        Logger.Trace($"Fire IsMonitorCallPossibleChanged {isMonitorCallPossible}");

        _isMonitorCallPossibleChanged.OnNext(isMonitorCallPossible);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Set from outside; UpdatePossibleActions sets only the companion monitor-possible flag, not
    /// this one.
    /// </summary>
    internal void SetIsMonitoringCall(bool isMonitoringCall)
    {
        if (isMonitoringCall == IsMonitoringCall)
        {
            return;
        }

        IsMonitoringCall = isMonitoringCall;
        Logger.Trace($"Fire IsMonitoringCallChanged {isMonitoringCall}");

        _isMonitoringCallChanged.OnNext(isMonitoringCall);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// The value is published on the subject named IsTranscriptionReferenceChanged.
    /// </summary>
    internal void SetTranscriptionReference(string transcriptionReference)
    {
        if (transcriptionReference == TranscriptionReference)
        {
            return;
        }

        TranscriptionReference = transcriptionReference;
        Logger.Trace("Fire TranscriptionReferenceChanged " + transcriptionReference);
        _isTranscriptionReferenceChanged.OnNext(transcriptionReference);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Starts as an empty dictionary rather than null, so the comparison in SetBotOutput can read
    /// its Count on the first call.
    /// </summary>
    public Dictionary<string, string> BotOutput { get; set; } = new();

    internal void SetBotOutput(Dictionary<string, string> botOutput)
    {
        // Treated as equal when the counts match and every incoming key maps to an equal value in
        // the stored dictionary; with equal counts this means the key sets are the same. Stored
        // {a:1,b:2} with incoming {b:2,a:1} returns; {a:1,b:3} fires. A null argument throws at
        // botOutput.Count.
        if (botOutput.Count == BotOutput.Count && botOutput.All(kvp => BotOutput.TryGetValue(kvp.Key, out var value) && Equals(value, kvp.Value)))
        {
            return;
        }

        // Stores the caller's dictionary instance itself, so later edits the caller makes to it
        // show in BotOutput without an event.
        BotOutput = botOutput;
        Logger.Trace($"Fire IsBotOutputChanged {botOutput}");
        _isBotOutputChanged.OnNext(botOutput);
        ChangedSinceLastDump = true;
    }

    internal void SetIsPlaceConsultationCallPossible(bool isPlaceConsultationCallPossible)
    {
        if (isPlaceConsultationCallPossible == IsPlaceConsultationCallPossible)
        {
            return;
        }

        IsPlaceConsultationCallPossible = isPlaceConsultationCallPossible;
        Logger.Trace($"Fire IsPlaceConsultationCallPossibleChanged {isPlaceConsultationCallPossible}");
        ChangedSinceLastDump = true;
    }

    internal void SetIsTransferConsultationCallPossible(bool isTransferConsultationCallPossible)
    {
        if (isTransferConsultationCallPossible == IsTransferConsultationCallPossible)
        {
            return;
        }

        IsTransferConsultationCallPossible = isTransferConsultationCallPossible;
        Logger.Trace($"Fire IsTransferConsultationCallPossibleChanged {isTransferConsultationCallPossible}");
        ChangedSinceLastDump = true;
    }

    internal void SetIsTransferToConferenceConsultationCallPossible(bool isTransferToConferenceConsultationCallPossible)
    {
        if (isTransferToConferenceConsultationCallPossible == IsTransferToConferenceConsultationCallPossible)
        {
            return;
        }

        IsTransferToConferenceConsultationCallPossible = isTransferToConferenceConsultationCallPossible;
        Logger.Trace($"Fire IsTransferToConferenceConsultationCallPossibleChanged {isTransferToConferenceConsultationCallPossible}");
        _isTransferToConferenceConsultationCallPossibleChanged.OnNext(isTransferToConferenceConsultationCallPossible);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Driven by UpdatePossibleActions: true in the Connected and Consult states.
    /// </summary>
    internal void SetIsConferencePossible(bool isConferencePossible)
    {
        if (isConferencePossible == IsConferencePossible)
        {
            return;
        }

        IsConferencePossible = isConferencePossible;
        Logger.Trace($"Fire IsConferencePossibleChanged {isConferencePossible}");

        _isConferencePossibleChanged.OnNext(isConferencePossible);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// The conference muted, listening and talking flags are set from outside;
    /// UpdatePossibleActions does not touch them.
    /// </summary>
    internal void SetIsConferenceMuted(bool isMuted)
    {
        if (isMuted == IsMutedInConference)
        {
            return;
        }

        IsMutedInConference = isMuted;

        _isConferenceMutedChanged.OnNext(isMuted);
        ChangedSinceLastDump = true;
    }

    internal void SetIsConferenceListening(bool isListening)
    {
        if (isListening == IsListeningToConference)
        {
            return;
        }

        IsListeningToConference = isListening;

        _isConferenceListeningChanged.OnNext(isListening);
        ChangedSinceLastDump = true;
    }

    internal void SetIsConferenceTalking(bool isTalking)
    {
        if (isTalking == IsTalkingInConference)
        {
            return;
        }

        IsTalkingInConference = isTalking;

        _isConferenceTalkingChanged.OnNext(isTalking);
    }

    internal void SetDoesWantToSpeakToConference(bool doesWantToSpeakToConference)
    {
        if (doesWantToSpeakToConference == DoesWantToSpeakToConference)
        {
            return;
        }

        DoesWantToSpeakToConference = doesWantToSpeakToConference;

        _doesWantToSpeakToConferenceChanged.OnNext(doesWantToSpeakToConference);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Any value replaces the room ID, including null or an empty one.
    /// </summary>
    internal void SetConferenceRoomId(string conferenceRoomId)
    {
        if (conferenceRoomId == ConferenceRoomId)
        {
            return;
        }

        ConferenceRoomId = conferenceRoomId;

        _conferenceRoomIdChanged.OnNext(conferenceRoomId);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Works as a one-way latch: false is ignored and true is applied once, so the flag can go from
    /// false to true but never back, and its subject emits at most one value.
    /// </summary>
    internal void SetIsOwnConferenceParticipant(bool isOwnConferenceParticipant)
    {
        if (!isOwnConferenceParticipant)
        {
            return;
        }

        if (IsOwnConferenceParticipant)
        {
            return;
        }

        IsOwnConferenceParticipant = true;

        _isOwnConferenceParticipantChanged.OnNext(true);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Feeds the admin condition that UpdatePossibleActions uses for
    /// transfer-to-conference-destination, which takes effect at the next recomputation.
    /// </summary>
    internal void SetIsConferenceAdmin(bool isConferenceAdmin)
    {
        if (isConferenceAdmin == IsOwnConferenceAdmin)
        {
            return;
        }

        IsOwnConferenceAdmin = isConferenceAdmin;

        _isConferenceAdminChanged.OnNext(isConferenceAdmin);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Flags the participant as a consultation call; the dump shows the consultation section when
    /// this is true or when a reference is set.
    /// </summary>
    internal void SetIsConsultationCall(bool isConsultationCall)
    {
        if (isConsultationCall == IsConsultationCall)
        {
            return;
        }

        IsConsultationCall = isConsultationCall;

        _isConsultationCallChanged.OnNext(isConsultationCall);
        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// Also true when only the bound SIP call reports changes, so SIP-level updates alone are
    /// enough to dump this participant.
    /// </summary>
    internal bool ShouldDumpToLog()
    {
        return ChangedSinceLastDump || _localSipCall?.ChangedSinceLastDump == true;
    }

    /// <summary>
    /// Appends one block framed by ~~~~~~ lines. Optional sections (forwarding, consultation,
    /// related SIP calls, callback-on-busy, door line) appear only when relevant.
    /// </summary>
    internal void DumpToStringBuilder(StringBuilder builder)
    {
        // Only this participant's flag is reset here. A change made after this point marks the
        // next dump.
        ChangedSinceLastDump = false;

        builder.AppendLine("~~~~~~");
        builder.AppendLine($"Participant ID:                    {CallParticipantId}");
        builder.AppendLine($"UCI Call ID:                       {CallId}");
        builder.AppendLine($"UCI call state:                    {CallState}");
        builder.AppendLine($"Direction:                         {CallDirection}");
        builder.AppendLine($"Own number / name:                 {OwnNumber} / {OwnName}");
        builder.AppendLine($"Peer number / name:                {PeerNumber} / {PeerName}");
        builder.AppendLine($"Peer user ID:                      {PeerUserId}");
        builder.AppendLine($"Conference room:                   {ConferenceRoomId}");
        builder.AppendLine($"Is own conference call:            {IsOwnConferenceParticipant}");
        builder.AppendLine($"Is conference admin:               {IsOwnConferenceAdmin}");
        // Forwarding lines appear only when ForwardType is not Unspecified.
        if (ForwardType != OneHubForwardType.Unspecified)
        {
            builder.AppendLine($"Forward type:                      {ForwardType}, Forwarded by {ForwarderNumber} / {ForwarderName}");
            builder.AppendLine($"Forwarded by                       {ForwarderNumber} / {ForwarderName}");
        }

        builder.AppendLine($"Avatar:                            {PeerAvatarHash}");
        builder.AppendLine($"Phone names:                       {PhoneNames}");
        builder.AppendLine($"Channels:                          {ChannelNames}");
        if (IsConsultationCall || !string.IsNullOrEmpty(ConsultationCallReference))
        {
            builder.AppendLine($"Is consultation call:              {IsConsultationCall}");
            builder.AppendLine($"Reference:                         {ConsultationCallReference}");
        }

        // The property pattern is false for a null set as well as an empty one.
        if (_sipCallIdsFromUciCall is { Count: > 0 })
        {
            builder.AppendLine("Related SIP Calls:");
            foreach (var sipCallId in _sipCallIdsFromUciCall)
            {
                builder.AppendLine($"                                   {sipCallId}");
            }
        }

        builder.AppendLine($"Is answer call possible:           {IsAnswerCallPossible}");
        builder.AppendLine($"Is answer local call possible:     {IsAnswerLocalSipCallPossible}");
        builder.AppendLine($"Is accept call elsewhere possible: {IsAcceptCallElsewherePossible}");
        // Callback on busy is shown only once the call is Disconnected.
        if (CallState == OneHubCallState.Disconnected)
        {
            builder.AppendLine($"Is CCBS/callback on busy possible: {IsCallbackOnBusyPossible}");
        }

        builder.AppendLine($"Is open door possible:             {IsOpenDoorPossible}");
        // Both door-line lines are written when either value is present.
        if (!string.IsNullOrEmpty(DoorLineDtmfCode) || !string.IsNullOrEmpty(DoorLineCamUrl))
        {
            builder.AppendLine($"Doorline DTMF code:                {DoorLineDtmfCode}");
            builder.AppendLine($"Doorline Cam URL:                  {DoorLineCamUrl}");
        }

        builder.AppendLine($"Transcription reference :          {TranscriptionReference}");
        // Formats BotOutput through the ToDebugString extension.
        builder.AppendLine($"iQueue bot result : {BotOutput.ToDebugString()}");

        // The bound SIP call's details, if any, are nested inside this participant's frame, before
        // the closing line.
        _localSipCall?.DumpToStringBuilder(builder);

        builder.AppendLine("~~~~~~");
    }
}
