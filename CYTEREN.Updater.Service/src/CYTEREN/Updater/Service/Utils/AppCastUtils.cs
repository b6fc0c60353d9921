using Microsoft.Extensions.Configuration;

namespace CYTEREN.Updater.Service.Utils;

public static class AppCastUtils
{
    /// <summary>
    /// The setting "UpdateServer" (e.g. --UpdateServer=http://127.0.0.1:8000 or the environment variable
    /// UpdateServer) takes the place of the scheme, host and port of an appcast address; without it the address stays.
    /// </summary>
    public static string Locate(IConfiguration configuration, string appCastUrl)
    {
        var updateServer = configuration["UpdateServer"];

        return string.IsNullOrEmpty(updateServer)
            ? appCastUrl
            : new Uri(new Uri(updateServer), new Uri(appCastUrl).PathAndQuery).ToString();
    }
}
