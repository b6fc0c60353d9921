/*
 * Mirrors the API's PhoneState values, so a cast between the two enums keeps its meaning. Each
 * member except Unspecified carries a localization key for EnumLocalizationConverter to read.
 */
using System.ComponentModel;
using Jalvotro.Onehub.Api.V1.Types;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Call.Phone.Models
{
    [TypeConverter(typeof(EnumLocalizationConverter))]
    public enum OneHubPhoneState
    {
        /// <summary>
        /// Unspecified is the only member without a localization attribute.
        /// </summary>
        Unspecified = PhoneState.Unspecified,

        [EnumLocalization("EnumConfPhoneStateUnknown", typeof(LocalizationResource))]
        Unknown = PhoneState.Unknown,

        [EnumLocalization("EnumConfPhoneStateUnavailable", typeof(LocalizationResource))]
        Unavailable = PhoneState.Unavailable,

        [EnumLocalization("EnumConfPhoneStateAvailable", typeof(LocalizationResource))]
        Available = PhoneState.Available,

        [EnumLocalization("EnumConfPhoneStateRinging", typeof(LocalizationResource))]
        Ringing = PhoneState.Ringing,

        [EnumLocalization("EnumConfPhoneStateActive", typeof(LocalizationResource))]
        Active = PhoneState.Active,

        [EnumLocalization("EnumConfPhoneStateQueuePause", typeof(LocalizationResource))]
        QueuePause = PhoneState.QueuePause
    }
}
