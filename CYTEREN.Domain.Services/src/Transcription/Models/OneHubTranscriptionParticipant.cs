namespace CYTEREN.Domain.Services.Transcription.Models;

/// <summary>
/// A speaker in a transcript; StreamId links them to snippets.
/// </summary>
public class OneHubTranscriptionParticipant
{
    public string UserId { get; set; } = string.Empty;
    public string StreamId { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string PhoneNumber { get; set; } = string.Empty;
}
