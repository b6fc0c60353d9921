/*
 * Time ranges for filtering lists: All, Today, LastSeven and LastThirty. Each value carries a
 * localization key that is resolved through EnumLocalizationConverter, which is set as the type
 * converter.
 */
using System.ComponentModel;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Common;

[TypeConverter(typeof(EnumLocalizationConverter))]
public enum TimeFilter
{
    [EnumLocalization("EnumTimeFilterALL", typeof(LocalizationResource))]
    All,

    [EnumLocalization("EnumTimeFilterTODAY", typeof(LocalizationResource))]
    Today,

    [EnumLocalization("EnumTimeFilterLASTSEVEN", typeof(LocalizationResource))]
    LastSeven,

    [EnumLocalization("EnumTimeFilterLASTTHIRTY", typeof(LocalizationResource))]
    LastThirty,
}
