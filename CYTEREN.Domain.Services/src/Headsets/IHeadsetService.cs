/*
 * Exposes headset button presses as a stream and takes audio state events; it is disposable, so
 * its owner must dispose it.
 */
using CYTEREN.Domain.Models.Events;

namespace CYTEREN.Domain.Services.Headsets
{
    public interface IHeadsetService : IDisposable
    {
        IObservable<HeadsetActionEvent> HeadsetActionPressed { get; }

        void InitializeHeadsetSdks();

        void HandleAudioStateEvent(AudioStateEvent audioStateEvent);
    }
}
