namespace CYTEREN.Domain.Services.Authentication.Models;

/// <summary>
/// The sign-in state: connected with its settings (tokens included), or not.
/// </summary>
public record OAuthConnection(bool IsConnected, ConnectionSettings? Settings);
