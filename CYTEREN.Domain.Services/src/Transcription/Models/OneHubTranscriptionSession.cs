using NLog;
using SolvaRia.Utils.Utils;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace CYTEREN.Domain.Services.Transcription.Models;

/// <summary>
/// Local state of one transcription session; each real state change is published and timestamped.
/// </summary>
public class OneHubTranscriptionSession : IDisposable
{
    private readonly Logger _logger = NLogConfigurator.GetLogger4CurrentClass();
    private bool _disposed;
    public string CallId { get;  }
    public string SessionId { get;  }
    public OneHubTranscriptionState TranscriptionState { get; private set; }
    public IObservable<OneHubTranscriptionState> TranscriptionStateChanged => _transcriptionStateChanged.AsObservable();
    /// <summary>
    /// Buffer of one so a new subscriber immediately gets the current state.
    /// </summary>
    private readonly ReplaySubject<OneHubTranscriptionState> _transcriptionStateChanged = new(1);

    /// <summary>
    /// MinValue until the first change, which makes TimeSinceLastUpdate very large.
    /// </summary>
    private DateTime _lastUpdate = DateTime.MinValue;

    public OneHubTranscriptionSession(string callId, OneHubTranscriptionState transcriptionState)
    {
        // Used for failed starts, so these sessions have no server session id.
        this.SessionId = string.Empty;
        this.CallId = callId;
        SetTranscriptionState(transcriptionState);
        _logger.Info($"Call {CallId}, transcription session Id: {SessionId}");
    }

    public OneHubTranscriptionSession(string sessionId, string callId, OneHubTranscriptionState transcriptionState)
    {
        this.SessionId = sessionId;
        this.CallId = callId;
        SetTranscriptionState(transcriptionState);
        _logger.Info($"Call {CallId}, transcription session Id: {SessionId}");
    }

    internal void SetTranscriptionState(OneHubTranscriptionState transcriptionState)
    {
        // Repeating the same state neither resets the update time nor publishes, so the
        // five-minute limit counts from the last real change.
        if (transcriptionState == TranscriptionState && _lastUpdate != DateTime.MinValue) return;
        SetLastUpdate();
        TranscriptionState = transcriptionState;
        _transcriptionStateChanged.OnNext(transcriptionState);
        
        _logger.Info($"Transcription Session Id: {SessionId}, state: {TranscriptionState}");
    }

    private void SetLastUpdate()
    {
        _lastUpdate = DateTime.Now;
    }

    internal TimeSpan TimeSinceLastUpdate() => DateTime.Now - _lastUpdate;

    protected virtual void Dispose(bool disposing)
    {
        if (!disposing || _disposed)
        {
            return;
        }

        _disposed = true;
        _transcriptionStateChanged.OnCompleted();
    }

    public void Dispose()
    {
        // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
    }
}
