using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// Alert level to use for a notification.
/// </summary>
[ComImport]
[Guid("FB67275C-4D9E-4C32-9793-A96749884FC1")]
[TypeIdentifier]
public interface IAlertLevel
{

    /// <summary>
    /// True if notification is enable, if false do no alert
    /// </summary>
    [DispId(0x60020000)]
    bool NotificationEnabled
    {
        // InternalCall marks a COM-dispatched getter; the DispId must match the type library.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020000)]
        get;
    }

    /// <summary>
    /// Level of privacy, can be low, neutral or high
    /// See enum AlertPrivacyTypes
    /// </summary>
    [DispId(0x60020001)]
    AlertPrivacyType LevelOfPrivacy
    {
        // Values come from AlertPrivacyType's 20/50/80 scale.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020001)]
        get;
    }

    /// <summary>
    /// Alert using audio and/or visual
    /// See enum AlertModeTypes
    /// </summary>
    [DispId(0x60020002)]
    AlertModeTypes AlertModes
    {
        // May be a combination or -1 for any mode.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020002)]
        get;
    }

}
