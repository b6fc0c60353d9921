/*
 * Abstract NAudio playback base that holds one WaveStream and one IWavePlayer at a time and
 * serializes every access to them through a private lock. Each operation runs on a thread-pool
 * task and reports success as a bool, logging exceptions instead of throwing them. Playing always
 * stops and disposes the current player first, then builds a new stream and player. The subclass
 * receives PlaybackStopped through OnPlaybackStopped, which is attached when playback starts and
 * detached on stop. A device name is resolved to a render device id through IAudioDeviceService: a
 * match plays through WASAPI in shared mode, otherwise the WaveOut sound mapper is used.
 */
using NAudio.CoreAudioApi;
using NAudio.Wave;
using NLog;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Audio;

public abstract class AudioPlayer(IAudioDeviceService audioDeviceService) : IDisposable
{
    private readonly Logger _logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass(null);
    private readonly object _lock = new();

    protected readonly IAudioDeviceService AudioDeviceService = audioDeviceService.EnsureService();
    protected IWavePlayer? WavePlayer;
    protected WaveStream? WaveStream;

    protected abstract void OnPlaybackStopped(object? sender, StoppedEventArgs e);

    /// <summary>
    /// On any exception while building or starting, the partly created stream and player are torn
    /// down by a second stop and false is returned.
    /// </summary>
    protected virtual async Task<bool> PlayInternalAsync(Func<WaveStream> streamFactory, string? deviceName = null)
    {
        // Stop current playback
        await StopInternalAsync();
        return await Task.Run(async () =>
        {
            lock (_lock)
            {
                try
                {
                    WaveStream = streamFactory();
                    // WavePlayer is assigned before Init, so a failing Init still leaves the
                    // player reachable for the cleanup stop below.
                    WavePlayer = GetWavePlayer(deviceName);
                    WavePlayer.Init(WaveStream);
                    // The handler is attached after Init and before Play, so it covers the whole
                    // playback.
                    WavePlayer.PlaybackStopped += OnPlaybackStopped;
                    WavePlayer.Play();
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }

            // Runs after the lock is released, because an await is not allowed inside a lock block
            // and StopInternalAsync takes the lock itself.
            await StopInternalAsync();
            return false;
        });
    }

    /// <summary>
    /// Rewinds to the start and plays again; with nothing loaded it does nothing and still returns
    /// true.
    /// </summary>
    protected virtual async Task<bool> ReplayInternalAsync()
    {
        return await Task.Run(() =>
        {
            lock (_lock)
            {
                try
                {
                    if (WaveStream != null) WaveStream.Position = 0;
                    WavePlayer?.Play();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                    return false;
                }
            }

            return true;
        });
    }

    /// <summary>
    /// Returns true when nothing was loaded, and also after a successful teardown.
    /// </summary>
    protected virtual async Task<bool> StopInternalAsync()
    {
        return await Task.Run(() =>
        {
            lock (_lock)
            {
                try
                {
                    if (WavePlayer != null)
                    {
                        WavePlayer.Stop();
                        WavePlayer.PlaybackStopped -= OnPlaybackStopped;
                        WavePlayer.Dispose();
                        WavePlayer = null;
                    }

                    WaveStream?.Dispose();
                    WaveStream = null;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                    return false;
                }
            }

            return true;
        });
    }

    /// <summary>
    /// A null player is a no-op that returns true.
    /// </summary>
    protected virtual async Task<bool> PauseInternalAsync()
    {
        return await Task.Run(() =>
        {
            lock (_lock)
            {
                try
                {
                    WavePlayer?.Pause();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                    return false;
                }
            }

            return true;
        });
    }

    /// <summary>
    /// Resumes only from Paused; Playing, Stopped or no player returns false, so the caller can
    /// tell that no resume took place.
    /// </summary>
    protected virtual async Task<bool> TryResumeInternalAsync()
    {
        return await Task.Run(() =>
        {
            lock (_lock)
            {
                if (WavePlayer == null) return false;
                if (WavePlayer.PlaybackState != PlaybackState.Paused) return false;
                try
                {
                    WavePlayer.Play();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                    return false;
                }
            }

            return true;
        });
    }

    /// <summary>
    /// Converts seconds to a byte offset, rounds it down to a whole block, clamps it to [0,
    /// Length], then plays. Example: at 16-bit stereo 44.1 kHz (176400 bytes/s, BlockAlign 4),
    /// 1.2345 s gives 217765.8; 217765 % 4 = 1, so 217764.8, which truncates to 217764, a block
    /// boundary. Negative seconds clamp to 0.
    /// </summary>
    protected virtual async Task<bool> TryChangePositionInternalAsync(double seconds)
    {
        return await Task.Run(() =>
        {
            lock (_lock)
            {
                if (WaveStream == null || WavePlayer == null) return false;
                try
                {
                    var newPos = seconds * WaveStream.WaveFormat.AverageBytesPerSecond;
                    var offset = (double)((long)newPos % WaveStream.WaveFormat.BlockAlign);
                    newPos = Math.Max(0, Math.Min(WaveStream.Length, newPos - offset));
                    WaveStream.Position = (long)newPos;
                    // Play also restarts a paused or finished player, so seeking resumes playback.
                    WavePlayer.Play();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                    return false;
                }
            }

            return true;
        });
    }

    private IWavePlayer GetWavePlayer(string? deviceName)
    {
        var deviceId = GetDeviceId(deviceName);
        // A null or empty id, "-1" and "Wave mapper" all select the system sound mapper; an
        // unknown device name reaches here as a null id.
        if (string.IsNullOrEmpty(deviceId) || deviceId == "-1" || deviceId == "Wave mapper") return GetSoundMapper();

        try
        {
            var audioDevices = AudioDeviceService.GetDevices(DataFlow.Render);
            // An id missing from the render list falls back to the first render device.
            var matchedDevice = audioDevices.FirstOrDefault(d => d.MmDeviceId == deviceId)
                                ?? audioDevices.FirstOrDefault();
            if (matchedDevice != null)
            {
                _logger.Debug("Use " + matchedDevice.FriendlyName);
                // Shared mode without event sync and with 100 ms latency.
                return new WasapiOut(AudioDeviceService.GetMmDevice(matchedDevice.MmDeviceId),
                    AudioClientShareMode.Shared, false, 100);
            }
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
        }

        // Reached on an exception or when there are no render devices.
        return GetSoundMapper();
    }

    private string? GetDeviceId(string? deviceName)
    {
        // Takes the first render entry whose Name matches exactly.
        return !string.IsNullOrEmpty(deviceName)
            ? AudioDeviceService.GetDevices(DataFlow.Render).FirstOrDefault(dev => dev.Name == deviceName)?.MmDeviceId
            : null;
    }

    private static IWavePlayer GetSoundMapper()
    {
        // DeviceNumber -1 selects the Windows wave mapper; 100 ms of latency is split over 5
        // buffers.
        return new WaveOut
        {
            DeviceNumber = -1,
            DesiredLatency = 100,
            NumberOfBuffers = 5
        }; // -1 = sound mapper
    }

    public virtual void Dispose()
    {
        WavePlayer?.Dispose();
        WaveStream?.Dispose();
    }
}
