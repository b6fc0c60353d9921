/*
 * Wraps the conference-call gRPC client with two kinds of work. Each command method validates its
 * arguments, builds one request and sends it through the base class's retry helper. A server event
 * stream, opened when the service activates, keeps a local participant cache up to date and
 * republishes every change through one observable. The cache and the replay subject are written
 * only by the event handlers. A participant enters the cache only on a connected event, so any
 * other event for an uncached participant is dropped without an emission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Jalvotro.Onehub.Api.V1.Conference;
using static Jalvotro.Onehub.Api.V1.Conference.ConferenceCallService;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using CYTEREN.Domain.Services.Call.ConferenceCall.Models;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Call.ConferenceCall;

/// <summary>
/// The optional connection service is handed to the base class unchanged, so a null argument
/// reaches the base as null.
/// </summary>
public class OneHubConferenceCallService(
    IOneHubConnectionService? oneHubConnectionService = null)
    : OneHubService<ConferenceCallServiceClient>(oneHubConnectionService),
      IOneHubConferenceCallService
{
    /// <summary>
    /// A replay buffer of one means a late subscriber at once receives the single most recent
    /// participant update, whatever conference it belongs to. Older updates are not replayed.
    /// </summary>
    private readonly ReplaySubject<OneHubConferenceCallParticipant>
        _conferenceCallParticipantUpdatedSubject = new(1);

    /// <summary>
    /// Entries are looked up by conference room id together with call id. They are added only when
    /// a participant connects and removed only when one disconnects.
    /// </summary>
    private readonly OneHubConferenceCallCache _oneHubConferenceCallCache = new();

    /// <summary>
    /// Consumers get an observable view only, so they cannot push values into the subject or
    /// complete it.
    /// </summary>
    public IObservable<OneHubConferenceCallParticipant> ConferenceCallParticipantUpdated =>
        _conferenceCallParticipantUpdatedSubject.AsObservable();

    /// <summary>
    /// Validation sits outside the try block, so whatever it throws reaches the caller. Every
    /// exception from building or sending the request is logged and swallowed, so the returned task
    /// completes normally even when the server rejects the call.
    /// </summary>
    public async Task InitiateConferenceAsync(List<string> callIds, string phoneId)
    {
        ValidateUtils.EnsureNotNullOrEmpty(callIds, nameof(callIds));
        try
        {
            // Each call id is converted to its gRPC form and appended to the repeated field in
            // list order. For example, ids ["a", "b"] become two entries, a first.
            var request = new InitiateConferenceRequest
            {
                CallIds = { callIds.Select(OneHubUtils.ConvertToGrpcCallId) }
            };
            // A null or empty phone id leaves PhoneId unset, so the request goes out without that
            // field.
            if (!string.IsNullOrEmpty(phoneId)) request.PhoneId = OneHubUtils.ConvertToGrpcPhoneId(phoneId);
            // The helper receives a lambda rather than a running call, so it starts the RPC itself
            // with its own client and token, reusing this same request object. Only completion of
            // ResponseAsync is awaited; the response content is discarded.
            await ExecuteWithRetryAsync((service, cancelToken) =>
                service.InitiateConferenceAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception e)
        {
            // Failures, cancellation included, end here as a log entry. The caller gets no result
            // or exception to tell success from failure.
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Both ids are required. The conference id becomes a room id and the call id names the call
    /// being moved into that room.
    /// </summary>
    public async Task TransferToConferenceAsync(string conferenceId, string callId)
    {
        ValidateUtils.EnsureNotNullOrEmpty(conferenceId, nameof(conferenceId));
        ValidateUtils.EnsureNotNullOrEmpty(callId, nameof(callId));
        try
        {
            var request = new TransferToConferenceRequest
            {
                ConferenceCallRoomId = OneHubUtils.ConvertToGrpcConferenceCallRoomId(conferenceId),
                CallIdToTransfer = OneHubUtils.ConvertToGrpcCallId(callId)
            };
            await ExecuteWithRetryAsync((service, cancelToken) =>
                service.TransferToConferenceAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Only the call id is sent; no conference or room id is part of this request.
    /// </summary>
    public async Task TransferToConferenceConsultationCallAsync(string callId)
    {
        ValidateUtils.EnsureNotNullOrEmpty(callId, nameof(callId));
        try
        {
            var request = new TransferToConferenceConsultationCallRequest
            {
                CallId = OneHubUtils.ConvertToGrpcCallId(callId)
            };
            await ExecuteWithRetryAsync((service, cancelToken) =>
                service.TransferToConferenceConsultationCallAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Unlike the ids, the phone number is passed through as the raw string with no conversion.
    /// </summary>
    public async Task CallNumberToConferenceAsync(string conferenceId, string phoneNumber)
    {
        ValidateUtils.EnsureNotNullOrEmpty(conferenceId, nameof(conferenceId));
        ValidateUtils.EnsureNotNullOrEmpty(phoneNumber, nameof(phoneNumber));
        try
        {
            var request = new CallNumberToConferenceRequest
            {
                ConferenceCallRoomId = OneHubUtils.ConvertToGrpcConferenceCallRoomId(conferenceId),
                PhoneNumber = phoneNumber
            };
            await ExecuteWithRetryAsync((service, cancelToken) =>
                service.CallNumberToConferenceAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    public async Task JoinToConferenceAsync(string conferenceId, string phoneId)
    {
        // A plain string test throws ArgumentNullException for an empty id as well as a null one,
        // outside the try, so it reaches the caller. The same check is used by the methods below.
        if (string.IsNullOrEmpty(conferenceId)) throw new ArgumentNullException(nameof(conferenceId));
        try
        {
            var request = new JoinToConferenceRequest
            {
                ConferenceCallRoomId = OneHubUtils.ConvertToGrpcConferenceCallRoomId(conferenceId)
            };
            // The PhoneId message is built straight from the raw string here, not through
            // OneHubUtils.ConvertToGrpcPhoneId as in InitiateConferenceAsync. Changes to that
            // converter do not reach this path. A null or empty phone id leaves the field unset.
            if (!string.IsNullOrEmpty(phoneId))
                request.PhoneId = new Jalvotro.Onehub.Api.V1.Types.PhoneId
                {
                    Id = phoneId
                };
            await ExecuteWithRetryAsync((service, cancelToken) =>
                service.JoinToConferenceAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Sends a leave request for the room. The cache is not touched here; a participant leaves the
    /// cache only when the disconnected event arrives on the stream.
    /// </summary>
    public async Task LeaveConferenceAsync(string conferenceId)
    {
        if (string.IsNullOrEmpty(conferenceId)) throw new ArgumentNullException(nameof(conferenceId));
        try
        {
            var request = new LeaveConferenceRequest
            {
                ConferenceCallRoomId = OneHubUtils.ConvertToGrpcConferenceCallRoomId(conferenceId)
            };
            await ExecuteWithRetryAsync((service, cancelToken) =>
                service.LeaveConferenceAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Same shape as LeaveConferenceAsync, but it calls the quit RPC. Any resulting cache change
    /// still comes only from stream events.
    /// </summary>
    public async Task QuitConferenceAsync(string conferenceId)
    {
        if (string.IsNullOrEmpty(conferenceId)) throw new ArgumentNullException(nameof(conferenceId));
        try
        {
            var request = new QuitConferenceRequest
            {
                ConferenceCallRoomId = OneHubUtils.ConvertToGrpcConferenceCallRoomId(conferenceId)
            };
            await ExecuteWithRetryAsync((service, cancelToken) =>
                service.QuitConferenceAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Targets one participant by call id, with no room id. The cached IsMuted flag does not change
    /// here; it flips only when the muted event comes back on the stream.
    /// </summary>
    public async Task MuteAsync(string callId)
    {
        if (string.IsNullOrEmpty(callId)) throw new ArgumentNullException(nameof(callId));
        try
        {
            var request = new MuteRequest
            {
                ParticipantCallId = OneHubUtils.ConvertToGrpcCallId(callId)
            };
            await ExecuteWithRetryAsync((service, cancelToken) =>
                service.MuteAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Mirror of MuteAsync. IsMuted becomes false only after the unmuted event is received.
    /// </summary>
    public async Task UnmuteAsync(string callId)
    {
        if (string.IsNullOrEmpty(callId)) throw new ArgumentNullException(nameof(callId));
        try
        {
            var request = new UnmuteRequest
            {
                ParticipantCallId = OneHubUtils.ConvertToGrpcCallId(callId)
            };
            await ExecuteWithRetryAsync((service, cancelToken) =>
                service.UnmuteAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Acts on the whole room by its id, unlike the per-participant calls that take a call id.
    /// </summary>
    public async Task EnableSpeakingAllAsync(string conferenceId)
    {
        if (string.IsNullOrEmpty(conferenceId)) throw new ArgumentNullException(nameof(conferenceId));
        try
        {
            var request = new EnableSpeakingAllRequest
            {
                ConferenceCallRoomId = OneHubUtils.ConvertToGrpcConferenceCallRoomId(conferenceId)
            };
            await ExecuteWithRetryAsync((service, cancelToken) =>
                service.EnableSpeakingAllAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Room-wide like EnableSpeakingAllAsync. Each participant's IsListening changes only as
    /// listening events arrive for it.
    /// </summary>
    public async Task EnableListeningAllAsync(string conferenceId)
    {
        if (string.IsNullOrEmpty(conferenceId)) throw new ArgumentNullException(nameof(conferenceId));
        try
        {
            var request = new EnableListeningAllRequest
            {
                ConferenceCallRoomId = OneHubUtils.ConvertToGrpcConferenceCallRoomId(conferenceId)
            };
            await ExecuteWithRetryAsync((service, cancelToken) =>
                service.EnableListeningAllAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Per-participant and keyed by call id. The cached IsListening flag is set to true by the
    /// listening-enabled event, not by this call.
    /// </summary>
    public async Task EnableListeningAsync(string callId)
    {
        if (string.IsNullOrEmpty(callId)) throw new ArgumentNullException(nameof(callId));
        try
        {
            var request = new EnableListeningRequest
            {
                ParticipantCallId = OneHubUtils.ConvertToGrpcCallId(callId)
            };
            await ExecuteWithRetryAsync((service, cancelToken) =>
                service.EnableListeningAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// The counterpart of EnableListeningAsync. IsListening is cleared when the listening-disabled
    /// event is handled.
    /// </summary>
    public async Task DisableListeningAsync(string callId)
    {
        if (string.IsNullOrEmpty(callId)) throw new ArgumentNullException(nameof(callId));
        try
        {
            var request = new DisableListeningRequest
            {
                ParticipantCallId = OneHubUtils.ConvertToGrpcCallId(callId)
            };
            await ExecuteWithRetryAsync((service, cancelToken) =>
                service.DisableListeningAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Moderator only
    /// </summary>
    public async Task DisableSpeakingAllExceptModeratorAsync(string callId)
    {
        if (string.IsNullOrEmpty(callId)) throw new ArgumentNullException(nameof(callId));
        try
        {
            // Although it acts on every participant, the request carries a participant call id
            // rather than a room id, unlike EnableSpeakingAllAsync.
            var request = new DisableSpeakingAllExceptModeratorRequest
            {
                ParticipantCallId = OneHubUtils.ConvertToGrpcCallId(callId)
            };
            await ExecuteWithRetryAsync((service, cancelToken) =>
                service.DisableSpeakingAllExceptModeratorAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Called by participant
    /// </summary>
    public async Task RequestToSpeakAsync(string callId)
    {
        if (string.IsNullOrEmpty(callId)) throw new ArgumentNullException(nameof(callId));
        try
        {
            // WantsToSpeak on the cached participant becomes true only when the requested-speaking
            // event arrives.
            var request = new RequestToSpeakRequest
            {
                ParticipantCallId = OneHubUtils.ConvertToGrpcCallId(callId)
            };
            await ExecuteWithRetryAsync((service, cancelToken) =>
                service.RequestToSpeakAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    protected override async Task ActivateServiceAsync()
    {
        // Base activation is awaited before the event subscription is registered, so whatever the
        // base sets up is in place first.
        await base.ActivateServiceAsync();
        SubscribeEvents(async (service, cancellationToken) =>
        {
            // The using declaration disposes the streaming call when the loop below ends, whether
            // the stream finishes, the token is cancelled or a handler throws.
            using var stream = service.SubscribeConferenceCallEvents(new Empty(), cancellationToken: cancellationToken);
            // Events are handled one at a time in arrival order, and each handler runs to
            // completion before the next event is read. Event cases not listed in the switch,
            // including an unset oneof, match no branch and are skipped.
            await foreach (var evt in stream.ResponseStream.ReadAllAsync(cancellationToken))
                switch (evt.ConferenceCallEventCase)
                {
                    case ConferenceCallEventResponse.ConferenceCallEventOneofCase
                        .ConferenceCallParticipantConnected:
                        OnConferenceCallParticipantConnected(evt.ConferenceCallParticipantConnected);
                        break;
                    case ConferenceCallEventResponse.ConferenceCallEventOneofCase
                        .ConferenceCallParticipantCallStateChanged:
                        OnConferenceCallParticipantCallStateChanged(evt.ConferenceCallParticipantCallStateChanged);
                        break;
                    case ConferenceCallEventResponse.ConferenceCallEventOneofCase
                        .ConferenceCallParticipantStartsTalking:
                        OnConferenceCallParticipantStartsTalking(evt.ConferenceCallParticipantStartsTalking);
                        break;
                    case ConferenceCallEventResponse.ConferenceCallEventOneofCase
                        .ConferenceCallParticipantStopsTalking:
                        OnConferenceCallParticipantStopsTalking(evt.ConferenceCallParticipantStopsTalking);
                        break;
                    case ConferenceCallEventResponse.ConferenceCallEventOneofCase.ConferenceCallParticipantMuted:
                        OnConferenceCallParticipantMuted(evt.ConferenceCallParticipantMuted);
                        break;
                    case ConferenceCallEventResponse.ConferenceCallEventOneofCase.ConferenceCallParticipantUnmuted:
                        OnConferenceCallParticipantUnmuted(evt.ConferenceCallParticipantUnmuted);
                        break;
                    case ConferenceCallEventResponse.ConferenceCallEventOneofCase
                        .ConferenceCallParticipantListeningEnabled:
                        OnConferenceCallParticipantListeningEnabled(evt.ConferenceCallParticipantListeningEnabled);
                        break;
                    case ConferenceCallEventResponse.ConferenceCallEventOneofCase
                        .ConferenceCallParticipantListeningDisabled:
                        OnParticipantListeningDisabled(evt.ConferenceCallParticipantListeningDisabled);
                        break;
                    case ConferenceCallEventResponse.ConferenceCallEventOneofCase
                        .ConferenceCallParticipantRequestedSpeaking:
                        OnConferenceCallParticipantRequestedSpeaking(evt.ConferenceCallParticipantRequestedSpeaking);
                        break;
                    case ConferenceCallEventResponse.ConferenceCallEventOneofCase
                        .ConferenceCallParticipantSpeakRequestRemoved:
                        OnConferenceCallParticipantSpeakRequestRemoved(evt.ConferenceCallParticipantSpeakRequestRemoved);
                        break;
                    case ConferenceCallEventResponse.ConferenceCallEventOneofCase
                        .ConferenceCallParticipantDisconnected:
                        OnConferenceCallParticipantDisconnected(evt.ConferenceCallParticipantDisconnected);
                        break;
                }
        });
    }

    /// <summary>
    /// One connected event can carry several participants. Each one becomes a new domain object
    /// that is cached and then published on its own, so an event listing three participants yields
    /// three emissions.
    /// </summary>
    private void OnConferenceCallParticipantConnected(ConferenceCallParticipantConnectedEvent e)
    {
        var conferenceRoomId = e.ConferenceCallRoomId.Id;
        foreach (var participant in e.ConferenceCallParticipants)
        {
            var callId = participant.CallId.Id;
            Logger.Debug(
                $"Conference call participant of call id {callId} connected to conference {conferenceRoomId}");
            // The call-state cast is numeric: a proto state with value 2 becomes the
            // OneHubCallState with value 2, so both enums must keep matching numbers. A
            // participant without a user id gets null through the UserId?.Id access.
            var conferenceCallParticipant = new OneHubConferenceCallParticipant(conferenceRoomId, callId,
                (OneHubCallState)participant.CallState)
            {
                RemoteParticipant = new OneHubParticipant(participant.Name, participant.Number, participant.UserId?.Id),
                AvatarHash = participant.AvatarHash,
                IsModerator = participant.IsModerator,
                IsMuted = participant.Muted,
                IsListening = participant.Listening,
                IsTalking = participant.Talking,
                WantsToSpeak = participant.WantsToSpeak
            };
            // The participant is cached before it is published, so later events for the same room
            // and call id can find it.
            _oneHubConferenceCallCache.AddConferenceCallParticipant(conferenceCallParticipant);
            _conferenceCallParticipantUpdatedSubject.OnNext(conferenceCallParticipant);
        }
    }

    /// <summary>
    /// Every handler from here on follows one pattern: read the room and call id, look the
    /// participant up, change one property and publish it. An event for a participant that is not
    /// cached returns early with nothing published.
    /// </summary>
    private void OnConferenceCallParticipantCallStateChanged(ConferenceCallParticipantCallStateChangedEvent e)
    {
        var conferenceId = e.ConferenceCallRoomId.Id;
        var callId = e.ConferenceCallParticipantCallId.Id;
        Logger.Debug($"Conference call participant of call id {callId}");
        if (!_oneHubConferenceCallCache.TryGetConferenceCallParticipant(conferenceId, callId,
                out var conferenceCallParticipant)) return;
        // This second guard also covers a lookup that reports success but yields a null
        // participant.
        if (conferenceCallParticipant == null) return;
        // Numeric enum cast, as in the connected handler.
        conferenceCallParticipant.CallState = (OneHubCallState)e.ConferenceCallParticipantCallState;
        _conferenceCallParticipantUpdatedSubject.OnNext(conferenceCallParticipant);
    }

    private void OnConferenceCallParticipantStartsTalking(ConferenceCallParticipantStartsTalkingEvent e)
    {
        var conferenceId = e.ConferenceCallRoomId.Id;
        var callId = e.ConferenceCallParticipantCallId.Id;
        Logger.Debug($"Conference call participant of call id {callId}");
        if (!_oneHubConferenceCallCache.TryGetConferenceCallParticipant(conferenceId, callId,
                out var conferenceCallParticipant)) return;
        if (conferenceCallParticipant == null) return;
        // The talking flag is set to true, then the updated participant is published.
        conferenceCallParticipant.IsTalking = true;
        _conferenceCallParticipantUpdatedSubject.OnNext(conferenceCallParticipant);
    }

    private void OnConferenceCallParticipantStopsTalking(ConferenceCallParticipantStopsTalkingEvent e)
    {
        var conferenceId = e.ConferenceCallRoomId.Id;
        var callId = e.ConferenceCallParticipantCallId.Id;
        Logger.Debug("Conference call participant of call id " + callId);

        if (!_oneHubConferenceCallCache.TryGetConferenceCallParticipant(conferenceId, callId,
                out var conferenceCallParticipant)) return;
        if (conferenceCallParticipant == null) return;
        // IsTalking is cleared. A stop-talking event for a participant that is not cached is
        // dropped like any other.
        conferenceCallParticipant.IsTalking = false;
        _conferenceCallParticipantUpdatedSubject.OnNext(conferenceCallParticipant);
    }

    private void OnConferenceCallParticipantMuted(ConferenceCallParticipantMutedEvent e)
    {
        var conferenceId = e.ConferenceCallRoomId.Id;
        var callId = e.ConferenceCallParticipantCallId.Id;
        Logger.Debug($"Conference call participant of call id {callId}");

        if (!_oneHubConferenceCallCache.TryGetConferenceCallParticipant(conferenceId, callId,
                out var conferenceCallParticipant)) return;
        if (conferenceCallParticipant == null) return;
        // IsMuted is set to true from the server event; MuteAsync itself never writes this flag.
        conferenceCallParticipant.IsMuted = true;
        _conferenceCallParticipantUpdatedSubject.OnNext(conferenceCallParticipant);
    }

    private void OnConferenceCallParticipantUnmuted(ConferenceCallParticipantUnmutedEvent e)
    {
        var conferenceId = e.ConferenceCallRoomId.Id;
        var callId = e.ConferenceCallParticipantCallId.Id;
        Logger.Debug($"Conference call participant of call id {callId}");

        if (!_oneHubConferenceCallCache.TryGetConferenceCallParticipant(conferenceId, callId,
                out var conferenceCallParticipant)) return;
        if (conferenceCallParticipant == null) return;
        // IsMuted is cleared from the server event; UnmuteAsync itself never writes this flag.
        conferenceCallParticipant.IsMuted = false;
        _conferenceCallParticipantUpdatedSubject.OnNext(conferenceCallParticipant);
    }

    private void OnConferenceCallParticipantListeningEnabled(ConferenceCallParticipantListeningEnabledEvent e)
    {
        var conferenceId = e.ConferenceCallRoomId.Id;
        var callId = e.ConferenceCallParticipantCallId.Id;
        Logger.Debug($"Conference call participant of call id {callId}");

        if (!_oneHubConferenceCallCache.TryGetConferenceCallParticipant(conferenceId, callId,
                out var conferenceCallParticipant)) return;
        if (conferenceCallParticipant == null) return;
        // IsListening is set to true whether the change came from EnableListeningAsync or
        // EnableListeningAllAsync, since both surface through this event.
        conferenceCallParticipant.IsListening = true;
        _conferenceCallParticipantUpdatedSubject.OnNext(conferenceCallParticipant);
    }

    private void OnParticipantListeningDisabled(ConferenceCallParticipantListeningDisabledEvent e)
    {
        var conferenceId = e.ConferenceCallRoomId.Id;
        var callId = e.ConferenceCallParticipantCallId.Id;
        Logger.Debug($"Call of id {callId} does not listen anymore to conference {conferenceId}");

        if (!_oneHubConferenceCallCache.TryGetConferenceCallParticipant(conferenceId, callId,
                out var conferenceCallParticipant)) return;
        if (conferenceCallParticipant == null) return;
        // This handler's debug line, unlike the others, includes the conference id as well as the
        // call id.
        conferenceCallParticipant.IsListening = false;
        _conferenceCallParticipantUpdatedSubject.OnNext(conferenceCallParticipant);
    }

    private void OnConferenceCallParticipantRequestedSpeaking(ConferenceCallParticipantRequestedSpeakingEvent e)
    {
        var conferenceId = e.ConferenceCallRoomId.Id;
        var callId = e.ConferenceCallParticipantCallId.Id;
        Logger.Debug($"Conference call participant of call id {callId}");

        if (!_oneHubConferenceCallCache.TryGetConferenceCallParticipant(conferenceId, callId,
                out var conferenceCallParticipant)) return;
        if (conferenceCallParticipant == null) return;
        // WantsToSpeak is set to true, so subscribers can show the participant's request to speak.
        conferenceCallParticipant.WantsToSpeak = true;
        _conferenceCallParticipantUpdatedSubject.OnNext(conferenceCallParticipant);
    }

    private void OnConferenceCallParticipantSpeakRequestRemoved(ConferenceCallParticipantSpeakRequestRemovedEvent e)
    {
        var conferenceId = e.ConferenceCallRoomId.Id;
        var callId = e.ConferenceCallParticipantCallId.Id;
        Logger.Debug($"Conference call participant of call id {callId}");

        if (!_oneHubConferenceCallCache.TryGetConferenceCallParticipant(conferenceId, callId,
                out var conferenceCallParticipant)) return;
        if (conferenceCallParticipant == null) return;
        // WantsToSpeak is cleared when the server reports that the speak request is gone.
        conferenceCallParticipant.WantsToSpeak = false;
        _conferenceCallParticipantUpdatedSubject.OnNext(conferenceCallParticipant);
    }

    /// <summary>
    /// The state is set to Disconnected before removal, so the final emission carries Disconnected.
    /// Any later event for the same room and call id finds nothing and is dropped.
    /// </summary>
    private void OnConferenceCallParticipantDisconnected(ConferenceCallParticipantDisconnectedEvent e)
    {
        var conferenceId = e.ConferenceCallRoomId.Id;
        var callId = e.ConferenceCallParticipantCallId.Id;
        Logger.Debug($"Conference call participant of call id {callId}");

        if (!_oneHubConferenceCallCache.TryGetConferenceCallParticipant(conferenceId, callId,
                out var conferenceCallParticipant)) return;
        if (conferenceCallParticipant == null) return;
        conferenceCallParticipant.CallState = OneHubCallState.Disconnected;

        // Publishing happens only when removal succeeds. If removal fails, the participant has
        // already been marked Disconnected but no update is emitted.
        if (!_oneHubConferenceCallCache.TryRemoveConferenceCallParticipant(conferenceId, callId)) return;
        _conferenceCallParticipantUpdatedSubject.OnNext(conferenceCallParticipant);
    }
}
