/*
 * Newest-first or oldest-first ordering. Each value carries a localization key that
 * EnumLocalizationConverter reads.
 */
using System.ComponentModel;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Common;

[TypeConverter(typeof(EnumLocalizationConverter))]
public enum ListSort
{
    [EnumLocalization("EnumCallListSortNEWEST", typeof(LocalizationResource))]
    Newest,

    [EnumLocalization("EnumCallListSortOLDEST", typeof(LocalizationResource))]
    Oldest,
}
