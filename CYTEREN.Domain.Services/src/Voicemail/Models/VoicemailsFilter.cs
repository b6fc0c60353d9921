/*
 * Holds voicemail query settings: the time filter and whether the sort is oldest-first go to the
 * ListFilter base, ordering is always by start time, and group id and name come from the optional
 * group filter, or are null without it.
 */
using CYTEREN.Domain.Services.Connection.Models;
using CYTEREN.Domain.Services.Group.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Voicemail.Models;

public record VoicemailsFilter(
    VoicemailFolder VoicemailFolder,
    TimeFilter TimeFilter,
    GroupFilter? GroupFilter,
    ListSort ListSort)
    : ListFilter(TimeFilter, ListSort == ListSort.Oldest)
{
    public OneHubVoiceMailOrderBy OrderBy { get; } = OneHubVoiceMailOrderBy.StartTime;
    public string? GroupId { get; } = GroupFilter?.GroupId;
    public string? GroupName { get; } = GroupFilter?.GroupName;
}
