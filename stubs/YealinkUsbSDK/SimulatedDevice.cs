// Stand-in for a Yealink USB headset (no device is driven here): it keeps the ringer, hook, contact, busy light,
// mute and HID mode it is set to, and a run can press its buttons, which reach the open device services.
namespace YealinkUsbSDK;

public class SimulatedDevice(int deviceId, int productId, string name) : IDevice
{
    public int DeviceId { get; } = deviceId;
    public int ProductId { get; } = productId;
    public string Name { get; } = name;
    public DeviceConnectionType DeviceConnectionType => DeviceConnectionType.USB;
    public bool IsDongleDevice => false;

    public HidStateDef HidWorkingState { get; private set; } = HidStateDef.STDHid;
    public bool IsRinging { get; private set; }
    public bool IsOffHook { get; private set; }
    public bool IsMuted { get; private set; }
    public UsbBusylight Busylight { get; private set; }
    public ContactInfo? TalkContact { get; private set; }

    /// <summary>Presses (true) or releases (false) a button; for Hook the value is the hook asked for.</summary>
    public void Press(HidInputDef button, bool value = true)
    {
        if (button == HidInputDef.Mute)
            IsMuted = value;
        DeviceService.Report(this, button, value);
    }

    public bool IsYlHidStdHidSupported() => true;
    public HidStateDef GetHidWorkingState() => HidWorkingState;
    public void SetHidWorkingState(HidStateDef state) => HidWorkingState = state;
    public bool IsBusylightSupported() => true;
    public bool IsOffHookSupported() => true;
    public bool IsRingSupported() => true;
    public IEnumerable<PairedDevice> GetPairedList() => [];
    public void SetRing(bool ring) => IsRinging = ring;
    public void SetOffHook(bool offHook) => IsOffHook = offHook;
    public void SetCurrentTalkContact(ContactInfo contact) => TalkContact = contact;
    public void SetBusylightStatus(UsbBusylight status) => Busylight = status;
}
