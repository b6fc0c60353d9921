/*
 * Keeps a TService gRPC client in step with the shared connection service by building, activating
 * and tearing it down as the call invoker and permission change. The constructor merges both
 * streams into a throttled, de-duplicated status sequence and handles each status in turn through
 * Concat. When the client is already initialized and an invoker is present, only activation is
 * tried; in every other case the client is torn down, released and rebuilt. Every state change
 * goes through SetConnectionStatus, which updates the state field, IsConnectedChanged and the
 * connection service together. Subclasses use ExecuteWithRetryAsync for single calls and
 * SubscribeEvents for long-running streams, and teardown cancels and awaits those streams before
 * CompleteTeardownAsync.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Grpc.Core;
using Polly;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Connection.Models;
using CYTEREN.Domain.Utils;
using Splat;

namespace CYTEREN.Domain.Services.Common;

/// <summary>
/// TService is created by reflection from a CallInvoker, so it needs a public constructor that
/// takes one.
/// </summary>
public abstract class OneHubService<TService> : AsyncQueue<Func<Task>> where TService : ClientBase<TService>
{
    private readonly IOneHubConnectionService _oneHubConnectionService;
    protected readonly NLog.Logger Logger = NLogConfigurator.GetLogger4CurrentClass(typeof(TService));
    /// <summary>
    /// With a buffer of one, a late subscriber to IsConnectedChanged receives the latest state at
    /// once; before the first SetConnectionStatus it receives nothing.
    /// </summary>
    private readonly ReplaySubject<bool> _isConnectedChangedSubject = new(1);

    private bool _disposed;
    /// <summary>
    /// Only ExecuteLockedAsync takes this semaphore; the status handling does not.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1, 1);
    /// <summary>
    /// Each running stream task with the source that cancels it; read and changed only under
    /// _subscriptionLock.
    /// </summary>
    private readonly List<(Task Task, CancellationTokenSource Cts)> _activeSubscriptions = [];
    private readonly Lock _subscriptionLock = new();

    private readonly AsyncPolicy _retryPolicy;
    private OneHubServiceConnectionState _connectionState;
    private IDisposable? _grpcStatusSubscription;

    protected TService Service { get; private set; }
    protected CancellationToken ConnectionToken => _oneHubConnectionService.ConnectionToken;
    public IObservable<bool> IsConnectedChanged => _isConnectedChangedSubject.AsObservable();
    /// <summary>
    /// Set from the result of each handled status and cleared by the base CompleteTeardownAsync.
    /// </summary>
    public bool IsConnected { get; private set; }

    protected OneHubService(IOneHubConnectionService? oneHubConnectionService = null)
        : base(50)
    {
        _oneHubConnectionService = ValidateUtils.EnsureService(oneHubConnectionService);

        // Only Unavailable and DeadlineExceeded are retried, up to three times, with delays from
        // CalculateSleepDuration; any other failure reaches the catch blocks of
        // ExecuteWithRetryAsync at once.
        _retryPolicy = Policy
            .Handle<RpcException>(ex =>
                ex.StatusCode is StatusCode.Unavailable or StatusCode.DeadlineExceeded
            )
            .WaitAndRetryAsync(
                3,
                CalculateSleepDuration,
                (ex, timespan, retryCount, _) =>
                {
                    Logger.Debug($"Retry {retryCount} after {timespan.TotalSeconds}s due to {ex.Message}");
                });

        // CombineLatest emits only once GrpcInvokerChanged has produced a value; StartWith(false)
        // lets that happen before any permission value arrives. DistinctUntilChanged drops a
        // status equal to the previous one, and Concat runs the async handlers one after another,
        // so a teardown never overlaps an activation.
        _grpcStatusSubscription = _oneHubConnectionService.GrpcInvokerChanged
            .CombineLatest(
                _oneHubConnectionService.HasGrpcPermission
                    .StartWith(false)
            )
            // Handle changes of gRPC invoker and permission as one event to prevent race conditions
            .Throttle(TimeSpan.FromMilliseconds(250))
            .Select(tuple => new GrpcStatus(tuple.Item1, tuple.Item2))
            .DistinctUntilChanged()
            .Select(grpcStatus => Observable.FromAsync(() => HandleGrpcStatusAsync(grpcStatus)))
            .Concat()
            .Subscribe(isConnected => { IsConnected = isConnected; });
    }

    /// <summary>
    /// Only the Initialized state takes the short path. A status without permission leaves the
    /// client built but not activated, so a later grant with the same invoker just activates it.
    /// From Connected, Failed or Disconnected, every new status rebuilds the client.
    /// </summary>
    private async Task<bool> HandleGrpcStatusAsync(GrpcStatus grpcStatus)
    {
        if (_connectionState == OneHubServiceConnectionState.Initialized && grpcStatus.CallInvoker != null)
            return await TryActivateServiceAsync(grpcStatus.HasPermission);
        return await ReinitializeServiceAsync(grpcStatus);
    }

    private async Task<bool> ReinitializeServiceAsync(GrpcStatus grpcStatus)
    {
        // Completely re-initializing the service when gRPC state changes to ensure we have a fresh service instance
        Logger.Trace("Reinitialize service of " + GetType().Name);
        // Teardown runs first, so streams are cancelled and awaited before the client reference is
        // dropped.
        await TeardownServiceAsync();

        ReleaseServiceInstance();

        // With no invoker, the service stays in the Disconnected state left by teardown and
        // reports false.
        if (grpcStatus.CallInvoker == null)
            return false;

        InitializeServiceInstance(grpcStatus.CallInvoker);

        return await TryActivateServiceAsync(grpcStatus.HasPermission);
    }

    /// <summary>
    /// A service registered in the Splat locator, or null.
    /// </summary>
    protected static T? GetService<T>() => Locator.Current.GetService<T>();

    protected override async Task HandleQueuedObjectAsync(Func<Task> queuedObject)
    {
        await queuedObject();
    }

    /// <summary>
    /// Override to start work once the client exists and permission is granted, for example by
    /// calling SubscribeEvents. An exception marks the service Failed, while an
    /// OperationCanceledException leaves the state unchanged.
    /// </summary>
    protected virtual Task ActivateServiceAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Overrides should call this base method, or IsConnected and the Disconnected state are not
    /// set.
    /// </summary>
    protected virtual Task CompleteTeardownAsync()
    {
        Logger.Trace("Complete teardown of " + GetType().Name);

        IsConnected = false;
        SetConnectionStatus(OneHubServiceConnectionState.Disconnected);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns default(T) when no client exists, on cancellation, on the listed gRPC status codes
    /// and on any non-gRPC exception; any other RpcException is rethrown. Attempts and retry waits
    /// run under ConnectionToken, so a connection change also ends pending retries.
    /// </summary>
    protected async Task<T?> ExecuteWithRetryAsync<T>(Func<TService, CancellationToken, Task<T>> action)
    {
        Logger.Trace("Execute of action of " + GetType().Name);

        try
        {
            return Service == null
                ? default(T)
                : await _retryPolicy.ExecuteAsync(cancelToken =>
                {
                    // Service is checked again for each attempt, because a reinitialization can
                    // clear it between retries.
                    return Service != null
                        ? action(Service, cancelToken)
                        : Task.FromResult(default(T)!);
                }, ConnectionToken);
        }
        catch (OperationCanceledException)
        {
            Logger.Trace("Execute of action with retry of " + GetType().Name + " cancelled by client");
            return default(T);
        }
        catch (RpcException rpcEx)
        {
            switch (rpcEx.StatusCode)
            {
                // Cancelled is absorbed only when it wraps an OperationCanceledException; a plain
                // Cancelled status reaches default and is rethrown.
                case StatusCode.Cancelled when rpcEx.Status.DebugException is OperationCanceledException:
                case StatusCode.Unknown:
                case StatusCode.DeadlineExceeded:
                case StatusCode.ResourceExhausted:
                case StatusCode.Unimplemented:
                case StatusCode.Unavailable:
                case StatusCode.Unauthenticated:
                    Logger.Debug(rpcEx.Message + " thrown by " + GetType().Name);
                    break;
                default:
                    throw;
            }

            return default(T);
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
            return default(T);
        }
    }

    /// <summary>
    /// Starts the handler on the thread pool with a token linked to ConnectionToken and records the
    /// task, so teardown can cancel and await it. The method returns before the stream has started.
    /// </summary>
    protected void SubscribeEvents(Func<TService, CancellationToken, Task> eventHandler)
    {
        CancellationToken cancelToken;
        using (_subscriptionLock.EnterScope())
        {
            var cts = CancellationTokenSource.CreateLinkedTokenSource(ConnectionToken);
            cancelToken = cts.Token;
            // If the token is already cancelled, Task.Run never starts the delegate and the
            // recorded task ends as cancelled.
            var subscriptionTask = Task.Run(
                async () =>
                {
                    Logger.Trace("Subscribe events of " + typeof(TService).Name);

                    try
                    {
                        // Service is read when the task runs, not when SubscribeEvents was called.
                        if (Service == null)
                            return;

                        await eventHandler(Service!, cancelToken);
                    }
                    catch (OperationCanceledException)
                    {
                        // Subscription was intentionally cancelled by the system
                        Logger.Trace("Subscribe events of " + typeof(TService).Name + " cancelled");
                    }
                    catch (RpcException ex)
                    {
                        // A failure that arrives after cancellation was requested comes from
                        // teardown, so it is not reported as a stream failure.
                        if (cancelToken.IsCancellationRequested)
                            return;

                        switch (ex.StatusCode)
                        {
                            case StatusCode.Cancelled:
                                Logger.Trace("Subscribe events of " + typeof(TService).Name + " cancelled");
                                break;
                            case StatusCode.Unimplemented:
                                Logger.Debug(ex.Message + " thrown by " + typeof(TService).Name);
                                break;
                            default:
                                // Any other status is handed to the connection service instead of
                                // being logged here.
                                await _oneHubConnectionService.HandleStreamFailureAsync(ex);
                                return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                },
                cancelToken
            );

            _activeSubscriptions.Add((subscriptionTask, cts)!);
        }
    }

    /// <summary>
    /// The list is copied and emptied under the lock, and each subscription is cancelled and
    /// awaited outside it, so the lock is never held across an await.
    /// </summary>
    private async Task CancelAllSubscriptionsAsync()
    {
        Logger.Trace("Cancel all subscriptions of " + GetType().Name);

        List<(Task Task, CancellationTokenSource Cts)> currentSubscriptions;
        using (_subscriptionLock.EnterScope())
        {
            currentSubscriptions = _activeSubscriptions.ToList();
            _activeSubscriptions.Clear();
        }

        foreach (var sub in currentSubscriptions)
        {
            try
            {
                // Subscriptions are cancelled and awaited one by one, so teardown finishes only
                // after every recorded stream has stopped.
                await sub.Cts.CancelAsync();
                await sub.Task;
            }
            catch
            {
                // Loop can continue running despite failures of single subscriptions
            }
            finally
            {
                sub.Cts.Dispose();
            }
        }
    }

    /// <summary>
    /// Runs a synchronous action under the semaphore, so actions passed through either overload
    /// never overlap.
    /// </summary>
    protected async Task<T> ExecuteLockedAsync<T>(Func<T> action)
    {
        await _semaphore.WaitAsync();
        try
        {
            return action();
        }
        finally
        {
            _semaphore.Release();
        }
    }

    protected async Task ExecuteLockedAsync(Action action)
    {
        await _semaphore.WaitAsync();
        try
        {
            action();
        }
        finally
        {
            _semaphore.Release();
        }
    }

    private void InitializeServiceInstance(CallInvoker callInvoker)
    {
        Logger.Trace("Initialize service instance of " + GetType().Name);

        // Initializing is published before creation. If the constructor throws, Service stays null
        // because it was released just before, and the state becomes Failed.
        SetConnectionStatus(OneHubServiceConnectionState.Initializing);

        try
        {
            Logger.Trace("Create service instance of " + GetType().Name);
            Service = (TService)Activator.CreateInstance(typeof(TService), callInvoker)!;
            SetConnectionStatus(OneHubServiceConnectionState.Initialized);
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Error initializing " + GetType().Name);
            SetConnectionStatus(OneHubServiceConnectionState.Failed);
        }
    }

    private async Task<bool> TryActivateServiceAsync(bool hasGrpcPermission)
    {
        // Without permission the state is left as it is, usually Initialized, which lets a later
        // grant take the short path in HandleGrpcStatusAsync.
        if (!hasGrpcPermission)
        {
            Logger.Trace("Activation skipped – no gRPC permission");
            return false;
        }

        try
        {
            Logger.Trace("Try activate service of " + GetType().Name);
            await ActivateServiceAsync();
            SetConnectionStatus(OneHubServiceConnectionState.Connected);

            return true;
        }
        catch (OperationCanceledException)
        {
            Logger.Trace("Activation of " + GetType().Name + " cancelled");
            return false;
        }
        catch (Exception e)
        {
            Logger.Error(e);
            SetConnectionStatus(OneHubServiceConnectionState.Failed);

            return false;
        }
    }

    private async Task TeardownServiceAsync()
    {
        Logger.Trace("Teardown service of " + GetType().Name);

        SetConnectionStatus(OneHubServiceConnectionState.Disconnecting);

        await CancelAllSubscriptionsAsync();

        await CompleteTeardownAsync();
    }

    private void SetConnectionStatus(OneHubServiceConnectionState connectionState)
    {
        Logger.Trace($"Set connection state of {GetType().Name} to {connectionState}");
        _connectionState = connectionState;
        // Only Connected emits true; every other state, including Initialized, reads as not
        // connected.
        _isConnectedChangedSubject.OnNext(connectionState == OneHubServiceConnectionState.Connected);
        _oneHubConnectionService.SetServiceConnectionState(GetType().Name, connectionState);
    }

    private void ReleaseServiceInstance()
    {
        Service = null!;
    }

    /// <summary>
    /// Polly counts attempt from 1, so the three retries wait 200, 400 and 800 ms, each plus 0 to
    /// 99 ms of jitter.
    /// </summary>
    private TimeSpan CalculateSleepDuration(int attempt)
    {
        const double backoffMs = 100;
        const int maxJitterMs = 100;
        var exponentialDelay = Math.Pow(2, attempt) * backoffMs;
        var jitter = new Random().Next(0, maxJitterMs);
        return TimeSpan.FromMilliseconds(exponentialDelay + jitter);
    }

    /// <summary>
    /// Unlike teardown, disposal does not await the streams: each is cancelled, and its source is
    /// disposed only when its task completes.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (_disposed)
            return;

        if (disposing)
        {
            _grpcStatusSubscription?.Dispose();
            using (_subscriptionLock.EnterScope())
            {
                foreach (var sub in _activeSubscriptions)
                {
                    sub.Cts.Cancel();
                    var cts = sub.Cts;
                    sub.Task.ContinueWith(_ => cts.Dispose(), TaskScheduler.Default);
                }
                _activeSubscriptions.Clear();
            }
            _isConnectedChangedSubject.Dispose();
            _semaphore.Dispose();
        }

        _disposed = true;
        base.Dispose(disposing);
    }
}
