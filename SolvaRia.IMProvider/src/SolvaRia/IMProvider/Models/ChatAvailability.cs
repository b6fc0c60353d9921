namespace SolvaRia.IMProvider.Models;

/// <summary>
/// Chat presence of an Office user; the default is Offline.
/// </summary>
public enum ChatAvailability
{
    Offline,
    Available,
    Away,
    DoNotDisturb
}
