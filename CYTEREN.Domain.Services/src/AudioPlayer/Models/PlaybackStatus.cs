namespace CYTEREN.Domain.Services.AudioPlayer.Models;

/// <summary>
/// Progress of the file being played; a new one is playing from the start.
/// </summary>
public class PlaybackStatus(string? fileId, TimeSpan totalTime)
{
    public string? FileId { get; } = fileId;

    public TimeSpan TotalTime { get; set; } = totalTime;

    public TimeSpan CurrentTime { get; set; }

    public TimeSpan RemainingTime { get; set; } = totalTime;

    public bool IsPlaying { get; set; } = true;
}
