using Microsoft.Win32;

namespace CYTEREN.Utils;

public static class RegistryUtils
{
    private const string OAuthScheme = "cyteren-app";

    /// <summary>
    /// Registers the "cyteren-app" address scheme for the current user, so that the browser hands
    /// the sign-in and password change callbacks (cyteren-app://login, cyteren-app://changepw) to
    /// this program. Only Windows has the registry; elsewhere nothing is registered.
    /// </summary>
    public static void RegisterOAuthProtocol()
    {
        if (!OperatingSystem.IsWindows())
        {
            return;
        }

        var exePath = Environment.ProcessPath ?? string.Empty;
        using var schemeKey = Registry.CurrentUser.CreateSubKey($@"Software\Classes\{OAuthScheme}");
        schemeKey.SetValue(string.Empty, "URL:CYTEREN App");
        schemeKey.SetValue("URL Protocol", string.Empty);
        using var commandKey = schemeKey.CreateSubKey(@"shell\open\command");
        commandKey.SetValue(string.Empty, $"\"{exePath}\" \"%1\"");
    }
}
