// Stand-in for the light vendor's Busylight SDK controller (not served here): no USB device is driven. Devices are
// simulated (Attach/Detach raise OnBusylightChanged on the open controllers), and every light, alert, off and
// terminate call is recorded in Calls, so a run can see what the light was told to show.
namespace Busylight;

public class KuandoSDK
{
    private static readonly Lock Sync = new();
    private static readonly List<BusylightDevice> AttachedDevices = [];
    private static readonly List<KuandoSDK> OpenControllers = [];
    private static readonly List<BusylightCall> RecordedCalls = [];

    private readonly string _dataSourceName;

    public KuandoSDK(string dataSourceName)
    {
        _dataSourceName = dataSourceName;
        lock (Sync) OpenControllers.Add(this);
    }

    public string? LightEventType { get; set; }
    public string? AlertEventType { get; set; }

    /// <summary>Raised when a light is attached or detached.</summary>
    public event Action? OnBusylightChanged;

    /// <summary>The calls all controllers received, oldest first.</summary>
    public static List<BusylightCall> Calls
    {
        get { lock (Sync) return [.. RecordedCalls]; }
    }

    public static void ClearCalls()
    {
        lock (Sync) RecordedCalls.Clear();
    }

    /// <summary>Simulates plugging a light in.</summary>
    public static void Attach(BusylightDevice device)
    {
        lock (Sync) AttachedDevices.Add(device);
        RaiseChanged();
    }

    /// <summary>Simulates unplugging a light.</summary>
    public static void Detach(BusylightDevice device)
    {
        lock (Sync) AttachedDevices.Remove(device);
        RaiseChanged();
    }

    private static void RaiseChanged()
    {
        List<KuandoSDK> controllers;
        lock (Sync) controllers = [.. OpenControllers];
        foreach (var controller in controllers) controller.OnBusylightChanged?.Invoke();
    }

    // The hub's data sources and priorities decide which sender's events a shared light shows; with the one
    // sender here there is nothing to decide, so both are accepted as they are.
    public void RegisterDataSource(BusylightHubDataSourceParameter dataSource) { }

    public void CreateInitialPriority(BusylightHubPriorityParameter priority) { }

    public List<BusylightDevice> GetAttachedBusylightDeviceList()
    {
        lock (Sync) return [.. AttachedDevices];
    }

    public bool IsSoundSupported
    {
        get { lock (Sync) return AttachedDevices.Any(device => device.IsSoundSupported); }
    }

    public void Light(BusylightColor color, string eventName) => Record("Light", color, eventName);

    /// <summary>Flashes the colour and plays the clip at the volume. 009 passes false as the flag, whose meaning does
    /// not show from that caller; it changes nothing here.</summary>
    public void Alert(BusylightColor color, BusylightSoundClip soundClip, BusylightVolume volume, string? eventName = null, bool flag = false) =>
        Record("Alert", color, eventName, soundClip, volume);

    public void Off() => Record("Off");

    public void Terminate()
    {
        Record("Terminate");
        lock (Sync) OpenControllers.Remove(this);
    }

    private void Record(string method, BusylightColor? color = null, string? eventName = null, BusylightSoundClip? soundClip = null, BusylightVolume? volume = null)
    {
        lock (Sync) RecordedCalls.Add(new BusylightCall(_dataSourceName, method, color, eventName, soundClip, volume));
    }
}
