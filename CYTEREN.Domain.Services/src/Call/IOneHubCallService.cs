/*
 * Contract for call control on the shared OneHub service: placing, grabbing, holding, resuming,
 * forwarding, transferring, consulting, parking, recording and hanging up calls, plus DTMF and
 * call data. Call, transcription reference, accept request and call-back-on-busy changes are
 * pushed as events.
 */
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Transcription.Models;

namespace CYTEREN.Domain.Services.Call;

public interface IOneHubCallService : IOneHubService
{
    IObservable<OneHubCall> CallUpdated { get; }
    IObservable<CallTranscriptionReference> CallTranscriptionReferenceUpdated { get; }
    IObservable<OneHubAcceptCallRequested> AcceptCallRequested { get; }
    IObservable<OneHubCallBackOnBusyRequest> CallBackOnBusyRequestChanged { get; }

    /// <summary>
    /// Builds a local call under a caller-chosen id and phone details before any server update;
    /// PlaceCallAsync takes an optional requestedCallId of the same name.
    /// </summary>
    OneHubCall CreateProvisionalCall(string requestedCallId, string phoneNumber, string phoneName);
    /// <summary>
    /// Drops a call locally by id, without a server request.
    /// </summary>
    void RemoveCall(string callId);

    /// <summary>
    /// Returns a call id as a string; requestedCallId and phoneId default to null.
    /// </summary>
    Task<string> PlaceCallAsync(string number, string? requestedCallId = null, string? phoneId = null);
    Task<string> GrabCallByUserAsync(string userId, string? phoneId = null);
    Task<string> GrabCallByGroupAsync(string groupId, string? phoneId = null);
    Task HangupCallAsync(string callId);
    Task HoldCallAsync(string callId);
    Task ResumeCallAsync(string callId, string? phoneId = null);
    Task ForwardCallAsync(string callId, string number);
    Task TransferCallAsync(string callId, string callIdParked);
    /// <summary>
    /// Returns a string id, unlike TransferConsultationCallAsync, which takes only the original
    /// call id.
    /// </summary>
    Task<string> PlaceConsultationCallAsync(string callId, string number, string? phoneId = null);
    Task TransferConsultationCallAsync(string callId);
    Task RecordCallAsync(string callId);
    Task SwitchPhoneAsync(string callId);
    Task ParkAndOrbitAsync(string callId, string number, string? phoneId = null);
    Task SendDtmfAsync(string callId, string digits);
    Task AcceptCallElsewhereAsync(string callId, string context);
    Task SetCallDataAsync(string callId, string key, string value);
}
