/*
 * Loads the Jabra SDK device and integration services, keeps a wrapper for each connected device
 * whose VendorId matches, and turns that device's button input into the internal events the host
 * subscribes to. Initialization, translated button input and the ringer, hook, busy light and soft
 * phone ready requests are each enqueued as a Func<Task> on the AsyncQueue base, and
 * HandleQueuedObjectAsync awaits each one. Device add and remove, logging and focus callbacks run
 * directly in the SDK's event handlers. _knownDevices is shared by both paths: AddDevice and
 * RemoveDevice lock it, while queued work reads the ConcurrentDictionary without the lock. Each
 * JabraDeviceWrapper calls back into the Send methods, which raise the events. Dispose disconnects
 * the integration client, disposes the wrappers and detaches the SDK handlers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using JabraSDK;
using SolvaRia.Utils.Utils;


namespace SolvaRia.Headsets.Headsets
{
    public class JabraDeviceServiceWrapper : AsyncQueue<Func<Task>>
    {

        private static readonly NLog.Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

        /// <summary>
        /// Checks only that libjabra.dll is in the application folder and loads nothing;
        /// InitializeAsync handles a missing SDK separately through its FileNotFoundException
        /// catch.
        /// </summary>
        public static bool IsInstalled()
        {
            return File.Exists(Path.Combine(AssemblyUtils.ApplicationPath(), "libjabra.dll"));
        }

        /// <summary>
        /// Keyed by IDevice.DeviceId; translated button input is handled only for ids present here,
        /// so a device counts as known from AddDevice until RemoveDevice or Dispose.
        /// </summary>
        private readonly ConcurrentDictionary<int, JabraDeviceWrapper> _knownDevices = new();

        /// <summary>
        /// Recomputed from _knownDevices after each successful add or remove, inside the same lock.
        /// </summary>
        internal bool AnyDeviceConnected { get; private set; }


        internal event EventHandler HookOffPressed;
        internal event EventHandler HookOnPressed;
        internal event EventHandler RedialPressed;
        internal event EventHandler RejectCallPressed;
        internal event PolyHeadsetWrapper.PolyHeadsetDialPhoneNumberHandler DialPhoneNumber;
        internal event PolyHeadsetWrapper.PolyHeadsetDialPhoneNumberHandler DialDtmf;

        private bool _disposed;

        private IDeviceService _deviceService;

        /// <summary>
        /// Overwritten with IsInFocus once the integration client connects, then kept current by
        /// OnIntegrationService_FocusChanged.
        /// </summary>
        private bool _isSoftPhoneInFocus = true;

        /// <summary>
        /// The same id is passed to ConnectClient and DisconnectClient, so the disconnect in
        /// Dispose targets the connection made in InitializeAsync.
        /// </summary>
        private readonly Guid _guid = new("9383D20F-7DD7-4904-9C7B-FE34D774984D");

        /// <summary>
        /// The constructor returns before the SDK is touched; _deviceService stays null until the
        /// queued InitializeAsync has run, and SetRinger, SetHookState and SetBusyLightState calls
        /// made before then return without enqueuing anything.
        /// </summary>
        internal JabraDeviceServiceWrapper(string applicationName, Version applicationVersion) : base(50)
        {
            _deviceService = null;
            Enqueue(() => InitializeAsync(applicationName, applicationVersion));
        }


        private async Task InitializeAsync(string applicationName, Version applicationVersion)
        {
            try
            {
                // The inner catch logs any failure inside the lambda. Only exceptions that escape
                // it reach the outer catches, where a FileNotFoundException is logged at Info as a
                // missing SDK instead of as an error.
                await Task.Run(() =>
                {
                    try
                    {
                        var serviceFactory = new ServiceFactory();
                        serviceFactory.SetClientId("YOUR_JABRA_CLIENT_ID");

                        _deviceService = serviceFactory.CreateDeviceService();
                        _integrationService = serviceFactory.CreateIntegrationService();

                        Logger.Info($"Jabra SDK: {_deviceService.SdkVersion}");

                        // Dispose removes exactly these seven handlers, so a handler added here
                        // must also be removed there.
                        _deviceService.FirstScanDone += OnFirstScanDone;
                        _deviceService.DeviceRemoved += OnDeviceRemoved;
                        _deviceService.DeviceAdded += OnDeviceAdded;
                        _deviceService.RawButtonInput += OnRawButtonInput;
                        _deviceService.TranslatedButtonInput += OnTranslatedButtonInput;
                        _deviceService.LoggingInput += JabraLog;
                        _deviceService.DeviceLoggingInput += JabraDeviceLog;
                        _deviceService.LoggingConfiguration(Logging.Local, true);
                        _deviceService.SetStdHIDEventsFromJabraDevices(false);

                        try
                        {
                            // With no integration service the method returns here, yet device
                            // handling stays active because the device handlers were already
                            // attached; SetSoftPhoneReady then does nothing.
                            if (_integrationService is not { } localIntegrationService)
                            {
                                return;
                            }

                            Logger.Trace("Integration service: Connect client and set client state");

                            localIntegrationService.ConnectClient(_guid, applicationName, applicationVersion);

                            // The client starts as not ready and stays so until a queued
                            // SetIsSoftPhoneReadyAsync(true) changes it.
                            localIntegrationService.ClientState = ClientStateId.NotReadyForTelephony;
                            localIntegrationService.FocusChanged += OnIntegrationService_FocusChanged;

                            // The initial focus is read after FocusChanged is subscribed; the
                            // handler covers later changes.
                            _isSoftPhoneInFocus = localIntegrationService.IsInFocus;

                            Logger.Trace("Integration service: Connect client and set client state done");
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "Jabra integration service");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                });
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                Logger.Info(fileNotFoundException, "Jabra SDK not installed, Jabra headsets not supported");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Both SDK logging events pass their Data into JabraLog(string); null event args or null
        /// Data are dropped before that.
        /// </summary>
        private void JabraDeviceLog(object sender, DeviceLoggingEventArgs eventArgs)
        {
            try
            {
                if (eventArgs?.Data == null)
                {
                    return;
                }

                JabraLog(eventArgs.Data);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void JabraLog(object sender, LoggingEventArgs eventArgs)
        {
            try
            {
                if (eventArgs?.Data == null)
                {
                    return;
                }

                JabraLog(eventArgs.Data);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void JabraLog(string logMessage)
        {
            try
            {
                if (string.IsNullOrEmpty(logMessage))
                {
                    return;
                }

                // Checked before the substring searches, so with trace logging off no message is
                // scanned.
                if (!Logger.IsTraceEnabled)
                {
                    return;
                }

                if (logMessage.Contains("BATTERY_STATUS"))
                {
                    // battery logging is too noisy
                    return;
                }

                if (logMessage.Contains("Acoustic Logging"))
                {
                    // logging too verbose
                    return;
                }

                if (logMessage.Contains("Speech_Analysis"))
                {
                    // logging too verbose
                    return;
                }

                if (logMessage.Contains("Boom Position"))
                {
                    // logging too verbose
                    return;
                }


                // Cuts the message after the last '}', which keeps that brace and drops anything after it.
                // For "a{b}c" the logged text is "a{b}".
                var jsonEnd = logMessage.LastIndexOf('}');
                if (jsonEnd != -1)
                {
                    logMessage = logMessage.Remove(jsonEnd + 1);
                }

                Logger.Trace(logMessage ?? "");
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Reads focus back from the service rather than from the event; once Dispose has set
        /// _integrationService to null, the value falls back to false.
        /// </summary>
        private void OnIntegrationService_FocusChanged(object sender, EventArgs e)
        {
            try
            {
                _isSoftPhoneInFocus = _integrationService?.IsInFocus ?? false;
                Logger.Debug($"SoftPhone Focus changed. In focus: {_isSoftPhoneInFocus}");
            }
            catch (Exception)
            {
                // ignored
            }
        }


        /// <summary>
        /// A null device or any VendorId other than 0xB0E is rejected, so every other vendor's
        /// device is ignored by add, remove and the first scan.
        /// </summary>
        private static bool IsJabraDevice(IDevice device)
        {
            if (device == null)
            {
                return false;
            }

            return device.VendorId == 0xB0E;
        }

        /// <summary>
        /// Adds every matching device found by the first scan. A device reported again later
        /// through DeviceAdded is turned away by AddDevice's duplicate check.
        /// </summary>
        private void OnFirstScanDone(object sender, EventArgs eventArgs)
        {
            Logger.Debug("");
            if (_deviceService == null)
            {
                return;
            }

            foreach (var availableDevice in _deviceService.AvailableDevices)
            {
                if (!IsJabraDevice(availableDevice))
                {
                    Logger.Trace($"No Jabra device. Vendor ID: {availableDevice?.VendorId}, DeviceId: {availableDevice?.DeviceId}, Name: {availableDevice?.Name}");
                }
                else
                {
                    AddDevice(availableDevice);
                }
            }
        }

        private void OnDeviceAdded(object sender, DeviceAddedEventArgs eventArgs)
        {
            // A null Device fails IsJabraDevice, and the trace line uses null-conditional access,
            // so a null device is only logged.
            if (!IsJabraDevice(eventArgs.Device))
            {
                Logger.Trace($"No Jabra device. Vendor ID: {eventArgs.Device?.VendorId}, DeviceId: {eventArgs.Device?.DeviceId}, Name: {eventArgs.Device?.Name}");
                return;
            }

            AddDevice(eventArgs.Device);
        }

        private void OnDeviceRemoved(object sender, DeviceRemovedEventArgs eventArgs)
        {
            try
            {
                // Exceptions are swallowed so a failing removal never escapes into the SDK's event
                // callback.
                if (!IsJabraDevice(eventArgs.Device))
                {
                    return;
                }

                RemoveDevice(eventArgs.Device);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void AddDevice(IDevice device)
        {
            // The lock makes the duplicate check, the insert and the AnyDeviceConnected update one
            // step with respect to RemoveDevice. Because of the short-circuit, a
            // JabraDeviceWrapper, whose constructor may switch the device's HID working state, is
            // built only for a new DeviceId. Example: DeviceId 5 added by the first scan and again
            // by DeviceAdded logs "Already known" the second time and changes nothing.
            lock (_knownDevices)
            {
                try
                {
                    var deviceId = device.DeviceId;
                    if (_knownDevices.ContainsKey(deviceId) ||
                        !_knownDevices.TryAdd(deviceId, new JabraDeviceWrapper(this, device)))
                    {
                        Logger.Debug($"Already known DeviceId: {deviceId}, Name: {device.Name ?? string.Empty}, Product ID: {device.ProductId}, Serial: {device.ElectronicSerialNumber ?? string.Empty}");
                        return;
                    }

                    // Property reads for the log line get their own try, so a failing getter only
                    // falls back to a trace line and AnyDeviceConnected is still updated.
                    try
                    {
                        Logger.Info($"DeviceId: {deviceId}, Name: {device.Name ?? string.Empty}, Product ID: {device.ProductId}, Serial: {device.ElectronicSerialNumber ?? string.Empty}");
                    }
                    catch (Exception)
                    {
                        Logger.Trace($"Key: {deviceId}");
                    }

                    AnyDeviceConnected = !_knownDevices.IsEmpty;
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }
        }

        private void RemoveDevice(IDevice device)
        {
            lock (_knownDevices)
            {
                try
                {
                    var deviceId = device.DeviceId;
                    try
                    {
                        // Logged before the membership check, so removals of ids that were never
                        // added are logged too; those return without changing AnyDeviceConnected.
                        Logger.Info($"DeviceId: {deviceId}, Name: {device.Name ?? string.Empty}, Product ID: {device.ProductId}, Serial: {device.ElectronicSerialNumber ?? string.Empty}");
                    }
                    catch (Exception)
                    {
                        Logger.Trace($"Key: {deviceId}");
                    }

                    if (!_knownDevices.ContainsKey(deviceId))
                    {
                        return;
                    }

                    _knownDevices.TryRemove(deviceId, out _);

                    AnyDeviceConnected = !_knownDevices.IsEmpty;
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }
        }

        /// <summary>
        /// Raw input is only traced; translated input is what drives behaviour.
        /// </summary>
        private static void OnRawButtonInput(object sender, RawButtonInputEventArgs eventArgs)
        {
            Logger.Trace($"DeviceId: {eventArgs.DeviceId}, UsagePage: {eventArgs.UsagePage}, Usage: {eventArgs.Usage}, Value: {eventArgs.Value}");
        }

        private void OnTranslatedButtonInput(object sender, TranslatedButtonInputEventArgs eventArgs)
        {
            // The handling goes through the same queue as the ringer, hook and busy light requests
            // instead of running in the SDK callback.
            Enqueue(() => HandleOnTranslatedButtonInput(eventArgs));
        }

        private async Task HandleOnTranslatedButtonInput(TranslatedButtonInputEventArgs eventArgs)
        {
            await Task.Run(() =>
            {
                // Read without the lock; input from an id that was removed, or never added, is
                // traced and ignored.
                var knownDeviceFound = _knownDevices.TryGetValue(eventArgs.DeviceId, out var deviceWrapper);
                if (!knownDeviceFound)
                {
                    Logger.Trace($"Ignore event from unknown DeviceId: {eventArgs.DeviceId}");
                    return;
                }

                Logger.Trace($"DeviceId: {eventArgs.DeviceId}, ButtonId: {eventArgs.ButtonId}, Value: {eventArgs.Value}");

                deviceWrapper.OnButtonInput(eventArgs);
            });
        }

        /// <summary>
        /// Called by JabraDeviceWrapper during button handling, so these events are raised on the
        /// thread that runs the queued Task.Run work.
        /// </summary>
        internal void SendHardwareHookOffEvent()
        {
            HookOffPressed?.Invoke(this, EventArgs.Empty);
        }

        internal void SendHardwareHookOnEvent()
        {
            HookOnPressed?.Invoke(this, EventArgs.Empty);
        }

        internal void SendHardwareRedialEvent()
        {
            RedialPressed?.Invoke(this, EventArgs.Empty);
        }

        internal void SendHardwareRejectCallEvent()
        {
            RejectCallPressed?.Invoke(this, EventArgs.Empty);
        }

        internal void SendDialDtmfEvent(string dtmfString)
        {
            DialDtmf?.Invoke(dtmfString);
        }

        internal void SendDialPhoneNumberEvent(string phoneNumber)
        {
            DialPhoneNumber?.Invoke(phoneNumber);
        }

        internal void SetSoftPhoneReady(bool isSoftPhoneReady)
        {
            // Checked when the request is made and again in SetIsSoftPhoneReadyAsync, because
            // Dispose can set the field to null before the queued item runs.
            if (_integrationService == null)
            {
                return;
            }

            Enqueue(() => SetIsSoftPhoneReadyAsync(isSoftPhoneReady));
        }

        private IIntegrationService _integrationService;

        private async Task SetIsSoftPhoneReadyAsync(bool isSoftPhoneReady)
        {
            if (_integrationService == null)
            {
                return;
            }

            await Task.Run(() =>
            {
                _integrationService.ClientState = isSoftPhoneReady ? ClientStateId.ReadyForTelephony : ClientStateId.NotReadyForTelephony;
            });
        }


        internal void SetRinger(bool ringing)
        {
            if (_deviceService == null)
            {
                return;
            }

            Enqueue(() => SetRingerAsync(ringing));
        }

        private async Task SetRingerAsync(bool ringing)
        {
            await Task.Run(() =>
            {
                // Applied to every known device. Each wrapper ignores a value equal to its cached
                // state, so repeated calls do not reach the device.
                foreach (var deviceWrapper in _knownDevices.Values)
                {
                    deviceWrapper.SetRinger(ringing);
                }
            });
        }

        internal void SetHookState(bool hookState)
        {
            if (_deviceService == null)
            {
                return;
            }

            Enqueue(() => SetHookStateAsync(hookState));
        }

        private async Task SetHookStateAsync(bool hookState)
        {
            await Task.Run(() =>
            {
                foreach (var deviceWrapper in _knownDevices.Values)
                {
                    // Passing false for the acknowledge flag makes each wrapper send the hook
                    // state only when it differs from its cached IsOffHook.
                    deviceWrapper.SetHookState(hookState, isButtonInputAcknowledge: false);
                }
            });
        }

        internal void SetBusyLightState(bool busyLightState)
        {
            if (_deviceService == null)
            {
                return;
            }

            Enqueue(() => SetBusyLightStateAsync(busyLightState));
        }

        private async Task SetBusyLightStateAsync(bool busyLightState)
        {
            await Task.Run(() =>
            {
                foreach (var deviceWrapper in _knownDevices.Values)
                {
                    deviceWrapper.SetBusyLightState(busyLightState);
                }
            });
        }


        internal IEnumerable<ConnectedHeadset> GetConnectedHeadsets()
        {
            // Returns a new list built from the dictionary values, so later adds and removes do
            // not change a returned result; the product name is the one read in the wrapper's
            // constructor.
            var retVal = new List<ConnectedHeadset>();

            foreach (var deviceWrapper in _knownDevices.Values)
            {
                retVal.Add(new ConnectedHeadset { ManufacturerName = "Jabra", ProductName = deviceWrapper.Name });
            }
            
            return retVal;
        }


        protected override async Task HandleQueuedObjectAsync(Func<Task> queuedObject)
        {
            await queuedObject();
        }

        protected override void Dispose(bool disposing)
        {

            // The integration field is set to null before DisconnectClient, so queued ready-state
            // work and focus callbacks running afterwards see null. Wrappers are disposed before
            // the dictionary is cleared so that each one can release its device lock. Each phase
            // has its own try, so a failure in the first does not skip the second, and
            // base.Dispose runs even on a repeated call.
            if (!_disposed)
            {
                if (disposing)
                {
                    try
                    {
                        var integrationService = _integrationService;
                        _integrationService = null;
                        if (integrationService != null)
                        {
                            integrationService.FocusChanged -= OnIntegrationService_FocusChanged;
                            integrationService.DisconnectClient(_guid);
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    try
                    {
                        foreach (var jabraDeviceWrapper in _knownDevices.Values)
                        {
                            jabraDeviceWrapper.Dispose();
                        }

                        _knownDevices.Clear();

                        if (_deviceService != null)
                        {
                            _deviceService.FirstScanDone -= OnFirstScanDone;
                            _deviceService.DeviceAdded -= OnDeviceAdded;
                            _deviceService.DeviceRemoved -= OnDeviceRemoved;
                            _deviceService.RawButtonInput -= OnRawButtonInput;
                            _deviceService.TranslatedButtonInput -= OnTranslatedButtonInput;
                            _deviceService.LoggingInput -= JabraLog;
                            _deviceService.DeviceLoggingInput -= JabraDeviceLog;
                            _deviceService = null;
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }
    }
}
