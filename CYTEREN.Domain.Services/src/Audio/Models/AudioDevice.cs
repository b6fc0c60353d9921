/*
 * Models one audio endpoint, whose display name and friendly name are derived from its current
 * role list through AudioDeviceHelper. Every role change (constructor, AddRole, RemoveRole) goes
 * through Update, which recomputes the name, then the friendly name, then stores and publishes the
 * roles. Name and friendly name are published only when their value actually changes, but roles
 * are published on every Update. The constructor's first Update runs before anyone can subscribe
 * to the plain subjects, so those initial values are set but never delivered.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using NAudio.CoreAudioApi;

namespace CYTEREN.Domain.Services.Audio.Models;

public sealed class AudioDevice : IDisposable
{
    private readonly Subject<IReadOnlyList<Role>> _rolesChangedSubject = new();
    private readonly Subject<string> _nameChangedSubject = new();
    private readonly Subject<string> _friendlyNameChangedSubject = new();

    private bool _disposed;

    public string MmDeviceId { get; }
    public string CacheKey { get; }
    public string MmDeviceName { get; }
    public string MmDeviceFriendlyName { get; }
    public DataFlow DataFlow { get; }
    public AudioMeterInformation AudioMeterInformation { get; }
    public string Name { get; private set; }
    public string FriendlyName { get; private set; }
    public List<Role> Roles { get; private set; } = [];
    public IObservable<IReadOnlyList<Role>> RolesChanged => _rolesChangedSubject.AsObservable();
    public IObservable<string> NameChanged => _nameChangedSubject;
    public IObservable<string> FriendlyNameChanged => _friendlyNameChangedSubject;

    public AudioDevice(string deviceId,
        string mmDeviceName,
        string mmDeviceFriendlyName,
        DataFlow dataFlow,
        AudioMeterInformation audioMeterInformation,
        List<Role>? roles = null,
        string? cacheKey = null)
    {
        MmDeviceId = deviceId;
        MmDeviceName = mmDeviceName;
        MmDeviceFriendlyName = mmDeviceFriendlyName;
        DataFlow = dataFlow;
        AudioMeterInformation = audioMeterInformation;

        // Without an explicit cache key the device id doubles as the key.
        CacheKey = cacheKey ?? deviceId;

        Update(roles ?? []);
    }

    /// <summary>
    /// The list passed in becomes Roles itself rather than a copy, so the list emitted on
    /// RolesChanged is the same live instance later mutated by AddRole and RemoveRole.
    /// </summary>
    internal void Update(List<Role> roles)
    {
        SetName(roles);
        SetFriendlyName(roles);
        SetRole(roles);
    }

    /// <summary>
    /// A role already present is ignored, so Roles never holds duplicates through this path and no
    /// notification fires.
    /// </summary>
    internal void AddRole(Role role)
    {
        if (Roles.Contains(role))
        {
            return;
        }

        Roles.Add(role);
        Update(Roles);
    }

    internal void RemoveRole(Role role)
    {
        // Notifies only when List.Remove found the role; removing an absent role is silent.
        if (Roles.Remove(role))
        {
            Update(Roles);
        }
    }

    private void SetName(List<Role> roles)
    {
        var name = AudioDeviceHelper.DetermineName(roles, MmDeviceName);

        // Name starts as null, so the first computed name always differs and is emitted.
        if (name == Name)
        {
            return;
        }

        Name = name;

        _nameChangedSubject.OnNext(name);
    }

    private void SetFriendlyName(List<Role> roles)
    {
        var friendlyName = AudioDeviceHelper.DetermineFriendlyName(roles, MmDeviceName, MmDeviceFriendlyName);

        if (friendlyName == FriendlyName)
        {
            return;
        }

        FriendlyName = friendlyName;

        _friendlyNameChangedSubject.OnNext(friendlyName);
    }

    private void SetRole(List<Role> roles)
    {
        Roles = roles;
        _rolesChangedSubject.OnNext(Roles);
    }

    /// <summary>
    /// Repeated calls are no-ops thanks to the flag; only the subjects are released, not
    /// AudioMeterInformation.
    /// </summary>
    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        _rolesChangedSubject.Dispose();
        _nameChangedSubject.Dispose();
        _friendlyNameChangedSubject.Dispose();

        _disposed = true;
    }
}
