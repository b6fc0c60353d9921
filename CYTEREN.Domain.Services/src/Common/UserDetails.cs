/*
 * Bundles a user with a presence state and chat ID, and exposes the user's own fields directly.
 */
using System.Collections.Generic;
using CYTEREN.Domain.Services.Me.Models;
using CYTEREN.Domain.Services.Presence.Models;
using CYTEREN.Domain.Services.User.Models;

namespace CYTEREN.Domain.Services.Common;
public record UserDetails(OneHubUser User, OneHubUserPresenceState PresenceState, string ChatId)
{
    public string Id => User.Id;

    public string Name => User.Name;

    public string EmailAddress => User.EmailAddress;

    public OneHubPhoneNumber InternalPhoneNumber => User.InternalPhoneNumber;

    public List<OneHubPhoneNumber> PhoneNumbers => User.PhoneNumbers;

    /// <summary>
    /// Builds a new one-element set from the single address on every read.
    /// </summary>
    public HashSet<string> EmailAddresses => new() { User.EmailAddress };
};
