/*
 * Represents a fax waiting in an outgoing queue, in a shape XmlSerializer can handle through its
 * public parameterless constructor and settable properties. The state and retry-count setters push
 * every assignment into replay subjects of size one, even an unchanged value. Observers therefore
 * receive the current value when they subscribe, and the observables are left out of the XML.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Xml.Serialization;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Utils;

namespace CYTEREN.Domain.Services.Fax.Models;

[Serializable]
public class QueuedFax
{
    private OneHubOutgoingFaxState _outgoingFaxState;
    private readonly ReplaySubject<OneHubOutgoingFaxState> _stateChanged = new(1);
    [XmlIgnore]
    public IObservable<OneHubOutgoingFaxState> StateChanged => _stateChanged.AsObservable();

    private int _retryCount;
    private readonly ReplaySubject<int> _retryCountChanged = new(1);
    [XmlIgnore]
    public IObservable<int> RetryCountChanged => _retryCountChanged.AsObservable();

    public QueuedFax()
    {
        // Each new instance gets a fresh identifier, and on deserialization the stored Id
        // overwrites it because properties are set after construction.
        Id = CommonUtils.GetBase64EncodedGuid();
        FaxId = string.Empty;
        // Assigning through the property means the initial Unspecified state is already replayed
        // to the first subscriber.
        OutgoingFaxState = OneHubOutgoingFaxState.Unspecified;
        Timestamp = DateTime.Now;
    }

    public OneHubOutgoingFaxState OutgoingFaxState
    {
        get => _outgoingFaxState;
        set
        {
            _outgoingFaxState = value;
            _stateChanged.OnNext(value);
        }
    }
    
    /// <summary>
    /// Unlike the state, no retry count is replayed until it is first set.
    /// </summary>
    public int RetryCount
    {
        get => _retryCount;
        set
        {
            _retryCount = value;
            _retryCountChanged.OnNext(value);
        }
    }

    public string? Id { get; set; }
    public string? FaxId { get; set; }
    public string? OriginalFaxNumber { get; set; }
    public string? FaxNumber { get; set; }
    public string? FilePath { get; set; }
    public string? ResultOutputPath { get; set; }
    public bool DeleteTemporaryFile { get; set; }
    public DateTime Timestamp { get; set; }
}
