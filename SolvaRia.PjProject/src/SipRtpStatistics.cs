/*
 * Wraps a native RTP statistics record holding transmitted and received packet counts and their
 * loss counts. Each count is read or written straight through the interop layer. Objects built by
 * either public constructor own their native memory, which Dispose or the finalizer frees once.
 * Objects from the internal constructor free it only if they were told they own it.
 */
using System;
using System.Runtime.InteropServices;

public class SipRtpStatistics : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;
  
  internal SipRtpStatistics(IntPtr cPtr, bool cMemoryOwn)
  {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Returns a zero handle for null, so a missing statistics object can still be passed to native
  /// calls.
  /// </summary>
  internal static HandleRef getCPtr(SipRtpStatistics obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~SipRtpStatistics() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    // The lock keeps concurrent Dispose calls from both seeing a live handle.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // Ownership is dropped before the delete, so a later Dispose skips the native delete.
          swigCMemOwn = false;
          SipUserAgentAdaptorPINVOKE.delete_SipRtpStatistics(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Builds a native record with the native default constructor and takes ownership of it.
  /// </summary>
  public SipRtpStatistics() : this(SipUserAgentAdaptorPINVOKE.new_SipRtpStatistics__SWIG_0(), true) {
  }

  /// <summary>
  /// Passes the four counts to the native constructor and takes ownership of the result.
  /// </summary>
  public SipRtpStatistics(int tx_packets, int rx_packets, int tx_loss, int rx_loss) : this(SipUserAgentAdaptorPINVOKE.new_SipRtpStatistics__SWIG_1(tx_packets, rx_packets, tx_loss, rx_loss), true) {
  }

  public int tx_packet_count {
    set {
      SipUserAgentAdaptorPINVOKE.SipRtpStatistics_tx_packet_count_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipRtpStatistics_tx_packet_count_get(swigCPtr);
      return ret;
    } 
  }

  public int rx_packet_count {
    set {
      SipUserAgentAdaptorPINVOKE.SipRtpStatistics_rx_packet_count_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipRtpStatistics_rx_packet_count_get(swigCPtr);
      return ret;
    } 
  }

  public int tx_packet_lost_count {
    set {
      SipUserAgentAdaptorPINVOKE.SipRtpStatistics_tx_packet_lost_count_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipRtpStatistics_tx_packet_lost_count_get(swigCPtr);
      return ret;
    } 
  }

  public int rx_packet_lost_count {
    set {
      SipUserAgentAdaptorPINVOKE.SipRtpStatistics_rx_packet_lost_count_set(swigCPtr, value);
    } 
    get {
      int ret = SipUserAgentAdaptorPINVOKE.SipRtpStatistics_rx_packet_lost_count_get(swigCPtr);
      return ret;
    } 
  }

}
