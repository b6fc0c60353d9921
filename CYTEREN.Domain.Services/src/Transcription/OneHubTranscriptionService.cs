/*
 * Fetches the transcription of an AI session through a gRPC client and maps it into a domain
 * content object holding participants, message snippets, title, summary text and keywords. The
 * string overload converts the id with OneHubUtils and delegates to the typed overload. The typed
 * overload sends one request through the base class's retry helper. Any exception is logged and
 * becomes an empty result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalvotro.Onehub.Api.V1.Ai.Transcription;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Transcription.Models;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Transcription;

/// <summary>
/// The gRPC client and the retry behaviour come from OneHubService, which is parameterised with the
/// transcription client type.
/// </summary>
public class OneHubTranscriptionService : OneHubService<TranscriptionService.TranscriptionServiceClient>, IOneHubTranscriptionService, IOneHubService
{
    /// <summary>
    /// A null connection service is allowed and is handed to the base constructor as is.
    /// </summary>
    public OneHubTranscriptionService(IOneHubConnectionService? oneHubConnectionService = null) : base(oneHubConnectionService) { }

    public async Task<OneHubTranscriptionContent> GetTranscriptionContent(string sessionId)
    {
        return await GetTranscriptionContent(OneHubUtils.ConvertToGrpcAiSessionId(sessionId));
    }

    /// <summary>
    /// Never throws: a missing result or any failure yields an empty content object, which callers
    /// cannot tell apart from an empty transcription.
    /// </summary>
    public async Task<OneHubTranscriptionContent> GetTranscriptionContent(Jalvotro.Onehub.Api.V1.Types.AiSessionId sessionId)
    {
        try
        {
            GetTranscriptionRequest request = new GetTranscriptionRequest { SessionId = sessionId };
            // The request is built once outside the lambda, so every retry attempt sends the same
            // request object with the token supplied by the retry helper.
            Jalvotro.Onehub.Api.V1.Ai.Transcription.Transcription? transcriptionResult = await this.ExecuteWithRetryAsync(
                (service, cancelToken) => service.GetTranscriptionAsync(request, cancellationToken: cancelToken).ResponseAsync);

            // Unlike a successful call, this empty content has no SessionId set.
            if (transcriptionResult == null) return new OneHubTranscriptionContent();
            List<OneHubTranscriptionParticipant> participants = new List<OneHubTranscriptionParticipant>();
            // A set, so duplicate keywords from the summary appear once.
            HashSet<string> keywords = new HashSet<string>();
            List<OneHubTranscriptionSnippet> snippets = new List<OneHubTranscriptionSnippet>();
            // Participants keep the streamer order and carry only the stream id.
            foreach (Streamer streamer in transcriptionResult.Streamers)
                participants.Add(new OneHubTranscriptionParticipant { StreamId = streamer.StreamId.Id });
            // Summary may be absent; the keywords and summary text are then left empty.
            if (transcriptionResult.Summary != null)
                foreach (string keyword in transcriptionResult.Summary.Keywords)
                    keywords.Add(keyword);
            // Snippets keep the message order and link each text to its speaker by stream id.
            foreach (TranscriptionSnippet message in transcriptionResult.Messages)
                snippets.Add(new OneHubTranscriptionSnippet { StreamId = message.StreamId.Id, Text = message.Snippet });
            return new OneHubTranscriptionContent
            {
                SessionId = sessionId.Id,
                Participants = participants,
                Snippets = snippets,
                Title = transcriptionResult.Title,
                Summary = transcriptionResult.Summary?.Text ?? string.Empty,
                Keywords = keywords
            };

        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }

        // Reached only after a logged exception.
        return new OneHubTranscriptionContent();
    }
}
