/// <summary>
/// Lets managed code receive native log output by overriding Log. Construction creates the native
/// logger and connects a callback delegate only when the runtime type overrides Log, so native
/// logging reaches the override through that delegate. When Log is called on the base, the same
/// reflection test picks which native entry point to use.
/// </summary>
public class SipLoggerBase : global::System.IDisposable {
  private global::System.Runtime.InteropServices.HandleRef swigCPtr;
  protected bool swigCMemOwn;
  /// <summary>
  /// Held in a field so the delegate handed to native code stays alive as long as this object does;
  /// it stays null when Log is not overridden.
  /// </summary>
  private SwigDelegateSipLoggerBase_0 swigDelegate0;

  internal SipLoggerBase(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  internal static global::System.Runtime.InteropServices.HandleRef getCPtr(SipLoggerBase obj) {
    return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~SipLoggerBase() {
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
          SipUserAgentAdaptorPINVOKE.delete_SipLoggerBase(swigCPtr);
        }
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
    }
  }

  public SipLoggerBase() : this(SipUserAgentAdaptorPINVOKE.new_SipLoggerBase(), true) {
      // This must come after the chained constructor, because the connect call needs swigCPtr to
      // be set.
      SwigDirectorConnect();
  }

  /// <summary>
  /// With an override present, the explicit base entry point is used, so a base.Log call from the
  /// override does not loop back through the delegate into itself. Otherwise the ordinary native
  /// Log runs.
  /// </summary>
  public virtual void Log(int level, string data, int len) {      if (SwigDerivedClassHasMethod("Log", swigMethodTypes0)) SipUserAgentAdaptorPINVOKE.SipLoggerBase_LogSwigExplicitSipLoggerBase(swigCPtr, level, data, len); else SipUserAgentAdaptorPINVOKE.SipLoggerBase_Log(swigCPtr, level, data, len);  }

  private void SwigDirectorConnect() {
    if (SwigDerivedClassHasMethod("Log", swigMethodTypes0))
      swigDelegate0 = new SwigDelegateSipLoggerBase_0(SwigDirectorMethodLog);
    // A logger without an override passes a null delegate here.
    SipUserAgentAdaptorPINVOKE.SipLoggerBase_director_connect(swigCPtr, swigDelegate0);
  }

  /// <summary>
  /// GetMethod on the runtime type finds the most derived Log(int, string, int). Its declaring type
  /// is SipLoggerBase itself when Log is not overridden, and IsSubclassOf returns false for the
  /// same type.
  /// </summary>
  private bool SwigDerivedClassHasMethod(string methodName, global::System.Type[] methodTypes) {
    System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(SipLoggerBase));
    return hasDerivedMethod;
  }

  private void SwigDirectorMethodLog(int level, string data, int len) {
    Log(level, data, len);
  }

  /// <summary>
  /// Static, so it is initialised before any constructor reaches SwigDirectorConnect.
  /// </summary>
  private static global::System.Type[] swigMethodTypes0 = new global::System.Type[] { typeof(int), typeof(string), typeof(int) };
  public delegate void SwigDelegateSipLoggerBase_0(int level, string data, int len);
}
