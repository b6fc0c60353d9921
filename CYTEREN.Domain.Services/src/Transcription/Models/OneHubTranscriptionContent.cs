namespace CYTEREN.Domain.Services.Transcription.Models;

/// <summary>
/// A finished transcript; every collection may be null when not supplied.
/// </summary>
public class OneHubTranscriptionContent
{
    public string? SessionId { get; set; }
    public string? Title { get; set; }
    public string? Summary { get; set; }
    public HashSet<string>? Keywords { get; set; }

    public List<OneHubTranscriptionParticipant>? Participants { get; set; }
    public List<OneHubTranscriptionSnippet>? Snippets { get; set; }
}
