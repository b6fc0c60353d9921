/*
 * Redirect kinds with localization keys. Numbering starts at 1, so default(OneHubRedirectType) is
 * 0 and matches no member.
 */
using System.ComponentModel;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Redirect.Models
{
    [TypeConverter(typeof(EnumLocalizationConverter))]
    public enum OneHubRedirectType
    {
        [EnumLocalization("EnumRedirectSettingTypeAlways", typeof(LocalizationResource))]
        Always = 1,

        [EnumLocalization("EnumRedirectSettingTypeBusy", typeof(LocalizationResource))]
        Busy = 2,

        [EnumLocalization("EnumRedirectSettingTypeTimeout", typeof(LocalizationResource))]
        Timeout = 3
    }
}
