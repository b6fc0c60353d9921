/*
 * Contract for an observable list of audio records: Load fills it from a filter, Clear empties it,
 * and entries are deleted by id.
 */
using DynamicData;
using CYTEREN.Domain.Services.AudioRecord.Models;

namespace CYTEREN.Domain.Services.AudioRecord;

public interface IAudioRecordService : IDisposable
{
    IObservable<IChangeSet<OneHubAudioRecord>> Connect();

    IEnumerable<OneHubAudioRecord> Items { get; }

    void Load(AudioRecordFilter listFilter, bool reload);
    void Clear();
    Task DeleteEntryAsync(string audioRecordId);
}
