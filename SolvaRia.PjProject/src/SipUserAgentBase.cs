/*
 * Wraps a native SIP user agent object behind a managed handle. It forwards account, call,
 * recording, conference, audio-device and logging operations to native entry points through
 * P/Invoke and returns their integer, boolean or wrapped-object results. Instance members pass the
 * stored handle as the first native argument, while static members act without any instance. In
 * the other direction, the public constructor inspects the runtime type by reflection and hands
 * the native side one delegate per overridden callback, so native events reach the managed On*
 * overrides through the private SwigDirectorMethod* bridges. Dispose and the finalizer read an
 * ownership flag before deleting the native object.
 */
using System;
using System.Runtime.InteropServices;

public class SipUserAgentBase : IDisposable {
  /// <summary>
  /// Wraps an existing native pointer without creating anything, and cMemoryOwn decides whether
  /// Dispose will delete it. HandleRef pairs the pointer with this wrapper, so the wrapper stays
  /// reachable for the duration of each P/Invoke call that takes the handle.
  /// </summary>
  internal SipUserAgentBase(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Lets other wrappers pass this object to native calls. A null argument yields a zero handle
  /// rather than a NullReferenceException, so the native function receives a null pointer.
  /// </summary>
  internal static HandleRef getCPtr(SipUserAgentBase obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs only if Dispose was not called, because Dispose suppresses finalization. It takes the
  /// same release path, so an owned native object that was never disposed explicitly is deleted on
  /// the finalizer thread.
  /// </summary>
  ~SipUserAgentBase() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    // Suppressing finalization after release skips the finalizer, which would otherwise run
    // Dispose(false) only to find the handle already zeroed.
    System.GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The disposing flag is not consulted, so explicit and finalizer release behave the same way.
  /// Because the handle is zeroed at the end, repeated calls are no-ops: the first call with a
  /// non-zero handle does the work, and later calls find IntPtr.Zero and return.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    // Locking on the instance serializes concurrent release attempts, so the native delete runs at
    // most once.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // The flag is cleared before the native delete so that no later pass through this method
          // can delete the same pointer again.
          swigCMemOwn = false;
          SipUserAgentAdaptorPINVOKE.delete_SipUserAgentBase(swigCPtr);
        }
        // The handle is zeroed even for non-owning wrappers, which simply forget the pointer.
        // Instance methods called afterwards pass a zero handle to native code.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Values reach native code as their integer positions through the cast in
  /// SetEchoCancellationType: Default is 0, Speex 1, WebRtc 2, WebRtcAec3 3 and RnNoise 4.
  /// Inserting or reordering members changes the number the native side receives.
  /// </summary>
  public enum EchoCancellationType {
    Default,
    Speex,
    WebRtc,
    WebRtcAec3,
    RnNoise
  }

  /// <summary>
  /// Static setup call that takes the configuration and logger wrappers by handle, and a null
  /// argument becomes a zero handle through getCPtr. The native integer status is returned
  /// unchanged, unless a pending native exception is rethrown first.
  /// </summary>
  public static int InitializePjSip(SipUserAgentConfiguration sipUserAgentConfiguration, SipLoggerBase sip_logger) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_InitializePjSip(SipUserAgentConfiguration.getCPtr(sipUserAgentConfiguration), SipLoggerBase.getCPtr(sip_logger));
    // Checks the pending-exception slot filled during the native call. If an exception was stored,
    // it is retrieved and thrown here, and the integer result is discarded.
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Static counterpart of InitializePjSip. It takes no arguments and returns the native status
  /// without a pending-exception check.
  /// </summary>
  public static int UnInitializePjSip() {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_UnInitializePjSip();
    return ret;
  }

  public static int GetMaxAccounts() {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_GetMaxAccounts();
    return ret;
  }

  public static int GetMaxCalls() {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_GetMaxCalls();
    return ret;
  }

  /// <summary>
  /// Creates a new native user agent and marks it as owned, so Dispose deletes it, then registers
  /// the callbacks. Registration has to follow the chained constructor because SwigDirectorConnect
  /// passes swigCPtr to native code.
  /// </summary>
  public SipUserAgentBase() : this(SipUserAgentAdaptorPINVOKE.new_SipUserAgentBase(), true) {
    SwigDirectorConnect();
  }

  /// <summary>
  /// Passes the account configuration by handle along with the register flag. The native status
  /// code is returned as is after the pending-exception check.
  /// </summary>
  public int ConfigureAccount(SipAccountConfiguration sip_account_configuration, bool register_account) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_ConfigureAccount(swigCPtr, SipAccountConfiguration.getCPtr(sip_account_configuration), register_account);
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public int SetAccountRegistration(bool register_account) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_SetAccountRegistration(swigCPtr, register_account);
    return ret;
  }

  public int DeleteAccount() {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_DeleteAccount(swigCPtr);
    return ret;
  }

  public bool HasTransportAndAccount() {
    bool ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_HasTransportAndAccount(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The two overloads reach separate native entry points, __SWIG_0 with parameters and __SWIG_1
  /// without, and both rethrow a pending native exception before returning the status.
  /// </summary>
  public int MakeCall(string phone_number, string parameters) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_MakeCall__SWIG_0(swigCPtr, phone_number, parameters);
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public int MakeCall(string phone_number) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_MakeCall__SWIG_1(swigCPtr, phone_number);
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// call_id is forwarded untouched and interpreted on the native side. These per-call wrappers
  /// return the native integer result without checking for a pending exception.
  /// </summary>
  public int Answer(int call_id) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_Answer(swigCPtr, call_id);
    return ret;
  }

  public int Reject(int call_id) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_Reject(swigCPtr, call_id);
    return ret;
  }

  public int AnswerEx(int call_id, int reason) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_AnswerEx(swigCPtr, call_id, reason);
    return ret;
  }

  public int Hold(int call_id) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_Hold(swigCPtr, call_id);
    return ret;
  }

  public int Retrieve(int call_id) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_Retrieve(swigCPtr, call_id);
    return ret;
  }

  /// <summary>
  /// phone_number crosses as a string, and a pending native exception raised during the transfer is
  /// rethrown here instead of the status being returned.
  /// </summary>
  public int Transfer(int call_id, string phone_number) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_Transfer(swigCPtr, call_id, phone_number);
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public int AttendedTransfer(int call_id, int target_call_id) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_AttendedTransfer(swigCPtr, call_id, target_call_id);
    return ret;
  }

  public int SendDTMF(int call_id, string digits) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_SendDTMF(swigCPtr, call_id, digits);
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// file_name is marshaled as a string. As with the other string-taking calls, a pending native
  /// exception replaces the return value.
  /// </summary>
  public int StartRecording(int call_id, string file_name) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_StartRecording(swigCPtr, call_id, file_name);
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public int StopRecording(int call_id) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_StopRecording(swigCPtr, call_id);
    return ret;
  }

  public int StartRecordingRxTx(int call_id) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_StartRecordingRxTx(swigCPtr, call_id);
    return ret;
  }

  public int StopRecordingRxTx(int call_id) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_StopRecordingRxTx(swigCPtr, call_id);
    return ret;
  }

  public bool IsRecording(int call_id) {
    bool ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_IsRecording(swigCPtr, call_id);
    return ret;
  }

  public bool IsRecordingRxTx(int call_id) {
    bool ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_IsRecordingRxTx(swigCPtr, call_id);
    return ret;
  }

  public int PlayWaveFile(int call_id, string file_path) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_PlayWaveFile(swigCPtr, call_id, file_path);
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public int StopWaveFile(int call_id) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_StopWaveFile(swigCPtr, call_id);
    return ret;
  }

  public int AddToConference(int call_id) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_AddToConference(swigCPtr, call_id);
    return ret;
  }

  public int RemoveFromConference(int call_id) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_RemoveFromConference(swigCPtr, call_id);
    return ret;
  }

  public int SetMute(int call_id, bool mute) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_SetMute(swigCPtr, call_id, mute);
    return ret;
  }

  public int SetMicrophoneGain(int call_id, int percent) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_SetMicrophoneGain(swigCPtr, call_id, percent);
    return ret;
  }

  public int Hangup(int call_id) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_Hangup(swigCPtr, call_id);
    return ret;
  }

  public int HangupEx(int call_id, int reason) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_HangupEx(swigCPtr, call_id, reason);
    return ret;
  }

  public int HangupAllCalls() {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_HangupAllCalls(swigCPtr);
    return ret;
  }

  public int Play2NdCallNotification(int call_id) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_Play2NdCallNotification(swigCPtr, call_id);
    return ret;
  }

  public int SubscribeSipBlf(string user) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_SubscribeSipBlf(swigCPtr, user);
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Unlike SubscribeSipBlf, which returns an integer, this call returns nothing, so the caller
  /// gets no status.
  /// </summary>
  public void UnSubscribeSipBlf(int blf_subscription_id) {
    SipUserAgentAdaptorPINVOKE.SipUserAgentBase_UnSubscribeSipBlf(swigCPtr, blf_subscription_id);
  }

  /// <summary>
  /// Default handling for a native event. When the runtime type overrides this method, the
  /// ...SwigExplicitSipUserAgentBase entry is called, and otherwise the plain entry. The same
  /// branch appears in each of the ten On* methods, and SwigDerivedClassHasMethod decides it by
  /// reflection on every call.
  /// </summary>
  public virtual void OnSipTlsTransportInfo(SipTlsTransportInfo sipTlsTransportInfo) {
    if (SwigDerivedClassHasMethod("OnSipTlsTransportInfo", swigMethodTypes0)) SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipTlsTransportInfoSwigExplicitSipUserAgentBase(swigCPtr, SipTlsTransportInfo.getCPtr(sipTlsTransportInfo)); else SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipTlsTransportInfo(swigCPtr, SipTlsTransportInfo.getCPtr(sipTlsTransportInfo));
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The registration state reaches an override as a non-owning wrapper built in
  /// SwigDirectorMethodOnSipRegState.
  /// </summary>
  public virtual void OnSipRegState(SipRegistrationState regState) {
    if (SwigDerivedClassHasMethod("OnSipRegState", swigMethodTypes1)) SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipRegStateSwigExplicitSipUserAgentBase(swigCPtr, SipRegistrationState.getCPtr(regState)); else SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipRegState(swigCPtr, SipRegistrationState.getCPtr(regState));
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void OnMwi(string info) {
    if (SwigDerivedClassHasMethod("OnMwi", swigMethodTypes2)) SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnMwiSwigExplicitSipUserAgentBase(swigCPtr, info); else SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnMwi(swigCPtr, info);
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void OnSipBlfState(SipBlfStatus sipBuddyInfo) {
    if (SwigDerivedClassHasMethod("OnSipBlfState", swigMethodTypes3)) SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipBlfStateSwigExplicitSipUserAgentBase(swigCPtr, SipBlfStatus.getCPtr(sipBuddyInfo)); else SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipBlfState(swigCPtr, SipBlfStatus.getCPtr(sipBuddyInfo));
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void OnSipNotifyEvent(string event_) {
    if (SwigDerivedClassHasMethod("OnSipNotifyEvent", swigMethodTypes4)) SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipNotifyEventSwigExplicitSipUserAgentBase(swigCPtr, event_); else SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipNotifyEvent(swigCPtr, event_);
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Incoming call details reach an override only through the delegate registered in
  /// SwigDirectorConnect. That delegate exists only if the runtime type overrode this method at
  /// construction time.
  /// </summary>
  public virtual void OnSipIncomingCall(SipIncomingCallInfo sipIncomingCallInfo) {
    if (SwigDerivedClassHasMethod("OnSipIncomingCall", swigMethodTypes5)) SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipIncomingCallSwigExplicitSipUserAgentBase(swigCPtr, SipIncomingCallInfo.getCPtr(sipIncomingCallInfo)); else SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipIncomingCall(swigCPtr, SipIncomingCallInfo.getCPtr(sipIncomingCallInfo));
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// OnSipCallState and OnSipCallData share the SipCallInfo parameter type, so their type arrays
  /// are equal and only the method name passed to the reflection lookup tells them apart.
  /// </summary>
  public virtual void OnSipCallState(SipCallInfo sipCallInfo) {
    if (SwigDerivedClassHasMethod("OnSipCallState", swigMethodTypes6)) SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipCallStateSwigExplicitSipUserAgentBase(swigCPtr, SipCallInfo.getCPtr(sipCallInfo)); else SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipCallState(swigCPtr, SipCallInfo.getCPtr(sipCallInfo));
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void OnSipCallData(SipCallInfo sipCallInfo) {
    if (SwigDerivedClassHasMethod("OnSipCallData", swigMethodTypes7)) SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipCallDataSwigExplicitSipUserAgentBase(swigCPtr, SipCallInfo.getCPtr(sipCallInfo)); else SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipCallData(swigCPtr, SipCallInfo.getCPtr(sipCallInfo));
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Takes plain values, so no wrapper is built and no pending-exception check follows the native
  /// call.
  /// </summary>
  public virtual void OnSipHoldState(int call_id, bool on_hold) {
    if (SwigDerivedClassHasMethod("OnSipHoldState", swigMethodTypes8)) SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipHoldStateSwigExplicitSipUserAgentBase(swigCPtr, call_id, on_hold); else SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipHoldState(swigCPtr, call_id, on_hold);
  }

  public virtual void OnSipRecordingCompleted(int call_id, string file, string rx_file, string tx_file, bool separate_rxtx) {
    if (SwigDerivedClassHasMethod("OnSipRecordingCompleted", swigMethodTypes9)) SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipRecordingCompletedSwigExplicitSipUserAgentBase(swigCPtr, call_id, file, rx_file, tx_file, separate_rxtx); else SipUserAgentAdaptorPINVOKE.SipUserAgentBase_OnSipRecordingCompleted(swigCPtr, call_id, file, rx_file, tx_file, separate_rxtx);
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The native result pointer is wrapped with ownership true, so the returned SipRtpStatistics is
  /// marked as owning its native data and is the caller's to dispose.
  /// </summary>
  public SipRtpStatistics GetRtpStatistics(int call_id) {
    SipRtpStatistics ret = new SipRtpStatistics(SipUserAgentAdaptorPINVOKE.SipUserAgentBase_GetRtpStatistics(swigCPtr, call_id), true);
    return ret;
  }

  public bool IsCallOnHold(int call_id) {
    bool ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_IsCallOnHold(swigCPtr, call_id);
    return ret;
  }

  public void SetAutoAnswerCalls(bool auto_answer) {
    SipUserAgentAdaptorPINVOKE.SipUserAgentBase_SetAutoAnswerCalls(swigCPtr, auto_answer);
  }

  /// <summary>
  /// Static, and follows the same ownership pattern: the returned vector wrapper is marked as
  /// owning its native pointer. refresh is forwarded as is.
  /// </summary>
  public static SipAudioDeviceVector GetAudioDevices(bool refresh) {
    SipAudioDeviceVector ret = new SipAudioDeviceVector(SipUserAgentAdaptorPINVOKE.SipUserAgentBase_GetAudioDevices(refresh), true);
    return ret;
  }

  public static int GetAudioCaptureDeviceId() {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_GetAudioCaptureDeviceId();
    return ret;
  }

  public static int GetAudioPlaybackDeviceId() {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_GetAudioPlaybackDeviceId();
    return ret;
  }

  public static int SetAudioDevices(int rec_device, int play_device) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_SetAudioDevices(rec_device, play_device);
    return ret;
  }

  /// <summary>
  /// Casts the enum to its integer position before crossing into native code, so the member order
  /// in EchoCancellationType is what the native side sees.
  /// </summary>
  public static int SetEchoCancellationType(SipUserAgentBase.EchoCancellationType echo_cancellation_type) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_SetEchoCancellationType((int)echo_cancellation_type);
    return ret;
  }

  public static int SetRnNoiseModelFile(string model_file_name) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_SetRnNoiseModelFile(model_file_name);
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The test result wrapper is created as owning, so disposing it is left to the caller.
  /// </summary>
  public static SipAudioTestResult RunAudioDeviceTest(int rec_device, int play_device) {
    SipAudioTestResult ret = new SipAudioTestResult(SipUserAgentAdaptorPINVOKE.SipUserAgentBase_RunAudioDeviceTest(rec_device, play_device), true);
    return ret;
  }

  /// <summary>
  /// pj_log_level is forwarded as a plain int with no range check in managed code.
  /// </summary>
  public static int ConfigureLogging(int pj_log_level, bool log_sip_messages, bool record_audio) {
    int ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_ConfigureLogging(pj_log_level, log_sip_messages, record_audio);
    return ret;
  }

  public static string make_uri(string userPart, string hostPart, int port, string params_, bool addTransport) {
    string ret = SipUserAgentAdaptorPINVOKE.SipUserAgentBase_make_uri(userPart, hostPart, port, params_, addTransport);
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The native result is an integer cast to CallEndReasons, so a number with no matching member
  /// still yields a value of that enum type. The status code arrives as an opaque pointer wrapper
  /// and is passed by its handle.
  /// </summary>
  public static SipCallInfo.CallEndReasons get_call_end_reason4_status_code(SWIGTYPE_p_pjsip_status_code code, bool incoming_busy) {
    SipCallInfo.CallEndReasons ret = (SipCallInfo.CallEndReasons)SipUserAgentAdaptorPINVOKE.SipUserAgentBase_get_call_end_reason4_status_code(SWIGTYPE_p_pjsip_status_code.getCPtr(code), incoming_busy);
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Signatures seen by native code: object arguments arrive as raw IntPtr values, while strings
  /// and primitives are marshaled directly. The suffixes 0 to 9 line up with swigMethodTypes0-9 and
  /// swigDelegate0-9.
  /// </summary>
  public delegate void SwigDelegateSipUserAgentBase_0(IntPtr sipTlsTransportInfo);
  public delegate void SwigDelegateSipUserAgentBase_1(IntPtr regState);
  public delegate void SwigDelegateSipUserAgentBase_2(string info);
  public delegate void SwigDelegateSipUserAgentBase_3(IntPtr sipBuddyInfo);
  public delegate void SwigDelegateSipUserAgentBase_4(string event_);
  public delegate void SwigDelegateSipUserAgentBase_5(IntPtr sipIncomingCallInfo);
  public delegate void SwigDelegateSipUserAgentBase_6(IntPtr sipCallInfo);
  public delegate void SwigDelegateSipUserAgentBase_7(IntPtr sipCallInfo);
  public delegate void SwigDelegateSipUserAgentBase_8(int call_id, bool on_hold);
  public delegate void SwigDelegateSipUserAgentBase_9(int call_id, string file, string rx_file, string tx_file, bool separate_rxtx);

  /// <summary>
  /// Called once from the public constructor. For each of the ten callbacks, a delegate is created
  /// only when the runtime type overrides the method, and the others stay null. All ten are then
  /// passed in one native call in fixed order. For example, a subclass overriding only
  /// OnSipCallState gets swigDelegate6 set and nine null delegates.
  /// </summary>
  private void SwigDirectorConnect() {
    if (SwigDerivedClassHasMethod("OnSipTlsTransportInfo", swigMethodTypes0))
      swigDelegate0 = new SwigDelegateSipUserAgentBase_0(SwigDirectorMethodOnSipTlsTransportInfo);
    if (SwigDerivedClassHasMethod("OnSipRegState", swigMethodTypes1))
      swigDelegate1 = new SwigDelegateSipUserAgentBase_1(SwigDirectorMethodOnSipRegState);
    if (SwigDerivedClassHasMethod("OnMwi", swigMethodTypes2))
      swigDelegate2 = new SwigDelegateSipUserAgentBase_2(SwigDirectorMethodOnMwi);
    if (SwigDerivedClassHasMethod("OnSipBlfState", swigMethodTypes3))
      swigDelegate3 = new SwigDelegateSipUserAgentBase_3(SwigDirectorMethodOnSipBlfState);
    if (SwigDerivedClassHasMethod("OnSipNotifyEvent", swigMethodTypes4))
      swigDelegate4 = new SwigDelegateSipUserAgentBase_4(SwigDirectorMethodOnSipNotifyEvent);
    if (SwigDerivedClassHasMethod("OnSipIncomingCall", swigMethodTypes5))
      swigDelegate5 = new SwigDelegateSipUserAgentBase_5(SwigDirectorMethodOnSipIncomingCall);
    if (SwigDerivedClassHasMethod("OnSipCallState", swigMethodTypes6))
      swigDelegate6 = new SwigDelegateSipUserAgentBase_6(SwigDirectorMethodOnSipCallState);
    if (SwigDerivedClassHasMethod("OnSipCallData", swigMethodTypes7))
      swigDelegate7 = new SwigDelegateSipUserAgentBase_7(SwigDirectorMethodOnSipCallData);
    if (SwigDerivedClassHasMethod("OnSipHoldState", swigMethodTypes8))
      swigDelegate8 = new SwigDelegateSipUserAgentBase_8(SwigDirectorMethodOnSipHoldState);
    if (SwigDerivedClassHasMethod("OnSipRecordingCompleted", swigMethodTypes9))
      swigDelegate9 = new SwigDelegateSipUserAgentBase_9(SwigDirectorMethodOnSipRecordingCompleted);
    // The delegates are stored in instance fields before being handed over, which keeps them
    // reachable for as long as this object lives. A delegate passed to native code without a
    // managed reference can be collected while native code still holds its function pointer.
    SipUserAgentAdaptorPINVOKE.SipUserAgentBase_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6, swigDelegate7, swigDelegate8, swigDelegate9);
  }

  /// <summary>
  /// Looks up, on the runtime type, an instance method with exactly the given name and parameter
  /// types, public or not, and reports whether its declaring type is a strict subclass. For
  /// example, for class A : SipUserAgentBase overriding OnMwi, the lookup returns A.OnMwi and the
  /// result is true. For a plain SipUserAgentBase, the declaring type is SipUserAgentBase itself,
  /// and IsSubclassOf returns false when a type is compared with itself.
  /// </summary>
  private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
    System.Reflection.MethodInfo methodInfo = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
    // methodInfo is dereferenced without a null check, so the type array passed in must match an
    // existing method signature exactly. Changing an On* signature requires changing its
    // swigMethodTypes array too.
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(SipUserAgentBase));
    return hasDerivedMethod;
  }

  /// <summary>
  /// Native callback target. It wraps the raw pointer with ownership false, so the wrapper is not
  /// marked to delete the native data, and then calls the virtual method, which dispatches to the
  /// override.
  /// </summary>
  private void SwigDirectorMethodOnSipTlsTransportInfo(IntPtr sipTlsTransportInfo) {
    OnSipTlsTransportInfo(new SipTlsTransportInfo(sipTlsTransportInfo, false));
  }

  private void SwigDirectorMethodOnSipRegState(IntPtr regState) {
    OnSipRegState(new SipRegistrationState(regState, false));
  }

  /// <summary>
  /// Strings arrive already marshaled and pass straight to the virtual method without any wrapper.
  /// </summary>
  private void SwigDirectorMethodOnMwi(string info) {
    OnMwi(info);
  }

  private void SwigDirectorMethodOnSipBlfState(IntPtr sipBuddyInfo) {
    OnSipBlfState(new SipBlfStatus(sipBuddyInfo, false));
  }

  private void SwigDirectorMethodOnSipNotifyEvent(string event_) {
    OnSipNotifyEvent(event_);
  }

  private void SwigDirectorMethodOnSipIncomingCall(IntPtr sipIncomingCallInfo) {
    OnSipIncomingCall(new SipIncomingCallInfo(sipIncomingCallInfo, false));
  }

  private void SwigDirectorMethodOnSipCallState(IntPtr sipCallInfo) {
    OnSipCallState(new SipCallInfo(sipCallInfo, false));
  }

  private void SwigDirectorMethodOnSipCallData(IntPtr sipCallInfo) {
    OnSipCallData(new SipCallInfo(sipCallInfo, false));
  }

  /// <summary>
  /// Plain values pass straight through; the virtual call reaches the override that caused this
  /// delegate to be registered.
  /// </summary>
  private void SwigDirectorMethodOnSipHoldState(int call_id, bool on_hold) {
    OnSipHoldState(call_id, on_hold);
  }

  private void SwigDirectorMethodOnSipRecordingCompleted(int call_id, string file, string rx_file, string tx_file, bool separate_rxtx) {
    OnSipRecordingCompleted(call_id, file, rx_file, tx_file, separate_rxtx);
  }

  /// <summary>
  /// Exact parameter lists for the reflection lookup, indexed like the callbacks in
  /// SwigDirectorConnect. They are static and shared by all instances.
  /// </summary>
  private static Type[] swigMethodTypes0 = new Type[] { typeof(SipTlsTransportInfo) };
  private static Type[] swigMethodTypes1 = new Type[] { typeof(SipRegistrationState) };
  private static Type[] swigMethodTypes2 = new Type[] { typeof(string) };
  private static Type[] swigMethodTypes3 = new Type[] { typeof(SipBlfStatus) };
  private static Type[] swigMethodTypes4 = new Type[] { typeof(string) };
  private static Type[] swigMethodTypes5 = new Type[] { typeof(SipIncomingCallInfo) };
  private static Type[] swigMethodTypes6 = new Type[] { typeof(SipCallInfo) };
  private static Type[] swigMethodTypes7 = new Type[] { typeof(SipCallInfo) };
  private static Type[] swigMethodTypes8 = new Type[] { typeof(int), typeof(bool) };
  private static Type[] swigMethodTypes9 = new Type[] { typeof(int), typeof(string), typeof(string), typeof(string), typeof(bool) };
  /// <summary>
  /// Hold the registered delegates for the object's lifetime. A null field means the matching
  /// callback was not overridden when the object was constructed.
  /// </summary>
  private SwigDelegateSipUserAgentBase_0 swigDelegate0;
  private SwigDelegateSipUserAgentBase_1 swigDelegate1;
  private SwigDelegateSipUserAgentBase_2 swigDelegate2;
  private SwigDelegateSipUserAgentBase_3 swigDelegate3;
  private SwigDelegateSipUserAgentBase_4 swigDelegate4;
  private SwigDelegateSipUserAgentBase_5 swigDelegate5;
  private SwigDelegateSipUserAgentBase_6 swigDelegate6;
  private SwigDelegateSipUserAgentBase_7 swigDelegate7;
  private SwigDelegateSipUserAgentBase_8 swigDelegate8;
  private SwigDelegateSipUserAgentBase_9 swigDelegate9;

  /// <summary>
  /// Native pointer passed to every instance call; it is IntPtr.Zero after Dispose.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Decides whether Dispose deletes the native object. It is protected, so derived wrappers can
  /// read or change it, and it is cleared just before deletion.
  /// </summary>
  protected bool swigCMemOwn;
}
