/*
 * Windows Installer managed custom actions that the installer session calls. Each action reads
 * session properties such as INSTALLDIR, performs one side effect and reports Success or Failure
 * back to the installer. The side effects are closing running app processes, launching helper
 * executables, starting the print spooler, copying the MSI log and detecting ARM64. Helper paths
 * are built by appending a file name straight onto INSTALLDIR, so they rely on that directory
 * property ending in a backslash. Helpers are started without waiting for them to exit, so their
 * exit codes are never seen here.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using SYDENOR.Bootstrap.Products;
using WixSharp;
using File = System.IO.File;
using Path = System.IO.Path;
using ServiceController = System.ServiceProcess.ServiceController;
using ServiceControllerStatus = System.ServiceProcess.ServiceControllerStatus;

namespace SYDENOR.Bootstrap.CustomActions
{
    public static class CustomActions
    {
        [CustomAction]
        public static ActionResult CA_KillAppAndNeon(Session session)
        {
            // Names as Process.GetProcessesByName expects them, without the ".exe" extension.
            string[] appNames = { "CYTEREN App", "CYTEREN", "CYTEREN-NEON" };
                session.Log("Search for processes " + String.Join(",", appNames) + ".");
            foreach (string appName in appNames)
            {
                Process[] processes = Process.GetProcessesByName(appName);
                // An empty array means no instance is running under this name, so the loop moves
                // on to the next name.
                if (!processes.Any())
                {
                    session.Log("No processes were found for the process name " + appName);
                    continue;
                }
                foreach (Process process in processes)
                {
                    session.Log("Found process with title " + process.MainWindowTitle + ".");
                    try
                    {
                        session.Log("Close process.");
                        // Tries a graceful close first. CloseMainWindow only posts a close
                        // request. A process without a main window cannot be closed this way, so
                        // the wait below times out and Kill runs.
                        process.CloseMainWindow();
                        // Waits up to KILL_TIMEOUT (5000 ms) for each process, so three stubborn
                        // instances can add about 15 s before all are killed.
                        if (process.WaitForExit(KILL_TIMEOUT))
                            continue;
                        session.Log(String.Format("Waited for {0}ms and the process is still active. The process will now be killed.", KILL_TIMEOUT));
                        process.Kill();
                    }
                    catch (Exception ex)
                    {
                        // Any exception, for example one from Kill, ends the whole action with
                        // Failure and leaves the remaining processes untouched. AppProduct
                        // schedules this action with Return.check, so the install stops.
                        session.Log("Error occured: " + ex.Message);
                        return ActionResult.Failure;
                    }
                }
            }
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult CA_RunAsDesktopUser(Session session)
        {
            try
            {
                var appFile = session.Property("INSTALLDIR") + "CYTEREN App.exe";
                session.Log("Run " + appFile + " as desktop user.");
                // The exe path is passed to explorer.exe instead of being started directly, so it
                // is the shell that opens it.
                Process.Start(new ProcessStartInfo()
                {
                    FileName = "explorer.exe",
                    Arguments = appFile,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden
                });
            }
            catch (Exception ex)
            {
                session.Log("Error occured: " + ex.Message);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult CA_AddFaxPrinter(Session session)
        {
            var utilPath = session.Property("INSTALLDIR") + "eDocPrintProUtil.exe";
            // This property may be unset. The null-conditional then yields null, which
            // concatenates as an empty string and gives /PROFILEPATH="". Embedded quotes are
            // stripped so the path cannot break out of the quotes that wrap it.
            var configureFilePath = session.Property("EDOCPRINTPROCONFIGUREFILE");
            session.Log("eDocPrintPro util path: " + utilPath);
            session.Log("Configure file path: " + configureFilePath);
            // Fire and forget: the utility is started and Success is returned at once, whatever
            // its outcome.
            Process.Start(new ProcessStartInfo()
            {
                FileName = utilPath,
                Arguments = "/SILENT /APPLYESF=\"yes\" /LOCKED=Y /PRINTER=\"" + FaxPrinterName + "\" /PROFILEPATH=\"" +
                            configureFilePath?.Replace("\"", "") + "\" /ADDPRINTER"
            });
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult CA_RemoveFaxPrinter(Session session)
        {
            var utilPath = session.Property("INSTALLDIR") + "eDocPrintProUtil.exe";
            session.Log("eDocPrintPro util path: " + utilPath);
            // Uses the same FaxPrinterName as CA_AddFaxPrinter, so it deletes exactly the printer
            // that action created.
            Process.Start(new ProcessStartInfo()
            {
                FileName = utilPath,
                Arguments = "/DELETE /SILENT /PRINTER=\"" + FaxPrinterName + "\""
            });
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult CA_StartPrinterSpoolerService(Session session)
        {
            try
            {
                // "spooler" is the service name. The controller is disposed when the try block
                // ends.
                using var sc = new ServiceController("spooler");
                // Only a stopped or stopping service is started. Running, starting or paused
                // states are left as they are. Start does not wait for the Running state.
                if (sc.Status == ServiceControllerStatus.Stopped ||
                    sc.Status == ServiceControllerStatus.StopPending)
                {
                    sc.Start();
                }
            }
            catch (Exception ex)
            {
                session.Log("Error occured: " + ex.Message);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult CA_RegisterOutlookAddIn(Session session)
        {
            try
            {
                var utilPath = session.Property("INSTALLDIR") + "adxregistrator.exe";
                // The add-in DLL is named without a path. The registrator runs unwaited, and
                // /returnExitCode=false is passed to it.
                Process.Start(new ProcessStartInfo()
                {
                    FileName = utilPath,
                    Arguments = "/install=\"CYTEREN.OutlookAddIn.dll\" /privileges=admin /returnExitCode=false"
                });
            }
            catch (Exception ex)
            {
                session.Log("Error occured: " + ex.Message);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult CA_UnregisterOutlookAddIn(Session session)
        {
            try
            {
                var utilPath = session.Property("INSTALLDIR") + "adxregistrator.exe";
                // Mirrors the registration call with /uninstall and the same DLL name.
                Process.Start(new ProcessStartInfo()
                {
                    FileName = utilPath,
                    Arguments = "/uninstall=\"CYTEREN.OutlookAddIn.dll\" /privileges=admin"
                });
            }
            catch (Exception ex)
            {
                session.Log("Error occured: " + ex.Message);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }
        [CustomAction]
        public static ActionResult CA_CopyMsiLog(Session session)
        {
            try
            {
                // Windows Installer fills MsiLogFileLocation only when logging is enabled. Without
                // a log there is nothing to copy, so the action succeeds.
                var srcMsiLogFile = session["MsiLogFileLocation"];
                if (String.IsNullOrEmpty(srcMsiLogFile))
                    return ActionResult.Success;

                var fileName = Path.GetFileName(srcMsiLogFile);
                // The destination is a fixed Setup folder under CommonApplicationData. For
                // example, C:\ProgramData\<vendor>\Setup\install.log, keeping the source file
                // name.
                var destFolder = Environment.GetFolderPath(
                    Environment.SpecialFolder.CommonApplicationData) + "\\CYTEREN GmbH\\Setup";
                var destMsiLogFile = destFolder + "\\" + fileName;

                // CreateDirectory also creates missing parent folders.
                if (!System.IO.Directory.Exists(destFolder))
                    System.IO.Directory.CreateDirectory(destFolder);

                // Overwrite is true, so a later install that writes a log with the same name
                // replaces the earlier copy.
                File.Copy(srcMsiLogFile, destMsiLogFile, true);
            }
            catch (Exception ex)
            {
                session.Log("Error occured: " + ex.Message);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult CA_DetectArm64(Session session)
        {
            try
            {
                var isArm64 = NativeUtils.IsArm64();
                // The value is stored as the string "1" or "0". AppProduct's type library
                // condition compares against the literal "0".
                session["IS_ARM64"] = isArm64 ? "1" : "0";
            }
            catch (Exception ex)
            {
                session.Log("Error occured: " + ex.Message);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }

        /// <summary>
        /// Milliseconds, used once per process by CA_KillAppAndNeon.
        /// </summary>
        private const int KILL_TIMEOUT = 5000;
        private const string FaxPrinterName = "CYTEREN App Fax";
    }
}
