/*
 * Reads an integer value from a fixed key under LocalMachine and returns 0 when the key or value
 * is missing or the read fails.
 */
using Microsoft.Win32;
using NLog;
using SolvaRia.Utils.Utils;

namespace CYTEREN.Updater.UI.Utils
{
    public static class RegistryUtils
    {
        private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

        public static int ReadFromRegistry(string name)
        {
            try
            {
#pragma warning disable CA1416
                // Registry64 is requested explicitly, so a 32-bit process reads the same key as a
                // 64-bit process instead of the redirected view.
                using var view = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                using var registryKey = view.OpenSubKey(@"SOFTWARE\CYTEREN\Updater");
#pragma warning restore CA1416

                if (registryKey == null)
                {
                    return 0;
                }

                // A value that is not a boxed int makes the cast throw, which is caught below and
                // yields 0.
                return (int)(registryKey.GetValue(name) ?? 0);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return 0;
        }
    }
}
