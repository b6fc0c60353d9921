/*
 * Chat presence states; each member other than Unspecified carries a localization key.
 */
using System.ComponentModel;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Presence.Models
{
    [TypeConverter(typeof(EnumLocalizationConverter))]
    public enum OneHubChatState
    {
        /// <summary>
        /// Unspecified has no localization attribute.
        /// </summary>
        Unspecified = 0,

        [EnumLocalization("EnumXmppPresenceStateUnavailable", typeof(LocalizationResource))]
        Unavailable = 1,

        [EnumLocalization("EnumXmppPresenceStateAvailable", typeof(LocalizationResource))]
        Available = 2,

        /// <summary>
        /// FreeForChat shares Available's key and ExtendedAway shares Away's, so each pair shows
        /// the same text.
        /// </summary>
        [EnumLocalization("EnumXmppPresenceStateAvailable", typeof(LocalizationResource))]
        FreeForChat = 3,

        [EnumLocalization("EnumXmppPresenceStateAway", typeof(LocalizationResource))]
        Away = 4,

        [EnumLocalization("EnumXmppPresenceStateAway", typeof(LocalizationResource))]
        ExtendedAway = 5,

        [EnumLocalization("EnumXmppPresenceStateDoNotDisturb", typeof(LocalizationResource))]
        DoNotDisturb = 6
    }
}
