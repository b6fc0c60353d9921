/*
 * Folder choices whose values are converted by EnumLocalizationConverter, each with a resource key
 * in LocalizationResource.
 */
using System.ComponentModel;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Voicemail.Models;

[TypeConverter(typeof(EnumLocalizationConverter))]
public enum VoicemailFolder
{
    /// <summary>
    /// All reuses a call-folder resource key rather than a voicemail one.
    /// </summary>
    [EnumLocalization("EnumCallFolderALL", typeof(LocalizationResource))]
    All,
    
    [EnumLocalization("EnumVoicemailFolderVOICEMAIL", typeof(LocalizationResource))]
    Voicemail,
        
    [EnumLocalization("EnumVoicemailFolderPRIVATE", typeof(LocalizationResource))]
    Private
}
