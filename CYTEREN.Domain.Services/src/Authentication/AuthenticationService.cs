using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IdentityModel;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using NLog;
using Polly;
using Polly.Retry;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Authentication.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Utils;
using CYTEREN.Utils;
using Timer = System.Threading.Timer;

namespace CYTEREN.Domain.Services.Authentication
{
    public class AuthenticationService : IAuthenticationService
    {
        /// <summary>
        /// Sent as client_id by the OidcClient and the password grant; RevokeOAuthTokenAsync writes
        /// the same value as a literal instead of using this constant.
        /// </summary>
        private const string ClientId = "windows-app";

        /// <summary>
        /// Count 1 makes login, logout, password change, revoke and timer refresh run strictly one
        /// after another; each holder releases it in a finally block.
        /// </summary>
        private readonly SemaphoreSlim _loginSemaphore = new(1, 1);
        /// <summary>
        /// Buffer size 1 means a subscriber that arrives late still gets the most recent connection
        /// state at once.
        /// </summary>
        private readonly ReplaySubject<OAuthConnection> _connectionChangedSubject = new(1);
        /// <summary>
        /// Carries the outcome of each timer-driven refresh, replaying only the latest one.
        /// </summary>
        private readonly ReplaySubject<ConnectionStateCode> _refreshedExpiredToken = new(1);

        public IObservable<OAuthConnection> ConnectionChanged => _connectionChangedSubject;
        public IObservable<ConnectionStateCode> RefreshedExpiredToken => _refreshedExpiredToken;

        private readonly NLog.Logger _logger;
        private readonly IHttpClientFactoryService _httpClientFactoryService;

        /// <summary>
        /// Set at the start of LoginAsync, then replaced by a fresh copy carrying the tokens after
        /// each token response; null after ClearConnectionSettings. PublishConnection compares
        /// against this reference.
        /// </summary>
        private ConnectionSettings _connectionSettings;
        /// <summary>
        /// Created without a due time, so it stays dormant until StartTokenRefreshTimer arms it.
        /// </summary>
        private readonly Timer _tokenRefreshTimer;
        /// <summary>
        /// Owned by whichever operation holds the semaphore; it is created after the wait and
        /// disposed and nulled before release, so other callers can only cancel it through
        /// CancelLogin.
        /// </summary>
        private CancellationTokenSource _loginCancellationTokenSource;

        private readonly AsyncRetryPolicy<ConnectionStateCode> _retryPolicyReadOAuthConfig;
        private readonly AsyncRetryPolicy<ConnectionStateCode> _retryPolicyTokenRefresh;
        private readonly string _agentName;
        private readonly OAuthConfigReader _oAuthConfigReader;
        private OidcClient _oidcClient;
        /// <summary>
        /// Extra request parameters (currently only the optional edge node resource) sent with the
        /// authorize, code exchange, refresh, password grant and revoke requests.
        /// </summary>
        private Parameters _frontBackChannelParameters;
        /// <summary>
        /// Holds the cached refresh token and the host it belongs to; loaded lazily from the cache
        /// file and written back on every token response.
        /// </summary>
        private OAuthSession _oAuthSession;
        private string _cacheTokenFullPath;
        private string _connectionId;

        public AuthenticationService(IHttpClientFactoryService httpClientFactoryService = null, string agentName = null)
        {
            _logger = NLogConfigurator.GetLogger4CurrentClass(agentName);
            _agentName = agentName;
            _httpClientFactoryService = ValidateUtils.EnsureService(httpClientFactoryService);
            _oAuthConfigReader = new OAuthConfigReader(_httpClientFactoryService);
            // One-shot timer; StartTokenRefreshTimer arms it with period -1 and
            // StopTokenRefreshTimer disarms it.
            _tokenRefreshTimer = new Timer(TokenRefreshTimerCallback);
            // Reading the OAuth configuration is retried only while the result is NotFound or
            // Timeout, up to 60 times, with the delays from SleepDurationReadOAuthConfig; any
            // other result ends the retries at once.
            _retryPolicyReadOAuthConfig = Polly.Policy.HandleResult<ConnectionStateCode>(result => result is ConnectionStateCode.NotFound or ConnectionStateCode.Timeout)
                .WaitAndRetryAsync(60, SleepDurationReadOAuthConfig, (status, timespan, retryCount, _) =>
                {
                    _logger.Debug($"Retry {retryCount} after {timespan.TotalSeconds}s due to {status.Result}");
                });
            // Token refresh retries every result except Ok, Cancelled and Unauthenticated, up to 60
            // times; with the delay capped at 45 seconds a server that keeps failing can hold the
            // semaphore for many minutes.
            _retryPolicyTokenRefresh = Polly.Policy.HandleResult<ConnectionStateCode>(result => result is not (ConnectionStateCode.Ok or ConnectionStateCode.Cancelled or ConnectionStateCode.Unauthenticated))
                .WaitAndRetryAsync(60, SleepDurationTokenRefresh, (status, timespan, retryCount, _) =>
                {
                    _logger.Debug($"Retry {retryCount} after {timespan.TotalSeconds}s due to {status.Result}");
                });
            RegistryUtils.RegisterOAuthProtocol();
        }

        #region Properties

        /// <summary>
        /// Checks whether a connection is established
        /// </summary>
        public bool IsConnected => _isConnected;

        private bool _isConnected;

        /// <summary>
        /// Specifies whether the password can be changed or not.
        /// </summary>
        public bool CanChangePassword { get; private set; }

        /// <summary>
        /// The login id of the user.
        /// </summary>
        public string LoginId { get; private set; }

        /// <summary>
        /// Timestamp of connecting to the authority.
        /// </summary>
        public DateTime? ConnectionTimestamp { get; private set; }

        /// <summary>
        /// The network host address.
        /// </summary>
        public string NetworkHost => _connectionSettings?.NetworkHost ?? string.Empty;

        /// <summary>
        /// The access token.
        /// </summary>
        public string AccessToken => _connectionSettings?.AccessToken ?? string.Empty;

        /// <summary>
        /// The refresh token.
        /// </summary>
        public string RefreshToken => _connectionSettings?.RefreshToken ?? string.Empty;

        /// <summary>
        /// The web port.
        /// </summary>
        public int? CustomWebPort => _connectionSettings?.WebPort > 0 ? _connectionSettings?.WebPort : null;

        /// <summary>
        /// The webview base URL.
        /// </summary>
        public string WebViewBaseUrl => _oAuthConfigReader?.WebViewBaseUrl ?? string.Empty;

        /// <summary>
        /// The edge node id.
        /// </summary>
        public string EdgeNodeId => _oAuthConfigReader?.EdgeNodeId ?? string.Empty;

        #endregion Properties

        /// <inheritdoc/>
        public async Task<ConnectionStatus> LoginAsync(ConnectionSettings connectionSettings, bool isSilentLogin, bool enableRetry)
        {
            // Signals any operation still holding the semaphore, such as a browser login waiting
            // for its callback, to stop before this call queues behind it.
            await CancelLogin().ConfigureAwait(false);
            await _loginSemaphore.WaitAsync().ConfigureAwait(false);
            // A fresh source owned by this call; the finally block disposes it and nulls the field
            // again before the semaphore is released.
            DisposeCancellationToken();
            _loginCancellationTokenSource = new CancellationTokenSource();
            try
            {
                _logger.Debug($"Connecting to {connectionSettings.NetworkHost}:{connectionSettings.WebPort}");
                // Stored before any network call because the helpers below read host, login id and
                // password from the field, not from the parameter.
                CacheConnectionSettings(connectionSettings);
                var authority = GetServerBaseUrl(_connectionSettings.NetworkHost, _connectionSettings.WebPort);
                ConnectionStateCode result;
                if (enableRetry)
                {
                    // The login token is passed to the policy, so a cancel also cuts short the
                    // waits between retries.
                    result = await _retryPolicyReadOAuthConfig.ExecuteAsync(async ct => { return await _oAuthConfigReader.ReadOAuthConfiguration(authority, ct).ConfigureAwait(false); }, _loginCancellationTokenSource.Token).ConfigureAwait(false);
                }
                else
                {
                    result = await _oAuthConfigReader.ReadOAuthConfiguration(authority, _loginCancellationTokenSource.Token).ConfigureAwait(false);
                }

                // A failed configuration read returns before any OIDC client is built, leaving the
                // previous client and parameters in place.
                if (result != ConnectionStateCode.Ok)
                {
                    _logger.Error($"Could not read OAuth configuration: {result}");
                    return new ConnectionStatus(ConnectionState.Failed, result);
                }

                // The read can report Ok yet leave required endpoints missing; that case is
                // reported as NotFound.
                if (!_oAuthConfigReader.HasValidConfig)
                {
                    _logger.Error("OAuth configuration is invalid");
                    return new ConnectionStatus(ConnectionState.Failed, ConnectionStateCode.NotFound);
                }

                // Rebuilt on every login because the authority comes from the settings of this
                // call.
                _oidcClient = InitializeOidcClient(authority);
                // Reset on each login so that an edge node resource from an earlier server is not
                // carried over when the new configuration has none.
                _frontBackChannelParameters = new Parameters();

                if (!string.IsNullOrEmpty(_oAuthConfigReader.EdgeNodeId))
                {
                    _logger.Info("Edgenode id: " + _oAuthConfigReader.EdgeNodeId);
                    _frontBackChannelParameters?.AddOptional(OidcConstants.AuthorizeRequest.Resource, "edgenode://" + _oAuthConfigReader.EdgeNodeId);
                }

                // Password change is offered only when the configuration supplied a change URL.
                CanChangePassword = !string.IsNullOrEmpty(_oAuthConfigReader.PasswordChangeUrl);

                // First step needs no user input: it succeeds only if a cached refresh token for
                // this same host can still be refreshed.
                var silentLoginResult = await OAuthFlowLoginAsync(true, _loginCancellationTokenSource.Token).ConfigureAwait(false);

                if (silentLoginResult == ConnectionStateCode.Ok)
                {
                    _logger.Info("Silent login succeeded");
                    return new ConnectionStatus(ConnectionState.Connected);
                }

                // The password grant runs only when a login id is set; it also gives up without a
                // request when the password is empty.
                if (!string.IsNullOrEmpty(_connectionSettings.LoginId) && await DirectGrantLoginAsync(_loginCancellationTokenSource.Token).ConfigureAwait(false) == ConnectionStateCode.Ok)
                {
                    _logger.Info("Direct grant login succeeded");
                    return new ConnectionStatus(ConnectionState.Connected);
                }

                // Silent callers stop here, before a browser opens; settings and cached session
                // stay as the earlier steps left them.
                if (isSilentLogin)
                {
                    return new ConnectionStatus(ConnectionState.Disconnected, ConnectionStateCode.Unauthenticated);
                }

                var browserLoginResult = await OAuthFlowLoginAsync(false, _loginCancellationTokenSource.Token).ConfigureAwait(false);

                if (browserLoginResult == ConnectionStateCode.Ok)
                {
                    _logger.Info("Browser login succeeded");
                    return new ConnectionStatus(ConnectionState.Connected);
                }

                // Only a failed browser login drops the settings, the configuration and the cached
                // token, and publishes the disconnected state.
                ClearConnectionSettings();
                PublishConnection(false);

                return new ConnectionStatus(ConnectionState.Failed, browserLoginResult);
            }
            catch (TaskCanceledException ex)
            {
                _logger.Debug(ex.Message);
                return new ConnectionStatus(ConnectionState.Disconnected, ConnectionStateCode.Cancelled);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                // Runs after every return inside try, so the semaphore is released on all paths.
                DisposeCancellationToken();
                _loginSemaphore.Release();
            }

            // Reached only after the general catch has logged an exception.
            return new ConnectionStatus(ConnectionState.Failed, ConnectionStateCode.Unauthenticated);
        }

        /// <inheritdoc/>
        public async Task CancelOutstandingLoginAsync()
        {
            // Cancels only; the running operation cleans up its source and releases the semaphore
            // in its own finally block.
            await CancelLogin().ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public void Logout(bool revokeToken, bool deleteToken)
        {
            // Task.Run starts LogoutAsync on a thread-pool thread without the caller's
            // synchronization context, so blocking on Wait does not need that context to finish;
            // failures arrive wrapped in AggregateException.
            Task.Run(async () => await LogoutAsync(revokeToken, deleteToken)).Wait();
        }

        /// <inheritdoc/>
        public async Task LogoutAsync(bool revokeToken, bool deleteToken)
        {
            _logger.Info($"revoking token: {revokeToken}, deleting token: {deleteToken}");
            await CancelLogin().ConfigureAwait(false);
            await _loginSemaphore.WaitAsync().ConfigureAwait(false);
            DisposeCancellationToken();
            _loginCancellationTokenSource = new CancellationTokenSource();

            try
            {
                // Disarmed first so no automatic refresh re-establishes the session after logout.
                StopTokenRefreshTimer();
                if (revokeToken)
                {
                    await RevokeOAuthTokenAsync(_loginCancellationTokenSource.Token).ConfigureAwait(false);
                }

                // Without deleteToken the session and cache file are kept, so a later LoginAsync
                // can try a silent refresh with them.
                if (deleteToken)
                {
                    ClearConnectionSettings();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
            finally
            {
                // Identity and the disconnected state are reset whether or not revoke or delete
                // succeeded.
                LoginId = string.Empty;
                _connectionId = string.Empty;
                PublishConnection(false);
                DisposeCancellationToken();
                _loginSemaphore.Release();
            }
        }

        /// <inheritdoc/>
        public bool HasCachedOAuthToken()
        {
            // Checks only that the cache file exists at the path; its content and host are not
            // examined.
            return File.Exists(GetCacheTokenFileFullPath());
        }

        /// <inheritdoc/>
        public async Task RevokeAndDeleteCachedTokenAsync()
        {
            // No new login source is created here, so while this runs the field stays null and
            // CancelLogin from another call does nothing; only the 5-second timeout bounds the
            // revoke.
            await CancelLogin().ConfigureAwait(false);
            await _loginSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5)); // Timeout for revoke
                // RevokeOAuthTokenAsync logs its own failures, so DeleteToken still runs after a
                // failed or timed-out revoke.
                await RevokeOAuthTokenAsync(cts.Token).ConfigureAwait(false);
                DeleteToken();
            }
            finally
            {
                _loginSemaphore.Release();
            }
        }

        /// <summary>
        /// Nulling the field makes the next OAuthFlowLoginAsync call OAuthSession.Get with the
        /// cache path again.
        /// </summary>
        private void DeleteToken()
        {
            _oAuthSession?.Delete();
            _oAuthSession = null;
        }

        /// <inheritdoc/>
        public async Task<bool> ChangePasswordAsync()
        {
            await CancelLogin().ConfigureAwait(false);
            await _loginSemaphore.WaitAsync().ConfigureAwait(false);
            DisposeCancellationToken();
            _loginCancellationTokenSource = new CancellationTokenSource();

            try
            {
                var passwordChangeUrl = _oAuthConfigReader.PasswordChangeUrl;
                // The URL comes from the configuration read by the last LoginAsync; without one
                // the method returns false at once.
                if (string.IsNullOrEmpty(passwordChangeUrl))
                {
                    return false;
                }

                // A fresh GUID goes into the callback's state and is also handed to
                // CallbackManager, so only the reply for this request is taken.
                var stateUuid = Guid.NewGuid().ToString();
                var callbackUri = $"cyteren-app://changepw?state={stateUuid}";
                var changePasswordUrl = $"{passwordChangeUrl}?redirect_uri={WebUtility.UrlEncode(callbackUri)}&access_token={AccessToken}";
                ProcessUtils.TryOpenProcess(changePasswordUrl)?.Dispose();

                // Any non-empty result value counts as true; the value itself is not inspected.
                var result = await ReceiveChangePasswordCallback(stateUuid, _loginCancellationTokenSource.Token).ConfigureAwait(false);
                return !string.IsNullOrEmpty(result);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                DisposeCancellationToken();
                _loginSemaphore.Release();
            }

            return false;
        }

        #region Change password

        private async Task<string> ReceiveChangePasswordCallback(string stateUuid, CancellationToken cancellationToken)
        {
            string status;

            try
            {
                var callbackManager = new CallbackManager(stateUuid);
                var successUrl = new Uri(await callbackManager.WaitForCallbackUri(cancellationToken).ConfigureAwait(false));
                var queryString = HttpUtility.ParseQueryString(successUrl.Query);
                status = queryString["result"];
            }
            catch (Exception e)
            {
                _logger.Error(e);
                status = string.Empty;
            }

            return status;
        }

        #endregion Change password

        #region Login helper functions

        /// <summary>
        /// With silentLogin set only the cached refresh token is tried; otherwise a failed or
        /// missing cache leads to the interactive browser flow.
        /// </summary>
        private async Task<ConnectionStateCode> OAuthFlowLoginAsync(bool silentLogin, CancellationToken cancellationToken)
        {
            if (_connectionSettings == null || string.IsNullOrEmpty(_connectionSettings.NetworkHost))
            {
                PublishConnection(false);
                return ConnectionStateCode.Unauthenticated;
            }

            try
            {
                // Publishes the disconnected state first; a later token response republishes it as
                // connected.
                PublishConnection(false);
                // Loaded from disk once; a session for another host is neither used nor deleted
                // here, and a browser login later overwrites its host and token.
                _oAuthSession ??= OAuthSession.Get(GetCacheTokenFileFullPath());
                if (_oAuthSession != null && _connectionSettings.NetworkHost.Equals(_oAuthSession.NetworkHost))
                {
                    var result = await OAuthTokenRefreshAsync(cancellationToken).ConfigureAwait(false);
                    if (result == ConnectionStateCode.Ok)
                    {
                        _logger.Debug("Re-using cached refresh token");
                        return result;
                    }

                    // In silent mode NotFound (no usable answer from the server) keeps the cached
                    // session for a later try; every other failure deletes it.
                    if (silentLogin && result == ConnectionStateCode.NotFound)
                    {
                        _logger.Error($"Could not refresh token: {result}");
                        return ConnectionStateCode.NotFound;
                    }

                    DeleteToken();
                }

                if (silentLogin)
                {
                    return ConnectionStateCode.Unauthenticated;
                }

                _logger.Debug("Starting OAuth flow in browser");
                // PrepareLoginAsync creates the state and PKCE values that ProcessResponseAsync
                // later checks; its StartUrl already has a query string, so the flag is appended
                // with '&'.
                var state = await _oidcClient.PrepareLoginAsync(_frontBackChannelParameters, cancellationToken).ConfigureAwait(false);
                ProcessUtils.TryOpenProcess(state.StartUrl + "&disable_remember_me=true")?.Dispose();
                var loginResult = await ReceiveSignInCallback(state, cancellationToken).ConfigureAwait(false);
                if (loginResult.IsError)
                {
                    _logger.Error(loginResult.Error + ", " + loginResult.ErrorDescription);
                    return ConnectionStateCode.Unauthenticated;
                }

                HandleTokenResponse(loginResult.AccessToken, loginResult.RefreshToken, loginResult.AccessTokenExpiration);
                return ConnectionStateCode.Ok;
            }
            catch (TaskCanceledException)
            {
                return ConnectionStateCode.Cancelled;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return ConnectionStateCode.Unauthenticated;
            }
        }

        /// <summary>
        /// Refresh the tokens
        /// </summary>
        /// <returns></returns>
        private async Task<ConnectionStateCode> OAuthTokenRefreshAsync(CancellationToken cancellationToken)
        {
            // Nothing can be refreshed without host, client and cached session; callers get
            // Unauthenticated, which the retry policy does not repeat.
            if (_connectionSettings == null || string.IsNullOrEmpty(_connectionSettings.NetworkHost) || _oidcClient == null || _oAuthSession == null)
            {
                PublishConnection(false);
                return ConnectionStateCode.Unauthenticated;
            }

            return await _retryPolicyTokenRefresh.ExecuteAsync(async ct =>
                {
                    try
                    {
                        _logger.Debug("Refreshing token");
                        // The refresh token comes from the cached session, not from
                        // _connectionSettings.
                        var result = await _oidcClient.RefreshTokenAsync(_oAuthSession.RefreshToken, _frontBackChannelParameters, null, ct).ConfigureAwait(false);
                        var refreshTokenResult = EvaluateTokenRefreshErrors(result);
                        if (refreshTokenResult != ConnectionStateCode.Ok)
                        {
                            PublishConnection(false);
                            return refreshTokenResult;
                        }

                        HandleTokenResponse(result.AccessToken, result.RefreshToken, result.AccessTokenExpiration);
                        return ConnectionStateCode.Ok;
                    }
                    catch (InvalidOperationException ex)
                    {
                        _logger.Error("Invalid operation " + ex.Message);
                        // Mapped to NotFound, so the policy retries it.
                        return ConnectionStateCode.NotFound;
                    }
                    catch (TaskCanceledException ex)
                    {
                        _logger.Debug("Canceled: " + ex.Message);
                        return ConnectionStateCode.Cancelled;
                    }
                    catch (Exception ex)
                    {
                        // Any other exception ends as Unauthenticated, which the policy does not
                        // retry.
                        _logger.Error(ex);
                    }

                    PublishConnection(false);
                    return ConnectionStateCode.Unauthenticated;
                },
                _loginCancellationTokenSource.Token
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Maps a refresh response to a state. A response without error still fails as
        /// Unauthenticated unless both tokens are present. The listed OAuth error codes mean the
        /// grant itself is rejected (Unauthenticated, not retried). Any other error text becomes
        /// NotFound, which the refresh policy retries and silent login treats as worth keeping the
        /// cache for.
        /// </summary>
        private ConnectionStateCode EvaluateTokenRefreshErrors(RefreshTokenResult refreshTokenResult)
        {
            if (!refreshTokenResult.IsError)
            {
                if (!string.IsNullOrEmpty(refreshTokenResult.AccessToken) && !string.IsNullOrEmpty(refreshTokenResult.RefreshToken))
                {
                    return ConnectionStateCode.Ok;
                }

                _logger.Error("Token empty, not authorized");
                return ConnectionStateCode.Unauthenticated;
            }

            _logger.Error("Error on refreshing token: " + refreshTokenResult.Error + ", " + refreshTokenResult.ErrorDescription);
            return refreshTokenResult.Error switch
            {
                "access_denied" => ConnectionStateCode.Unauthenticated,
                "invalid_grant" => ConnectionStateCode.Unauthenticated,
                "invalid_scope" => ConnectionStateCode.Unauthenticated,
                "unauthorized_client" => ConnectionStateCode.Unauthenticated,
                "client_authentication_attempts_restricted" => ConnectionStateCode.Unauthenticated,
                "invalid_request" => ConnectionStateCode.Unauthenticated,
                "invalid_client" => ConnectionStateCode.Unauthenticated,
                "invalid_client_configuration" => ConnectionStateCode.Unauthenticated,
                "unsupported_response_type" => ConnectionStateCode.Unauthenticated,
                "unsupported_grant_type" => ConnectionStateCode.Unauthenticated,
                _ => ConnectionStateCode.NotFound
            };
        }

        /// <summary>
        /// If the client is missing, an error result is returned, which OAuthFlowLoginAsync turns
        /// into Unauthenticated; otherwise ProcessResponseAsync exchanges the returned code for
        /// tokens.
        /// </summary>
        private async Task<LoginResult> ReceiveSignInCallback(AuthorizeState state, CancellationToken cancellationToken)
        {
            var callbackManager = new CallbackManager(state.State);
            var successUrl = await callbackManager.WaitForCallbackUri(cancellationToken).ConfigureAwait(false);

            return _oidcClient == null ? new LoginResult("_oidcClient is null") : await _oidcClient.ProcessResponseAsync(successUrl, state, _frontBackChannelParameters, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Discovery must use HTTPS, but issuer name and endpoint checks are off, so the discovery
        /// document may name hosts other than the authority. LoadProfile false skips the userinfo
        /// call.
        /// </summary>
        private OidcClient InitializeOidcClient(string authority)
        {
            return new OidcClient(new OidcClientOptions
            {
                Authority = authority,
                ClientId = ClientId,
                LoadProfile = false,
                RefreshDiscoveryDocumentForLogin = false,
                RedirectUri = "cyteren-app://login",
                HttpClientFactory = GetHttpClient,
                Policy = new IdentityModel.OidcClient.Policy
                {
                    Discovery = new DiscoveryPolicy
                    {
                        RequireHttps = true,
                        ValidateIssuerName = false,
                        ValidateEndpoints = false
                    }
                }
            });
        }

        /// <summary>
        /// Password grant against the token endpoint. Missing host or login id, or an empty
        /// password, gives Unauthenticated with no request; an invalid configuration gives
        /// NotFound; any exception, cancellation included, gives Unauthenticated.
        /// </summary>
        private async Task<ConnectionStateCode> DirectGrantLoginAsync(CancellationToken cancellationToken)
        {
            try
            {
                if (string.IsNullOrEmpty(_connectionSettings?.NetworkHost) || string.IsNullOrEmpty(_connectionSettings?.LoginId))
                {
                    PublishConnection(false);
                    return ConnectionStateCode.Unauthenticated;
                }

                PublishConnection(false);
                var password = PasswordEncryption.StringFromSecureString(_connectionSettings.Password);
                if (string.IsNullOrEmpty(password))
                {
                    return ConnectionStateCode.Unauthenticated;
                }

                if (!_oAuthConfigReader.HasValidConfig)
                {
                    return ConnectionStateCode.NotFound;
                }

                // WebUtility.UrlEncode turns login "a b" into "a+b" and password "p&q" into
                // "p%26q", so spaces and ampersands cannot break the form body.
                var content = $"grant_type=password&client_id={ClientId}&username={WebUtility.UrlEncode(_connectionSettings.LoginId)}&password={WebUtility.UrlEncode(password)}";
                content = AppendFrontBackChannelParameters(content);
                _logger.Trace("Requesting token");
                var responseMessage = await MakeWebRequest(HttpMethod.Post, _oAuthConfigReader.TokenEndpoint, content, cancellationToken).ConfigureAwait(false);
                return await HandleDirectGrantTokenResponseAsync(responseMessage).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Could not log in");
            }

            return ConnectionStateCode.Unauthenticated;
        }

        /// <summary>
        /// Keys are appended as they are and only values are encoded; with edge node id "42" this
        /// adds "&amp;resource=edgenode%3A%2F%2F42".
        /// </summary>
        private string AppendFrontBackChannelParameters(string content)
        {
            if (_frontBackChannelParameters == null)
            {
                return content;
            }

            foreach (var parameter in _frontBackChannelParameters)
            {
                content += "&" + parameter.Key + "=" + WebUtility.UrlEncode(parameter.Value);
            }

            return content;
        }

        /// <summary>
        /// A non-success status is mapped through ToConnectionStateCode; LoginAsync counts the
        /// login as successful only if the mapping of the final status is Ok.
        /// </summary>
        private async Task<ConnectionStateCode> HandleDirectGrantTokenResponseAsync(HttpResponseMessage httpResponseMessage)
        {
            if (!httpResponseMessage.IsSuccessStatusCode)
            {
                _logger.Warn($"Could not request token: {httpResponseMessage.StatusCode}, {httpResponseMessage.ReasonPhrase}");
                PublishConnection(false);
                return httpResponseMessage.StatusCode.ToConnectionStateCode();
            }

            var responseAsString = await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
            var authorization = Newtonsoft.Json.JsonConvert.DeserializeObject<OAuthAuthorization>(responseAsString);
            // A body that deserializes to null throws on this access, and DirectGrantLoginAsync's
            // catch turns that into Unauthenticated.
            if (string.IsNullOrEmpty(authorization.Token))
            {
                _logger.Warn("Could not deserialize json " + responseAsString);
                PublishConnection(false);
                return ConnectionStateCode.Unauthenticated;
            }

            _logger.Debug($"Retrieved token: {httpResponseMessage.StatusCode}, {httpResponseMessage.ReasonPhrase}");
            // ExpiresIn is a lifetime in seconds, so the seconds overload is used directly.
            HandleTokenResponse(authorization.Token, authorization.RefreshToken, (double) authorization.ExpiresIn);
            return httpResponseMessage.StatusCode.ToConnectionStateCode();
        }

        /// <summary>
        /// Converts an absolute expiry into remaining seconds; an expiry 300 s ahead gives 300, and
        /// the timer then fires after 240 s. An expiry already past, or one too far out, returns
        /// without updating settings, publishing or arming the timer.
        /// </summary>
        private void HandleTokenResponse(string accessToken, string refreshToken, DateTimeOffset accessTokenExpiresIn)
        {
            var timeSpan = accessTokenExpiresIn - DateTime.Now;
            if (timeSpan.TotalSeconds is <= 0 or > float.MaxValue)
            {
                return;
            }

            HandleTokenResponse(accessToken, refreshToken, timeSpan.TotalSeconds);
        }

        /// <summary>
        /// Publish runs before CacheConnectionSettings on purpose: the new copy is not yet the
        /// cached reference, so PublishConnection cannot skip it. Caching first would suppress the
        /// notice for a refresh made while already connected.
        /// </summary>
        private void HandleTokenResponse(string accessToken, string refreshToken, double accessTokenExpiresIn)
        {
            var settings = UpdateConnectionSettings(accessToken, refreshToken);

            PublishConnection(true, settings);
            CacheConnectionSettings(settings);
            _logger.Debug($"Access token expiration: {accessTokenExpiresIn:F1} seconds, refresh token:  {AuthenticationUtils.GetJwtExpirationInDays(refreshToken)} days");
            StartTokenRefreshTimer(accessTokenExpiresIn);
        }

        /// <summary>
        /// Sends the cached refresh token to the revocation endpoint; the response status is only
        /// logged. The session is not deleted here, and the disconnected state is published on
        /// every path.
        /// </summary>
        private async Task RevokeOAuthTokenAsync(CancellationToken cancellationToken)
        {
            try
            {
                _logger.Info("Revoking token");
                StopTokenRefreshTimer();
                if (_oAuthSession == null)
                {
                    return;
                }

                if (!_oAuthConfigReader.HasValidConfig)
                {
                    return;
                }

                var content = $"client_id=windows-app&token=" + _oAuthSession.RefreshToken;
                content = AppendFrontBackChannelParameters(content);

                // log out
                var responseMessage = await MakeWebRequest(HttpMethod.Post, _oAuthConfigReader.RevocationEndpoint, content, cancellationToken).ConfigureAwait(false);
                _logger.Info($"Logged out: {responseMessage.StatusCode}, {responseMessage.ReasonPhrase}");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Could not log out");
            }
            finally
            {
                PublishConnection(false);
            }
        }

        /// <summary>
        /// 300 s gives 240 s. Lifetimes under 1.25 s truncate to 0, and then the timer is not
        /// armed, so no automatic refresh happens.
        /// </summary>
        private void StartTokenRefreshTimer(double tokenTimeoutInSeconds)
        {
            // Refresh the access token after tokenTimeoutInSeconds is already under way (e.g. wait only about 80%)
            var refreshTimerInSeconds = (int) (tokenTimeoutInSeconds * 0.8);
            if (refreshTimerInSeconds <= 0)
            {
                return;
            }

            _logger.Debug($"Start token refresh timer: {refreshTimerInSeconds} seconds");
            // Period -1 makes the timer fire once; HandleTokenResponse arms it again after each
            // successful refresh.
            _tokenRefreshTimer.Change(refreshTimerInSeconds * 1000, -1);
        }

        private void StopTokenRefreshTimer()
        {
            // Disarms the timer; a callback already queued still runs and then waits for the
            // semaphore.
            _tokenRefreshTimer.Change(-1, -1);
        }

        /// <summary>
        /// A new client is created per request and disposed after SendAsync. The default completion
        /// option buffers the body first, so callers can still read the returned response.
        /// </summary>
        private async Task<HttpResponseMessage> MakeWebRequest(HttpMethod method, string requestUri, string content, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage
            {
                Method = method,
                RequestUri = new Uri(requestUri),
                Content = new StringContent(content, Encoding.Default, "application/x-www-form-urlencoded")
            };
            using var httpClient = _httpClientFactoryService.CreateHttpClient(30, false);
            return await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }

        private static string GetServerBaseUrl(string host, int port)
        {
            // Port 0 means the scheme's default port, so no suffix is added.
            var portSuffix = port == 0 ? "" : $":{port}";
            return $"https://{host}{portSuffix}/";
        }

        #endregion Login helper functions

        #region Timer callback and cancellation handling

        /// <summary>
        /// Signals only and does not wait. If the holder has just disposed the source, the
        /// resulting exception is logged instead of propagating.
        /// </summary>
        private async Task CancelLogin()
        {
            if (_loginCancellationTokenSource == null)
            {
                return;
            }

            try
            {
                await _loginCancellationTokenSource.CancelAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        private void DisposeCancellationToken()
        {
            if (_loginCancellationTokenSource == null)
            {
                return;
            }

            try
            {
                _loginCancellationTokenSource.Dispose();
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
            finally
            {
                // Nulled even when Dispose throws, so CancelLogin never touches a disposed source
                // after this.
                _loginCancellationTokenSource = null;
            }
        }

        #endregion Timer callback and cancellation handling

        #region Retry handling

        /// <summary>
        /// Polly passes attempts from 1, so the delays are 1 s, 2 s, 4 s, 8 s, 16 s and 32 s, then
        /// a constant 45 s from attempt 7. All 60 retries add up to about 63 s + 54 × 45 s, roughly
        /// 41 minutes.
        /// </summary>
        private TimeSpan SleepDurationReadOAuthConfig(int attempt)
        {
            var retryDelay = TimeSpan.FromMilliseconds(Math.Min(Math.Pow(2, attempt) * 500, 45000)); // 500ms, 1s, 2s, 4s…45s
            var jitter = TimeSpan.FromMilliseconds(new Random().Next(0, 100)); // Jitter from 0 to 100ms
            return retryDelay + jitter;
        }

        /// <summary>
        /// From attempt 1 the delays are 0.4 s, 0.8 s, 1.6 s, … 25.6 s (50.8 s in total), then 45 s
        /// from attempt 8. All 60 retries sum to about 50.8 s + 53 × 45 s, roughly 40 minutes.
        /// </summary>
        private TimeSpan SleepDurationTokenRefresh(int attempt)
        {
            var retryDelay = TimeSpan.FromMilliseconds(Math.Min(Math.Pow(2, attempt) * 200, 45000)); // 200ms, 0,4s, 0,8s, 1,6s, 3,2s,… 45s
            var jitter = TimeSpan.FromMilliseconds(new Random().Next(0, 100));                       // Jitter from 0 to 100ms
            return retryDelay + jitter;
        }

        #endregion Retry handling

        #region Callbacks

        /// <summary>
        /// Runs on a timer thread and hands the work to a task. Taking the semaphore cancels any
        /// running operation first, including a browser login still waiting for its callback. Every
        /// result is pushed to RefreshedExpiredToken; a failed refresh leaves the timer disarmed.
        /// </summary>
        private void TokenRefreshTimerCallback(object state)
        {
            // fire & forget, no need to wait
            _ = Task.Run(async () =>
            {
                await CancelLogin().ConfigureAwait(false);
                await _loginSemaphore.WaitAsync().ConfigureAwait(false);
                DisposeCancellationToken();
                _loginCancellationTokenSource = new CancellationTokenSource();
                try
                {
                    _logger.Debug("Timeout -> refresh token");
                    var result = await OAuthTokenRefreshAsync(_loginCancellationTokenSource.Token);
                    if (result == ConnectionStateCode.Ok)
                    {
                        _logger.Debug($"Timeout -> refresh token result: {result}");
                    }
                    else
                    {
                        _logger.Warn($"Timeout -> refresh token result: {result}");
                    }
                    _refreshedExpiredToken.OnNext(result);
                }
                catch (TaskCanceledException ex)
                {
                    _logger.Debug(ex.Message);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
                finally
                {
                    DisposeCancellationToken();
                    _loginSemaphore.Release();
                }
            });
        }

        #endregion Callbacks

        private void CacheConnectionSettings(ConnectionSettings connectionSettings)
        {
            _connectionSettings = connectionSettings;
        }

        /// <summary>
        /// The full reset used by a failed browser login and by LogoutAsync with deleteToken:
        /// settings, OAuth configuration and cached session are all dropped.
        /// </summary>
        private void ClearConnectionSettings()
        {
            _connectionSettings = null;
            _oAuthConfigReader.Clear();
            DeleteToken();
        }

        /// <summary>
        /// Returns null without touching the session when no settings are cached. Otherwise it
        /// writes the refresh token and host to the session, stores it to disk and returns a new
        /// copy. The copy keeps the password and adds the gRPC endpoint and both tokens.
        /// </summary>
        private ConnectionSettings UpdateConnectionSettings(string accessToken, string refreshToken)
        {
            if (_connectionSettings == null)
            {
                return null;
            }

            if (_oAuthSession != null)
            {
                _oAuthSession.RefreshToken = refreshToken;
                _oAuthSession.NetworkHost = _connectionSettings.NetworkHost;
            }
            else
            {
                _oAuthSession = new OAuthSession(_connectionSettings.NetworkHost, refreshToken, GetCacheTokenFileFullPath());
            }

            _oAuthSession.Store();

            LoginId = _connectionSettings.LoginId;
            _connectionId = _connectionSettings.ConnectionId;
            return new ConnectionSettings(_connectionId, _connectionSettings.NetworkHost)
            {
                LoginId = _connectionSettings.LoginId,
                WebPort = _connectionSettings.WebPort,
                Password = _connectionSettings.Password,
                GrpcEndpointUrl = _oAuthConfigReader.GrpcEndpointUrl,
                AccessToken = accessToken,
                RefreshToken = refreshToken
            };
        }

        /// <summary>
        /// Publish the connection.
        /// </summary>
        /// <param name="isConnected"></param>
        /// <param name="settings"></param>
        private void PublishConnection(bool isConnected, ConnectionSettings settings = null)
        {
            // Skips only when both the flag and the settings reference are unchanged. While
            // settings are cached, PublishConnection(false) with its default null argument is
            // never reference-equal and so emits again on each call.
            if (isConnected == _isConnected && ReferenceEquals(settings, _connectionSettings))
            {
                return;
            }

            // The timestamp is kept only while connected and is reset to null on disconnect.
            ConnectionTimestamp = isConnected ? DateTime.Now : null;
            _logger.Debug($"Connected: {isConnected}");
            _isConnected = isConnected;
            _connectionChangedSubject.OnNext(new OAuthConnection(isConnected, settings));
        }

        /// <summary>
        /// Factory for the OidcClient; the options argument is ignored and the same creation call
        /// as MakeWebRequest is used.
        /// </summary>
        private HttpClient GetHttpClient(OidcClientOptions arg)
        {
            return _httpClientFactoryService.CreateHttpClient(30, false);
        }

        private string GetCacheTokenFileFullPath()
        {
            // For agent name "svc" the file is "oauth_token_svc" in the settings folder, and
            // without one it is "oauth_token"; the path is computed once and reused.
            _cacheTokenFullPath ??= Path.Combine(CommonUtils.GetSettingsPath(), string.IsNullOrEmpty(_agentName) ? "oauth_token" : "oauth_token" + "_" + _agentName);

            return _cacheTokenFullPath;
        }
    }
}
