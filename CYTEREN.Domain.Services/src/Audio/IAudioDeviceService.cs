/*
 * Contract for audio endpoint enumeration: a keyed DynamicData change stream of devices, lists
 * filtered by data flow, NAudio device lookup by id, and a device-change signal.
 */
using System.Reactive;
using DynamicData;
using NAudio.CoreAudioApi;
using CYTEREN.Domain.Services.Audio.Models;

namespace CYTEREN.Domain.Services.Audio;

public interface IAudioDeviceService : IDisposable
{
    IObservable<Unit> DeviceChanged { get; }

    IObservable<IChangeSet<AudioDevice, string>> Connect();
    List<AudioDevice> GetDevices(DataFlow dataFlow);
    MMDevice GetMmDevice(string mmDeviceId);
    string GetDefaultCommunicationCaptureDeviceName();
}
