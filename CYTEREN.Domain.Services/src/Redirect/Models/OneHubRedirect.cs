/*
 * OneHubRedirect turns an API redirect message into a mutable model and publishes changes to its
 * target, timeout, enabled flag and visibility as observables. The constructors copy the
 * identifiers directly, then send the enabled flag, target, timeout and last destinations through
 * setters. Each setter compares against the current value and assigns only on a difference. The
 * target, timeout, enabled and visibility setters also emit on their subject when they assign.
 * Each subject replays its latest value, so a late subscriber immediately receives the most recent
 * change.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Jalvotro.Onehub.Api.V1.Types;
using Google.Protobuf.WellKnownTypes;
using CYTEREN.Domain.Services.User;
using static Jalvotro.Onehub.Api.V1.Types.RedirectTarget;

namespace CYTEREN.Domain.Services.Redirect.Models;

/// <summary>Description of a call redirect.</summary>
public class OneHubRedirect
{
    /// <summary><see cref="Timeout"/> choices.</summary>
    public static readonly string[] TimeoutChoices = ["5", "10", "15", "20", "25", "30", "45", "60", "90", "120"];

    /// <summary>
    /// Buffer size 1 keeps only the last emitted value; a subscriber that arrives before any
    /// emission receives nothing until the first change.
    /// </summary>
    private readonly ReplaySubject<OneHubRedirectTarget> _redirectTargetChanged = new(1);

    private readonly ReplaySubject<TimeSpan> _timeoutChanged = new(1);

    private readonly ReplaySubject<bool> _enabledChanged = new(1);

    private readonly ReplaySubject<bool> _visibleChanged = new(1);

    /// <summary>Emits whenever the redirect target changed.</summary>
    public IObservable<OneHubRedirectTarget> RedirectTargetChanged => _redirectTargetChanged.AsObservable();

    /// <summary>Emits whenever the timeout changed.</summary>
    public IObservable<TimeSpan> TimeoutChanged => _timeoutChanged.AsObservable();

    /// <summary>Emits whenever the enabled flag changed.</summary>
    public IObservable<bool> EnabledChanged => _enabledChanged.AsObservable();

    /// <summary>Emits whenever the visibility changed.</summary>
    public IObservable<bool> VisibleChanged => _visibleChanged.AsObservable();

    /// <summary>Id of the redirect.</summary>
    public string RedirectId { get; set; }

    /// <summary>Phone number id of the phone number this redirect is applied to.</summary>
    public string PhoneNumberId { get; set; }

    /// <summary>Phone number this redirect is applied to.</summary>
    public string PhoneNumber { get; set; }

    /// <summary>Type of the redirect.</summary>
    public OneHubRedirectType RedirectType { get; set; }

    /// <summary>Describes where this redirect is redirecting to.</summary>
    public OneHubRedirectTarget RedirectTarget { get; set; }

    /// <summary>Group id.</summary>
    public string GroupId { get; set; }

    /// <summary>Flag indicating whether this is a group redirect.</summary>
    public bool IsGroupRedirect { get; set; }

    /// <summary>Flag indicating whether this redirect is enabled.</summary>
    public bool Enabled { get; set; }

    /// <summary>Flag indicating whether this redirect is visible.</summary>
    public bool Visible { get; set; }

    /// <summary>Flag indicating whether this redirect is read only.</summary>
    public bool ReadOnly { get; set; }

    /// <summary>Timeout until this redirect stops.</summary>
    public TimeSpan Timeout { get; set; }

    /// <summary>Last confirmed destination mailbox.</summary>
    public OneHubMailbox LastDestinationMailbox { get; set; }

    /// <summary>Last confirmed destination phone number.</summary>
    public string LastDestinationPhoneNumber { get; set; }

    /// <summary>Mailboxes to manage.</summary>
    public List<OneHubMailbox> Mailboxes { get; set; }

    /// <summary>Display text for <see cref="RedirectTarget"/>.</summary>
    public string TargetDisplayText
    {
        // Any target type other than PhoneNumber reads Mailbox.Name, so Mailbox must be set for
        // those types.
        get => RedirectTarget.RedirectTargetType is OneHubRedirectTargetType.PhoneNumber
            ? RedirectTarget.PhoneNumber
            : RedirectTarget.Mailbox.Name;
    }

    /// <summary>
    /// The response carries the visibility and read-only flags alongside the redirect itself.
    /// </summary>
    internal OneHubRedirect(Jalvotro.Onehub.Api.V1.Redirect.RedirectResponse redirectResponse)
        : this(redirectResponse.Redirect, redirectResponse.Visible, redirectResponse.ReadOnly)
    {
    }

    /// <summary>
    /// A bare redirect message has no such flags, so it is treated as visible and editable.
    /// </summary>
    internal OneHubRedirect(Jalvotro.Onehub.Api.V1.Types.Redirect redirect)
        : this(redirect, true, false)
    {
    }

    private OneHubRedirect(Jalvotro.Onehub.Api.V1.Types.Redirect redirect, bool visible, bool readOnly)
    {
        RedirectId = redirect.RedirectId.Id;
        PhoneNumberId = redirect.CalledNumberId.Id;
        PhoneNumber = redirect.CalledNumber;
        RedirectType = (OneHubRedirectType)redirect.RedirectType;
        GroupId = redirect.GroupId.Id;
        // Group membership is derived from the id, so an empty or null GroupId yields false.
        IsGroupRedirect = !string.IsNullOrEmpty(GroupId);
        Mailboxes = redirect.Mailboxes
            .Select(mailbox => new OneHubMailbox(mailbox.MailboxId.Id, mailbox.Name)).ToList();
        // Enabled starts as false, so during construction EnabledChanged emits only for an enabled
        // redirect.
        SetEnable(redirect.Enabled);
        SetProperties(redirect.RedirectTarget, redirect.Timeout, redirect.LastDestinationNumber,
            redirect.LastDestinationMailbox);
        // Assigned directly rather than through SetVisible, so construction never emits on
        // VisibleChanged.
        Visible = visible;
        ReadOnly = readOnly;
    }

    internal void SetEnable(bool enabled)
    {
        // Writing the same value again is a no-op and emits nothing, so subscribers see only real
        // transitions.
        if (enabled == Enabled)
        {
            return;
        }

        this.Enabled = enabled;
        _enabledChanged.OnNext(enabled);
    }

    internal void SetVisible(bool visible)
    {
        if (visible == Visible)
        {
            return;
        }

        Visible = visible;
        _visibleChanged.OnNext(visible);
    }

    /// <summary>
    /// Both the constructor and later updates use this. Of these four values, only the target and
    /// timeout emit; changes to the last destinations are stored without notification.
    /// </summary>
    internal void SetProperties(RedirectTarget redirectTarget, Duration timeout, string lastDestinationPhoneNumber,
        Mailbox lastDestinationMailbox)
    {
        SetRedirectTarget(redirectTarget);
        SetTimeout(timeout);
        SetLastDestinationPhoneNumber(lastDestinationPhoneNumber);
        SetLastDestinationMailbox(lastDestinationMailbox);
    }

    private void SetRedirectTarget(RedirectTarget redirectTarget)
    {
        // The oneof case is cast by its numeric value, so both enums must keep matching values.
        // Mailbox stays null when the message has none.
        var newRedirectTarget = new OneHubRedirectTarget((OneHubRedirectTargetType)redirectTarget.RedirectTargetCase, redirectTarget.PhoneNumber,
            redirectTarget.Mailbox is not null ? new OneHubMailbox(redirectTarget.Mailbox.MailboxId.Id, redirectTarget.Mailbox.Name) : null);
        
        // Record struct equality compares type, phone number and Mailbox, the last through
        // OneHubMailbox's own Equals.
        if (newRedirectTarget == RedirectTarget)
        {
            return;
        }
        
        RedirectTarget = newRedirectTarget;
        _redirectTargetChanged.OnNext(newRedirectTarget);
    }

    private void SetTimeout(Duration timeout)
    {
        // For example, a 20-second Duration becomes 00:00:20. Timeout starts at TimeSpan.Zero, so
        // a zero duration emits nothing.
        var newTimeout = timeout.ToTimeSpan();
        if (newTimeout == Timeout)
        {
            return;
        }

        Timeout = newTimeout;
        _timeoutChanged.OnNext(newTimeout);
    }

    /// <summary>
    /// Only stores the value. No observable exists for this property.
    /// </summary>
    private void SetLastDestinationPhoneNumber(string lastDestinationNumber)
    {
        if (lastDestinationNumber == LastDestinationPhoneNumber)
        {
            return;
        }

        LastDestinationPhoneNumber = lastDestinationNumber;
    }

    private void SetLastDestinationMailbox(Mailbox lastDestinationMailbox)
    {
        // The update is skipped only when the incoming mailbox is non-null and has the same id, so
        // a changed name with the same id keeps the old name. A null input always clears the
        // property.
        if (lastDestinationMailbox is not null && lastDestinationMailbox.MailboxId.Id == LastDestinationMailbox?.Id)
        {
            return;
        }

        LastDestinationMailbox = lastDestinationMailbox is not null
            ? new OneHubMailbox(lastDestinationMailbox.MailboxId.Id, lastDestinationMailbox.Name)
            : null;
    }
}
