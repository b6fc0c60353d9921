/*
 * Contract for file playback with pause, resume by file id and seeking in seconds; status changes
 * are pushed through an observable, and the output device is chosen separately.
 */
using CYTEREN.Domain.Services.AudioPlayer.Models;

namespace CYTEREN.Domain.Services.Audio;

public interface IAudioPlayerService
{
    IObservable<PlaybackStatus> PlaybackStatusChanged { get; }

    Task PlayAsync(string filePath, string playedFileId);
    Task StopAsync();
    Task PauseAsync();
    Task<bool> TryResumeAsync(string fileId);
    Task ChangePositionAsync(double seconds);
    bool IsPaused();
    void SetAudioDeviceSettings(string configuredDeviceName, bool preferCommunicationDevice);
}
