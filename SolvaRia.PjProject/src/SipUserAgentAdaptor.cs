/// <summary>
/// Exposes a call-dump buffer size read once from native code when the type initializes.
/// </summary>
public class SipUserAgentAdaptor {
  public SipUserAgentAdaptor() {
  }

  public readonly static int CALLDUMP_BUFFER_SIZE = SipUserAgentAdaptorPINVOKE.CALLDUMP_BUFFER_SIZE_get();
}
