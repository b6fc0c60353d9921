/*
 * Starts the external NEON launcher for a meeting, or brings its window to the front if it is
 * already running, and publishes the launcher's status. The status lives in one field and changes
 * only through SetLauncherStatus, which ignores repeats and replays the latest value to new
 * subscribers. A launch URL is built from the token, meeting details and options, then passed to
 * the executable under the application folder as a single --url argument. A background task
 * watches the started process: the status becomes Active once a window title appears or the
 * process exits, and Inactive when it terminates. Tokens come from the OneHub service when the
 * caller has none.
 */
using System;

using System.Diagnostics;

using System.IO;

using System.Net;

using System.Net.Http;

using System.Net.Http.Json;

using System.Reactive;

using System.Reactive.Linq;

using System.Reactive.Subjects;

using System.Threading;

using System.Threading.Tasks;

using Jalvotro.Onehub.Api.V1.Sfpbx.Neon;

using Splat;

using CYTEREN.Domain.Models.Various.Neon;

using CYTEREN.Domain.Services.Connection;

using CYTEREN.Domain.Utils;

using CYTEREN.Utils;

using CYTEREN.Utils.Extensions;

using SolvaRia.Utils.Diagnostics;

using SolvaRia.Utils.Utils;



namespace CYTEREN.Domain.Services.Neon;



public partial class NeonService : INeonService

{

    #region FIELDS



    /// <summary>
    /// A null or empty value makes GetMeetingUrl fall back to its built-in default host.
    /// </summary>
    private string _customJoinMeetingHost;

    private readonly NLog.Logger _logger;

    private readonly IOneHubNeonService _oneHubNeonService;

    private readonly ISubject<NeonLauncherStatus> _neonLauncherStatusChanged;

    /// <summary>
    /// Written only under the lock in SetLauncherStatus, but read without it by IsNeonAppRunning
    /// and the watcher task.
    /// </summary>
    private NeonLauncherStatus _neonLauncherStatus;



    #endregion



    #region PROPERTIES



    public IObservable<NeonLauncherStatus> NeonLauncherStatusChanged => _neonLauncherStatusChanged.AsObservable();



    #endregion



    public NeonService(string customJoinMeetingHost, IOneHubNeonService oneHubNeonService = null)

    {

        _customJoinMeetingHost = customJoinMeetingHost;

        _logger = NLogConfigurator.GetLogger4CurrentClass();

        // A null argument is resolved through the Splat locator instead.
        _oneHubNeonService = oneHubNeonService ?? Locator.Current.GetService<IOneHubNeonService>();

        // Replays only the most recent status, so a new subscriber gets the current state at once.
        _neonLauncherStatusChanged = new ReplaySubject<NeonLauncherStatus>(1);

    }



    #region METHODS



    public async Task TryLaunchNeonAsync(string meetingId = null, string token = null,

                                         string displayName = null, string joinPassword = null,

                                         bool skipLobby = false,

                                         bool muteMicrophone = false, bool muteCamera = false)

    {

        try

        {

            // is neon app is running

            if (IsNeonAppRunning(out var neonProcess) &&

                neonProcess != null)

            {

                _logger.Info("NEON launcher is already running");

                // bring neon window to front

                WindowUtils.TryActivateWindow(neonProcess.MainWindowHandle);

                neonProcess.Dispose();

                return;

            }



            _logger.Info("NEON launcher is not running");

            // Only a null token is fetched here; an empty string is passed through as is, unlike
            // GetTokenAsync.
            SetLauncherStatus(NeonLauncherStatus.Inactive);

            // no token given -> try to get a new token

            if (token is null)

            {

                token = await _oneHubNeonService.GetTokenAsync();

            }



            LaunchNeon(token, meetingId, displayName, joinPassword, skipLobby,

                       muteMicrophone, muteCamera);

        }

        catch (Exception ex)

        {

            _logger.Error(ex);

        }

    }



    public async Task<string> GetTokenAsync(string token)

    {

        // Both null and empty trigger a server fetch, which may itself return null.
        if (string.IsNullOrEmpty(token))

        {

            return await _oneHubNeonService.GetTokenAsync();

        }

        

        return token;

    }



    public string GetToken(string token)

    {

        // The async lookup runs on the thread pool, so the blocking wait below does not hold up
        // the continuations it depends on.
        var getTokenTask = Task.Run(async () => {

            try

            {

                return await GetTokenAsync(token);

            }

            catch (Exception)

            {

                return string.Empty;

            }

        });

        // Waits at most 10 seconds; a timeout or any exception gives an empty string instead of a
        // token.
        var completed = getTokenTask.Wait(TimeSpan.FromSeconds(10));

        return completed ? getTokenTask.Result : string.Empty;

    }

    

    private void SetLauncherStatus(NeonLauncherStatus neonLauncherStatus)

    {

        lock (_neonLauncherStatusChanged)
        {
        // A repeated status is dropped, so subscribers see only real transitions.
        if (_neonLauncherStatus == neonLauncherStatus) return;

        
        _neonLauncherStatus = neonLauncherStatus;

        _neonLauncherStatusChanged.OnNext(neonLauncherStatus);
        }

    }



    /// <summary>

    /// Verifies whether the NEON app is already running.

    /// </summary>

    /// <param name="neonProcess">neon process.</param>

    private bool IsNeonAppRunning(out Process neonProcess)

    {

        neonProcess = null;



        // Once the status is Inactive the process list is not checked at all, so this returns
        // false even if a launcher process exists.
        if (_neonLauncherStatus == NeonLauncherStatus.Inactive)

        {

            return false;

        }

        

        neonProcess = ProcessUtils.GetRunningNeonProcess(GetNeonLauncherExeName().ToLower());

        return neonProcess != null;

    }

    

    private bool IsNeonLauncherInstalledWithClient()

    {

        return File.Exists(GetNeonLauncherPath());

    }



    /// <summary>

    /// GetMeetingUrl.

    /// </summary>

    /// <param name="neonToken">neonToken.</param>

    /// <param name="meetingId">meetingId.</param>

    /// <param name="displayName">displayName.</param>

    /// <param name="joinPassword">joinPassword.</param>

    /// <param name="skipLobby">Join as moderator and skip lobby</param>

    /// <param name="muteMicrophone">Join and mute microphone</param>

    /// <param name="muteCamera">Join and mute camera</param>

    private string GetMeetingUrl(string neonToken, string meetingId, string displayName, string joinPassword,

                                 bool skipLobby,

                                 bool muteMicrophone, bool muteCamera)

    {

        // A URL is built only when a meeting Id is present. With a token it includes the token;
        // without one it leaves the token out; with no meeting Id it stays empty. The display name
        // and password are URL-encoded, the token and meeting Id are inserted as given, and
        // booleans print as True or False, for example skipLobby=False.
        var isTokenAvailable = !string.IsNullOrEmpty(neonToken);

        var isMeetingIdAvailable = !string.IsNullOrEmpty(meetingId);

        // use production url

        var joinMeetingHost = string.IsNullOrEmpty(_customJoinMeetingHost)

                                  ? "https://meeting.neon.example"

                                  : _customJoinMeetingHost;



        var linkUri = string.Empty;

        var meetingPasswordEncode = WebUtility.UrlEncode(joinPassword);

        var displayNameEncode = WebUtility.UrlEncode(displayName);



        // when a token and a meetingId is available, include it to the url

        if (isTokenAvailable && isMeetingIdAvailable)

        {

            linkUri = $"{joinMeetingHost}/?token={neonToken}&meetingId={meetingId}&displayName={displayNameEncode}&joinPassword={meetingPasswordEncode}&skipLobby={skipLobby}&muteMicrophone={muteMicrophone}&muteCamera={muteCamera}";

        }

        else if (isMeetingIdAvailable)

        {

            linkUri = $"{joinMeetingHost}/?meetingId={meetingId}&displayName={displayNameEncode}&joinPassword={meetingPasswordEncode}&skipLobby={skipLobby}&muteMicrophone={muteMicrophone}&muteCamera={muteCamera}";

        }



        // The URL is logged only after passing through FilterTokenAndPassword.
        _logger.Debug($"Meeting URL: {linkUri.FilterTokenAndPassword()}");

        return linkUri;

    }

        

    /// <summary>

    /// GetMeetingParameter.

    /// </summary>

    /// <param name="meetingUrl">meetingUrl.</param>

    private static string GetMeetingParameter(string meetingUrl)

    {

        // process parameter

        return "--url=\"" + meetingUrl + "\"";

    }



    /// <summary>

    /// TryStartProcess.

    /// </summary>

    /// <param name="meetingParameter">meetingParameter.</param>

    /// <param name="neonLauncherPath">neonLauncherPath.</param>

    /// <param name="process">process.</param>

    private bool TryStartProcess(string meetingParameter, string neonLauncherPath, out Process process)

    {

        SolvaRia.Utils.Utils.Tracking.TrackMetrics("OpenNeonLauncher");

        // The path is quoted so that spaces in the install folder keep it a single executable
        // path.
        process = ProcessUtils.TryOpenProcess("\"" + neonLauncherPath + "\"", [meetingParameter]);

        // This is logged whether or not a process was returned.
        _logger.Info("Launch " + neonLauncherPath);

        return process is not null;

    }



    /// <summary>

    /// WaitForProcessClosed.

    /// </summary>

    /// <param name="process">process.</param>

    private void WaitForProcessClosed(Process process)

    {

        Task.Run(() => {

            try

            {

                _logger.Trace("Wait for running NEON launcher process");

                // Polls every 100 ms until the process shows a window title, and stops early if
                // the process exits before that.
                while (string.IsNullOrEmpty(process.MainWindowTitle))

                {

                    if (process.HasExited)

                    {

                        break;

                    }



                    Thread.Sleep(100);

                    process.Refresh();

                }



                // Only a Launching status is promoted. A process that exits before showing a
                // window still passes through Active, then Inactive once WaitForExit returns.
                if (_neonLauncherStatus == NeonLauncherStatus.Launching)

                {

                    SetLauncherStatus(NeonLauncherStatus.Active);

                }



                _logger.Trace("NEON launcher Process is running, wait for termination");

                process.WaitForExit();

            }

            catch (Exception e)

            {

                _logger.Error(e);

            }

            finally

            {

                // Runs on normal exit and on error, so the status always returns to Inactive and
                // the handle is released.
                _logger.Info("NEON launcher process has terminated");

                SetLauncherStatus(NeonLauncherStatus.Inactive);

                process.Dispose();

            }

        });

    }



    /// <summary>

    /// GetNeonLauncherPath.

    /// </summary>

    private string GetNeonLauncherPath()

        => Path.Combine(AssemblyUtils.ApplicationPath(), "neonapp", GetNeonLauncherExeName());



    /// <summary>

    /// GetNeonLauncherExeName.

    /// </summary>

    private string GetNeonLauncherExeName() => "CYTEREN-NEON.exe";

    #endregion

}
