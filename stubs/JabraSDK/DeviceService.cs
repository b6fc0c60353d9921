// Stand-in for the Jabra SDK's service factory and device service (the vendor's SDK is not served here): they
// start the native provider (the simulated one), build the wrapper's Device and IntegrationService classes that
// 014 ships, and raise the device and button events. Compiled into SolvaRia.Headsets with those classes, whose
// internal members they use.
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace JabraSDK
{
    public class ServiceFactory
    {
        public ServiceFactory()
        {
            Helpers.NativeProvider ??= SimulatedNativeProvider.Instance;
        }

        /// <summary>The id names the application to the vendor's online services, which the stand-in does not use.</summary>
        public void SetClientId(string clientId)
        {
        }

        public IDeviceService CreateDeviceService() => new DeviceService();

        public IIntegrationService CreateIntegrationService() => new IntegrationService();
    }

    internal class DeviceService : IDeviceService
    {
        private readonly Lock _sync = new();
        private readonly Dictionary<int, Device> _devices = new();
        private EventHandler _firstScanDone;
        private bool _isFirstScanDone;

        internal DeviceService()
        {
            Helpers.NativeProvider.Initialize(OnDeviceAttached, OnDeviceRemoved, OnFirstScanDone, OnTranslatedButtonInput);
        }

        public string SdkVersion => "stand-in";

        public IEnumerable<IDevice> AvailableDevices
        {
            get { lock (_sync) return _devices.Values.ToList(); }
        }

        /// <summary>A handler added after the first scan is told at once (on another thread) that it is done.</summary>
        public event EventHandler FirstScanDone
        {
            add
            {
                bool isDone;
                lock (_sync)
                {
                    _firstScanDone += value;
                    isDone = _isFirstScanDone;
                }
                if (isDone)
                    Task.Run(() => value(this, EventArgs.Empty));
            }
            remove
            {
                lock (_sync) _firstScanDone -= value;
            }
        }

        public event EventHandler<DeviceAddedEventArgs> DeviceAdded;
        public event EventHandler<DeviceRemovedEventArgs> DeviceRemoved;
        public event EventHandler<TranslatedButtonInputEventArgs> TranslatedButtonInput;

        // The simulated devices send translated button input only, and log nothing.
        public event EventHandler<RawButtonInputEventArgs> RawButtonInput { add { } remove { } }
        public event EventHandler<LoggingEventArgs> LoggingInput { add { } remove { } }
        public event EventHandler<DeviceLoggingEventArgs> DeviceLoggingInput { add { } remove { } }

        public void LoggingConfiguration(Logging logging, bool enable)
        {
        }

        /// <summary>The simulated devices send no standard HID events, so there is nothing to switch.</summary>
        public void SetStdHIDEventsFromJabraDevices(bool enable)
        {
        }

        private void OnFirstScanDone()
        {
            EventHandler handler;
            lock (_sync)
            {
                _isFirstScanDone = true;
                handler = _firstScanDone;
            }
            handler?.Invoke(this, EventArgs.Empty);
        }

        private void OnDeviceAttached(JabraDeviceInfo info)
        {
            var device = new Device
            {
                DeviceId = info.DeviceId,
                Name = info.DeviceName,
                VendorId = info.VendorId,
                ProductId = info.ProductId,
                DeviceConnectionType = info.ConnectionType,
                IsDongleDevice = info.IsDongle
            };
            lock (_sync) _devices[device.DeviceId] = device;
            DeviceAdded?.Invoke(this, new DeviceAddedEventArgs { Device = device });
        }

        private void OnDeviceRemoved(ushort deviceId)
        {
            Device device;
            lock (_sync)
            {
                if (!_devices.Remove(deviceId, out device))
                    return;
            }
            DeviceRemoved?.Invoke(this, new DeviceRemovedEventArgs { Device = device });
        }

        private void OnTranslatedButtonInput(ushort deviceId, ButtonId buttonId, bool? value)
        {
            Device device;
            lock (_sync) _devices.TryGetValue(deviceId, out device);
            if (device is null)
                return;
            if (buttonId == ButtonId.Mute && value.HasValue)
                device.IsMicrophoneMuted = value.Value;
            TranslatedButtonInput?.Invoke(this, new TranslatedButtonInputEventArgs { DeviceId = deviceId, ButtonId = buttonId, Value = value });
        }
    }
}
