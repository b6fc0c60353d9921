using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using DynamicData;
using NLog;
using SolvaRia.PjProject.Models;
using CYTEREN.Domain.Services.Call.ConferenceCall.Models;
using CYTEREN.Domain.Services.Call.Models;
using Utils = SolvaRia.Utils.Utils;

namespace CYTEREN.Domain.Services.Call.Phone.Models;

/// <summary>
///   A call group is a logical structure on top of the specific call objects
///   in order to provide a better, more fine-grained representation of the different
///   scenarios.
///   It is important to realize, that it is not a 1:1 reflection of the UCI object
///   or the SIP call objects. Rather it is a combination of these and is therefore helpful
///   to overcome the limitations of using dynamic data representation not only for UCI
///   calls or SIP objects, but also including other CYTEREN specific domain services.
///   Each call group contains at least one call participant.
///   An outbound call will be represented in our domain by a call group composed by the following components:
///   the own user and the peer is made up of a call participant further made up of a SIP objects - invite, dialog and session.
///   In more complex scenarios, such as a transfer, the call group
///   is made up of multiple call participants, with each participant having its own SIP objects (such as invite, dialog and session).
/// </summary>
public class CallGroup
{
    private static readonly Logger Logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass();
    private readonly object _lock = new();

    /// <summary>
    /// Each subject replays its last value, so a late subscriber gets the current state at once;
    /// before the first change it gets nothing.
    /// </summary>
    private readonly ReplaySubject<CallParticipant> _primaryCallParticipantChanged = new(1);
    private readonly ReplaySubject<OneHubCallState> _callStateChanged = new(1);
    private readonly ReplaySubject<DateTime> _connectedTimestampChanged = new(1);
    private readonly ReplaySubject<bool> _isMutePossibleChanged = new(1);
    private readonly ReplaySubject<bool> _isMutedChanged = new(1);
    private readonly ReplaySubject<bool> _isConferenceAdminChanged = new(1);

    /// <summary>
    /// Direction is set only here; SetCallDirection leaves CallDirection unchanged and skips the
    /// update when the value equals the default, so the timestamp is then not touched.
    /// </summary>
    public CallGroup(OneHubCall call)
    {
        CallGroupId = Guid.NewGuid().ToString();
        Logger.Debug(CallGroupId);

        IsOutbound = call.CallDirection == OneHubCallDirection.Outbound;
        Logger.Debug($"{IsOutbound}");

        SetCallDirection(call.CallDirection);

        // A call counts as a group call whenever it carries a non-empty GroupId.
        IsGroupCall = !string.IsNullOrEmpty(call.GroupId);
        Logger.Debug($"{IsGroupCall}");
    }

    /// <summary>
    /// This constructor leaves IsOutbound and IsGroupCall false; everything else comes from the
    /// conference participant update under the lock.
    /// </summary>
    public CallGroup(OneHubConferenceCallParticipant conferenceCallParticipant)
    {
        CallGroupId = Guid.NewGuid().ToString();
        Logger.Debug(CallGroupId);

        lock (_lock)
        {
            PhoneUtils.UpdateFromConferenceCall(this, conferenceCallParticipant);
        }
    }

    /// <summary>
    /// These id sets are plain HashSets without their own locking, so concurrent access depends on
    /// the caller.
    /// </summary>
    internal HashSet<string> CallIds { get; } = [];

    internal HashSet<string> CallParticipantIds { get; } = [];

    /// <summary>
    ///   Represents the time the group entered the 'connected' state for the first time.
    ///   Not to be confused with DateTime.ConnectedDate that is set by the call provider and may have different values
    ///   for the same call group due to the ability to merge multiple calls into one group.
    /// </summary>
    public DateTime ConnectedTimestamp { get; set; } = DateTime.Now;

    internal HashSet<string> SipCallIds { get; } = [];

    internal readonly SourceList<CallParticipant> CallConferenceParticipantSourceList = new();

    /// <summary>
    ///   This value gets updated whenever information of the call
    ///   or one of its participants is changing to provide a quick way to know
    ///   whether an update is pending and processing is worthwhile or can be skipped.
    /// </summary>
    internal bool ChangedSinceLastDump { get; set; } = true;

    public string CallGroupId { get; }
    public OneHubCallState CallState { get; private set; }

    public DateTime CallStateTimeStamp { get; private set; } = DateTime.Now;

    /// <summary>
    /// Callers see only IObservable, so they cannot push values or complete the subjects.
    /// </summary>
    public IObservable<CallParticipant> PrimaryCallParticipantChanged =>
        _primaryCallParticipantChanged.AsObservable();

    public IObservable<OneHubCallState> CallStateChanged =>
        _callStateChanged.AsObservable();

    public IObservable<DateTime> ConnectedTimestampChanged =>
        _connectedTimestampChanged.AsObservable();

    public IObservable<bool> IsMutePossibleChanged =>
        _isMutePossibleChanged.AsObservable();

    public IObservable<bool> IsMutedChanged =>
        _isMutedChanged.AsObservable();

    internal string PeerNumber { get; set; }
    internal string PeerName { get; set; }
    internal bool IsInternalCall { get; set; }

    public ObservableCollection<CallParticipant> CallParticipants { get; } = new();

    public OneHubCallDirection CallDirection { get; private set; }

    public CallParticipant PrimaryCallParticipant { get; private set; }

    public bool IsMutePossible { get; private set; }

    public bool IsMuted { get; private set; }

    public bool IsVoicemailCall { get; private set; }

    public bool IsOutbound { get; }

    public bool IsGroupCall { get; }
    public bool IsAnswerCallPossible { get; set; }
    public bool IsAcceptCallElsewherePossible { get; set; }

    internal SipCall SipCall { get; private set; }

    /// <summary>
    ///   SipCallId from the local SIP API (not from UCI).
    /// </summary>
    internal string LocalSipCallId => SipCall?.SipCallId ?? string.Empty;

    /// <summary>
    ///   Original call state of the local SIP call.
    /// </summary>
    internal SipCall.SipCallState SipCallState => SipCall?.CallState ?? SipCall.SipCallState.SipcallNull;

    public bool IsAnswerLocalSipCallPossible { get; set; }

    public IObservable<bool> IsConferenceAdminChanged => _isConferenceAdminChanged.AsObservable();

    internal string ConferenceRoomId { get; set; }

    public bool IsOwnConferenceAdmin { get; private set; }
    public bool IsConsultationCall { get; set; }

    public bool HasParticipants => CallParticipants.Any();

    /// <summary>
    ///   Updates this CallGroup with the information of its contained SipCall.
    /// </summary>
    internal void UpdateFromSipCall(SipCall sipCall, string ownSoftPhoneName = null)
    {
        Logger.Debug("Update call group " + CallGroupId + " from SIP call " + sipCall.SipCallId);

        lock (_lock)
        {
            // Matches by SIP call id first, then by UCI call id; an empty UciCallId is skipped so
            // it cannot match participants whose CallId is also empty.
            var callParticipant = CallParticipants.FirstOrDefault(cg =>
                cg.SipCallIdsFromUciCall.Contains(sipCall.SipCallId) ||
                !string.IsNullOrEmpty(sipCall.UciCallId) && cg.CallId == sipCall.UciCallId);

            if (callParticipant == null)
            {
                // Use own phone name as a fall back to match the call participant
                callParticipant = CallParticipants.FirstOrDefault(cp =>
                    cp.PhoneNames?.Contains(ownSoftPhoneName ?? string.Empty) == true);
            }

            // The SipCall is stored even when no participant matched, so LocalSipCallId and
            // SipCallState reflect it regardless.
            SipCall = sipCall;
            callParticipant?.UpdateFromSipCall(sipCall);

            SetIsMuted(sipCall.IsMuted);
            // Mute is offered only while the local SIP call is connected; SetIsMuted runs first so
            // the muted value is current when the possibility changes.
            SetIsMutePossible(sipCall.IsConnected);

            // Runs last, after the participant and the SipCall reference are updated, so the
            // combined properties are derived from the new data.
            PhoneUtils.UpdateCombinedPropertiesFromParticipants(this);
        }
    }

    /// <summary>
    /// Unlike UpdateFromSipCall this does not take _lock, so callers should not run it concurrently
    /// with other updates.
    /// </summary>
    internal void RemoveSipCallReference()
    {
        Logger.Debug("Call group " + CallGroupId);

        // After this LocalSipCallId returns an empty string and SipCallState returns SipcallNull.
        SipCall = null;

        foreach (var callParticipant in CallParticipants)
        {
            callParticipant.RemoveSipCallReference();
        }

        PhoneUtils.UpdateCombinedPropertiesFromParticipants(this);
    }

    internal CallParticipant GetCallParticipantFromId(string callParticipantId)
    {
        lock (_lock)
        {
            return CallParticipants.FirstOrDefault(cp => cp.CallParticipantId == callParticipantId);
        }
    }

    public CallParticipant GetCallParticipantFromState(OneHubCallState callState)
    {
        lock (_lock)
        {
            return CallParticipants.FirstOrDefault(cp => cp.CallState == callState);
        }
    }

    public IObservable<IChangeSet<CallParticipant>> ConnectConferenceParticipants()
    {
        return CallConferenceParticipantSourceList.Connect();
    }

    internal void SetPrimaryCallParticipant(CallParticipant callParticipant)
    {
        // Each setter returns early on an unchanged value, so subscribers are notified only on a
        // real change and ChangedSinceLastDump stays as it was.
        if (callParticipant == PrimaryCallParticipant)
        {
            return;
        }

        PrimaryCallParticipant = callParticipant;

        _primaryCallParticipantChanged.OnNext(callParticipant);

        ChangedSinceLastDump = true;
    }

    internal void SetUciCallState(OneHubCallState callState)
    {
        if (callState == CallState)
        {
            return;
        }

        CallState = callState;
        // The timestamp marks the last transition, not the first connect; ConnectedTimestamp is
        // kept separately.
        CallStateTimeStamp = DateTime.Now;

        _callStateChanged.OnNext(callState);

        ChangedSinceLastDump = true;
    }

    internal void SetCallDirection(OneHubCallDirection callDirection)
    {
        if (callDirection == CallDirection)
        {
            return;
        }

        CallDirection = callDirection;
        // A direction change also resets CallStateTimeStamp although CallState itself is
        // unchanged.
        CallStateTimeStamp = DateTime.Now;

        ChangedSinceLastDump = true;
    }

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

    internal void SetIsVoicemailCall(bool isVoicemailCall)
    {
        if (isVoicemailCall == IsVoicemailCall)
        {
            return;
        }

        IsVoicemailCall = isVoicemailCall;

        ChangedSinceLastDump = true;
    }

    internal void SetConnectedTimestamp(DateTime timestamp)
    {
        // ConnectedTimestamp starts as the construction time, so passing exactly that value
        // produces no notification.
        if (timestamp == ConnectedTimestamp)
        {
            return;
        }

        ConnectedTimestamp = timestamp;

        _connectedTimestampChanged.OnNext(timestamp);

        ChangedSinceLastDump = true;
    }

    private void SetIsMutePossible(bool isMutePossible)
    {
        if (isMutePossible == IsMutePossible)
        {
            return;
        }

        IsMutePossible = isMutePossible;

        _isMutePossibleChanged.OnNext(isMutePossible);

        ChangedSinceLastDump = true;
    }

    internal void SetIsMuted(bool isMuted)
    {
        if (isMuted == IsMuted)
        {
            return;
        }

        IsMuted = isMuted;

        _isMutedChanged.OnNext(isMuted);

        ChangedSinceLastDump = true;
    }

    /// <summary>
    /// A consult inside a conference, recognised by a non-empty ConferenceRoomId, reports
    /// ConferenceConsult; otherwise plain Consult.
    /// </summary>
    internal OneHubCallState GetUciCallStateOnConsultScenario()
    {
        if (!string.IsNullOrEmpty(ConferenceRoomId))
        {
            return OneHubCallState.ConferenceConsult;
        }

        return OneHubCallState.Consult;
    }

    /// <summary>
    /// True if the group itself or any participant changed since the last dump; this group's flag
    /// is cleared only by DumpToStringBuilder.
    /// </summary>
    internal bool ShouldDumpToLog()
    {
        if (ChangedSinceLastDump)
        {
            return true;
        }

        return CallParticipants.Any(callParticipant => callParticipant.ShouldDumpToLog());
    }

    internal void DumpToStringBuilder(StringBuilder builder)
    {
        // Cleared before writing, so a change made while dumping is recorded again for the next
        // dump.
        ChangedSinceLastDump = false;

        // The separator and fixed-width labels keep several groups readable in one log block;
        // participant details follow the group header.
        builder.AppendLine("------");
        builder.AppendLine($"Call Group ID:             {CallGroupId}");
        builder.AppendLine($"Combined UCI call state:   {CallState}");
        builder.AppendLine($"Direction:                 {CallDirection}");
        builder.AppendLine($"Connected timestamp:       {ConnectedTimestamp}");

        foreach (var callParticipant in CallParticipants)
        {
            callParticipant.DumpToStringBuilder(builder);
        }
    }
}
