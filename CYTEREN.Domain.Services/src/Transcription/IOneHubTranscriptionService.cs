using Jalvotro.Onehub.Api.V1.Types;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Transcription.Models;

namespace CYTEREN.Domain.Services.Transcription
{
    /// <summary>
    /// Two overloads accept the session id as a string or as the API type.
    /// </summary>
    public interface IOneHubTranscriptionService : IOneHubService
    {
        /// <param name="sessionId">The sessionId the content is fetched from</param>
        /// <returns>The transcription content linked to the given sessionId or <c>null</c> if it does not yet exist.</returns>
        Task<OneHubTranscriptionContent?> GetTranscriptionContent(string sessionId);

        /// <param name="sessionId">The sessionId the content is fetched from</param>
        /// <returns>The transcription content linked to the given sessionId or <c>null</c> if it does not yet exist.</returns>
        Task<OneHubTranscriptionContent?> GetTranscriptionContent(AiSessionId sessionId);
    }
}
