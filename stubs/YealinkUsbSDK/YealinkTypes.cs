// Stand-in for the Yealink USB SDK (not served here): the interfaces, event arguments and enums that 014's Yealink
// wrappers use, with only the members they use.
namespace YealinkUsbSDK;

/// <summary>
/// SimulatedDevice implements IDevice, and DeviceService and IntegrationService implement the two
/// service interfaces. DeviceService raises DeviceAdded, DeviceRemoved and TranslatedButtonInput
/// with the argument classes here. RawButtonInputEventArgs and SoftPhoneFocusChangeEventArgs are
/// never raised, because those events drop every handler added to them.
/// </summary>
public enum HidStateDef { STDHid, YLHid, Mixin }

/// <summary>Buttons a device reports; Dial0 to Dial9 are consecutive.</summary>
public enum HidInputDef { Hook, Mute, Reject, Redial, Flash, Dial0, Dial1, Dial2, Dial3, Dial4, Dial5, Dial6, Dial7, Dial8, Dial9, Star, Pound, Clear }

public enum DeviceConnectionType { USB }

public enum UsbBusylight { CloseStatus, Busy }

public class ContactInfo
{
    public string Name { get; set; } = string.Empty;
    public string Number { get; set; } = string.Empty;
}

public record PairedDevice(string Name, bool IsConnected);

public interface IDevice
{
    int DeviceId { get; }
    int ProductId { get; }
    string Name { get; }
    DeviceConnectionType DeviceConnectionType { get; }
    bool IsDongleDevice { get; }
    bool IsYlHidStdHidSupported();
    HidStateDef GetHidWorkingState();
    void SetHidWorkingState(HidStateDef state);
    bool IsBusylightSupported();
    bool IsOffHookSupported();
    bool IsRingSupported();
    IEnumerable<PairedDevice> GetPairedList();
    void SetRing(bool ring);
    void SetOffHook(bool offHook);
    void SetCurrentTalkContact(ContactInfo contact);
    void SetBusylightStatus(UsbBusylight status);
}

public interface IDeviceService
{
    string SdkVersion { get; }
    event EventHandler FirstScanDone;
    event EventHandler<DeviceAddedEventArgs> DeviceAdded;
    event EventHandler<DeviceRemovedEventArgs> DeviceRemoved;
    event EventHandler<RawButtonInputEventArgs> RawButtonInput;
    event EventHandler<TranslatedButtonInputEventArgs> TranslatedButtonInput;
    event EventHandler<SoftPhoneFocusChangeEventArgs> SoftPhoneFocusChangeInput;
    IEnumerable<IDevice> GetAllAvailableDevices();
    void SetStdHIDEventsFromYealinkDevices(bool enable);
    void Uninitialize();
}

public interface IIntegrationService
{
    void ConnectToYealinkConnecter(string clientGuid, string applicationName);
    void DisconnectFromYealinkConnecter();
    void SetSoftphoneReady(bool isReady);
    bool IsSoftphoneInFocus();
}

public class DeviceAddedEventArgs(IDevice device) : EventArgs
{
    public IDevice Device { get; } = device;
}

public class DeviceRemovedEventArgs(int deviceId) : EventArgs
{
    public int DeviceId { get; } = deviceId;
}

public class RawButtonInputEventArgs : EventArgs
{
    public int DeviceId { get; init; }
    public ushort UsagePage { get; init; }
    public ushort Usage { get; init; }
    public bool Value { get; init; }
}

public class TranslatedButtonInputEventArgs(int deviceId, HidInputDef buttonId, bool value) : EventArgs
{
    public int DeviceId { get; } = deviceId;
    public HidInputDef ButtonId { get; } = buttonId;
    public bool Value { get; } = value;
}

public class SoftPhoneFocusChangeEventArgs(bool focusChange) : EventArgs
{
    public bool FocusChange { get; } = focusChange;
}
