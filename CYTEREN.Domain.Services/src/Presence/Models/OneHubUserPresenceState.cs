/*
 * One user's presence: telephony state and details, chat state and chat message. The constructor
 * sets all of them, and they stay writable afterwards.
 */
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Presence.Models
{
    public class OneHubUserPresenceState
    {
        public OneHubUserPresenceState(
            OneHubUserId oneHubUserId,
            OneHubTelephonyState oneHubTelephonyState,
            List<OneHubTelephonyDetail> oneHubTelephonyDetails,
            OneHubChatState oneHubChatState,
            string chatPresenceMessage)
        {
            OneHubUserId = oneHubUserId;
            OneHubTelephonyState = oneHubTelephonyState;
            // The details list is stored by reference, so later changes to the caller's list show
            // here.
            OneHubTelephonyDetails = oneHubTelephonyDetails;
            OneHubChatState = oneHubChatState;
            ChatPresenceMessage = chatPresenceMessage;
        }

        /// <summary>
        /// OneHubUserId is not nullable here, unlike the user ids in the phone and journal models.
        /// </summary>
        public OneHubUserId OneHubUserId { get; set; }

        public OneHubTelephonyState OneHubTelephonyState { get; set; }

        public List<OneHubTelephonyDetail> OneHubTelephonyDetails { get; set; }

        public OneHubChatState OneHubChatState { get; set; }

        public string ChatPresenceMessage { get; set; }
    }
}
