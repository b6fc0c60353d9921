/*
 * Wraps a PjSIP-based SIP user agent for one account at a time and republishes its events as
 * observables. Static methods start and stop the native stack and its logging. Each SIP device
 * configuration from the device service replaces the current user agent through CleanUpSip and
 * CreateAccountFromConfig, and then subscribes the agent's transport, registration and call
 * events. A reactive chain re-registers the account once if the signed-in user's own telephony
 * state turns unavailable after registration. Audio device names are matched to PjSua device ids
 * under a semaphore, and a snapshot of the last device list lets unchanged reloads be skipped.
 */
using System.IO;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using NLog;
using ReactiveUI;
using CYTEREN.Domain.Models.Events;
using CYTEREN.Domain.Services.Audio;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.Presence;
using CYTEREN.Domain.Services.Presence.Models;
using CYTEREN.Domain.Services.SIP.Models;
using CYTEREN.Domain.Services.SipDevice;
using CYTEREN.Domain.Services.SipDevice.Models;
using CYTEREN.Domain.Services.User.Models;
using CYTEREN.Domain.Utils;
using SolvaRia.PjProject.Models;
using SolvaRia.PjProject.UserAgent;
using SolvaRia.PjProject.UserAgent.Interfaces;
using SolvaRia.Utils.Utils;

namespace CYTEREN.Domain.Services.SIP;

/// <summary>
/// The instance holds at most one user agent in _sipUserAgent, and the subscriptions for that agent
/// in _sipUserAgentSubscriptions.
/// </summary>
public class SipService : ISipService
{
    /// <summary>
    /// Used by the static members and by GetPjSuaDevice, which have no per-instance logger.
    /// </summary>
    private static readonly Logger StaticLogger = LogManager.GetLogger("SipServiceStatic");
    /// <summary>
    /// Used by InitializeSipStack when no level is given, and as the starting value of _pjLogLevel.
    /// </summary>
    private const int DefaultPjLoglevel = 4;
    /// <summary>
    /// Passed to InitializePjSip and to every ConfigureLogging call.
    /// </summary>
    private const bool LogSipMessages = true;
    private static readonly SipLogger SipLogger = new();
    private readonly Logger _logger;

    /// <summary>
    /// Built from the executing assembly's version and sent to the stack as the user agent name.
    /// </summary>
    public static string SipUserAgentName => $"CYTEREN UCC (win) v{Assembly.GetExecutingAssembly().GetName().Version}";

    private readonly CompositeDisposable _cleanUp = [];

    private bool _disposed;

    private readonly ICertificateValidationService _certificateValidationService;

    /// <summary>
    /// Each subject replays its latest value, so a subscriber that attaches later still receives
    /// the most recent settings, call or registration state at once.
    /// </summary>
    private readonly ReplaySubject<SipAudioSettings> _sipAudioSettingsChangedSubject = new(1);
    public IObservable<SipAudioSettings> SipAudioSettingsChanged => _sipAudioSettingsChangedSubject.AsObservable();
    private readonly ReplaySubject<SipCall> _sipCallEventSubject = new(1);
    public IObservable<SipCall> SipCallEvent => _sipCallEventSubject.AsObservable();
    private readonly ReplaySubject<SipRegistrationStateEvent> _sipRegistrationStateChangedSubject = new(1);
    public IObservable<SipRegistrationStateEvent> SipRegistrationStateChanged => _sipRegistrationStateChangedSubject.AsObservable();

    /// <summary>
    /// Static, so it is shared by all instances and is resent together with the log level on every
    /// ConfigureLogging call.
    /// </summary>
    private static bool _recordLocalAudio;
    private readonly bool _isHeadlessClient;

    /// <summary>
    /// Null before the first device configuration arrives, and again after CleanUpSip.
    /// </summary>
    private ISipUserAgent? _sipUserAgent;
    public bool HasSipUserAgent => _sipUserAgent is not null;
    /// <summary>
    /// Combines the transport, registration and call subscriptions of the current agent so that
    /// CleanUpSip can dispose them together.
    /// </summary>
    private IDisposable? _sipUserAgentSubscriptions;

    private string? _configuredSpeakerDeviceName;
    private string? _configuredMicrophoneDeviceName;
    /// <summary>
    /// When true, ApplyAudioDevices ignores both configured device names and passes -1 for capture
    /// and playback.
    /// </summary>
    private bool _preferDefaultCommunicationDevice;

    /// <summary>
    /// Static and kept in sync by InitializeSipStack and SetLogLevel, because ConfigureLogging
    /// always needs the level, the message flag and the record flag together.
    /// </summary>
    private static int _pjLogLevel = DefaultPjLoglevel;
    /// <summary>
    /// A single permit serializes ApplyAudioDevices, which runs from device-change events as well
    /// as from the public setters.
    /// </summary>
    private readonly SemaphoreSlim _audioDeviceVectorSemaphore = new(1, 1);
    /// <summary>
    /// Sorted copy of the device list from the last apply; it is compared only on reloads.
    /// </summary>
    private List<SipAudioDeviceSnapshot>? _lastSipAudioDeviceVectorSnapshot;

    /// <summary>
    /// Reads and writes the library's static SipUserAgent member rather than the instance in
    /// _sipUserAgent, so it does not depend on an account existing.
    /// </summary>
    public bool UseKiNoiseFiltering
    {
        get => SipUserAgent.UseKiNoiseFiltering;
        set => SipUserAgent.UseKiNoiseFiltering = value;
    }

    public string KiNoiseFilteringModel
    {
        get => SipUserAgent.KiNoiseFilteringModel;
        set => SipUserAgent.KiNoiseFilteringModel = value;
    }

    /// <summary>
    /// Every service argument is passed through EnsureService before use. Subscriptions go into
    /// _cleanUp and live until Dispose.
    /// </summary>
    public SipService(
        ICertificateValidationService certificateValidationService = default!,
        IAudioDeviceService audioDeviceService = default!,
        IOneHubSipDeviceService oneHubSipDeviceService = default!,
        IOneHubMeService oneHubMeService = default!,
        IOneHubPresenceService oneHubPresenceService = default!,
        bool isHeadlessClient = false,
        string? agentName = default)
    {
        _logger = NLogConfigurator.GetLogger4CurrentClass(agentName);
        _certificateValidationService = certificateValidationService.EnsureService();

        audioDeviceService = audioDeviceService.EnsureService();

        oneHubSipDeviceService = oneHubSipDeviceService.EnsureService();

        oneHubMeService = oneHubMeService.EnsureService();

        oneHubPresenceService = oneHubPresenceService.EnsureService();

        _isHeadlessClient = isHeadlessClient;

        // Each new config builds an agent, and null results from a failed creation are dropped.
        // For that agent the chain waits for its first registered event. It then follows the
        // user's own telephony state, merging live presence updates with the result of the initial
        // presence subscription, and calls ReregisterAccount on the first Unavailable. Because of
        // the two Take(1) calls, this happens at most once per agent. Switch drops the chain of
        // the previous agent when a new config arrives, so an old agent's chain cannot
        // re-register.
        oneHubSipDeviceService
            .SipDeviceConfigChanged
            .Select(CreateAccountFromConfig)
            .WhereNotNull()
            .Select(sipUserAgent => sipUserAgent
                .SipRegistrationEvent
                .Where(regEvent => regEvent.IsRegistered)
                .DistinctUntilChanged()
                .Take(1)
                .Do(_ => _logger.Debug("SIP account registration changed"))
                .SelectMany(oneHubMeService.UserChanged
                    .WhereNotNull()
                    .Select(user => user.Id)
                    .SelectMany(userId => oneHubPresenceService.UserPresenceStateChanged
                        .WhereNotNull()
                        .Where(presenceState => presenceState.Id == userId)
                        .Select(presenceState => presenceState.TelephonyState)
                        .Merge(
                            Observable
                                .FromAsync(() => oneHubPresenceService.SubscribeUserPresenceStateAsync(userId))
                                .WhereNotNull()
                                .Select(presenceState => presenceState.TelephonyState)))
                    .Where(telephonyState => telephonyState == OneHubTelephonyState.Unavailable)
                    .DistinctUntilChanged()
                    .Do(_ => _logger.Debug("Own telephony state became unavailable "))
                    .Take(1)))
            .Switch()
            .Subscribe(_ => ReregisterAccount())
            .DisposeWith(_cleanUp);

        // Headless clients never subscribe to audio device changes, so they never reload the
        // device list.
        if (isHeadlessClient) 
            return;
        
        audioDeviceService
            .DeviceChanged
            .Subscribe(_ => ReLoadAudioDevicesAndApplyPriorities())
            .DisposeWith(_cleanUp);
    }

    /// <summary>
    /// Configures the native stack for TLS transport, with local recordings under the temp
    /// directory. A nonzero return code is only logged, never thrown, so callers get no failure
    /// signal.
    /// </summary>
    public static void InitializeSipStack(bool isHeadlessClient = false, int pjLogLevel = DefaultPjLoglevel)
    {
        StaticLogger.Debug("");

        _pjLogLevel = pjLogLevel;
        var returnCode = SipUserAgentBase.InitializePjSip(new SipUserAgentConfiguration
        {
            UserAgentName = SipUserAgentName,
            PjLogLevel = _pjLogLevel,
            LogSipMessages = LogSipMessages,
            IsHeadlessClient = isHeadlessClient,
            SipTransportType = SipTransportType.TLS,
            LocalRecordingBaseDir = Path.Combine(Path.GetTempPath(), "CYTEREN GmbH", "WinApp")
        }, SipLogger);

        if (returnCode == 0)
        {
            StaticLogger.Info("PjSIP initialized");
        }
        else
        {
            StaticLogger.Error($"PjSIP not initialized: {returnCode}");
        }
    }

    /// <summary>
    /// Like initialization, a nonzero result is logged and not thrown.
    /// </summary>
    public static void UnInitializeSipStack()
    {
        StaticLogger.Debug("");
        var returnCode = SipUserAgentBase.UnInitializePjSip();
        if (returnCode == 0)
        {
            StaticLogger.Info("PjSIP uninitialized");
        }
        else
        {
            StaticLogger.Error($"PjSIP uninitalization failed: {returnCode}");
        }
    }

    /// <summary>
    /// Removes any previous agent first, so at most one account exists. Exceptions are logged, and
    /// the method returns whatever _sipUserAgent holds: null if creation failed, or the new agent
    /// if a later step failed.
    /// </summary>
    private ISipUserAgent? CreateAccountFromConfig(OneHubSipDeviceConfig sipDeviceConfig)
    {
        try
        {
            CleanUpSip();

            _logger.Info($"Create account {sipDeviceConfig.SipUserId}@{sipDeviceConfig.NetworkHost}:{sipDeviceConfig.Port}");

            var sipAccountConfiguration = new SipAccountConfiguration()
            {
                Host = sipDeviceConfig.NetworkHost,
                SipRealm = sipDeviceConfig.Realm,
                SipPort = sipDeviceConfig.Port,
                SipUserId = sipDeviceConfig.SipUserId,
                SipPassword = sipDeviceConfig.Password,
                RegistrationTimeout = 3600
            };

            // The new agent auto-answers incoming calls.
            _sipUserAgent = SipUserAgent.CreateUserAgent(sipAccountConfiguration, true);
            _sipUserAgent.SetAutoAnswerCalls(true);

            // Each transport event hands the remote certificate PEM and host to the certificate
            // validation service.
            var transportSubscription = _sipUserAgent
                .SipTransportEvent
                .Subscribe(sipTransportEvent => _certificateValidationService.SipCertValidate(sipTransportEvent.RawPem, sipTransportEvent.RemoteHost));

            // Registration events are logged and republished on the thread they arrive on.
            var sipRegistrationSubscription = _sipUserAgent.SipRegistrationEvent.Subscribe(sipRegistrationEvent =>
            {
                _logger.Debug($"SIP registration event: Account {sipRegistrationEvent.AccountId} registered: {sipRegistrationEvent.IsRegistered}, StatusCode: {sipRegistrationEvent.SipStatusCode} {sipRegistrationEvent.SipStatusText}");
                if (sipRegistrationEvent.ErrorCode != 0)
                {
                    _logger.Debug($"ErrorCode: {sipRegistrationEvent.ErrorCode}");
                }

                _sipRegistrationStateChangedSubject.OnNext(new SipRegistrationStateEvent(sipRegistrationEvent));
            });

            // Call events, unlike registration events, are moved to the UI main thread scheduler
            // before they are republished.
            var sipCallEventSubscription = _sipUserAgent.SipCallEvent
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(sipCallEvent =>
                {
                    _sipCallEventSubject.OnNext(sipCallEvent.SipCall);
                });

            _sipUserAgentSubscriptions = Disposable.Create(() =>
            {
                transportSubscription.Dispose();
                sipRegistrationSubscription.Dispose();
                sipCallEventSubscription.Dispose();
            });
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
        return _sipUserAgent;
    }

    /// <summary>
    /// A second-call notification is played only when the audio is connected, a call is attached
    /// and a secondary call exists. Any other state returns silently.
    /// </summary>
    public void HandleAudioStateEvent(AudioStateEvent audioStateEvent)
    {
        if (audioStateEvent.PhoneAudioState != PhoneAudioState.Connected)
        {
            return;
        }

        if (audioStateEvent.SipCall is null)
        {
            return;
        }

        if (!audioStateEvent.HasSecondaryCall)
        {
            return;
        }

        Play2NdCallNotification(audioStateEvent.SipCall);
    }

    /// <summary>
    /// Like the other call operations below, it ignores a null call, does nothing when no agent
    /// exists, and logs exceptions instead of throwing them.
    /// </summary>
    public void AnswerCall(SipCall? sipCall)
    {
        if (sipCall is null)
        {
            return;
        }

        try
        {
            _logger.Info($"{sipCall.PjCallId}");
            _sipUserAgent?.Answer(sipCall);
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    /// <summary>
    /// The DTMF string is forwarded unchanged; it is not validated here.
    /// </summary>
    public void DialDtmf(SipCall? sipCall, string dtmfString)
    {
        if (sipCall is null)
        {
            return;
        }

        try
        {
            _logger.Info($"{sipCall.PjCallId}, {dtmfString}");
            _sipUserAgent?.SendDTMF(sipCall, dtmfString);
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    /// <summary>
    /// callReason is passed through as given.
    /// </summary>
    public void HangupCall(SipCall? sipCall, int callReason)
    {
        if (sipCall is null)
        {
            return;
        }

        try
        {
            _logger.Info($"{sipCall.PjCallId}, {callReason}");
            _sipUserAgent?.Hangup(sipCall, callReason);
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    public void SetMute(SipCall? sipCall, bool muted)
    {
        if (sipCall is null)
        {
            return;
        }

        try
        {
            _logger.Info($"{sipCall.PjCallId}, {muted}");
            _sipUserAgent?.SetMute(sipCall, muted);
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    /// <summary>
    /// Headless clients are skipped as well, so they play no notification tones.
    /// </summary>
    public void Play2NdCallNotification(SipCall? sipCall)
    {
        if (sipCall is null)
        {
            return;
        }

        if (_isHeadlessClient)
        {
            return;
        }

        try
        {
            _logger.Info($"{sipCall.PjCallId}");
            _sipUserAgent?.Play2NdCallNotification(sipCall);
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    /// <summary>
    /// filePath is not checked here; any problem surfaces as a logged exception from the agent.
    /// </summary>
    public void PlayWaveFile(SipCall? sipCall, string filePath)
    {
        if (sipCall is null)
        {
            return;
        }

        try
        {
            _logger.Info($"{sipCall.PjCallId}");
            _sipUserAgent?.PlayWaveFile(sipCall, filePath);
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    public void StopWaveFile(SipCall? sipCall)
    {
        if (sipCall is null)
        {
            return;
        }

        try
        {
            _logger.Info($"{sipCall.PjCallId}");
            _sipUserAgent?.StopWaveFile(sipCall);
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    /// <summary>
    /// Reapplies devices only when the flag actually changes. reload: false uses the library's
    /// device list without a rescan.
    /// </summary>
    public void SetPreferDefaultCommunicationDevice(bool preferDefaultCommunicationDevice)
    {
        if (preferDefaultCommunicationDevice == _preferDefaultCommunicationDevice)
        {
            return;
        }

        _preferDefaultCommunicationDevice = preferDefaultCommunicationDevice;
        ApplyAudioDevices(reload: false);
    }

    /// <summary>
    /// Returns early only when all three values match the stored ones; the strings are compared by
    /// value with ==.
    /// </summary>
    public void SetAudioDevices(string? microphoneDeviceName, string? speakerDeviceName, bool preferDefaultCommunicationDevice)
    {
        if (microphoneDeviceName == _configuredMicrophoneDeviceName &&
            speakerDeviceName == _configuredSpeakerDeviceName &&
            preferDefaultCommunicationDevice == _preferDefaultCommunicationDevice)
        {
            return;
        }

        _preferDefaultCommunicationDevice = preferDefaultCommunicationDevice;
        _configuredMicrophoneDeviceName = microphoneDeviceName;
        _configuredSpeakerDeviceName = speakerDeviceName;
        ApplyAudioDevices(reload: false);
    }

    /// <summary>
    /// Unlike SetAudioDevices, this has no equality check, so devices are reapplied even when the
    /// name is unchanged.
    /// </summary>
    public void SetCaptureDevice(string? captureDevice)
    {
        _configuredMicrophoneDeviceName = captureDevice;
        ApplyAudioDevices(reload: false);
    }

    public void SetPlaybackDevice(string? playbackDevice)
    {
        _configuredSpeakerDeviceName = playbackDevice;
        ApplyAudioDevices(reload: false);
    }

    /// <summary>
    /// The record flag is static and is sent together with the current log level and message flag.
    /// </summary>
    public void SetRecordLocalAudio(bool recordLocalAudio)
    {
        try
        {
            _recordLocalAudio = recordLocalAudio;
            _logger.Info($"Level: {_pjLogLevel}, log SIP messages: {LogSipMessages}, record local audio: {_recordLocalAudio}");

            SipUserAgentBase.ConfigureLogging(pj_log_level: _pjLogLevel, log_sip_messages: LogSipMessages, record_audio: _recordLocalAudio);
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    /// <summary>
    /// Stores the level so that a later SetRecordLocalAudio resends the same level.
    /// </summary>
    public void SetLogLevel(int pjLogLevel)
    {
        try
        {
            _pjLogLevel = pjLogLevel;
            _logger.Info($"Level: {pjLogLevel}, log SIP messages: {LogSipMessages}, record local audio: {_recordLocalAudio}");

            SipUserAgentBase.ConfigureLogging(pj_log_level: pjLogLevel, log_sip_messages: LogSipMessages, record_audio: _recordLocalAudio);
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    /// <summary>
    /// Does nothing when no agent exists. It is also called by the constructor's pipeline.
    /// </summary>
    public void ReregisterAccount()
    {
        _logger.Debug("");
        _sipUserAgent?.SetAccountRegistration(register: true);
    }

    /// <summary>
    /// The agent is disposed in finally, so it is released even if DeleteAccount throws. Only after
    /// that are its subscriptions disposed and both fields cleared. A second call with nothing
    /// stored does nothing.
    /// </summary>
    public void CleanUpSip()
    {
        try
        {
            // This check only decides whether a debug line is written; DeleteAccount runs either
            // way.
            if (_sipUserAgent?.HasTransportAndAccount() ?? false)
            {
                _logger.Debug("");
            }

            _sipUserAgent?.DeleteAccount();
        }
        catch (AccessViolationException e)
        {
            _logger.Debug(e, "Cannot delete sip account");
        }
        catch (Exception e)
        {
            _logger.Debug(e);
        }
        finally
        {
            _sipUserAgent?.Dispose();
        }

        _sipUserAgentSubscriptions?.Dispose();
        _sipUserAgent = null;
        _sipUserAgentSubscriptions = null;
    }

    /// <summary>
    /// Called on every device change, and it forces the library to rescan devices.
    /// </summary>
    private void ReLoadAudioDevicesAndApplyPriorities()
    {
        ApplyAudioDevices(reload: true);
    }

    /// <summary>
    /// Example: with the flag off, a configured microphone "Headset" found with id 3 and no speaker
    /// name, capture is 3 and playback is -1. The settings event then carries ("Wave mapper
    /// communication", "Headset", false), because SipAudioSettings takes the playback name first.
    /// </summary>
    private void ApplyAudioDevices(bool reload)
    {
        _audioDeviceVectorSemaphore.Wait();
        _logger.Debug($"{reload}");
        try
        {
            // A null device list becomes an empty list, so every configured name then falls back
            // to -1.
            var sipAudioDeviceVector = SipUserAgentBase.GetAudioDevices(reload) ?? [];
            // Only reloads are compared with the snapshot. Non-reload calls from the setters
            // always apply and then refresh the snapshot.
            if (reload && SipAudioDeviceVectorEqualsLastSnapshot(sipAudioDeviceVector))
            {
                _logger.Debug("Audio device vector unchanged; skip applying audio devices");
                // The finally block still releases the semaphore on this early return.
                return;
            }

            UpdateLastSipAudioDeviceVectorSnapshot(sipAudioDeviceVector);

            if (_logger.IsDebugEnabled)
            {
                _logger.Debug("Available devices:");
                foreach (var sipAudioDevice in sipAudioDeviceVector)
                {
                    _logger.Debug($"  dev_id: {sipAudioDevice.PjSuaDeviceId}, {sipAudioDevice.Name}");
                }

                _logger.Debug("Configured capture device: " + _configuredMicrophoneDeviceName);
                _logger.Debug("Configured playback device: " + _configuredSpeakerDeviceName);
            }

            // Applying the default communication device publishes the same name for both
            // directions and sets the flag to true.
            if (_preferDefaultCommunicationDevice)
            {
                _sipAudioSettingsChangedSubject.OnNext(new SipAudioSettings("Wave mapper communication", "Wave mapper communication", true));

                SetAudioDevices(captureDeviceId: -1, playbackDeviceId: -1);
                return;
            }

            var captureDevices = FilterCaptureDevices(sipAudioDeviceVector);
            var pjSuaCaptureDevice = GetPjSuaDevice(_configuredMicrophoneDeviceName, captureDevices);

            var playbackDevices = FilterPlaybackDevices(sipAudioDeviceVector);
            var pjSuaPlaybackDevice = GetPjSuaDevice(_configuredSpeakerDeviceName, playbackDevices);

            _sipAudioSettingsChangedSubject.OnNext(new SipAudioSettings(pjSuaPlaybackDevice?.Name ?? "Wave mapper communication", pjSuaCaptureDevice?.Name ?? "Wave mapper communication", false));

            SetAudioDevices(captureDeviceId: pjSuaCaptureDevice?.PjSuaDeviceId ?? -1, playbackDeviceId: pjSuaPlaybackDevice?.PjSuaDeviceId ?? -1);
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
        finally
        {
            _audioDeviceVectorSemaphore.Release();
        }
    }

    /// <summary>
    /// Returns false while no snapshot exists, so the first reload always applies.
    /// </summary>
    private bool SipAudioDeviceVectorEqualsLastSnapshot(SipAudioDeviceVector sipAudioDeviceVector)
    {
        var sipAudioDeviceVectorSnapshot = CreateSipAudioDeviceVectorSnapshot(sipAudioDeviceVector);
        return _lastSipAudioDeviceVectorSnapshot is not null &&
            _lastSipAudioDeviceVectorSnapshot.SequenceEqual(sipAudioDeviceVectorSnapshot);
    }

    private void UpdateLastSipAudioDeviceVectorSnapshot(SipAudioDeviceVector sipAudioDeviceVector)
    {
        _lastSipAudioDeviceVectorSnapshot = CreateSipAudioDeviceVectorSnapshot(sipAudioDeviceVector);
    }

    /// <summary>
    /// Sorting by id, name and flags makes the comparison independent of the order in which the
    /// library lists devices.
    /// </summary>
    private static List<SipAudioDeviceSnapshot> CreateSipAudioDeviceVectorSnapshot(SipAudioDeviceVector sipAudioDeviceVector)
    {
        return sipAudioDeviceVector
            .Select(device => new SipAudioDeviceSnapshot(
                device.PjSuaDeviceId,
                device.Name,
                device.HasMicrophone,
                device.HasSpeaker))
            .OrderBy(device => device.PjSuaDeviceId)
            .ThenBy(device => device.Name)
            .ThenBy(device => device.HasMicrophone)
            .ThenBy(device => device.HasSpeaker)
            .ToList();
    }

    /// <summary>
    /// Headless clients never touch the audio devices. -1 is what ApplyAudioDevices passes when no
    /// named device was chosen.
    /// </summary>
    private void SetAudioDevices(int captureDeviceId, int playbackDeviceId)
    {
        if (_isHeadlessClient)
        {
            return;
        }

        try
        {
            _logger.Info($"Capture: {captureDeviceId}, playback: {playbackDeviceId}");
            SipUserAgentBase.SetAudioDevices(captureDeviceId, playbackDeviceId);
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    /// <summary>
    /// A device that reports both a microphone and a speaker appears in both filtered lists.
    /// </summary>
    private List<SipAudioDevice> FilterCaptureDevices(SipAudioDeviceVector sipAudioDeviceVector)
    {
        return sipAudioDeviceVector
            .Where(device => device.HasMicrophone)
            .Select(device => device)
            .ToList();
    }

    private List<SipAudioDevice> FilterPlaybackDevices(SipAudioDeviceVector sipAudioDeviceVector)
    {
        return sipAudioDeviceVector
            .Where(device => device.HasSpeaker)
            .Select(device => device)
            .ToList();
    }

    /// <summary>
    /// Matching is exact and case-sensitive. A null or empty name, or a name with no match, returns
    /// null with a warning. If names are duplicated, the first one in list order wins.
    /// </summary>
    private static SipAudioDevice? GetPjSuaDevice(string? deviceName, List<SipAudioDevice> audioDevices)
    {
        if (string.IsNullOrEmpty(deviceName) || audioDevices.All(device => !device.Name.Equals(deviceName)))
        {
            StaticLogger.Warn("-> No audio device match -> use default device");
            return null;
        }
        else
        {
            StaticLogger.Debug("-> Device: " + deviceName);
            return audioDevices.FirstOrDefault(device => device.Name.Equals(deviceName));
        }
    }

    /// <summary>
    /// _cleanUp is disposed first, so no further config or device event reaches the service while
    /// the account is removed. The _disposed flag makes repeated calls no-ops.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                _cleanUp.Dispose();

                _sipAudioSettingsChangedSubject.OnCompleted();
                _sipCallEventSubject.OnCompleted();

                _sipAudioSettingsChangedSubject.Dispose();
                _sipCallEventSubject.Dispose();

                CleanUpSip();
            }

            _disposed = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        // Standard dispose pattern: this tells the runtime that cleanup already ran.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Value equality of this record is what makes SequenceEqual compare device lists field by
    /// field.
    /// </summary>
    private sealed record SipAudioDeviceSnapshot(int PjSuaDeviceId, string Name, bool HasMicrophone, bool HasSpeaker);
}
