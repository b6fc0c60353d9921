// Stand-in for the Yealink USB SDK's services (not served here): no USB device is driven. The device service lists
// the simulated devices and passes on their button presses; the integration service stands for the vendor's
// connector application, which one soft phone at a time connects to and tells whether it is ready.
namespace YealinkUsbSDK;

public class ServiceFactory
{
    /// <summary>The id names the application to the vendor, which the stand-in does not ask.</summary>
    public void SetAppId(string appId)
    {
    }

    public IDeviceService CreateDeviceService() => new DeviceService();

    public IIntegrationService CreateIntegrationService() => new IntegrationService();
}

public class DeviceService : IDeviceService
{
    private static readonly Lock Sync = new();
    private static readonly List<SimulatedDevice> AttachedDevices = [new(1, 0x0103, "Yealink Simulated Headset")];
    private static readonly List<DeviceService> OpenServices = [];

    private EventHandler? _firstScanDone;

    public DeviceService()
    {
        lock (Sync) OpenServices.Add(this);
    }

    /// <summary>The devices plugged in now.</summary>
    public static IReadOnlyList<SimulatedDevice> Devices
    {
        get { lock (Sync) return [.. AttachedDevices]; }
    }

    public static void Attach(SimulatedDevice device)
    {
        lock (Sync) AttachedDevices.Add(device);
        foreach (var service in Services())
            service.DeviceAdded?.Invoke(service, new DeviceAddedEventArgs(device));
    }

    public static void Detach(SimulatedDevice device)
    {
        lock (Sync) AttachedDevices.Remove(device);
        foreach (var service in Services())
            service.DeviceRemoved?.Invoke(service, new DeviceRemovedEventArgs(device.DeviceId));
    }

    internal static void Report(SimulatedDevice device, HidInputDef button, bool value)
    {
        if (!Devices.Contains(device))
            return;
        foreach (var service in Services())
            service.TranslatedButtonInput?.Invoke(service, new TranslatedButtonInputEventArgs(device.DeviceId, button, value));
    }

    private static List<DeviceService> Services()
    {
        lock (Sync) return [.. OpenServices];
    }

    public string SdkVersion => "stand-in";

    /// <summary>The scan of the simulated devices is done at once: a handler is told so when it is added.</summary>
    public event EventHandler FirstScanDone
    {
        add
        {
            _firstScanDone += value;
            Task.Run(() => value(this, EventArgs.Empty));
        }
        remove => _firstScanDone -= value;
    }

    public event EventHandler<DeviceAddedEventArgs>? DeviceAdded;
    public event EventHandler<DeviceRemovedEventArgs>? DeviceRemoved;
    public event EventHandler<TranslatedButtonInputEventArgs>? TranslatedButtonInput;

    // The simulated devices send translated button input only, and there are no other soft phones to take focus.
    public event EventHandler<RawButtonInputEventArgs> RawButtonInput { add { } remove { } }
    public event EventHandler<SoftPhoneFocusChangeEventArgs> SoftPhoneFocusChangeInput { add { } remove { } }

    public IEnumerable<IDevice> GetAllAvailableDevices() => Devices;

    /// <summary>The simulated devices send no standard HID events, so there is nothing to switch.</summary>
    public void SetStdHIDEventsFromYealinkDevices(bool enable)
    {
    }

    public void Uninitialize()
    {
        lock (Sync) OpenServices.Remove(this);
    }
}

public class IntegrationService : IIntegrationService
{
    private static readonly Lock Sync = new();

    /// <summary>The application connected to the connector, null when none is.</summary>
    public static string? ConnectedApplication { get; private set; }

    public static bool IsSoftphoneReady { get; private set; }

    public void ConnectToYealinkConnecter(string clientGuid, string applicationName)
    {
        lock (Sync) ConnectedApplication = applicationName;
    }

    public void DisconnectFromYealinkConnecter()
    {
        lock (Sync) (ConnectedApplication, IsSoftphoneReady) = (null, false);
    }

    public void SetSoftphoneReady(bool isReady)
    {
        lock (Sync) IsSoftphoneReady = isReady;
    }

    /// <summary>With one soft phone connected, it is the one in focus.</summary>
    public bool IsSoftphoneInFocus()
    {
        lock (Sync) return ConnectedApplication is not null;
    }
}
