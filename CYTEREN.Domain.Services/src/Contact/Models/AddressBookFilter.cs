using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Contact.Models;

/// <summary>
/// Sorts by the property and in the direction SortBy holds; contacts have no time bound.
/// </summary>
public sealed record AddressBookFilter(
    OneHubContactFolder ContactFolder,
    string SearchTerm,
    SortBy SortBy) : ListFilter(TimeFilter.All, SortBy.IsAscending)
{
    public OneHubContactFolder ContactFolder { get; } = ContactFolder;

    public SortByProperty SortByProperty { get; } = SortBy.Property;

    /// <summary>
    /// Fixed at twenty five items per page.
    /// </summary>
    public int PageSize => 25;
}
