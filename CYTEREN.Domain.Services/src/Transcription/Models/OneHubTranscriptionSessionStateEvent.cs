/*
 * Call details for a transcription session state change: direction, state, begin and end times, an
 * optional answer time, and optional department and process chain ids.
 */
using CYTEREN.Domain.Services.Call.Models;

namespace CYTEREN.Domain.Services.Transcription.Models
{
    public class OneHubTranscriptionSessionStateEvent(
        OneHubCallDirection oneHubCallDirection,
        OneHubCallState oneHubCallState,
        long beginTime,
        long endTime,
        long? answerTime,
        string? departmentId,
        string? processChainId)
    {
        public OneHubCallDirection OneHubCallDirection { get; set; } = oneHubCallDirection;

        public OneHubCallState OneHubCallState { get; set; } = oneHubCallState;

        public long BeginTime { get; set; } = beginTime;

        public long EndTime { get; set; } = endTime;

        /// <summary>
        /// AnswerTime is nullable while BeginTime and EndTime are not, so only the answer time may
        /// be absent.
        /// </summary>
        public long? AnswerTime { get; set; } = answerTime;

        public string? DepartmentId { get; set; } = departmentId;

        public string? ProcessChainId { get; set; } = processChainId;
    }
}
