/*
 * Plays phone ringing sounds and manages the list of available ringtones. Bundled ringtones come
 * from the "ringtones" folder at start-up and custom ones are added at runtime; the internal and
 * external file-name setters mark which Ringtone is assigned to each call type.
 * HandleAudioStateEventAsync starts looping playback when the phone state becomes Ringing and
 * stops it on any other state, and a lost hub connection also stops it. OnPlaybackStopped restarts
 * playback while _doLoop is set, so _doLoop and the playing-ringtone subject are updated under
 * _lock. A headless client skips all of this setup.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using NAudio.Wave;
using CYTEREN.Domain.Services.Audio.Models;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Utils;
using CYTEREN.Utils;
using DynamicData;
using CYTEREN.Domain.Models.Events;
using CYTEREN.Utils.Extensions;

namespace CYTEREN.Domain.Services.Audio;

public sealed class RingerService : AudioPlayer, IRingerService
{
    private static readonly NLog.Logger Logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass();

    private readonly CompositeDisposable _cleanUp = new();
    /// <summary>
    /// Replays the last value, so a new subscriber immediately learns which ringtone (or none) is
    /// playing.
    /// </summary>
    private readonly ReplaySubject<Ringtone?> _playingRingtoneSubject = new(1);
    private readonly SourceList<Ringtone> _ringtones = new();
    private readonly Lock _lock = new();

    private bool _disposed;

    /// <summary>
    /// Set by TryStartRingingAsync, cleared by test ringing and stopping; OnPlaybackStopped reads
    /// it to decide whether to replay.
    /// </summary>
    private bool _doLoop;

    /// <summary>
    /// Starting at Idle means an initial Idle event is treated as no change and ignored.
    /// </summary>
    private PhoneAudioState _phoneAudioState = PhoneAudioState.Idle;
    /// <summary>
    /// Used only for real ringing; test ringing receives its device name as an argument.
    /// </summary>
    private string? _configuredRingingDeviceName;

    public IObservable<Ringtone?> PlayingRingtoneChanged => _playingRingtoneSubject;

    private string? _ringingInternalFileName;

    public string RingingInternalFileName
    {
        get => _ringingInternalFileName;
        // The setter clears IsInternal on every ringtone and then sets it on the one whose
        // FilePath equals the value; with no match or a null value, none stays marked. The field
        // is updated even if this marking throws.
        set
        {
            try
            {
                var ringtone = _ringtones.Items.FirstOrDefault(ringtone => ringtone.FilePath.Equals(value));

                ResetInternalRingtone();
                ringtone?.SetIsInternal(true);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            _ringingInternalFileName = value;
        }
    }

    private string? _ringingExternalFileName;

    public string RingingExternalFileName
    {
        get => _ringingExternalFileName;
        // Same marking scheme as the internal setter, applied to the IsExternal flag.
        set
        {
            try
            {
                var ringtone = _ringtones.Items.FirstOrDefault(ringtone => ringtone.FilePath.Equals(value));

                ResetExternalRingtone();
                ringtone?.SetIsExternal(true);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            _ringingExternalFileName = value;
        }
    }

    public bool UseRinging { get; set; }

    public RingerService(
        IOneHubConnectionService? oneHubConnectionService = null,
        IAudioDeviceService? audioDeviceService = null,
        bool isHeadlessClient = false)
        : base(audioDeviceService)
    {
        if (isHeadlessClient)
        {
            Logger.Info("Headless client -> do not initialize ringer service");
            return;
        }

        oneHubConnectionService = ValidateUtils.EnsureService(oneHubConnectionService);

        _ringtones.AddRange(GetRingtones());

        // Each status update reporting Disconnected triggers a StopRingingAsync call.
        oneHubConnectionService.ServicesConnectionStatusChanged
            .Where(connectionState => connectionState.Disconnected)
            .SelectMany(_ => Observable.FromAsync(StopRingingAsync))
            .Subscribe()
            .DisposeWith(_cleanUp);
    }

    public IObservable<IChangeSet<Ringtone>> ConnectRingtones()
    {
        return _ringtones.Connect();
    }

    public void AddRingtone(string ringtoneFilePath)
    {
        _ringtones.Add(new Ringtone(ringtoneFilePath, true));
    }

    public void RemoveRingtone(Ringtone ringtone)
    {
        _ringtones.Remove(ringtone);
    }

    /// <summary>
    /// Resolves a configured name to a playable path: a bare file name (as judged by
    /// IsFileNameWithoutPath) such as "Ringing.wav" becomes the ringtones folder under the base
    /// directory plus that name, while anything else is used as given. Returns null when the file
    /// does not exist or is not a supported ringing file.
    /// </summary>
    public string? GetRingingFilePath(string? ringingFileName)
    {
        if (string.IsNullOrEmpty(ringingFileName))
        {
            return null;
        }

        var filePath = ringingFileName.IsFileNameWithoutPath()
            ? CommonUtils.GetBaseDirectoryWithArgument($@"ringtones\{ringingFileName}")
            : ringingFileName;

        if (!File.Exists(filePath))
        {
            return null;
        }

        var doesSupportFile = filePath.IsSupportedRingingFile();

        if (!doesSupportFile)
        {
            Logger.Warn("Unsupported ringing file: " + filePath);
        }

        return doesSupportFile ? filePath : null;
    }

    public async Task<bool> TryStartTestRingingAsync(Ringtone ringtone, string ringingFilePath, string? ringingDeviceName)
    {
        Logger.Info("Play test ringing file " + ringingFilePath);

        using (_lock.EnterScope())
        {
            // Publishing null first tells observers the previous ringtone is no longer playing
            // before the new attempt begins.
            _playingRingtoneSubject.OnNext(null);
        }

        var isSuccessful = await PlayInternalAsync(() => new AudioFileReader(ringingFilePath), ringingDeviceName);

        if (!isSuccessful)
        {
            return false;
        }

        using (_lock.EnterScope())
        {
            // Test playback plays once; disabling the loop makes OnPlaybackStopped publish null
            // when it ends.
            _doLoop = false;

            _playingRingtoneSubject.OnNext(ringtone);
        }

        return true;
    }

    public async Task<bool> TryStartRingingAsync(string? ringingFilePath, bool doLoop)
    {
        if (string.IsNullOrEmpty(ringingFilePath))
        {
            return false;
        }

        Logger.Info($"Play ringing file {ringingFilePath}, loop: {doLoop}");

        var isSuccessful = await PlayInternalAsync(() => new AudioFileReader(ringingFilePath), _configuredRingingDeviceName);

        using (_lock.EnterScope())
        {
            // Real ringing is not tied to a Ringtone object, so observers always see null, whether
            // or not playback started.
            _playingRingtoneSubject.OnNext(null);

            if (!isSuccessful)
            {
                return false;
            }

            // Looping is enabled only after playback actually started.
            _doLoop = doLoop;
        }

        return true;
    }

    public async Task StopRingingAsync()
    {
        Logger.Info("");

        if (!await StopInternalAsync())
        {
            Logger.Warn("Stop playing is not possible");
        }

        using (_lock.EnterScope())
        {
            // Looping and the published ringtone are reset even when the base player could not
            // stop.
            _doLoop = false;

            _playingRingtoneSubject.OnNext(null);
        }
    }

    public void SetRingingDevice(string? ringingDeviceName)
    {
        _configuredRingingDeviceName = ringingDeviceName;
    }

    public Ringtone? GetTestRingtone()
    {
        // Snapshot of the list; prefers the ringtone assigned to internal calls, otherwise the
        // first one, or null when the list is empty.
        var ringtones = _ringtones.Items.ToList();

        return ringtones.FirstOrDefault(ringtone => ringtone.FilePath.Equals(RingingInternalFileName))
               ?? ringtones.FirstOrDefault();
    }

    public async Task HandleAudioStateEventAsync(AudioStateEvent audioStateEvent)
    {
        if (audioStateEvent.PhoneAudioState == _phoneAudioState)
        {
            return;
        }

        Logger.Debug($"{audioStateEvent.PhoneAudioState}");

        // The new state is recorded before acting, so a Ringing event that plays nothing (ringing
        // disabled or no usable file) still counts, and a repeated Ringing event will not retry.
        _phoneAudioState = audioStateEvent.PhoneAudioState;

        switch (audioStateEvent.PhoneAudioState)
        {
            case PhoneAudioState.Ringing:
                if (!UseRinging)
                {
                    Logger.Info("Play ringing sound is deactivated");
                    break;
                }

                // Picks the internal or external ringtone according to the event's call type.
                var ringingFilePath = GetRingingFilePath(audioStateEvent.IsInternalCall);

                if (string.IsNullOrEmpty(ringingFilePath))
                {
                    return;
                }

                await TryStartRingingAsync(ringingFilePath, true);

                break;
            case PhoneAudioState.Idle:
            case PhoneAudioState.Connected:
            // Every state other than Ringing stops any ringing in progress.
            default:
                await StopRingingAsync();
                break;
        }
    }

    /// <summary>
    /// Being async void, this handler has no caller to observe failures, so all exceptions are
    /// caught and logged here.
    /// </summary>
    protected override async void OnPlaybackStopped(object? sender, StoppedEventArgs e)
    {
        try
        {
            using (_lock.EnterScope())
            {
                // When not looping, the end of playback means nothing is playing any more.
                if (!_doLoop)
                {
                    _playingRingtoneSubject.OnNext(null);
                    return;
                }
            }

            if (!await ReplayInternalAsync())
            {
                Logger.Warn("Replay is not possible");
            }
        }
        catch (Exception exception)
        {
            Logger.Error(exception);
        }
    }

    private string? GetRingingFilePath(bool isInternalCall)
    {
        // Falls back to "Ringing.wav" when no file name is configured for the chosen call type.
        var fileName = (isInternalCall ? RingingInternalFileName : RingingExternalFileName) ?? "Ringing.wav";

        return GetRingingFilePath(fileName);
    }

    private List<Ringtone> GetRingtones()
    {
        var ringtones = new List<Ringtone>();

        try
        {
            // Any failure here, such as a missing ringtones folder, is logged and yields an empty
            // list.
            var fileNames = Directory.GetFiles(CommonUtils.GetBaseDirectoryWithArgument("ringtones"));
            // Bundled ringtones store only the file name, which GetRingingFilePath later resolves
            // against the ringtones folder.
            ringtones.AddRange(fileNames.Select(fileName => new Ringtone(Path.GetFileName(fileName), false)));
        }
        catch (Exception exception)
        {
            Logger.Error(exception);
        }

        return ringtones;
    }

    private void ResetInternalRingtone()
    {
        foreach (var ringtone in _ringtones.Items)
        {
            ringtone.SetIsInternal(false);
        }
    }

    private void ResetExternalRingtone()
    {
        foreach (var ringtone in _ringtones.Items)
        {
            ringtone.SetIsExternal(false);
        }
    }

    /// <summary>
    /// Releases the disconnect subscription once, but calls base.Dispose on every call.
    /// </summary>
    public sealed override void Dispose()
    {
        if (!_disposed)
        {
            _cleanUp.Dispose();

            _disposed = true;
        }

        base.Dispose();
    }
}
