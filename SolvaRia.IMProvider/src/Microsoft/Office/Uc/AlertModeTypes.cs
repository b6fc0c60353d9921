using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// The different alert mode.
///
/// Use to get information on how to notify for example by sound and a pop-up or by lighting up on the taskbar
/// Other kind of notification
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.AlertModeTypes")]
public enum AlertModeTypes
{
    /// <summary>
    /// Visual and audio are distinct bits; -1 has every bit set, so it matches any mode.
    /// </summary>
    ucAlertModeVisual = 1, // Pop-up or taskbar notification
    ucAlertModeAudio = 2, // Sound alert
    ucAlertModeAny = -1 // Any alert mode
}
