/*
 * Wraps a NetSparkle SparkleUpdater so the service can find, download and install client updates
 * for one release channel. The calls must come in order: GetUpdateInfoAsync stores the newest item
 * in _newestUpdate, and DownloadUpdateAsync and InstallUpdateAsync both act on that stored item.
 * The download events set IsDownloadFinished and ErrorOccured, which callers poll.
 * InstallUpdateAsync publishes the installer's exit code through ExitCodeChanged. The library's
 * own log lines reach the Microsoft logger through PrintMessage.
 */
using CYTEREN.Utils;
using Microsoft.Extensions.Logging;
using NetSparkleUpdater;
using NetSparkleUpdater.AppCastHandlers;
using NetSparkleUpdater.AssemblyAccessors;
using NetSparkleUpdater.Configurations;
using NetSparkleUpdater.SignatureVerifiers;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using CYTEREN.Updater.Service.Services.Updates.Models;
using CYTEREN.Updater.Service.Utils;
using Microsoft.Extensions.Configuration;

namespace CYTEREN.Updater.Service.Services.Updates;

public class UpdateService : NetSparkleUpdater.Interfaces.ILogger
{
    private const string PublicUrlString = "https://updates.example/clients/Windows/appcast.xml";
    private const string BetaUrlString = "https://updates.example/clients/Windows/beta/appcast.xml";
    private const string DevUrlString = "https://updates.example/clients/Windows/dev/appcast.xml";
    private const string InternalUrlString = "https://updates.example/clients/Windows/internal/appcast.xml";
    private const string PublicKey = "2eGqhtFbzo6/BRkUyWnEEqzI4W+2jtECMIeJQUsvHm8=";
    private const string PublicKeyPath = "NetSparkle_Ed25519.pub";
    private const bool GenerateKeys = false;
    private const int ChunkSize = 25 * 1024 * 1024;
    private const string Arguments = "/silent";

    private readonly Microsoft.Extensions.Logging.ILogger _logger;
    private readonly IConfiguration _settings;
    private AppCastItem? _newestUpdate;

    public bool IsDownloadFinished { get; private set; }

    public bool ErrorOccured { get; private set; }

    private readonly ISubject<int> _exitCodeChanged;

    public IObservable<int> ExitCodeChanged => _exitCodeChanged.AsObservable();

    public SparkleUpdater SparkleUpdater { get; }

    public UpdateService(ILogger<UpdateService> logger, IConfiguration settings)
    {
        _logger = logger;
        _settings = settings;

        // A buffer of one keeps the last exit code, so a subscriber that joins after the installer
        // exited still receives it.
        _exitCodeChanged = new ReplaySubject<int>(1);

        var programFilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        var cyterenAppDllPath = Path.Combine(programFilesFolder, Constants.APP_RELATIVE_DLL_PATH);

        // The installed version is read from the client app's DLL under Program Files.
        var configuration = new RegistryConfiguration(new AssemblyDiagnosticsAccessor(cyterenAppDllPath));

        // OnlyVerifySoftwareDownloads checks the Ed25519 signature of downloaded installers but
        // not of the appcast. The public feed is only a start value, because GetUpdateInfoAsync
        // sets the URL on each check.
        SparkleUpdater = new SparkleUpdater(PublicUrlString,
            new Ed25519Checker(SecurityMode.OnlyVerifySoftwareDownloads, PublicKey, PublicKeyPath, GenerateKeys, ChunkSize), true)
        {
            LogWriter = this,
            Configuration = configuration,
            CustomInstallerArguments = Arguments
        };

        SparkleUpdater.DownloadFinished += OnDownloadFinished;
        SparkleUpdater.DownloadHadError += OnDownloadHadError;
        SparkleUpdater.DownloadedFileIsCorrupt += OnDownloadedFileIsCorrupt;
        SparkleUpdater.DownloadedFileThrewWhileCheckingSignature += OnDownloadedFileThrewWhileCheckingSignature;
        SparkleUpdater.DownloadCanceled += OnDownloadCanceled;
    }

    /// <summary>
    /// The arguments are ignored. The message is passed as a structured value, so any braces in it
    /// are not read as placeholders.
    /// </summary>
    public void PrintMessage(string message, params object[] arguments)
    {
        _logger.LogInformation("{Message}", message);
    }

    public async Task<AppCastItem?> GetUpdateInfoAsync(Version serverVersion, ReleaseChannel appChannel)
    {
        SparkleUpdater.AppCastHandler = new UpdateHandler(serverVersion);

        // A channel that matches no case, such as Unspecified, keeps the URL from the previous
        // call, or the public feed on the first call.
        switch (appChannel)
        {
            case ReleaseChannel.Public:
                SparkleUpdater.AppCastUrl = PublicUrlString;

                break;
            case ReleaseChannel.Beta:
                SparkleUpdater.AppCastUrl = BetaUrlString;

                break;
            case ReleaseChannel.Development:
                SparkleUpdater.AppCastUrl = DevUrlString;

                break;
            case ReleaseChannel.Internal:
                SparkleUpdater.AppCastUrl = InternalUrlString;

                break;
        }

        SparkleUpdater.AppCastUrl = AppCastUtils.Locate(_settings, SparkleUpdater.AppCastUrl);

        UpdateInfo updateInfo = await SparkleUpdater.CheckForUpdatesQuietly();

        // Any status other than UpdateAvailable clears the stored item, so a later download or
        // install is handed null.
        _newestUpdate = updateInfo.Status is UpdateStatus.UpdateAvailable ? updateInfo.Updates.First() : null;

        return _newestUpdate;
    }

    public async Task DownloadUpdateAsync()
    {
        // Both flags are reset first, so the result of an earlier attempt is not read as this
        // one's.
        IsDownloadFinished = false;
        ErrorOccured = false;

        await SparkleUpdater.InitAndBeginDownload(_newestUpdate);
    }

    public async Task InstallUpdateAsync()
    {
        await SparkleUpdater.InstallUpdateAsync(_newestUpdate);

        // This assumes InstallUpdateAsync started an installer process. The code waits for that
        // process to exit before it publishes the exit code.
        var process = SparkleUpdater.InstallerProcess!;
        await process.WaitForExitAsync();

        _exitCodeChanged.OnNext(process.ExitCode);
    }

    /// <summary>
    /// Returns false only when the library's cancel throws.
    /// </summary>
    public bool CancelDownload()
    {
        try
        {
            SparkleUpdater.CancelFileDownload();
        }
        catch
        {
            return false;
        }

        return true;
    }

    private void OnDownloadFinished(AppCastItem item, string path)
    {
        IsDownloadFinished = true;
    }

    /// <summary>
    /// Every error handler also marks the download finished, so a poller waiting on
    /// IsDownloadFinished stops, and ErrorOccured tells it the download failed.
    /// </summary>
    private void OnDownloadHadError(AppCastItem item, string path, Exception exception)
    {
        ErrorOccured = true;
        IsDownloadFinished = true;
    }

    private void OnDownloadedFileIsCorrupt(AppCastItem item, string path)
    {
        ErrorOccured = true;
        IsDownloadFinished = true;
    }

    private void OnDownloadedFileThrewWhileCheckingSignature(AppCastItem item, string path)
    {
        ErrorOccured = true;
        IsDownloadFinished = true;
    }

    /// <summary>
    /// A cancel counts as finished without an error.
    /// </summary>
    private void OnDownloadCanceled(AppCastItem item, string path)
    {
        IsDownloadFinished = true;
    }
}
