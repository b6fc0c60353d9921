/*
 * Call states with explicit numeric values and localized display names resolved through
 * EnumLocalizationConverter.
 */
using System.ComponentModel;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Call.Models;

[TypeConverter(typeof(EnumLocalizationConverter))]
public enum OneHubCallState
{
    /// <summary>
    /// Unspecified is 0, the default of an unset OneHubCallState.
    /// </summary>
    [EnumLocalization(
        nameof(LocalizationResource.EnumUciCallStateUnspecified),
        typeof(LocalizationResource))]
    Unspecified = 0,

    [EnumLocalization(
        nameof(LocalizationResource.EnumUciCallStateProvisional),
        typeof(LocalizationResource))]
    Provisional = 1,

    /// <summary>
    /// Numbering jumps from 1 to 3: no member has value 2, so casting 2 to this enum gives an
    /// unnamed value that matches no case in a switch.
    /// </summary>
    [EnumLocalization(
        nameof(LocalizationResource.EnumUciCallStateRinging),
        typeof(LocalizationResource))]
    Ringing = 3,

    [EnumLocalization(
        nameof(LocalizationResource.EnumUciCallStateRingback),
        typeof(LocalizationResource))]
    RingBack = 4,

    [EnumLocalization(
        nameof(LocalizationResource.EnumUciCallStateConnected),
        typeof(LocalizationResource))]
    Connected = 5,

    [EnumLocalization(
        nameof(LocalizationResource.EnumUciCallStateParked),
        typeof(LocalizationResource))]
    Parked = 6,

    [EnumLocalization(
        nameof(LocalizationResource.EnumUciCallStateConsult),
        typeof(LocalizationResource))]
    Consult = 7,

    /// <summary>
    /// The three conference states take 8, 9 and 10 in a row.
    /// </summary>
    [EnumLocalization(
        nameof(LocalizationResource.EnumUciCallStateConferenceActive),
        typeof(LocalizationResource))]
    ConferenceActive = 8,

    [EnumLocalization(
        nameof(LocalizationResource.EnumUciCallStateConferenceInactive),
        typeof(LocalizationResource))]
    ConferenceInactive = 9,

    [EnumLocalization(
        nameof(LocalizationResource.EnumUciCallStateConferenceConsult),
        typeof(LocalizationResource))]
    ConferenceConsult = 10,

    [EnumLocalization(
        nameof(LocalizationResource.EnumUciCallStateVoicemailLinked),
        typeof(LocalizationResource))]
    VoicemailLinked = 11,

    [EnumLocalization(
        nameof(LocalizationResource.EnumUciCallStateVoicemailMain),
        typeof(LocalizationResource))]
    VoicemailMain = 12,

    /// <summary>
    /// The member is Ccbs while its resource key ends in upper-case CCBS; the converter uses the
    /// key, not the member name.
    /// </summary>
    [EnumLocalization(
        nameof(LocalizationResource.EnumUciCallStateCCBS),
        typeof(LocalizationResource))]
    Ccbs = 13,

    /// <summary>
    /// One state covers both login and logout.
    /// </summary>
    [EnumLocalization(
        nameof(LocalizationResource.EnumUciCallStateLoginLogout),
        typeof(LocalizationResource))]
    LoginLogout = 14,

    [EnumLocalization(
        nameof(LocalizationResource.EnumUciCallStateMusicOnHoldTest),
        typeof(LocalizationResource))]
    MusicOnHoldTest = 15,

    /// <summary>
    /// Named Disconnected but localized with the Hangup key, so the displayed text follows that
    /// resource entry. At 16 it is the highest value.
    /// </summary>
    [EnumLocalization(
        nameof(LocalizationResource.EnumUciCallStateHangup),
        typeof(LocalizationResource))]
    Disconnected = 16
}
