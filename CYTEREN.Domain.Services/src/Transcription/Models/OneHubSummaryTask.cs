namespace CYTEREN.Domain.Services.Transcription.Models;

/// <summary>
/// One task item from a transcription summary, with its completion flag.
/// </summary>
public class OneHubSummaryTask
{
    public string Id { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public bool IsCompleted { get; set; }
}
