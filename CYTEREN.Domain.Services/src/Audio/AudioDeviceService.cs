/*
 * Keeps a live cache of the active Windows audio endpoints, read through NAudio's
 * MMDeviceEnumerator, and signals when that set changes. The constructor starts a background task
 * that first registers this object for endpoint notifications and then enumerates the active
 * devices into a DynamicData cache. Besides the plain entries it builds one "_Default" entry per
 * default device and flow, which carries the Multimedia and/or Communications roles. The
 * notification callbacks add or remove entries and restart a 2-second debounce timer, so a burst
 * of events yields one DeviceChanged signal. Entries that are replaced or removed are disposed
 * here, and _deviceChangedSyncRoot keeps the debounce token and the disposed flag consistent with
 * Dispose.
 */
using System.Reactive;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using DynamicData;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using NLog;
using CYTEREN.Domain.Services.Audio.Models;
using CYTEREN.Utils.Extensions;

namespace CYTEREN.Domain.Services.Audio;

public sealed class AudioDeviceService : IAudioDeviceService, IMMNotificationClient
{
    private static readonly Logger Logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass(null);
    /// <summary>
    /// Buffer size 1 replays the latest change signal to a subscriber that attaches after it was
    /// raised.
    /// </summary>
    private readonly ReplaySubject<Unit> _deviceChanged = new(1);
    /// <summary>
    /// A device can be cached twice: once under its own key and once as a default-role copy, which
    /// is built with a "{id}_Default" key argument and later found by a CacheKey ending in
    /// "_Default".
    /// </summary>
    private readonly SourceCache<AudioDevice, string> _devices = new(audioDevice => audioDevice.CacheKey);
    /// <summary>
    /// Guards the debounce token source, the _disposed flag and the creation of the enumerator, so
    /// that Dispose cannot interleave with either.
    /// </summary>
    private readonly object _deviceChangedSyncRoot = new();
    /// <summary>
    /// UpdateDefaultDevices can run from the startup task and from notification callbacks at the
    /// same time, so each remove-then-rebuild pass is serialized.
    /// </summary>
    private readonly object _defaultDevicesSyncRoot = new();
    private bool _disposed;
    private CancellationTokenSource? _deviceChangedDebounceCts;
    /// <summary>
    /// Null until the background task has created it, and stays null if creation failed; every use
    /// goes through ?., so early calls see no devices instead of throwing.
    /// </summary>
    private MMDeviceEnumerator? _mmDeviceEnumerator;

    public AudioDeviceService()
    {
        // Registration comes before enumeration, so changes that arrive during enumeration still
        // reach the callbacks. The constructor returns before the cache is filled, so callers
        // should rely on Connect or DeviceChanged rather than an immediate GetDevices.
        Task.Run(() =>
        {
            RegisterDeviceChangesCallback();
            CacheDevices();
        });
    }

    /// <summary>
    /// Finalizes an instance of the <see cref="AudioDeviceService"/> class.
    /// </summary>
    ~AudioDeviceService()
    {
        Dispose();
    }

    /// <inheritdoc />
    public IObservable<Unit> DeviceChanged => _deviceChanged;

    /// <inheritdoc />
    public IObservable<IChangeSet<AudioDevice, string>> Connect()
    {
        // The returned stream emits the current contents first and then every later change.
        return _devices.Connect();
    }

    /// <inheritdoc />
    public List<AudioDevice> GetDevices(DataFlow dataFlow)
    {
        // Plain entries and "_Default" copies share the same DataFlow, so a default device can
        // appear twice in the result.
        return _devices.Items.Where(audioDevice => audioDevice.DataFlow == dataFlow).ToList();
    }

    public MMDevice? GetMmDevice(string mmDeviceId)
    {
        // An empty id returns null without asking the enumerator, and so does any call made before
        // the enumerator exists.
        return string.IsNullOrEmpty(mmDeviceId) ? null : _mmDeviceEnumerator?.GetDevice(mmDeviceId);
    }

    public string? GetDefaultCommunicationCaptureDeviceName()
    {
        // Reads the cached default-role entries rather than querying Windows, so the answer
        // reflects the last UpdateDefaultDevices run.
        var device = GetDevice(DataFlow.Capture, Role.Communications);
        return device?.Name;
    }

    /// <inheritdoc />
    public void OnDeviceStateChanged(string deviceId, DeviceState newState)
    {
        Logger.Debug($"Device state changed {deviceId} -> {newState}");
        // Active adds or refreshes the entry; any other state removes every cached entry with that
        // MmDeviceId, including its "_Default" copy.
        if (newState == DeviceState.Active)
            AddDeviceToCacheById(deviceId);
        else
            RemoveDeviceFromCache(deviceId);
        NotifyDeviceChangedDebounced();
    }

    /// <inheritdoc />
    public void OnDeviceAdded(string deviceId)
    {
        Logger.Trace("Device added " + deviceId);
        AddDeviceToCacheById(deviceId);
        NotifyDeviceChangedDebounced();
    }

    /// <inheritdoc />
    public void OnDeviceRemoved(string deviceId)
    {
        Logger.Trace("Device removed " + deviceId);
        RemoveDeviceFromCache(deviceId);
        NotifyDeviceChangedDebounced();
    }

    /// <inheritdoc />
    public void OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId)
    {
        Logger.Trace($"Default device changed {flow}, {role}, {defaultDeviceId}");
        // Both roles of the flow are rebuilt whichever role changed; the role and id arguments are
        // only logged.
        UpdateDefaultDevices(flow);
        NotifyDeviceChangedDebounced();
    }

    /// <inheritdoc />
    public void OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key)
    {
    }

    /// <summary>
    /// Each call cancels the pending wait and starts a new one. For example, events at 0 s, 0.5 s
    /// and 1.2 s cancel the first two waits, and one DeviceChanged fires at about 3.2 s.
    /// </summary>
    private void NotifyDeviceChangedDebounced()
    {
        CancellationTokenSource cancellationTokenSource;
        lock (_deviceChangedSyncRoot)
        {
            _deviceChangedDebounceCts?.Cancel();
            _deviceChangedDebounceCts?.Dispose();
            // After Dispose, no new wait is started; any old wait has already been cancelled just
            // above.
            if (_disposed) return;
            _deviceChangedDebounceCts = new CancellationTokenSource();
            cancellationTokenSource = _deviceChangedDebounceCts;
        }

        // Not awaited, so the notification callback returns at once while the delay runs on its
        // own.
        NotifyDeviceChangedDebouncedAsync(cancellationTokenSource.Token);
    }

    private async Task NotifyDeviceChangedDebouncedAsync(CancellationToken cancellationToken)
    {
        try
        {
            // A newer event cancels this delay; the OperationCanceledException is caught below, so
            // a superseded wait never emits.
            await Task.Delay(TimeSpan.FromSeconds(2), cancellationToken);

            Logger.Debug("Notify device changed");
            _deviceChanged.OnNext(Unit.Default);
        }
        catch (OperationCanceledException)
        {
            Logger.Trace("Debounced device state changed");
        }
    }

    private void RegisterDeviceChangesCallback()
    {
        Logger.Debug("Register endpoint notification callback");
        try
        {
            // Holding the lock means Dispose either runs first, and registration is skipped, or
            // runs afterwards and finds an enumerator it can unregister.
            lock (_deviceChangedSyncRoot)
            {
                if (_disposed) return;
                _mmDeviceEnumerator = new MMDeviceEnumerator();
                _mmDeviceEnumerator.RegisterEndpointNotificationCallback(this);
            }
        }
        catch (Exception ex)
        {
            Logger.Error($"Could not register for audio device changes: {ex}");
        }
    }

    private void CacheDevices()
    {
        try
        {
            var audioEndpoints = _mmDeviceEnumerator?.EnumerateAudioEndPoints(DataFlow.All, DeviceState.Active);
            if (audioEndpoints == null || audioEndpoints.Count <= 0) return;
            // Each device has its own try, so a COM failure while reading one device's properties
            // skips only that device.
            foreach (var mmDevice in audioEndpoints)
                try
                {
                    var audioDevice = new AudioDevice(mmDevice.ID, mmDevice.FriendlyName, mmDevice.DeviceFriendlyName,
                        mmDevice.DataFlow, mmDevice.AudioMeterInformation);
                    AddDeviceToCache(audioDevice);
                }
                catch (COMException ex)
                {
                    Logger.Error(ex);
                }

            // Default-role copies are built after the plain entries, once for each flow.
            UpdateDefaultDevices(DataFlow.Capture);
            UpdateDefaultDevices(DataFlow.Render);
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
    }

    /// <summary>
    /// Example: if speaker A is the Multimedia default and headset B the Communications default,
    /// this yields A_Default [Multimedia] and B_Default [Communications]; if A holds both roles,
    /// the set collapses them into one A_Default entry carrying both roles.
    /// </summary>
    private void UpdateDefaultDevices(DataFlow flow)
    {
        lock (_defaultDevicesSyncRoot)
        {
            RemoveOldDefaultDevices(flow);

            var defaultDeviceId = GetDefaultDeviceId(flow, Role.Multimedia);
            var communicationDeviceId = GetDefaultDeviceId(flow, Role.Communications);
            var deviceIds = new HashSet<string>();
            if (!string.IsNullOrEmpty(defaultDeviceId)) deviceIds.Add(defaultDeviceId);

            if (!string.IsNullOrEmpty(communicationDeviceId)) deviceIds.Add(communicationDeviceId);

            foreach (var deviceId in deviceIds)
            {
                // A role whose default id cannot be resolved to a device is skipped.
                var mmDevice = _mmDeviceEnumerator?.GetDevice(deviceId);
                if (mmDevice == null) continue;

                var roles = new List<Role>();
                if (deviceId == defaultDeviceId) roles.Add(Role.Multimedia);

                if (deviceId == communicationDeviceId) roles.Add(Role.Communications);

                var audioDevice = new AudioDevice(deviceId, mmDevice.FriendlyName, mmDevice.DeviceFriendlyName,
                    mmDevice.DataFlow, mmDevice.AudioMeterInformation, roles, $"{deviceId}_Default");
                AddDeviceToCache(audioDevice);
            }
        }
    }

    private string? GetDefaultDeviceId(DataFlow flow, Role role)
    {
        try
        {
            // The endpoint is disposed once its ID is read; any failure is logged and yields null,
            // so the caller skips that role.
            using var endpoint = _mmDeviceEnumerator?.GetDefaultAudioEndpoint(flow, role);
            return endpoint?.ID;
        }
        catch (Exception ex)
        {
            Logger.Error(ex.Message);
            return null;
        }
    }

    private void AddDeviceToCacheById(string? mmDeviceId)
    {
        try
        {
            var mmDevice = _mmDeviceEnumerator?.GetDevice(mmDeviceId);
            if (mmDevice == null) return;

            // The id is non-null here because GetDevice returned a device for it.
            var audioDevice = new AudioDevice(mmDeviceId!, mmDevice.FriendlyName, mmDevice.DeviceFriendlyName,
                mmDevice.DataFlow, mmDevice.AudioMeterInformation);
            AddDeviceToCache(audioDevice);
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
    }

    /// <summary>
    /// Replaces any entry with the same CacheKey. The old instance is disposed only after the edit
    /// has been published, and only when it is a different object from the new one.
    /// </summary>
    private void AddDeviceToCache(AudioDevice audioDevice)
    {
        AudioDevice? replaced = null;
        _devices.Edit(updater =>
        {
            var existing = updater.Lookup(audioDevice.CacheKey);
            if (existing.HasValue && !ReferenceEquals(existing.Value, audioDevice)) replaced = existing.Value;
            updater.AddOrUpdate(audioDevice);
        });
        replaced?.Dispose();
    }

    private void RemoveDeviceFromCache(string deviceId)
    {
        // Snapshots the matches with ToList, because removing items while enumerating the cache's
        // items would change the sequence being read.
        foreach (var device in _devices.Items.Where(device => device.MmDeviceId == deviceId).ToList())
        {
            _devices.Remove(device);
            device.Dispose();
        }
    }

    private AudioDevice? GetDevice(DataFlow dataFlow, Role role)
    {
        return _devices.Items.SingleOrDefault(device => device.DataFlow == dataFlow && device.Roles.Contains(role));
    }

    private void RemoveOldDefaultDevices(DataFlow flow)
    {
        // Default copies are recognized only by the key suffix, and only those of the given flow
        // are removed.
        foreach (var device in _devices.Items
                     .Where(device => device.CacheKey.EndsWith("_Default") && device.DataFlow == flow).ToList())
        {
            _devices.Remove(device);
            device.Dispose();
        }
    }

    /// <inheritdoc />
    public void Dispose()
    {
        if (_disposed) return;
        Logger.Debug("Unregister endpoint notification callback");
        try
        {
            lock (_deviceChangedSyncRoot)
            {
                // Setting _disposed inside the lock stops a concurrent
                // NotifyDeviceChangedDebounced from starting a new timer after this cancellation.
                _deviceChangedDebounceCts?.Cancel();
                _deviceChangedDebounceCts?.Dispose();
                _deviceChangedDebounceCts = null;
                _disposed = true;
            }

            // Unregistering happens outside the lock, after the flag is set.
            _mmDeviceEnumerator?.UnregisterEndpointNotificationCallback(this);
            _mmDeviceEnumerator?.Dispose();
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }

        // Cached devices are disposed from a snapshot before the cache and the subject themselves
        // are disposed.
        foreach (var device in _devices.Items.ToList()) device.Dispose();
        _devices.Dispose();
        _deviceChanged.Dispose();

        // Set again so that the flag holds even when the try block threw before reaching the lock.
        _disposed = true;
    }
}
