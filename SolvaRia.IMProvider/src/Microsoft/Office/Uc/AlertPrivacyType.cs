using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// Indicates how much privacy the communications client provides when alerting you about the status of a contact, who has a contact card in public or private,
/// or who has the contact card on a telephone call (so that a context lock can be applied by the client.)
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.AlertPrivacyType")]
public enum AlertPrivacyType
{
    /// <summary>
    /// The values are spaced on a 0–100 scale, so higher means more private; comparisons rely on
    /// that order.
    /// </summary>
    ucAlertPrivacyLow = 20, // Information may be visible to others
    ucAlertPrivacyNeutral = 50, // Information will only be visible to specific users and class of users
    ucAlertPrivacyHigh = 80 // Information will always be private (visible to the receiving user for only that incoming event)
}
