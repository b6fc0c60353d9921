// Stand-in for the far side of the SIP network that the native PJSIP adaptor talks to (not to be had here): what a
// run or a test, standing where the server and the other phones stand, does to the simulated network and sees of it.
namespace SipAdaptorStandIn;

/// <summary>
/// The simulated network's outside. Accounts are named "user@host", as they register. Beside them, the media
/// settings the simulated native module runs with.
/// </summary>
public static class SipSimulation
{
    /// <summary>The voicemail server: the account's mailbox holds these messages (message-waiting NOTIFY).</summary>
    public static void SetVoiceMessages(string account, int newMessages, int oldMessages) =>
        Sim.SetVoiceMessages("sip:" + account, newMessages, oldMessages);

    /// <summary>
    /// The server's end of the network (its PBX) calls an account from a number, with URI headers
    /// ("?Call-Info=&lt;sip:host&gt;;answer-after=0" for a call the account's phone answers by itself); onChange hears
    /// the call connect (true) or end (false). Returns the call's SIP Call-ID, or null when nothing took the call.
    /// </summary>
    public static string? CallFromServer(string account, string fromNumber, string headers, Action<bool> onChange) =>
        Sim.CallFromServer("sip:" + account, fromNumber, headers, onChange);

    /// <summary>The server hangs up a call it placed (by its SIP Call-ID).</summary>
    public static void HangupFromServer(string sipCallId) => Sim.HangupFromServer(sipCallId);

    /// <summary>DTMF digits the account's current calls received.</summary>
    public static string ReceivedDigits(string account) => Sim.ReceivedDigits("sip:" + account);

    /// <summary>Whose audio the account hears on its calls ("sip:user@host"), at what level in percent.</summary>
    public static IReadOnlyDictionary<string, int> Heard(string account) => Sim.Heard("sip:" + account);

    /// <summary>The echo canceller in use, as the native enum's value (0 default … 4 RnNoise).</summary>
    public static int EchoCancellation => Sim.EchoCancellation;

    /// <summary>The noise filter model file the native module loaded.</summary>
    public static string NoiseModelFile => Sim.NoiseModelFile;
}
