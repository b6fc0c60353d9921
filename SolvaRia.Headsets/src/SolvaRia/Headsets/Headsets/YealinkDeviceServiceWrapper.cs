/*
 * Connects the Yealink USB SDK to the application. It creates the SDK's device and integration
 * services and keeps each accepted device in a concurrent dictionary of YealinkDeviceWrapper
 * objects, keyed by SDK DeviceId. SDK arrival and removal callbacks update that dictionary
 * directly. Button input and outgoing state changes (ringer, hook, busylight, softphone-ready) are
 * wrapped as Func<Task> and put on the inherited AsyncQueue, whose HandleQueuedObjectAsync awaits
 * each one. Device wrappers call back through the internal Send* methods, which raise this class's
 * events. If the SDK is missing or initialization throws, both service fields are null and the
 * Set* methods return without queuing anything.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SolvaRia.Utils.Utils;
using YealinkUsbSDK;

namespace SolvaRia.Headsets.Headsets;

/// <summary>
/// Class for handling Yealink devices.
/// </summary>
public class YealinkDeviceServiceWrapper : AsyncQueue<Func<Task>>, IDisposable
{
    // ReSharper disable once InconsistentNaming
    private static readonly NLog.Logger Logger = NLogConfigurator.GetLogger4CurrentClass(null);

    /// <summary>
    /// Check if the Yealink SDK is installed.
    /// </summary>
    /// <returns>True == the Yealink SDK is installed, else false.</returns>
    public static bool IsInstalled()
    {
        // Both the managed and the native SDK library must sit in the application directory; if
        // either is missing, the result is false.
        return File.Exists(Path.Combine(AssemblyUtils.ApplicationPath(), "YealinkUsbSDK.dll")) &&
               File.Exists(Path.Combine(AssemblyUtils.ApplicationPath(), "libyealinkusbsdk.dll"));
    }

    /// <summary>
    /// Stays null until Initialize succeeds, and goes back to null on an initialization failure or
    /// on disposal. The Set* methods check it before queuing work.
    /// </summary>
    private IDeviceService? _deviceService;
    private IIntegrationService? _integrationService;
    private bool _disposed;
    /// <summary>
    /// Holds the last ready state sent to the integration service. It starts false, matching the
    /// SetSoftphoneReady(false) call in Initialize, so only a change to true produces the next SDK
    /// call.
    /// </summary>
    private bool _isSoftPhoneReady;
    /// <summary>
    /// A concurrent collection is used because SDK callbacks add and remove entries while queued
    /// tasks enumerate Values on thread-pool threads.
    /// </summary>
    private readonly ConcurrentDictionary<int, YealinkDeviceWrapper> _knownDevices = new();
    private readonly string _guid = "YOUR_YEALINK_CONNECTER_CLIENT_GUID";
    /// <summary>
    /// Assumed true until Initialize asks the integration service. After that, only the
    /// focus-change event writes it.
    /// </summary>
    private bool _isSoftPhoneInFocus = true;

    /// <summary>
    /// These events are raised only through the Send* methods below, which the per-device wrappers
    /// call while handling button input.
    /// </summary>
    internal event EventHandler? HookOffPressed;

    internal event EventHandler? HookOnPressed;

    internal event EventHandler? RedialPressed;

    internal event EventHandler? RejectCallPressed;

    internal event PolyHeadsetWrapper.PolyHeadsetDialPhoneNumberHandler? DialPhoneNumber;

    internal event PolyHeadsetWrapper.PolyHeadsetDialPhoneNumberHandler? DialDtmf;

    /// <summary>
    /// Set to true in case there is an incoming call.
    /// </summary>
    internal bool IsRinging { get; private set; }

    /// <summary>
    /// Set to true in case at least one Yealink device is connected.
    /// </summary>
    internal bool AnyDeviceConnected { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    internal YealinkDeviceServiceWrapper(string applicationName) : base(50)
    {
        // A missing SDK assembly can surface when Initialize itself is compiled, before its own
        // try block runs. That is why a FileNotFoundException is also handled here.
        try
        {
            this.Initialize(applicationName);
        }
        catch (FileNotFoundException ex)
        {
            Logger.Info(ex, "Yealink SDK not installed, Yealink headsets not supported");
            this._integrationService = null;
            this._deviceService = null;
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
    }

    /// <summary>
    /// Initialize the Yealink device service.
    /// </summary>
    private void Initialize(string applicationName)
    {
        try
        {
            var serviceFactory = new ServiceFactory();
            serviceFactory.SetAppId("YOUR_YEALINK_APP_ID");
            this._deviceService = serviceFactory.CreateDeviceService();
            this._integrationService = serviceFactory.CreateIntegrationService();
            
            Logger.Info($"Yealink SDK: {this._deviceService.SdkVersion}");

            // The handlers are attached before the first scan can report devices; OnFirstScanDone
            // then enumerates whatever is already plugged in.
            this._deviceService.FirstScanDone += this.OnFirstScanDone;
            this._deviceService.DeviceRemoved += this.OnDeviceRemoved;
            this._deviceService.DeviceAdded += this.OnDeviceAdded;
            this._deviceService.RawButtonInput += this.OnRawButtonInput;
            this._deviceService.TranslatedButtonInput += this.OnTranslatedButtonInput;
            this._deviceService.SetStdHIDEventsFromYealinkDevices(false);
            this._deviceService.SoftPhoneFocusChangeInput += this.OnSoftPhoneFocusChangeInput;

            // The nested try keeps the device service usable when the connection to the connecter
            // fails; that failure is only logged.
            try
            {
                if (this._integrationService == null)
                    return;

                Logger.Trace("Integration service: Connect client and set client state");
                this._integrationService.ConnectToYealinkConnecter(this._guid, applicationName);
                // Reports "not ready" at startup, in line with the default of _isSoftPhoneReady,
                // so a later SetSoftPhoneReady(false) is filtered out as unchanged.
                this._integrationService.SetSoftphoneReady(false);
                this._isSoftPhoneInFocus =  this._integrationService.IsSoftphoneInFocus();
                Logger.Trace($"Softphone in focus: {this._isSoftPhoneInFocus}");
                Logger.Trace("Integration service: Connect client and set client state done");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Yealink integration service");
            }
        }
        catch (FileNotFoundException ex)
        {
            Logger.Info(ex, "Yealink SDK not installed, Yealink headsets not supported");
            this._integrationService = null;
            this._deviceService = null;
        }
        catch (Exception ex)
        {
            // Any other failure clears both services, so the rest of the class behaves as if the
            // SDK were absent.
            Logger.Error(ex);
            this._integrationService = null;
            this._deviceService = null;
        }
    }

    private void OnSoftPhoneFocusChangeInput(object? sender, SoftPhoneFocusChangeEventArgs e)
    {
        this._isSoftPhoneInFocus = e.FocusChange;
        Logger.Trace($"Softphone in focus changed: {this._isSoftPhoneInFocus}");
    }
    
    /// <summary>
    /// Implements <see cref="IDisposable"/>.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // The guard makes the SDK teardown run once. base.Dispose is still called on every
        // Dispose.
        if (this._disposed == false)
        {
            if (disposing)
            {
                try
                {
                    // The field is cleared before disconnecting. A queued SetSoftPhoneReadyAsync
                    // that reads it afterwards sees null and does nothing.
                    var integrationService = this._integrationService;
                    this._integrationService = null;
                    if (integrationService != null)
                        integrationService.DisconnectFromYealinkConnecter();
                }
                catch (Exception e)
                {
                }

                try
                {
                    // Without a device service there is nothing to detach or uninitialize.
                    if (this._deviceService != null)
                    {
                        this._deviceService.FirstScanDone -= this.OnFirstScanDone;
                        this._deviceService.DeviceAdded -= this.OnDeviceAdded;
                        this._deviceService.DeviceRemoved -= this.OnDeviceRemoved;
                        this._deviceService.RawButtonInput -= this.OnRawButtonInput;
                        this._deviceService.TranslatedButtonInput -= this.OnTranslatedButtonInput;
                        this._deviceService.SoftPhoneFocusChangeInput -= this.OnSoftPhoneFocusChangeInput;
                        this._deviceService.Uninitialize();
                        this._deviceService = null;
                    }
                }
                catch (Exception e)
                {
                }
            }

            this._disposed = true;
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Scan for connected USB devices after plugging.
    /// </summary>
    private void OnFirstScanDone(object? sender, EventArgs eventArgs)
    {
        Logger.Trace("Enumerate devices");
        try
        {
            // Can be null here if initialization failed after the handler was attached.
            if (this._deviceService == null)
                return;
            // Devices present at the first scan take the same AddDevice path as hot-plugged ones,
            // so a device also reported by DeviceAdded is rejected by its ID.
            var devices = this._deviceService.GetAllAvailableDevices();
            foreach (var device in devices)
            {
                this.AddDevice(device);
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
        Logger.Trace("Done");
    }

    /// <summary>
    /// Handle the DeviceAdded event.
    /// </summary>
    private void OnDeviceAdded(object? sender, DeviceAddedEventArgs eventArgs)
    {
        this.AddDevice(eventArgs.Device);
    }

    private void AddDevice(IDevice? device)
    {
        try
        {
            if (device == null)
                return;
            
            var deviceId = device.DeviceId;
            // If reading ProductId or Name throws, the error is logged and the flow continues; the
            // wrapper's IsValid check then decides.
            try
            {
                var productId = device.ProductId;
                var name = device.Name;
                // Only a device with both product ID 0 and an empty name is dropped here. A device
                // with product ID 0 and a non-empty name passes this check but is rejected by
                // IsValid, which requires a non-zero product ID.
                if (productId == 0 && string.IsNullOrEmpty(name))
                {
                    Logger.Trace($"Ignore device with DeviceId {deviceId}, Name: {name}, Product ID: {productId}");
                    return;
                }
                
                Logger.Info($"DeviceId: {deviceId}, Name: {name}, Product ID: {productId}");
            }
            catch (Exception e)
            {
                Logger.Error(e, $"Key: {deviceId}");
            }
    
            // Checked before building a wrapper, because the wrapper constructor talks to the
            // device and may switch its HID working state.
            if (this._knownDevices.ContainsKey(deviceId))
            {
                Logger.Trace($"Device already known, ignore: {deviceId}");
                return;
            }

            var knownDevice = new YealinkDeviceWrapper(device, this);
            if (knownDevice.IsValid() == false)
            {
                Logger.Trace($"Device not valid, ignore: {deviceId}");
                return;
            }
            
            // If another callback added the same ID in the meantime, TryAdd returns false and this
            // wrapper is discarded. The flag is recomputed from the dictionary either way.
            this._knownDevices.TryAdd(deviceId, knownDevice);
            this.AnyDeviceConnected = this._knownDevices.IsEmpty == false;
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
    }

    /// <summary>
    /// Handle the DeviceRemoved event.
    /// </summary>
    private void OnDeviceRemoved(object? sender, DeviceRemovedEventArgs eventArgs)
    {
        Logger.Trace("");
        try
        {
            var deviceId = eventArgs.DeviceId;
            Logger.Trace($"DeviceId: {eventArgs.DeviceId}");
            // Removal events for devices that were ignored or never added end here.
            if (!this._knownDevices.ContainsKey(deviceId))
                return;
            
            // TryRemove can still fail if a concurrent removal took the entry after the
            // ContainsKey check.
            if (this._knownDevices.TryRemove(deviceId, out var device) == false)
                return;
            
            Logger.Info($"DeviceId: {eventArgs.DeviceId}, Name: {device.Name}");
            this.AnyDeviceConnected = this._knownDevices.IsEmpty == false;
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
    }

    /// <summary>
    /// Get a list of connected headsets.
    /// </summary>
    /// <returns>List of connected headsets.</returns>
    internal IEnumerable<ConnectedHeadset> GetConnectedHeadsets()
    {
        // ConcurrentDictionary.Values returns a snapshot, so devices added or removed during the
        // loop do not affect this list.
        var result = new List<ConnectedHeadset>();
        foreach (var device in this._knownDevices.Values)
        {
            result.Add(new ConnectedHeadset
            {
                ManufacturerName = "Yealink",
                ProductName = device.Name,
            });
        }

        return result;
    }

    /// <summary>
    /// Handle button input from all connected Yealink devices.
    /// </summary>
    private void OnRawButtonInput(object? sender, RawButtonInputEventArgs eventArgs)
    {
        // Raw input is only logged; button handling uses the translated event.
        Logger.Trace($"DeviceId: {eventArgs.DeviceId}, UsagePage: {eventArgs.UsagePage}, Usage: {eventArgs.Usage}, Value: {eventArgs.Value}");
    }

    /// <summary>
    /// Handle button input from all connected Yealink devices.
    /// </summary>
    private void OnTranslatedButtonInput(object? sender, TranslatedButtonInputEventArgs eventArgs)
    {
        // The SDK callback only queues the work, so it returns at once; sender and eventArgs are
        // captured for later processing.
        this.Enqueue(() => this.HandleOnTranslatedButtonInputAsync(sender, eventArgs));
    }

    private async Task HandleOnTranslatedButtonInputAsync(object? sender, TranslatedButtonInputEventArgs eventArgs)
    {
        await Task.Run(() =>
        {
            // Input from a device that was ignored or has since been removed is dropped.
            if (this._knownDevices.TryGetValue(eventArgs.DeviceId, out var device) == false)
            {
                Logger.Trace($"Ignore event from DeviceId: {eventArgs.DeviceId}");
                return;
            }
            
            Logger.Trace($"DeviceId: {eventArgs.DeviceId}, ButtonId: {eventArgs.ButtonId}, Value: {eventArgs.Value}");
            // The wrapper may call back into the Send* methods, so event subscribers run on this
            // thread-pool thread.
            device.OnButtonInput(eventArgs);
        });
    }

    internal void SendHardwareHookOffEvent()
    {
        this.HookOffPressed?.Invoke(this, EventArgs.Empty);
    }

    internal void SendHardwareHookOnEvent()
    {
        this.HookOnPressed?.Invoke(this, EventArgs.Empty);
    }

    internal void SendHardwareRedialEvent()
    {
        this.RedialPressed?.Invoke(this, EventArgs.Empty);
    }

    internal void SendHardwareRejectCallEvent()
    {
        this.RejectCallPressed?.Invoke(this, EventArgs.Empty);
    }

    internal void SendDialDtmfEvent(string dtmfString)
    {
        this.DialDtmf?.Invoke(dtmfString);
    }

    internal void SendDialPhoneNumberEvent(string phoneNumber)
    {
        this.DialPhoneNumber?.Invoke(phoneNumber);
    }

    /// <summary>
    /// Notify Yealink headset about the incoming call.
    /// </summary>
    /// <param name="ringing">Set to true in case there is an incoming call.</param>
    /// <param name="number">The calling number.</param>
    /// <param name="name">The calling name.</param>
    internal void SetRinger(bool ringing, string number, string name)
    {
        // IsRinging is updated at once on the caller's thread, before the queued device update
        // runs, so readers see the requested state immediately.
        if (this._deviceService == null)
            return;

        this.IsRinging = ringing;
        this.Enqueue(() => this.SetRingerAsync(ringing, number, name));
    }

    /// <summary>
    /// Notify Yealink headset about the incoming call.
    /// </summary>
    /// <param name="ringing">Set to true in case there is an incoming call.</param>
    /// <param name="number">The calling number.</param>
    /// <param name="name">The calling name.</param>
    private async Task SetRingerAsync(bool ringing, string number, string name)
    {
        await Task.Run(() =>
        {
            if (this._deviceService == null)
                return;
            // Only USB devices that reported ring support are updated. Each wrapper skips the call
            // when ringing, number and name are all unchanged.
            foreach (var device in this._knownDevices.Values)
            {
                if (device.IsUsbDevice == false)
                    continue;
                if (device.IsSetRingerSupported == false)
                    continue;
                device.SetRinger(ringing, number, name);
            }
        });
    }

    /// <summary>
    /// Notify Yealink device about the hook state.
    /// </summary>
    /// <param name="hookState">True in case the call is picked up or offhook.</param>
    /// <param name="number">The calling number.</param>
    /// <param name="name">The calling name.</param>
    internal void SetHookState(bool hookState, string number, string name)
    {
        if (this._deviceService == null)
            return;
        
        this.Enqueue(() => this.SetHookStateAsync(hookState, number, name));
    }

    private async Task SetHookStateAsync(bool hookState, string number, string name)
    {
        await Task.Run(() =>
        {
            if (this._deviceService == null)
                return;
            foreach (var device in this._knownDevices.Values)
            {
                if (device.IsUsbDevice == false)
                    continue;
                if(device.IsHookStateSupported == false)
                    continue;
                // Passing false for the acknowledge flag lets the wrapper skip devices whose hook
                // state, name and number are already current.
                device.SetHookState(hookState, false, number, name);
            }
        });
    }

    /// <summary>
    /// Notify Yealink headset about the busylight state.
    /// </summary>
    /// <param name="busyLightOn">True in case the light should be on, else false.</param>
    internal void SetBusyLightState(bool busyLightOn)
    {
        if (this._deviceService == null)
            return;
        
        this.Enqueue(() => this.SetBusyLightStateAsync(busyLightOn));
    }

    /// <summary>
    /// Notify Yealink headset about the busylight state.
    /// </summary>
    /// <param name="busyLightOn">True in case the light should be on, else false.</param>
    private async Task SetBusyLightStateAsync(bool busyLightOn)
    {
        await Task.Run(() =>
        {
            if (this._deviceService == null)
                return;
            foreach (var device in this._knownDevices.Values)
            {
                if (device.IsUsbDevice == false)
                    continue;
                // The wrapper checks busylight support again with its own cached flag before
                // calling the SDK.
                if (device.IsSetBusyLightSupported == false)
                    continue;
                device.SetBusyLight(busyLightOn);
            }
        });
    }

    internal void SetSoftPhoneReady(bool isReady)
    {
        // This check only avoids queuing work. The queued task reads the field again, since
        // Dispose may clear it before the task runs.
        if (this._integrationService == null)
            return;
        
        this.Enqueue(() => this.SetSoftPhoneReadyAsync(isReady));
    }
    
    private async Task SetSoftPhoneReadyAsync(bool isReady)
    {
        await Task.Run(() =>
        {
            try
            {
                var integrationService = this._integrationService;
                if (integrationService == null) 
                    return;

                // Repeated calls with the same value are filtered out. For example, true, true,
                // false sends true once and then false.
                if (this._isSoftPhoneReady == isReady)
                    return;
                
                // The cache is updated before the SDK call. If that call throws, the new value is
                // still recorded, so a repeat of the same value is skipped.
                this._isSoftPhoneReady = isReady;
                Logger.Trace($"Integration service: Set softphone ready: {isReady}");
                integrationService.SetSoftphoneReady(isReady);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Yealink integration service");
            }
        });
    }
    
    protected override async Task HandleQueuedObjectAsync(Func<Task> queuedObject)
    {
        // Invoking the queued factory starts the operation; the await completes when its Task.Run
        // work finishes.
        await queuedObject.Invoke();
    }
}
