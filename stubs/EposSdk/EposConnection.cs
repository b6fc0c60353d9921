// Stand-in for the EPOS headset SDK (not served here): no device is driven. A soft phone connects under its name,
// sets the call state that the attached (simulated) headsets show, and hears the call requests their buttons make.
namespace EposSdk;

public enum CallState { Idle, Ringing, Active }

/// <summary>What a headset's buttons ask of the soft phone.</summary>
public enum CallRequest { Accept, Reject, End }

public enum HeadsetButton { Hook, Reject, Mute }

/// <summary>
/// A simulated EPOS headset: it rings while the call state is ringing, is off hook and lit while a call is
/// active, and turns button presses into call requests that fit its state.
/// </summary>
public class SimulatedHeadset(string productName)
{
    public string ProductName { get; } = productName;
    public CallState CallState { get; internal set; }
    public bool IsRinging => CallState == CallState.Ringing;
    public bool IsOffHook => CallState == CallState.Active;
    public bool IsBusylightOn => CallState != CallState.Idle;
    public bool IsMuted { get; private set; }

    /// <summary>Hook answers a ringing call and ends an active one, Reject turns a ringing call down, Mute toggles.</summary>
    public void Press(HeadsetButton button)
    {
        if (button == HeadsetButton.Mute)
            IsMuted = !IsMuted;
        CallRequest? request = (button, CallState) switch
        {
            (HeadsetButton.Hook, CallState.Ringing) => CallRequest.Accept,
            (HeadsetButton.Hook, CallState.Active) => CallRequest.End,
            (HeadsetButton.Reject, CallState.Ringing) => CallRequest.Reject,
            _ => null
        };
        if (request is { } callRequest)
            EposConnection.Report(callRequest);
    }
}

public class EposConnection(string softphoneName)
{
    private static readonly Lock Sync = new();
    private static readonly List<SimulatedHeadset> AttachedHeadsets = [new("EPOS Simulated Headset")];
    private static readonly List<EposConnection> OpenConnections = [];

    public string SoftphoneName { get; } = softphoneName;

    /// <summary>Raised for each call request a headset's button makes while connected.</summary>
    public event Action<CallRequest>? CallRequested;

    public static IReadOnlyList<SimulatedHeadset> Devices
    {
        get { lock (Sync) return [.. AttachedHeadsets]; }
    }

    public static void Attach(SimulatedHeadset headset)
    {
        lock (Sync) AttachedHeadsets.Add(headset);
    }

    public static void Detach(SimulatedHeadset headset)
    {
        lock (Sync) AttachedHeadsets.Remove(headset);
    }

    internal static void Report(CallRequest request)
    {
        List<EposConnection> connections;
        lock (Sync) connections = [.. OpenConnections];
        foreach (var connection in connections)
            connection.CallRequested?.Invoke(request);
    }

    public bool IsConnected
    {
        get { lock (Sync) return OpenConnections.Contains(this); }
    }

    /// <summary>The headsets the soft phone sees: the attached ones while connected.</summary>
    public IReadOnlyList<SimulatedHeadset> Headsets => IsConnected ? Devices : [];

    public void Connect()
    {
        lock (Sync)
            if (!OpenConnections.Contains(this))
                OpenConnections.Add(this);
    }

    public void Disconnect()
    {
        lock (Sync) OpenConnections.Remove(this);
    }

    public void SetCallState(CallState callState)
    {
        foreach (var headset in Headsets)
            headset.CallState = callState;
    }
}
