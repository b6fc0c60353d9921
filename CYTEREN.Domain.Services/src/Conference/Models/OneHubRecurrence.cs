/*
 * How often a conference repeats, each value tied to a localization key. Numbering starts at one,
 * so Daily is 2, Weekly 3 and Monthly 4, and a zero value matches no member.
 */
using System.ComponentModel;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Conference.Models;

[TypeConverter(typeof(EnumLocalizationConverter))]
public enum OneHubRecurrence
{
    [EnumLocalization("EnumRecurrenceOnce", typeof(LocalizationResource))]
    Once = 1,

    [EnumLocalization("EnumRecurrenceDaily", typeof(LocalizationResource))]
    Daily,

    [EnumLocalization("EnumRecurrenceWeekly", typeof(LocalizationResource))]
    Weekly,

    [EnumLocalization("EnumRecurrenceMonthly", typeof(LocalizationResource))]
    Monthly,
}
