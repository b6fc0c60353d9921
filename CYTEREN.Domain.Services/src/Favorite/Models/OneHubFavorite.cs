/*
 * Holds one favorite with a fixed id and content. Its name and position can only be changed by
 * internal callers through the setters. Each real change is pushed to an observable that replays
 * the latest value, so late subscribers still get the current state.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace CYTEREN.Domain.Services.Favorite.Models;

public sealed class OneHubFavorite(string id, IOneHubFavoriteContent content) : IDisposable
{
    /// <summary>
    /// A buffer size of 1 keeps only the most recent name for each new subscriber. Before the first
    /// SetName there is nothing to replay.
    /// </summary>
    private readonly ReplaySubject<string> _nameChangedSubject = new(1);
    private readonly ReplaySubject<int> _positionChangedSubject = new(1);

    public IObservable<string> NameChanged => _nameChangedSubject.AsObservable();
    public IObservable<int> PositionChanged => _positionChangedSubject.AsObservable();

    public string Id { get; } = id;
    public string? Name { get; private set; }
    public int Position { get; private set; }
    public IOneHubFavoriteContent Content { get; } = content;

    internal void SetName(string name)
    {
        if (name == Name) return;
        Name = name;
        _nameChangedSubject.OnNext(name);
    }

    internal void SetPosition(int position)
    {
        // Position starts at 0, so SetPosition(0) on a new favorite emits nothing, and
        // PositionChanged stays silent until a different value arrives.
        if (position == Position) return;
        Position = position;
        _positionChangedSubject.OnNext(position);
    }

    public void Dispose()
    {
        _nameChangedSubject.Dispose();
        _positionChangedSubject.Dispose();
    }
}
