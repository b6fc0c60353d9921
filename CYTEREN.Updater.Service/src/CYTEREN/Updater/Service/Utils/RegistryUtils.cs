/*
 * Writes a DWORD value under HKLM\SOFTWARE\CYTEREN\Updater in the 64-bit registry view. Any
 * failure is logged, not thrown.
 */
using Microsoft.Win32;
using NLog;
using SolvaRia.Utils.Utils;

namespace CYTEREN.Updater.Service.Utils;

public static class RegistryUtils
{
    private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

    public static void WriteToRegistry(string name, int value)
    {
        try
        {
            using var registryKeyBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            // The key is opened for writing but not created, so nothing is written when it is
            // missing.
            using var appRootKey = registryKeyBase.OpenSubKey(@"SOFTWARE\CYTEREN\Updater", true);

            appRootKey?.SetValue(name, value, RegistryValueKind.DWord);
        }
        catch (Exception exception)
        {
            Logger.Error(exception);
        }
    }
}
