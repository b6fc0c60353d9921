/*
 * Wraps one native headset, camera or dongle, picked out by DeviceId, behind the IDevice,
 * IBluetoothAdapter, ISettings, IConfigurableButtonEvents and IFirmwareUpdate interfaces. Most
 * members cast DeviceId to ushort, call Helpers.NativeProvider and hand the returned DeviceStatus
 * to Helpers.CheckDeviceStatusForExceptions, so outcomes depend on that helper. Many capability
 * flags are plain properties with internal setters filled from elsewhere in the assembly, while
 * others query the native layer on every read. Native memory follows two patterns: a managed
 * struct is copied into an AllocHGlobal block that is freed after the call, or a native string or
 * struct is copied out and then released through a matching Free call. Native callbacks for link
 * quality and left-earbud status become .NET events raised on thread-pool tasks, and equality
 * rests on DeviceId alone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SolvaRia.Headsets;

namespace JabraSDK
{
    /// <summary>
    /// A Device class - a wrapper around the c++ implementation for devices.
    /// </summary>
    class Device : IDevice, IBluetoothAdapter, ISettings, IConfigurableButtonEvents, IFirmwareUpdate, IEquatable<Device>
    {
        /// <summary>
        /// The leftearbud status delegate instance.
        /// </summary>
        LeftEarbudFunc _leftEarbudStatusDelegate;
        /// <summary>
        /// The one delegate instance for link-quality callbacks, created in the constructor and
        /// passed on every registration; holding it in a field keeps it reachable for as long as
        /// the Device lives.
        /// </summary>
        readonly LinkQualityFunc _linkQualityFunc;

        /// <summary>
        /// holds inband ringer status.
        /// </summary>
        bool _useInBandRinger;
        /// <summary>
        /// Written by SetBusylightState and by the internal setter of IsBusylightOn; the
        /// IsBusylightOn getter asks the device instead of reading this field.
        /// </summary>
        bool _isBusylightOn;

        /// <summary>
        /// Shared output buffer for native string getters, which receive its Capacity (20) as the
        /// size limit. ElectronicSerialNumber and FirmwareVersion both write into it, so each read
        /// overwrites the previous text; the strings they return are copies made by ToString.
        /// </summary>
        public StringBuilder InputStringBuilder = new StringBuilder(20);

        /// <summary>
        /// DeviceId keeps its default of 0 until an internal setter assigns it, so members called
        /// before that address device id 0.
        /// </summary>
        public Device()
        {
            // The method group is converted to a delegate once here, so registration and
            // unregistration use the same object.
            _linkQualityFunc = LinkQualityEvent;
        }

        /// <summary>
        /// The event handler for all registered devices.
        /// </summary>
        public event EventHandler DeviceRemoved;
        /// <summary>
        /// Device Input Event delegate to register with the native c++ implementation.
        /// </summary>
        public event EventHandler<ButtonInputEventArgs> ButtonInput;

        public event EventHandler<BatteryChangeEventArgs> BatteryStatusChanged;

        public event EventHandler<StateChangeEventArgs> StateChanged;

        /// <summary>
        /// Private multicast delegate behind the public LeftEarbudStatus event;
        /// ProcessLeftEarBudStatusAsync reads it when the native callback fires.
        /// </summary>
        event EventHandler<LeftEarbudStatusEventArgs> LeftEarbudStatusInput;

        /// <summary>
        /// Event for Is the Headset Left Earbud docked or not.
        /// </summary>
        public event EventHandler<LeftEarbudStatusEventArgs> LeftEarbudStatus
        {
            // Each subscription adds the handler, builds a new delegate and registers it again
            // with the native layer, so the field always holds the most recently registered
            // delegate.
            add
            {
                LeftEarbudStatusInput += value;
                _leftEarbudStatusDelegate = LeftEarBudStatusEvent;
                Helpers.NativeProvider.RegisterLeftEarbudStatus((ushort)DeviceId, _leftEarbudStatusDelegate);
            }
            // Removing detaches only the managed handler; the native registration stays, and later
            // callbacks find a null handler and return.
            remove { LeftEarbudStatusInput -= value; }
        }

        /// <summary>
        /// Backing delegate for LinkQuality; the accessors below touch it only while holding
        /// lock(this).
        /// </summary>
        event EventHandler<LinkQualityEventArgs> _linkQualityInput;
        public event EventHandler<LinkQualityEventArgs> LinkQuality
        {
            add
            {
                // The lock serializes add and remove, so the emptiness check in remove and the
                // native registration calls see a consistent handler list.
                lock (this)
                {
                    _linkQualityInput += value;
                    // Registration is repeated on every add, always with the same _linkQualityFunc
                    // instance.
                    Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.RegisterLinkQualityHandler((ushort)DeviceId, _linkQualityFunc));
                }
            }
            remove
            {
                lock (this)
                {
                    _linkQualityInput -= value;

                    // Once the last handler is gone, null is registered so the native layer stops
                    // calling back; while any handler remains the callback stays registered.
                    if (_linkQualityInput == null)
                        Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.RegisterLinkQualityHandler((ushort)DeviceId, null));
                }
            }
        }
        /// <summary>
        /// Native callback for link quality. The handler is copied to a local first, so a
        /// concurrent remove cannot null it between the check and the call.
        /// </summary>
        void LinkQualityEvent(ushort deviceId, LinkQuality linkQuality)
        {
            var handler = _linkQualityInput;
            if(handler == null)
                return;

            // Handlers run on a thread-pool task so the native callback returns at once; the
            // sender passed is the boxed ushort device id, not this Device, and an exception
            // thrown by a handler is captured in the task rather than reaching the native caller.
            Task.Run(() => {
                handler(deviceId, new LinkQualityEventArgs() { LinkQuality = linkQuality });
            });
        }

        /// <summary>
        /// Is the device Lync Compliant ?
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual bool IsLyncCompliant => false;

        /// <summary>
        /// Is the device locked by some other application.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual bool IsLocked => Helpers.NativeProvider.IsLocked((ushort)DeviceId);

        /// <summary>
        /// Lock the device.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual bool Lock() => Helpers.NativeProvider.GetLock((ushort)DeviceId) == DeviceStatus.ReturnOk;

        /// <summary>
        /// Unlock the device.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual bool Unlock() => Helpers.NativeProvider.ReleaseLock((ushort)DeviceId) == DeviceStatus.ReturnOk;

        /// <summary>
        /// Get Firmware Error details - not supported for older Headsets.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual IFirmwareErrorDetails GetFirmwareErrorDetails() => null;

        /// <summary>
        /// Serial number - not supported for all headsets,
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual string SerialNumber { get { return string.Empty; } }

        /// <summary>
        /// Warranty kit End date is not supported in newer headsets
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual string GetWarrantyEndDate => string.Empty;

        /// <summary>
        /// Reboot Device
        /// </summary>
        public void RebootDevice()
        {
            // The reboot status goes to the check helper; nothing is returned to the caller.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.RebootDevice((ushort)DeviceId));
        }

        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        /// The device identifier.
        public virtual int DeviceId { get; internal set; }

        /// <summary>
        /// Gets the VariantType
        /// </summary>
        public virtual string VariantType { get; internal set; }

        /// <summary>
        /// Gets the electronic serial number.
        /// </summary>
        /// The electronic serial number.
        public virtual string ElectronicSerialNumber
        {
            get
            {
                // The native call writes the serial number into the shared buffer, limited to its
                // capacity of 20; trailing NUL characters are trimmed, and any status other than
                // ReturnOk yields an empty string.
                if (Helpers.NativeProvider.GetESN((ushort)DeviceId, InputStringBuilder, InputStringBuilder.Capacity) == DeviceStatus.ReturnOk)
                    return InputStringBuilder.ToString().TrimEnd('\0');
                return string.Empty;
            }
            // The setter discards its value, so the serial number is read fresh from the device on
            // every get.
            internal set { }
        }

        /// <summary>
        /// Gets the product identifier.
        /// </summary>
        /// The product identifier.
        public virtual int ProductId { get; internal set; }

        /// <summary>
        /// Gets the vendor identifier.
        /// </summary>
        /// The vendor identifier.
        public virtual int VendorId { get; internal set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// The name.
        public virtual string Name { get; internal set; }

        /// <summary>
        /// Gets the name of the audio device.
        /// </summary>
        /// The name of the audio device.
        public virtual string AudioDeviceName { get; internal set; }

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        /// The firmware version.
        public virtual string FirmwareVersion
        {
            get
            {
                // Same shared buffer as ElectronicSerialNumber, but trailing NUL characters are
                // not trimmed here.
                if (Helpers.NativeProvider.GetFirmwareVersion((ushort)DeviceId, InputStringBuilder, InputStringBuilder.Capacity) == DeviceStatus.ReturnOk)
                    return InputStringBuilder.ToString();

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the USB device path.
        /// </summary>
        /// The USB device path.
        public virtual string UsbDevicePath { get; internal set; }

        /// <summary>
        /// Gets the parent instance identifier.
        /// </summary>
        /// The parent instance identifier.
        public virtual string ParentInstanceId { get; internal set; }

        /// <summary>
        /// Gets the error status.
        /// </summary>
        /// The error status.
        public virtual ErrorStatus ErrorStatus { get; internal set; }

        /// <summary>
        /// Gets a value from device connection type that shows if the device is an USB or Bluetooth device.
        /// </summary>
        public virtual DeviceConnectionType DeviceConnectionType { get; internal set; }

        /// <summary>
        /// Null until an internal setter assigns a parent id.
        /// </summary>
        public virtual ushort? ParentDeviceID { get; internal set; }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        public virtual string GetErrorMessage()
        {
            // Translates the current ErrorStatus, which GetSettings and GetSettingDetails
            // overwrite, so after those calls the message describes their outcome; the native text
            // is read as ANSI.
            return Marshal.PtrToStringAnsi(Helpers.NativeProvider.GetErrorString(ErrorStatus));
        }

        /// <summary>
        /// Gets a value indicating whether the device has proprietary HID telephony interface.
        /// </summary>
        /// The device has proprietary HID telephony interface.
        public virtual bool HasProprietaryHidTelephonyInterface { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the device supports in band ringer.
        /// </summary>
        /// if the device is in band ringer is supported.
        public virtual bool IsInBandRingerSupported => Helpers.NativeProvider.IsRingerSupported((ushort)DeviceId);

        /// <summary>
        /// Gets a value indicating whether the device supports out band ringer.
        /// </summary>
        public virtual bool IsOutBandRingerSupported { get; internal set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use in band ringer.
        /// </summary>
        /// If the inband ringer be used.
        public virtual bool UseInBandRinger
        {
            get
            {
                // Returns the stored flag, not a device query.
                return _useInBandRinger;
            }
            set
            {
                // NotSupported is handed to the check helper before the field is touched, so the
                // new value is stored only if that helper returns normally.
                Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
                _useInBandRinger = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a device supports OffHook function e.g. in order to answer or reject a call.
        /// </summary>
        public virtual bool IsHookStateSupported => Helpers.NativeProvider.IsOffHookSupported((ushort)DeviceId);

        /// <summary>
        /// Gets a value indicating whether device microphone mute supported.
        /// </summary>
        public virtual bool IsMicrophoneMuteSupported => Helpers.NativeProvider.IsMuteSupported((ushort)DeviceId);


        /// <summary>
        /// Gets a value indicating whether call on hold is supported.
        /// </summary>
        public virtual bool IsCallOnHoldSupported => Helpers.NativeProvider.IsHoldSupported((ushort)DeviceId);

        /// <summary>
        /// Gets a value indicating whether caller id is supported.
        /// </summary>
        public virtual bool IsCallerIdSupported { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether device battery status is supported.
        /// </summary>
        /// if the status of the device battery is supported.
        public virtual bool IsBatteryStatusSupported
        {
            get
            {
                // Support is detected by actually reading the battery status: ReturnOk means
                // supported, and the native data is released at once since only the status
                // matters.
                var batteryStatus = false;
                try
                {
                    IntPtr ptr;
                    if (Helpers.NativeProvider.GetBatteryStatus((ushort)DeviceId, out ptr) == DeviceStatus.ReturnOk)
                    {
                        batteryStatus = true;
                        // Freed only on success, because only then did the call hand back data.
                        Helpers.NativeProvider.FreeBatteryStatus(ptr);
                    }
                }
                catch
                {
                }
                // Any other status, or any exception from the native calls, leaves the result
                // false.
                return batteryStatus;
            }
            // Assignments are discarded; support is probed on every read.
            internal set { }
        }

        /// <summary>
        /// Gets a value indicating whether line busy supported.
        /// </summary>
        public virtual bool IsLineBusySupported { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether device out of range supported.
        /// </summary>
        public virtual bool IsOutOfRangeSupported { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether device busy light set is supported.
        /// </summary>
        public virtual bool IsSetBusylightSupported => Helpers.NativeProvider.IsBusylightSupported((ushort)DeviceId);

        /// <summary>
        /// Gets a value indicating whether device message waiting supported.
        /// </summary>
        public virtual bool IsMessageWaitingSupported { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether device qd connection state supported.
        /// </summary>
        public virtual bool IsQdConnectionStateSupported { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether device jack connection state supported.
        /// </summary>
        public virtual bool IsJackConnectionStateSupported { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the device online link is supported.
        /// </summary>
        public virtual bool IsAudioLinkSupported => Helpers.NativeProvider.IsOnlineSupported((ushort)DeviceId);

        /// <summary>
        /// Gets a value indicating whether the audio link is open.
        /// </summary>
        public virtual bool IsAudioLinkOpen { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the device communication link is supported.
        /// </summary>
        public virtual bool IsCommunicationLinkSupported { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the communication link is open.
        /// </summary>
        public virtual bool IsCommunicationLinkOpen { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the device microphone is muted.
        /// </summary>
        /// If the device micphone is muted.
        public virtual bool IsMicrophoneMuted { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the device is ringing.
        /// </summary>
        public virtual bool IsRinging { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the device is in off hook state.
        /// </summary>
        public virtual bool IsOffHook { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the device is in hold mode.
        /// </summary>
        public virtual bool IsOnHold { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the device is in line busy mode.
        /// </summary>
        public virtual bool IsLineBusy { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the device is out of range.
        /// </summary>
        public virtual bool IsOutOfRange { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the device light is set to busy.
        /// </summary>
        public virtual bool IsBusylightOn
        {
            // Queries the device on each read; values stored by the setter or by SetBusylightState
            // are not consulted here.
            get { return Helpers.NativeProvider.GetBusylightStatus((ushort)DeviceId); }
            internal set { _isBusylightOn = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the headset is docked into the travel box.
        /// </summary>
        public virtual bool IsHeadsetDocked { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the headset qd connection is connected.
        /// </summary>
        public virtual bool IsHeadsetQdConnected { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the headset jack connection is connected.
        /// </summary>
        public virtual bool IsHeadsetJackConnected { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this instance is dongle device.
        /// </summary>
        /// The value is only relevant for bluetooth devices, as the dongle device
        /// is a bluetooth device that is hidden to the rest of the sdk.
        public virtual bool IsDongleDevice { get; internal set; }

        /// <summary>
        /// Gets the name of the dongle.
        /// </summary>
        /// The name of the dongle.
        public virtual string DongleName { get; internal set; }

        /// <summary>
        /// Gets the version of the jabra.
        /// </summary>
        /// The version of the jabra.
        public virtual string VersionNumber { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the device is in firmware update mode.
        /// </summary>
        public virtual bool IsInFirmwareUpdateMode { get; internal set; }

        /// <summary>
        /// Set device off hook state
        /// </summary>
        /// <param name="offHook"></param>
        public virtual void SetHookState(bool offHook)
        {
            // The off-hook request's status goes to the check helper; on success the IsOffHook
            // property is not updated by this method.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetOffHook((ushort)DeviceId, offHook));
        }

        /// <summary>
        /// Set device ready to receive audio
        /// </summary>
        /// <param name="linkOpen"></param>
        public virtual void SetAudioLinkState(bool linkOpen)
        {
            // Opens or closes the audio link natively; IsAudioLinkOpen is not changed here.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetOnline((ushort)DeviceId, linkOpen));
        }

        /// <summary>
        /// Set device ready to send and receive audio: not supported.
        /// </summary>
        /// <param name="linkOpen"></param>
        public virtual void SetCommunicationLinkState(bool linkOpen)
        {
            // linkOpen is ignored: NotSupported goes to the check helper whatever the argument.
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
        }

        /// <summary>
        /// Set device microphone muted.
        /// </summary>
        /// <param name="muted"></param>
        public virtual void SetMicrophoneMuted(bool muted)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetMute((ushort)DeviceId, muted));
        }

        /// <summary>
        /// Set device ringing.
        /// </summary>
        /// <param name="ringing"></param>
        public virtual void SetRinger(bool ringing)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetRinger((ushort)DeviceId, ringing));
        }

        /// <summary>
        /// Set device ringing with caller id - not supported.
        /// </summary>
        /// <param name="ringing"></param>
        /// <param name="callerId"></param>
        public virtual void SetRinger(bool ringing, string callerId)
        {
            // Both arguments are ignored; this overload and the two below report NotSupported
            // instead of calling the device.
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
        }

        /// <summary>
        /// Set ringing with options to disable the ringtone - not supported.
        /// </summary>
        /// <param name="ringing"></param>
        /// <param name="noRingTone"></param>
        public virtual void SetRinger(bool ringing, bool noRingTone)
        {
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
        }

        /// <summary>
        /// Set the name of the caller - not supported.
        /// </summary>
        /// <param name="callerId"></param>
        public virtual void SetCallerId(string callerId)
        {
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
        }

        /// <summary>
        /// Set the device call on held.
        /// </summary>
        /// <param name="onHold"></param>
        public virtual void SetCallOnHold(bool onHold)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetHold((ushort)DeviceId, onHold));
        }

        /// <summary>
        /// Set the message waiting state - not supported.
        /// </summary>
        /// <param name="msgWaiting"></param>
        public virtual void SetMessageWaiting(bool msgWaiting)
        {
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
        }

        /// <summary>
        /// Set the device busy light state.
        /// </summary>
        /// <param name="on"></param>
        public virtual void SetBusylightState(bool on)
        {
            // The status is captured before the flag is recorded, so the flag is updated whatever
            // the outcome.
            var status = Helpers.NativeProvider.SetBusylightStatus((ushort)DeviceId, on);
            _isBusylightOn = on;
            // NotSupported is accepted silently, so devices without a busylight do not reach the
            // check helper; every other status does.
            if (status != DeviceStatus.NotSupported)
                Helpers.CheckDeviceStatusForExceptions(status);
        }

        /// <summary>
        /// Gets the device battery status and if its charging or not.
        /// </summary>
        public virtual BatteryStatus GetBatteryStatus()
        {

            IntPtr cIStateData;
            // The native call fills an out pointer; its status is checked before the pointer is
            // handed to the extraction helper.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetBatteryStatus((ushort)DeviceId, out cIStateData));
            return Helpers.ExtractBatteryStatusFromNativePtr(cIStateData);
        }

        /// <summary>
        /// Gets the phone number.
        /// </summary>
        /// The phone number.
        public virtual string GetPhoneNumber(PhoneNumberId id)
        {
            // The id argument is ignored; if the check helper returns, an empty string is the
            // result.
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
            return string.Empty;
        }

        /// <summary>
        /// Selects the proprietary HID telephony interface.
        /// </summary>
        public virtual void SelectProprietaryHidTelephonyInterface()
        {
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
        }

        /// <summary>
        /// Gets the local manifest version.
        /// </summary>
        public virtual string GetLocalManifestVersion()
        {
            // Native-allocated text: copied as ANSI first, then released with FreeString; freeing
            // before copying would read released memory. An IntPtr.Zero result makes
            // PtrToStringAnsi return null.
            var native = Helpers.NativeProvider.GetLocalManifestVersion((ushort)DeviceId);
            var ret = Marshal.PtrToStringAnsi(native);
            Helpers.NativeProvider.FreeString(native);
            return ret;
        }

        /// <summary>
        /// Same copy-then-free pattern as GetLocalManifestVersion.
        /// </summary>
        public virtual string GetDeviceImageThumbnailPath()
        {
            var native = Helpers.NativeProvider.GetDeviceImageThumbnailPath((ushort)DeviceId);
            var ret = Marshal.PtrToStringAnsi(native);
            Helpers.NativeProvider.FreeString(native);
            return ret;
        }

        /// <summary>
        /// Same copy-then-free pattern as GetLocalManifestVersion.
        /// </summary>
        public virtual string GetDeviceImagePath()
        {
            var native = Helpers.NativeProvider.GetDeviceImagePath((ushort)DeviceId);
            var ret = Marshal.PtrToStringAnsi(native);
            Helpers.NativeProvider.FreeString(native);
            return ret;
        }

        /// <summary>
        /// Factories the reset.
        /// </summary>
        public virtual void FactoryReset()
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.FactoryReset((ushort)DeviceId));
        }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        public virtual List<ISetting> GetSettings()
        {
            // A local is used because a property cannot be passed by ref; it starts at NoError so
            // that value stands if the reader leaves it unchanged.
            var error = ErrorStatus.NoError;
            // A null guid is passed here, where GetSettingDetails passes a specific guid.
            var settings = DeviceSettings.ReadSettingsFromDevice((ushort)DeviceId, null, ref error);
            // ErrorStatus is overwritten on every call, which changes what GetErrorMessage
            // reports.
            ErrorStatus = error;
            return settings;
        }

        /// <summary>
        /// Sets list of given settings of the headset.
        /// </summary>
        /// <param name="settings"></param>
        public virtual DeviceStatus SetSettings(List<ISetting> settings)
        {
            // Unlike most writers here, the status is returned without going through the check
            // helper, so the caller must inspect it.
            return DeviceSettings.UpdateSettingsToDevice((ushort)DeviceId, settings);
        }

        /// <summary>
        /// Gets a value indicating whether [is factory reset supported].
        /// </summary>
        public virtual bool IsFactoryResetSupported => Helpers.NativeProvider.IsFactoryResetSupported((ushort)DeviceId);

        /// <summary>
        /// Connects the device.
        /// </summary>
        public virtual DeviceStatus ConnectDevice()
        {
            // The status is both checked and returned, so a caller sees it only when the helper
            // lets it through.
            var deviceStatus = Helpers.NativeProvider.ConnectBtDevice((ushort)DeviceId);
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        /// <summary>
        /// Connect device by BT address.
        /// </summary>
        /// <param name="bluetoothAddress"></param>
        public virtual DeviceStatus ConnectDevice(MacAddress bluetoothAddress)
        {
            // DeviceUnknown is the result for a null address; it then reaches the check helper
            // without any native call.
            var deviceStatus = DeviceStatus.DeviceUnknown;
            if (bluetoothAddress != null)
            {
                var pairedDevice = new JabraPairedDevice { DeviceBTAddr = bluetoothAddress.Address };
                // The managed struct is copied into an unmanaged block sized by Marshal.SizeOf;
                // false is passed because the fresh block holds no earlier struct to release.
                var pairingPtr = Marshal.AllocHGlobal(Marshal.SizeOf(pairedDevice));
                Marshal.StructureToPtr(pairedDevice, pairingPtr, false);
                deviceStatus = Helpers.NativeProvider.ConnectNewDevice((ushort)DeviceId, pairingPtr);
                // The block lives only for the duration of the native call and is freed before the
                // status is checked.
                Marshal.FreeHGlobal(pairingPtr);
            }
            // Checked after the free, so the block is released before the helper can raise
            // anything for a bad status.
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        /// <summary>
        /// Disconnects the device.
        /// </summary>
        public virtual DeviceStatus DisconnectDevice()
        {
            var deviceStatus = Helpers.NativeProvider.DisconnectBtDevice((ushort)DeviceId);
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        /// <summary>
        /// Gets a value indicating whether auto pairing is on or off of any pervious dongle which is connected on reboot.
        /// </summary>
        public virtual bool IsAutoPairing => Helpers.NativeProvider.GetAutoPairing((ushort)DeviceId);

        /// <summary>
        /// Sets whether a Bluetooth connection should be established automatically.(on or off of any pervious dongle which is connected on reboot)
        /// </summary>
        /// <param name="isAuto"></param>
        public virtual DeviceStatus SetAutoPairing(bool isAuto)
        {
            var deviceStatus = Helpers.NativeProvider.SetAutoPairing((ushort)DeviceId, isAuto);
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        /// <summary>
        /// Starts pairing process on device.
        /// </summary>
        public virtual DeviceStatus StartPairing()
        {
            var deviceStatus = Helpers.NativeProvider.SetBtPairing((ushort)DeviceId);
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        /// <summary>
        /// Method SearchForDevicesInPairingMode should be called once after successful call of StartPairing.
        /// This is for asking the device to send the paired already device details to the PC - should be asyncronous
        /// </summary>
        public virtual DeviceStatus SearchForDevicesInPairingMode()
        {
            var deviceStatus = Helpers.NativeProvider.SearchNewDevices((ushort)DeviceId);
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        /// <summary>
        /// Clears the paired device list on device.
        /// </summary>
        public virtual DeviceStatus ClearPairing()
        {
            var deviceStatus = Helpers.NativeProvider.ClearPairingList((ushort)DeviceId);
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        /// <summary>
        /// Gets the connected device bluetooth device id.
        /// </summary>
        public virtual string GetConnectedDeviceName
        {
            get
            {
                var native = Helpers.NativeProvider.GetConnectedBtDeviceName((ushort)DeviceId);
                var ret = Marshal.PtrToStringAnsi(native);
                Helpers.NativeProvider.FreeString(native);
                return ret;
            }
        }

        /// <summary>
        /// Gets a value indicating whether pairing list is supported.
        /// </summary>
        public virtual bool IsPairingListSupported => Helpers.NativeProvider.IsPairingListSupported((ushort)DeviceId);

        /// <summary>
        /// Gets the list of paired devices(already paired)
        /// </summary>
        public virtual List<IBluetoothDevice> GetPairedDevice()
        {
            // Reading and converting the pairing list is left to DeviceSettings; no status check
            // happens here.
            return DeviceSettings.GetPairingList((ushort)DeviceId);
        }

        /// <summary>
        /// Connects the paired device to the dongle by bluetooth address of the device
        /// </summary>
        /// <param name="bluetoothAddress">The bluetooth address.</param>
        public virtual DeviceStatus ConnectPairedDevice(MacAddress bluetoothAddress)
        {
            // Same marshalling pattern as ConnectDevice(MacAddress): a null address yields
            // DeviceUnknown without a native call.
            var deviceStatus = DeviceStatus.DeviceUnknown;
            if (bluetoothAddress != null)
            {
                var pairedDevice = new JabraPairedDevice { DeviceBTAddr = bluetoothAddress.Address };
                var pairingPtr = Marshal.AllocHGlobal(Marshal.SizeOf(pairedDevice));
                Marshal.StructureToPtr(pairedDevice, pairingPtr, false);
                deviceStatus = Helpers.NativeProvider.ConnectPairedDevice((ushort)DeviceId, pairingPtr);
                Marshal.FreeHGlobal(pairingPtr);
            }
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        /// <summary>
        /// Disconnect the paired device to the dongle by bluetooth address of the device.
        /// </summary>
        /// <param name="bluetoothAddress"></param>
        public virtual DeviceStatus DisconnectPairedDevice(MacAddress bluetoothAddress)
        {
            // Same marshalling pattern as ConnectDevice(MacAddress), calling the native disconnect
            // for the given address.
            var deviceStatus = DeviceStatus.DeviceUnknown;
            if (bluetoothAddress != null)
            {
                var pairedDevice = new JabraPairedDevice { DeviceBTAddr = bluetoothAddress.Address };
                var pairingPtr = Marshal.AllocHGlobal(Marshal.SizeOf(pairedDevice));
                Marshal.StructureToPtr(pairedDevice, pairingPtr, false);
                deviceStatus = Helpers.NativeProvider.DisConnectPairedDevice((ushort)DeviceId, pairingPtr);
                Marshal.FreeHGlobal(pairingPtr);
            }
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        /// <summary>
        /// Clears the paired device from the pairing list
        /// </summary>
        /// <param name="bluetoothAddress">The bluetooth address.</param>
        public virtual DeviceStatus ClearPairedDevice(MacAddress bluetoothAddress)
        {
            // Same marshalling pattern as ConnectDevice(MacAddress), removing one address from the
            // pairing list.
            var deviceStatus = DeviceStatus.DeviceUnknown;
            if (bluetoothAddress != null)
            {
                var pairedDevice = new JabraPairedDevice { DeviceBTAddr = bluetoothAddress.Address };
                var pairingPtr = Marshal.AllocHGlobal(Marshal.SizeOf(pairedDevice));
                Marshal.StructureToPtr(pairedDevice, pairingPtr, false);
                deviceStatus = Helpers.NativeProvider.ClearPairedDevice((ushort)DeviceId, pairingPtr);
                Marshal.FreeHGlobal(pairingPtr);
            }
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        /// <summary>
        /// Stops the pairing.
        /// </summary>
        public virtual DeviceStatus StopPairing()
        {
            var deviceStatus = Helpers.NativeProvider.StopBtPairing((ushort)DeviceId);
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        /// <summary>
        /// Gets list of all BT devices in pairing mode(paired and unpaired)
        /// </summary>
        /// <returns>List<IBluetoothDevice></returns>
        public virtual List<IBluetoothDevice> GetAllDevicesInPairingMode()
        {
            return DeviceSettings.GetAllDevicesInPairingMode((ushort)DeviceId);
        }

        /// <summary>
        /// Gets a value indicating whether button configuration is supported.
        /// </summary>
        public virtual bool IsButtonConfigurationSupported => Helpers.NativeProvider.IsRemoteMmiSupported((ushort)DeviceId);

        public virtual DeviceStatus SetConfigurableButtons(List<IConfigurableButton> configurableButtons)
        {
            // true asks the shared DeviceSettings routine to take focus for the listed buttons;
            // ResetConfigurableButtons passes false for the same list to clear it.
            var deviceStatus = DeviceSettings.UpdateOrClearButtonFocus((ushort)DeviceId, true, configurableButtons);
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        public virtual DeviceStatus ResetConfigurableButtons(List<IConfigurableButton> configurableButtons)
        {
            // Same routine as SetConfigurableButtons with the flag false.
            var deviceStatus = DeviceSettings.UpdateOrClearButtonFocus((ushort)DeviceId, false, configurableButtons);
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }
        /// <summary>
        /// Get a list of buttons which can be configurable,
        /// Each button has the button mode and the device setting which implements it
        /// </summary>
        public virtual List<IConfigurableButton> GetConfigurableButtons()
        {
            return DeviceSettings.ReadRemoteMmiSettings((ushort)DeviceId);
        }

        public virtual bool IsUploadRingtoneSupported => Helpers.NativeProvider.IsUploadRingtoneSupported((ushort)DeviceId);

        public virtual bool IsUploadImageSupported => Helpers.NativeProvider.IsUploadImageSupported((ushort)DeviceId);

        public virtual bool IsSetDateTimeSupported => Helpers.NativeProvider.IsSetDateTimeSupported((ushort)DeviceId);

        /// <summary>
        /// Returned straight from the native provider with no status check.
        /// </summary>
        public virtual IAudioFile GetAudioFileParametersForUpload()
        {
            return Helpers.NativeProvider.GetAudioFileParametersForUpload((ushort)DeviceId);
        }

        public virtual DeviceStatus UploadRingtone(string fileName)
        {
            // fileName is ignored; NotSupported is returned if the check helper returns.
            // UploadWavRingtone is the path that reaches the device.
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
            return DeviceStatus.NotSupported;
        }

        public virtual DeviceStatus UploadWavRingtone(string fileName)
        {
            var deviceStatus = Helpers.NativeProvider.UploadWavRingtone((ushort)DeviceId, fileName);
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        public virtual DeviceStatus UploadImage(string fileName)
        {
            var deviceStatus = Helpers.NativeProvider.UploadImage((ushort)DeviceId, fileName);
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        public virtual DeviceStatus SetWizardMode(WizardMode wizardMode)
        {
            // The enum's integer value is carried inside the IntPtr itself, not as an address: a
            // mode with value 2 travels as IntPtr 2.
            var deviceStatus = Helpers.NativeProvider.SetWizardMode((ushort)DeviceId, new IntPtr((int)wizardMode));
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        public virtual WizardMode GetWizardMode()
        {
            var wizardModeIntPtr = IntPtr.Zero;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetWizardMode((ushort)DeviceId, out wizardModeIntPtr));
            // The reverse of SetWizardMode: the out IntPtr holds the mode's value, read back with
            // ToInt32, so IntPtr 2 gives the mode with value 2.
            return (WizardMode)wizardModeIntPtr.ToInt32();
        }

        public virtual SecureConnectionMode GetSecureConnectionMode()
        {
            IntPtr pvalue;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetSecureConnectionMode((ushort)DeviceId, out pvalue));
            // Same value-in-IntPtr convention as GetWizardMode.
            return (SecureConnectionMode)pvalue.ToInt32();
        }

        public virtual DeviceStatus SetDateTime(DateTime dateTime)
        {
            // Fills the C tm convention: months count from 0 and years from 1900, so month 12
            // becomes 11; DayOfWeek already runs Sunday = 0 to Saturday = 6, so Saturday becomes
            // 6. Milliseconds are dropped and no time-zone conversion is applied.
            var time = new Timedate
            {
                mon = dateTime.Month - 1,
                mday = dateTime.Day,
                year = dateTime.Year - 1900,
                hour = dateTime.Hour,
                min = dateTime.Minute,
                sec = dateTime.Second,
                wday = Convert.ToInt32(dateTime.DayOfWeek),
            };
            // Marshal.SizeOf of the struct sizes the unmanaged block that receives the copy.
            var size = Marshal.SizeOf(time);
            var timePtr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(time, timePtr, false);

            var deviceStatus = Helpers.NativeProvider.SetDateTime((ushort)DeviceId, timePtr);
            // Freed before the check, so a failing status does not leave the block allocated.
            Marshal.FreeHGlobal(timePtr);
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }
        public virtual DeviceStatus SetTimestamp(DateTime dateTime)
        {
            // The Unix time from the helper is passed by value inside the IntPtr, like the wizard
            // mode, not as a pointer to memory.
            var timestamp = Helpers.ToUnixTime(dateTime);
            var timestampPtr = new IntPtr(timestamp);
            var deviceStatus = Helpers.NativeProvider.SetTimestamp((ushort)DeviceId, timestampPtr);
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        public virtual DateTime GetTimestamp()
        {
            var result = IntPtr.Zero;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetTimestamp((ushort)DeviceId, out result));
            // The out IntPtr carries the seconds value itself, narrowed to int before conversion
            // back to DateTime.
            return Helpers.FromUnixTime(result.ToInt32());
        }

        public virtual List<IFailedSetting> GetFailedSettings()
        {
            return DeviceSettings.GetFailedSettingNames((ushort)DeviceId);
        }

        public virtual bool IsFirmwareAvailableForUpdate(string authorizationKey)
        {
            // The authorization key is passed through unchanged to the native update check.
            DeviceStatus deviceStatus = Helpers.NativeProvider.CheckForFirmwareUpdate((ushort)DeviceId, authorizationKey);
            bool result = false;
            switch (deviceStatus)
            {
                // FirmwareUpToDate is an expected answer, not an error, so it leaves the result
                // false without reaching the check helper.
                case (DeviceStatus.FirmwareUpToDate):
                    break;
                case (DeviceStatus.FirmwareAvailable):
                    // Only FirmwareAvailable yields true.
                    result = true;
                    break;
                default:
                    // Any other status goes to the check helper; if the helper returns, the result
                    // stays false.
                    Helpers.CheckDeviceStatusForExceptions(deviceStatus);
                    break;
            }
            return result;
        }

        public virtual IFirmware GetLatestFirmware(string authorizationKey)
        {
            return DeviceSettings.GetLatestFirmware((ushort)DeviceId, authorizationKey);
        }

        public virtual List<IFirmware> GetAllFirmwares(string authorizationKey)
        {
            return DeviceSettings.GetAllFirmwares((ushort)DeviceId, authorizationKey);
        }

        public virtual string GetFirmwareFilePath(string version)
        {
            var native = Helpers.NativeProvider.GetFirmwareFilePath((ushort)DeviceId, version);
            var ret = Marshal.PtrToStringAnsi(native);
            Helpers.NativeProvider.FreeString(native);
            return ret;
        }

        public virtual DeviceStatus DownloadFirmware(string version, string authorizationKey)
        {
            var status = Helpers.NativeProvider.DownloadFirmware((ushort)DeviceId, version, authorizationKey);
            // ReturnAsync means the download continues after this call, so it is returned to the
            // caller instead of being checked.
            if (status != DeviceStatus.ReturnAsync)
                Helpers.CheckDeviceStatusForExceptions(status);

            return status;
        }

        public virtual DeviceStatus UpdateDevice(string filePath)
        {
            var status = Helpers.NativeProvider.UpdateFirmware((ushort)DeviceId, filePath);
            // A missing file or a missing updater application is returned for the caller to
            // handle; every other status goes to the check helper first.
            if (status != DeviceStatus.FileNotAccessible && status != DeviceStatus.FirmwareUpdaterApplicationNotAvailable)
                Helpers.CheckDeviceStatusForExceptions(status);

            return status;
        }

        public virtual DeviceStatus CancelUpdate()
        {
            var deviceStatus = Helpers.NativeProvider.CancelFirmwareDownload((ushort)DeviceId);
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        public virtual DeviceStatus DeviceLoggingConfiguration(bool enable)
        {
            var deviceStatus = Helpers.NativeProvider.ConfigureDeviceLogging((ushort)DeviceId, enable);
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return deviceStatus;
        }

        public virtual bool IsDeviceLogEnabled => Helpers.NativeProvider.IsDeviceLogEnabled((ushort)DeviceId);

        public virtual List<IElectronicSerialNumber> GetMultiESN()
        {
            return DeviceSettings.GetMultiESN((ushort)DeviceId);
        }

        public int GetCurrentLanguageCode
        {
            get
            {
                ushort languageCode = 0;
                // The native ushort code is widened to int for the property.
                Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetCurrentLanguageCode((ushort)DeviceId, out languageCode));
                return languageCode;
            }
        }

        public bool IsLeftEarbudStatusSupported => Helpers.NativeProvider.IsLeftEarbudStatusSupported((ushort)DeviceId);

        public bool GetLeftEarbudStatus => Helpers.NativeProvider.GetLeftEarbudStatus((ushort)DeviceId);

        /// <summary>
        /// Native callback for left-earbud status; it hands off to an async method so the native
        /// thread is not held by the handlers.
        /// </summary>
        void LeftEarBudStatusEvent(ushort deviceId, bool value)
        {
            ProcessLeftEarBudStatusAsync(deviceId, value);
        }

        /// <summary>
        /// async void: the caller gets nothing to await and learns of nothing that goes wrong
        /// inside.
        /// </summary>
        private async void ProcessLeftEarBudStatusAsync(ushort deviceId, bool value)
        {
            await Task.Run(() =>
            {
                // The ushort id is widened to int for the event arguments.
                var deviceID = (int)deviceId;
                // The handler is snapshotted so a concurrent remove cannot null it between the
                // check and the call.
                var handler = LeftEarbudStatusInput;
                if (handler == null)
                    return;
                // The inner Task.Run is not awaited, so the outer await finishes once the handler
                // is scheduled, not when it completes; the sender here is this Device, unlike
                // LinkQuality.
                Task.Run(() => {
                    handler(this, new LeftEarbudStatusEventArgs() { DeviceId = deviceID, Value = value });
                });
            });

        }


        public bool IsEqualizerSupported => Helpers.NativeProvider.IsEqualizerSupported((ushort)DeviceId);

        public bool IsEqualizerEnabled => Helpers.NativeProvider.IsEqualizerEnabled((ushort)DeviceId);

        public bool IsSettingProtectionEnabled => Helpers.NativeProvider.IsSettingProtectionEnabled((ushort)DeviceId);

        public DeviceStatus EnableEqualizer(bool value)
        {
            DeviceStatus status = Helpers.NativeProvider.EnableEqualizer((ushort)DeviceId, value);
            Helpers.CheckDeviceStatusForExceptions(status);
            return status;
        }

        /// <summary>
        /// bands is passed by reference, so DeviceSettings can report back the band count alongside
        /// the list.
        /// </summary>
        public List<IEqualizerBand> GetEqualizerParameters(ref int bands)
        {
            return DeviceSettings.GetEqualizerParameters((ushort)DeviceId, ref bands);
        }

        public DeviceStatus SetEqualizerParameters(float[] bands, int nbands)
        {
            // The array and its count are passed separately; the status is checked and returned.
            DeviceStatus status = DeviceSettings.SetEqualizerParameters((ushort)DeviceId, bands, nbands);
            Helpers.CheckDeviceStatusForExceptions(status);
            return status;
        }

        /// <summary>
        /// Get the details of the setting by  the guid.
        /// </summary>
        /// <param name="guid"></param>
        public virtual List<ISetting> GetSettingDetails(string guid)
        {
            var error = ErrorStatus.NoError;
            // Same as GetSettings but restricted to the given guid; ErrorStatus is overwritten in
            // the same way.
            var settings = DeviceSettings.ReadSettingsFromDevice((ushort)DeviceId, guid, ref error);
            ErrorStatus = error;
            return settings;
        }

        public virtual bool IsCertifiedForSkypeForBusiness => Helpers.NativeProvider.IsCertifiedForSkypeForBusiness((ushort)DeviceId);
        public virtual bool IsGnHidStdHidSupported => Helpers.NativeProvider.IsGnHidStdHidSupported((ushort)DeviceId);

        public HidState GetHidWorkingState()
        {
            HidState state;
            // The native call fills the out state, which is returned after the status check.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetHidWorkingState((ushort)DeviceId, out state));
            return state;
        }

        public DeviceStatus SetHidWorkingState(HidState state)
        {
            DeviceStatus status = Helpers.NativeProvider.SetHidWorkingState((ushort)DeviceId, state);
            Helpers.CheckDeviceStatusForExceptions(status);
            return status;
        }

        public bool IsFeatureSupported(DeviceFeature feature)
        {
            return Helpers.NativeProvider.IsFeatureSupported((ushort)DeviceId, feature);
        }

        public virtual bool IsFirmwareLockEnabled => Helpers.NativeProvider.IsFirmwareLockEnabled((ushort)DeviceId);

        public string GetNpsUrl(string appName, string appVersion)
        {
            // Same copy-then-free pattern as GetLocalManifestVersion, with the app name and
            // version passed through.
            IntPtr native = Helpers.NativeProvider.GetNpsUrl((ushort)DeviceId, appName, appVersion);
            string retString = Marshal.PtrToStringAnsi(native);
            Helpers.NativeProvider.FreeString(native);
            return retString;
        }

        public DeviceStatus ProductRegistration(ProductRegistrationInfo prodRegInfo)
        {
            // DeviceUnknown is returned when prodRegInfo is null, since the native call is then
            // skipped.
            var deviceStatus = DeviceStatus.DeviceUnknown;
            // Starts as IntPtr.Zero so the finally block can always free it; FreeHGlobal does
            // nothing for IntPtr.Zero.
            IntPtr registrationPointer = IntPtr.Zero;
            try
            {
                if (prodRegInfo != null)
                {
                    // The caller's personal details are copied into the native registration struct
                    // field by field.
                    var pairedDevice = new ProductRegistration
                    {
                        FirstName = prodRegInfo.FirstName,
                        LastName = prodRegInfo.LastName,
                        Email = prodRegInfo.Email,
                        Country = prodRegInfo.Country,
                        AppVersion = prodRegInfo.AppVersion,
                        OsName = prodRegInfo.OsName,
                        OsVersion = prodRegInfo.OsVersion,
                        Locale = prodRegInfo.Locale,
                        MarketingConsent = prodRegInfo.MarketingConsent,
                    };
                    registrationPointer = Marshal.AllocHGlobal(Marshal.SizeOf(pairedDevice));
                    // false: the fresh block holds no earlier struct to release before copying.
                    Marshal.StructureToPtr(pairedDevice, registrationPointer, false);
                    deviceStatus = Helpers.NativeProvider.ProductRegistration((ushort)DeviceId, registrationPointer);
                    // Whatever the check helper throws is swallowed by the empty catch below, so
                    // the caller sees only the returned status.
                    Helpers.CheckDeviceStatusForExceptions(deviceStatus);
                }
            }
            catch
            {

            }
            finally
            {
                // Runs on every path, including the null-input and exception cases.
                Marshal.FreeHGlobal(registrationPointer);
            }
            return deviceStatus;
        }

        public DeviceStatus DownloadFirmwareUpdater(string authorizationId)
        {
            // Same ReturnAsync handling as DownloadFirmware: an ongoing background download is
            // returned, not checked.
            DeviceStatus deviceStatus = Helpers.NativeProvider.DownloadFirmwareUpdater((ushort)DeviceId, authorizationId);
            if (deviceStatus != DeviceStatus.ReturnAsync)
                Helpers.CheckDeviceStatusForExceptions(deviceStatus);

            return deviceStatus;
        }

        public DeviceFeature[] GetSupportedFeatures()
        {
            // Null is returned when the native layer gives no array or a non-positive size.
            var features = (DeviceFeature[])null;
            int size;
            IntPtr actionPtr = Helpers.NativeProvider.GetSupportedFeatures((ushort) DeviceId, out size);
            if(actionPtr != IntPtr.Zero && size > 0)
            {
                features = new DeviceFeature[size];
                try
                {
                    var unpackedActionPtr = new int[size];
                    // The native block is read as size 32-bit ints and each is cast to
                    // DeviceFeature; with size 3 and values 5, 9, 12 the result holds those three
                    // values as features.
                    Marshal.Copy(actionPtr, unpackedActionPtr, 0, size);
                    for (int i = 0; i < unpackedActionPtr.Length; ++i)
                    {
                        features[i] = (DeviceFeature)unpackedActionPtr[i];
                    }
                }
                catch {
                }
                finally {
                    // The native array is released once it has been copied or the copy has failed.
                    Helpers.NativeProvider.FreeSupportedFeatures(actionPtr);
                }
            }
            return features;
        }

        public DeviceStatus RequestNoHangupToneNextTime()
        {
            DeviceStatus status = Helpers.NativeProvider.RequestNoHangupToneNextTime((ushort)DeviceId);
            Helpers.CheckDeviceStatusForExceptions(status);
            return status;
        }

        public int GetSupportedDeviceEvents()
        {
            // The event mask is returned as the raw int from the native layer, with no status
            // check.
            return Helpers.NativeProvider.GetSupportedDeviceEvents((ushort)DeviceId);
        }

        public DeviceStatus SetSubscribedDeviceEvents(int eventMask)
        {
            DeviceStatus status = Helpers.NativeProvider.SetSubscribedDeviceEvents((ushort)DeviceId, eventMask);
            Helpers.CheckDeviceStatusForExceptions(status);
            return status;
        }

        public List<IRemoteMmiv2Configuration> GetRemoteMmiv2Configurations()
        {
            return DeviceSettings.ReadRemoteMmiV2Settings((ushort)DeviceId);
        }

        public bool IsRemoteMmiv2InFocus(RemoteMmiType type)
        {
            bool focus;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.IsRemoteMmiv2InFocus((ushort)DeviceId, type, out focus));
            return focus;
        }

        public DeviceStatus GetRemoteMmiv2Focus(RemoteMmiType type, List<RemoteMmiInput> actions, RemoteMmiPriority priority)
        {
            // The actions are combined into one flag set: actions A and B give MMI_ACTION_NONE | A
            // | B. An empty list sends MMI_ACTION_NONE, and a null list throws from the foreach.
            var unpackActions = RemoteMmiInput.MMI_ACTION_NONE;
            foreach (var action in actions)
            {
                unpackActions |= action;
            }

            DeviceStatus status = Helpers.NativeProvider.GetRemoteMmiv2Focus((ushort)DeviceId, type, unpackActions, priority);
            Helpers.CheckDeviceStatusForExceptions(status);
            return status;
        }

        public DeviceStatus ReleaseRemoteMmiv2Focus(RemoteMmiType type)
        {
            DeviceStatus status = Helpers.NativeProvider.ReleaseRemoteMmiv2Focus((ushort)DeviceId, type);
            Helpers.CheckDeviceStatusForExceptions(status);
            return status;
        }

        public DeviceStatus SetRemoteMmiv2Action(RemoteMmiType type, RemoteMmiActionOutputInfo outputAction)
        {
            // The managed colour and sequence values are copied into the native struct before the
            // call.
            var action = new RemoteMmiActionOutput()
            {
                Red = outputAction.Red,
                Green = outputAction.Green,
                Blue = outputAction.Blue,
                Sequence = outputAction.Sequence
            };
            DeviceStatus status = Helpers.NativeProvider.SetRemoteMmiv2Action((ushort)DeviceId, type, action);
            Helpers.CheckDeviceStatusForExceptions(status);
            return status;
        }

        public DeviceStatus PlayRingtone(byte level, byte type)
        {
            DeviceStatus status = Helpers.NativeProvider.PlayRingtone((ushort)DeviceId, level, type);
            Helpers.CheckDeviceStatusForExceptions(status);
            return status;
        }

        public DeviceStatus WriteHIDCommand(ushort usagePage, ushort usage, bool value)
        {
            DeviceStatus status = Helpers.NativeProvider.WriteHIDCommand((ushort)DeviceId, usagePage, usage, value);
            Helpers.CheckDeviceStatusForExceptions(status);
            return status;
        }

        public INamedAsset GetNamedAsset(string name)
        {
            // Starts as IntPtr.Zero so the finally block has a defined value to release if the
            // native call throws.
            var nameAssets = IntPtr.Zero;
            var deviceStatus = DeviceStatus.DeviceUnknown;
            INamedAsset getNamedAsset = null;
            try
            {
                deviceStatus = Helpers.NativeProvider.GetNamedAsset((ushort)DeviceId, name, out nameAssets);
                // Only a non-null pointer with ReturnOk is decoded; otherwise the result stays
                // null and the status is checked after cleanup.
                if (nameAssets != IntPtr.Zero && deviceStatus == DeviceStatus.ReturnOk)
                {
                    var nameAsset = new NamedAsset();
                    var value = Marshal.PtrToStructure<CNamedAsset>(nameAssets);
                    // Native struct sizes give the stride between consecutive entries of the
                    // metadata and element arrays.
                    var sizeOfMetadata = Marshal.SizeOf<CAssetMetadata>();
                    var sizeOfElement = Marshal.SizeOf<CAssetElement>();
                    CAssetMetadata[] metadataArray = null;
                    CAssetElement[] elementArray = null;
                    // The dictionaries are created only for non-zero counts, so AssetMetaData or
                    // AssetElement stays unset when the asset has none.
                    if (value.MetadataCount > 0)
                    {
                        metadataArray = new CAssetMetadata[value.MetadataCount];
                        nameAsset.AssetMetaData = new Dictionary<string, string>();
                    }
                    if (value.ElementCount > 0)
                    {
                        elementArray = new CAssetElement[value.ElementCount];
                        nameAsset.AssetElement = new Dictionary<string, string>();
                    }
                    
                    for (int index1 = 0; index1 < value.MetadataCount; index1++)
                    {
                        // value.Metadata is a local copy of the pointer and is advanced by one
                        // struct size per entry: with a 16-byte struct, entry 3 is read at base +
                        // 32.
                        metadataArray[index1] = Marshal.PtrToStructure<CAssetMetadata>(value.Metadata);
                        var key = Marshal.PtrToStringAnsi(metadataArray[index1].Name);
                        var value1 = Marshal.PtrToStringAnsi(metadataArray[index1].Value);
                        // Dictionary.Add throws on a repeated name; the empty catch then leaves
                        // the result null, and because the status is ReturnOk the caller gets null
                        // without a reported error.
                        nameAsset.AssetMetaData.Add(key, value1);
                        // The address is advanced as Int32 in a 32-bit process and as Int64 in a
                        // 64-bit one, matching the pointer width.
                        value.Metadata = (Environment.Is64BitProcess == false) ? (IntPtr)((Int32)value.Metadata + sizeOfMetadata) : (IntPtr)((Int64)value.Metadata + sizeOfMetadata);
                    }
                    for (int index2 = 0; index2 < value.ElementCount; index2++)
                    {
                        elementArray[index2] = Marshal.PtrToStructure<CAssetElement>(value.Elements);
                        var url = Marshal.PtrToStringAnsi(elementArray[index2].Url);
                        var mime = Marshal.PtrToStringAnsi(elementArray[index2].Mime);
                        // Each element's URL becomes the key and its MIME type the value; a
                        // repeated URL throws as for metadata.
                        nameAsset.AssetElement.Add(url, mime);
                        value.Elements = (Environment.Is64BitProcess == false) ? (IntPtr)((Int32)value.Elements + sizeOfElement) : (IntPtr)((Int64)value.Elements + sizeOfElement);
                    }
                    getNamedAsset = nameAsset;
                }
            }
            catch
            {

            }    
            finally
            {
                // The native asset is released on every path, including when the native call never
                // returned a pointer.
                Helpers.NativeProvider.FreeAsset(nameAssets);
            }

            // The status is checked only after the native memory has been freed.
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return getNamedAsset;
        }

        public List<byte[]> GetPanics()
        {
            List<byte[]> panicList = new List<byte[]>();
            var getErrorList = IntPtr.Zero;
            try
            {
                // The native call returns a pointer to a list header holding a count and a pointer
                // to the entries.
                getErrorList = Helpers.NativeProvider.GetPanics((ushort)DeviceId);
                if (getErrorList != IntPtr.Zero)
                {
                    var value = Marshal.PtrToStructure<PanicListType>(getErrorList);
                    var listSize = Marshal.SizeOf<PanicListDevType>();
                    // EntriesNo is converted to int each loop; each entry is read at the current
                    // pointer, then the pointer moves one entry size forward, as in GetNamedAsset.
                    for (var i = 0; i < Convert.ToInt32(value.EntriesNo); i++)
                    {
                        var panicCode = Marshal.PtrToStructure<PanicListDevType>(value.PanicList);
                        // Only each entry's PanicCode byte array is kept.
                        panicList.Add(panicCode.PanicCode);
                        value.PanicList = (Environment.Is64BitProcess == false) ? (IntPtr)((Int32)value.PanicList + listSize) : (IntPtr)((Int64)value.PanicList + listSize);
                    }
                }
            }
            catch
            {

            }
            finally
            {
                // The list is released on every path, including when the native call returned
                // IntPtr.Zero.
                Helpers.NativeProvider.FreePanicListType(getErrorList);
            }
            return panicList;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a Device becomes null through as, so the typed overload
            // returns false.
            return Equals(obj as Device);
        }

        public bool Equals(Device other)
        {
            // Two Device objects with the same DeviceId are equal, whatever their other
            // properties.
            return other != null && DeviceId == other.DeviceId;
        }
        public override int GetHashCode()
        {
            // Equal DeviceIds give equal hashes, as Equals requires; the subtraction is only a
            // fixed offset.
            return DeviceId.GetHashCode() - 693647698;
        }

        public virtual DeviceStatus SetWhiteboardPosition(byte whiteboardNumber, WhiteboardPosition whiteboardPosition)
        {
            // The managed position is converted to the native form by a helper before the call.
            var result = Helpers.NativeProvider.SetWhiteboardPosition((ushort)DeviceId, whiteboardNumber, Helpers.WhiteboardPositionToNative(whiteboardPosition));
            Helpers.CheckDeviceStatusForExceptions(result);
            return result;
        }
        public virtual WhiteboardPosition GetWhiteboardPosition(byte whiteboardNumber)
        {
            // An empty native struct is copied into a fresh block so the native call has an
            // initialised buffer to fill.
            var whiteboardPositionSize = Marshal.SizeOf(new JabraWhiteboardPosition());
            var whiteboardPositionPointer = Marshal.AllocHGlobal(whiteboardPositionSize);
            Marshal.StructureToPtr(new JabraWhiteboardPosition(), whiteboardPositionPointer, false);
            try
            {
                Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetWhiteboardPosition((ushort)DeviceId, whiteboardNumber, whiteboardPositionPointer));
                // The position is read back from the block before the finally frees it.
                return Helpers.WhiteboardPositionFromNativePtr(whiteboardPositionPointer);
            }
            finally
            {
                // Freed on both success and failure, including when the check helper throws.
                Marshal.FreeHGlobal(whiteboardPositionPointer);
            }
        }
        public virtual PanAndTilt GetPanTilt()
        {
            // Both values arrive through out parameters and are returned only after the status
            // check.
            int pan, tilt;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetPanTilt((ushort)DeviceId, out pan, out tilt));
            return new PanAndTilt()
            {
                Pan = pan,
                Tilt = tilt
            };
        }
        public virtual DeviceStatus SetPanTilt(int pan, int tilt)
        {
            var result = Helpers.NativeProvider.SetPanTilt((ushort)DeviceId, pan, tilt);
            Helpers.CheckDeviceStatusForExceptions(result);
            return result;
        }
        public virtual PanAndTiltLimits GetPanTiltLimits()
        {
            // Each holder provides the pointer the native call fills; both are disposed when the
            // block ends, after their Obj values have been copied into the result.
            using (var panP = new PanTiltLimitsHolder())
            using (var tiltP = new PanTiltLimitsHolder())
            {
                Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetPanTiltLimits((ushort)DeviceId, panP.Ptr, tiltP.Ptr));
                return new PanAndTiltLimits()
                {
                    PanLimits = panP.Obj,
                    TiltLimits = tiltP.Obj,
                };
            }
        }
        public virtual DeviceStatus SetZoom(ushort zoomLevel)
        {
            var result = Helpers.NativeProvider.SetZoom((ushort)DeviceId, zoomLevel);
            Helpers.CheckDeviceStatusForExceptions(result);
            return result;
        }
        public virtual ushort GetZoom()
        {
            // Starts at 0; the native call overwrites it through the out parameter.
            ushort zoomLevel = 0;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetZoom((ushort)DeviceId, out zoomLevel));
            return zoomLevel;
        }
        public virtual ZoomLimits GetZoomLimits()
        {
            // Same allocate, initialise, read and free pattern as GetWhiteboardPosition.
            var zoomLimitsSize = Marshal.SizeOf(new JabraZoomLimits());
            var zoomLimitsPointer = Marshal.AllocHGlobal(zoomLimitsSize);
            Marshal.StructureToPtr(new JabraZoomLimits(), zoomLimitsPointer, false);
            try
            {
                Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetZoomLimits((ushort)DeviceId, zoomLimitsPointer));
                return Helpers.ZoomLimitsFromNativePtr(zoomLimitsPointer);
            }
            finally
            {
                Marshal.FreeHGlobal(zoomLimitsPointer);
            }
        }

        public void StorePTZPreset(PTZPresetSlot slot)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.StorePTZPreset((ushort)DeviceId, slot));
        }

        public void ApplyPTZPreset(PTZPresetSlot slot)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.ApplyPTZPreset((ushort)DeviceId, slot));
        }

        public void StoreColorControlPreset(ColorControlPresetSlot slot)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.StoreColorControlPreset((ushort)DeviceId, slot));
        }

        public void ApplyColorControlPreset(ColorControlPresetSlot slot)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.ApplyColorControlPreset((ushort)DeviceId, slot));
        }

        public void SetContrastLevel(int contrast)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetContrastLevel((ushort)DeviceId, contrast));
        }

        public void SetSharpnessLevel(int sharpness)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetSharpnessLevel((ushort)DeviceId, sharpness));
        }

        public void SetBrightnessLevel(int brightness)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetBrightnessLevel((ushort)DeviceId, brightness));
        }

        public void SetSaturationLevel(int saturation)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetSaturationLevel((ushort)DeviceId, saturation));
        }

        public void SetWhiteBalance(WhiteBalanceType wb)
        {
            // The value and its auto flag travel as two separate arguments.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetWhiteBalance((ushort)DeviceId, wb.WhiteBalance, wb.Auto));
        }

        public int GetContrastLevel()
        {
            int level;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetContrastLevel((ushort)DeviceId, out level));
            return level;
        }

        public int GetSharpnessLevel()
        {
            int level;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetSharpnessLevel((ushort)DeviceId, out level));
            return level;
        }

        public int GetBrightnessLevel()
        {
            int level;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetBrightnessLevel((ushort)DeviceId, out level));
            return level;
        }

        public int GetSaturationLevel()
        {
            int level;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetSaturationLevel((ushort)DeviceId, out level));
            return level;
        }

        public WhiteBalanceType GetWhiteBalance()
        {
            int wb;
            AutoWhiteBalance autowb;
            // Two out values are gathered back into one WhiteBalanceType.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetWhiteBalance((ushort)DeviceId, out wb, out autowb));
            return new WhiteBalanceType()
            {
                WhiteBalance = wb,
                Auto = autowb,
            };
        }

        public void SetRoomCapacity(int capacity)
        {
            // The int is narrowed to Int16; in an unchecked context 40000 becomes -25536 before
            // reaching the device.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetRoomCapacity((ushort)DeviceId, (Int16)capacity));
        }

        public int GetRoomCapacity()
        {
            Int16 capacity;
            // The native Int16 is widened to int for the caller.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetRoomCapacity((ushort)DeviceId, out capacity));
            return capacity;
        }

        public void SetRoomCapacityNotificationEnabled(bool enable)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetRoomCapacityNotificationEnabled((ushort)DeviceId, enable));
        }

        public bool GetRoomCapacityNotificationEnabled()
        {
            bool enabled;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetRoomCapacityNotificationEnabled((ushort)DeviceId, out enabled));
            return enabled;
        }

        public short GetPeopleCount()
        {
            short count;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetPeopleCount((ushort)DeviceId, out count));
            return count;
        }

        public short? GetPeopleCountReportInterval()
        {
            bool enabled;
            short interval_s;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetPeopleCountSettings((ushort)DeviceId, out enabled, out interval_s));
            // A disabled report interval becomes null, and the native interval value is then
            // ignored.
            return enabled ? (short?)interval_s : null;
        }

        public void SetPeopleCountReportInterval(short? interval_s)
        {
            // Null disables reporting and sends interval 0; a value enables it with that interval.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetPeopleCountSettings((ushort)DeviceId, interval_s.HasValue, interval_s.GetValueOrDefault()));
        }

        public void SetNotificationStyle(NotificationStyle style)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetNotificationStyle((ushort)DeviceId, style));
        }

        public NotificationStyle GetNotificationStyle()
        {
            NotificationStyle style;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetNotificationStyle((ushort)DeviceId, out style));
            return style;
        }

        public void SetNotificationUsage(NotificationUsage usage)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetNotificationUsage((ushort)DeviceId, usage));
        }

        public NotificationUsage GetNotificationUsage()
        {
            NotificationUsage usage;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetNotificationUsage((ushort)DeviceId, out usage));
            return usage;
        }

        public void SetIntelligentZoomLatency(int latency)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetIntelligentZoomLatency((ushort)DeviceId, latency));
        }

        public void SetIntelligentZoomLatency(IntelligentZoomLatency latency)
        {
            // The enum's integer value is sent through the int overload, so both paths reach the
            // same native call.
            SetIntelligentZoomLatency((int)latency);
        }

        public int GetIntelligentZoomLatency()
        {
            int latency;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetIntelligentZoomLatency((ushort)DeviceId, out latency));
            return latency;
        }

        public JabraConstants GetConstants()
        {
            // Returned straight from the native provider with no status check.
            return Helpers.NativeProvider.GetConstants((ushort)DeviceId);
        }

        public void DectPair(DectHeadset headset)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.DectPair((ushort)DeviceId, headset));
        }

        public void DectPairSecure()
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.DectPairSecure((ushort)DeviceId));
        }

        public UInt32 GetDectPairKey()
        {
            uint acCode;
            // The pair key arrives through the out parameter and is returned after the status
            // check.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetDectPairKey((ushort)DeviceId, out acCode));
            return acCode;
        }

        public void SetDectPairKey(UInt32 acCode)
        {

            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetDectPairKey((ushort)DeviceId, acCode));
        }


        public VideoMode GetVideoMode()
        {
            VideoMode mode;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetVideoMode((ushort)DeviceId, out mode));
            return mode;
        }

        public void SetVideoMode(VideoMode mode)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetVideoMode((ushort)DeviceId, mode));
        }

        public bool IsCameraStreaming()
        {
            bool active;
            // The native call fills the flag through the out parameter; the status is checked
            // first.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.IsCameraStreaming((ushort)DeviceId, out active));
            return active;
        }

        public StreamsActive IsVideoDeviceStreaming()
        {
            bool deviceIsStreaming;
            bool audioStremaingActive;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.IsVideoDeviceStreaming((ushort)DeviceId, out deviceIsStreaming, out audioStremaingActive));

            // Two out flags are gathered into one result: Video from the device's streaming flag,
            // Audio from the audio flag.
            return new StreamsActive()
            {
                Video = deviceIsStreaming,
                Audio = audioStremaingActive,
            };
        }

        public bool GetPictureInPicture()
        {
            bool on;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetPictureInPicture((ushort)DeviceId, out on));
            return on;
        }

        public void SetPictureInPicture(bool enable)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetPictureInPicture((ushort)DeviceId, enable));
        }

        public void ResetImageQualityControls()
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.ResetImageQualityControls((ushort)DeviceId));
        }

        public void NextIntelligentZoomMode()
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.NextIntelligentZoomMode((ushort)DeviceId));
        }

        public void ResetPanTiltZoom()
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.ResetPanTiltZoom((ushort)DeviceId));
        }
        public SensorRange[] GetSensorRegions()
        {
            SensorRange[] regions;
            // The native layer supplies the array through the out parameter; it is returned as
            // received after the status check.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetSensorRegions((ushort)DeviceId, out regions));
            return regions;
        }

        public UsbConnectionSpeed GetUSBState()
        {
            UsbConnectionSpeed state;
            // The USB speed arrives through the out parameter and is returned after the status
            // check.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetUSBState((ushort)DeviceId, out state));
            return state;
        }
    }
}
