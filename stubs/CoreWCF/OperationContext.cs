// Stand-in for CoreWCF's OperationContext (not served here): the context of the call a service is handling,
// through which it reaches the calling client's callback channel. The host that carries the calls (here a test
// playing it) sets Current for the calls of a client; it flows with the call's async context.
namespace CoreWCF;

public sealed class OperationContext(object callbackChannel)
{
    private static readonly AsyncLocal<OperationContext?> CurrentContext = new();

    public static OperationContext? Current
    {
        get => CurrentContext.Value;
        set => CurrentContext.Value = value;
    }

    /// <summary>The calling client's callback channel as the callback contract <typeparamref name="T"/>.</summary>
    public T GetCallbackChannel<T>() => (T)callbackChannel;
}
