// Stand-in for the Jabra native library (libjabra, not served here): no USB device is driven. The headset calls are
// answered from simulated devices that a run can attach, detach and press the buttons of, and whose ringer, hook,
// mute, busy light, lock and HID mode it can read. The soft-phone connection is kept here too.
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace JabraSDK
{
    /// <summary>
    /// A simulated Jabra headset. Its state changes only through the native calls, as a device's does; a button
    /// press is reported to the soft phone, except that the mute button also mutes.
    /// </summary>
    public class SimulatedDevice(ushort deviceId, string name, ushort productId = 0x0100, ushort vendorId = 0x0B0E)
    {
        public ushort DeviceId { get; } = deviceId;
        public string Name { get; } = name;
        public ushort ProductId { get; } = productId;
        public ushort VendorId { get; } = vendorId;
        public string SerialNumber => $"SIM{DeviceId:D5}";
        public bool IsRinging { get; internal set; }
        public bool IsOffHook { get; internal set; }
        public bool IsMuted { get; internal set; }
        public bool IsBusylightOn { get; internal set; }
        public bool IsLocked { get; internal set; }
        public HidState HidState { get; internal set; } = HidState.STD_HID;

        /// <summary>Presses (true) or releases (false) a button; for OffHook the value is the hook asked for.</summary>
        public void Press(ButtonId buttonId, bool? value = true)
        {
            if (buttonId == ButtonId.Mute)
                IsMuted = value == true;
            SimulatedNativeProvider.Instance.Report(this, buttonId, value);
        }
    }

    public class SimulatedNativeProvider : INativeProvider
    {
        public static SimulatedNativeProvider Instance { get; } = new();

        private readonly Lock _sync = new();
        private readonly List<SimulatedDevice> _devices = [new(1, "Jabra Simulated Headset")];
        private Action<JabraDeviceInfo> _deviceAttached;
        private Action<ushort> _deviceRemoved;
        private Action<ushort, ButtonId, bool?> _translatedButtonInput;

        public IReadOnlyList<SimulatedDevice> Devices
        {
            get { lock (_sync) return [.. _devices]; }
        }

        /// <summary>The soft phone connected to the Jabra application, null when none is.</summary>
        public string ConnectedSoftphone { get; private set; }

        public bool IsSoftphoneReady { get; private set; }

        public void Attach(SimulatedDevice device)
        {
            lock (_sync) _devices.Add(device);
            _deviceAttached?.Invoke(Describe(device));
        }

        public void Detach(SimulatedDevice device)
        {
            lock (_sync) _devices.Remove(device);
            _deviceRemoved?.Invoke(device.DeviceId);
        }

        internal void Report(SimulatedDevice device, ButtonId buttonId, bool? value)
        {
            if (Find(device.DeviceId) is not null)
                _translatedButtonInput?.Invoke(device.DeviceId, buttonId, value);
        }

        /// <summary>A later start replaces the earlier one's callbacks, as the native library has one client.</summary>
        public void Initialize(Action<JabraDeviceInfo> deviceAttached, Action<ushort> deviceRemoved, Action firstScanDone,
            Action<ushort, ButtonId, bool?> translatedButtonInput)
        {
            _deviceAttached = deviceAttached;
            _deviceRemoved = deviceRemoved;
            _translatedButtonInput = translatedButtonInput;
            foreach (var device in Devices)
                deviceAttached(Describe(device));
            firstScanDone();
        }

        private static JabraDeviceInfo Describe(SimulatedDevice device) => new()
        {
            DeviceId = device.DeviceId,
            DeviceName = device.Name,
            VendorId = device.VendorId,
            ProductId = device.ProductId,
            ConnectionType = DeviceConnectionType.Usb
        };

        private SimulatedDevice Find(ushort deviceId)
        {
            lock (_sync) return _devices.FirstOrDefault(device => device.DeviceId == deviceId);
        }

        /// <summary>Sets a state of an attached device, which takes the lock that this client holds.</summary>
        private DeviceStatus Write(ushort deviceId, Action<SimulatedDevice> write)
        {
            var device = Find(deviceId);
            if (device is null)
                return DeviceStatus.DeviceUnknown;
            if (!device.IsLocked)
                return DeviceStatus.DeviceWriteFail;
            write(device);
            return DeviceStatus.Ok;
        }

        private bool Has(ushort deviceId) => Find(deviceId) is not null;

        public bool IsLocked(ushort deviceId) => Find(deviceId)?.IsLocked ?? false;
        public DeviceStatus GetLock(ushort deviceId) => SetLock(deviceId, true);
        public DeviceStatus ReleaseLock(ushort deviceId) => SetLock(deviceId, false);

        private DeviceStatus SetLock(ushort deviceId, bool locked)
        {
            if (Find(deviceId) is not { } device)
                return DeviceStatus.DeviceUnknown;
            device.IsLocked = locked;
            return DeviceStatus.Ok;
        }

        public DeviceStatus GetESN(ushort deviceId, StringBuilder esn, int count)
        {
            if (Find(deviceId) is not { } device)
                return DeviceStatus.DeviceUnknown;
            esn.Clear().Append(device.SerialNumber, 0, Math.Min(count, device.SerialNumber.Length));
            return DeviceStatus.Ok;
        }

        public bool IsRingerSupported(ushort deviceId) => Has(deviceId);
        public bool IsOffHookSupported(ushort deviceId) => Has(deviceId);
        public bool IsMuteSupported(ushort deviceId) => Has(deviceId);
        public bool IsBusylightSupported(ushort deviceId) => Has(deviceId);
        public bool IsGnHidStdHidSupported(ushort deviceId) => Has(deviceId);
        public bool GetBusylightStatus(ushort deviceId) => Find(deviceId)?.IsBusylightOn ?? false;
        public DeviceStatus SetRinger(ushort deviceId, bool ringer) => Write(deviceId, device => device.IsRinging = ringer);
        public DeviceStatus SetOffHook(ushort deviceId, bool offHook) => Write(deviceId, device => device.IsOffHook = offHook);
        public DeviceStatus SetMute(ushort deviceId, bool mute) => Write(deviceId, device => device.IsMuted = mute);
        public DeviceStatus SetBusylightStatus(ushort deviceId, bool on) => Write(deviceId, device => device.IsBusylightOn = on);

        public DeviceStatus GetHidWorkingState(ushort deviceId, out HidState state)
        {
            state = Find(deviceId)?.HidState ?? HidState.NOT_SUPPORTED;
            return Has(deviceId) ? DeviceStatus.Ok : DeviceStatus.DeviceUnknown;
        }

        public DeviceStatus SetHidWorkingState(ushort deviceId, HidState state)
        {
            if (Find(deviceId) is not { } device)
                return DeviceStatus.DeviceUnknown;
            device.HidState = state;
            return DeviceStatus.Ok;
        }

        public bool ConnectToJabraApplication(string guid, string softphoneName)
        {
            ConnectedSoftphone = softphoneName;
            return true;
        }

        public void DisconnectFromJabraApplication() => ConnectedSoftphone = null;

        public void SetSoftphoneReady(bool isReady) => IsSoftphoneReady = isReady;

        /// <summary>With one soft phone connected, it is the one in focus.</summary>
        public bool IsSoftphoneInFocus() => ConnectedSoftphone is not null;
    }
}
