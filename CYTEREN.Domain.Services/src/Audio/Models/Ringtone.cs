/*
 * Describes one ringtone file and whether it is currently playing and assigned to internal or
 * external calls. Each flag has a Set method that stores the value and emits it only when it
 * changes. The ReplaySubjects hold one value, so a late subscriber gets the latest emitted state;
 * since flags start false, nothing is replayed until a flag is first set to true. Assigning the
 * public properties directly changes the value without emitting anything.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace CYTEREN.Domain.Services.Audio.Models;

public class Ringtone(string filePath, bool isCustom)
{
    private readonly ReplaySubject<bool> _isPlayingChanged = new(1);
    private readonly ReplaySubject<bool> _isInternalChanged = new(1);
    private readonly ReplaySubject<bool> _isExternalChanged = new(1);

    public IObservable<bool> IsPlayingChanged => _isPlayingChanged.AsObservable();
    public IObservable<bool> IsInternalChanged => _isInternalChanged.AsObservable();
    public IObservable<bool> IsExternalChanged => _isExternalChanged.AsObservable();

    public string FilePath { get; } = filePath;
    public bool IsCustom { get; } = isCustom;
    public bool IsPlaying { get; set; }
    public bool IsInternal { get; set; }
    public bool IsExternal { get; set; }

    public void SetIsPlaying(bool isPlaying)
    {
        if (isPlaying == IsPlaying)
        {
            return;
        }

        IsPlaying = isPlaying;
        _isPlayingChanged.OnNext(isPlaying);
    }

    public void SetIsInternal(bool isInternal)
    {
        if (isInternal == IsInternal)
        {
            return;
        }

        IsInternal = isInternal;
        _isInternalChanged.OnNext(isInternal);
    }

    public void SetIsExternal(bool isExternal)
    {
        if (isExternal == IsExternal)
        {
            return;
        }

        IsExternal = isExternal;
        _isExternalChanged.OnNext(isExternal);
    }
}
