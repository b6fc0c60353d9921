/// <summary>
/// Wraps a native record describing an incoming call: account and call ids, call identifier
/// strings, identity and alert strings, and answer hints. It can be filled from a native call info
/// pointer, or from an account id, a call id and a SIP call id; in both cases it owns the new
/// native record. Reads and writes go straight to native fields, and the string accessors also
/// rethrow any native error the call left pending. The native record is deleted once, through
/// Dispose or finalization, and afterwards the handle is zero.
/// </summary>
public class SipIncomingCallInfo : global::System.IDisposable {
  private global::System.Runtime.InteropServices.HandleRef swigCPtr;
  protected bool swigCMemOwn;

  /// <summary>
  /// Wraps an existing native pointer without copying it. Deletion happens on disposal only when
  /// cMemoryOwn is true.
  /// </summary>
  internal SipIncomingCallInfo(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// Static so it also accepts null, which it turns into a zero handle for the native side.
  /// </summary>
  internal static global::System.Runtime.InteropServices.HandleRef getCPtr(SipIncomingCallInfo obj) {
    return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Safety net for wrappers that are never disposed. It runs the same release path as Dispose.
  /// </summary>
  ~SipIncomingCallInfo() {
    Dispose(false);
  }

  /// <summary>
  /// Suppressing finalization after an explicit release avoids a second, redundant pass through
  /// Dispose(false).
  /// </summary>
  public void Dispose() {
    Dispose(true);
    global::System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      // A zero handle means the object was already released or never wrapped anything, so the body
      // is skipped.
      if (swigCPtr.Handle != global::System.IntPtr.Zero) {
        // A non-owning wrapper only forgets its pointer and leaves the native record alive.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          SipUserAgentAdaptorPINVOKE.delete_SipIncomingCallInfo(swigCPtr);
        }
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// The owned record is built from the native call info pointer, and any pending native error is
  /// thrown before the object is handed back.
  /// </summary>
  public SipIncomingCallInfo(SWIGTYPE_p_pjsua_call_info call_info) : this(SipUserAgentAdaptorPINVOKE.new_SipIncomingCallInfo__SWIG_0(SWIGTYPE_p_pjsua_call_info.getCPtr(call_info)), true) {
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Only three fields are supplied, so the other fields hold whatever the native constructor sets.
  /// </summary>
  public SipIncomingCallInfo(int account_id, int call_id, string sip_call_id) : this(SipUserAgentAdaptorPINVOKE.new_SipIncomingCallInfo__SWIG_1(account_id, call_id, sip_call_id), true) {
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  public int AccountId {
    set {
      SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_AccountId_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_AccountId_get(swigCPtr);
      return ret;
    } 
  }

  public int CallId {
    set {
      SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_CallId_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_CallId_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// Independent of AnswerReason; setting one here does not touch the other.
  /// </summary>
  public bool HasAnswerAfter {
    set {
      SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_HasAnswerAfter_set(swigCPtr, value);
    } 
    get {
      bool ret = SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_HasAnswerAfter_get(swigCPtr);
      return ret;
    } 
  }

  public string SipCallId {
    set {
      SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_SipCallId_set(swigCPtr, value);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_SipCallId_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// UciCallId is stored apart from SipCallId, and the two strings are never compared or
  /// synchronised in this class.
  /// </summary>
  public string UciCallId {
    set {
      SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_UciCallId_set(swigCPtr, value);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_UciCallId_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string AssertedIdentity {
    set {
      SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_AssertedIdentity_set(swigCPtr, value);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_AssertedIdentity_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string AlertInfo {
    set {
      SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_AlertInfo_set(swigCPtr, value);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_AlertInfo_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string RemoteInfo {
    set {
      SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_RemoteInfo_set(swigCPtr, value);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_RemoteInfo_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string Diversion {
    set {
      SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_Diversion_set(swigCPtr, value);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_Diversion_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Exposed as a raw int with no enum mapping, so callers must know the native numbering.
  /// </summary>
  public int AnswerReason {
    set {
      SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_AnswerReason_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipIncomingCallInfo_AnswerReason_get(swigCPtr);
      return ret;
    } 
  }

}
