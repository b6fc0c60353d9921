/*
 * Whether a contact folder group is public or private. Each value names a localization key
 * resolved through EnumLocalizationConverter.
 */
using System.ComponentModel;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Contact.Models;

[TypeConverter(typeof(EnumLocalizationConverter))]
public enum OneHubContactFolderGroupType
{
    [EnumLocalization("EnumAddressBookTagGroupTypePUBLIC", typeof(LocalizationResource))]
    Public,

    [EnumLocalization("EnumAddressBookTagGroupTypePRIVATE", typeof(LocalizationResource))]
    Private,
}
