/*
 * Holds one agent's state within a queue and publishes changes to its call, logon and pause
 * status. The constructor copies the API message without emitting. Each internal setter updates
 * its property and emits only when the value actually differs, so the streams stay silent until a
 * setter first changes something.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace CYTEREN.Domain.Services.Queue.Models;

public class OneHubQueueAgent
{
    internal OneHubQueueAgent(Jalvotro.Onehub.Api.V1.Queue.QueueAgent queueAgent)
    {
        UserId = queueAgent.UserId.Id;
        Name = queueAgent.Name;
        IsLoggedOn = queueAgent.LoggedIn;
        InQueuePause = queueAgent.InQueuePause;
    }

    public IObservable<OneHubQueueCall> UciQueueCallChanged => _associatedCallSubject.AsObservable();
    public IObservable<bool> LoggedInChanged => _loggedInChanged.AsObservable();
    public IObservable<bool> InQueuePauseChanged => _inQueuePauseChanged.AsObservable();

    /// <summary>
    /// Assigning this through the public setter skips the change notification; only SetCall emits.
    /// </summary>
    public OneHubQueueCall AssociatedCall { get; set; }

    public string UserId { get; private set; }

    public string Name { get; private set; }

    public bool IsLoggedOn { get; private set; }

    public bool InQueuePause { get; private set; }

    /// <summary>
    /// Each subject replays only its most recent value, so a late subscriber gets the current state
    /// rather than the history.
    /// </summary>
    private readonly ReplaySubject<OneHubQueueCall> _associatedCallSubject = new(1);
    private readonly ReplaySubject<bool> _loggedInChanged = new(1);
    private readonly ReplaySubject<bool> _inQueuePauseChanged = new(1);

    internal void SetCall(OneHubQueueCall associatedCall)
    {
        // Compares by reference: a different call object with identical data still counts as a
        // change, and clearing a set call emits null.
        if (ReferenceEquals(associatedCall, AssociatedCall))
            return;

        AssociatedCall = associatedCall;

        _associatedCallSubject.OnNext(associatedCall);
    }

    internal void SetLoggedIn(bool loggedIn)
    {
        if (loggedIn == IsLoggedOn)
            return;

        IsLoggedOn = loggedIn;

        _loggedInChanged.OnNext(loggedIn);
    }

    internal void SetInQueuePause(bool inQueuePause)
    {
        if (inQueuePause == InQueuePause)
            return;

        InQueuePause = inQueuePause;

        _inQueuePauseChanged.OnNext(inQueuePause);
    }
}
