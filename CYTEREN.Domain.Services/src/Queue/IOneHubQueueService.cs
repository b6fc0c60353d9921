/*
 * Streams agents and calls per queue as DynamicData change sets, returns queues and statistics
 * synchronously, and grabs a queued call.
 */
using DynamicData;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Queue.Models;

namespace CYTEREN.Domain.Services.Queue
{
    public interface IOneHubQueueService : IOneHubService
    {
        IObservable<IChangeSet<OneHubQueueAgent>> ConnectQueueAgents(string queueId);

        IObservable<IChangeSet<OneHubQueueCall>> ConnectQueueCalls(string queueId);

        List<OneHubQueue> GetQueues();

        OneHubQueueStatistics? GetQueueStatistics(string queueId);

        /// <summary>
        /// phoneId may be left out and then defaults to null.
        /// </summary>
        Task GrabQueueCallAsync(string queueId, string callId, string? phoneId = null);
    }
}
