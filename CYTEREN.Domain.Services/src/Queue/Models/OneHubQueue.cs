/*
 * Wraps a queue received from the OneHub API, copying its id, name and agents into local models,
 * and lets subscribers observe later name changes made through SetName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace CYTEREN.Domain.Services.Queue.Models;

public class OneHubQueue
{
    internal OneHubQueue(Jalvotro.Onehub.Api.V1.Queue.Queue queue)
    {
        Id = queue.QueueId.Id;
        Name = queue.Name;
        QueueAgents = queue.QueueAgents.Select(queueAgent => new OneHubQueueAgent(queueAgent)).ToList();
    }

    public IObservable<string> NameChanged => _nameSubject.AsObservable();

    public string Id { get; set; }

    public string Name { get; set; }

    public List<OneHubQueueAgent> QueueAgents { get; set; }

    /// <summary>
    /// Unbounded replay buffer: a late subscriber receives every name ever sent, in order, not just
    /// the latest one.
    /// </summary>
    private readonly ReplaySubject<string> _nameSubject = new();

    internal void SetName(string name)
    {
        if (name == Name)
            return;

        Name = name;

        _nameSubject.OnNext(name);
    }
}
