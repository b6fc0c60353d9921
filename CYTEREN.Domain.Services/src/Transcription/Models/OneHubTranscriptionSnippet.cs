namespace CYTEREN.Domain.Services.Transcription.Models;

/// <summary>
/// A piece of transcript text linked to a participant by StreamId.
/// </summary>
public class OneHubTranscriptionSnippet
{
    public string StreamId { get; set; } = string.Empty;
    public string Text { get; set; } = string.Empty;
}
