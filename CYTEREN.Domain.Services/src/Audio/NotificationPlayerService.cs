/*
 * Plays a single notification sound from a WAV file through the shared AudioPlayer base; an empty
 * or null path is ignored, and a finished playback is only logged.
 */
using NAudio.Wave;

namespace CYTEREN.Domain.Services.Audio;

public class NotificationPlayerService(IAudioDeviceService? audioDeviceService = null) : AudioPlayer(audioDeviceService), INotificationPlayerService
{
    private readonly NLog.Logger _logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass();

    public async Task PlayAsync(string filePath)
    {
        if (string.IsNullOrEmpty(filePath))
        {
            return;
        }

        _logger.Debug("Play notification from file " + filePath);
        // A factory is passed so the base player creates the reader itself.
        await PlayInternalAsync(() => new WaveFileReader(filePath));
    }

    protected override void OnPlaybackStopped(object? sender, StoppedEventArgs e)
    {
        _logger.Debug("Play notification stopped");
    }
}
