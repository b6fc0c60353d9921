namespace CYTEREN.Domain.Utils;

public static class AppCastUtils
{
    /// <summary>
    /// The environment variable UpdateServer (e.g. http://127.0.0.1:8765; the updater service's setting of that name)
    /// takes the place of the scheme, host and port of an appcast address; without it the address stays.
    /// </summary>
    public static string Locate(string appCastUrl)
    {
        var updateServer = Environment.GetEnvironmentVariable("UpdateServer");

        return string.IsNullOrEmpty(updateServer)
            ? appCastUrl
            : new Uri(new Uri(updateServer), new Uri(appCastUrl).PathAndQuery).ToString();
    }
}
