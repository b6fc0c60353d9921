namespace SolvaRia.IMProvider.Models;

/// <summary>
/// Telephony presence of an Office user; the default is Offline.
/// </summary>
public enum TelephonyAvailability
{
    Offline,
    Available,
    Busy
}
