using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace CYTEREN.Utils;

/// <summary>
/// A replay subject that may still be given values after it was disposed: those are dropped instead
/// of throwing, so a model can be disposed while its producer runs on.
/// </summary>
public sealed class SafeReplaySubject<T>(int bufferSize) : IDisposable
{
    private readonly ReplaySubject<T> _subject = new(bufferSize);
    private readonly Lock _lock = new();
    private bool _disposed;

    public IObservable<T> AsObservable() => _subject.AsObservable();

    public void OnNext(T value)
    {
        using (_lock.EnterScope())
        {
            if (!_disposed)
            {
                _subject.OnNext(value);
            }
        }
    }

    public void Dispose()
    {
        using (_lock.EnterScope())
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _subject.OnCompleted();
            _subject.Dispose();
        }
    }
}
