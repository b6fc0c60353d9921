/*
 * Server audio record operations on the shared OneHub service contract: time-filtered, ordered and
 * paged queries, deletion, file download, and push streams for created records and for deleted
 * record ids.
 */
using CYTEREN.Domain.Services.AudioRecord.Models;
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.AudioRecord;

public interface IOneHubAudioRecordService : IOneHubService
{
    IObservable<OneHubAudioRecord> AudioRecordCreated { get; }
    IObservable<string> AudioRecordDeleted { get; }

    Task<List<OneHubAudioRecord>> GetAudioRecordsAsync(DateTime filterFrom, DateTime filterUntil,
        OneHubAudioRecordOrderBy orderBy, OneHubOrderDirection orderDirection, int limit, int offset);

    Task DeleteAudioRecordAsync(string audioRecordId);
    Task<string> DownloadAudioRecordFileAsync(string audioRecordId);
}
