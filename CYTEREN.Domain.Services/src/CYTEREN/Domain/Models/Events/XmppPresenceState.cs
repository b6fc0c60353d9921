/*
 * Presence states whose display names come from LocalizationResource through
 * EnumLocalizationConverter.
 */
using System.ComponentModel;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Models.Events
{
    /// <summary>
    /// Presence state of a user.
    /// </summary>
    [TypeConverter(typeof(EnumLocalizationConverter))]
    public enum XmppPresenceState
    {
        /// <summary>
        /// Unavailable is the zero value, so an unset field reads as unavailable.
        /// </summary>
        [EnumLocalization(nameof(LocalizationResource.EnumXmppPresenceStateUnavailable), typeof(LocalizationResource))]
        Unavailable,

        [EnumLocalization(nameof(LocalizationResource.EnumXmppPresenceStateAvailable), typeof(LocalizationResource))]
        Available,

        /// <summary>
        /// FreeForChat reuses the Available key, so both show the same text.
        /// </summary>
        [EnumLocalization(nameof(LocalizationResource.EnumXmppPresenceStateAvailable), typeof(LocalizationResource))]
        FreeForChat,

        [EnumLocalization(nameof(LocalizationResource.EnumXmppPresenceStateAway), typeof(LocalizationResource))]
        Away,

        /// <summary>
        /// ExtendedAway reuses the Away key, so both show the same text.
        /// </summary>
        [EnumLocalization(nameof(LocalizationResource.EnumXmppPresenceStateAway), typeof(LocalizationResource))]
        ExtendedAway,

        [EnumLocalization(nameof(LocalizationResource.EnumXmppPresenceStateDoNotDisturb), typeof(LocalizationResource))]
        DoNotDisturb
    }
}
