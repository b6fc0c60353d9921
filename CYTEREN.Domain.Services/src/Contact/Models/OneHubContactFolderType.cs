namespace CYTEREN.Domain.Services.Contact.Models;

/// <summary>
/// The tag type.
/// </summary>
public enum OneHubContactFolderType
{
    /// <summary>
    /// The explicit values keep the numbers stable.
    /// </summary>
    Unspecified = 0,
    Public = 1,
    Private = 2,
    Users = 3,
    Number = 4,
    Custom = 5,
}
