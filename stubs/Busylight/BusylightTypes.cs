// Stand-in for the light vendor's Busylight SDK (not served here): the colour, sound, volume, device and
// hub-parameter types that 009 uses, plus the record of a call the stand-in controller received.
namespace Busylight;

/// <summary>A light colour on the 0-255 scale of each channel.</summary>
public record BusylightColor
{
    public int RedRgbValue { get; set; }
    public int GreenRgbValue { get; set; }
    public int BlueRgbValue { get; set; }

    public static BusylightColor Off => new();
    public static BusylightColor Red => new() { RedRgbValue = 255 };
    public static BusylightColor Green => new() { GreenRgbValue = 255 };
    public static BusylightColor Blue => new() { BlueRgbValue = 255 };
}

/// <summary>Sound clips: the ringing sounds run from Alarm to Rooster; Beep lies outside that range.</summary>
public enum BusylightSoundClip
{
    Alarm,
    Rooster,
    Beep
}

/// <summary>Sound volume in percent; 009 casts its steps of 25 between Off and Max.</summary>
public enum BusylightVolume
{
    Off = 0,
    Max = 100
}

/// <summary>A light attached to this machine (simulated: see <see cref="KuandoSDK.Attach"/>).</summary>
public class BusylightDevice
{
    public bool IsLightSupported { get; set; }
    public bool IsSoundSupported { get; set; }
}

/// <summary>A named group of events a data source sends to the hub.</summary>
public class BusylightEventType
{
    public bool IsAlertPriority { get; set; }
    public List<string> EventNames { get; set; } = [];
}

public class BusylightHubDataSourceParameter
{
    public string DataSourceName { get; set; } = string.Empty;
    public Dictionary<string, BusylightEventType> eventnames { get; set; } = [];
}

public class BusylightHubPriorityParameter
{
    public bool enabled { get; set; }
    public bool IsAlertPriority { get; set; }
    public string sender { get; set; } = string.Empty;
    public string? eventtype { get; set; }
    public List<string> eventnames { get; set; } = [];
}

/// <summary>One light, alert, off or terminate call a controller received, as recorded by the stand-in.</summary>
public record BusylightCall(string DataSource, string Method, BusylightColor? Color = null, string? EventName = null,
    BusylightSoundClip? Sound = null, BusylightVolume? Volume = null);
