using System.Diagnostics;
using System.Runtime.InteropServices;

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

    /// <summary>
    /// Starts a program, or opens a document or address with the program the system has for it; the
    /// file name may be quoted. Each argument is passed as one argument. Null when nothing started.
    /// </summary>
    public static Process? TryOpenProcess(string fileName, string[]? arguments = null)
    {
        try
        {
            var startInfo = new ProcessStartInfo(fileName.Trim('"')) { UseShellExecute = true };
            foreach (var argument in arguments ?? [])
            {
                startInfo.ArgumentList.Add(argument);
            }

            return Process.Start(startInfo);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// True on an ARM64 processor, also when this process runs emulated as x64 there.
    /// </summary>
    public static bool IsArm64() =>
        RuntimeInformation.OSArchitecture == Architecture.Arm64 || RuntimeInformation.ProcessArchitecture == Architecture.Arm64;

    /// <summary>
    /// A running process of the given executable name (e.g. "neon.exe"; case and ".exe" ignored),
    /// or null.
    /// </summary>
    public static Process? GetRunningNeonProcess(string exeName)
    {
        var processName = Path.GetFileNameWithoutExtension(exeName);
        var processes = Process.GetProcesses();
        var found = processes.FirstOrDefault(p => string.Equals(p.ProcessName, processName, StringComparison.OrdinalIgnoreCase));
        foreach (var process in processes.Where(p => p != found))
        {
            process.Dispose();
        }

        return found;
    }
}
