using System.Diagnostics;

namespace CYTEREN.Utils;

/// <summary>
/// Starts other programs on behalf of the CYTEREN parts.
/// </summary>
public static class ProcessUtils
{
    /// <summary>
    /// Opens the address with the program the system has for its scheme (browser for http(s), phone
    /// program for tel:, mail program for mailto:).
    /// </summary>
    public static void OpenUrl(string url)
    {
        using var _ = Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }
}
