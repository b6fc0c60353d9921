using CYTEREN.Domain.Services.Journal.Models;

namespace CYTEREN.Domain.WCF.Model;

/// <summary>
/// A call of the call list (journal) as the local API reports it.
/// </summary>
public class UccCallListEntry
{
    public string? Id { get; set; }
    public bool IsGroupCall { get; set; }
    public string? GroupName { get; set; }
    public string? Name { get; set; }
    public string? PhoneNumber { get; set; }
    public string? CalledNumber { get; set; }
    public DateTime Timestamp { get; set; }
    public TimeSpan Duration { get; set; }
    public bool Inbound { get; set; }
    public OneHubJournalEntryAnswerType CallResult { get; set; }
}
