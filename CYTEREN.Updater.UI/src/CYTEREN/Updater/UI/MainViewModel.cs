/*
 * Runs the updater's workflow against a gRPC update service and exposes its progress as reactive
 * properties for the view. InitializeAsync first asks the service to start a self update. If none
 * starts, it fetches update metadata for the server version and, when an update exists, downloads
 * it and follows the progress stream. Every transition goes through ChangeState, which sets State
 * together with the flags and status text the view binds to. A subscription made in the
 * constructor installs once the download completes, and the reported exit code leads either to
 * Successful, which shuts the application down, or to Error.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using NLog;
using SolvaRia.Utils.Utils;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using System.IO;
using CYTEREN.Utils;
using CYTEREN.Updater.UI.Utils.Extensions;
using System.Diagnostics;

namespace CYTEREN.Updater.UI
{
    public partial class MainViewModel : ReactiveObject
    {
        #region Member

        private readonly Logger _logger = NLogConfigurator.GetLogger4CurrentClass();

        private readonly Update.UpdateClient _updateClient;

        #endregion

        #region Public Properties

        /// <summary>
        /// Change this only through ChangeState, so the dependent flags and StatusText stay
        /// consistent with it.
        /// </summary>
        [Reactive] public partial State State { get; set; }

        [Reactive] public partial string? Title { get; set; }

        [Reactive] public partial string? Version { get; set; }

        [Reactive] public partial string? StatusText { get; set; }

        [Reactive] public partial bool IsInitialized { get; set; }

        [Reactive] public partial bool IsSelfUpdating { get; set; }

        [Reactive] public partial bool IsInstalling { get; set; }

        /// <summary>
        /// Only ever set to true, by the Error state, and nothing here clears it.
        /// </summary>
        [Reactive] public partial bool ErrorOccured { get; set; }

        /// <summary>
        /// Taken from each progress event, but forced to 100 once an event reports the download
        /// finished.
        /// </summary>
        [Reactive] public partial int Progress { get; set; }

        public ICommand CommandOpenCurrentVersion { get; }

        #endregion

        #region Constructor

        public MainViewModel(Update.UpdateClient updateClient)
        {
            _updateClient = updateClient;

            // Installation is started here rather than by the download code: each time State
            // becomes DownloadCompleted, InstallUpdateAsync is invoked on the main-thread
            // scheduler.
            this.WhenAnyValue(x => x.State)
                .Where(x => x == State.DownloadCompleted)
                .ObserveOn(RxApp.MainThreadScheduler)
                .SelectMany(_ => InstallUpdateAsync())
                .Subscribe();

            CommandOpenCurrentVersion = ReactiveCommand.CreateFromTask(OpenCurrentVersionAsync);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The order of checks matters. A started self update takes precedence and skips the
        /// version check, and a null server version goes to Error without querying metadata. Only
        /// UpdateAvailable leads to a download, which is awaited, so this task completes after the
        /// progress stream ends.
        /// </summary>
        public async Task InitializeAsync(Version? serverVersion, ReleaseChannel appChannel, ReleaseChannel updaterChannel)
        {
            if (await StartSelfUpdateAsync(updaterChannel))
            {
                _logger.Info("The updater does a self update");
                ChangeState(State.SelfUpdating);
            }
            else if (serverVersion == null)
            {
                _logger.Error("The server version is not defined");
                ChangeState(State.Error);
            }
            else
            {
                var response = await SearchForUpdateAsync(serverVersion, appChannel);
                Title = response.Title;
                Version = response.Version;
                ChangeState(response.IsAvailable ? State.UpdateAvailable : State.NoUpdateAvailable);
            }

            // Set whatever the outcome, after the first state is chosen but before any download
            // starts.
            IsInitialized = true;

            switch (State)
            {
                case State.NoUpdateAvailable:
                    _logger.Info("No update available");
                    break;
                case State.UpdateAvailable:
                    _logger.Info("Update available");
                    await DownloadUpdateAsync();
                    break;
            }
        }

        public bool CancelUpdateDownload()
        {
            var response = _updateClient.CancelUpdateDownload(new Empty());
            return response.IsCanceled;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Reached only through the DownloadCompleted subscription. Exit code 0 gives Successful,
        /// and any other code gives Error. The returned bool only feeds SelectMany.
        /// </summary>
        private async Task<bool> InstallUpdateAsync()
        {
            ChangeState(State.Installing);

            // The install call is awaited, so the info request below runs after the install
            // completes.
            await _updateClient.InstallUpdateAsync(new Empty());

            var response = await _updateClient.GetInstallationInfoAsync(new Empty());
            ChangeState(response.ExitCode == 0 ? State.Successful : State.Error);
            return response.ExitCode == 0;
        }

        /// <summary>
        /// Runs on a pool thread. It starts the installed application at Program Files plus a
        /// relative path, then invokes Shutdown through the dispatcher because Application calls
        /// must run on the UI thread.
        /// </summary>
        private async Task OpenCurrentVersionAsync()
        {
            await Task.Run(() =>
            {
                var appExePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), Constants.APP_RELATIVE_EXE_PATH);
                _logger.Debug($"Open app path: {appExePath}");

                Process.Start(appExePath);

                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Application.Current.Shutdown);
            });
        }

        private async Task<bool> StartSelfUpdateAsync(ReleaseChannel updaterChannel)
        {
            var request = new StartSelfUpdateRequest
            {
                ReleaseChannel = updaterChannel
            };

            var response = await _updateClient.StartSelfUpdateAsync(request);
            return response.UpdateStarted;
        }

        /// <summary>
        /// SearchingUpdate is set before the remote call so the view shows the search while it
        /// runs.
        /// </summary>
        private async Task<GetUpdateMetadataResponse> SearchForUpdateAsync(Version serverVersion, ReleaseChannel appChannel)
        {
            _logger.Info("Searching for an update");
            ChangeState(State.SearchingUpdate);

            var request = new GetUpdateMetadataRequest
            {
                ServerVersion = serverVersion.ToString(),
                ReleaseChannel = appChannel
            };

            return await _updateClient.GetUpdateMetadataAsync(request);
        }

        /// <summary>
        /// The outcome of the download is taken from the progress stream read afterwards, not from
        /// this call.
        /// </summary>
        private async Task DownloadUpdateAsync()
        {
            _logger.Info("Downloading update file");
            ChangeState(State.Downloading);

            await _updateClient.DownloadUpdateAsync(new Empty());
            await UpdateDownloadStatusAsync();
        }

        /// <summary>
        /// Reads the event stream to its end, and only the last event decides the outcome. If the
        /// final event has IsDownloadFinished true and ErrorOccurred false, State becomes
        /// DownloadCompleted, which triggers installation. A stream that ends with no events leaves
        /// both flags false and yields Error.
        /// </summary>
        private async Task UpdateDownloadStatusAsync()
        {
            var downloadFinished = false;
            var errorOccured = false;

            using var call = _updateClient.SubscribeDownloadProgressEvents(new Empty());

            await foreach (var response in call.ResponseStream.ReadAllAsync())
            {
                downloadFinished = response.IsDownloadFinished;
                errorOccured = response.ErrorOccurred;

                Progress = downloadFinished ? 100 : response.Progress;

                _logger.Debug($"Download progress: {Progress} / Download finished: {downloadFinished} / Error occured: {errorOccured}");
            }

            ChangeState(downloadFinished && !errorOccured ? State.DownloadCompleted : State.Error);
        }

        /// <summary>
        /// None, SearchingUpdate and UpdateAvailable only set State, so StatusText keeps its
        /// previous text for them.
        /// </summary>
        private void ChangeState(State newState)
        {
            State = newState;

            switch (newState)
            {
                case State.SelfUpdating:
                    IsSelfUpdating = true;
                    break;
                case State.NoUpdateAvailable:
                    StatusText = Properties.LocalizationResource.StateNoUpdateAvailable;
                    break;
                case State.Downloading:
                    StatusText = Properties.LocalizationResource.StateDownloading;
                    break;
                case State.DownloadCompleted:
                    StatusText = Properties.LocalizationResource.StateDownloadCompleted;
                    break;
                case State.Installing:
                    IsInstalling = true;
                    StatusText = Properties.LocalizationResource.StateInstalling;
                    break;
                case State.Successful:
                    // A successful install closes the application. Dispatcher.Invoke moves
                    // Shutdown onto the UI thread because this can run from an async continuation.
                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Application.Current.Shutdown);
                    break;
                case State.Error:
                    ErrorOccured = true;
                    // Cleared because Error can follow the Installing state.
                    IsInstalling = false;
                    StatusText = Properties.LocalizationResource.StateError;
                    break;
            }
        }

        #endregion
    }
}
