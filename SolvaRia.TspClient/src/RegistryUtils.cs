using System;
using Microsoft.Win32;
using NLog;
using SolvaRia.Utils.Utils;

namespace SolvaRia.TspClient
{
    /// <summary>
    /// Reads what the registry service SolvaRia.TspRegistrySrv writes to HKLM\SOFTWARE\SolvaRia\TspRegistrySrv:
    /// RunningState (1 while it runs) and TcpPort (the port it listens on). Off Windows there is no registry:
    /// the environment variables SolvaRia_TspRegistrySrv_RunningState and SolvaRia_TspRegistrySrv_TcpPort take
    /// its place. A value that is missing or unreadable gives 0.
    /// </summary>
    internal static class RegistryUtils
    {
        private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();
        private const string RegistryServiceKey = @"SOFTWARE\SolvaRia\TspRegistrySrv";

        internal static int GetRunningStateFromRegistry() => GetValue("RunningState");

        internal static int GetTcpPortFromRegistry() => GetValue("TcpPort");

        private static int GetValue(string valueName)
        {
            try
            {
                if (!OperatingSystem.IsWindows())
                    return int.TryParse(Environment.GetEnvironmentVariable($"SolvaRia_TspRegistrySrv_{valueName}"), out var setting) ? setting : 0;

                using var key = Registry.LocalMachine.OpenSubKey(RegistryServiceKey);
                return key?.GetValue(valueName) is int value ? value : 0;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return 0;
            }
        }
    }
}
