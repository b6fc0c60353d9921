// Stand-in for the native PJSIP adaptor module (the C++ library under the SWIG layer, with PJSIP in it; not to be
// had here): an in-process SIP network instead of sockets. Each SipUserAgentBase is an agent with one account; a
// registered account is reached by its user id on its host. A call passes through PJSIP's INVITE states on both of
// its ends, and each change is reported through the agent's director callbacks, at once and under one lock, as
// pjsua's worker thread would. No audio flows: the devices are the fixed list below, a recording is a WAV file of
// silence as long as the recording ran, and RTP counts one packet per 20 ms of active media.
using System.Runtime.InteropServices;

namespace SipAdaptorStandIn;

// The native structs behind the SWIG proxies that 007 holds.
internal sealed class CallInfo { public int AccountId, CallId, CallInviteState, SipStatusCode, AsteriskHangupCauseCode, CallEndReason; public bool HasEarlyMedia, HasRingBackTone; public uint ChannelCount, ClockRate; public string CodecName = "", SipStatusText = "", SipCallId = "", RemoteInfo = "", AssertedIdentity = "", AsteriskHangupCauseText = ""; }
internal sealed class IncomingCallInfo { public int AccountId, CallId, AnswerReason; public bool HasAnswerAfter; public string SipCallId = "", UciCallId = "", AssertedIdentity = "", AlertInfo = "", RemoteInfo = "", Diversion = ""; }
internal sealed class RegState { public int AccountId, ErrorCode, SipStatusCode; public bool IsRegistered, IsRenew; public string SipStatusText = ""; }
internal sealed class BlfStatus { public int BlfSubscriptionId, SubscriptionState, BuddyState; public uint SubscriptionTerminationCode; public string Uri = "", SubscriptionTerminationReason = ""; }
internal sealed class TlsInfo { public int TransportState, RemotePort; public uint VerifyStatus; public string RemoteHost = "", RawPem = ""; }
internal sealed class AudioTestStat { public uint FrameCount, MinInterval, MaxInterval, AvgInterval, DevInterval, MaxBurst; }
internal sealed class RtpStatistics { public int tx_packet_count, rx_packet_count, tx_packet_lost_count, rx_packet_lost_count; }
internal sealed class NativeLogger { public Action<int, string, int>? Log; }

internal enum InviteState { Null, Calling, Incoming, Early, Connecting, Confirmed, Disconnected }
internal enum EndReason { Unknown, Transferred, CompletedElsewhere, CallerAbort, RemoteHangup, RemoteBusy, LocalBusy, Refused, Unreachable, TemporaryFailure, OutOfService, CapabilityExchange, SecurityDenial, NoUser, Q931Cause, LeftConference }
internal enum BuddyState { Offline, Online, Ringing, OnPhone }

/// <summary>The native SipUserAgentBase: one account, the director callbacks its managed subclass connected.</summary>
internal sealed class Agent
{
    public Action<IntPtr>? OnTlsTransport, OnRegState, OnBlfState, OnIncomingCall, OnCallState, OnCallData;
    public Action<string>? OnMwi, OnNotify;
    public Action<int, bool>? OnHoldState;
    public Action<int, string, string, string, bool>? OnRecordingCompleted;
    public SipAccountConfiguration? Account;
    public int AccountId = -1;
    public bool Registered, AutoAnswer;
    public string Uri => $"sip:{Account?.SipUserId}@{Account?.Host}";
}

/// <summary>One end of a call; Peer is the other end, in the agent that was called or that called.</summary>
internal sealed class Call(int id, Agent agent, bool incoming, string sipCallId, string remoteInfo)
{
    public readonly int Id = id, AccountId = agent.AccountId;
    public readonly Agent Agent = agent;
    public readonly bool Incoming = incoming;
    public readonly string SipCallId = sipCallId, RemoteInfo = remoteInfo;
    public Call? Peer;
    public string AssertedIdentity = "", AlertInfo = "", Diversion = "", Digits = "";
    public bool HasAnswerAfter, EarlyMedia, OnHold, Muted, InConference;
    public InviteState State;
    public int Status, MicrophoneGain = 100;
    public string StatusText = "";
    public EndReason EndReason;
    public string? PlayingFile;
    public Recording? Recording;
    public DateTime ConnectedAt, HoldSince;
    public TimeSpan HeldFor;

    public TimeSpan MediaTime(DateTime now) =>
        State != InviteState.Confirmed ? TimeSpan.Zero : now - ConnectedAt - HeldFor - (OnHold ? now - HoldSince : TimeSpan.Zero);
}

internal sealed record Recording(string File, string RxFile, string TxFile, bool RxTx, DateTime Started);

internal static class Sim
{
    public const int Success = 0, EInval = 70004, ENotFound = 70006, ETooMany = 70010, EInvalidOp = 70013;
    public const int MaxAccounts = 8, MaxCalls = 32;
    public static readonly object Gate = new();

    /// <summary>The audio devices this stand-in declares.</summary>
    private static readonly (string Name, bool Microphone, bool Speaker)[] Devices =
        [("Microphone (Stand-in Audio)", true, false), ("Speakers (Stand-in Audio)", false, true), ("Headset (Stand-in USB Audio)", true, true)];

    private static readonly Agent?[] Accounts = new Agent?[MaxAccounts];
    private static readonly Call?[] Calls = new Call?[MaxCalls];
    private static readonly Dictionary<int, (Agent Watcher, string Uri, BuddyState? Reported)> Buddies = [];
    private static readonly Dictionary<string, (int New, int Old)> Mailboxes = [];
    private static int _nextBuddyId;
    private static SipUserAgentConfiguration? _config;
    private static NativeLogger? _logger;
    public static int CaptureDevice = -1, PlaybackDevice = -1, EchoCancellation, LogLevel;
    public static bool LogSipMessages, RecordLocalAudio;
    public static string NoiseModelFile = string.Empty;

    // Native memory: objects live in a handle table until deleted; a wrapper that owns one may take it out.
    public static IntPtr New(object value) => GCHandle.ToIntPtr(GCHandle.Alloc(value));
    public static T Get<T>(HandleRef handle) => (T)GCHandle.FromIntPtr(handle.Handle).Target!;
    public static void Delete(HandleRef handle) => GCHandle.FromIntPtr(handle.Handle).Free();

    public static T Take<T>(IntPtr handle, bool own)
    {
        var gcHandle = GCHandle.FromIntPtr(handle);
        var value = (T)gcHandle.Target!;
        if (own) gcHandle.Free();
        return value;
    }

    /// <summary>A director delegate of 007's type, called through a delegate of the same signature.</summary>
    public static T? Callback<T>(Delegate? director) where T : Delegate =>
        director is null ? null : (T)Delegate.CreateDelegate(typeof(T), director.Target, director.Method);

    /// <summary>Hands a native info object to a callback for the time of the call, as the native side does.</summary>
    private static void Raise(Action<IntPtr>? callback, object info)
    {
        if (callback is null) return;
        var handle = New(info);
        try { callback(handle); }
        finally { GCHandle.FromIntPtr(handle).Free(); }
    }

    private static void Log(int level, string text)
    {
        if (level <= LogLevel) _logger?.Log?.Invoke(level, text, text.Length);
    }

    public static int Initialize(SipUserAgentConfiguration configuration, NativeLogger? logger)
    {
        lock (Gate)
        {
            if (_config is not null) return EInvalidOp;
            (_config, _logger) = (configuration.Copy<SipUserAgentConfiguration>(), logger);
            (LogLevel, LogSipMessages, CaptureDevice, PlaybackDevice) = (_config.PjLogLevel, _config.LogSipMessages, -1, -1);
            Log(3, $"{_config.UserAgentName}: started, {MaxAccounts} accounts, {MaxCalls} calls");
            return Success;
        }
    }

    public static int Shutdown()
    {
        lock (Gate)
        {
            if (_config is null) return EInvalidOp;
            foreach (var agent in Accounts.OfType<Agent>().ToList()) DeleteAccount(agent);
            Log(3, "stopped");
            (_config, _logger) = (null, null);
            return Success;
        }
    }

    public static bool HasAccount(Agent agent)
    {
        lock (Gate) return _config is not null && agent.Account is not null;
    }

    public static int ConfigureAccount(Agent agent, SipAccountConfiguration account, bool register)
    {
        lock (Gate)
        {
            if (_config is null) return EInvalidOp;
            if (string.IsNullOrEmpty(account.SipUserId) || string.IsNullOrEmpty(account.Host)) return EInval;
            if (agent.AccountId < 0)
            {
                var free = Array.IndexOf(Accounts, null);
                if (free < 0) return ETooMany;
                (Accounts[free], agent.AccountId) = (agent, free);
            }

            agent.Account = account.Copy<SipAccountConfiguration>();
            return register ? SetRegistration(agent, true) : Success;
        }
    }

    /// <summary>The registrar takes an account with a password (401 without) and drops it on unregistration.</summary>
    public static int SetRegistration(Agent agent, bool register)
    {
        lock (Gate)
        {
            if (agent.Account is null) return EInvalidOp;
            var renew = register && agent.Registered;
            var (code, text) = register && string.IsNullOrEmpty(agent.Account.SipPassword) ? (401, "Unauthorized") : (200, "OK");
            agent.Registered = register && code == 200;
            Log(3, $"{agent.Uri}: {(register ? "registration" : "unregistration")} {code} {text}");
            Raise(agent.OnRegState, new RegState { AccountId = agent.AccountId, IsRegistered = agent.Registered, IsRenew = renew, SipStatusCode = code, SipStatusText = text });
            if (agent.Registered && !renew && Mailboxes.ContainsKey(agent.Uri)) NotifyMessageSummary(agent);
            UpdateBuddies();
            return Success;
        }
    }

    public static int DeleteAccount(Agent agent)
    {
        lock (Gate)
        {
            if (agent.Account is null) return EInvalidOp;
            foreach (var call in CallsOf(agent)) Hangup(call, 0);
            if (agent.Registered) SetRegistration(agent, false);
            foreach (var id in Buddies.Where(buddy => buddy.Value.Watcher == agent).Select(buddy => buddy.Key).ToList()) Buddies.Remove(id);
            Accounts[agent.AccountId] = null;
            (agent.Account, agent.AccountId) = (null, -1);
            return Success;
        }
    }

    public static Call? Find(Agent agent, int callId) => callId is >= 0 and < MaxCalls && Calls[callId]?.Agent == agent ? Calls[callId] : null;

    public static List<Call> CallsOf(Agent agent) => Calls.OfType<Call>().Where(call => call.Agent == agent).ToList();

    public static int MakeCall(Agent agent, string number, string parameters)
    {
        lock (Gate) return Place(agent, number, parameters, out _);
    }

    /// <summary>
    /// Sends an INVITE: the registered account of the number's user on its host (the caller's host for a plain
    /// number) gets the call and rings; without one the call ends with 404. URI headers in the parameters
    /// ("?PAI=&lt;sip:1234@host&gt;&amp;Alert-Info=...") reach the called side as they are.
    /// </summary>
    private static int Place(Agent caller, string number, string parameters, out Call? call)
    {
        call = null;
        if (caller.Account is null) return EInvalidOp;
        var (user, host) = Target(number, caller.Account.Host);
        var id = Array.IndexOf(Calls, null);
        if (user.Length == 0) return EInval;
        if (id < 0) return ETooMany;

        call = Calls[id] = new Call(id, caller, false, $"{Guid.NewGuid():N}@{caller.Account.Host}", $"<sip:{user}@{host}>");
        Report(call, InviteState.Calling, 0, string.Empty);
        var callee = Accounts.FirstOrDefault(agent => agent is { Registered: true } && agent.Uri == $"sip:{user}@{host}");
        var calleeCallId = Array.IndexOf(Calls, null);
        if (callee is null || calleeCallId < 0)
        {
            var code = callee is null ? 404 : 486;
            End(call, code, ReasonPhrase(code), Reason(code, false));
            return Success;
        }

        var headers = Headers(parameters);
        var incoming = Calls[calleeCallId] = new Call(calleeCallId, callee, true, call.SipCallId, $"<{caller.Uri}>")
        {
            Peer = call,
            State = InviteState.Incoming,
            AssertedIdentity = headers.GetValueOrDefault("P-Asserted-Identity") ?? headers.GetValueOrDefault("PAI", string.Empty),
            AlertInfo = headers.GetValueOrDefault("Alert-Info", string.Empty),
            Diversion = headers.GetValueOrDefault("Diversion", string.Empty),
            HasAnswerAfter = $"{headers.GetValueOrDefault("Call-Info")}{headers.GetValueOrDefault("Alert-Info")}".Contains("answer-after"),
        };
        call.Peer = incoming;
        Raise(callee.OnIncomingCall, new IncomingCallInfo
        {
            AccountId = incoming.AccountId, CallId = incoming.Id, SipCallId = incoming.SipCallId, RemoteInfo = incoming.RemoteInfo,
            AssertedIdentity = incoming.AssertedIdentity, AlertInfo = incoming.AlertInfo, Diversion = incoming.Diversion, HasAnswerAfter = incoming.HasAnswerAfter,
        });
        Respond(incoming, 180);
        if (callee.AutoAnswer && incoming.HasAnswerAfter) Respond(incoming, 200);
        return Success;
    }

    /// <summary>
    /// The server's own end of a call (its PBX) calls an account from a number: an agent of no account slot places the
    /// INVITE; the call's later changes go to onChange (true: connected, false: ended) outside the lock. Null when the
    /// call ended at once (no registered agent of the account).
    /// </summary>
    public static string? CallFromServer(string uri, string fromNumber, string parameters, Action<bool> onChange)
    {
        lock (Gate)
        {
            var server = new Agent { Account = new SipAccountConfiguration { SipUserId = fromNumber, Host = Target(uri, string.Empty).Host } };
            if (_config is null || Place(server, uri, parameters, out var call) != Success || call!.State == InviteState.Disconnected) return null;
            server.OnCallState = info =>
            {
                var state = (InviteState)((CallInfo)GCHandle.FromIntPtr(info).Target!).CallInviteState;
                if (state is InviteState.Confirmed or InviteState.Disconnected) ThreadPool.QueueUserWorkItem(_ => onChange(state == InviteState.Confirmed));
            };
            return call.SipCallId;
        }
    }

    /// <summary>The server's end of a call it placed hangs up.</summary>
    public static void HangupFromServer(string sipCallId)
    {
        lock (Gate)
            if (Calls.FirstOrDefault(call => call is { Incoming: false } && call.SipCallId == sipCallId && call.Agent.AccountId < 0) is { } call)
                Hangup(call, 0);
    }

    /// <summary>The called side's response: 1xx rings (183 with early media), 2xx connects, else the call fails.</summary>
    public static int Respond(Call incoming, int code)
    {
        if (!incoming.Incoming || incoming.State >= InviteState.Connecting || incoming.Peer is not { } caller) return EInvalidOp;
        var text = ReasonPhrase(code);
        if (code < 200)
        {
            incoming.EarlyMedia = caller.EarlyMedia = code == 183;
            Report(incoming, InviteState.Early, code, text);
            Report(caller, InviteState.Early, code, text);
        }
        else if (code < 300)
        {
            Report(incoming, InviteState.Connecting, code, text);
            Report(caller, InviteState.Connecting, code, text);
            Report(caller, InviteState.Confirmed, code, text);
            Report(incoming, InviteState.Confirmed, code, text);
        }
        else
        {
            End(incoming, code, text, Reason(code, true));
            End(caller, code, text, Reason(code, false));
        }

        return Success;
    }

    /// <summary>Declines an unanswered incoming call (603 unless a failure code is given), cancels an unanswered
    /// outgoing one, and ends an established one with BYE.</summary>
    public static int Hangup(Call call, int code)
    {
        if (call.Incoming && call.State < InviteState.Connecting) return Respond(call, code >= 300 ? code : 603);
        var cancel = call.State < InviteState.Confirmed;
        End(call, cancel ? 487 : call.Status, cancel ? ReasonPhrase(487) : call.StatusText, EndReason.Unknown);
        if (call.Peer is { } peer) End(peer, cancel ? 487 : peer.Status, cancel ? ReasonPhrase(487) : peer.StatusText, cancel ? EndReason.CallerAbort : EndReason.RemoteHangup);
        return Success;
    }

    public static int Hold(Call call, bool hold)
    {
        if (call.State != InviteState.Confirmed || call.OnHold == hold) return EInvalidOp;
        var now = DateTime.UtcNow;
        if (hold) call.HoldSince = now;
        else call.HeldFor += now - call.HoldSince;
        call.OnHold = hold;
        call.Agent.OnHoldState?.Invoke(call.Id, hold);
        return Success;
    }

    /// <summary>Blind transfer: the remote party calls the destination; once that call is not refused, both legs
    /// of the transferred call end.</summary>
    public static int Transfer(Call call, string destination)
    {
        if (call.State != InviteState.Confirmed || call.Peer is not { } transferee) return EInvalidOp;
        var result = Place(transferee.Agent, destination, string.Empty, out var next);
        if (result == Success && next!.State != InviteState.Disconnected)
        {
            End(call, call.Status, call.StatusText, EndReason.Transferred);
            End(transferee, transferee.Status, transferee.StatusText, EndReason.RemoteHangup);
        }

        return result;
    }

    /// <summary>Attended transfer: the remote party of call calls the remote party of target with Replaces, which
    /// accepts at once; the two legs to this agent end.</summary>
    public static int AttendedTransfer(Call call, Call target)
    {
        if (call.State != InviteState.Confirmed || target.State != InviteState.Confirmed || call.Peer is not { } transferee || target.Peer is not { } replaced) return EInvalidOp;
        var result = Place(transferee.Agent, replaced.Agent.Uri, string.Empty, out var next);
        if (result == Success && next!.Peer is { } accepted) Respond(accepted, 200);
        if (next?.State != InviteState.Confirmed) return result;
        End(call, call.Status, call.StatusText, EndReason.Transferred);
        End(target, target.Status, target.StatusText, EndReason.Transferred);
        End(transferee, transferee.Status, transferee.StatusText, EndReason.RemoteHangup);
        End(replaced, replaced.Status, replaced.StatusText, EndReason.Transferred);
        return Success;
    }

    public static int Conference(Call call, bool add)
    {
        if (call.State != InviteState.Confirmed || call.InConference == add) return EInvalidOp;
        call.InConference = add;
        return Success;
    }

    /// <summary>RFC 2833 digits: the far end of the call receives them.</summary>
    public static int SendDtmf(Call call, string digits)
    {
        if (call.State != InviteState.Confirmed) return EInvalidOp;
        if (digits.Length == 0 || digits.Any(digit => !"0123456789*#ABCDabcd".Contains(digit))) return EInval;
        Log(4, $"Call {call.Id} {call.RemoteInfo}: DTMF {digits}");
        call.Peer!.Digits += digits;
        return Success;
    }

    /// <summary>
    /// The media an account's established calls carry to it, by the party heard and its level in percent: on each
    /// call that neither end holds, the far end's microphone (unless muted there) at the far end's gain, and, when the
    /// far end has the call in its conference, the parties of its other conference calls as they reach it.
    /// </summary>
    public static Dictionary<string, int> Heard(string uri)
    {
        lock (Gate)
        {
            var heard = new Dictionary<string, int>();
            foreach (var farEnd in Calls.OfType<Call>().Where(call => call.Agent.Uri == uri && Flowing(call)).Select(call => call.Peer!))
            {
                if (!farEnd.Muted) heard[farEnd.Agent.Uri] = farEnd.MicrophoneGain;
                if (!farEnd.InConference) continue;
                foreach (var member in CallsOf(farEnd.Agent).Where(call => call != farEnd && call.InConference && Flowing(call)).Select(call => call.Peer!).Where(member => !member.Muted))
                {
                    heard[member.Agent.Uri] = member.MicrophoneGain;
                }
            }

            return heard;
        }
    }

    private static bool Flowing(Call call) => call is { State: InviteState.Confirmed, OnHold: false, Peer: { State: InviteState.Confirmed, OnHold: false } };

    public static string ReceivedDigits(string uri)
    {
        lock (Gate) return string.Concat(Calls.OfType<Call>().Where(call => call.Agent.Uri == uri).Select(call => call.Digits));
    }

    /// <summary>
    /// The voicemail server's side: the account's mailbox now holds these messages. Its registered agents get a
    /// message-summary NOTIFY (RFC 3842) now, and on each later registration.
    /// </summary>
    public static void SetVoiceMessages(string uri, int newMessages, int oldMessages)
    {
        lock (Gate)
        {
            Mailboxes[uri] = (newMessages, oldMessages);
            foreach (var agent in Accounts.OfType<Agent>().Where(agent => agent.Registered && agent.Uri == uri)) NotifyMessageSummary(agent);
        }
    }

    private static void NotifyMessageSummary(Agent agent)
    {
        var (newMessages, oldMessages) = Mailboxes[agent.Uri];
        Log(4, $"{agent.Uri}: NOTIFY message-summary {newMessages}/{oldMessages}");
        agent.OnMwi?.Invoke($"Messages-Waiting: {(newMessages > 0 ? "yes" : "no")}\r\nMessage-Account: {agent.Uri}\r\nVoice-Message: {newMessages}/{oldMessages} (0/0)\r\n");
    }

    public static int PlayWaveFile(Call call, string? filePath)
    {
        if (!File.Exists(filePath)) return ENotFound;
        call.PlayingFile = filePath;
        return Success;
    }

    public static int StopWaveFile(Call call)
    {
        if (call.PlayingFile is null) return EInvalidOp;
        call.PlayingFile = null;
        return Success;
    }

    /// <summary>Records into the named file (relative to the recording folder), or with none into an Rx and a Tx
    /// file there; the file is created at once and filled when the recording stops.</summary>
    public static int StartRecording(Call call, string? fileName)
    {
        if (call.State != InviteState.Confirmed || call.Recording is not null) return EInvalidOp;
        var folder = _config?.LocalRecordingBaseDir ?? string.Empty;
        var stem = Path.Combine(folder, $"{call.SipCallId.Split('@')[0]}-{DateTime.UtcNow:yyyyMMddHHmmssfff}");
        var recording = fileName is null
            ? new Recording(string.Empty, stem + "-rx.wav", stem + "-tx.wav", true, DateTime.UtcNow)
            : new Recording(Path.Combine(folder, fileName), string.Empty, string.Empty, false, DateTime.UtcNow);
        try
        {
            if (fileName is null) Directory.CreateDirectory(folder);
            WriteRecording(recording, TimeSpan.Zero);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException)
        {
            return ENotFound;
        }

        call.Recording = recording;
        return Success;
    }

    public static int StopRecording(Call call, bool rxTx)
    {
        if (call.Recording?.RxTx != rxTx) return EInvalidOp;
        FinishRecording(call);
        return Success;
    }

    private static void FinishRecording(Call call)
    {
        if (call.Recording is not { } recording) return;
        call.Recording = null;
        WriteRecording(recording, DateTime.UtcNow - recording.Started);
        call.Agent.OnRecordingCompleted?.Invoke(call.Id, recording.File, recording.RxFile, recording.TxFile, recording.RxTx);
    }

    /// <summary>8 kHz 16-bit mono PCM WAV of silence.</summary>
    private static void WriteRecording(Recording recording, TimeSpan length)
    {
        var dataBytes = (int)length.TotalMilliseconds * 16;
        using var buffer = new MemoryStream();
        using (var writer = new BinaryWriter(buffer))
        {
            writer.Write("RIFF"u8); writer.Write(36 + dataBytes); writer.Write("WAVEfmt "u8); writer.Write(16);
            writer.Write((short)1); writer.Write((short)1); writer.Write(8000); writer.Write(16000); writer.Write((short)2); writer.Write((short)16);
            writer.Write("data"u8); writer.Write(dataBytes); writer.Write(new byte[dataBytes]);
        }

        foreach (var file in recording.RxTx ? [recording.RxFile, recording.TxFile] : new[] { recording.File }) File.WriteAllBytes(file, buffer.ToArray());
    }

    public static RtpStatistics RtpStatistics(Call? call)
    {
        var packets = call is null ? 0 : (int)(call.MediaTime(DateTime.UtcNow).TotalMilliseconds / 20);
        return new RtpStatistics { tx_packet_count = packets, rx_packet_count = packets };
    }

    /// <summary>Watches the user on the watcher's host; the state is reported now and whenever it changes.</summary>
    public static int SubscribeBuddy(Agent watcher, string user)
    {
        lock (Gate)
        {
            if (watcher.Account is null || user.Length == 0) return -1;
            var (userPart, host) = Target(user, watcher.Account.Host);
            var id = _nextBuddyId++;
            Buddies[id] = (watcher, $"sip:{userPart}@{host}", null);
            UpdateBuddies();
            return id;
        }
    }

    public static void UnsubscribeBuddy(int id)
    {
        lock (Gate) Buddies.Remove(id);
    }

    private static void UpdateBuddies()
    {
        foreach (var (id, (watcher, uri, reported)) in Buddies.ToList())
        {
            var agent = Accounts.FirstOrDefault(account => account is { Registered: true } && account.Uri == uri);
            var calls = agent is null ? [] : CallsOf(agent).Where(call => call.State != InviteState.Disconnected).ToList();
            var state = agent is null ? BuddyState.Offline
                : calls.Any(call => !call.Incoming || call.State >= InviteState.Connecting) ? BuddyState.OnPhone
                : calls.Count > 0 ? BuddyState.Ringing : BuddyState.Online;
            if (state == reported || !Buddies.ContainsKey(id)) continue;
            Buddies[id] = (watcher, uri, state);
            Raise(watcher.OnBlfState, new BlfStatus { BlfSubscriptionId = id, Uri = uri, SubscriptionState = 4, BuddyState = (int)state });
        }
    }

    public static List<SipAudioDevice> AudioDevices() =>
        _config is null || _config.IsHeadlessClient ? [] : Devices.Select((device, id) => new SipAudioDevice(id, device.Name, device.Microphone, device.Speaker)).ToList();

    /// <summary>-1 selects the default device; any other id must name a device of that direction.</summary>
    public static int SetAudioDevices(int captureDevice, int playbackDevice)
    {
        lock (Gate)
        {
            if (_config is null || _config.IsHeadlessClient) return EInvalidOp;
            var devices = AudioDevices();
            bool Fits(int id, Func<SipAudioDevice, bool> direction) => id == -1 || (id >= 0 && id < devices.Count && direction(devices[id]));
            if (!Fits(captureDevice, device => device.HasMicrophone) || !Fits(playbackDevice, device => device.HasSpeaker)) return EInval;
            (CaptureDevice, PlaybackDevice) = (captureDevice, playbackDevice);
            return Success;
        }
    }

    public static string MakeUri(string user, string host, int port, string parameters, bool addTransport) =>
        $"sip:{user}@{host}{(port > 0 ? $":{port}" : string.Empty)}{parameters}{(addTransport && _config?.SipTransportType is { } transport ? $";transport={transport.ToString().ToLowerInvariant()}" : string.Empty)}";

    public static EndReason Reason(int code, bool incoming) => code switch
    {
        486 or 600 => incoming ? EndReason.LocalBusy : EndReason.RemoteBusy,
        487 => incoming ? EndReason.CallerAbort : EndReason.Unknown,
        404 or 484 or 604 => EndReason.NoUser,
        603 => EndReason.Refused,
        401 or 403 or 407 => EndReason.SecurityDenial,
        408 or 480 => EndReason.Unreachable,
        488 or 606 => EndReason.CapabilityExchange,
        503 => EndReason.OutOfService,
        >= 500 => EndReason.TemporaryFailure,
        _ => EndReason.Unknown,
    };

    private static string ReasonPhrase(int code) => code switch
    {
        180 => "Ringing", 183 => "Session Progress", 200 => "OK", 404 => "Not Found", 408 => "Request Timeout",
        480 => "Temporarily Unavailable", 486 => "Busy Here", 487 => "Request Terminated", 488 => "Not Acceptable Here",
        500 => "Server Internal Error", 503 => "Service Unavailable", 603 => "Decline", _ => string.Empty,
    };

    private static void Report(Call call, InviteState state, int code, string text)
    {
        if (call.State == InviteState.Disconnected) return;
        (call.State, call.Status, call.StatusText) = (state, code, text);
        if (state == InviteState.Confirmed) call.ConnectedAt = DateTime.UtcNow;
        Log(4, $"Call {call.Id} {call.RemoteInfo}: {state} {code} {text}");
        Raise(call.Agent.OnCallState, new CallInfo
        {
            AccountId = call.AccountId, CallId = call.Id, SipCallId = call.SipCallId, CallInviteState = (int)state, SipStatusCode = code,
            SipStatusText = text, RemoteInfo = call.RemoteInfo, AssertedIdentity = call.AssertedIdentity, CallEndReason = (int)call.EndReason,
            HasEarlyMedia = call.EarlyMedia, HasRingBackTone = !call.Incoming && state == InviteState.Early && !call.EarlyMedia,
        });
        UpdateBuddies();
    }

    private static void End(Call call, int code, string text, EndReason reason)
    {
        if (call.State == InviteState.Disconnected) return;
        FinishRecording(call);
        call.EndReason = reason;
        Report(call, InviteState.Disconnected, code, text);
        if (Calls[call.Id] == call) Calls[call.Id] = null;
    }

    /// <summary>User and host of a number or SIP URI; a plain number is on the given host.</summary>
    private static (string User, string Host) Target(string number, string host)
    {
        var uri = number.Trim().Trim('<', '>');
        if (uri.StartsWith("sip:", StringComparison.OrdinalIgnoreCase) || uri.StartsWith("sips:", StringComparison.OrdinalIgnoreCase)) uri = uri[(uri.IndexOf(':') + 1)..];
        uri = uri.Split(';', '?')[0];
        var at = uri.IndexOf('@');
        return at < 0 ? (uri, host) : (uri[..at], uri[(at + 1)..].Split(':')[0]);
    }

    private static Dictionary<string, string> Headers(string parameters)
    {
        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var header in parameters.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries).Select(header => header.Split('=', 2)).Where(pair => pair.Length == 2))
        {
            headers[Uri.UnescapeDataString(header[0]).Trim()] = Uri.UnescapeDataString(header[1]).Trim();
        }

        return headers;
    }
}
