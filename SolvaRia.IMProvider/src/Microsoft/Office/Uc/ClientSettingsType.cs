using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// Bit mask indicating which client settings changed since the last time the client was signed in. Use IClientSettingsChangedEventData.ChangedClientSettings to enumerate these values.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.ClientSettingsType")]
public enum ClientSettingsType
{
    /// <summary>
    /// The high bits appear to group settings, so Max (5) is not an upper bound on the values; do
    /// not range-check with it.
    /// </summary>
    ucClientSettingsSettingLoaded = 0x10110000,
    ucClientSettingsEnableP2PVideo = 0x10110001,
    ucClientSettingsPublicCloudProviderInfo = 0x60110002,
    ucClientSettingsPersonalContactStore = 0x20200003,
    ucClientSettingsTelephonyMode = 0x20200004,
    ucClientSettingsMax = 5

}
