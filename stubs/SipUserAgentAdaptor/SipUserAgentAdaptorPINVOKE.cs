// Stand-in for SWIG's P/Invoke class of the native PJSIP adaptor (not to be had here): the entry points 007's
// proxies call, as managed methods over the simulated native module (Simulation.cs) instead of DllImports.
// Pointers are handles into the module's table; director callbacks arrive as 007's delegate types.
using System.Runtime.InteropServices;
using SipAdaptorStandIn;

internal static class SipUserAgentAdaptorPINVOKE
{
    /// <summary>SWIG's channel for errors raised in native code, read by the proxies after a call.</summary>
    public class SWIGPendingException
    {
        [ThreadStatic] private static Exception? _pending;

        public static bool Pending => _pending is not null;

        /// <summary>
        /// Unlike SWIG's generated class, which throws an ApplicationException when an earlier
        /// pending exception was never retrieved, this stub keeps the first pending exception and
        /// silently drops the later one.
        /// </summary>
        public static void Set(Exception exception) => _pending ??= exception;

        public static Exception Retrieve()
        {
            var exception = _pending!;
            _pending = null;
            return exception;
        }
    }

    /// <summary>SWIG's std::string argument: null is refused with a pending ArgumentNullException.</summary>
    private static string Str(string? value)
    {
        if (value is null) SWIGPendingException.Set(new ArgumentNullException(null, "null string"));
        // SWIG's generated wrapper sets the pending exception and returns at once, so the native
        // operation never runs. Here the caller goes on with an empty string instead. For example,
        // SetRnNoiseModelFile(null) still reaches File.Exists(""), which is false, so it returns
        // ENotFound on top of the pending exception.
        return value ?? string.Empty;
    }

    /// <summary>SWIG's reference argument: a null proxy is refused with a pending ArgumentNullException.</summary>
    private static T? Ref<T>(HandleRef handle) where T : class
    {
        if (handle.Wrapper is null) SWIGPendingException.Set(new ArgumentNullException(null, $"{typeof(T).Name} const & type is null"));
        return handle.Wrapper as T;
    }

    private static Agent Agent(HandleRef self) => Sim.Get<Agent>(self);

    /// <summary>Runs an operation on one of the agent's calls; an unknown call id is PJ_EINVAL.</summary>
    private static int OnCall(HandleRef self, int callId, Func<Call, int> operation)
    {
        lock (Sim.Gate) return Sim.Find(Agent(self), callId) is { } call ? operation(call) : Sim.EInval;
    }

    internal static int CALLDUMP_BUFFER_SIZE_get() => 4096;

    // SipUserAgentBase: the process-wide stack
    internal static int SipUserAgentBase_InitializePjSip(HandleRef configuration, HandleRef logger) =>
        Ref<SipUserAgentConfiguration>(configuration) is { } value ? Sim.Initialize(value, logger.Handle == IntPtr.Zero ? null : Sim.Get<NativeLogger>(logger)) : 0;
    internal static int SipUserAgentBase_UnInitializePjSip() => Sim.Shutdown();
    internal static int SipUserAgentBase_GetMaxAccounts() => Sim.MaxAccounts;
    internal static int SipUserAgentBase_GetMaxCalls() => Sim.MaxCalls;
    internal static int SipUserAgentBase_ConfigureLogging(int pj_log_level, bool log_sip_messages, bool record_audio)
    {
        (Sim.LogLevel, Sim.LogSipMessages, Sim.RecordLocalAudio) = (pj_log_level, log_sip_messages, record_audio);
        return Sim.Success;
    }
    internal static IntPtr SipUserAgentBase_GetAudioDevices(bool refresh) => Sim.New(Sim.AudioDevices());
    internal static int SipUserAgentBase_GetAudioCaptureDeviceId() => Sim.CaptureDevice;
    internal static int SipUserAgentBase_GetAudioPlaybackDeviceId() => Sim.PlaybackDevice;
    internal static int SipUserAgentBase_SetAudioDevices(int rec_device, int play_device) => Sim.SetAudioDevices(rec_device, play_device);
    internal static IntPtr SipUserAgentBase_RunAudioDeviceTest(int rec_device, int play_device) => Sim.New(new AudioTestStat());
    internal static int SipUserAgentBase_SetEchoCancellationType(int type)
    {
        if (type is < 0 or > 4) return Sim.EInval;
        Sim.EchoCancellation = type;
        return Sim.Success;
    }
    internal static int SipUserAgentBase_SetRnNoiseModelFile(string model_file_name)
    {
        var file = Str(model_file_name);
        if (!File.Exists(file)) return Sim.ENotFound;
        Sim.NoiseModelFile = file;
        return Sim.Success;
    }
    internal static string SipUserAgentBase_make_uri(string userPart, string hostPart, int port, string params_, bool addTransport) =>
        Sim.MakeUri(Str(userPart), Str(hostPart), port, Str(params_), addTransport);

    // SipUserAgentBase: one agent and its account
    internal static IntPtr new_SipUserAgentBase() => Sim.New(new Agent());
    internal static void delete_SipUserAgentBase(HandleRef self)
    {
        Sim.DeleteAccount(Agent(self));
        Sim.Delete(self);
    }
    internal static void SipUserAgentBase_director_connect(HandleRef self, Delegate? tlsTransport, Delegate? regState, Delegate? mwi, Delegate? blfState,
        Delegate? notify, Delegate? incomingCall, Delegate? callState, Delegate? callData, Delegate? holdState, Delegate? recordingCompleted)
    {
        var agent = Agent(self);
        (agent.OnTlsTransport, agent.OnRegState, agent.OnBlfState) = (Sim.Callback<Action<IntPtr>>(tlsTransport), Sim.Callback<Action<IntPtr>>(regState), Sim.Callback<Action<IntPtr>>(blfState));
        (agent.OnIncomingCall, agent.OnCallState, agent.OnCallData) = (Sim.Callback<Action<IntPtr>>(incomingCall), Sim.Callback<Action<IntPtr>>(callState), Sim.Callback<Action<IntPtr>>(callData));
        (agent.OnMwi, agent.OnNotify) = (Sim.Callback<Action<string>>(mwi), Sim.Callback<Action<string>>(notify));
        agent.OnHoldState = Sim.Callback<Action<int, bool>>(holdState);
        agent.OnRecordingCompleted = Sim.Callback<Action<int, string, string, string, bool>>(recordingCompleted);
    }
    internal static int SipUserAgentBase_ConfigureAccount(HandleRef self, HandleRef configuration, bool register_account) =>
        Ref<SipAccountConfiguration>(configuration) is { } value ? Sim.ConfigureAccount(Agent(self), value, register_account) : 0;
    internal static int SipUserAgentBase_SetAccountRegistration(HandleRef self, bool register_account) => Sim.SetRegistration(Agent(self), register_account);
    internal static int SipUserAgentBase_DeleteAccount(HandleRef self) => Sim.DeleteAccount(Agent(self));
    internal static bool SipUserAgentBase_HasTransportAndAccount(HandleRef self) => Sim.HasAccount(Agent(self));
    internal static void SipUserAgentBase_SetAutoAnswerCalls(HandleRef self, bool auto_answer) => Agent(self).AutoAnswer = auto_answer;
    internal static int SipUserAgentBase_SubscribeSipBlf(HandleRef self, string user) => Sim.SubscribeBuddy(Agent(self), Str(user));
    internal static void SipUserAgentBase_UnSubscribeSipBlf(HandleRef self, int blf_subscription_id) => Sim.UnsubscribeBuddy(blf_subscription_id);

    // SipUserAgentBase: calls
    internal static int SipUserAgentBase_MakeCall__SWIG_0(HandleRef self, string phone_number, string parameters) => Sim.MakeCall(Agent(self), Str(phone_number), Str(parameters));
    internal static int SipUserAgentBase_MakeCall__SWIG_1(HandleRef self, string phone_number) => Sim.MakeCall(Agent(self), Str(phone_number), string.Empty);
    internal static int SipUserAgentBase_Answer(HandleRef self, int call_id) => OnCall(self, call_id, call => Sim.Respond(call, 200));
    internal static int SipUserAgentBase_AnswerEx(HandleRef self, int call_id, int reason) => OnCall(self, call_id, call => Sim.Respond(call, reason));
    internal static int SipUserAgentBase_Reject(HandleRef self, int call_id) => OnCall(self, call_id, call => Sim.Respond(call, 486));
    internal static int SipUserAgentBase_Hold(HandleRef self, int call_id) => OnCall(self, call_id, call => Sim.Hold(call, true));
    internal static int SipUserAgentBase_Retrieve(HandleRef self, int call_id) => OnCall(self, call_id, call => Sim.Hold(call, false));
    internal static bool SipUserAgentBase_IsCallOnHold(HandleRef self, int call_id) => OnCall(self, call_id, call => call.OnHold ? 1 : 0) == 1;
    internal static int SipUserAgentBase_Transfer(HandleRef self, int call_id, string phone_number) => OnCall(self, call_id, call => Sim.Transfer(call, Str(phone_number)));
    internal static int SipUserAgentBase_AttendedTransfer(HandleRef self, int call_id, int target_call_id) =>
        OnCall(self, call_id, call => Sim.Find(call.Agent, target_call_id) is { } target ? Sim.AttendedTransfer(call, target) : Sim.EInval);
    internal static int SipUserAgentBase_SendDTMF(HandleRef self, int call_id, string digits) => OnCall(self, call_id, call => Sim.SendDtmf(call, Str(digits)));
    internal static int SipUserAgentBase_StartRecording(HandleRef self, int call_id, string file_name) => OnCall(self, call_id, call => Sim.StartRecording(call, Str(file_name)));
    internal static int SipUserAgentBase_StopRecording(HandleRef self, int call_id) => OnCall(self, call_id, call => Sim.StopRecording(call, false));
    internal static int SipUserAgentBase_StartRecordingRxTx(HandleRef self, int call_id) => OnCall(self, call_id, call => Sim.StartRecording(call, null));
    internal static int SipUserAgentBase_StopRecordingRxTx(HandleRef self, int call_id) => OnCall(self, call_id, call => Sim.StopRecording(call, true));
    internal static bool SipUserAgentBase_IsRecording(HandleRef self, int call_id) => OnCall(self, call_id, call => call.Recording is { RxTx: false } ? 1 : 0) == 1;
    internal static bool SipUserAgentBase_IsRecordingRxTx(HandleRef self, int call_id) => OnCall(self, call_id, call => call.Recording is { RxTx: true } ? 1 : 0) == 1;
    internal static int SipUserAgentBase_PlayWaveFile(HandleRef self, int call_id, string file_path) => OnCall(self, call_id, call => Sim.PlayWaveFile(call, Str(file_path)));
    internal static int SipUserAgentBase_StopWaveFile(HandleRef self, int call_id) => OnCall(self, call_id, Sim.StopWaveFile);
    internal static int SipUserAgentBase_AddToConference(HandleRef self, int call_id) => OnCall(self, call_id, call => Sim.Conference(call, true));
    internal static int SipUserAgentBase_RemoveFromConference(HandleRef self, int call_id) => OnCall(self, call_id, call => Sim.Conference(call, false));
    internal static int SipUserAgentBase_SetMute(HandleRef self, int call_id, bool mute) => OnCall(self, call_id, call => { call.Muted = mute; return Sim.Success; });
    internal static int SipUserAgentBase_SetMicrophoneGain(HandleRef self, int call_id, int percent) => OnCall(self, call_id, call => { call.MicrophoneGain = percent; return Sim.Success; });
    internal static int SipUserAgentBase_Play2NdCallNotification(HandleRef self, int call_id) => OnCall(self, call_id, _ => Sim.Success);
    internal static int SipUserAgentBase_Hangup(HandleRef self, int call_id) => OnCall(self, call_id, call => Sim.Hangup(call, 0));
    internal static int SipUserAgentBase_HangupEx(HandleRef self, int call_id, int reason) => OnCall(self, call_id, call => Sim.Hangup(call, reason));
    internal static int SipUserAgentBase_HangupAllCalls(HandleRef self)
    {
        lock (Sim.Gate) Sim.CallsOf(Agent(self)).ForEach(call => Sim.Hangup(call, 0));
        return Sim.Success;
    }
    internal static IntPtr SipUserAgentBase_GetRtpStatistics(HandleRef self, int call_id)
    {
        lock (Sim.Gate) return Sim.New(Sim.RtpStatistics(Sim.Find(Agent(self), call_id)));
    }

    // SipUserAgentBase: the native base versions of the director methods do nothing
    internal static void SipUserAgentBase_OnSipTlsTransportInfo(HandleRef self, HandleRef info) { }
    internal static void SipUserAgentBase_OnSipTlsTransportInfoSwigExplicitSipUserAgentBase(HandleRef self, HandleRef info) { }
    internal static void SipUserAgentBase_OnSipRegState(HandleRef self, HandleRef regState) { }
    internal static void SipUserAgentBase_OnSipRegStateSwigExplicitSipUserAgentBase(HandleRef self, HandleRef regState) { }
    internal static void SipUserAgentBase_OnMwi(HandleRef self, string info) { }
    internal static void SipUserAgentBase_OnMwiSwigExplicitSipUserAgentBase(HandleRef self, string info) { }
    internal static void SipUserAgentBase_OnSipBlfState(HandleRef self, HandleRef info) { }
    internal static void SipUserAgentBase_OnSipBlfStateSwigExplicitSipUserAgentBase(HandleRef self, HandleRef info) { }
    internal static void SipUserAgentBase_OnSipNotifyEvent(HandleRef self, string event_) { }
    internal static void SipUserAgentBase_OnSipNotifyEventSwigExplicitSipUserAgentBase(HandleRef self, string event_) { }
    internal static void SipUserAgentBase_OnSipIncomingCall(HandleRef self, HandleRef info) { }
    internal static void SipUserAgentBase_OnSipIncomingCallSwigExplicitSipUserAgentBase(HandleRef self, HandleRef info) { }
    internal static void SipUserAgentBase_OnSipCallState(HandleRef self, HandleRef info) { }
    internal static void SipUserAgentBase_OnSipCallStateSwigExplicitSipUserAgentBase(HandleRef self, HandleRef info) { }
    internal static void SipUserAgentBase_OnSipCallData(HandleRef self, HandleRef info) { }
    internal static void SipUserAgentBase_OnSipCallDataSwigExplicitSipUserAgentBase(HandleRef self, HandleRef info) { }
    internal static void SipUserAgentBase_OnSipHoldState(HandleRef self, int call_id, bool on_hold) { }
    internal static void SipUserAgentBase_OnSipHoldStateSwigExplicitSipUserAgentBase(HandleRef self, int call_id, bool on_hold) { }
    internal static void SipUserAgentBase_OnSipRecordingCompleted(HandleRef self, int call_id, string file, string rx_file, string tx_file, bool separate_rxtx) { }
    internal static void SipUserAgentBase_OnSipRecordingCompletedSwigExplicitSipUserAgentBase(HandleRef self, int call_id, string file, string rx_file, string tx_file, bool separate_rxtx) { }

    // SipLoggerBase: the native default writes nowhere; a connected override receives the log lines
    internal static IntPtr new_SipLoggerBase() => Sim.New(new NativeLogger());
    internal static void delete_SipLoggerBase(HandleRef self) => Sim.Delete(self);
    internal static void SipLoggerBase_director_connect(HandleRef self, Delegate? log) => Sim.Get<NativeLogger>(self).Log = Sim.Callback<Action<int, string, int>>(log);
    internal static void SipLoggerBase_Log(HandleRef self, int level, string data, int len) { }
    internal static void SipLoggerBase_LogSwigExplicitSipLoggerBase(HandleRef self, int level, string data, int len) { }

    // Constructors of the native structs; those from PJSIP structs start from zeroed values (no PJSIP here)
    internal static IntPtr new_SipAudioTestStat__SWIG_0(HandleRef stat) => Sim.New(new AudioTestStat());
    internal static IntPtr new_SipAudioTestStat__SWIG_1() => Sim.New(new AudioTestStat());
    internal static IntPtr new_SipBlfStatus__SWIG_0() => Sim.New(new BlfStatus());
    internal static IntPtr new_SipBlfStatus__SWIG_1(HandleRef buddy_info) => Sim.New(new BlfStatus());
    internal static IntPtr new_SipCallInfo__SWIG_0(HandleRef call_info) => Sim.New(new CallInfo());
    internal static IntPtr new_SipCallInfo__SWIG_1(int account_id, int call_id, string sip_call_id, int invite_state, int status_code, string status_text) =>
        Sim.New(new CallInfo { AccountId = account_id, CallId = call_id, SipCallId = Str(sip_call_id), CallInviteState = invite_state, SipStatusCode = status_code, SipStatusText = Str(status_text) });
    internal static IntPtr new_SipIncomingCallInfo__SWIG_0(HandleRef call_info) => Sim.New(new IncomingCallInfo());
    internal static IntPtr new_SipIncomingCallInfo__SWIG_1(int account_id, int call_id, string sip_call_id) =>
        Sim.New(new IncomingCallInfo { AccountId = account_id, CallId = call_id, SipCallId = Str(sip_call_id) });
    internal static IntPtr new_SipRegistrationState(HandleRef acc_id, HandleRef info) => Sim.New(new RegState());
    internal static IntPtr new_SipRtpStatistics__SWIG_0() => Sim.New(new RtpStatistics());
    internal static IntPtr new_SipRtpStatistics__SWIG_1(int tx_packets, int rx_packets, int tx_loss, int rx_loss) =>
        Sim.New(new RtpStatistics { tx_packet_count = tx_packets, rx_packet_count = rx_packets, tx_packet_lost_count = tx_loss, rx_packet_lost_count = rx_loss });
    internal static int SipUserAgentBase_get_call_end_reason4_status_code(HandleRef code, bool incoming_busy) => (int)EndReason.Unknown;
    internal static IntPtr new_SipTlsTransportInfo(HandleRef state, HandleRef verify_status, HandleRef remote_host, int remote_port, HandleRef remote_raw_pem) =>
        Sim.New(new TlsInfo { RemotePort = remote_port });

    // SipAudioTestStat (AudioTestStat)
    internal static uint SipAudioTestStat_FrameCount_get(HandleRef self) => Sim.Get<AudioTestStat>(self).FrameCount;
    internal static void SipAudioTestStat_FrameCount_set(HandleRef self, uint value) => Sim.Get<AudioTestStat>(self).FrameCount = value;
    internal static uint SipAudioTestStat_MinInterval_get(HandleRef self) => Sim.Get<AudioTestStat>(self).MinInterval;
    internal static void SipAudioTestStat_MinInterval_set(HandleRef self, uint value) => Sim.Get<AudioTestStat>(self).MinInterval = value;
    internal static uint SipAudioTestStat_MaxInterval_get(HandleRef self) => Sim.Get<AudioTestStat>(self).MaxInterval;
    internal static void SipAudioTestStat_MaxInterval_set(HandleRef self, uint value) => Sim.Get<AudioTestStat>(self).MaxInterval = value;
    internal static uint SipAudioTestStat_AvgInterval_get(HandleRef self) => Sim.Get<AudioTestStat>(self).AvgInterval;
    internal static void SipAudioTestStat_AvgInterval_set(HandleRef self, uint value) => Sim.Get<AudioTestStat>(self).AvgInterval = value;
    internal static uint SipAudioTestStat_DevInterval_get(HandleRef self) => Sim.Get<AudioTestStat>(self).DevInterval;
    internal static void SipAudioTestStat_DevInterval_set(HandleRef self, uint value) => Sim.Get<AudioTestStat>(self).DevInterval = value;
    internal static uint SipAudioTestStat_MaxBurst_get(HandleRef self) => Sim.Get<AudioTestStat>(self).MaxBurst;
    internal static void SipAudioTestStat_MaxBurst_set(HandleRef self, uint value) => Sim.Get<AudioTestStat>(self).MaxBurst = value;
    internal static void delete_SipAudioTestStat(HandleRef self) => Sim.Delete(self);
    // SipBlfStatus (BlfStatus)
    internal static int SipBlfStatus_BlfSubscriptionId_get(HandleRef self) => Sim.Get<BlfStatus>(self).BlfSubscriptionId;
    internal static void SipBlfStatus_BlfSubscriptionId_set(HandleRef self, int value) => Sim.Get<BlfStatus>(self).BlfSubscriptionId = value;
    internal static string SipBlfStatus_Uri_get(HandleRef self) => Sim.Get<BlfStatus>(self).Uri;
    internal static void SipBlfStatus_Uri_set(HandleRef self, string value) => Sim.Get<BlfStatus>(self).Uri = value;
    internal static int SipBlfStatus_SubscriptionState_get(HandleRef self) => Sim.Get<BlfStatus>(self).SubscriptionState;
    internal static void SipBlfStatus_SubscriptionState_set(HandleRef self, int value) => Sim.Get<BlfStatus>(self).SubscriptionState = value;
    internal static uint SipBlfStatus_SubscriptionTerminationCode_get(HandleRef self) => Sim.Get<BlfStatus>(self).SubscriptionTerminationCode;
    internal static void SipBlfStatus_SubscriptionTerminationCode_set(HandleRef self, uint value) => Sim.Get<BlfStatus>(self).SubscriptionTerminationCode = value;
    internal static string SipBlfStatus_SubscriptionTerminationReason_get(HandleRef self) => Sim.Get<BlfStatus>(self).SubscriptionTerminationReason;
    internal static void SipBlfStatus_SubscriptionTerminationReason_set(HandleRef self, string value) => Sim.Get<BlfStatus>(self).SubscriptionTerminationReason = value;
    internal static int SipBlfStatus_BuddyState_get(HandleRef self) => Sim.Get<BlfStatus>(self).BuddyState;
    internal static void SipBlfStatus_BuddyState_set(HandleRef self, int value) => Sim.Get<BlfStatus>(self).BuddyState = value;
    internal static void delete_SipBlfStatus(HandleRef self) => Sim.Delete(self);
    // SipCallInfo (CallInfo)
    internal static int SipCallInfo_AccountId_get(HandleRef self) => Sim.Get<CallInfo>(self).AccountId;
    internal static void SipCallInfo_AccountId_set(HandleRef self, int value) => Sim.Get<CallInfo>(self).AccountId = value;
    internal static int SipCallInfo_CallId_get(HandleRef self) => Sim.Get<CallInfo>(self).CallId;
    internal static void SipCallInfo_CallId_set(HandleRef self, int value) => Sim.Get<CallInfo>(self).CallId = value;
    internal static int SipCallInfo_CallInviteState_get(HandleRef self) => Sim.Get<CallInfo>(self).CallInviteState;
    internal static void SipCallInfo_CallInviteState_set(HandleRef self, int value) => Sim.Get<CallInfo>(self).CallInviteState = value;
    internal static bool SipCallInfo_HasEarlyMedia_get(HandleRef self) => Sim.Get<CallInfo>(self).HasEarlyMedia;
    internal static void SipCallInfo_HasEarlyMedia_set(HandleRef self, bool value) => Sim.Get<CallInfo>(self).HasEarlyMedia = value;
    internal static bool SipCallInfo_HasRingBackTone_get(HandleRef self) => Sim.Get<CallInfo>(self).HasRingBackTone;
    internal static void SipCallInfo_HasRingBackTone_set(HandleRef self, bool value) => Sim.Get<CallInfo>(self).HasRingBackTone = value;
    internal static string SipCallInfo_CodecName_get(HandleRef self) => Sim.Get<CallInfo>(self).CodecName;
    internal static void SipCallInfo_CodecName_set(HandleRef self, string value) => Sim.Get<CallInfo>(self).CodecName = value;
    internal static uint SipCallInfo_ChannelCount_get(HandleRef self) => Sim.Get<CallInfo>(self).ChannelCount;
    internal static void SipCallInfo_ChannelCount_set(HandleRef self, uint value) => Sim.Get<CallInfo>(self).ChannelCount = value;
    internal static uint SipCallInfo_ClockRate_get(HandleRef self) => Sim.Get<CallInfo>(self).ClockRate;
    internal static void SipCallInfo_ClockRate_set(HandleRef self, uint value) => Sim.Get<CallInfo>(self).ClockRate = value;
    internal static int SipCallInfo_SipStatusCode_get(HandleRef self) => Sim.Get<CallInfo>(self).SipStatusCode;
    internal static void SipCallInfo_SipStatusCode_set(HandleRef self, int value) => Sim.Get<CallInfo>(self).SipStatusCode = value;
    internal static string SipCallInfo_SipStatusText_get(HandleRef self) => Sim.Get<CallInfo>(self).SipStatusText;
    internal static void SipCallInfo_SipStatusText_set(HandleRef self, string value) => Sim.Get<CallInfo>(self).SipStatusText = value;
    internal static string SipCallInfo_SipCallId_get(HandleRef self) => Sim.Get<CallInfo>(self).SipCallId;
    internal static void SipCallInfo_SipCallId_set(HandleRef self, string value) => Sim.Get<CallInfo>(self).SipCallId = value;
    internal static string SipCallInfo_RemoteInfo_get(HandleRef self) => Sim.Get<CallInfo>(self).RemoteInfo;
    internal static void SipCallInfo_RemoteInfo_set(HandleRef self, string value) => Sim.Get<CallInfo>(self).RemoteInfo = value;
    internal static string SipCallInfo_AssertedIdentity_get(HandleRef self) => Sim.Get<CallInfo>(self).AssertedIdentity;
    internal static void SipCallInfo_AssertedIdentity_set(HandleRef self, string value) => Sim.Get<CallInfo>(self).AssertedIdentity = value;
    internal static int SipCallInfo_AsteriskHangupCauseCode_get(HandleRef self) => Sim.Get<CallInfo>(self).AsteriskHangupCauseCode;
    internal static void SipCallInfo_AsteriskHangupCauseCode_set(HandleRef self, int value) => Sim.Get<CallInfo>(self).AsteriskHangupCauseCode = value;
    internal static string SipCallInfo_AsteriskHangupCauseText_get(HandleRef self) => Sim.Get<CallInfo>(self).AsteriskHangupCauseText;
    internal static void SipCallInfo_AsteriskHangupCauseText_set(HandleRef self, string value) => Sim.Get<CallInfo>(self).AsteriskHangupCauseText = value;
    internal static int SipCallInfo_CallEndReason_get(HandleRef self) => Sim.Get<CallInfo>(self).CallEndReason;
    internal static void SipCallInfo_CallEndReason_set(HandleRef self, int value) => Sim.Get<CallInfo>(self).CallEndReason = value;
    internal static void delete_SipCallInfo(HandleRef self) => Sim.Delete(self);
    // SipIncomingCallInfo (IncomingCallInfo)
    internal static int SipIncomingCallInfo_AccountId_get(HandleRef self) => Sim.Get<IncomingCallInfo>(self).AccountId;
    internal static void SipIncomingCallInfo_AccountId_set(HandleRef self, int value) => Sim.Get<IncomingCallInfo>(self).AccountId = value;
    internal static int SipIncomingCallInfo_CallId_get(HandleRef self) => Sim.Get<IncomingCallInfo>(self).CallId;
    internal static void SipIncomingCallInfo_CallId_set(HandleRef self, int value) => Sim.Get<IncomingCallInfo>(self).CallId = value;
    internal static bool SipIncomingCallInfo_HasAnswerAfter_get(HandleRef self) => Sim.Get<IncomingCallInfo>(self).HasAnswerAfter;
    internal static void SipIncomingCallInfo_HasAnswerAfter_set(HandleRef self, bool value) => Sim.Get<IncomingCallInfo>(self).HasAnswerAfter = value;
    internal static string SipIncomingCallInfo_SipCallId_get(HandleRef self) => Sim.Get<IncomingCallInfo>(self).SipCallId;
    internal static void SipIncomingCallInfo_SipCallId_set(HandleRef self, string value) => Sim.Get<IncomingCallInfo>(self).SipCallId = value;
    internal static string SipIncomingCallInfo_UciCallId_get(HandleRef self) => Sim.Get<IncomingCallInfo>(self).UciCallId;
    internal static void SipIncomingCallInfo_UciCallId_set(HandleRef self, string value) => Sim.Get<IncomingCallInfo>(self).UciCallId = value;
    internal static string SipIncomingCallInfo_AssertedIdentity_get(HandleRef self) => Sim.Get<IncomingCallInfo>(self).AssertedIdentity;
    internal static void SipIncomingCallInfo_AssertedIdentity_set(HandleRef self, string value) => Sim.Get<IncomingCallInfo>(self).AssertedIdentity = value;
    internal static string SipIncomingCallInfo_AlertInfo_get(HandleRef self) => Sim.Get<IncomingCallInfo>(self).AlertInfo;
    internal static void SipIncomingCallInfo_AlertInfo_set(HandleRef self, string value) => Sim.Get<IncomingCallInfo>(self).AlertInfo = value;
    internal static string SipIncomingCallInfo_RemoteInfo_get(HandleRef self) => Sim.Get<IncomingCallInfo>(self).RemoteInfo;
    internal static void SipIncomingCallInfo_RemoteInfo_set(HandleRef self, string value) => Sim.Get<IncomingCallInfo>(self).RemoteInfo = value;
    internal static string SipIncomingCallInfo_Diversion_get(HandleRef self) => Sim.Get<IncomingCallInfo>(self).Diversion;
    internal static void SipIncomingCallInfo_Diversion_set(HandleRef self, string value) => Sim.Get<IncomingCallInfo>(self).Diversion = value;
    internal static int SipIncomingCallInfo_AnswerReason_get(HandleRef self) => Sim.Get<IncomingCallInfo>(self).AnswerReason;
    internal static void SipIncomingCallInfo_AnswerReason_set(HandleRef self, int value) => Sim.Get<IncomingCallInfo>(self).AnswerReason = value;
    internal static void delete_SipIncomingCallInfo(HandleRef self) => Sim.Delete(self);
    // SipRegistrationState (RegState)
    internal static int SipRegistrationState_AccountId_get(HandleRef self) => Sim.Get<RegState>(self).AccountId;
    internal static void SipRegistrationState_AccountId_set(HandleRef self, int value) => Sim.Get<RegState>(self).AccountId = value;
    internal static bool SipRegistrationState_IsRegistered_get(HandleRef self) => Sim.Get<RegState>(self).IsRegistered;
    internal static void SipRegistrationState_IsRegistered_set(HandleRef self, bool value) => Sim.Get<RegState>(self).IsRegistered = value;
    internal static bool SipRegistrationState_IsRenew_get(HandleRef self) => Sim.Get<RegState>(self).IsRenew;
    internal static void SipRegistrationState_IsRenew_set(HandleRef self, bool value) => Sim.Get<RegState>(self).IsRenew = value;
    internal static int SipRegistrationState_ErrorCode_get(HandleRef self) => Sim.Get<RegState>(self).ErrorCode;
    internal static void SipRegistrationState_ErrorCode_set(HandleRef self, int value) => Sim.Get<RegState>(self).ErrorCode = value;
    internal static int SipRegistrationState_SipStatusCode_get(HandleRef self) => Sim.Get<RegState>(self).SipStatusCode;
    internal static void SipRegistrationState_SipStatusCode_set(HandleRef self, int value) => Sim.Get<RegState>(self).SipStatusCode = value;
    internal static string SipRegistrationState_SipStatusText_get(HandleRef self) => Sim.Get<RegState>(self).SipStatusText;
    internal static void SipRegistrationState_SipStatusText_set(HandleRef self, string value) => Sim.Get<RegState>(self).SipStatusText = value;
    internal static void delete_SipRegistrationState(HandleRef self) => Sim.Delete(self);
    // SipRtpStatistics (RtpStatistics)
    internal static int SipRtpStatistics_tx_packet_count_get(HandleRef self) => Sim.Get<RtpStatistics>(self).tx_packet_count;
    internal static void SipRtpStatistics_tx_packet_count_set(HandleRef self, int value) => Sim.Get<RtpStatistics>(self).tx_packet_count = value;
    internal static int SipRtpStatistics_rx_packet_count_get(HandleRef self) => Sim.Get<RtpStatistics>(self).rx_packet_count;
    internal static void SipRtpStatistics_rx_packet_count_set(HandleRef self, int value) => Sim.Get<RtpStatistics>(self).rx_packet_count = value;
    internal static int SipRtpStatistics_tx_packet_lost_count_get(HandleRef self) => Sim.Get<RtpStatistics>(self).tx_packet_lost_count;
    internal static void SipRtpStatistics_tx_packet_lost_count_set(HandleRef self, int value) => Sim.Get<RtpStatistics>(self).tx_packet_lost_count = value;
    internal static int SipRtpStatistics_rx_packet_lost_count_get(HandleRef self) => Sim.Get<RtpStatistics>(self).rx_packet_lost_count;
    internal static void SipRtpStatistics_rx_packet_lost_count_set(HandleRef self, int value) => Sim.Get<RtpStatistics>(self).rx_packet_lost_count = value;
    internal static void delete_SipRtpStatistics(HandleRef self) => Sim.Delete(self);
    // SipTlsTransportInfo (TlsInfo)
    internal static int SipTlsTransportInfo_TransportState_get(HandleRef self) => Sim.Get<TlsInfo>(self).TransportState;
    internal static void SipTlsTransportInfo_TransportState_set(HandleRef self, int value) => Sim.Get<TlsInfo>(self).TransportState = value;
    internal static uint SipTlsTransportInfo_VerifyStatus_get(HandleRef self) => Sim.Get<TlsInfo>(self).VerifyStatus;
    internal static void SipTlsTransportInfo_VerifyStatus_set(HandleRef self, uint value) => Sim.Get<TlsInfo>(self).VerifyStatus = value;
    internal static string SipTlsTransportInfo_RemoteHost_get(HandleRef self) => Sim.Get<TlsInfo>(self).RemoteHost;
    internal static void SipTlsTransportInfo_RemoteHost_set(HandleRef self, string value) => Sim.Get<TlsInfo>(self).RemoteHost = value;
    internal static int SipTlsTransportInfo_RemotePort_get(HandleRef self) => Sim.Get<TlsInfo>(self).RemotePort;
    internal static void SipTlsTransportInfo_RemotePort_set(HandleRef self, int value) => Sim.Get<TlsInfo>(self).RemotePort = value;
    internal static string SipTlsTransportInfo_RawPem_get(HandleRef self) => Sim.Get<TlsInfo>(self).RawPem;
    internal static void SipTlsTransportInfo_RawPem_set(HandleRef self, string value) => Sim.Get<TlsInfo>(self).RawPem = value;
    internal static void delete_SipTlsTransportInfo(HandleRef self) => Sim.Delete(self);
}
