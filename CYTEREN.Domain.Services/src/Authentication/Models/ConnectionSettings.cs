using System.Security;

namespace CYTEREN.Domain.Services.Authentication.Models;

/// <summary>
/// Where and as whom to sign in (host, web port, login id, password), and after sign-in the tokens and
/// the gRPC address the server named.
/// </summary>
public class ConnectionSettings(string connectionId, string networkHost)
{
    public string ConnectionId { get; } = connectionId;

    public string NetworkHost { get; } = networkHost;

    /// <summary>
    /// The server's web (sign-in) port; 0 means the https default.
    /// </summary>
    public int WebPort { get; set; }

    public string? LoginId { get; set; }

    public SecureString? Password { get; set; }

    public string? GrpcEndpointUrl { get; set; }

    public string? AccessToken { get; set; }

    public string? RefreshToken { get; set; }
}
