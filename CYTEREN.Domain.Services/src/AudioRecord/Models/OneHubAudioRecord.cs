/*
 * Wraps a gRPC audio record message as a list entry whose only mutable part is its description.
 * The constructor copies the record and call detail ids, converts start and end timestamps and the
 * duration, and takes phone number and description from the caller. Later description changes are
 * published through a replaying subject so late subscribers still get the latest one.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.AudioRecord.Models;

public sealed class OneHubAudioRecord : IListEntry, IDisposable
{
    /// <summary>
    /// Buffer size 1 replays only the most recent change; nothing is replayed until the setter
    /// first runs, since the constructor does not emit.
    /// </summary>
    private readonly ReplaySubject<string> _descriptionChangedSubject = new(1);

    private string _description;
    private bool _disposed;

    public OneHubAudioRecord(Jalvotro.Onehub.Api.V1.Audiorecord.AudioRecord audioRecord, string description,
        string phoneNumber, bool hasDistinctPhoneNumber)
    {
        Id = audioRecord.AudioRecordId.Id;
        CdrId = audioRecord.CdrId.Id;
        PhoneNumber = phoneNumber;
        HasDistinctPhoneNumber = hasDistinctPhoneNumber;
        StartTimestamp = audioRecord.AudioRecordStartTime.ConvertFromGrpcTimestamp();
        EndTimestamp = audioRecord.AudioRecordEndTime.ConvertFromGrpcTimestamp();
        Duration = audioRecord.AudioRecordDuration.ToTimeSpan();
        _description = description;
    }

    public IObservable<string> DescriptionChanged => _descriptionChangedSubject.AsObservable();
    public string Id { get; }
    public string CdrId { get; }
    public string PhoneNumber { get; }
    public bool HasDistinctPhoneNumber { get; }
    public DateTime StartTimestamp { get; }
    public DateTime EndTimestamp { get; }
    public TimeSpan Duration { get; }

    public string Description
    {
        get => _description;
        set
        {
            // Equal values are dropped, so subscribers only see real changes.
            if (_description == value) return;

            _description = value;
            _descriptionChangedSubject.OnNext(value);
        }
    }

    public void Dispose()
    {
        // The flag makes repeated Dispose calls harmless.
        if (_disposed) return;
        _descriptionChangedSubject.Dispose();
        _disposed = true;
    }
}
