/*
 * Audio record list filter built on ListFilter, whose boolean is true only when ListSort is
 * Oldest.
 */
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.AudioRecord.Models;

public record AudioRecordFilter(
    TimeFilter TimeFilter,
    ListSort ListSort) : ListFilter(TimeFilter, ListSort == ListSort.Oldest)
{
    /// <summary>
    /// Fixed for every instance; the record's ListSort never changes it.
    /// </summary>
    public OneHubAudioRecordOrderBy OrderBy { get; } = OneHubAudioRecordOrderBy.AudioRecordStart;
}
