/*
 * Represents one queue call built from the API's queue call message and exposes a change stream
 * for its state, position, connected time and agent ids. Each setter compares against the current
 * value and emits only on a real change. The constructor fills every value except Position without
 * emitting, so subscribers see nothing until a setter changes something. Each subject keeps just
 * the last value for late subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Jalvotro.Onehub.Api.V1.Queue;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Queue.Models;

public class OneHubQueueCall
{
    private readonly ReplaySubject<OneHubQueueCallState> _queueCallStateChanged;
    private readonly ReplaySubject<int> _positionChanged;
    private readonly ReplaySubject<DateTime> _connectedTimeChanged;
    private readonly ReplaySubject<List<string>> _associatedQueueAgentAccountIdsChanged;

    internal OneHubQueueCall(string queueId, QueueCall queueCall)
    {
        _queueCallStateChanged = new ReplaySubject<OneHubQueueCallState>(1);
        _positionChanged = new ReplaySubject<int>(1);
        _connectedTimeChanged = new ReplaySubject<DateTime>(1);
        _associatedQueueAgentAccountIdsChanged = new ReplaySubject<List<string>>(1);

        QueueId = queueId;
        CallId = queueCall.CallId.Id;
        Name = queueCall.CallerName;
        Number = queueCall.CallerNumber;
        IncomingTime = TimeUtils.ConvertFromGrpcTimestamp(queueCall.IncomingTime);
        ConnectedTime = TimeUtils.ConvertFromGrpcTimestamp(queueCall.ConnectedTime);
        // Casts the API enum by numeric value, so both enums must keep the same numbering; an
        // unknown number passes through as an unnamed value.
        QueueCallState = (OneHubQueueCallState)queueCall.QueueCallState;
        // Flattens the user id messages to their string ids, keeping their order.
        AssociatedQueueAgentAccountIds = queueCall.UserIds.Select(userId => userId.Id).ToList();
        // Copies the bot output map into a new dictionary owned by this object.
        BotOutput = queueCall.BotOutput.ToDictionary();
    }

    public IObservable<OneHubQueueCallState> QueueCallStateChanged => _queueCallStateChanged.AsObservable();
    public IObservable<int> PositionChanged => _positionChanged.AsObservable();
    public IObservable<DateTime> ConnectedTimeChanged => _connectedTimeChanged.AsObservable();
    public IObservable<List<string>> AssociatedQueueAgentAccountIdsChanged => _associatedQueueAgentAccountIdsChanged.AsObservable();

    public string CallId { get; set; }

    public string QueueId { get; set; }

    public string Name { get; set; }

    public string Number { get; set; }

    /// <summary>
    /// The constructor never sets this, so it starts at 0 and SetPosition(0) emits nothing.
    /// </summary>
    public int Position { get; set; }

    public DateTime IncomingTime { get; set; }

    public DateTime ConnectedTime { get; set; }

    public OneHubQueueCallState QueueCallState { get; set; }

    public List<string> AssociatedQueueAgentAccountIds { get; set; }

    public Dictionary<string, string> BotOutput { get; set; }

    internal void SetState(OneHubQueueCallState uciQueueCallState)
    {
        if (uciQueueCallState == QueueCallState)
            return;

        QueueCallState = uciQueueCallState;

        _queueCallStateChanged.OnNext(uciQueueCallState);
    }

    internal void SetPosition(int position)
    {
        if (position == Position)
            return;

        Position = position;

        _positionChanged.OnNext(position);
    }

    internal void SetConnectedTime(DateTime connectedTime)
    {
        if (connectedTime == ConnectedTime)
            return;

        ConnectedTime = connectedTime;

        _connectedTimeChanged.OnNext(connectedTime);
    }

    private void SetAssociatedQueueAgentAccountIds(List<string> associatedQueueAgentAccountIds)
    {
        // Reference check only: a new list with the same ids still emits, while changing the
        // current list in place emits nothing.
        if (ReferenceEquals(associatedQueueAgentAccountIds, AssociatedQueueAgentAccountIds))
            return;

        AssociatedQueueAgentAccountIds = associatedQueueAgentAccountIds;

        _associatedQueueAgentAccountIdsChanged.OnNext(associatedQueueAgentAccountIds);
    }
}
