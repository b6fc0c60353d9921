using CoreWCF;
using CYTEREN.Domain.WCF.Model.Events;
using CYTEREN.Domain.WCF.Wcf.Interfaces;
using SolvaRia.Utils.Utils;

namespace CYTEREN.Domain.WCF.Wcf;

/// <summary>
/// The local API's events for the connected program whose session created the queue (its callback channel,
/// <see cref="IEventCallback"/>, from the operation context current then), sent one at a time in the order they
/// were enqueued, off the threads that raise them. Without a session the events go nowhere.
/// </summary>
public sealed class UccEventQueue : AsyncQueue<UccEventBase>
{
    private readonly IEventCallback? _callback = OperationContext.Current?.GetCallbackChannel<IEventCallback>();

    protected override Task HandleQueuedObjectAsync(UccEventBase queuedObject)
    {
        _callback?.OnUccEvent(queuedObject);
        return Task.CompletedTask;
    }
}
