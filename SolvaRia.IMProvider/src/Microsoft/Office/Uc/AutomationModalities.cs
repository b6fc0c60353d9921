using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// Conversation modalities.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.AutomationModalities")]
public enum AutomationModalities
{
    /// <summary>
    /// These are powers of two so modalities can be combined with bitwise OR, e.g. instant message
    /// plus audio is 0x0003.
    /// </summary>
    uiaConversationModeInstantMessage = 0x0001, // Instant messaging modality (text chat).
    uiaConversationModeAudio = 0x0002, // Real-time audio modality
    uiaConversationModeVideo = 0x0004, // Real-time video modality
    uiaConversationModeFileTransfer = 0x0008, // File transfer modality
    uiaConversationModeApplicationSharing = 0x0010, // Application sharing modality

    /// <summary>
    /// Zero means no bit is set, so it must not be tested with a bitwise AND.
    /// </summary>
    uiaConversationModeNone = 0x00 // No modality . This has dependency with PQueryConversationSharedObject automation API.
}
