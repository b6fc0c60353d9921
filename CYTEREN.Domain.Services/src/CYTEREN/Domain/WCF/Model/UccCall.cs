/*
 * A call as the local API reports it to a connected program, with its parties, direction,
 * connection time and state.
 */
namespace CYTEREN.Domain.WCF.Model;

/// <summary>
/// A call as the local API reports it to a connected program.
/// </summary>
public class UccCall
{
    public string? UciCallId { get; set; }
    public bool IsCaller { get; set; }
    public bool IsInternalCall { get; set; }
    public string? OwnNumber { get; set; }
    public string? OwnName { get; set; }
    public string? PeerNumber { get; set; }
    public string? PeerName { get; set; }
    public string? PeerNumberOutlook { get; set; }
    public DateTime ConnectedTimestamp { get; set; }
    public UccCallState CallState { get; set; }
}

/// <summary>
/// No value is assigned, so Unknown is 0 and is what a call whose state was never set reports.
/// </summary>
public enum UccCallState
{
    Unknown,
    NoCall,
    Offering,
    Dialing,
    Incoming,
    Alerting,
    Connected,
    Parked,
    Held,
    Conferenced,
    ConferenceHeld,
    ConferenceConsultation,
    VoicemailLinked,
    VoicemailMain,
    Overflowed,
    LogInOut,
    MOHTest,
}
