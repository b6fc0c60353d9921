/*
 * Models for telephony settings: permissions, phones, phone numbers with a display form, and a
 * config that groups the internal, external and signal numbers. The signal number wraps a phone
 * number and announces changes to its enabled state through a one-item replay subject. Subscribers
 * that arrive late receive the latest change, and the subject is released on disposal.
 */
namespace CYTEREN.Domain.Services.Me.Models;

using System;
using global::System.Reactive.Linq;
using global::System.Reactive.Subjects;

public record struct OneHubPermission
    (
        string Name,
        bool Granted,
        bool IsChanged
    )
{
    public string Name { get; set; } = Name;
    public bool Granted { get; set; } = Granted;
    public bool IsChanged { get; set; } = IsChanged;
}

public record OneHubPhone
    (
        string Id,
        string Name
    );

public record OneHubPhoneNumber
    (
        string Id,
        string CountryCode,
        string NationalDestinationCode,
        string SubscriberNumber,
        bool IsFax,
        bool IsInternal = false
    )
{
    /// <summary>
    /// Id "0" marks the number as anonymous, so ResolvedNumber returns the withheld text.
    /// </summary>
    public static OneHubPhoneNumber Default() => new OneHubPhoneNumber("0", "", "", "", false);

    public string ResolvedNumber
    {
        get
        {
            if (IsAnonymousNumber())
                return CYTEREN.Localization.LocalizationResource.SettingsTelephonySignalNumberWithHeld;

            // Example: "49", "30", "1234" gives "+49301234"; with an empty country code only
            // "1234" is returned and the destination code is dropped.
            return !string.IsNullOrEmpty(CountryCode)
                ? $"+{CountryCode}{NationalDestinationCode}{SubscriberNumber}"
                : SubscriberNumber;
        }
    }

    private bool IsAnonymousNumber() => Id == "0";
};

public record OneHubPhoneNumbersConfig(
    OneHubPhoneNumber InternalPhoneNumber,
    OneHubPhoneNumber ExternalPhoneNumber,
    OneHubSignalPhoneNumber SignalPhoneNumber
);

public sealed class OneHubSignalPhoneNumber(OneHubPhoneNumber phoneNumber, string groupId, bool visible, bool readOnly) : IDisposable
{
    private readonly ReplaySubject<bool> _enabledChanged = new(1);
    public IObservable<bool> EnabledChanged => _enabledChanged.AsObservable();

    public OneHubPhoneNumber PhoneNumber { get; } = phoneNumber;
    public string GroupId { get; } = groupId;
    public bool Visible { get; } = visible;
    public bool ReadOnly { get; } = readOnly;
    /// <summary>
    /// Setting this directly emits nothing; only SetEnable notifies.
    /// </summary>
    public bool Enabled { get; set; }

    internal void SetEnable(bool enabled)
    {
        // An unchanged value is ignored, so a first SetEnable(false) emits nothing.
        if (enabled == Enabled)
            return;

        Enabled = enabled;
        _enabledChanged.OnNext(enabled);
    }

    public static OneHubSignalPhoneNumber Default() => new OneHubSignalPhoneNumber(OneHubPhoneNumber.Default(), string.Empty, visible: true, readOnly: false);

    public void Dispose()
    {
        _enabledChanged.Dispose();
    }
}
