/*
 * Defines availability codes shared with COM callers; apart from None at zero, the values rise
 * strictly from Free (3500) to Offline (18500), so numeric order follows the listed order.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// Indicates the availability of a contact.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.ContactAvailability")]
public enum ContactAvailability
{
    ucAvailabilityNone = 0,
    ucAvailabilityFree = 3500,
    ucAvailabilityFreeIdle = 5000,
    ucAvailabilityBusy = 6500,
    ucAvailabilityBusyIdle = 7500,
    ucAvailabilityDoNotDisturb = 9500,
    ucAvailabilityTemporarilyAway = 12500,
    ucAvailabilityAway = 15500,
    ucAvailabilityOffline = 18500
}
