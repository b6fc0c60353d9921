/*
 * The transcription result for one session: when it was recognized, the recording span, and
 * optional transcript and summary in plain and HTML forms.
 */
namespace CYTEREN.Domain.Services.Transcription.Models
{
    public class OneHubTranscriptionContent
    {
        public OneHubTranscriptionContent(string id, string sessionId, DateTime recognitionTime, TimeSpan recordingStart, TimeSpan recordingEnd, string? transcription, string? htmlTranscription, string? summary, string? htmlSummary)
        {
            Id = id;
            SessionId = sessionId;
            RecognitionTime = recognitionTime;
            RecordingStart = recordingStart;
            RecordingEnd = recordingEnd;
            Transcription = transcription;
            HtmlTranscription = htmlTranscription;
            Summary = summary;
            HtmlSummary = htmlSummary;
        }

        public string Id { get; set; }

        public string SessionId { get; set; }

        public DateTime RecognitionTime { get; set; }

        /// <summary>
        /// RecordingStart and RecordingEnd are TimeSpans, not dates.
        /// </summary>
        public TimeSpan RecordingStart { get; set; }

        public TimeSpan RecordingEnd { get; set; }

        /// <summary>
        /// All four text fields are nullable and set separately, so a summary can exist without a
        /// transcript, or the other way round.
        /// </summary>
        public string? Transcription { get; set; }

        public string? HtmlTranscription { get; set; }

        public string? Summary { get; set; }

        public string? HtmlSummary { get; set; }
    }
}
