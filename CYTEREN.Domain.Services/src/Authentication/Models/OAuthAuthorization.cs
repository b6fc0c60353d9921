using Newtonsoft.Json;

namespace CYTEREN.Domain.Services.Authentication.Models;

/// <summary>
/// The token endpoint's answer (RFC 6749, 5.1).
/// </summary>
public class OAuthAuthorization
{
    [JsonProperty("access_token")]
    public string? Token { get; set; }

    [JsonProperty("refresh_token")]
    public string? RefreshToken { get; set; }

    /// <summary>
    /// Seconds the access token stays valid.
    /// </summary>
    [JsonProperty("expires_in")]
    public long ExpiresIn { get; set; }
}
