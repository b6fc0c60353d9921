using DynamicData;
using Jalvotro.Onehub.Api.V1.Ai.Audio;
using Jalvotro.Onehub.Api.V1.Types;
using CYTEREN.Domain.Services.Call;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Transcription.Models;
using CYTEREN.Domain.Utils;
using Splat;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace CYTEREN.Domain.Services.Transcription;

/// <summary>
/// Tracks one transcription session per call in a DynamicData list and, while any session is
/// ongoing, re-arms a one-shot timer that polls each session's state every two seconds.
/// </summary>
public class OneHubTranscriptionSessionService : OneHubService<TranscriptionSessionService.TranscriptionSessionServiceClient>, IOneHubTranscriptionSessionService
{
    private readonly IOneHubTranscriptionService _oneHubTranscriptionService;
    /// <summary>
    /// Buffer of one so a subscriber that attaches late still receives the most recent ready
    /// transcript.
    /// </summary>
    private readonly ReplaySubject<OneHubTranscriptionContent> _transcriptionReadySubject = new(1);
    public IObservable<OneHubTranscriptionContent> TranscriptionReady => _transcriptionReadySubject.AsObservable();
    private readonly SourceList<OneHubTranscriptionSession> _transcriptionSessions = new();
    private readonly Timer _pollTranscriptionStatesTimer;

    public OneHubTranscriptionSessionService(IOneHubConnectionService? oneHubConnectionService = null, IOneHubCallService? oneHubCallService = null, IOneHubTranscriptionService? oneHubTranscriptionService = null) : base(oneHubConnectionService)
    {
        _oneHubTranscriptionService = oneHubTranscriptionService ?? Locator.Current.GetService<IOneHubTranscriptionService>()!;
        oneHubCallService ??= Locator.Current.GetService<IOneHubCallService>()!;
        // Created unarmed; it only fires after StartTimerPollTranscriptionStates sets a due time.
        _pollTranscriptionStatesTimer = new Timer(OnTimerPollTranscriptionStates);

        if (oneHubCallService != null)
        {
            // A call carrying a transcription reference lets sessions started elsewhere be picked
            // up and polled too.
            oneHubCallService.CallTranscriptionReferenceUpdated.Subscribe(OnCallTranscriptionReferenceUpdated);
        }
    }

    /// <summary>
    /// Connect to updates of transcription session update
    /// </summary>
    /// <returns></returns>
    public IObservable<IChangeSet<OneHubTranscriptionSession>> Connect()
    {
        return _transcriptionSessions.Connect();
    }

    /// <summary>
    /// Start a transcription of a call.
    /// </summary>
    /// <param name="callId">Call identifier</param>
    /// <returns>The result of the start transcription as object</returns>
    public async Task<OneHubTranscriptionSession> StartTranscriptionAsync(string callId)
    {
        try
        {
            var request = new StartTranscriptionRequest
            {
                CallId = OneHubUtils.ConvertToGrpcCallId(callId)
            };
            var response = await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.StartTranscriptionAsync(request, cancellationToken: cancelToken));

            // A missing session id is reported as an Error session with an empty SessionId, which
            // is not added to the tracked list.
            if(response?.AiSessionId == null)
            {
                Logger.Error("Could not start transcription");
                return new OneHubTranscriptionSession(callId, OneHubTranscriptionState.Error);
            }

            Logger.Debug($"Transcribing call {callId} with session {response.AiSessionId}");
            var transcriptionSession = CreateOrUpdateTranscriptionSession(callId, response.AiSessionId, OneHubTranscriptionState.Started);
            // Re-arming while a poll is pending just pushes the next tick back to two seconds from
            // now.
            StartTimerPollTranscriptionStates();
            return transcriptionSession;
        }
        catch (Exception exception)
        {
            Logger.Error(exception);
        }

        // Any exception, including one from the retry wrapper, ends here as an Error session
        // rather than being rethrown.
        return new OneHubTranscriptionSession(callId, OneHubTranscriptionState.Error);
    }

    /// <summary>
    /// Pause a transcription
    /// </summary>
    /// <param name="oneHubTranscriptionSession">OneHub transcription session</param>
    /// <returns>The new state of the transcription state</returns>
    public async Task<OneHubTranscriptionState> PauseTranscriptionAsync(OneHubTranscriptionSession oneHubTranscriptionSession)
    {
        try
        {
            // A null session or an empty SessionId (as on Error sessions) returns Error without
            // calling the service.
            var sessionId = oneHubTranscriptionSession?.SessionId;
            if (string.IsNullOrEmpty(sessionId))
            {
                return OneHubTranscriptionState.Error;
            }

            var request = new PauseTranscriptionRequest
            {
                AiSessionId = new AiSessionId { Id = sessionId }
            };
            await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.PauseTranscriptionAsync(request, cancellationToken: cancelToken));
            // The local state changes only after the service call returned without throwing.
            oneHubTranscriptionSession?.SetTranscriptionState(OneHubTranscriptionState.Paused);
            return oneHubTranscriptionSession!.TranscriptionState;
        }
        catch (Exception exception)
        {
            Logger.Error(exception);
        }

        return OneHubTranscriptionState.Error;
    }

    /// <summary>
    /// Resume a transcription
    /// </summary>
    /// <param name="oneHubTranscriptionSession">OneHub transcription session</param>
    /// <returns>The new state of the transcription state</returns>
    public async Task<OneHubTranscriptionState> ResumeTranscriptionAsync(OneHubTranscriptionSession oneHubTranscriptionSession)
    {
        try
        {
            var sessionId = oneHubTranscriptionSession?.SessionId;
            if (string.IsNullOrEmpty(sessionId))
            {
                return OneHubTranscriptionState.Error;
            }

            var request = new ResumeTranscriptionRequest
            {
                AiSessionId = new AiSessionId { Id = sessionId }
            };
            await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.ResumeTranscriptionAsync(request, cancellationToken: cancelToken));
            // Resuming moves the session back to Started, so polling treats it as ongoing again.
            oneHubTranscriptionSession?.SetTranscriptionState(OneHubTranscriptionState.Started);
            return oneHubTranscriptionSession!.TranscriptionState;
        }
        catch (Exception exception)
        {
            Logger.Error(exception);
        }

        return OneHubTranscriptionState.Error;
    }

    /// <summary>
    /// Gets the transcription state
    /// </summary>
    /// <param name="sessionId">OneHub transcription session identifier</param>
    /// <returns>The state of the transcription</returns>
    public async Task<OneHubTranscriptionState> GetTranscriptionStateAsync(string sessionId)
    {
        return await GetTranscriptionStateAsync(OneHubUtils.ConvertToGrpcAiSessionId(sessionId));
    }

    /// <summary>
    /// Gets the transcription state
    /// </summary>
    /// <param name="sessionId">OneHub Ai session identifier</param>
    /// <returns>The state of the transcription</returns>
    private async Task<OneHubTranscriptionState> GetTranscriptionStateAsync(AiSessionId sessionId)
    {
        try
        {
            var response = await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.GetSessionStateAsync(sessionId, cancellationToken: cancelToken));

            // Failures and empty responses map to Unknown, which the poller counts as not ongoing
            // and so drops the session.
            return (OneHubTranscriptionState?)response?.AiTranscriptionState ?? OneHubTranscriptionState.Unknown;
        }
        catch (Exception exception)
        {
            Logger.Error(exception);
        }

        return OneHubTranscriptionState.Unknown;
    }

    private void OnCallTranscriptionReferenceUpdated(CallTranscriptionReference callTranscriptionReference)
    {
        // References without a transcription id are ignored, so no session is created for them.
        if (string.IsNullOrEmpty(callTranscriptionReference.TranscriptionReference)) return;

        // Runs off the publishing thread because the state lookup is a network call.
        Task.Run(async () =>
        {
            var callId = callTranscriptionReference.CallId;
            var sessionId = callTranscriptionReference.TranscriptionReference;
            var state = await GetTranscriptionStateAsync(callTranscriptionReference.TranscriptionReference);
            CreateOrUpdateTranscriptionSession(callId, sessionId, state);
            StartTimerPollTranscriptionStates();
        });
    }

    public OneHubTranscriptionSession? GetTranscriptionSession(string sessionId)
    {
        return _transcriptionSessions.Items.FirstOrDefault(session => session.SessionId == sessionId);
    }

    private OneHubTranscriptionSession CreateOrUpdateTranscriptionSession(string callId, string sessionId, OneHubTranscriptionState transcriptionState)
    {
        return CreateOrUpdateTranscriptionSession(callId, OneHubUtils.ConvertToGrpcAiSessionId(sessionId), transcriptionState);
    }

    private OneHubTranscriptionSession CreateOrUpdateTranscriptionSession(string callId, AiSessionId sessionId, OneHubTranscriptionState transcriptionState)
    {
        // Sessions are keyed by call id; for a call already tracked only the state changes and the
        // new session id is ignored.
        if(TryGetTranscriptionSessionByCallId(callId, out var transcriptionSession))
        {
            transcriptionSession?.SetTranscriptionState(transcriptionState);
        }
        else
        {
            transcriptionSession = new OneHubTranscriptionSession(sessionId.Id, callId, transcriptionState);
            _transcriptionSessions.Edit(innerList => innerList.Add(transcriptionSession));
        }

        return transcriptionSession!;
    }

    private void RemoveTranscriptionSession(OneHubTranscriptionSession transcriptionSession)
    {
        _transcriptionSessions.Edit(innerList => innerList.Remove(transcriptionSession));
    }	

    private void StartTimerPollTranscriptionStates()
    {
        // One-shot: period Infinite means each tick must re-arm the timer itself.
        _pollTranscriptionStatesTimer.Change(2000, Timeout.Infinite);
    }

    private void OnTimerPollTranscriptionStates(object? sender)
    {
        Task.Run(async () =>
        {
            // Polling stops when no session is ongoing; a later start or reference update re-arms
            // it.
            if(!await PollTranscriptionStates())
            {
                return;
            }

            StartTimerPollTranscriptionStates();
        });
    }

    /// <summary>
    /// Polls the transcription states, fires events as needed.
    /// </summary>
    /// <returns>true if one ore more transcriptions are ongoing</returns>
    private async Task<bool> PollTranscriptionStates()
    {
        bool anySessionOngoing = false;
        List<OneHubTranscriptionSession>? terminatedSessions = null;
        // Terminated sessions are collected and removed after the loop, so the list is not edited
        // while it is being enumerated.
        foreach (var transcriptionSession in _transcriptionSessions.Items)
        {
            var sessionOngoing = await PollTranscriptionState(transcriptionSession);
            anySessionOngoing |= sessionOngoing;
            if (!sessionOngoing)
            {
                (terminatedSessions ?? (terminatedSessions = [])).Add(transcriptionSession);
            }
        }

        if (terminatedSessions != null)
        {
            foreach (var transcriptionSession in terminatedSessions)
            {
                RemoveTranscriptionSession(transcriptionSession);
            }
        }

        return anySessionOngoing;
    }

    private async Task<bool> PollTranscriptionState(OneHubTranscriptionSession transcriptionSession)
    {
        var newTranscriptionState = await GetTranscriptionStateAsync(transcriptionSession.SessionId);

        Logger.Debug($"Transcription session {transcriptionSession.SessionId} state: {newTranscriptionState}");
        transcriptionSession.SetTranscriptionState(newTranscriptionState);

        // The transcript is fetched on every poll that still reports TranscriptionReady; each
        // fetch is published again.
        if(newTranscriptionState == OneHubTranscriptionState.TranscriptionReady)
        {
            
            var transcription = await _oneHubTranscriptionService
                .GetTranscriptionContent(transcriptionSession.SessionId);

            if(transcription is null)
            {
                Logger.Warn($"Could not read content of transcription session {transcriptionSession.SessionId}.");
                // Returning false drops the session, so an unreadable transcript is not fetched
                // again.
                return false;
            }
            else
            {
                Logger.Debug($"Transcription {transcriptionSession.SessionId}, title: {transcription.Title}, summary: {transcription.Summary}");
                // Participants is nullable in the content model; a null list is skipped here.
                if (transcription.Participants != null)
                foreach (var participant in transcription.Participants)
                {
                    Logger.Debug($"Participant: {participant.Name}, {participant.PhoneNumber}, {participant.UserId}");
                }

                _transcriptionReadySubject.OnNext(transcription);
            }
        }

        return TranscriptionOnGoing(transcriptionSession);
    }

    private bool TranscriptionOnGoing(OneHubTranscriptionSession transcriptionSession)
    {
        // StreamingFinished and Postprocessing stay ongoing only for five minutes after the last
        // state change, so a stalled server does not keep polling forever. Ready, Error and
        // Unknown end tracking.
        return transcriptionSession.TranscriptionState switch
        {
            OneHubTranscriptionState.Started or
            OneHubTranscriptionState.Paused => true,
            OneHubTranscriptionState.StreamingFinished or
            OneHubTranscriptionState.Postprocessing => transcriptionSession.TimeSinceLastUpdate() < TimeSpan.FromMinutes(5),
            _ => false,
        };
    }

    private bool TryGetTranscriptionSessionByCallId(string callId, out OneHubTranscriptionSession? transcriptionSession)
    {
        transcriptionSession = _transcriptionSessions.Items.FirstOrDefault(session => session.CallId == callId);
        return transcriptionSession != null;
    }
}
