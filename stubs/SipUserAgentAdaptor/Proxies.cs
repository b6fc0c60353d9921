// Stand-in for the SWIG proxy classes of the native PJSIP adaptor that 007 does not hold (not to be had here):
// the account and user-agent configurations, the audio device list, the audio test result and SWIG's opaque
// pointer types, with the members 007 and 004 call. The simulated native module (Simulation.cs) reads a
// configuration through the HandleRef that getCPtr hands it and keeps a copy, as the native side copies the struct.
using System.Collections;
using System.Runtime.InteropServices;
using SipAdaptorStandIn;

/// <summary>Base of the stand-in's proxies: SWIG's getCPtr, naming the proxy itself as the native object.</summary>
public abstract class SwigProxy
{
    internal static HandleRef getCPtr(SwigProxy? obj) => new(obj, IntPtr.Zero);

    internal T Copy<T>() where T : SwigProxy => (T)MemberwiseClone();
}

public class SipAccountConfiguration : SwigProxy
{
    public string Host { get; set; } = string.Empty;
    public string SipRealm { get; set; } = string.Empty;
    public int SipPort { get; set; }
    public string SipUserId { get; set; } = string.Empty;
    public string SipPassword { get; set; } = string.Empty;
    public int RegistrationTimeout { get; set; }
}

public class SipUserAgentConfiguration : SwigProxy
{
    public string UserAgentName { get; set; } = string.Empty;
    public int PjLogLevel { get; set; }
    public bool LogSipMessages { get; set; }
    public bool IsHeadlessClient { get; set; }
    /// <summary>Of 007's SipTransportType, which this assembly cannot name.</summary>
    public Enum? SipTransportType { get; set; }
    public string LocalRecordingBaseDir { get; set; } = string.Empty;
    public bool EnableSipNameUtf8Encoding { get; set; }
    public int MaxInternalNumberLength { get; set; }
}

public sealed record SipAudioDevice(int PjSuaDeviceId, string Name, bool HasMicrophone, bool HasSpeaker);

/// <summary>SWIG's wrapper of std::vector&lt;SipAudioDevice&gt;; an owning wrapper takes the native list over.</summary>
public class SipAudioDeviceVector : IEnumerable<SipAudioDevice>, IDisposable
{
    private readonly List<SipAudioDevice> _devices;

    public SipAudioDeviceVector() => _devices = [];

    internal SipAudioDeviceVector(IntPtr cPtr, bool cMemoryOwn) => _devices = Sim.Take<List<SipAudioDevice>>(cPtr, cMemoryOwn);

    public int Count => _devices.Count;

    public SipAudioDevice this[int index] => _devices[index];

    public void Add(SipAudioDevice device) => _devices.Add(device);

    public IEnumerator<SipAudioDevice> GetEnumerator() => _devices.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Dispose() { }
}

public class SipAudioTestResult : IDisposable
{
    internal SipAudioTestResult(IntPtr cPtr, bool cMemoryOwn) => Sim.Take<object>(cPtr, cMemoryOwn);

    public void Dispose() { }
}

// SWIG's opaque pointers to PJSIP types; the stand-in has no PJSIP structs behind them.
public sealed class SWIGTYPE_p_pj_str_t : SwigProxy;
public sealed class SWIGTYPE_p_pj_uint32_t : SwigProxy;
public sealed class SWIGTYPE_p_pjmedia_aud_test_stat : SwigProxy;
public sealed class SWIGTYPE_p_pjsip_status_code : SwigProxy;
public sealed class SWIGTYPE_p_pjsip_transport_state : SwigProxy;
public sealed class SWIGTYPE_p_pjsua_acc_id : SwigProxy;
public sealed class SWIGTYPE_p_pjsua_buddy_info : SwigProxy;
public sealed class SWIGTYPE_p_pjsua_call_info : SwigProxy;
public sealed class SWIGTYPE_p_pjsua_reg_info : SwigProxy;
