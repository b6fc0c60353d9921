using System.Reactive.Linq;
using System.Reactive.Subjects;
using CYTEREN.Domain.WCF.Model.Events;
using SolvaRia.Utils.Utils;

namespace CYTEREN.Domain.WCF.Wcf;

/// <summary>
/// The local API's events, published on <see cref="Events"/> one at a time in the order they were enqueued, off
/// the threads that raise them. The host sends each to its connected programs' event callbacks
/// (<see cref="Interfaces.IEventCallback.OnUccEvent"/>).
/// </summary>
public sealed class UccEventQueue : AsyncQueue<UccEventBase>
{
    private readonly Subject<UccEventBase> _events = new();

    public IObservable<UccEventBase> Events => _events.AsObservable();

    protected override Task HandleQueuedObjectAsync(UccEventBase queuedObject)
    {
        _events.OnNext(queuedObject);
        return Task.CompletedTask;
    }
}
