/*
 * Drives client updates through NetSparkle once the updater service is installed and the server
 * connection is up. The constructor subscribes to connection status, and each connected event with
 * a known server version rebuilds the SparkleUpdater for the resolved app cast channel and, if
 * auto-check is on, checks right away. Check results and detected updates feed two one-item replay
 * subjects, so late subscribers receive the latest state and newest update. TryInitializeUpdater
 * hands the actual install to an external updater process and records that in the state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.ServiceProcess;
using System.Threading.Tasks;
using CYTEREN.Domain.Models.Various.Update;
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Connection.Models;
using CYTEREN.Domain.Services.System;
using CYTEREN.Domain.Utils;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;
using NetSparkleUpdater.SignatureVerifiers;
using NLog;
using ReactiveUI;
using CYTEREN.Utils;
using SolvaRia.Utils.Utils;
using NLogConfigurator = SolvaRia.Utils.Utils.NLogConfigurator;

namespace CYTEREN.Domain.Services.Update
{
    public class UpdateService : IUpdateService, NetSparkleUpdater.Interfaces.ILogger
    {
        private readonly NLog.Logger _logger;
        private readonly IAuthenticationService _authenticationService;
        private readonly bool _isUpdaterServiceInstalled;
        /// <summary>
        /// Replays only the last value; the null pushed by SkipAutoUpdateCheckVersion clears the
        /// newest update for current and later subscribers.
        /// </summary>
        private readonly ReplaySubject<AppCastItem> _newestUpdateChanged = new ReplaySubject<AppCastItem>(1);
        private readonly ReplaySubject<UpdateState> _updateStateChanged = new ReplaySubject<UpdateState>(1);
        /// <summary>
        /// Null until the first connected event passes the filter; replaced on each later one.
        /// </summary>
        private SparkleUpdater _sparkleUpdater;
        private bool _isAutoUpdateCheckEnabled;
        private string? _autoUpdateCheckSkipVersion;
        private bool _isAutoUpdateCheckSkipVersionObsolete;
        /// <summary>
        /// Kept once it is non-null, so later connection events reuse it instead of asking the
        /// system service again.
        /// </summary>
        private Version? _serverVersion;
        private UpdateState _updateState;

        public UpdateService(bool isAutoUpdateCheckEnabled, string autoUpdateCheckSkipVersion, string appChannel, IAuthenticationService? authenticationService = null, IOneHubConnectionService? oneHubConnectionService = null, IOneHubSystemService? oneHubSystemService = null)
        {
            _authenticationService = ValidateUtils.EnsureService(authenticationService);
            oneHubConnectionService = ValidateUtils.EnsureService(oneHubConnectionService);
            oneHubSystemService = ValidateUtils.EnsureService(oneHubSystemService);
            _logger = NLogConfigurator.GetLogger4CurrentClass();
            _isAutoUpdateCheckEnabled = isAutoUpdateCheckEnabled;
            _autoUpdateCheckSkipVersion = autoUpdateCheckSkipVersion;
            // Checked only once here; if the service is installed later, this instance still
            // treats it as missing.
            _isUpdaterServiceInstalled = IsUpdaterServiceInstalled();
            _serverVersion = oneHubSystemService.ServerVersion;

            ChangeState(UpdateState.None);

            // Only connected events pass while the service is installed; ??= keeps the first
            // non-null server version, and WhereNotNull drops events while it is still unknown.
            // Each passing event calls InitializeSparkle, so every reconnect disposes and rebuilds
            // the updater.
            oneHubConnectionService.ServicesConnectionStatusChanged
                .Where(connectionState => connectionState.Connected && _isUpdaterServiceInstalled)
                .Select((OneHubServicesConnectionStatus _) => _serverVersion ??= oneHubSystemService.ServerVersion)
                .WhereNotNull()
                .Subscribe(serverVersion => InitializeSparkle(serverVersion, appChannel));
        }

        public bool CanUpdate => _isUpdaterServiceInstalled;

        public IObservable<AppCastItem?> NewestUpdateChanged => _newestUpdateChanged.AsObservable();

        public IObservable<UpdateState> UpdateStateChanged => _updateStateChanged.AsObservable();

        public async Task CheckUpdateAsync(bool ignoreSkippedVersions = true)
        {
            // Returns quietly before the updater exists and whenever the service is missing; the
            // state is left untouched then.
            if (_sparkleUpdater is null) return;

            if (!_isUpdaterServiceInstalled)
                return;

            ChangeState(UpdateState.Checking);

            UpdateStatus status = (await _sparkleUpdater.CheckForUpdatesQuietly(ignoreSkippedVersions)).Status;

            // Example: with ignoreSkippedVersions false, UpdateNotAvailable and CouldNotDetermine
            // set None; with true they set Unavailable. Other statuses are not handled here; a
            // detected update reaches SetUpdateInfo through OnUpdateDetected instead.
            switch (status)
            {
                case UpdateStatus.UserSkipped when !ignoreSkippedVersions:
                case UpdateStatus.UpdateNotAvailable when !ignoreSkippedVersions:
                case UpdateStatus.CouldNotDetermine when !ignoreSkippedVersions:
                    ChangeState(UpdateState.None);
                    break;
                case UpdateStatus.UpdateNotAvailable:
                case UpdateStatus.CouldNotDetermine:
                    ChangeState(UpdateState.Unavailable);
                    break;
            }

            _logger.Debug($"Status of check: {status}");
        }

        /// <summary>
        /// Example: server version 5.2, appChannel "beta" and an empty updaterChannel give -s5.2,
        /// -h followed by the network host, and -abeta. Returns false when the process cannot be
        /// opened; the returned object is disposed when the method ends, and the state changes only
        /// on success.
        /// </summary>
        public bool TryInitializeUpdater(string appChannel, string updaterChannel)
        {
            string programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            List<string> args = new List<string>
            {
                $"-s{_serverVersion}",
                $"-h{_authenticationService.NetworkHost}"
            };

            if (!string.IsNullOrEmpty(appChannel))
            {
                args.Add($"-a{appChannel}");
            }

            if (!string.IsNullOrEmpty(updaterChannel))
            {
                args.Add($"-u{updaterChannel}");
            }

            using var updater = ProcessUtils.TryOpenProcess(Path.Combine(programFilesPath, "CYTEREN\\Updater\\CYTEREN.Updater.UI.exe"), args.ToArray());
            if (updater == null)
                return false;

            ChangeState(UpdateState.InitializedUpdate);
            return true;
        }

        /// <summary>
        /// True only after TryInitializeUpdater has succeeded and no later ChangeState call has
        /// moved the state away.
        /// </summary>
        public bool IsUpdateInitialized() => _updateState == UpdateState.InitializedUpdate;

        /// <summary>
        /// Stores the version so that the next InitializeSparkle can reapply it to a new updater;
        /// it also clears the obsolete flag, resets the state to None and pushes null as the newest
        /// update.
        /// </summary>
        public void SkipAutoUpdateCheckVersion(string skipVersion)
        {
            _autoUpdateCheckSkipVersion = skipVersion;

            _sparkleUpdater?.Configuration.SetVersionToSkip(skipVersion);
            _isAutoUpdateCheckSkipVersionObsolete = false;

            ChangeState(UpdateState.None);

            _newestUpdateChanged.OnNext(default);
        }

        public void ToggleAutoUpdateCheck(bool isEnabled)
        {
            _isAutoUpdateCheckEnabled = isEnabled;
        }

        public bool IsAutoUpdateCheckSkipVersionObsolete() => _isAutoUpdateCheckSkipVersionObsolete;

        /// <summary>
        /// Receives NetSparkle's log output because the updater's LogWriter is this instance; each
        /// message gets a prefix and is written at debug level.
        /// </summary>
        public void PrintMessage(string message, params object[] arguments)
        {
            _logger.Debug("Sparkle " + message, arguments);
        }

        /// <summary>
        /// Looks up the Windows service by its exact name; an InvalidOperationException counts as
        /// not installed without logging, and any other exception is logged first.
        /// </summary>
        private bool IsUpdaterServiceInstalled()
        {
            try
            {
                return ServiceController.GetServices()
                    .FirstOrDefault(s => s.ServiceName == "CYTEREN.Updater.Service") != null;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return false;
            }
        }

        private async void InitializeSparkle(Version serverVersion, string? appChannel)
        {
            // Releases any previous updater first, so that only one instance is wired to
            // OnUpdateDetected.
            UnInitializeSparkle();

            string appCastUrl = AppCastUtils.Locate(DetermineReleaseChannel(appChannel));
            // The verifier is set to check only software downloads, using a built-in public key
            // and a key file name.
            ISignatureVerifier signatureVerifier = new Ed25519Checker(SecurityMode.OnlyVerifySoftwareDownloads, "2eGqhtFbzo6/BRkUyWnEEqzI4W+2jtECMIeJQUsvHm8=", "NetSparkle_Ed25519.pub");
            _sparkleUpdater = new SparkleUpdater(appCastUrl, signatureVerifier)
            {
                AppCastHandler = new UpdateHandler(serverVersion),
                LogWriter = this
            };

            _sparkleUpdater.UpdateDetected += OnUpdateDetected;

            if (!_isAutoUpdateCheckEnabled)
                return;

            // Reapplies the stored skip version to the new updater before checking, which also
            // resets the state and clears the newest update.
            SkipAutoUpdateCheckVersion(_autoUpdateCheckSkipVersion);

            // Passing false makes UpdateNotAvailable and CouldNotDetermine end in None rather than
            // Unavailable.
            await CheckUpdateAsync(false);
        }

        /// <summary>
        /// Parses appChannel case-insensitively: "beta" selects the beta feed, Internal and
        /// Development select their own feeds, and any other parsed member keeps the default feed.
        /// Only when parsing fails, including for null, does isNetProgramm choose the internal
        /// feed; the result is passed to AppCastUtils.Locate.
        /// </summary>
        private string DetermineReleaseChannel(string? appChannel)
        {
            string appCastUrl = "https://updates.example/clients/Windows/appcast.xml";
            bool isNetProgramm = _authenticationService.NetworkHost == "tel.example";
            if (Enum.TryParse(appChannel, true, out ReleaseChannel releaseChannel))
            {
                switch (releaseChannel)
                {
                    case ReleaseChannel.Internal:
                        appCastUrl = "https://updates.example/clients/Windows/internal/appcast.xml";
                        break;
                    case ReleaseChannel.Beta:
                        appCastUrl = "https://updates.example/clients/Windows/beta/appcast.xml";
                        break;
                    case ReleaseChannel.Development:
                        appCastUrl = "https://updates.example/clients/Windows/dev/appcast.xml";
                        break;
                }
            }
            else if(isNetProgramm)
            {
                appCastUrl = "https://updates.example/clients/Windows/internal/appcast.xml";
            }

            return appCastUrl;
        }

        private void UnInitializeSparkle()
        {
            // There is nothing to release before the first initialization.
            if (_sparkleUpdater is null) return;

            _sparkleUpdater.UpdateDetected -= OnUpdateDetected;
            _sparkleUpdater.Dispose();
        }

        private void SetUpdateInfo(List<AppCastItem> updates)
        {
            // An empty list leaves both the state and the newest update unchanged.
            if (updates.Count == 0)
            {
                return;
            }

            // Only the first item is published as the newest update.
            AppCastItem wrappedUpdateInfo = updates.First();

            _logger.Debug(
                $"Update with the version {wrappedUpdateInfo.Version} is available. Published on {wrappedUpdateInfo.PublicationDate}");
            ChangeState(UpdateState.Available);

            _newestUpdateChanged.OnNext(wrappedUpdateInfo);
        }

        /// <summary>
        /// Skips repeated values, so subscribers see each state change once; the replay subject
        /// gives the current state to late subscribers.
        /// </summary>
        private void ChangeState(UpdateState updateState)
        {
            if (updateState == _updateState)
                return;

            _updateState = updateState;

            _updateStateChanged.OnNext(updateState);
        }

        private void OnUpdateDetected(object sender, UpdateDetectedEventArgs e)
        {
            SetUpdateInfo(e.AppCastItems);
        }
    }
}
