using SolvaRia.PjProject.Models;

namespace CYTEREN.Domain.Models.Events;

/// <summary>
///   Changes of the Audio State
/// </summary>
/// <param name="PhoneAudioState"></param>
/// <param name="IsInternalCall"></param>
/// <param name="SipCall"></param>
/// <param name="PeerNumber"></param>
/// <param name="PeerName"></param>
/// <param name="HasSecondaryCall"></param>
public record AudioStateEvent(
  PhoneAudioState PhoneAudioState,
  bool IsInternalCall,
  SipCall? SipCall,
  string PeerNumber,
  string PeerName,
  bool HasSecondaryCall);
