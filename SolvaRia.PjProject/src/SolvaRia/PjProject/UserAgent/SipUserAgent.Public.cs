/*
 * Wraps the native SIP layer for one account. Public call methods take a SipCall and forward its
 * PjCallId to the base class, and the overridden callbacks turn native info into model events
 * pushed through ReplaySubjects. Active calls live in _sipCalls, keyed by PjSUA call id. A call is
 * added on the incoming-call callback or the first call-state callback for that id, and removed
 * once it reports disconnected. Recording contexts are stored before a recording starts and
 * consumed by the completion callback. Static members initialize and uninitialize the native stack
 * and hold the process-wide configuration and noise-filtering settings, so InitializePjSip should
 * run before any user agent is created.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using NLog;
using SolvaRia.PjProject.Models;
using SolvaRia.PjProject.UserAgent.Interfaces;
using SolvaRia.PjProject.Utils;
using SolvaRia.Utils.Utils;

namespace SolvaRia.PjProject.UserAgent;

/// <summary>
/// SIP user agent implementation.
/// </summary>
public sealed class SipUserAgent : SipUserAgentBase,
    ISipUserAgent,
    IDisposable
{
    #region Private Fields

    private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();
    /// <summary>
    /// Shared by every instance. InitializePjSip replaces it, and the call callbacks read its UTF-8
    /// name flag and maximum internal number length; until then it holds default-constructed
    /// values.
    /// </summary>
    private static SipUserAgentConfiguration _sipUserAgentConfiguration = new();
    /// <summary>
    /// Stays empty until the KiNoiseFilteringModel setter runs.
    /// </summary>
    private static string _kiNoiseFilteringModelFile = string.Empty;
    /// <summary>
    /// Calls are added by OnSipIncomingCall or the first OnSipCallState for an id, and removed when
    /// that call reports disconnected.
    /// </summary>
    private readonly ConcurrentDictionary<int, SipCall> _sipCalls = new();
    /// <summary>
    /// Holds at most one pending recording per call id, so a second start for the same call
    /// replaces the earlier context. The entry is removed on completion or when the start fails.
    /// </summary>
    private readonly ConcurrentDictionary<int, RecordingContext> _recordingContexts = new();
    /// <summary>
    /// Set in the finally block of Dispose(bool), so disposal runs at most once.
    /// </summary>
    private bool _disposed;
    private static bool _useKiNoiseFiltering;

    #region Events

    /// <summary>
    /// Each subject replays only its latest event to a new subscriber, so a late subscriber still
    /// gets the current transport or registration state, but nothing older.
    /// </summary>
    private readonly ReplaySubject<SipTransportEvent> _sipTransportEventSubject =
                                                             new(1);

    private readonly ReplaySubject<SipRegistrationEvent> _sipRegistrationEventSubject =
                                                             new(1);

    private readonly ReplaySubject<SipMwiEvent> _sipMwiEventSubject =
                                                             new(1);

    private readonly ReplaySubject<SipCallEvent> _sipCallEventSubject =
                                                             new(1);

    private readonly ReplaySubject<SipRecordingCompletedEvent> _sipRecordingCompletedEventSubject =
                                                             new(1);

    private readonly ReplaySubject<SipBlfEvent> _sipBlfEventSubject =
                                                             new(1);

    private readonly ReplaySubject<SipNotifyEvent> _sipNotifyEventSubject =
                                                             new(1);

    #endregion // events

    /// <summary>
    /// Null until the first OnSipRegState, which keeps IsRegistered false until then.
    /// </summary>
    private SipRegistrationEvent? _sipRegistrationState;
    #endregion // Private fields

    #region Private constructor

    /// <summary>
    /// Private, so instances come only from CreateUserAgent, which also configures the account.
    /// </summary>
    private SipUserAgent()
    {
    }

    #endregion // Private constructor

    #region Public methods

    /// <summary>
    /// Stores the configuration statically, fills in an empty recording directory, then initializes
    /// the native stack. The base result is returned unchanged: 0 means success, and any other
    /// value is logged as an error.
    /// </summary>
    public static int InitializePjSip(SipUserAgentConfiguration sipUserAgentConfiguration, SipLoggerBase sipLogger)
    {
        Logger.Debug("");

        // The same object is kept, so the LocalRecordingBaseDir default set below also shows in
        // the caller's instance.
        _sipUserAgentConfiguration = sipUserAgentConfiguration;

        // Ensure LocalRecordingBaseDir has a value, so it's not empty when it's used on native level.
        if (string.IsNullOrEmpty(sipUserAgentConfiguration.LocalRecordingBaseDir))
        {
            sipUserAgentConfiguration.LocalRecordingBaseDir = Path.GetTempPath();
        }

        var result = SipUserAgentBase.InitializePjSip(sipUserAgentConfiguration, sipLogger);

        if (0 == result)
        {
            Logger.Info("PjSIP initialized");
        }
        else
        {
            Logger.Error($"PjSIP not initialized: {result}");
        }

        return result;
    }

    /// <summary>
    /// Returns the base result, where 0 is logged as success and any other value as a failure.
    /// </summary>
    public static int UnInitializePjSip()
    {
        Logger.Debug("");

        var result = SipUserAgentBase.UnInitializePjSip();

        switch (result)
        {
            case 0:
                Logger.Info("PjSIP uninitialized");
                break;

            default:
                Logger.Error($"PjSIP uninitalization failed: {result}");
                break;
        }

        return result;
    }

    /// <summary>
    /// Builds the agent and configures its account right away, passing registerAccount through to
    /// the base.
    /// </summary>
    public static ISipUserAgent CreateUserAgent(
        SipAccountConfiguration sipAccountConfiguration,
        bool registerAccount)
    {
        var sipUserAgent = new SipUserAgent();
        sipUserAgent.ConfigureAccount(sipAccountConfiguration, registerAccount);

        return sipUserAgent;
    }

    /// <summary>
    /// Marks the call answered before the native answer, and this overload returns no result.
    /// </summary>
    public void Answer(SipCall sipCall)
    {
        sipCall.Answered = true;
        Answer(sipCall.PjCallId);
    }

    /// <summary>
    /// Only reason 200 marks the call answered. For example, 180 goes to AnswerEx without touching
    /// Answered. AnswerEx's result is returned as is.
    /// </summary>
    public int Answer(SipCall sipCall, int reason)
    {
        if (200 == reason)
        {
            sipCall.Answered = true;
        }
        return AnswerEx(sipCall.PjCallId, reason);
    }

    /// <summary>
    /// This and the following wrappers forward the call's PjCallId to the same-named base overload
    /// and return its result unchanged.
    /// </summary>
    public int Reject(SipCall sipCall)
    {
        return Reject(sipCall.PjCallId);
    }

    public int Hold(SipCall sipCall)
    {
        return Hold(sipCall.PjCallId);
    }

    public bool IsCallOnHold(SipCall sipCall)
    {
        return IsCallOnHold(sipCall.PjCallId);
    }

    public int Retrieve(SipCall sipCall)
    {
        return Retrieve(sipCall.PjCallId);
    }

    public int AddToConference(SipCall sipCall)
    {
        return AddToConference(sipCall.PjCallId);
    }

    public int RemoveFromConference(SipCall sipCall)
    {
        return RemoveFromConference(sipCall.PjCallId);
    }

    /// <summary>
    /// Passes both native ids to the base, with the source call first.
    /// </summary>
    public int AttendedTransfer(SipCall source, SipCall destination)
    {
        return AttendedTransfer(source.PjCallId, destination.PjCallId);
    }

    public int Transfer(SipCall source, string destination)
    {
        return Transfer(source.PjCallId, destination);
    }

    public int SendDTMF(SipCall sipCall, string dtmfString)
    {
        return SendDTMF(sipCall.PjCallId, dtmfString);
    }

    public int PlayWaveFile(SipCall sipCall, string filePath)
    {
        return PlayWaveFile(sipCall.PjCallId, filePath);
    }

    public int StopWaveFile(SipCall sipCall)
    {
        return StopWaveFile(sipCall.PjCallId);
    }

    /// <summary>
    /// The stored FileName later takes priority over the path the completion callback reports.
    /// </summary>
    public int StartRecording(SipCall sipCall, string fileName, object? customContext)
    {
        /* storing the context object before the actual recording starts. 
           Otherwise, we may receive the completion event before we can store it.
           The completion will then fail in RxTx as it can't find the associate file for the completion event. */
        _recordingContexts[sipCall.PjCallId] = new RecordingContext(sipCall, fileName, customContext);

        var result = StartRecording(sipCall.PjCallId, fileName);

        // error? then remove the stored context
        if (0 != result)
        {
            // A non-zero result means the start failed, so the context is dropped here instead of
            // waiting for a completion that this code expects not to arrive.
            _recordingContexts.TryRemove(sipCall.PjCallId, out _);
        }

        return result;
    }

    /// <summary>
    /// The empty FileName tells OnSipRecordingCompleted to report the file path that the native
    /// callback supplies.
    /// </summary>
    public int StartRecordingRxTx(SipCall sipCall, object? customContext)
    {
        /* storing the context object before the actual recording starts. Otherwise, we may receive the completion event before we can store it.
         * The completion will then fail as it can't find the associate file for the completion event. */
        _recordingContexts[sipCall.PjCallId] = new RecordingContext(sipCall, string.Empty, customContext);

        var result = StartRecordingRxTx(sipCall.PjCallId);

        // error? then remove the stored context
        if (0 != result)
        {
            _recordingContexts.TryRemove(sipCall.PjCallId, out _);
        }

        return result;
    }

    public int StopRecording(SipCall sipCall)
    {
        return StopRecording(sipCall.PjCallId);
    }

    public int StopRecordingRxTx(SipCall sipCall)
    {
        return StopRecordingRxTx(sipCall.PjCallId);
    }

    public bool IsRecording(SipCall sipCall)
    {
        return IsRecording(sipCall.PjCallId);
    }

    public bool IsRecordingRxTx(SipCall sipCall)
    {
        return IsRecordingRxTx(sipCall.PjCallId);
    }

    /// <summary>
    /// HangUpCalled is set before the native hangup, whatever that call returns.
    /// </summary>
    public int Hangup(SipCall sipCall)
    {
        sipCall.HangUpCalled = true;
        return Hangup(sipCall.PjCallId);
    }

    public int Hangup(SipCall sipCall, int reason)
    {
        sipCall.HangUpCalled = true;
        return HangupEx(sipCall.PjCallId, reason);
    }

    /// <summary>
    /// IsMuted takes the requested value even when the native call returns an error.
    /// </summary>
    public int SetMute(SipCall sipCall, bool muted)
    {
        sipCall.IsMuted = muted;
        return SetMute(sipCall.PjCallId, muted);
    }

    public int SetMicrophoneGain(SipCall sipCall, int percent)
    {
        return SetMicrophoneGain(sipCall.PjCallId, percent);
    }

    public int Play2NdCallNotification(SipCall sipCall)
    {
        return Play2NdCallNotification(sipCall.PjCallId);
    }

    /// <summary>
    /// Copies the four native packet counters into a managed RtpStats.
    /// </summary>
    public RtpStats GetRtpStatistics(SipCall sipCall)
    {
        var rtpStats = GetRtpStatistics(sipCall.PjCallId);

        return new RtpStats(
            rtpStats.tx_packet_count,
            rtpStats.rx_packet_count,
            rtpStats.tx_packet_lost_count,
            rtpStats.rx_packet_lost_count);
    }

    /// <summary>
    /// False until the first registration callback; after that it follows the latest one.
    /// </summary>
    public bool IsRegistered => _sipRegistrationState?.IsRegistered ?? false;

    /// <summary>
    /// AsObservable hides the subject, so consumers can subscribe but cannot push events.
    /// </summary>
    public IObservable<SipTransportEvent> SipTransportEvent => _sipTransportEventSubject.AsObservable();

    public IObservable<SipRegistrationEvent> SipRegistrationEvent => _sipRegistrationEventSubject.AsObservable();

    public IObservable<SipMwiEvent> SipMwiEvent => _sipMwiEventSubject.AsObservable();

    public IObservable<SipCallEvent> SipCallEvent => _sipCallEventSubject.AsObservable();

    public IObservable<SipRecordingCompletedEvent> SipRecordingCompletedEvent =>
        _sipRecordingCompletedEventSubject.AsObservable();
    public IObservable<SipBlfEvent> SipBlfEvent => _sipBlfEventSubject.AsObservable();
    public IObservable<SipNotifyEvent> SipNotifyEvent=> _sipNotifyEventSubject.AsObservable();

    /// <summary>
    /// Returns a snapshot list, so calls added or removed later do not change it.
    /// </summary>
    public List<SipCall> SipCalls => _sipCalls.Values.ToList();

    /// <summary>
    /// Process-wide setting. true selects RnNoise echo cancellation and false selects Speex. Every
    /// set logs the value and calls the native setter, even when the value has not changed.
    /// </summary>
    public static bool UseKiNoiseFiltering
    {
        get => _useKiNoiseFiltering;
        set
        {
            _useKiNoiseFiltering = value;
            Logger.Info($"Enable KI-based noise filtering: {_useKiNoiseFiltering}");

            SetEchoCancellationType(_useKiNoiseFiltering
                ? EchoCancellationType.RnNoise
                : EchoCancellationType.Speex);
        }
    }

    /// <summary>
    /// Resolution order: null or empty uses denoise.model in the application directory; an existing
    /// path is taken as given; otherwise the value is tried relative to the application directory.
    /// For example, "m.model", missing from the working directory but present beside the
    /// application, resolves to that combined path. If no candidate exists, the previous value is
    /// kept and still passed to SetRnNoiseModelFile.
    /// </summary>
    public static string KiNoiseFilteringModel
    {
        get => _kiNoiseFilteringModelFile;
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                _kiNoiseFilteringModelFile = Path.Combine(AssemblyUtils.ApplicationPath(), "denoise.model");
            }
            else if (File.Exists(value))
            {
                _kiNoiseFilteringModelFile = value;
            }
            else
            {
                var modelPath = Path.Combine(AssemblyUtils.ApplicationPath(), value);
                if (File.Exists(modelPath))
                {
                    _kiNoiseFilteringModelFile = modelPath;
                }
            }

            Logger.Info($"Set model for KI-based noise filtering: {_kiNoiseFilteringModelFile}");
            SetRnNoiseModelFile(_kiNoiseFilteringModelFile);
        }
    }

    #endregion // Public methods

    #region Dispose handling 

    /// <summary>
    /// Runs at most once. _disposed is set in finally even when disposing is false or an exception
    /// is thrown, and exceptions from DeleteAccount or the base Dispose are swallowed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        try
        {
            if (!disposing)
            {
                return;
            }

            // The account is deleted only when both a transport and an account exist.
            if (HasTransportAndAccount())
            {
                Logger.Debug("Dispose -> unregister SIP");

                DeleteAccount();
            }

            base.Dispose(disposing);
        }
        catch (Exception)
        {
            // ignored
        }
        finally
        {
            _disposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        // Suppresses finalization because Dispose(true) has already run the cleanup.
        GC.SuppressFinalize(this);
    }
    #endregion // Dispose handling

    #region Sip callback overrides

    /// <summary>
    /// This callback and the following ones log the native info and push it as a model event to
    /// subscribers.
    /// </summary>
    public override void OnSipTlsTransportInfo(SipTlsTransportInfo sipTlsTransportInfo)
    {
        Logger.Debug($"Transport state: {sipTlsTransportInfo.TransportState} verify status: {sipTlsTransportInfo.VerifyStatus}, host: {sipTlsTransportInfo.RemoteHost}");
        _sipTransportEventSubject.OnNext(new SipTransportEvent(sipTlsTransportInfo));
    }

    public override void OnSipRegState(SipRegistrationState regState)
    {
        Logger.Debug($"Account {regState.AccountId} registered: {regState.IsRegistered}, {regState.SipStatusCode} {regState.SipStatusText}, {regState.ErrorCode}");

        // Stored before publishing, so IsRegistered already reflects the new state when
        // subscribers run.
        _sipRegistrationState = new SipRegistrationEvent(regState);
        _sipRegistrationEventSubject.OnNext(_sipRegistrationState);
    }

    public override void OnMwi(string? mwiInfo)
    {
        Logger.Debug(mwiInfo ?? string.Empty);
        // A null mwiInfo is passed straight to the parser; only the log line substitutes an empty
        // string.
        var (newMessages, oldMessages) = Parser.ParseMwiInfo(mwiInfo);
        _sipMwiEventSubject.OnNext(new SipMwiEvent(newMessages, oldMessages));
    }

    public override void OnSipBlfState(SipBlfStatus blfStatus)
    {
        Logger.Trace(
            $"BLF Changed. Id {blfStatus.BlfSubscriptionId}, URI: {blfStatus.Uri}, state: {blfStatus.BuddyState}");
        _sipBlfEventSubject.OnNext(new SipBlfEvent(blfStatus));
    }

    public override void OnSipNotifyEvent(string value)
    {
        Logger.Trace("Event received. Value: " + value);
        _sipNotifyEventSubject.OnNext(new SipNotifyEvent(value));
    }

    /// <summary>
    /// Expects the incoming-call callback before any call-state callback for the same id, and
    /// throws if the id is already tracked.
    /// </summary>
    public override void OnSipIncomingCall(SipIncomingCallInfo sipIncomingCallInfo)
    {
        Logger.Debug($"Account {sipIncomingCallInfo.AccountId} PjSUA Call: {sipIncomingCallInfo.CallId}, {sipIncomingCallInfo.SipCallId}");

        if (_sipCalls.TryGetValue(sipIncomingCallInfo.CallId, out _))
        {
            throw new InvalidOperationException("Unexpected invocation order: OnSipIncomingCall was invoked after OnSipCallState");
        }

        // sets CallState correctly to Incoming
        var sipCall = new SipCall(
                                  sipIncomingCallInfo,
                                  _sipUserAgentConfiguration.EnableSipNameUtf8Encoding,
                                  _sipUserAgentConfiguration.MaxInternalNumberLength
                                 );
        // Stored before the event fires, so subscribers reading SipCalls already see the new call.
        _sipCalls.TryAdd(sipIncomingCallInfo.CallId, sipCall);

        _sipCallEventSubject.OnNext(new SipCallEvent(sipCall, Models.SipCallEvent.EventTypes.OnIncomingCall));
    }

    /// <summary>
    /// Compares the call state and early-media flag from before and after Update to choose events.
    /// An unknown id only creates the call and emits OnNewCall. A disconnected call is then
    /// removed, and OnRemovedCall follows its state events. For example, a tracked call going from
    /// Connected to Disconnected emits OnDisconnect, then OnRemovedCall.
    /// </summary>
    public override void OnSipCallState(SipCallInfo sipCallInfo)
    {
        Logger.Trace($"Account {sipCallInfo.AccountId} PjSUA Call: {sipCallInfo.CallId}, {sipCallInfo.SipCallId}, INVITE state: {sipCallInfo.CallInviteState}, {sipCallInfo.SipStatusCode} {sipCallInfo.SipStatusText}");

        var hasEarlyMedia = false;
        var previousCallState = SipCall.SipCallState.None;

        if (_sipCalls.TryGetValue(sipCallInfo.CallId, out var sipCall))
        {
            // Captured before Update, which overwrites both values.
            hasEarlyMedia = sipCall.HasEarlyMedia;
            previousCallState = sipCall.CallState;

            sipCall.Update(sipCallInfo, _sipUserAgentConfiguration.EnableSipNameUtf8Encoding);

            NotifyCallState(sipCall, previousCallState != sipCall.CallState, hasEarlyMedia != sipCall.HasEarlyMedia);
        }
        else
        {
            // Unlike the incoming-call path, this construction does not pass
            // MaxInternalNumberLength.
            sipCall = new SipCall(sipCallInfo, _sipUserAgentConfiguration.EnableSipNameUtf8Encoding);
            _sipCalls.TryAdd(sipCallInfo.CallId, sipCall);

            _sipCallEventSubject.OnNext(new SipCallEvent(sipCall, Models.SipCallEvent.EventTypes.OnNewCall));
        }

        if (!sipCall.IsDisconnected)
        {
            return;
        }

        // Removed before OnRemovedCall is published, so subscribers no longer find the call in
        // SipCalls.
        _sipCalls.TryRemove(sipCall.PjCallId, out _);

        _sipCallEventSubject.OnNext(new SipCallEvent(sipCall, Models.SipCallEvent.EventTypes.OnRemovedCall));
    }

    public override void OnSipCallData(SipCallInfo sipCallInfo)
    {
        Logger.Trace($"Account {sipCallInfo.AccountId} PjSUA Call: {sipCallInfo.CallId}, {sipCallInfo.SipCallId}, asserted identity: {sipCallInfo.AssertedIdentity}");

        // Data for an untracked call id is ignored.
        if (!_sipCalls.TryGetValue(sipCallInfo.CallId, out var sipCall))
        {
            return;
        }
        sipCall.Update(sipCallInfo, _sipUserAgentConfiguration.EnableSipNameUtf8Encoding);

        _sipCallEventSubject.OnNext(new SipCallEvent(sipCall, Models.SipCallEvent.EventTypes.OnUpdatedCallData));
    }

    /// <summary>
    /// With no state change it sends an optional early-media update and then a data update. With a
    /// change it maps the new state to one event, and some states map to none.
    /// </summary>
    private void NotifyCallState(SipCall sipCall, bool callStateChanged, bool earlyMediaChanged)
    {
        if (!callStateChanged)
        {
            // there was no change in call state
            if (SipCall.SipCallState.Ringing == sipCall.CallState && earlyMediaChanged)
            {
                _sipCallEventSubject.OnNext(new SipCallEvent(sipCall, Models.SipCallEvent.EventTypes.OnUpdatedEarlyMedia));
            }

            // Sent on every unchanged-state callback, after OnUpdatedEarlyMedia when that fires.
            _sipCallEventSubject.OnNext(new SipCallEvent(sipCall, Models.SipCallEvent.EventTypes.OnUpdatedCallData));
            return;
        }

        switch (sipCall.CallState)
        {
            case SipCall.SipCallState.Calling:
                _sipCallEventSubject.OnNext(new SipCallEvent(sipCall, Models.SipCallEvent.EventTypes.OnCalling));
                break;

            case SipCall.SipCallState.RingBack:
                _sipCallEventSubject.OnNext(new SipCallEvent(sipCall, Models.SipCallEvent.EventTypes.OnRingBack));
                break;

            case SipCall.SipCallState.Ringing:
                _sipCallEventSubject.OnNext(new SipCallEvent(sipCall, Models.SipCallEvent.EventTypes.OnRinging));
                break;

            case SipCall.SipCallState.Connected:
                _sipCallEventSubject.OnNext(new SipCallEvent(sipCall, Models.SipCallEvent.EventTypes.OnConnect));
                break;

            case SipCall.SipCallState.Disconnected:
                _sipCallEventSubject.OnNext(new SipCallEvent(sipCall, Models.SipCallEvent.EventTypes.OnDisconnect));
                break;

            // A change into one of these states emits no call-state event.
            case SipCall.SipCallState.None:
            case SipCall.SipCallState.Outgoing:
            case SipCall.SipCallState.Incoming:
                // ignore all other states 
                break;

            default:
                // Throws for any enum value not listed above, inside the OnSipCallState callback.
                throw new ArgumentOutOfRangeException();
        }
    }

    public override void OnSipHoldState(int callId, bool onHold)
    {
        // Hold changes for an untracked call id are ignored.
        if (!_sipCalls.TryGetValue(callId, out var sipCall))
        {
            return;
        }
        sipCall.SetOnHold(onHold);

        _sipCallEventSubject.OnNext(new SipCallEvent(sipCall, Models.SipCallEvent.EventTypes.OnHoldState));
    }

    /// <summary>
    /// Removes the context first, so each recording is reported once, and a completion with no
    /// stored context is dropped. The reported file is the name stored by StartRecording, or the
    /// native file path when the context came from StartRecordingRxTx with an empty name.
    /// </summary>
    public override void OnSipRecordingCompleted(int callId, string file, string? rxFile, string? txFile, bool separateRxtx)
    {
        // the given file should be the same as stored for the call id within _recordingContexts.FilePath
        _recordingContexts.TryRemove(callId, out var context);

        if (null == context)
        {
            // no context available anymore, ignore
            return;
        }

        _sipRecordingCompletedEventSubject.OnNext(
            new SipRecordingCompletedEvent(
                context.SipCall,
                string.IsNullOrEmpty(context.FileName) ? file : context.FileName,
                context.CustomContext,
                rxFile,
                txFile,
                separateRxtx));
    }

    #endregion // Sip callback overrides
}
