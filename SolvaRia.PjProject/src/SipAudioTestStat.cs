/// <summary>
/// Wraps a native audio-test statistics record so managed code can read and write its counters. The
/// wrapper holds only a handle, and every property get or set is a P/Invoke call on that handle, so
/// the values live in native memory and nothing is cached here. The public constructors create the
/// native record and own it, and Dispose or the finalizer frees it once. The internal constructor
/// wraps an existing pointer, and its flag decides whether this wrapper will ever delete it.
/// </summary>
public class SipAudioTestStat : global::System.IDisposable {
  /// <summary>
  /// Native address wrapped together with this object, so the wrapper stays reachable for the
  /// length of each native call; it is zeroed once disposed.
  /// </summary>
  private global::System.Runtime.InteropServices.HandleRef swigCPtr;
  /// <summary>
  /// True only while this wrapper must delete the native record; it is cleared before deletion, so
  /// the record is freed at most once.
  /// </summary>
  protected bool swigCMemOwn;

  internal SipAudioTestStat(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  internal static global::System.Runtime.InteropServices.HandleRef getCPtr(SipAudioTestStat obj) {
    return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~SipAudioTestStat() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    global::System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          SipUserAgentAdaptorPINVOKE.delete_SipAudioTestStat(swigCPtr);
        }
        // Zeroing the handle makes any later Dispose, including the finalizer's, skip all work.
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Creates an owned native record from the given pointer, then rethrows any error the native side
  /// left pending, because a constructor chain has no other way to report it.
  /// </summary>
  public SipAudioTestStat(SWIGTYPE_p_pjmedia_aud_test_stat stat) : this(SipUserAgentAdaptorPINVOKE.new_SipAudioTestStat__SWIG_0(SWIGTYPE_p_pjmedia_aud_test_stat.getCPtr(stat)), true) {
    if (SipUserAgentAdaptorPINVOKE.SWIGPendingException.Pending) throw SipUserAgentAdaptorPINVOKE.SWIGPendingException.Retrieve();
  }

  public SipAudioTestStat() : this(SipUserAgentAdaptorPINVOKE.new_SipAudioTestStat__SWIG_1(), true) {
  }

  /// <summary>
  /// The counters are unsigned 32-bit, so negative values cannot be stored, and each read goes back
  /// to the native record.
  /// </summary>
  public uint FrameCount {
    set {
      SipUserAgentAdaptorPINVOKE.SipAudioTestStat_FrameCount_set(swigCPtr, value);
    } 
    get {
      uint ret = SipUserAgentAdaptorPINVOKE.SipAudioTestStat_FrameCount_get(swigCPtr);
      return ret;
    } 
  }

  public uint MinInterval {
    set {
      SipUserAgentAdaptorPINVOKE.SipAudioTestStat_MinInterval_set(swigCPtr, value);
    } 
    get {
      uint ret = SipUserAgentAdaptorPINVOKE.SipAudioTestStat_MinInterval_get(swigCPtr);
      return ret;
    } 
  }

  public uint MaxInterval {
    set {
      SipUserAgentAdaptorPINVOKE.SipAudioTestStat_MaxInterval_set(swigCPtr, value);
    } 
    get {
      uint ret = SipUserAgentAdaptorPINVOKE.SipAudioTestStat_MaxInterval_get(swigCPtr);
      return ret;
    } 
  }

  public uint AvgInterval {
    set {
      SipUserAgentAdaptorPINVOKE.SipAudioTestStat_AvgInterval_set(swigCPtr, value);
    } 
    get {
      uint ret = SipUserAgentAdaptorPINVOKE.SipAudioTestStat_AvgInterval_get(swigCPtr);
      return ret;
    } 
  }

  public uint DevInterval {
    set {
      SipUserAgentAdaptorPINVOKE.SipAudioTestStat_DevInterval_set(swigCPtr, value);
    } 
    get {
      uint ret = SipUserAgentAdaptorPINVOKE.SipAudioTestStat_DevInterval_get(swigCPtr);
      return ret;
    } 
  }

  public uint MaxBurst {
    set {
      SipUserAgentAdaptorPINVOKE.SipAudioTestStat_MaxBurst_set(swigCPtr, value);
    } 
    get {
      uint ret = SipUserAgentAdaptorPINVOKE.SipAudioTestStat_MaxBurst_get(swigCPtr);
      return ret;
    } 
  }

}
