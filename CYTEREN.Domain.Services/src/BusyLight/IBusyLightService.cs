/*
 * Contract for a busy-light device: enable flag, ringing sound and volume settings, start and stop
 * of a ringing test, and a handler for phone audio state events.
 */
using CYTEREN.Domain.Models.Events;

namespace CYTEREN.Domain.Services.BusyLight;

public interface IBusyLightService
{
    bool UseKuandoBusyLight { get; set; }
    List<string> BusyLightRingingSounds { get; }
    string BusyLightRingingSound { get; set; }
    int BusyLightRingingVolume { get; set; }
    void StartRingingTest(string ringingSoundName, int ringingVolume);
    void StopRingingTest();
    Task HandleAudioStateEventAsync(AudioStateEvent audioStateEvent);
}
