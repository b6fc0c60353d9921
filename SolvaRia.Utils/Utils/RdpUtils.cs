using System.Runtime.InteropServices;

namespace SolvaRia.Utils.Utils;

public static class RdpUtils
{
    private const int SM_REMOTESESSION = 0x1000;

    /// <summary>
    /// True when the program runs in a remote desktop (terminal server) session, where local devices
    /// such as headsets and busy lights are not the user's. Only Windows has such sessions.
    /// </summary>
    public static bool IsRunningOnTerminalServer() => OperatingSystem.IsWindows() && GetSystemMetrics(SM_REMOTESESSION) != 0;

    [DllImport("user32.dll")]
    private static extern int GetSystemMetrics(int index);
}
