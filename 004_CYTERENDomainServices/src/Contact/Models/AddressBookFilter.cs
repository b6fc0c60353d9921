using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Contact.Models;

/// <summary>
/// The base ListFilter always receives Name as the sort property, whatever SortBy holds.
/// </summary>
public sealed record AddressBookFilter(
    OneHubContactFolder ContactFolder,
    string SearchTerm,
    SortBy SortBy) : ListFilter(SortBy, SortByProperty.Name)
{
    public OneHubContactFolder ContactFolder { get; } = ContactFolder;

    public SortByProperty SortByProperty { get; } = SortByProperty.Name;

    /// <summary>
    /// Fixed at twenty five items per page.
    /// </summary>
    public int PageSize => 25;
}
