/*
 * Starts, pauses and resumes call transcription, streams sessions as change sets, and emits
 * content once a transcription is ready.
 */
using DynamicData;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Transcription.Models;

namespace CYTEREN.Domain.Services.Transcription
{
    public interface IOneHubTranscriptionSessionService : IOneHubService
    {
        IObservable<IChangeSet<OneHubTranscriptionSession>> Connect();

        IObservable<OneHubTranscriptionContent> TranscriptionReady { get; }

        Task<OneHubTranscriptionSession> StartTranscriptionAsync(string callId);

        /// <summary>
        /// Resume and pause each return the resulting state.
        /// </summary>
        Task<OneHubTranscriptionState> ResumeTranscriptionAsync(OneHubTranscriptionSession oneHubTranscriptionSession);

        Task<OneHubTranscriptionState> PauseTranscriptionAsync(OneHubTranscriptionSession oneHubTranscriptionSession);

        /// <summary>
        /// A synchronous lookup that may return null, while GetTranscriptionStateAsync asks for the
        /// state asynchronously.
        /// </summary>
        OneHubTranscriptionSession? GetTranscriptionSession(string sessionId);

        Task<OneHubTranscriptionState> GetTranscriptionStateAsync(string sessionId);
    }
}
