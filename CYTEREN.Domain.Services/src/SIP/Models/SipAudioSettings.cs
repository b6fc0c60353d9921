/*
 * Describes which speaker and microphone a SIP call should use.
 */
namespace CYTEREN.Domain.Services.SIP.Models;

public record struct SipAudioSettings( string SpeakerDeviceName, string MicrophoneDeviceName, bool PreferDefaultCommunicationDevice );
