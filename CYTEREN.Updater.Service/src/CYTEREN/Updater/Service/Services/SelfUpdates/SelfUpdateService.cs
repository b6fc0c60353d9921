/*
 * Updates the updater service itself. It picks an appcast feed by release channel, checks that
 * feed quietly and downloads the first update offered. When the download is done it runs the
 * installer, and it shuts the program down when the library asks the app to close. This class is
 * also the updater's log writer, so library messages go to the application log.
 * StartSelfUpdateAsync starts the chain, and the two handlers below continue it in order.
 */
using CYTEREN.Updater.Service.Utils;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;
using NetSparkleUpdater.SignatureVerifiers;

namespace CYTEREN.Updater.Service.Services.SelfUpdates;

public class SelfUpdateService : NetSparkleUpdater.Interfaces.ILogger
{
    private const string AppCastUrl = "https://updates.example/clients/Windows/Updater/appcast.xml";
    private const string BetaAppCastUrl = "https://updates.example/clients/Windows/Updater/beta/appcast.xml";
    private const string DevAppCastUrl = "https://updates.example/clients/Windows/Updater/dev/appcast.xml";
    private const string InternalAppCastUrl = "https://updates.example/clients/Windows/Updater/internal/appcast.xml";
    private const string PublicKeyPath = "NetSparkle_Ed25519.pub";
    private const bool GenerateKeys = false;
    /// <summary>
    /// 25 MiB, passed to the signature checker as its chunk size.
    /// </summary>
    private const int ChunkSize = 25 * 1024 * 1024;
    private const string Arguments = "/quiet";

    private readonly ILogger<SelfUpdateService> _logger;
    private readonly IConfiguration _settings;
    private readonly SparkleUpdater _sparkleUpdater;

    private AppCastItem? _newestUpdate;

    public SelfUpdateService(ILogger<SelfUpdateService> logger, IConfiguration settings)
    {
        _logger = logger;
        _settings = settings;

        // Signatures are checked in strict mode against the public key file named above, with key
        // generation turned off. The installer runs with the quiet argument.
        _sparkleUpdater = new SparkleUpdater(AppCastUrl,
            new Ed25519Checker(SecurityMode.Strict, null, PublicKeyPath, GenerateKeys, ChunkSize), false)
        {
            LogWriter = this,
            CustomInstallerArguments = Arguments
        };
    }

    public void PrintMessage(string message, params object[] arguments)
    {
        _logger.LogInformation("{Message}", message);
    }

    public async Task<bool> StartSelfUpdateAsync(ReleaseChannel updaterChannel)
    {
        // Any channel not listed here keeps whatever URL the updater already had.
        switch (updaterChannel)
        {
            case ReleaseChannel.Public:
                _sparkleUpdater.AppCastUrl = AppCastUrl;

                break;
            case ReleaseChannel.Beta:
                _sparkleUpdater.AppCastUrl = BetaAppCastUrl;

                break;
            case ReleaseChannel.Development:
                _sparkleUpdater.AppCastUrl = DevAppCastUrl;

                break;
            case ReleaseChannel.Internal:
                _sparkleUpdater.AppCastUrl = InternalAppCastUrl;

                break;
        }

        // The chosen URL goes through AppCastUtils.Locate together with the configuration, and the
        // result replaces it.
        _sparkleUpdater.AppCastUrl = AppCastUtils.Locate(_settings, _sparkleUpdater.AppCastUrl);

        var updateInfo = await _sparkleUpdater.CheckForUpdatesQuietly();

        if (updateInfo.Status is not UpdateStatus.UpdateAvailable) return false;

        // Removing the handler before adding it keeps exactly one handler, even if this method
        // runs more than once.
        _sparkleUpdater.DownloadFinished -= OnDownloadFinished;
        _sparkleUpdater.DownloadFinished += OnDownloadFinished;

        // Downloads the first item offered and keeps it for the install step.
        _newestUpdate = updateInfo.Updates.First();
        await _sparkleUpdater.InitAndBeginDownload(_newestUpdate);

        return true;
    }

    private void OnDownloadFinished(AppCastItem item, string path)
    {
        // The handler detaches itself so a later download does not trigger another install. It
        // then attaches the close handler once before starting the installer.
        _sparkleUpdater.DownloadFinished -= OnDownloadFinished;
        _sparkleUpdater.CloseApplication -= OnCloseApplication;
        _sparkleUpdater.CloseApplication += OnCloseApplication;

        _sparkleUpdater.InstallUpdate(_newestUpdate);
    }

    private void OnCloseApplication()
    {
        // Detaches before shutting down so the handler runs only once per install.
        _sparkleUpdater.CloseApplication -= OnCloseApplication;

        Program.Shutdown();
    }
}
