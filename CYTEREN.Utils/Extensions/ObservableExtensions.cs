using NLog;

namespace CYTEREN.Utils.Extensions;

public static class ObservableExtensions
{
    /// <summary>
    /// Subscribes <paramref name="onNext"/>; an error of the sequence, or one thrown by the handler,
    /// is logged with <paramref name="description"/> and does not reach the producer. A handler error
    /// ends nothing: later values are still handled.
    /// </summary>
    public static IDisposable SubscribeWithErrorLogging<T>(this IObservable<T> source, Logger logger, string description, Action<T> onNext) =>
        source.Subscribe(new LoggingObserver<T>(logger, description, onNext));

    private sealed class LoggingObserver<T>(Logger logger, string description, Action<T> onNext) : IObserver<T>
    {
        public void OnNext(T value)
        {
            try
            {
                onNext(value);
            }
            catch (Exception ex)
            {
                logger.Error(ex, description);
            }
        }

        public void OnError(Exception error) => logger.Error(error, description);

        public void OnCompleted()
        {
        }
    }
}
