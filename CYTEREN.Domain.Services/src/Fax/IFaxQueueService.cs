/*
 * Outgoing fax queue: enqueue synchronously, observe the queue, or delete or manually send an
 * entry by id.
 */
using DynamicData;
using CYTEREN.Domain.Services.Fax.Models;

namespace CYTEREN.Domain.Services.Fax;

public interface IFaxQueueService
{
    IObservable<IChangeSet<QueuedFax>> Connect();

    void Enqueue(QueuedFax queuedFax);

    Task DeleteQueuedFaxAsync(string queuedFaxId);

    Task SendQueuedFaxManuallyAsync(string queuedFaxId);
}
