/*
 * Plays WAV files one at a time, each tagged with a played-file id, and publishes their progress
 * as a PlaybackStatus through a ReplaySubject(1), so late subscribers get the latest state. A
 * successful PlayAsync creates one status object, which is then changed in place and re-emitted on
 * every change. A background loop pushes the current and remaining time every 100 ms until
 * _isPlaybackStopped is set or its token is cancelled. The flag separates a natural end, reported
 * by OnPlaybackStopped, from an explicit stop, and ChangePositionAsync uses it to restart the loop
 * after playback ended on its own.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using CYTEREN.Domain.Services.AudioPlayer.Models;
using NAudio.Wave;
using CYTEREN.Utils.Extensions;

namespace CYTEREN.Domain.Services.Audio;

public class AudioPlayerService : AudioPlayer, IAudioPlayerService
{
    private static readonly NLog.Logger Logger =
        SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass(null);

    private readonly ReplaySubject<PlaybackStatus> _playbackStatusChanged = new(1);
    /// <summary>
    /// Separate from the base class's private lock; it guards the status, the flag and the token
    /// source, not the player.
    /// </summary>
    private readonly object _lock = new();

    private bool _disposed;
    private string? _configuredDeviceName;
    private bool _preferCommunicationDevice;
    /// <summary>
    /// Set when playback ends by itself or fails to start; StopAsync clears it and ends the loop
    /// through its token instead.
    /// </summary>
    private bool _isPlaybackStopped;
    private PlaybackStatus? _playbackStatus;
    /// <summary>
    /// Token source of the running status loop; each new loop gets a fresh source after the old one
    /// is cancelled.
    /// </summary>
    private CancellationTokenSource? _cancellationToken;

    public AudioPlayerService(IAudioDeviceService? audioDeviceService = null) : base(audioDeviceService)
    {
    }

    public IObservable<PlaybackStatus> PlaybackStatusChanged => _playbackStatusChanged.AsObservable();

    /// <summary>
    /// A failed start publishes a reset status when an earlier file was loaded, since its playback
    /// has been stopped.
    /// </summary>
    public async Task PlayAsync(string filePath, string? playedFileId)
    {
        if (string.IsNullOrEmpty(filePath)) return;
        Logger.Debug("Play file with id " + playedFileId);
        // The configured name is used unless a communication device is preferred and a default
        // communications capture device exists. That capture name is then looked up among render
        // devices, and no match falls back to the sound mapper.
        var playbackDeviceName = _configuredDeviceName;
        if (_preferCommunicationDevice)
        {
            var communicationCaptureDeviceName = AudioDeviceService.GetDefaultCommunicationCaptureDeviceName();
            if (!string.IsNullOrEmpty(communicationCaptureDeviceName))
                playbackDeviceName = communicationCaptureDeviceName;
        }

        if (!await PlayInternalAsync(() => new WaveFileReader(filePath), playbackDeviceName))
        {
            lock (_lock)
            {
                // Cancels the status loop of the previous file, whose playback the failed start
                // has already torn down.
                ResetCancellationToken();
                _isPlaybackStopped = true;
                if (_playbackStatus != null)
                {
                    ResetPlaybackStatus();
                    _playbackStatusChanged.OnNext(_playbackStatus);
                }
            }

            return;
        }

        WaveFileReader reader;
        CancellationToken token;
        lock (_lock)
        {
            // The old loop is cancelled and the new token is captured inside the lock, so the new
            // loop can only be stopped through this source.
            ResetCancellationToken();
            _cancellationToken = new CancellationTokenSource();
            token = _cancellationToken.Token;
            _isPlaybackStopped = false;
            // WaveStream is non-null because the play succeeded; TotalTime is taken from the
            // reader that was just opened.
            _playbackStatus = new PlaybackStatus(playedFileId, WaveStream!.TotalTime);
            reader = (WaveFileReader)WaveStream;
            _playbackStatusChanged.OnNext(_playbackStatus);
        }

        // Do not await
        UpdatePlaybackStatusContinuouslyAsync(reader, token).Await();
    }

    public async Task StopAsync()
    {
        // Before any file was played there is nothing to stop.
        if (_playbackStatus == null) return;
        Logger.Debug("Stop playing file with id " + _playbackStatus.FileId);
        // The status is reset and published even when the stop failed.
        if (!await StopInternalAsync()) Logger.Warn("Stop playing file with id " + _playbackStatus.FileId + " is not possible");

        lock (_lock)
        {
            ResetCancellationToken();
            // After a stop, the base stream is null, so a later ChangePositionAsync finds nothing
            // to seek and returns.
            _isPlaybackStopped = false;
            ResetPlaybackStatus();
            _playbackStatusChanged.OnNext(_playbackStatus);
        }
    }

    public async Task PauseAsync()
    {
        if (_playbackStatus == null) return;
        Logger.Debug("Pause playing file with id " + _playbackStatus.FileId);
        // When pausing fails, the status is left unchanged.
        if (!await PauseInternalAsync())
        {
            Logger.Warn("Pause playing file with id " + _playbackStatus.FileId + " is not possible");
            return;
        }

        lock (_lock)
        {
            _playbackStatus.IsPlaying = false;
            _playbackStatusChanged.OnNext(_playbackStatus);
        }
    }

    public async Task<bool> TryResumeAsync(string fileId)
    {
        if (_playbackStatus == null) return false;
        Logger.Debug("Resume playing file with id " + _playbackStatus.FileId);
        if (string.IsNullOrEmpty(fileId)) return false;
        lock (_lock)
        {
            // Only the file that is currently loaded can be resumed; any other id returns false,
            // for example so that the caller starts it with PlayAsync.
            if (_playbackStatus.FileId != fileId) return false;
        }

        // Also false when the player is not paused.
        if (!await TryResumeInternalAsync())
            return false;

        lock (_lock)
        {
            _playbackStatus.IsPlaying = true;
            _playbackStatusChanged.OnNext(_playbackStatus);
        }

        return true;
    }

    public async Task ChangePositionAsync(double seconds)
    {
        if (_playbackStatus == null) return;
        Logger.Debug("Change position of file with id " + _playbackStatus.FileId);
        // Returns silently when no stream is loaded, as after StopAsync, or when the seek failed.
        if (!await TryChangePositionInternalAsync(seconds))
            return;

        WaveFileReader? restartReader = null;
        CancellationToken restartToken = default;
        lock (_lock)
        {
            // After a natural end, the loop has exited and the status was reset, so a new loop is
            // started and TotalTime is restored from its MaxValue marker.
            if (_isPlaybackStopped)
            {
                _isPlaybackStopped = false;
                ResetCancellationToken();
                _cancellationToken = new CancellationTokenSource();
                restartToken = _cancellationToken.Token;
                restartReader = (WaveFileReader)WaveStream!;
                _playbackStatus.TotalTime = restartReader.TotalTime;
            }

            _playbackStatus.IsPlaying = true;
            _playbackStatusChanged.OnNext(_playbackStatus);
        }

        // Do not await
        if (restartReader != null)
            UpdatePlaybackStatusContinuouslyAsync(restartReader, restartToken).Await();
    }

    /// <summary>
    /// Reads the base player under this class's lock rather than the base lock.
    /// </summary>
    public bool IsPaused()
    {
        lock (_lock)
        {
            return WavePlayer?.PlaybackState == PlaybackState.Paused;
        }
    }

    public void SetAudioDeviceSettings(string? configuredDeviceName, bool preferCommunicationDevice)
    {
        // A null or empty name keeps the previously configured name.
        if (!string.IsNullOrEmpty(configuredDeviceName)) _configuredDeviceName = configuredDeviceName;
        _preferCommunicationDevice = preferCommunicationDevice;
    }

    protected override void OnPlaybackStopped(object? sender, StoppedEventArgs e)
    {
        lock (_lock)
        {
            // The flag makes repeated stop events publish the reset status only once.
            if (_isPlaybackStopped) return;

            _isPlaybackStopped = true;
            ResetPlaybackStatus();
            _playbackStatusChanged.OnNext(_playbackStatus!);
        }
    }

    /// <summary>
    /// Polls on the thread pool every 100 ms. It ends through the break when the flag is set, or
    /// when the token is cancelled, which interrupts Task.Delay.
    /// </summary>
    private async Task UpdatePlaybackStatusContinuouslyAsync(WaveFileReader waveFileReader,
        CancellationToken cancellationToken)
    {
        await Task.Run(async () =>
        {
            while (true)
            {
                lock (_lock)
                {
                    // The flag is checked under the lock, so a final time update cannot overwrite
                    // the reset status published by OnPlaybackStopped.
                    if (_isPlaybackStopped) break;
                    _playbackStatus!.CurrentTime = waveFileReader.CurrentTime;
                    // Example: TotalTime 3:00 and CurrentTime 0:45 give RemainingTime 2:15.
                    _playbackStatus.RemainingTime = waveFileReader.TotalTime - waveFileReader.CurrentTime;
                    _playbackStatusChanged.OnNext(_playbackStatus);
                }

                await Task.Delay(100, cancellationToken);
            }
        }, cancellationToken);
    }

    /// <summary>
    /// TimeSpan.MaxValue marks "no length". The object itself is kept, so its FileId still applies
    /// to later stop, resume and seek calls.
    /// </summary>
    private void ResetPlaybackStatus()
    {
        _playbackStatus!.TotalTime = TimeSpan.MaxValue;
        _playbackStatus.CurrentTime = TimeSpan.Zero;
        _playbackStatus.RemainingTime = TimeSpan.Zero;
        _playbackStatus.IsPlaying = false;
    }

    private void ResetCancellationToken()
    {
        // Calling again after a reset does nothing.
        if (_cancellationToken == null) return;

        _cancellationToken.Cancel();
        _cancellationToken.Dispose();
        _cancellationToken = null;
    }

    public override void Dispose()
    {
        if (!_disposed)
        {
            lock (_lock)
            {
                ResetCancellationToken();
                // Setting the flag also ends a running status loop at its next check.
                _isPlaybackStopped = true;
                _playbackStatusChanged.Dispose();
            }
            _disposed = true;
        }

        // The base disposal runs on every call, including repeated ones.
        base.Dispose();
    }
}
