/*
 * Wraps a folder group type; record struct equality compares Type, so any value with a matching
 * type equals Public or Private.
 */
namespace CYTEREN.Domain.Services.Contact.Models;

public record struct OneHubContactFolderGroup(
    OneHubContactFolderGroupType Type)
{
    public static OneHubContactFolderGroup Public = new OneHubContactFolderGroup(OneHubContactFolderGroupType.Public);
    public static OneHubContactFolderGroup Private = new OneHubContactFolderGroup(OneHubContactFolderGroupType.Private);
}
