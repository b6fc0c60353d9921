using System.Threading.Channels;
using NLog;

namespace SolvaRia.Utils.Utils;

/// <summary>
/// Hands queued objects to <see cref="HandleQueuedObjectAsync"/> in the order they were enqueued, one at a time
/// or, with a concurrency limit above one, up to that many at once. When the queue holds its capacity (none:
/// unbounded), an object waits for room, in order, while <see cref="Enqueue"/> returns at once: its caller may be
/// the UI or hold a lock that the handlers' threads need. After
/// <see cref="Dispose()"/> nothing more is handled, and objects still queued are dropped.
/// </summary>
public abstract class AsyncQueue<T> : IDisposable
{
    private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

    private readonly Channel<T> _channel;
    private readonly CancellationTokenSource _cancellationTokenSource = new();
    private readonly SemaphoreSlim _handlers;
    private bool _disposed;

    protected AsyncQueue(int? capacity = null, int concurrencyLimit = 1)
    {
        _channel = capacity is null
            ? Channel.CreateUnbounded<T>(new UnboundedChannelOptions { SingleReader = true })
            : Channel.CreateBounded<T>(new BoundedChannelOptions(capacity.Value)
            {
                SingleReader = true,
                FullMode = BoundedChannelFullMode.Wait
            });
        _handlers = new SemaphoreSlim(concurrencyLimit);
        _ = Task.Run(ProcessQueueAsync);
    }

    public void Enqueue(T queuedObject)
    {
        if (_disposed)
        {
            return;
        }

        var write = _channel.Writer.WriteAsync(queuedObject, _cancellationTokenSource.Token);
        if (!write.IsCompletedSuccessfully)
        {
            // Ends unwritten only when disposed while waiting for room.
            write.AsTask().ContinueWith(task => task.Exception, TaskContinuationOptions.NotOnRanToCompletion);
        }
    }

    protected abstract Task HandleQueuedObjectAsync(T queuedObject);

    private async Task ProcessQueueAsync()
    {
        var token = _cancellationTokenSource.Token;
        try
        {
            while (await _channel.Reader.WaitToReadAsync(token).ConfigureAwait(false))
            {
                while (!token.IsCancellationRequested && _channel.Reader.TryRead(out var queuedObject))
                {
                    await _handlers.WaitAsync(token).ConfigureAwait(false);
                    // A slot freed as the queue was disposed still ends the loop.
                    token.ThrowIfCancellationRequested();
                    _ = HandleAsync(queuedObject);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Disposed.
        }
    }

    private async Task HandleAsync(T queuedObject)
    {
        try
        {
            await HandleQueuedObjectAsync(queuedObject).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"Handling a queued {typeof(T).Name} failed");
        }
        finally
        {
            _handlers.Release();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        if (disposing)
        {
            _cancellationTokenSource.Cancel();
            _channel.Writer.TryComplete();
        }
    }
}
