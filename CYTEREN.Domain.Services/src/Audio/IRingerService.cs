/*
 * Contract for ringing: a change stream of ringtones with add and remove, start, test and stop of
 * ringing, device choice, and a handler for phone audio state events. The ringtone currently
 * playing is pushed through PlayingRingtoneChanged.
 */
using CYTEREN.Domain.Models.Events;
using CYTEREN.Domain.Services.Audio.Models;
using DynamicData;

namespace CYTEREN.Domain.Services.Audio;

public interface IRingerService : IDisposable
{
    IObservable<Ringtone> PlayingRingtoneChanged { get; }

    string RingingInternalFileName { get; set; }
    string RingingExternalFileName { get; set; }
    bool UseRinging { get; set; }

    IObservable<IChangeSet<Ringtone>> ConnectRingtones();
    void AddRingtone(string ringtoneFilePath);
    void RemoveRingtone(Ringtone ringtone);
    string GetRingingFilePath(string ringingFileName);
    /// <summary>
    /// Returns a success flag instead of throwing when ringing cannot start.
    /// </summary>
    Task<bool> TryStartRingingAsync(string ringingFileName, bool doLoop);
    Task<bool> TryStartTestRingingAsync(Ringtone ringtone, string ringingFilePath, string ringingDeviceName);
    Task StopRingingAsync();
    Task HandleAudioStateEventAsync(AudioStateEvent audioStateEvent);
    void SetRingingDevice(string ringingDeviceName);
    Ringtone GetTestRingtone();
}
