using SolvaRia.IMProvider.Models;

namespace SolvaRia.IMProvider.Interfaces;

/// <summary>
/// A user as the integration's subclass hands it to the contact manager: identity, phone numbers
/// and presence. A presence-only update may leave the identity and phone fields null.
/// </summary>
public interface IUcOfficeUser
{
    string Id { get; }
    string? JabberId { get; }
    string? Name { get; }
    string? Email { get; }
    string? ChatPresenceMessage { get; }
    string? InternalPhone { get; }
    string? MobilePhone { get; }
    string? Phone { get; }
    string? Phone2 { get; }
    string? HomePhone { get; }
    bool DoNotDisturb { get; }
    TelephonyAvailability TelephonyAvailability { get; }
    ChatAvailability ChatAvailability { get; }
}
