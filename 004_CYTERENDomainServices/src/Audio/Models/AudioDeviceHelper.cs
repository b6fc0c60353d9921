using CYTEREN.Localization;
using NAudio.CoreAudioApi;

namespace CYTEREN.Domain.Services.Audio.Models;

/// <summary>
/// The names of an audio device from the default roles it holds. A device without a role keeps its endpoint
/// name. A default entry is named as the SIP stack and the players name the system default ("Wave mapper",
/// "Wave mapper communication"), so a setting that chose it follows whichever endpoint is the default.
/// </summary>
public static class AudioDeviceHelper
{
    public static string DetermineName(IReadOnlyCollection<Role> roles, string mmDeviceName) =>
        roles.Contains(Role.Communications) ? "Wave mapper communication"
        : roles.Contains(Role.Multimedia) ? "Wave mapper"
        : mmDeviceName;

    /// <summary>
    /// The name shown: the endpoint's name, or for a default entry the role with the adapter's name, e.g.
    /// "Default communication device (Realtek High Definition Audio)".
    /// </summary>
    public static string DetermineFriendlyName(IReadOnlyCollection<Role> roles, string mmDeviceName, string mmDeviceFriendlyName) =>
        roles.Contains(Role.Communications) ? $"{LocalizationResource.AudioDeviceDefaultCommunication} ({mmDeviceFriendlyName})"
        : roles.Contains(Role.Multimedia) ? $"{LocalizationResource.AudioDeviceDefault} ({mmDeviceFriendlyName})"
        : mmDeviceName;
}
