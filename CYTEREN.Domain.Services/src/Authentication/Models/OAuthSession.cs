using CYTEREN.Utils;
using Newtonsoft.Json;

namespace CYTEREN.Domain.Services.Authentication.Models;

/// <summary>
/// The refresh token kept between runs for one network host, stored protected (PasswordEncryption) in
/// a file of the user's settings folder.
/// </summary>
public class OAuthSession(string networkHost, string refreshToken, string filePath)
{
    public string NetworkHost { get; set; } = networkHost;

    public string RefreshToken { get; set; } = refreshToken;

    [JsonIgnore]
    public string FilePath { get; private set; } = filePath;

    /// <summary>
    /// The session stored in the file, or null when there is none or it can't be read.
    /// </summary>
    public static OAuthSession? Get(string filePath)
    {
        try
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            var session = JsonConvert.DeserializeObject<OAuthSession>(PasswordEncryption.UnProtect(File.ReadAllText(filePath)));
            if (session == null || string.IsNullOrEmpty(session.RefreshToken))
            {
                return null;
            }

            session.FilePath = filePath;
            return session;
        }
        catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
        {
            return null;
        }
    }

    public void Store() => File.WriteAllText(FilePath, PasswordEncryption.Protect(JsonConvert.SerializeObject(this)));

    public void Delete() => File.Delete(FilePath);
}
