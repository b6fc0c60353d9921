/*
 * Wraps one SDK device. On construction it sets the GN HID working state when the device reports
 * support and another usable state, and it reads the capability flags once. Translated button
 * input from JabraDeviceServiceWrapper becomes hook, reject, redial, DTMF and dial callbacks on
 * that service; keypad digits are sent one by one as DTMF while off hook and otherwise collected
 * into a dial string. SetRinger, SetHookState and SetBusyLightState take the device lock through
 * LockAcquire, update the cached flag, call the device, then let LockReleaseIfUnused unlock once
 * busy light, ringing and off hook are all false. The cached flags record what this wrapper last
 * set or saw and are not read back from the device.
 */
using System;
using JabraSDK;
using SolvaRia.Utils.Utils;


namespace SolvaRia.Headsets.Headsets
{
    class JabraDeviceWrapper : IDisposable
    {
        private static readonly NLog.Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

        private readonly IDevice _device;
        private JabraDeviceServiceWrapper _deviceService;
        internal string Name { get; } = string.Empty;

        /// <summary>
        /// True after a successful Lock() made through this wrapper; while it is set, LockAcquire
        /// returns true without calling Lock() again.
        /// </summary>
        private bool LockSet { get; set; }

        private int DeviceId { get; }
        private int ProductId { get; }
        private bool IsRinging { get; set; }
        private bool IsOffHook { get; set; }
        internal bool IsBusylightOn { get; private set; }
        internal bool IsHookStateSupported { get; private set; }
        internal bool IsSetBusylightSupported { get; private set; }
        internal bool IsSetRingerSupported { get; private set; }
        internal bool IsMicrophoneMuteSupported { get; private set; }
        internal bool IsUsbDevice { get; private set; }
        /// <summary>
        /// When true, every device call and all lock handling in this class are skipped.
        /// </summary>
        private bool IsDeviceRemoved { get; set; }

        /// <summary>
        /// Digits collected while on hook, with the time of the last key; ClearDtmfPatInput resets
        /// the time to DateTime.MinValue when it empties the string.
        /// </summary>
        private string _collectedDialString = string.Empty;
        private DateTime _lastKeyInputTimeStamp = DateTime.MinValue;

        internal JabraDeviceWrapper(JabraDeviceServiceWrapper deviceService, IDevice device)
        {
            this._device = device;
            this._deviceService = deviceService;

            // HID setup and property reading use separate try blocks, so a failure in the first
            // still lets the name, ids and capabilities be read. Capability flags that cannot be
            // read stay false.
            try
            {
                if (device.IsGnHidStdHidSupported == false)
                {
                    Logger.Trace($"{device.Name} GnHidStdHidSupported not supported");
                }
                else
                {
                    var workingState = device.GetHidWorkingState();
                    Logger.Debug($"{device.Name} HidWorkingState: {workingState}");
                    if (workingState != HidState.GN_HID && workingState != HidState.NOT_SUPPORTED)
                    {
                        Logger.Info($"Set device {device.Name} to use GN HID working state");
                        device.SetHidWorkingState(HidState.GN_HID);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            try
            {
                DeviceId = device.DeviceId;
                Name = device.Name;
                ProductId = device.ProductId;
                Logger.Info($"Name: {Name}, Device ID: {DeviceId}, Product ID: {ProductId}");

                try
                {
                    IsHookStateSupported = device.IsHookStateSupported;
                    IsSetRingerSupported = device.IsInBandRingerSupported || device.IsOutBandRingerSupported;
                    IsUsbDevice = device.DeviceConnectionType == DeviceConnectionType.Usb;
                    IsSetBusylightSupported = device.IsSetBusylightSupported;
                    IsMicrophoneMuteSupported = device.IsMicrophoneMuteSupported;

                    // Initial hook and ringing states are taken from the device only when the
                    // matching capability is reported; otherwise they start as false.
                    IsOffHook = IsHookStateSupported && device.IsOffHook;
                    IsRinging = IsSetRingerSupported && device.IsRinging;

                    Logger.Trace($"IsHookStateSupported: {IsHookStateSupported}");
                    Logger.Trace($"IsInBandRingerSupported: {device.IsInBandRingerSupported}");
                    Logger.Trace($"IsOutBandRingerSupported: {device.IsOutBandRingerSupported}");
                    Logger.Trace($"IsSetRingerSupported: {IsSetRingerSupported}");
                    Logger.Trace($"UseInBandRinger: {device.UseInBandRinger}");

                    Logger.Trace($"IsSetBusylightSupported: {IsSetBusylightSupported}");

                    Logger.Trace($"IsDongleDevice: {device.IsDongleDevice}");
                    Logger.Trace($"DeviceConnectionType: {device.DeviceConnectionType}");
                    Logger.Trace($"IsUsbDevice: {IsUsbDevice}");

                    var bluetoothDevices = device.GetPairedDevice();
                    foreach (var bluetoothDevice in bluetoothDevices)
                    {
                        Logger.Debug($"Paired with: {bluetoothDevice.Name}, {bluetoothDevice.IsConnected}");
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Get supported parameters");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        internal void OnButtonInput(TranslatedButtonInputEventArgs eventArgs)
        {
            // OffHook ignores a null Value and passes true or false on; digit, star, pound and
            // redial act only when Value is true, so releases are ignored. RejectCall and KeyClear
            // act whatever the Value.
            switch (eventArgs.ButtonId)
            {
                case ButtonId.OffHook:
                    if (eventArgs.Value == null)
                    {
                        return;
                    }

                    OnHookButtonPressed(eventArgs.Value.GetValueOrDefault());
                    break;

                case ButtonId.RejectCall:
                    _deviceService?.SendHardwareRejectCallEvent();
                    break;

                case ButtonId.Key0:
                case ButtonId.Key1:
                case ButtonId.Key2:
                case ButtonId.Key3:
                case ButtonId.Key4:
                case ButtonId.Key5:
                case ButtonId.Key6:
                case ButtonId.Key7:
                case ButtonId.Key8:
                case ButtonId.Key9:
                    if (eventArgs.Value is not true)
                    {
                        return;
                    }

                    // Relies on Key0 through Key9 having consecutive enum values: Key3 minus Key0
                    // is 3, and '0' + 3 gives '3'.
                    OnDtmfPadInput((char)('0' + eventArgs.ButtonId - ButtonId.Key0));
                    break;

                case ButtonId.KeyStar:
                    if (eventArgs.Value is not true)
                    {
                        return;
                    }

                    OnDtmfPadInput('*');
                    break;

                case ButtonId.KeyPound:
                    if (eventArgs.Value is not true)
                    {
                        return;
                    }

                    OnDtmfPadInput('#');
                    break;

                case ButtonId.KeyClear:
                    ClearDtmfPatInput();
                    break;

                case ButtonId.Redial:
                    if (eventArgs.Value is not true)
                    {
                        return;
                    }

                    _deviceService?.SendHardwareRedialEvent();
                    break;
            }
        }

        private void OnDtmfPadInput(char dtmfPadInput)
        {
            Logger.Info($"Input: {dtmfPadInput}");
            if (_deviceService == null)
            {
                return;
            }

            // Keypad input while ringing empties the collected string and is dropped.
            if (IsRinging)
            {
                ClearDtmfPatInput();
                return;
            }

            // Off hook, each key is sent at once as a one-character DTMF string; on hook it is
            // appended to the dial string. Example: "12" typed, then "3" after a 20 second pause:
            // the gap exceeds 15 seconds, so the buffer restarts and holds "3".
            if (IsOffHook)
            {
                var dtmfString = string.Empty;
                dtmfString = $"{dtmfString}{dtmfPadInput}";
                _deviceService.SendDialDtmfEvent(dtmfString);
            }
            else
            {
                var newTimeStamp = DateTime.Now;
                if (!string.IsNullOrEmpty(_collectedDialString))
                {
                    var timeSinceLastKeyInput = newTimeStamp - _lastKeyInputTimeStamp;
                    if (timeSinceLastKeyInput.TotalSeconds > 15)
                    {
                        Logger.Debug($"Clear cached dial string {_collectedDialString}, last received input is too old ({timeSinceLastKeyInput.TotalSeconds} seconds)");
                        ClearDtmfPatInput();
                    }
                }

                _collectedDialString = $"{_collectedDialString}{dtmfPadInput}";
                _lastKeyInputTimeStamp = newTimeStamp;
            }
        }

        private void ClearDtmfPatInput()
        {
            Logger.Trace("");
            _collectedDialString = string.Empty;
            _lastKeyInputTimeStamp = DateTime.MinValue;
        }

        internal void SetRinger(bool ringing)
        {
            try
            {
                // The cached IsRinging is updated before the device call; if that call throws, the
                // catch logs only the message and LockReleaseIfUnused is not reached.
                if (IsDeviceRemoved)
                {
                    return;
                }

                if (IsRinging == ringing)
                {
                    return;
                }

                if (!LockAcquire())
                {
                    Logger.Warn($"Could not lock device, could not set ringing state, device id {DeviceId}");
                    return;
                }

                IsRinging = ringing;
                Logger.Info($"{ringing}, device id {DeviceId}");
                _device.SetRinger(ringing);

                LockReleaseIfUnused();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
        }

        internal void SetHookState(bool hookState, bool isButtonInputAcknowledge)
        {
            try
            {
                if (IsDeviceRemoved)
                {
                    return;
                }

                // An acknowledge from a button press always goes through to the device, even
                // without a change; a request from the service goes through only when the state
                // differs. Example: hook-off pressed while IsOffHook is already true still sends
                // SetHookState(true) to the device.
                var isStateChange = hookState != IsOffHook;
                if (isButtonInputAcknowledge)
                {
                    Logger.Info($"Acknowledge JabraHookState --> {hookState}, device id {DeviceId}");
                }
                else if (isStateChange)
                {
                    Logger.Info($"JabraHookState --> {hookState}, device id {DeviceId}");
                }
                else
                {
                    return;
                }

                if (!LockAcquire())
                {
                    Logger.Warn($"Could not lock device, could not set hook state, device id {DeviceId}");
                    return;
                }

                IsOffHook = hookState;
                _device.SetHookState(hookState);

                try
                {
                    // After going off hook, a muted microphone is unmuted when the device supports
                    // muting; a failure here is logged without affecting the lock release that
                    // follows.
                    if (IsOffHook && IsMicrophoneMuteSupported && _device.IsMicrophoneMuted)
                    {
                        Logger.Info("Unmute microphone");
                        _device.SetMicrophoneMuted(false);
                    }
                }
                catch (Exception)
                {
                    Logger.Error("Could not read / set microphone mute state");
                }

                LockReleaseIfUnused();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
        }

        private void OnHookButtonPressed(bool hookState)
        {
            Logger.Info($"JabraHookState <-- {hookState}, device id {DeviceId}");
            // Compared before SetHookState updates IsOffHook; afterwards the two would always be
            // equal and no hook event would ever be raised.
            var stateChanged = hookState != IsOffHook;
            if (stateChanged)
            {
                Logger.Info($"JabraHookState changed: {IsOffHook} -> {hookState}, device id {DeviceId}");
            }

            SetHookState(hookState, isButtonInputAcknowledge: true);
            if (!stateChanged)
            {
                return;
            }

            if (hookState)
            {
                OnHookOffPressed();
            }
            else
            {
                OnHookOnPressed();
            }
        }

        private void OnHookOffPressed()
        {
            // While ringing, going off hook raises HookOff; otherwise it dials any digits
            // collected while on hook.
            if (IsRinging)
            {
                Logger.Info($"SendHardwareHookEvent: HookOff, device id {DeviceId}");
                _deviceService?.SendHardwareHookOffEvent();
                return;
            }

            SendDialString();
        }

        private void SendDialString()
        {
            if (string.IsNullOrEmpty(_collectedDialString))
            {
                return;
            }

            // The limit here is 30 seconds, against 15 between keys in OnDtmfPadInput. Example:
            // "123" with the last key 40 seconds ago is cleared and nothing is dialed. A dial that
            // is sent also clears the buffer.
            var timeDelta = DateTime.Now - _lastKeyInputTimeStamp;
            if (timeDelta.TotalSeconds > 30)
            {
                Logger.Debug($"Clear cached dial string {_collectedDialString}, last received input is too old ({timeDelta.TotalSeconds} seconds)");
                ClearDtmfPatInput();
                return;
            }

            _deviceService?.SendDialPhoneNumberEvent(_collectedDialString);
            ClearDtmfPatInput();
        }

        private void OnHookOnPressed()
        {
            // Going on hook while ringing raises nothing.
            if (IsRinging)
            {
                return;
            }

            Logger.Info($"SendHardwareHookEvent: HookOn, device id {DeviceId}");
            _deviceService?.SendHardwareHookOnEvent();
        }

        internal void SetBusyLightState(bool newBusyLightState)
        {
            try
            {
                // On devices without busy light support nothing is changed and IsBusylightOn stays
                // false, so the busy light never keeps the lock held.
                if (!IsSetBusylightSupported)
                {
                    return;
                }

                if (IsDeviceRemoved)
                {
                    return;
                }

                if (!LockAcquire())
                {
                    Logger.Warn($"Could not lock device, could not set busylight state, device id {DeviceId}");
                    return;
                }

                Logger.Info($"Set busylight state: {newBusyLightState}, device id {DeviceId}");
                IsBusylightOn = newBusyLightState;
                _device.SetBusylightState(newBusyLightState);

                LockReleaseIfUnused();
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.Message);
            }
        }

        private bool LockAcquire()
        {
            try
            {
                if (IsDeviceRemoved)
                {
                    return false;
                }

                // Repeat calls while the lock is held skip the device. The result of Lock()
                // becomes LockSet, while wasLocked and isLocked are only logged; an exception
                // returns false, and the callers then log a warning and skip their device call.
                if (LockSet)
                {
                    return true;
                }

                var wasLocked = _device.IsLocked;
                var lockAcquired = _device.Lock();
                var isLocked = _device.IsLocked;
                LockSet = lockAcquired;

                Logger.Info($"Lock device id {DeviceId}: {wasLocked} -> ({lockAcquired}) -> {isLocked}");
                return lockAcquired;
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, $"Could not lock device {DeviceId}.");
                return false;
            }
        }

        private void LockReleaseIfUnused()
        {
            try
            {
                if (IsDeviceRemoved)
                {
                    return;
                }

                if (!LockSet)
                {
                    return;
                }

                // The lock is kept while any of busy light, ringing or off hook is true. Example:
                // SetRinger(true) locks; SetRinger(false) while off hook keeps it; going on hook
                // then unlocks.
                if (IsBusylightOn || IsRinging || IsOffHook)
                {
                    return;
                }

                var wasLocked = _device.IsLocked;
                var lockReleased = _device.Unlock();
                var isLocked = _device.IsLocked;
                // Cleared whatever Unlock() returned, so the next LockAcquire calls Lock() again.
                LockSet = false;

                Logger.Info($"Unlock device id {DeviceId}: {wasLocked} -> ({lockReleased}) -> {isLocked}");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"Could not unlock device {DeviceId}");
            }
        }

        /// <summary>
        /// Clears the cached ringer, hook and busy light state and releases the lock. Clearing _deviceService
        /// stops any further events from being raised to the service.
        /// </summary>
        public void Dispose()
        {
            IsBusylightOn = false;
            IsRinging = false;
            IsOffHook = false;
            // The flags are cleared first so that the check in LockReleaseIfUnused passes and the
            // device is unlocked whenever LockSet is set.
            LockReleaseIfUnused();
            _deviceService = null;
        }
    }
}
