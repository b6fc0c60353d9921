/*
 * Declares the call-control contract. Observable streams report the primary call group, the number
 * of ongoing calls, whether a call is active, and failures when calling on the chosen phone.
 * Task-returning methods place, answer, hold, park, forward, transfer and conference calls. Most
 * methods take a call participant id to choose the party they act on, while the parameterless
 * AnswerCallAsync and HangupCallAsync name none. Connect exposes the call groups as a DynamicData
 * change-set stream, so subscribers receive additions, removals and updates rather than snapshots.
 */
using DynamicData;
using CYTEREN.Domain.Services.Call.Phone.Models;

namespace CYTEREN.Domain.Services.Call.Phone.Interfaces;

public interface IPhoneService
{
    IObservable<CallGroup> PrimaryCallGroupChanged { get; }

    IObservable<int> OngoingCallsCountChanged { get; }

    IObservable<bool> IsCallActiveChanged { get; }

    IObservable<string> CallOnChosenPhoneFailedChanged { get; }

    /// <summary>
    /// SelectSoftPhoneOnLogin and SelectSoftPhoneOnAcceptingCall are plain settable flags, whereas
    /// UseSoftPhone is read-only and changes only through SetUseSoftPhoneAsync.
    /// </summary>
    bool SelectSoftPhoneOnLogin { get; set; }

    bool SelectSoftPhoneOnAcceptingCall { get; set; }

    IObservable<IChangeSet<CallGroup>> Connect();

    Task SetUseSoftPhoneAsync(bool useSoftPhone);

    bool UseSoftPhone { get; }

    IObservable<bool> UseSoftPhoneChanged { get; }

    Task<List<string>> GetParkedCallParticipantIdsAsync(string callGroupId = null);

    bool HasParkedCalls();

    bool IsConferenceOngoing();

    string GetRunningConferenceCallGroupId();

    /// <summary>
    /// Needs both the number and the phone id to call from, plus where the number came from; the
    /// participant id is optional.
    /// </summary>
    Task PlaceCallWithPhoneAsync(string phoneNumber, string phoneId, PhoneNumberSource phoneNumberSource, string requestedCallParticipantId = "");

    Task AnswerCallAsync();

    Task AnswerCallAsync(string callParticipantId);

    Task HangupCallAsync();

    Task BruteForceHangupAllCalls();

    Task HangupCallAsync(string callParticipantId);

    Task HoldAsync(string callParticipantId);

    Task ResumeAsync(string callParticipantId);

    Task ParkAndOrbitAsync(string callParticipantId, string parkAndOrbitNumber, string phoneId);

    Task SwitchPhoneAsync(string callParticipantId);

    Task ForwardAsync(string callParticipantId, string destinationNumber, PhoneNumberSource phoneNumberSource, string destinationName = null);

    /// <summary>
    /// Both arguments are participant ids, the active one first and the held one second, so
    /// swapping them changes which call is which.
    /// </summary>
    Task TransferAsync(string callParticipantIdActive, string callParticipantIdOnHold);

    Task TransferToVoicemailBoxAsync(string callParticipantId, string mailboxId);

    Task PlayDtmfAsync(string callParticipantId, string dtmfString);

    Task MonitorAsync(string callParticipantId);

    /// <summary>
    /// Ties the new number to an existing participant; the two consultation transfer calls below
    /// take that participant id.
    /// </summary>
    Task PlaceConsultationCallAsync(string phoneNumber, string callParticipantId, PhoneNumberSource phoneNumberSource);

    Task TransferConsultationCallAsync(string callParticipantId);

    Task TransferToConferenceConsultationCallAsync(string callParticipantId);

    /// <summary>
    /// Unlike most members here, it takes a list of participant ids to join rather than a single
    /// one.
    /// </summary>
    Task ConferenceAsync(List<string> callParticipantIds);

    Task GrabVoicemailBoxCallerAsync(string callParticipantId);

    Task SetMuteAsync(string callGroupId, bool muted);

    Task TransferToConferenceAsync(string callGroupConferenceId, string callParticipantToTransferId);

    Task CallNumberToConferenceAsync(string callGroupConferenceId, string phoneNumber, PhoneNumberSource phoneNumberSource);

    Task LeaveConferenceCallAsync(string callParticipantId);

    Task JoinConferenceAsync(string callParticipantId);

    Task HangupConferenceCallAsync(string callParticipantId);

    Task QuitConferenceCallAsync(string callParticipantId);

    Task MuteToConferenceAsync(string callParticipantId, bool mute);

    Task OnlyOneCanSpeakInRoomAsync(string callParticipantId);

    Task AllCanSpeakInRoomAsync(string callParticipantId);

    Task ListenToConferenceAsync(string callParticipantId, bool listen);

    Task AllHearInRoomAsync(string callParticipantId);

    Task RaiseHandToConferenceAsync(string callParticipantId);

    Task RequestCallbackOnBusyAsync(string callParticipantId);

    Task RemoveCallbackOnBusyAsync(string callParticipantId);

    Task GrabCallByUserAsync(string userId, string number);

    Task GrabCallByGroupAsync(string groupId);
}
