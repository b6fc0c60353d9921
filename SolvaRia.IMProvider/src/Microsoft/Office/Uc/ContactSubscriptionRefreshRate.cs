using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// How often a contact should refresh presence information.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.ContactSubscriptionRefreshRate")]
public enum ContactSubscriptionRefreshRate
{
    /// <summary>
    /// Ordered by rising refresh frequency.
    /// </summary>
    ucSubscriptionFreshnessNone = 0, // Don't refresh presence.
    ucSubscriptionFreshnessLow = 1, // Presence can be refreshed slowly, once every 15 to 30 minutes.
    ucSubscriptionFreshnessHigh = 2 // Presence should be refreshed often, once every 5 minutes.
}
