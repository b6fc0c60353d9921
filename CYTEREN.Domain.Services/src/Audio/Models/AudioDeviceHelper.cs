using NAudio.CoreAudioApi;

namespace CYTEREN.Domain.Services.Audio.Models;

/// <summary>
/// Names of an audio endpoint entry. An endpoint's own entry is named after the endpoint; the entry of a
/// default endpoint (one with roles) is named after the system mapper the other services name it by: "Wave
/// mapper communication" for the default communication device, "Wave mapper" for the default device.
/// </summary>
public static class AudioDeviceHelper
{
    public static string DetermineName(List<Role> roles, string mmDeviceName) =>
        roles.Contains(Role.Communications) ? "Wave mapper communication"
        : roles.Contains(Role.Multimedia) ? "Wave mapper"
        : mmDeviceName;

    public static string DetermineFriendlyName(List<Role> roles, string mmDeviceName, string mmDeviceFriendlyName) =>
        roles.Count == 0 ? mmDeviceName : $"{DetermineName(roles, mmDeviceName)} ({mmDeviceFriendlyName})";
}
