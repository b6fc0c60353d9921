// Stand-in for NetSparkleUpdater (not served here): the updater with the members 002 and 004 call.
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using NetSparkleUpdater.AppCastHandlers;
using NetSparkleUpdater.AssemblyAccessors;
using NetSparkleUpdater.Configurations;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater;

/// <summary>
/// Reads an appcast over HTTP(S) for versions newer than the installed one, downloads an update into the temp folder
/// with progress events, checks its signature and starts it as installer.
/// </summary>
public class SparkleUpdater : IDisposable
{
    private static readonly HttpClient HttpClient = new();

    private readonly ISignatureVerifier _signatureVerifier;
    private readonly bool _updatesOtherProgram;
    private CancellationTokenSource? _downloadCancellation;

    /// <inheritdoc cref="SparkleUpdater(string, ISignatureVerifier, bool)"/>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SparkleUpdater(string appCastUrl, ISignatureVerifier signatureVerifier)
        : this(appCastUrl, signatureVerifier, false, Assembly.GetCallingAssembly())
    {
    }

    /// <summary>
    /// The installed version is the calling assembly's until <see cref="Configuration"/> names another program's.
    /// With <paramref name="updatesOtherProgram"/> the installer is for another program, so starting it does not ask
    /// this one to close (<see cref="CloseApplication"/>).
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SparkleUpdater(string appCastUrl, ISignatureVerifier signatureVerifier, bool updatesOtherProgram)
        : this(appCastUrl, signatureVerifier, updatesOtherProgram, Assembly.GetCallingAssembly())
    {
    }

    private SparkleUpdater(string appCastUrl, ISignatureVerifier signatureVerifier, bool updatesOtherProgram,
        Assembly callingAssembly)
    {
        AppCastUrl = appCastUrl;
        _signatureVerifier = signatureVerifier;
        _updatesOtherProgram = updatesOtherProgram;
        Configuration = new RegistryConfiguration(new AssemblyDiagnosticsAccessor(callingAssembly.Location));
    }

    public string AppCastUrl { get; set; }

    public XMLAppCast AppCastHandler { get; set; } = new();

    public RegistryConfiguration Configuration { get; set; }

    public ILogger? LogWriter { get; set; }

    public string CustomInstallerArguments { get; set; } = string.Empty;

    /// <summary>The installer last started.</summary>
    public Process? InstallerProcess { get; private set; }

    public event DownloadProgressEvent? DownloadMadeProgress;

    public event DownloadEvent? DownloadFinished;

    public event DownloadErrorEvent? DownloadHadError;

    /// <summary>The file's signature is missing or does not fit; the file is deleted.</summary>
    public event DownloadEvent? DownloadedFileIsCorrupt;

    public event DownloadEvent? DownloadedFileThrewWhileCheckingSignature;

    public event DownloadEvent? DownloadCanceled;

    public event EventHandler<UpdateDetectedEventArgs>? UpdateDetected;

    /// <summary>Raised after the installer started, so that the program it replaces ends.</summary>
    public event Action? CloseApplication;

    /// <summary>
    /// Looks for updates without asking anyone. A failure to read the appcast, or in strict mode an appcast whose
    /// signature (the file at its address plus ".signature") does not verify, gives CouldNotDetermine. The version set
    /// to skip is left out with <paramref name="ignoreSkippedVersions"/>, else it gives UserSkipped when it is the
    /// newest.
    /// </summary>
    public async Task<UpdateInfo> CheckForUpdatesQuietly(bool ignoreSkippedVersions = false)
    {
        List<AppCastItem> updates;

        try
        {
            var appCast = await HttpClient.GetByteArrayAsync(AppCastUrl);

            if (_signatureVerifier.SecurityMode == SecurityMode.Strict &&
                !_signatureVerifier.VerifySignature(await HttpClient.GetStringAsync(AppCastUrl + ".signature"), appCast))
                throw new InvalidDataException($"The signature of {AppCastUrl} does not verify");

            updates = AppCastHandler.GetAvailableUpdates(Encoding.UTF8.GetString(appCast),
                new Version(Configuration.InstalledVersion));
        }
        catch (Exception e)
        {
            LogWriter?.PrintMessage($"Could not check for updates at {AppCastUrl}: {e.Message}");

            return new UpdateInfo(UpdateStatus.CouldNotDetermine, []);
        }

        var skippedVersion = Configuration.LastVersionSkipped;

        if (ignoreSkippedVersions)
            updates.RemoveAll(u => u.Version == skippedVersion);

        if (updates.Count == 0)
            return new UpdateInfo(UpdateStatus.UpdateNotAvailable, updates);

        if (updates[0].Version == skippedVersion)
            return new UpdateInfo(UpdateStatus.UserSkipped, updates);

        LogWriter?.PrintMessage($"Update {updates[0].Version} found at {AppCastUrl}");
        UpdateDetected?.Invoke(this, new UpdateDetectedEventArgs(updates));

        return new UpdateInfo(UpdateStatus.UpdateAvailable, updates);
    }

    /// <summary>Starts downloading the item's file into the temp folder; one of the Download* events tells the end.</summary>
    public Task InitAndBeginDownload(AppCastItem item)
    {
        var path = DownloadPath(item);
        var cancellation = _downloadCancellation = new CancellationTokenSource();

        _ = Task.Run(async () =>
        {
            try
            {
                await DownloadAsync(item, path, cancellation.Token);
            }
            catch (Exception e)
            {
                LogWriter?.PrintMessage($"Handling the end of the download of {path} failed: {e.Message}");
            }
        });

        return Task.CompletedTask;
    }

    public void CancelFileDownload() => _downloadCancellation?.Cancel();

    /// <summary>
    /// Starts the downloaded file with <see cref="CustomInstallerArguments"/> in its folder: an .msi through msiexec,
    /// a .bat or .cmd through the command shell (cmd on Windows, sh elsewhere), any other file itself.
    /// </summary>
    public void InstallUpdate(AppCastItem item)
    {
        var path = DownloadPath(item);
        var arguments = CustomInstallerArguments;
        var (fileName, commandLine) = Path.GetExtension(path).ToLowerInvariant() switch
        {
            ".msi" => ("msiexec", $"/i \"{path}\" {arguments}"),
            ".bat" or ".cmd" when OperatingSystem.IsWindows() => ("cmd.exe", $"/c \"\"{path}\" {arguments}\""),
            ".bat" or ".cmd" => ("/bin/sh", $"\"{path}\" {arguments}"),
            _ => (path, arguments)
        };

        LogWriter?.PrintMessage($"Starting the installer: {fileName} {commandLine}");
        InstallerProcess = Process.Start(new ProcessStartInfo(fileName, commandLine)
        {
            WorkingDirectory = Path.GetDirectoryName(path)!
        });

        if (!_updatesOtherProgram)
            CloseApplication?.Invoke();
    }

    /// <inheritdoc cref="InstallUpdate"/>
    public Task InstallUpdateAsync(AppCastItem item)
    {
        InstallUpdate(item);

        return Task.CompletedTask;
    }

    public void Dispose()
    {
        _downloadCancellation?.Cancel();
        GC.SuppressFinalize(this);
    }

    private Uri DownloadUri(AppCastItem item) => new(new Uri(AppCastUrl), item.DownloadLink);

    private string DownloadPath(AppCastItem item) =>
        Path.Combine(Path.GetTempPath(), Path.GetFileName(DownloadUri(item).LocalPath));

    private async Task DownloadAsync(AppCastItem item, string path, CancellationToken token)
    {
        try
        {
            using var response = await HttpClient.GetAsync(DownloadUri(item), HttpCompletionOption.ResponseHeadersRead, token);
            response.EnsureSuccessStatusCode();

            var total = response.Content.Headers.ContentLength ?? item.UpdateSize;
            await using var source = await response.Content.ReadAsStreamAsync(token);
            await using var target = File.Create(path);
            var buffer = new byte[81920];
            long received = 0;
            int read;

            while ((read = await source.ReadAsync(buffer, token)) > 0)
            {
                await target.WriteAsync(buffer.AsMemory(0, read), token);
                received += read;
                DownloadMadeProgress?.Invoke(this, item, new ItemDownloadProgressEventArgs(
                    total > 0 ? (int)(received * 100 / total) : 0, received, total));
            }
        }
        catch (Exception e)
        {
            File.Delete(path);

            if (e is OperationCanceledException)
                DownloadCanceled?.Invoke(item, path);
            else
                DownloadHadError?.Invoke(item, path, e);

            return;
        }

        bool isValid;

        try
        {
            isValid = _signatureVerifier.VerifySignatureOfFile(item.DownloadSignature, path);
        }
        catch (Exception e)
        {
            LogWriter?.PrintMessage($"Checking the signature of {path} failed: {e.Message}");
            DownloadedFileThrewWhileCheckingSignature?.Invoke(item, path);

            return;
        }

        if (!isValid)
        {
            File.Delete(path);
            DownloadedFileIsCorrupt?.Invoke(item, path);

            return;
        }

        DownloadFinished?.Invoke(item, path);
    }
}
