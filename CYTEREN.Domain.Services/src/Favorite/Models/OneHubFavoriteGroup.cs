/*
 * Holds a named, positioned group of favorites with a fixed id and a caller-supplied collection.
 * Name and position changes made by internal callers are pushed to observables that replay only
 * the latest value. An unchanged value is ignored, so subscribers see each distinct update once.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace CYTEREN.Domain.Services.Favorite.Models;

public sealed class OneHubFavoriteGroup(string id, ObservableCollection<OneHubFavorite> favorites) : IDisposable
{
    private readonly ReplaySubject<string> _nameChangedSubject = new(1);
    private readonly ReplaySubject<int> _positionChangedSubject = new(1);

    public IObservable<string> NameChanged => _nameChangedSubject.AsObservable();
    public IObservable<int> PositionChanged => _positionChangedSubject.AsObservable();

    public string Id { get; } = id;
    public string? Name { get; private set; }
    public int Position { get; private set; }

    /// <summary>
    /// The collection passed in is stored by reference. Edits through either the caller's reference
    /// or this property reach the same list and raise its change events.
    /// </summary>
    public ObservableCollection<OneHubFavorite> Favorites { get; } = favorites;

    internal void SetName(string name)
    {
        if (name == Name) return;
        Name = name;
        _nameChangedSubject.OnNext(name);
    }

    internal void SetPosition(int position)
    {
        if (position == Position) return;
        Position = position;
        _positionChangedSubject.OnNext(position);
    }

    public void Dispose()
    {
        // Only the two subjects are released here. The favorites inside the collection are not
        // disposed by the group.
        _nameChangedSubject.Dispose();
        _positionChangedSubject.Dispose();
    }
}
