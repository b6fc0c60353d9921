// Stand-in for the Poly headset SDK (not served here): no device is driven. An application opens a session, tells
// the attached (simulated) devices the call state and the caller, and hears what their buttons and keypad ask for:
// answer, reject, end, a number to dial, or DTMF digits during a call.
namespace PolySdk;

public enum PolyCallState { Idle, Ringing, Active }

public enum PolyButton { Hook, Reject, Mute }

public class PolyCallEventArgs(PolyButton button, PolyCallState callState) : EventArgs
{
    public PolyButton Button { get; } = button;

    /// <summary>The call state the device was in when the button was pressed.</summary>
    public PolyCallState CallState { get; } = callState;
}

/// <summary>
/// A simulated Poly headset with a keypad: it rings and shows the caller while ringing, is off hook and lit
/// during a call, dials a number typed while idle, and sends keys as DTMF during a call.
/// </summary>
public class PolyDevice(string productName)
{
    public string ProductName { get; } = productName;
    public PolyCallState CallState { get; private set; }
    public string CallerNumber { get; private set; } = string.Empty;
    public string CallerName { get; private set; } = string.Empty;
    public bool IsRinging => CallState == PolyCallState.Ringing;
    public bool IsOffHook => CallState == PolyCallState.Active;
    public bool IsBusylightOn => CallState != PolyCallState.Idle;
    public bool IsMuted { get; private set; }

    internal void Show(PolyCallState callState, string number, string name) =>
        (CallState, CallerNumber, CallerName) = (callState, number, name);

    public void Press(PolyButton button)
    {
        if (button == PolyButton.Mute)
            IsMuted = !IsMuted;
        else
            PolySession.ReportButton(this, button);
    }

    /// <summary>Typing a number and pressing call while idle asks to dial it.</summary>
    public void Dial(string number)
    {
        if (CallState == PolyCallState.Idle)
            PolySession.ReportDigits(number, dial: true);
    }

    /// <summary>A key pressed during a call is sent as a DTMF digit; otherwise it is ignored.</summary>
    public void PressKey(char key)
    {
        if (CallState == PolyCallState.Active)
            PolySession.ReportDigits(key.ToString(), dial: false);
    }
}

public sealed class PolySession : IDisposable
{
    private static readonly Lock Sync = new();
    private static readonly List<PolyDevice> AttachedDevices = [new("Poly Simulated Headset")];
    private static readonly List<PolySession> OpenSessions = [];

    public PolySession(string applicationName)
    {
        ApplicationName = applicationName;
        lock (Sync) OpenSessions.Add(this);
    }

    public string ApplicationName { get; }

    public event EventHandler<PolyCallEventArgs>? ButtonPressed;
    public event Action<string>? DialRequested;
    public event Action<string>? DtmfPressed;

    public static IReadOnlyList<PolyDevice> Devices
    {
        get { lock (Sync) return [.. AttachedDevices]; }
    }

    public static void Attach(PolyDevice device)
    {
        lock (Sync) AttachedDevices.Add(device);
    }

    public static void Detach(PolyDevice device)
    {
        lock (Sync) AttachedDevices.Remove(device);
    }

    internal static void ReportButton(PolyDevice device, PolyButton button)
    {
        foreach (var session in Sessions())
            session.ButtonPressed?.Invoke(device, new PolyCallEventArgs(button, device.CallState));
    }

    internal static void ReportDigits(string digits, bool dial)
    {
        foreach (var session in Sessions())
            (dial ? session.DialRequested : session.DtmfPressed)?.Invoke(digits);
    }

    private static List<PolySession> Sessions()
    {
        lock (Sync) return [.. OpenSessions];
    }

    public void SetCallState(PolyCallState callState, string number = "", string name = "")
    {
        foreach (var device in Devices)
            device.Show(callState, number, name);
    }

    public void Dispose()
    {
        lock (Sync) OpenSessions.Remove(this);
    }
}
