/*
 * Manages one gRPC connection for the lifetime of an authentication session and folds the states
 * of the individual services into one published state. Connection events from the authentication
 * service drive the lifecycle. A connected event builds a channel, probes server readiness with
 * retries and publishes an intercepted CallInvoker. A disconnected event cancels pending work,
 * shuts the channel down and publishes null. Stream failures reported by callers are classified
 * and lead to a long reconnect loop, a disconnect with a login prompt, or a failed state. One
 * semaphore keeps connect, disconnect and recovery from overlapping, and a replaceable
 * CancellationTokenSource lets a disconnect abort probes and retries already in flight.
 */
using Grpc.Core;
using Grpc.Core.Interceptors;
using Grpc.Net.Client;
using NLog;
using Polly;
using Polly.Retry;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.Authentication.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection.Models;
using CYTEREN.Domain.Services.System;
using CYTEREN.Domain.Utils;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
namespace CYTEREN.Domain.Services.Connection;

public class OneHubConnectionService : IOneHubConnectionService
{
    private readonly IAuthenticationService _authenticationService;
    private readonly IHttpClientFactoryService _httpClientFactoryService;
    private readonly IOneHubSystemProbeService _systemProbeService;

    private readonly Logger _logger = NLogConfigurator.GetLogger4CurrentClass();

    /// <summary>
    /// Buffer size 1 makes each of these replay its latest value to late subscribers, whereas the
    /// login subject below is a plain Subject, so only current subscribers see a prompt.
    /// </summary>
    private readonly ReplaySubject<CallInvoker> _grpcInvokerChanged = new(1);
    private readonly ReplaySubject<bool> _hasGrpcPermissionChanged = new(1);
    private readonly ReplaySubject<OneHubServicesConnectionStatus> _servicesConnectionStatusChanged = new(1);
    private readonly Subject<ConnectionStateCode> _loginFormRequiredSubject = new();

    /// <summary>
    /// Keyed by class name; CacheServices seeds every IOneHubService class as Disconnected, and
    /// SetServiceConnectionState can add further keys.
    /// </summary>
    private readonly ConcurrentDictionary<string, OneHubServiceConnectionState> _servicesConnectionStates = new();
    /// <summary>
    /// Held whenever the per-service states, the aggregate field or a status emission change, so
    /// statuses are emitted in the same order as the updates.
    /// </summary>
    private readonly Lock _connectionStateLock = new();
    private OneHubServiceConnectionState _servicesConnectionState;

    // gRPC channel
    private GrpcChannel _channel;

    // Connection variables
    private string _connectionId;
    /// <summary>
    /// Read on request threads through the header handler's lambda while connection events may swap
    /// in a refreshed token, so a live channel sends the new token without being rebuilt.
    /// </summary>
    private volatile string _accessToken;
    private string _baseUrl;

    /// <summary>
    /// RunExclusive waits on this, while HandleStreamFailureAsync only tries it without waiting, so
    /// recovery never overlaps a connect or a disconnect.
    /// </summary>
    private readonly SemaphoreSlim _reconnectLock = new(1, 1);
    /// <summary>
    /// Replaced at the start of each recovery and completed in its finally block.
    /// </summary>
    private TaskCompletionSource _reconnectTcs = new(TaskCreationOptions.RunContinuationsAsynchronously);

    /// <summary>
    /// Serialises only the swap inside ResetConnectionTokenAsync; cancelling the old source happens
    /// after this lock is released.
    /// </summary>
    private readonly SemaphoreSlim _ctsLock= new(1, 1);
    private CancellationTokenSource _cancellationTokenSource = new();
    public IObservable<CallInvoker> GrpcInvokerChanged => _grpcInvokerChanged.AsObservable();
    public IObservable<bool> HasGrpcPermission => _hasGrpcPermissionChanged.AsObservable();
    public IObservable<OneHubServicesConnectionStatus> ServicesConnectionStatusChanged => _servicesConnectionStatusChanged.AsObservable();
    public IObservable<ConnectionStateCode> LoginFormRequiredChanged => _loginFormRequiredSubject.AsObservable();
    /// <summary>
    /// Reads whichever source is current, so a token taken before a reset stays cancelled and must
    /// be read again after reconnecting.
    /// </summary>
    public CancellationToken ConnectionToken => _cancellationTokenSource.Token;

    private readonly AsyncRetryPolicy _probeRetryPolicy;
    private readonly AsyncRetryPolicy _reconnectRetryPolicy;

    public OneHubConnectionService(
        IAuthenticationService authenticationService = null!,
        IHttpClientFactoryService httpClientFactoryService = null!,
        IOneHubSystemProbeService systemProbeService = null!)
    {
        _authenticationService = ValidateUtils.EnsureService(authenticationService);
        _httpClientFactoryService = ValidateUtils.EnsureService(httpClientFactoryService);
        _systemProbeService = ValidateUtils.EnsureService(systemProbeService);

        _probeRetryPolicy = Policy
            .Handle<RpcException>(ShouldRetryServerVersionProbe)
            .WaitAndRetryAsync(
                retryCount: 2,
                sleepDurationProvider: attempt =>
                {
                    // With 2 retries the waits are 200 ms and then 400 ms, each plus 0 to 99 ms
                    // jitter, so at most three probe calls run and the 2000 ms cap is never
                    // reached.
                    var backoff = TimeSpan.FromMilliseconds(Math.Min(Math.Pow(2, attempt) * 100, 2000));
                    var jitter = TimeSpan.FromMilliseconds(Random.Shared.Next(0, 100));
                    return backoff + jitter;
                },
                onRetry: (exception, delay, attempt, _) =>
                {
                    _logger.Warn(
                        $"Server version probe retry {attempt} after {delay.TotalMilliseconds:n0} ms, {exception.Message}");
                });

        // Reconnect policy: long-running until canceled externally (user disconnect, server offline)
        _reconnectRetryPolicy = Policy
            .Handle<RpcException>(ShouldRetryServerVersionProbe)
            .WaitAndRetryAsync(
                retryCount: 120,
                sleepDurationProvider: attempt =>
                {
                    // Exponential backoff with cap, plus jitter
                    var backoff = TimeSpan.FromSeconds(Math.Min(Math.Pow(2, attempt), 30)); // 2s, 4s, 8s, max 30s
                    // The waits are 2, 4, 8 and 16 s, then 30 s from attempt 5 onward, plus 0 to
                    // 249 ms jitter. Over 120 retries that adds up to about 58 minutes unless
                    // ConnectionToken cancels the loop first.
                    var jitter = TimeSpan.FromMilliseconds(Random.Shared.Next(0, 250));
                    return backoff + jitter;
                },
                onRetry: (ex, delay, attempt, _) =>
                {
                    _logger.Warn($"Reconnect retry {attempt} after {delay.TotalSeconds:n1} s, {ex.Message}");
                });

        // Seeded before subscribing, so any connection event handled afterwards works against the
        // full set of known services.
        CacheServices();
        // Switch drops the subscription to an earlier handler when a newer event arrives; that
        // handler's task is not cancelled and still runs, but its completion is ignored.
        _authenticationService.ConnectionChanged
            .Select(oAuthConnection => Observable.FromAsync(() => OnConnectionChangedAsync(oAuthConnection)))
            .Switch()
            .Subscribe();
    }

    /// <summary>
    /// Overwrites only the aggregate state and leaves the per-service dictionary untouched, so the
    /// next SetServiceConnectionState recomputes the state from the dictionary and can replace this
    /// one.
    /// </summary>
    private void SignalFailedConnection(OneHubServiceConnectionState serviceConnectionState, ConnectionStateCode? errorCode = null)
    {
        using (_connectionStateLock.EnterScope())
        {
            _servicesConnectionState = serviceConnectionState;
            _servicesConnectionStatusChanged.OnNext(new OneHubServicesConnectionStatus(_connectionId, serviceConnectionState, errorCode));
        }
    }

    public void SetServiceConnectionState(string serviceName, OneHubServiceConnectionState serviceConnectionState)
    {
        _logger.Trace($"Set service of type {serviceName} connection state to {serviceConnectionState}");
        using (_connectionStateLock.EnterScope())
        {
            _servicesConnectionStates[serviceName] = serviceConnectionState;
            // The calculation reads _servicesConnectionState as the previous state, so it must run
            // before the assignment below. For example, a previous state of Initialized with a mix
            // of Connected and Initialized services stays Initialized, and nothing is emitted.
            var newConnectionState = CalculateServicesConnectionState();
            // Either failed or no changes
            if (newConnectionState == _servicesConnectionState) return;
            _logger.Debug($"New connection state {newConnectionState}");
            _servicesConnectionState = newConnectionState;
            _servicesConnectionStatusChanged.OnNext(new OneHubServicesConnectionStatus(_connectionId, newConnectionState));
        }
    }

    public void UpdateHasGrpcPermission(bool hasGrpcPermission)
    {
        _logger.Debug($"Update hasGrpcPermission to {hasGrpcPermission}");
        _hasGrpcPermissionChanged.OnNext(hasGrpcPermission);
    }

    public bool ServicesConnected()
    {
        return _servicesConnectionState == OneHubServiceConnectionState.Connected;
    }

    public bool ServicesDisconnected()
    {
        return _servicesConnectionState == OneHubServiceConnectionState.Disconnected;
    }

    public async Task HandleStreamFailureAsync(RpcException rpcException)
    {
        // The classification selects the switch branch below and, through
        // ShouldRetryServerVersionProbe, also decides which RpcExceptions the retry policies
        // repeat.
        var failureKind = rpcException.ClassifyFailure();

        // Only one recovery per outage
        if (!await _reconnectLock.WaitAsync(0, ConnectionToken))
        {
            _logger.Trace("Recovery already running; ignoring duplicate trigger.");
            return;
        }

        _logger.Debug($"Recovery triggered for {rpcException.StatusCode} / {rpcException.Message}, failure kind: {failureKind}");

        _reconnectTcs = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        try
        {
            switch (failureKind)
            {
                case RecoveryFailureKind.Retryable:
                    // Cancels probes tied to the broken connection first, so the reconnect loop
                    // below runs on a fresh token that a later disconnect can cancel.
                    await ResetConnectionTokenAsync();
                    await ReconnectAsync();
                    break;
                case RecoveryFailureKind.Auth:
                    // Only Unauthenticated revokes the cached token; other statuses classified as
                    // Auth keep it and only disconnect.
                    if (rpcException.StatusCode == StatusCode.Unauthenticated) await _authenticationService.RevokeAndDeleteCachedTokenAsync();
                    await DisconnectAsync(OneHubServiceConnectionState.Unauthenticated, rpcException.ToConnectionError());
                    _loginFormRequiredSubject.OnNext(rpcException.ToConnectionError());
                    break;
                case RecoveryFailureKind.NonRetryable:
                    // Marks the aggregate as Failed but leaves the channel and the published
                    // invoker in place.
                    SignalFailedConnection(OneHubServiceConnectionState.Failed, rpcException.ToConnectionError());
                    _loginFormRequiredSubject.OnNext(rpcException.ToConnectionError());
                    break;
            }
        }
        catch (RpcException exception)
        {
            // Reached, among other cases, when ReconnectAsync ends with its own Unavailable
            // exception after cancellation or a failed final attempt.
            _logger.Error(exception.Message);
            _loginFormRequiredSubject.OnNext(exception.ToConnectionError());
        }
        catch (Exception ex)
        {
            // Also catches an OperationCanceledException from a retry wait cancelled by a
            // disconnect; it is reported as Cancelled.
            _logger.Error(ex.Message);
            _loginFormRequiredSubject.OnNext(ConnectionStateCode.Cancelled);
        }
        finally
        {
            // The completion source is finished before the lock is released, so it completes
            // before any new recovery can replace it.
            _reconnectTcs.TrySetResult();
            _reconnectLock.Release();
        }
    }

    /// <summary>
    /// Cache oneHubService types for setting states etc.
    /// </summary>
    private void CacheServices()
    {
        // Scans only the executing assembly; IsClass also admits abstract classes, so those get an
        // entry too.
        Assembly.GetExecutingAssembly()
            .GetTypes()
            .Where(type => typeof(IOneHubService).IsAssignableFrom(type) && type.IsClass)
            .ToList()
            .ForEach(type => _servicesConnectionStates.TryAdd(type.Name, OneHubServiceConnectionState.Disconnected));
    }

    /// <summary>
    /// When connection changes, publish a new gRPC invoker or signal failure.
    /// </summary>
    private async Task OnConnectionChangedAsync(OAuthConnection? connection)
    {
        // A connected event without settings matches neither branch, and neither does a null
        // connection, so both are ignored.
        if (connection is { IsConnected: true, Settings: not null })
        {
            var connectionSettings = connection.Settings;
            var freshToken = connectionSettings.AccessToken;
            // A new non-empty token only replaces the field; any live channel picks it up on its
            // next request through the header lambda.
            if (!string.IsNullOrEmpty(freshToken) && freshToken != _accessToken)
            {
                _accessToken = freshToken;
            }

            await RunExclusive(async () =>
            {
                // An existing channel is kept, so a repeated connected event only refreshes the
                // token and does not reconnect.
                if (_channel is null)
                {
                    _logger.Debug("Connect");
                    await ConnectAsync(connectionSettings);
                }
            });
        }
        else if (connection is { IsConnected: false })
        {
            _logger.Debug("Disconnect");
            // Cancel first so a running recovery ends and releases the lock.
            await ResetConnectionTokenAsync();
            // Runs under the shared lock so it cannot interleave with a connect or with the rest
            // of a recovery.
            await RunExclusive(() => DisconnectAsync(OneHubServiceConnectionState.Disconnected));
        }
    }

    private async Task ConnectAsync(ConnectionSettings connectionSettings)
    {
        // Shuts down any leftover channel before the connection fields are replaced.
        await ShutdownChannelAsync();

        // Falls back to port 9092 on NetworkHost when no explicit gRPC endpoint URL is configured.
        _baseUrl = !string.IsNullOrEmpty(connectionSettings.GrpcEndpointUrl)
            ? connectionSettings.GrpcEndpointUrl
            : $"https://{connectionSettings.NetworkHost}:9092";
        _logger.Info("Connect to host " + _baseUrl + " ...");
        _connectionId = connectionSettings.ConnectionId;
        // An empty token from settings makes TryCreateChannel refuse, and the connection is then
        // marked Failed.
        _accessToken = connectionSettings.AccessToken;

        await CreateProbeAndPublishAsync();
    }

    private async Task ReconnectAsync()
    {
        // Not yet connected / config not available
        if (string.IsNullOrEmpty(_baseUrl)) return;

        // CreateProbeAndPublishAsync swallows its own exceptions and returns false, so the
        // Unavailable thrown below is what feeds this loop; it repeats only while that exception
        // classifies as retryable. Cancelling ConnectionToken during a wait throws
        // OperationCanceledException out of ExecuteAsync.
        var connected = await _reconnectRetryPolicy.ExecuteAsync(async retryToken =>
        {
            retryToken.ThrowIfCancellationRequested();

            // Make sure we don't keep old channel alive
            await ShutdownChannelAsync();

            _logger.Info("Reconnect to host " + _baseUrl + " ...");

            // A disconnect that arrives between attempts makes the loop return false instead of
            // probing again, and the check after the loop turns that into an exception.
            if (ConnectionToken.IsCancellationRequested) return false; // stop retrying

            var channelReady = await CreateProbeAndPublishAsync().ConfigureAwait(false);
            if (channelReady) return true;

            _logger.Warn("Reconnect attempt did not complete successfully; will retry.");
            throw new RpcException(new Status(StatusCode.Unavailable, "Server is not ready yet."));
        }, ConnectionToken).ConfigureAwait(false);

        if (!connected) throw new RpcException(new Status(StatusCode.Unavailable, "Server is not ready yet."));
    }

    /// <summary>
    /// Creates <see cref="GrpcChannel"/> and probes version; yields true only when probe succeeds.
    /// </summary>
    private async Task<bool> CreateProbeAndPublishAsync()
    {
        // The out argument writes _channel directly, so a refusal also leaves the field null.
        if (!TryCreateChannel(out _channel) || _channel is null)
        {
            SignalFailedConnection(OneHubServiceConnectionState.Failed);
            return false;
        }

        try
        {
            // The probe runs through the same intercepted invoker that is published, so the
            // published invoker has already been tested.
            var grpcInvoker = _channel.Intercept(new TraceIdInterceptor());

            // Inner retry for the "almost there" probe phase
            var ok = await _probeRetryPolicy.ExecuteAsync(async retryToken =>
            {
                retryToken.ThrowIfCancellationRequested();
                // The retry token passed in by Polly is the ConnectionToken supplied to
                // ExecuteAsync, so a disconnect aborts the probe call itself.
                var ready = await _systemProbeService.IsServerReadyAsync(grpcInvoker, retryToken).ConfigureAwait(false);
                if (!ready) throw new RpcException(new Status(StatusCode.Unavailable, "Server is not ready yet."));
                return true;
            }, ConnectionToken).ConfigureAwait(false);

            if (!ok)
            {
                _logger.Warn("Server probe failed; not publishing invoker.");
                SignalFailedConnection(OneHubServiceConnectionState.Failed);
                return false;
            }

            _logger.Info("Server probe succeeded; publish invoker.");
            PublishGrpcInvoker(grpcInvoker);
            return true;
        }
        catch (OperationCanceledException) when (ConnectionToken.IsCancellationRequested)
        {
            // OperationCanceledException is swallowed quietly only when the connection token
            // caused it; other cancellations fall through to the general handler and mark the
            // connection Failed.
            _logger.Trace("Server probe cancelled.");
            return false;
        }
        catch (RpcException ex)
        {
            _logger.Warn("Server probe failed; not publishing invoker. " + ex.Message);
            // Revoking the cached token on Unauthenticated means the next login cannot reuse
            // credentials the server has rejected.
            if (ex.StatusCode == StatusCode.Unauthenticated) await _authenticationService.RevokeAndDeleteCachedTokenAsync();
            // The status code is mapped to a service state, so an authentication failure surfaces
            // as that state rather than a plain Failed.
            SignalFailedConnection(ex.StatusCode.ToOneHubServiceConnectionState(), ex.ToConnectionError());
            return false;
        }
        catch (Exception ex)
        {
            _logger.Error("Server probe failed; not publishing invoker. " + ex.Message);
            SignalFailedConnection(OneHubServiceConnectionState.Failed);
            return false;
        }
    }

    private static bool ShouldRetryServerVersionProbe(RpcException ex)
    {
        // Both retry policies share this filter, so any RpcException not classified as Retryable
        // ends the retries at once.
        return ex.ClassifyFailure() == RecoveryFailureKind.Retryable;
    }

    private async Task DisconnectAsync(OneHubServiceConnectionState nextState, ConnectionStateCode? errorCode = null)
    {
        if (!string.IsNullOrEmpty(_baseUrl))
        {
            _logger.Info("Disconnect from host " + _baseUrl);
        }

        // Cancelling first stops probes and retries still running, before the fields they read are
        // cleared and their channel is shut down.
        await ResetConnectionTokenAsync();

        // The connection id is cleared before the states are reset, so the emitted status carries
        // an empty id.
        DiscardPreviousConnection();

        await ShutdownChannelAsync();

        // Subscribers see the new status before the null invoker published on the next line.
        ResetServiceConnectionStates(nextState, errorCode);

        PublishGrpcInvoker(null);
    }

    private void ResetServiceConnectionStates(OneHubServiceConnectionState nextState, ConnectionStateCode? errorCode = null)
    {
        using (_connectionStateLock.EnterScope())
        {
            foreach (var key in _servicesConnectionStates.Keys)
            {
                // Every service, known or added later, is forced to the same state so the
                // aggregate and the dictionary agree again.
                _servicesConnectionStates[key] = nextState;
            }

            _servicesConnectionState = nextState;
            _servicesConnectionStatusChanged.OnNext(new OneHubServicesConnectionStatus(_connectionId, nextState, errorCode));
        }
    }

    /// <summary>
    /// Create a gRPC channel.
    /// </summary>
    private bool TryCreateChannel(out GrpcChannel? grpcChannel)
    {
        grpcChannel = null;
        // Requires both a URL and a token, so after DiscardPreviousConnection no channel can be
        // built until the next ConnectAsync.
        if (string.IsNullOrEmpty(_baseUrl) || string.IsNullOrEmpty(_accessToken)) return false;
        _logger.Info("Create gRPC channel from base url " + _baseUrl);

        // Authentication handlers
        var grpcHttpHeaderHandler = new GrpcHttpHeaderHandler(() => _accessToken);
        // The HttpClient comes from the factory with the header handler attached, so every call
        // carries the current token.
        grpcChannel = GrpcChannel.ForAddress(_baseUrl, new GrpcChannelOptions
        {
            HttpClient = _httpClientFactoryService.CreateHttpClient(grpcHttpHeaderHandler)
        });
        return true;
    }

    /// <summary>
    /// Shut down a gRPC channel.
    /// </summary>
    private async Task ShutdownChannelAsync()
    {
        // Makes the method safe to call repeatedly; ConnectAsync, ReconnectAsync and
        // DisconnectAsync all call it first.
        if (_channel is null) return;

        _logger.Info("Shutdown channel of host " + _baseUrl + " ...");
        try
        {
            await _channel.ShutdownAsync();
        }
        catch (Exception ex)
        {
            _logger.Warn(ex, "Error during shutdown of the old gRPC channel.");
        }
        finally
        {
            // Cleared even when shutdown throws, so the next connect never reuses a half-closed
            // channel.
            _channel = null;
        }
    }

    private void PublishGrpcInvoker(CallInvoker? grpcInvoker)
    {
        _grpcInvokerChanged.OnNext(grpcInvoker);
    }

    /// <summary>
    /// Run a function exclusively.
    /// </summary>
    private async Task RunExclusive(Func<Task> action)
    {
        // Waits without a timeout or token; the disconnect path cancels ConnectionToken first so a
        // running recovery finishes and releases the lock.
        await _reconnectLock.WaitAsync();
        try
        {
            await action.Invoke();
        }
        finally
        {
            _reconnectLock.Release();
        }
    }

    /// <summary>
    /// Cancel existing cancellation token, create a new one.
    /// </summary>
    private async Task ResetConnectionTokenAsync()
    {
        await _ctsLock.WaitAsync();
        CancellationTokenSource oldCts;
        try
        {
            // Swap in a new CTS
            oldCts = _cancellationTokenSource;
            // New callers get the fresh token as soon as the swap is done, before the old source
            // is cancelled.
            _cancellationTokenSource = new CancellationTokenSource();
        }
        finally
        {
            _ctsLock.Release();
        }

        try
        {
            // Cancel the old one so in-flight operations using ConnectionToken will observe cancellation
            await oldCts.CancelAsync();
        }
        catch (ObjectDisposedException)
        {
            _logger.Trace("Cannot cancel cancellation token, it's already disposed");
        }
        finally
        {
            // Disposed right after cancelling; code still holding the old token keeps seeing it as
            // cancelled.
            oldCts.Dispose();
        }
    }

    /// <summary>
    /// Discards the previous connection.
    /// </summary>
    private void DiscardPreviousConnection()
    {
        // Clears the URL so ReconnectAsync returns early, and clears the token so TryCreateChannel
        // refuses until the next ConnectAsync.
        _connectionId = string.Empty;
        _accessToken = string.Empty;
        _baseUrl = string.Empty;
    }
    
    /// <summary>
    /// Precedence ruled connection state.
    /// </summary>
    /// <returns></returns>
    private OneHubServiceConnectionState CalculateServicesConnectionState()
    {
        // Precedence runs Unauthenticated, then Failed, then Disconnecting; after that the result
        // depends on the previous aggregate. When the dictionary is empty, every All check is
        // true, so the result is Disconnected from Disconnecting or Initialized and Connected
        // otherwise.
        var states = _servicesConnectionStates.Values;

        if (states.Any(s => s == OneHubServiceConnectionState.Unauthenticated)) return OneHubServiceConnectionState.Unauthenticated;

        if (states.Any(s => s == OneHubServiceConnectionState.Failed)) return OneHubServiceConnectionState.Failed;

        if (states.Any(s => s == OneHubServiceConnectionState.Disconnecting)) return OneHubServiceConnectionState.Disconnecting;

        // Leaving Disconnecting needs a uniform set of states. For example, Connected plus
        // Disconnected stays Disconnecting until all services agree.
        if (_servicesConnectionState == OneHubServiceConnectionState.Disconnecting)
        {
            if (states.All(s => s == OneHubServiceConnectionState.Disconnected)) return OneHubServiceConnectionState.Disconnected;
            if (states.All(s => s == OneHubServiceConnectionState.Connected)) return OneHubServiceConnectionState.Connected;
            if (states.All(s => s == OneHubServiceConnectionState.Initialized)) return OneHubServiceConnectionState.Initialized;
            return _servicesConnectionState;
        }

        // Initialized moves only to all Disconnected or all Connected; a uniform Initialized set
        // or a mix keeps it where it is.
        if (_servicesConnectionState == OneHubServiceConnectionState.Initialized)
        {
            if (states.All(s => s == OneHubServiceConnectionState.Disconnected)) return OneHubServiceConnectionState.Disconnected;
            if (states.All(s => s == OneHubServiceConnectionState.Connected)) return OneHubServiceConnectionState.Connected;
            return _servicesConnectionState;
        }

        // From here all or some states are Connected or Initialized
        if (states.All(s => s == OneHubServiceConnectionState.Connected)) return OneHubServiceConnectionState.Connected;

        if (states.All(s => s == OneHubServiceConnectionState.Initialized)) return OneHubServiceConnectionState.Initialized;

        if (states.All(s => s == OneHubServiceConnectionState.Disconnected)) return OneHubServiceConnectionState.Disconnected;

        // Any other mix, such as two Connected and one Disconnected after a previous Connected,
        // counts as Initializing.
        return OneHubServiceConnectionState.Initializing;
    }
}
