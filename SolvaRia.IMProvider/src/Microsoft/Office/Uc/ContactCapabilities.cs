using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// Capabilities of a contact.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.ContactCapabilities")]
public enum ContactCapabilities
{
    /// <summary>
    /// Powers of two so a contact's capabilities combine into one mask, e.g. capture and render
    /// audio is 24.
    /// </summary>
    ucContactCanShowPresence = 1, // The presentity is eligible to send its presence and subscribe to IUCPresence.
    ucContactCanCaptureInstantMessage = 2, // The client can capture instant message.
    ucContactCanRenderInstantMessage = 4, // The client can render instant message.
    ucContactCanCaptureAudio = 8, // The client can capture audio.
    ucContactCanRenderAudio = 16, // The client can render audio.
    ucContactCanCaptureVideo = 32, // The client can capture video.
    ucContactCanRenderVideo = 64, // The client can render video.
    ucContactCanCaptureAppShare = 128, // The client can capture app sharing.
    ucContactCanRenderAppShare = 256 // The client can render app sharing.
}
