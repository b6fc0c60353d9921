/// <summary>
/// Wraps a native status record that pairs a buddy's subscription state with that buddy's presence
/// state. The public constructors create and own the native record, Dispose or the finalizer
/// deletes it once, and every property forwards to a native accessor. String properties check for a
/// pending native exception after each call and rethrow it, while numeric and enum properties do
/// not. Both nested enums cross the boundary as plain ints, so their member order fixes the numbers
/// the native side sees.
/// </summary>
public class SipBlfStatus : global::System.IDisposable {
  private global::System.Runtime.InteropServices.HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal SipBlfStatus(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  internal static global::System.Runtime.InteropServices.HandleRef getCPtr(SipBlfStatus obj) {
    return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~SipBlfStatus() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    global::System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    // Locking on this instance stops two concurrent Dispose calls from both passing the zero check
    // and deleting the record twice.
    lock(this) {
      if (swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          SipUserAgentAdaptorPINVOKE.delete_SipBlfStatus(swigCPtr);
        }
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Creates an owned native record with default contents.
  /// </summary>
  public SipBlfStatus() : this(SipUserAgentAdaptorPINVOKE.new_SipBlfStatus__SWIG_0(), true) {
  }

  /// <summary>
  /// Fills a new owned record from the buddy info pointer. A null wrapper becomes a zero pointer
  /// through getCPtr, and an error raised natively is rethrown here.
  /// </summary>
  public SipBlfStatus(SWIGTYPE_p_pjsua_buddy_info buddy_info) : this(SipUserAgentAdaptorPINVOKE.new_SipBlfStatus__SWIG_1(SWIGTYPE_p_pjsua_buddy_info.getCPtr(buddy_info)), true) {
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  public int BlfSubscriptionId {
    set {
      SipUserAgentAdaptorPINVOKE.SipBlfStatus_BlfSubscriptionId_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipBlfStatus_BlfSubscriptionId_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// The setter marshals the string into the native field, and both accessors rethrow a pending
  /// native error after the call instead of letting it go unnoticed.
  /// </summary>
  public string Uri {
    set {
      SipUserAgentAdaptorPINVOKE.SipBlfStatus_Uri_set(swigCPtr, value);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipBlfStatus_Uri_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Stored natively as an int. The getter casts it back without a range check, so an unlisted
  /// number yields an undefined enum value rather than an exception.
  /// </summary>
  public SipBlfStatus.SipSubscriptionState SubscriptionState {
    set {
      SipUserAgentAdaptorPINVOKE.SipBlfStatus_SubscriptionState_set(swigCPtr, (int)value);
    } 
    get {
      SipBlfStatus.SipSubscriptionState ret = (SipBlfStatus.SipSubscriptionState)SipUserAgentAdaptorPINVOKE.SipBlfStatus_SubscriptionState_get(swigCPtr);
      return ret;
    } 
  }

  public uint SubscriptionTerminationCode {
    set {
      SipUserAgentAdaptorPINVOKE.SipBlfStatus_SubscriptionTerminationCode_set(swigCPtr, value);
    } 
    get {
      uint ret = SipUserAgentAdaptorPINVOKE.SipBlfStatus_SubscriptionTerminationCode_get(swigCPtr);
      return ret;
    } 
  }

  public string SubscriptionTerminationReason {
    set {
      SipUserAgentAdaptorPINVOKE.SipBlfStatus_SubscriptionTerminationReason_set(swigCPtr, value);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SipUserAgentAdaptorPINVOKE.SipBlfStatus_SubscriptionTerminationReason_get(swigCPtr);
      if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public SipBlfStatus.SipBuddyStates BuddyState {
    set {
      SipUserAgentAdaptorPINVOKE.SipBlfStatus_BuddyState_set(swigCPtr, (int)value);
    } 
    get {
      SipBlfStatus.SipBuddyStates ret = (SipBlfStatus.SipBuddyStates)SipUserAgentAdaptorPINVOKE.SipBlfStatus_BuddyState_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// Numbered from 0 in declaration order, so Offline is 0 and OnPhone is 3; reordering the members
  /// changes what the native side reads.
  /// </summary>
  public enum SipBuddyStates {
    Offline,
    Online,
    Ringing,
    OnPhone
  }

  /// <summary>
  /// Also numbered from 0 in order, so SubscriptionActive passes as 4 and Unknown as 6 through
  /// SubscriptionState.
  /// </summary>
  public enum SipSubscriptionState {
    Null,
    SubscribeSent,
    SubscribeAccepted,
    SubscriptionPending,
    SubscriptionActive,
    SubscriptionTerminated,
    Unknown
  }
}
