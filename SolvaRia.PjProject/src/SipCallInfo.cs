/// <summary>
/// Wraps a native call information record, giving managed code a call's account, identifiers,
/// invite state, media details, SIP status and end reason. One public constructor fills a new
/// record from a native call info pointer and the other from explicit values; both own the record
/// and rethrow any pending native error. Every property reads or writes a native field directly,
/// and the string properties add a pending-exception check. The record is freed once, by Dispose or
/// by the finalizer, and the handle is then zeroed so later disposal does nothing.
/// </summary>
public class SipCallInfo : global::System.IDisposable {
  private global::System.Runtime.InteropServices.HandleRef swigCPtr;
  protected bool swigCMemOwn;

  /// <summary>
  /// Wraps an existing native pointer. cMemoryOwn decides whether Dispose deletes it, so pass false
  /// for a record that something else owns.
  /// </summary>
  internal SipCallInfo(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// Supplies the handle for native calls; a null wrapper maps to a zero handle instead of
  /// throwing.
  /// </summary>
  internal static global::System.Runtime.InteropServices.HandleRef getCPtr(SipCallInfo obj) {
    return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs only when Dispose was never called, because Dispose suppresses finalization.
  /// </summary>
  ~SipCallInfo() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    global::System.GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The disposing flag is not consulted, so the explicit and the finalizer paths release the
  /// native record the same way.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          SipUserAgentAdaptorPINVOKE.delete_SipCallInfo(swigCPtr);
        }
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// The pointer is read through getCPtr, so a null argument is passed on as a zero pointer. Any
  /// error the native constructor reports is thrown before the object is returned.
  /// </summary>
  public SipCallInfo(SWIGTYPE_p_pjsua_call_info call_info) : this(SipUserAgentAdaptorPINVOKE.new_SipCallInfo__SWIG_0(SWIGTYPE_p_pjsua_call_info.getCPtr(call_info)), true) {
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Builds the record from scalar values. The two strings are marshalled in, while invite_state
  /// and status_code are plain ints with no managed validation.
  /// </summary>
  public SipCallInfo(int account_id, int call_id, string sip_call_id, int invite_state, int status_code, string status_text) : this(SipUserAgentAdaptorPINVOKE.new_SipCallInfo__SWIG_1(account_id, call_id, sip_call_id, invite_state, status_code, status_text), true) {
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  public int AccountId {
    set {
      SipUserAgentAdaptorPINVOKE.SipCallInfo_AccountId_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipCallInfo_AccountId_get(swigCPtr);
      return ret;
    } 
  }

  public int CallId {
    set {
      SipUserAgentAdaptorPINVOKE.SipCallInfo_CallId_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipCallInfo_CallId_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// Kept as a raw int, unlike CallEndReason, which is exposed as an enum.
  /// </summary>
  public int CallInviteState {
    set {
      SipUserAgentAdaptorPINVOKE.SipCallInfo_CallInviteState_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipCallInfo_CallInviteState_get(swigCPtr);
      return ret;
    } 
  }

  public bool HasEarlyMedia {
    set {
      SipUserAgentAdaptorPINVOKE.SipCallInfo_HasEarlyMedia_set(swigCPtr, value);
    } 
    get {
      bool ret = SipUserAgentAdaptorPINVOKE.SipCallInfo_HasEarlyMedia_get(swigCPtr);
      return ret;
    } 
  }

  public bool HasRingBackTone {
    set {
      SipUserAgentAdaptorPINVOKE.SipCallInfo_HasRingBackTone_set(swigCPtr, value);
    } 
    get {
      bool ret = SipUserAgentAdaptorPINVOKE.SipCallInfo_HasRingBackTone_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// As with every string property here, the getter rethrows a pending native error before
  /// returning, so a failed read never yields a silent result.
  /// </summary>
  public string CodecName {
    set {
      SipUserAgentAdaptorPINVOKE.SipCallInfo_CodecName_set(swigCPtr, value);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipCallInfo_CodecName_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public uint ChannelCount {
    set {
      SipUserAgentAdaptorPINVOKE.SipCallInfo_ChannelCount_set(swigCPtr, value);
    } 
    get {
      uint ret = SipUserAgentAdaptorPINVOKE.SipCallInfo_ChannelCount_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// ChannelCount and ClockRate are unsigned, so they accept values from 0 up to uint.MaxValue.
  /// </summary>
  public uint ClockRate {
    set {
      SipUserAgentAdaptorPINVOKE.SipCallInfo_ClockRate_set(swigCPtr, value);
    } 
    get {
      uint ret = SipUserAgentAdaptorPINVOKE.SipCallInfo_ClockRate_get(swigCPtr);
      return ret;
    } 
  }

  public int SipStatusCode {
    set {
      SipUserAgentAdaptorPINVOKE.SipCallInfo_SipStatusCode_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipCallInfo_SipStatusCode_get(swigCPtr);
      return ret;
    } 
  }

  public string SipStatusText {
    set {
      SipUserAgentAdaptorPINVOKE.SipCallInfo_SipStatusText_set(swigCPtr, value);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipCallInfo_SipStatusText_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string SipCallId {
    set {
      SipUserAgentAdaptorPINVOKE.SipCallInfo_SipCallId_set(swigCPtr, value);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipCallInfo_SipCallId_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string RemoteInfo {
    set {
      SipUserAgentAdaptorPINVOKE.SipCallInfo_RemoteInfo_set(swigCPtr, value);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipCallInfo_RemoteInfo_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string AssertedIdentity {
    set {
      SipUserAgentAdaptorPINVOKE.SipCallInfo_AssertedIdentity_set(swigCPtr, value);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipCallInfo_AssertedIdentity_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// The cause code and AsteriskHangupCauseText are separate native fields, and nothing here keeps
  /// them consistent with each other.
  /// </summary>
  public int AsteriskHangupCauseCode {
    set {
      SipUserAgentAdaptorPINVOKE.SipCallInfo_AsteriskHangupCauseCode_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipCallInfo_AsteriskHangupCauseCode_get(swigCPtr);
      return ret;
    } 
  }

  public string AsteriskHangupCauseText {
    set {
      SipUserAgentAdaptorPINVOKE.SipCallInfo_AsteriskHangupCauseText_set(swigCPtr, value);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipCallInfo_AsteriskHangupCauseText_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Crosses the boundary as an int; see CallEndReasons for the numbering.
  /// </summary>
  public SipCallInfo.CallEndReasons CallEndReason {
    set {
      SipUserAgentAdaptorPINVOKE.SipCallInfo_CallEndReason_set(swigCPtr, (int)value);
    } 
    get {
      SipCallInfo.CallEndReasons ret = (SipCallInfo.CallEndReasons)SipUserAgentAdaptorPINVOKE.SipCallInfo_CallEndReason_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// Numbered from 0 in declaration order: Unknown is 0, RemoteHangup 4, NoUser 13 and
  /// LeftConference 15. Inserting a member would shift every later number that is passed to native
  /// code.
  /// </summary>
  public enum CallEndReasons {
    Unknown,
    Transferred,
    CompletedElsewhere,
    CallerAbort,
    RemoteHangup,
    RemoteBusy,
    LocalBusy,
    Refused,
    Unreachable,
    TemporaryFailure,
    OutOfService,
    CapabilityExchange,
    SecurityDenial,
    NoUser,
    Q931Cause,
    LeftConference
  }
}
