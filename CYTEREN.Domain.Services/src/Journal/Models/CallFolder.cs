/*
 * Names the call list folders, each with a localization key read through
 * EnumLocalizationConverter.
 */
using System.ComponentModel;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Journal.Models
{
    [TypeConverter(typeof(EnumLocalizationConverter))]
    public enum CallFolder
    {
        /// <summary>
        /// All is 0, so an unset CallFolder field or default(CallFolder) means All.
        /// </summary>
        [EnumLocalization("EnumCallFolderALL", typeof(LocalizationResource))]
        All = 0,

        [EnumLocalization("EnumCallFolderINCOMING", typeof(LocalizationResource))]
        Incoming = 1,

        [EnumLocalization("EnumCallFolderOUTGOING", typeof(LocalizationResource))]
        Outgoing = 2,

        [EnumLocalization("EnumCallFolderMISSED", typeof(LocalizationResource))]
        Missed = 3,

        [EnumLocalization("EnumCallFolderANSWERED", typeof(LocalizationResource))]
        Answered = 4,
    }
}
