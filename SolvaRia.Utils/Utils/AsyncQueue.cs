using System.Threading.Channels;
using NLog;

namespace SolvaRia.Utils.Utils;

/// <summary>
/// Hands queued objects to <see cref="HandleQueuedObjectAsync"/> one at a time, in the order they were
/// enqueued. When the queue holds its capacity, <see cref="Enqueue"/> waits for room. After
/// <see cref="Dispose()"/> nothing more is handled, and objects still queued are dropped.
/// </summary>
public abstract class AsyncQueue<T> : IDisposable
{
    private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

    private readonly Channel<T> _channel;
    private readonly CancellationTokenSource _cancellationTokenSource = new();
    private bool _disposed;

    protected AsyncQueue(int capacity)
    {
        _channel = Channel.CreateBounded<T>(new BoundedChannelOptions(capacity)
        {
            SingleReader = true,
            FullMode = BoundedChannelFullMode.Wait
        });
        _ = Task.Run(ProcessQueueAsync);
    }

    public void Enqueue(T queuedObject)
    {
        if (_disposed)
        {
            return;
        }

        if (_channel.Writer.TryWrite(queuedObject))
        {
            return;
        }

        try
        {
            _channel.Writer.WriteAsync(queuedObject, _cancellationTokenSource.Token).AsTask().GetAwaiter().GetResult();
        }
        catch (Exception ex) when (ex is OperationCanceledException or ChannelClosedException)
        {
            // Disposed while waiting for room.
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
                    try
                    {
                        await HandleQueuedObjectAsync(queuedObject).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, $"Handling a queued {typeof(T).Name} failed");
                    }
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Disposed.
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
