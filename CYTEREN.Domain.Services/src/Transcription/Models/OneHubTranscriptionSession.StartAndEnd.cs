/*
 * Links a transcription session id to a call id, with start and end values and the current state,
 * all writable.
 */
namespace CYTEREN.Domain.Services.Transcription.Models
{
    public class OneHubTranscriptionSession
    {
        public OneHubTranscriptionSession(string id, string callId, long start, long end, OneHubTranscriptionState oneHubTranscriptionState)
        {
            Id = id;
            CallId = callId;
            Start = start;
            End = end;
            OneHubTranscriptionState = oneHubTranscriptionState;
        }

        public string Id { get; set; }

        public string CallId { get; set; }

        /// <summary>
        /// Start and End are plain longs, and this class does not fix their unit.
        /// </summary>
        public long Start { get; set; }

        public long End { get; set; }

        public OneHubTranscriptionState OneHubTranscriptionState { get; set; }
    }
}
