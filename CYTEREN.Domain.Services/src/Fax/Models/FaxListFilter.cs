/*
 * Describes a fax list query by folder, time window, optional group and sort order, and passes the
 * time window and whether the order is oldest-first to the shared list filter base.
 */
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Chat.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Group.Models;

#nullable enable

namespace CYTEREN.Domain.Services.Fax.Models;

public record FaxListFilter(
    FaxFolder FaxFolder,
    TimeFilter TimeFilter,
    GroupFilter? GroupFilter,
    ListSort ListSort) : ListFilter(TimeFilter, ListSort == ListSort.Oldest)
{
    public ListSort ListSort { get; init; } = ListSort;

    public OneHubFaxOrderBy SortBy => OneHubFaxOrderBy.Time;

    /// <summary>
    /// With no group filter, both GroupId and GroupName are null.
    /// </summary>
    public string? GroupId { get; } = GroupFilter?.GroupId;
    public string? GroupName { get; } = GroupFilter?.GroupName;
}
