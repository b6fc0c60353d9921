/*
 * Fax folder choices with localization keys. Unlike OneHubFaxFolder, it has an All value and no
 * New, Old or Sent.
 */
using System.ComponentModel;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Fax.Models;

[TypeConverter(typeof(EnumLocalizationConverter))]
public enum FaxFolder
{
    [EnumLocalization("EnumCallFolderALL", typeof(LocalizationResource))]
    All,

    [EnumLocalization("EnumFaxFolderINCOMING", typeof(LocalizationResource))]
    Incoming,

    [EnumLocalization("EnumFaxFolderOUTGOING", typeof(LocalizationResource))]
    Outgoing,

    [EnumLocalization("EnumFaxFolderPRIVATE", typeof(LocalizationResource))]
    Private,
}
