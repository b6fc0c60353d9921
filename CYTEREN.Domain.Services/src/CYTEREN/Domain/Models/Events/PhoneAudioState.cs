/*
 * Three phone audio states: idle, ringing and connected.
 */
namespace CYTEREN.Domain.Models.Events;

public enum PhoneAudioState
{
    Idle,
    Ringing,
    Connected
}
