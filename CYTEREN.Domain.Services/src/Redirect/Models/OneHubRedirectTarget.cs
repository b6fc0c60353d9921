namespace CYTEREN.Domain.Services.Redirect.Models;

/// <param name="RedirectTargetType">
/// Target type of the redirect.
/// </param>
/// <param name="PhoneNumber">
/// The number to redirect to.
/// Only available if <see cref="RedirectTargetType"/> is
/// <see cref="OneHubRedirectTargetType.PhoneNumber"/>.
/// </param>
/// <param name="Mailbox">
/// The mailbox to redirect to.
/// Only available if <see cref="RedirectTargetType"/> is
/// <see cref="OneHubRedirectTargetType.Mailbox"/>.
/// </param>
public readonly record struct OneHubRedirectTarget(
    OneHubRedirectTargetType RedirectTargetType,
    string PhoneNumber,
    OneHubMailbox Mailbox);
