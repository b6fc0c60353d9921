/*
 * Wraps a native record describing a TLS transport: its connection state, certificate verification
 * status, remote host and port, and the peer's raw PEM text. Each property forwards to an interop
 * getter or setter on the stored handle. The two string properties also rethrow any error that
 * native code queued during marshalling. The transport state crosses the boundary as an int and is
 * mapped onto the nested SipTransportState enum. Native memory is deleted once, through Dispose or
 * the finalizer, and only when this wrapper owns it.
 */
using System;
using System.Runtime.InteropServices;

public class SipTlsTransportInfo : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;
  
  internal SipTlsTransportInfo(IntPtr cPtr, bool cMemoryOwn)
  {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(SipTlsTransportInfo obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~SipTlsTransportInfo() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    // Locking on the instance keeps concurrent Dispose calls from deleting the native record
    // twice.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          SipUserAgentAdaptorPINVOKE.delete_SipTlsTransportInfo(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Takes ownership of the new native record, then rethrows any error the native constructor
  /// queued.
  /// </summary>
  public SipTlsTransportInfo(SWIGTYPE_p_pjsip_transport_state pjsip_transport_state, SWIGTYPE_p_pj_uint32_t verify_status, SWIGTYPE_p_pj_str_t remote_host, int remote_port, SWIGTYPE_p_pj_str_t remote_raw_pem) : this(SipUserAgentAdaptorPINVOKE.new_SipTlsTransportInfo(SWIGTYPE_p_pjsip_transport_state.getCPtr(pjsip_transport_state), SWIGTYPE_p_pj_uint32_t.getCPtr(verify_status), SWIGTYPE_p_pj_str_t.getCPtr(remote_host), remote_port, SWIGTYPE_p_pj_str_t.getCPtr(remote_raw_pem)), true) {
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  public SipTlsTransportInfo.SipTransportState TransportState {
    set {
      // The enum travels as its int value, so the native numbering must match the declaration
      // order of SipTransportState.
      SipUserAgentAdaptorPINVOKE.SipTlsTransportInfo_TransportState_set(swigCPtr, (int)value);
    } 
    get {
      // Casting an int outside 0 to 3 does not throw. It yields an unnamed SipTransportState
      // value.
      SipTlsTransportInfo.SipTransportState ret = (SipTlsTransportInfo.SipTransportState)SipUserAgentAdaptorPINVOKE.SipTlsTransportInfo_TransportState_get(swigCPtr);
      return ret;
    } 
  }

  public uint VerifyStatus {
    set {
      SipUserAgentAdaptorPINVOKE.SipTlsTransportInfo_VerifyStatus_set(swigCPtr, value);
    } 
    get {
      uint ret = SipUserAgentAdaptorPINVOKE.SipTlsTransportInfo_VerifyStatus_get(swigCPtr);
      return ret;
    } 
  }

  public string RemoteHost {
    set {
      SipUserAgentAdaptorPINVOKE.SipTlsTransportInfo_RemoteHost_set(swigCPtr, value);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipTlsTransportInfo_RemoteHost_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public int RemotePort {
    set {
      SipUserAgentAdaptorPINVOKE.SipTlsTransportInfo_RemotePort_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipTlsTransportInfo_RemotePort_get(swigCPtr);
      return ret;
    } 
  }

  public string RawPem {
    set {
      SipUserAgentAdaptorPINVOKE.SipTlsTransportInfo_RawPem_set(swigCPtr, value);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipTlsTransportInfo_RawPem_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Members take their values by position: Connected is 0, Disconnected 1, Shutdown 2 and Destroy
  /// 3.
  /// </summary>
  public enum SipTransportState {
    Connected,
    Disconnected,
    Shutdown,
    Destroy
  }

}
