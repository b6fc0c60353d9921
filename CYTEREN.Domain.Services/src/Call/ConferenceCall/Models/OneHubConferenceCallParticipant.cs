/*
 * Holds the state of one participant in a conference call: the conference id, fixed at
 * construction, plus a mutable call id, call state, local and remote participants, avatar hash,
 * and moderator, mute, listening, talking and wants-to-speak flags that callers update in place.
 */
using CYTEREN.Domain.Services.Call.Models;

namespace CYTEREN.Domain.Services.Call.ConferenceCall.Models
{
    public class OneHubConferenceCallParticipant(string conferenceCallId, string callId, OneHubCallState callState)
    {
        public string ConferenceCallId { get; } = conferenceCallId;
        public string CallId { get; set; } = callId;
        public OneHubCallState CallState { get; set; } = callState;
        public OneHubParticipant? LocalParticipant { get; set; }
        public OneHubParticipant? RemoteParticipant { get; set; }
        public string? AvatarHash { get; set; }
        public bool IsModerator { get; set; }
        public bool IsMuted { get; set; }
        public bool IsListening { get; set; }
        public bool IsTalking { get; set; }
        public bool WantsToSpeak { get; set; }
    }
}
