namespace CYTEREN.Domain.Services.Transcription.Models;

/// <summary>
/// Links a call to the id of its transcription session on the service.
/// </summary>
public class CallTranscriptionReference
{
    public string? CallId { get; set; }
    public string? TranscriptionReference { get; set; }
}
