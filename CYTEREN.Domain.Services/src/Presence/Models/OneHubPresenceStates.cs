/*
 * Holds the observable presence state tracked for OneHub users and groups. Each tracked value is a
 * property paired with a ReplaySubject of size one. Its Set method updates the property and
 * publishes only when the value actually differs. A late subscriber therefore receives the most
 * recent change at once. Values given to the constructor are never published, so nothing is
 * replayed until the first real change. A reference count is kept atomically for callers, and
 * disposal tears down the subjects, derived class first, then base.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using CYTEREN.Domain.Services.Call.Models;

namespace CYTEREN.Domain.Services.Presence.Models;

public abstract class OneHubPresenceState : IDisposable
{
    /// <summary>
    /// A buffer of one replays only the latest published value to each new subscriber.
    /// </summary>
    private readonly ReplaySubject<OneHubTelephonyState> _telephonyStateChangedSubject = new(1);
    private readonly ReplaySubject<bool> _redirectEnabledChangedSubject = new(1);

    protected OneHubPresenceState(string id, OneHubTelephonyState telephonyState, bool redirectEnabled)
    {
        Id = id;
        TelephonyState = telephonyState;
        RedirectEnabled = redirectEnabled;
    }

    /// <summary>
    /// AsObservable hides the subject, so consumers can subscribe but cannot push values.
    /// </summary>
    public IObservable<OneHubTelephonyState> TelephonyStateChanged => _telephonyStateChangedSubject.AsObservable();
    public IObservable<bool> RedirectEnabledChanged => _redirectEnabledChangedSubject.AsObservable();

    private bool _disposed;

    /// <summary>
    /// This class only counts; it never acts on the value itself.
    /// </summary>
    private long _refCount;

    public string Id { get; }
    public OneHubTelephonyState TelephonyState { get; private set; }
    public bool RedirectEnabled { get; private set; }

    public void SetTelephonyState(OneHubTelephonyState telephonyState)
    {
        // Setting the current value again emits nothing, so subscribers see only real transitions.
        if (telephonyState == TelephonyState) return; // No change

        TelephonyState = telephonyState;
        _telephonyStateChangedSubject.OnNext(telephonyState);
    }

    public void SetRedirectEnabled(bool redirectEnabled)
    {
        if (redirectEnabled == RedirectEnabled) return; // No change

        RedirectEnabled = redirectEnabled;
        _redirectEnabledChangedSubject.OnNext(redirectEnabled);
    }

    /// <summary>
    /// Both return the count after the change; for example, from 1, DecrementRefCount returns 0.
    /// </summary>
    public long IncrementRefCount() => Interlocked.Increment(ref _refCount);
    public long DecrementRefCount() => Interlocked.Decrement(ref _refCount);

    protected virtual void Dispose(bool disposing)
    {
        if (_disposed) return;

        if (disposing)
        {
            _telephonyStateChangedSubject.Dispose();
            _redirectEnabledChangedSubject.Dispose();
        }

        _disposed = true;
    }

    public void Dispose()
    {
        // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        // This class declares no finalizer; the suppression covers any finalizer a derived class
        // might add.
        GC.SuppressFinalize(this);
    }
}

/// <summary>
/// All tracked state regarding a OneHub user
/// </summary>
public class OneHubUserPresenceState : OneHubPresenceState
{
    /// <summary>
    /// These streams follow the same replay-one, publish-on-change rules as the base streams.
    /// </summary>
    private readonly ReplaySubject<OneHubChatState> _chatStateChangedSubject = new(1);
    private readonly ReplaySubject<string> _chatStateMessageChangedSubject = new(1);
    private readonly ReplaySubject<bool> _doNotDisturbChangedSubject = new(1);

    public OneHubUserPresenceState(
        string userId,
        OneHubTelephonyState telephonyState,
        bool redirectEnabled,
        OneHubChatState chatState,
        string chatStateMessage,
        bool doNotDisturb)
        : base(userId, telephonyState, redirectEnabled)
    {
        ChatState = chatState;
        ChatStateMessage = chatStateMessage;
        DoNotDisturb = doNotDisturb;
    }

    public IObservable<OneHubChatState> ChatStateChanged => _chatStateChangedSubject.AsObservable();
    public IObservable<string> ChatStateMessageChanged => _chatStateMessageChangedSubject.AsObservable();
    public IObservable<bool> DoNotDisturbChanged => _doNotDisturbChangedSubject.AsObservable();

    /// <summary>
    /// These public setters change the value without publishing; only the Set methods notify
    /// subscribers.
    /// </summary>
    public OneHubChatState ChatState { get; set; }
    public string ChatStateMessage { get; set; }
    public bool DoNotDisturb { get; set; }

    /// <summary>
    /// This flag is separate because the base flag is private; each level guards its own teardown.
    /// </summary>
    private bool _disposed;

    public void SetChatState(OneHubChatState chatState)
    {
        if (chatState == ChatState) return; // No change

        ChatState = chatState;
        _chatStateChangedSubject.OnNext(chatState);
    }
    public void SetChatStateMessage(string chatStateMessage)
    {
        // String equality here compares values ordinally, and a null on either side is handled
        // without throwing.
        if (chatStateMessage == ChatStateMessage) return; // No change

        ChatStateMessage = chatStateMessage;
        _chatStateMessageChangedSubject.OnNext(chatStateMessage);
    }
    public void SetDoNotDisturb(bool dndEnabled)
    {
        if (dndEnabled == DoNotDisturb) return; // No change

        DoNotDisturb = dndEnabled;
        _doNotDisturbChangedSubject.OnNext(dndEnabled);
    }

    /// <summary>
    /// The user subjects are disposed first, then base.Dispose runs every time and relies on its
    /// own guard against repeats.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                _chatStateChangedSubject.Dispose();
                _chatStateMessageChangedSubject.Dispose();
                _doNotDisturbChangedSubject.Dispose();
            }

            _disposed = true;
        }

        base.Dispose(disposing);
    }
}

/// <summary>
/// All tracked state regarding a OneHub group
/// </summary>
public class OneHubGroupPresenceState(string groupId, OneHubTelephonyState telephonyState, bool redirectEnabled) : OneHubPresenceState(groupId, telephonyState, redirectEnabled);

/// <summary>
/// StartTimestamp is computed once at construction from local time; for example, a Duration of 90
/// seconds created at 10:00:00 gives 09:58:30. As a field of the record, it takes part in equality,
/// so two equal details created at different moments compare unequal. A with-copy keeps the old
/// timestamp even if Duration changes.
/// </summary>
public record OneHubTelephonyDetail(string Description, string Number, OneHubCallState CallState, TimeSpan Duration, bool Suppressed)
{
    public DateTime StartTimestamp { get; } = DateTime.Now.Subtract(Duration);
}
