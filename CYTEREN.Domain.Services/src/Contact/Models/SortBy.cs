/*
 * Pairs a sort property with a direction; default(SortBy) is not ascending and has the enum's
 * default property.
 */
using CYTEREN.Domain.Models;

namespace CYTEREN.Domain.Services.Contact.Models;

public readonly struct SortBy
{
    public SortBy(SortByProperty property, bool isAscending)
    {
        Property = property;
        IsAscending = isAscending;
    }

    public SortByProperty Property { get; }

    public bool IsAscending { get; }
}
