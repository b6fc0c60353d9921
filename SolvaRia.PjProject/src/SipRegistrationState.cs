/*
 * Wraps a native registration-state record behind a handle and exposes its account id,
 * registration and renewal flags, error code and SIP status as properties. Each property reads or
 * writes the native field directly on every access, so no value is cached on the managed side.
 * Native memory is released only through the Dispose path, and only when this wrapper owns it.
 */
using System;
using System.Runtime.InteropServices;

public class SipRegistrationState : IDisposable {
  /// <summary>
  /// Pairs the native pointer with this object so the wrapper stays alive until each interop call
  /// that receives it returns.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True when this wrapper must delete the native object. False when the pointer is only borrowed.
  /// </summary>
  protected bool swigCMemOwn;
  
  internal SipRegistrationState(IntPtr cPtr, bool cMemoryOwn)
  {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(SipRegistrationState obj) {
    // A null wrapper maps to a zero handle, so callers can pass null straight through to native
    // calls.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~SipRegistrationState() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    // Ownership is cleared before the native delete and the handle is zeroed afterwards. Repeated
    // Dispose calls, including the finalizer's, therefore delete the native record at most once.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          SipUserAgentAdaptorPINVOKE.delete_SipRegistrationState(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public SipRegistrationState(SWIGTYPE_p_pjsua_acc_id acc_id, SWIGTYPE_p_pjsua_reg_info info) : this(SipUserAgentAdaptorPINVOKE.new_SipRegistrationState(SWIGTYPE_p_pjsua_acc_id.getCPtr(acc_id), SWIGTYPE_p_pjsua_reg_info.getCPtr(info)), true) {
    // Native errors raised during construction are queued rather than thrown, and this line
    // rethrows them as managed exceptions.
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  public int AccountId {
    set {
      SipUserAgentAdaptorPINVOKE.SipRegistrationState_AccountId_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipRegistrationState_AccountId_get(swigCPtr);
      return ret;
    } 
  }

  public bool IsRegistered {
    set {
      SipUserAgentAdaptorPINVOKE.SipRegistrationState_IsRegistered_set(swigCPtr, value);
    } 
    get {
      bool ret = SipUserAgentAdaptorPINVOKE.SipRegistrationState_IsRegistered_get(swigCPtr);
      return ret;
    } 
  }

  public bool IsRenew {
    set {
      SipUserAgentAdaptorPINVOKE.SipRegistrationState_IsRenew_set(swigCPtr, value);
    } 
    get {
      bool ret = SipUserAgentAdaptorPINVOKE.SipRegistrationState_IsRenew_get(swigCPtr);
      return ret;
    } 
  }

  public int ErrorCode {
    set {
      SipUserAgentAdaptorPINVOKE.SipRegistrationState_ErrorCode_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipRegistrationState_ErrorCode_get(swigCPtr);
      return ret;
    } 
  }

  public int SipStatusCode {
    set {
      SipUserAgentAdaptorPINVOKE.SipRegistrationState_SipStatusCode_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipRegistrationState_SipStatusCode_get(swigCPtr);
      return ret;
    } 
  }

  public string SipStatusText {
    set {
      SipUserAgentAdaptorPINVOKE.SipRegistrationState_SipStatusText_set(swigCPtr, value);
      // String marshalling can queue a native error, so the string accessors check for one after
      // each call, unlike the numeric ones.
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipRegistrationState_SipStatusText_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

}
