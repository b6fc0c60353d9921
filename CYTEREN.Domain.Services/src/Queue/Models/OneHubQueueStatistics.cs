/*
 * Tracks one queue's statistics counters and turns each incoming statistics message into
 * per-counter change streams. Update pushes a whole message through six private setters, each of
 * which stores and emits its value only if it differs from the current one. One constructor seeds
 * the counters from a message without emitting. The other leaves them all at zero, so a later
 * Update emits every nonzero counter. Every subject replays only its latest value to late
 * subscribers.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace CYTEREN.Domain.Services.Queue.Models;

public class OneHubQueueStatistics
{
    internal OneHubQueueStatistics(string queueId, Jalvotro.Onehub.Api.V1.Queue.QueueStatistics queueStatistics)
    {
        QueueId = queueId;
        FreeAgents = queueStatistics.FreeAgents;
        MissedCalls = queueStatistics.MissedCalls;
        TotalCalls = queueStatistics.TotalCalls;
        UnansweredCalls = queueStatistics.UnansweredCalls;
        AverageWaitingTime = queueStatistics.AverageWaitingTime;
        CallersInQueue = queueStatistics.CallersInQueue;
    }

    /// <summary>
    /// Counters start at 0 here; for example, an Update with FreeAgents 4 and MissedCalls 0 emits 4
    /// on FreeAgentsChanged and nothing on MissedCallsChanged.
    /// </summary>
    internal OneHubQueueStatistics(string queueId)
    {
        QueueId = queueId;
    }

    public IObservable<int> CallersInQueueChanged => _callersInQueueChanged.AsObservable();

    public IObservable<int> FreeAgentsChanged => _freeAgentsChanged.AsObservable();

    public IObservable<int> MissedCallsChanged => _missedCallsChanged.AsObservable();
    public IObservable<int> UnansweredCallsChanged => _unansweredCallsChanged.AsObservable();
    public IObservable<int> AverageWaitingTimeChanged => _averageWaitingTimeChanged.AsObservable();
    public IObservable<int> TotalCallsChanged => _totalCallsChanged.AsObservable();

    public string QueueId { get; set; }

    public int FreeAgents { get; set; }

    public int MissedCalls { get; set; }
    public int TotalCalls { get; set; }

    public int UnansweredCalls { get; set; }

    public int AverageWaitingTime { get; set; }

    public int CallersInQueue { get; set; }

    private readonly ReplaySubject<int> _callersInQueueChanged = new(1);
    private readonly ReplaySubject<int> _freeAgentsChanged = new(1);
    private readonly ReplaySubject<int> _missedCallsChanged = new(1);
    private readonly ReplaySubject<int> _unansweredCallsChanged = new(1);
    private readonly ReplaySubject<int> _averageWaitingTimeChanged = new(1);
    private readonly ReplaySubject<int> _totalCallsChanged = new(1);

    /// <summary>
    /// The setters run in a fixed order and OnNext reaches observers synchronously, so a
    /// FreeAgentsChanged handler still sees the old MissedCalls, TotalCalls and later counters. A
    /// message identical to the current values emits nothing at all.
    /// </summary>
    internal void Update(Jalvotro.Onehub.Api.V1.Queue.QueueStatistics queueStatistics)
    {
        SetFreeAgents(queueStatistics.FreeAgents);
        SetMissedCalls(queueStatistics.MissedCalls);
        SetTotalCalls(queueStatistics.TotalCalls);
        SetUnansweredCalls(queueStatistics.UnansweredCalls);
        SetAverageWaitingTime(queueStatistics.AverageWaitingTime);
        SetCallersInQueue(queueStatistics.CallersInQueue);
    }

    private void SetFreeAgents(int freeAgents)
    {
        // Equal values return early, so sending the same snapshot twice produces no second
        // emission.
        if (freeAgents == FreeAgents)
            return;

        FreeAgents = freeAgents;

        _freeAgentsChanged.OnNext(freeAgents);
    }

    private void SetMissedCalls(int missedCalls)
    {
        if (missedCalls == MissedCalls)
            return;

        MissedCalls = missedCalls;

        _missedCallsChanged.OnNext(missedCalls);
    }

    private void SetTotalCalls(int totalCalls)
    {
        if (totalCalls == TotalCalls)
            return;

        TotalCalls = totalCalls;

        _totalCallsChanged.OnNext(totalCalls);
    }

    private void SetUnansweredCalls(int unansweredCalls)
    {
        if (unansweredCalls == UnansweredCalls)
            return;

        UnansweredCalls = unansweredCalls;

        _unansweredCallsChanged.OnNext(unansweredCalls);
    }

    private void SetAverageWaitingTime(int averageWaitingTime)
    {
        if (averageWaitingTime == AverageWaitingTime)
            return;

        AverageWaitingTime = averageWaitingTime;

        _averageWaitingTimeChanged.OnNext(averageWaitingTime);
    }

    private void SetCallersInQueue(int callersInQueue)
    {
        if (callersInQueue == CallersInQueue)
            return;

        CallersInQueue = callersInQueue;

        _callersInQueueChanged.OnNext(callersInQueue);
    }
}
