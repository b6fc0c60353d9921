/*
 * Telephony presence states with localization keys; several members share one key.
 */
using System.ComponentModel;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Presence.Models
{
    [TypeConverter(typeof(EnumLocalizationConverter))]
    public enum OneHubTelephonyState
    {
        /// <summary>
        /// Unspecified uses the same key as Unavailable.
        /// </summary>
        [EnumLocalization("EnumTelephonyUserStateUnavailable", typeof(LocalizationResource))]
        Unspecified = 0,

        [EnumLocalization("EnumTelephonyUserStateUnavailable", typeof(LocalizationResource))]
        Unavailable = 1,

        [EnumLocalization("EnumTelephonyUserStateAvailable", typeof(LocalizationResource))]
        Available = 2,

        /// <summary>
        /// Ringing, Active and QueuePause all use Available's key, so the displayed text does not
        /// tell them apart.
        /// </summary>
        [EnumLocalization("EnumTelephonyUserStateAvailable", typeof(LocalizationResource))]
        Ringing = 3,

        [EnumLocalization("EnumTelephonyUserStateAvailable", typeof(LocalizationResource))]
        Active = 4,

        [EnumLocalization("EnumTelephonyUserStateAvailable", typeof(LocalizationResource))]
        QueuePause = 5
    }
}
