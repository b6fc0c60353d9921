/*
 * Fields an audio record list can be sorted by; Unspecified is the zero default.
 */
namespace CYTEREN.Domain.Services.AudioRecord.Models;

public enum OneHubAudioRecordOrderBy
{
    // ReSharper disable once UnusedMember.Global
    Unspecified,
    Id,
    CallBackNumber,
    AudioRecordStart,
    AudioRecordEnd,
    Duration
}
