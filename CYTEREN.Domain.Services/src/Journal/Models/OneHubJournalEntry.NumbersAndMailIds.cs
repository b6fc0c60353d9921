/*
 * Holds one call journal entry: timing, both numbers, state and direction, linked mail ids,
 * comment and called-back flag, the users and groups involved, and optional transcription data.
 * The constructor sets everything, and it stays writable afterwards.
 */
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Transcription.Models;

namespace CYTEREN.Domain.Services.Journal.Models
{
    public class OneHubJournalEntry
    {
        public OneHubJournalEntry(string id, DateTime startTime, TimeSpan? duration, string callingNumber,
            string calledNumber, OneHubCallState callState, OneHubCallDirection callDirection, List<string> mailIds,
            string? comment, bool calledBack, OneHubUserId? userId, OneHubGroupId? groupId, OneHubUserId? finalUserId,
            OneHubGroupId? finalGroupId, string? sessionId, OneHubTranscriptionState? transcriptionState)
        {
            Id = id;
            StartTime = startTime;
            // Duration is nullable, so an entry can exist with no length recorded.
            Duration = duration;
            CallingNumber = callingNumber;
            CalledNumber = calledNumber;
            CallState = callState;
            CallDirection = callDirection;
            // The list passed in is stored by reference, not copied.
            MailIds = mailIds;
            Comment = comment;
            CalledBack = calledBack;
            UserId = userId;
            GroupId = groupId;
            FinalUserId = finalUserId;
            FinalGroupId = finalGroupId;
            SessionId = sessionId;
            TranscriptionState = transcriptionState;
        }

        /// <summary>
        /// SessionId and TranscriptionState are both nullable and set separately, so one can be
        /// present without the other.
        /// </summary>
        public string? SessionId { get; set; }

        public OneHubTranscriptionState? TranscriptionState { get; set; }

        public string Id { get; set; }

        public DateTime StartTime { get; set; }

        public TimeSpan? Duration { get; set; }

        public string CallingNumber { get; set; }

        public string CalledNumber { get; set; }

        public OneHubCallState CallState { get; set; }

        public OneHubCallDirection CallDirection { get; set; }

        public List<string> MailIds { get; set; }

        public string? Comment { get; set; }

        public bool CalledBack { get; set; }

        /// <summary>
        /// UserId and GroupId sit beside FinalUserId and FinalGroupId. Each of the four is nullable
        /// and set on its own, so code that reads one must not assume the others are present.
        /// </summary>
        public OneHubUserId? UserId { get; set; }

        public OneHubGroupId? GroupId { get; set; }

        public OneHubUserId? FinalUserId { get; set; }

        public OneHubGroupId? FinalGroupId { get; set; }
    }
}
