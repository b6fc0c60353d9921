/*
 * Contract for conference control on the shared OneHub service: starting a conference from calls,
 * moving or dialling calls into it, joining, leaving and quitting, and per-call or conference-wide
 * speaking and listening rights. Participant changes are pushed as events.
 */
using CYTEREN.Domain.Services.Call.ConferenceCall.Models;
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Call.ConferenceCall;

public interface IOneHubConferenceCallService : IOneHubService
{
    IObservable<OneHubConferenceCallParticipant> ConferenceCallParticipantUpdated { get; }
    /// <summary>
    /// Takes a list of existing call ids, so a conference starts from calls rather than from a
    /// conference id.
    /// </summary>
    Task InitiateConferenceAsync(List<string> callIds, string phoneId);
    Task TransferToConferenceAsync(string conferenceId, string callId);
    Task TransferToConferenceConsultationCallAsync(string callId);
    Task CallNumberToConferenceAsync(string conferenceId, string phoneNumber);
    /// <summary>
    /// phoneId is optional and defaults to null.
    /// </summary>
    Task JoinToConferenceAsync(string conferenceId, string? phoneId = null);
    Task LeaveConferenceAsync(string conferenceId);
    Task QuitConferenceAsync(string conferenceId);
    Task MuteAsync(string callId);
    Task UnmuteAsync(string callId);
    Task EnableSpeakingAllAsync(string conferenceId);
    Task EnableListeningAllAsync(string conferenceId);
    Task EnableListeningAsync(string callId);
    Task DisableListeningAsync(string callId);
    Task DisableSpeakingAllExceptModeratorAsync(string callId);
    Task RequestToSpeakAsync(string callId);
}
