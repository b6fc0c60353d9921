/*
 * Declares conversation summary states as bit flags: each basic member is a distinct power of two
 * from 1 to 2097152, so one int can carry several states at once, and the later members are fixed
 * unions of those bits for testing a group of states with a single mask.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// Conversation states.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.ConversationSummarizerStates")]
public enum ConversationSummarizerStates
{
    /// <summary>
    /// Zero sets no bit, so masking any value with it gives zero; test for it by equality rather
    /// than with a bitwise AND.
    /// </summary>
    ucConversationSummarizerNoSummarizedState = 0,
    ucConversationSummarizerLocalOutgoing = 1,
    ucConversationSummarizerLocalRinging = 2,
    ucConversationSummarizerRemoteRinging = 4,
    ucConversationSummarizerLocalJoining = 8,
    ucConversationSummarizerLocalTransferring = 16,
    ucConversationSummarizerRemoteTransferring = 32,
    ucConversationSummarizerInConversationSip = 64,
    ucConversationSummarizerInConversationTel = 128,
    ucConversationSummarizerInConferenceCall = 256,
    ucConversationSummarizerLocalP2PSipOnHold = 512,
    ucConversationSummarizerLocalP2PTelOnHold = 1024,
    ucConversationSummarizerLocalConfOnHold = 2048,
    ucConversationSummarizerAllRemoteOnHold = 4096,
    ucConversationSummarizerRemoteJoining = 8192,
    ucConversationSummarizerRemoteForwarding = 16384,
    ucConversationSummarizerEarlyMediaSip = 32768,
    ucConversationSummarizerEarlyMediaTel = 65536,
    ucConversationSummarizerPairedCall = 131072,
    ucConversationSummarizerConnectingToCaller = 262144,
    ucConversationSummarizerInConversationUSB = 524288,
    ucConversationSummarizerRemoteP2POnHoldWithoutMusic = 1048576,
    ucConversationSummarizerLocalScreenSharing = 2097152,

    ucConversationSummarizerLocalP2POnHold = 1536, // UcConversationSummarizerLocalP2PSipOnHold | UcConversationSummarizerLocalP2PTelOnHold
    ucConversationSummarizerLocalOnHold = 3584, // UcConversationSummarizerLocalP2PSipOnHold | UcConversationSummarizerLocalP2PTelOnHold | UcConversationSummarizerLocalConfOnHold
    /// <summary>
    /// Worked sum: 64 + 128 + 256 + 32768 + 65536 = 98752; InConversationUSB (524288) is not part
    /// of this union.
    /// </summary>
    ucConversationSummarizerInConversation = 98752, // UcConversationSummarizerInConversationSip | UcConversationSummarizerInConversationTel | UcConversationSummarizerInConferenceCall | UcConversationSummarizerEarlyMediaSip | UcConversationSummarizerEarlyMediaTel
    /// <summary>
    /// In two's complement -1 has all 32 bits set, so it covers every flag above.
    /// </summary>
    ucConversationSummarizerAllStates = -1
}
