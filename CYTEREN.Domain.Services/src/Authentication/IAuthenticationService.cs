/*
 * Contract for the OAuth session: login from connection settings returning a status, cancelling a
 * pending login, logout with optional token revocation and deletion, and read access to the
 * current tokens, host, port and login id.
 */
using CYTEREN.Domain.Services.Authentication.Models;
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Authentication;

public interface IAuthenticationService
{
    bool HasCachedOAuthToken();
    Task RevokeAndDeleteCachedTokenAsync();
    Task<ConnectionStatus> LoginAsync(ConnectionSettings connectionSettings, bool isSilentLogin, bool enableRetry);
    Task CancelOutstandingLoginAsync();
    Task LogoutAsync(bool revokeToken, bool deleteToken);
    /// <summary>
    /// Synchronous twin of LogoutAsync with the same flags, for callers that cannot await.
    /// </summary>
    void Logout(bool revokeToken, bool deleteToken);
    IObservable<OAuthConnection> ConnectionChanged { get; }
    IObservable<ConnectionStateCode> RefreshedExpiredToken { get; }
    bool IsConnected { get; }
    string LoginId { get; }
    DateTime? ConnectionTimestamp { get; }
    string NetworkHost { get; }
    string AccessToken { get; }
    string RefreshToken { get; }
    string EdgeNodeId { get; }
    int? CustomWebPort { get; }
    string WebViewBaseUrl { get; }
    bool CanChangePassword { get; }
    Task<bool> ChangePasswordAsync();
}
