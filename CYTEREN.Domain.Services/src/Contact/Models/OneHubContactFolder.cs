/*
 * Describes a contact folder by id, name, type and writability. The parameterless constructor and
 * All both give an empty id, the localized all name, Unspecified type and no write access.
 */
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Contact.Models;

public record OneHubContactFolder(
    string Id,
    string Name,
    OneHubContactFolderType FolderType,
    bool IsWritable)
{
    public OneHubContactFolder()
        : this(string.Empty, LocalizationResource.CommonAll, OneHubContactFolderType.Unspecified, false)
    {
    }

    public static readonly OneHubContactFolder All = new("", LocalizationResource.CommonAll,
        OneHubContactFolderType.Unspecified, false);
}
