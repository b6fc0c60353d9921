/*
 * Registers the soft phone and returns a string, exposes its name, and streams device config. It
 * signals with Unit when the device is registered elsewhere.
 */
using System.Reactive;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.SipDevice.Models;

namespace CYTEREN.Domain.Services.SipDevice
{
    public interface IOneHubSipDeviceService : IOneHubService
    {
        string SoftPhoneName { get; }

        IObservable<OneHubSipDeviceConfig> SipDeviceConfigChanged { get; }

        IObservable<Unit> SipDeviceRegisteredElsewhere { get; }

        Task<string> RegisterSoftPhoneAsync();
    }
}
