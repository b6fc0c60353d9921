/*
 * Adds a fresh B3 trace ID and span ID header to every outgoing gRPC client call and logs how busy
 * the client is. Each of the four call kinds runs AddTraceHeaders, then TrackStart, then the real
 * call. The returned call is wrapped so that the shared active-request counter is decremented when
 * the call ends. Static counters shared by every instance track active calls, the peak in the
 * current window and the calls started in the current ten-second window. ComputeRate turns these
 * into a per-second rate and resets them when a window ends.
 */
using NLog;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using LoggerFactor = SolvaRia.Utils.Utils.NLogConfigurator;

using Grpc.Core;
using Grpc.Core.Interceptors;

namespace CYTEREN.Domain.Services.Common;
public class TraceIdInterceptor : Interceptor
{
    private static readonly NLog.Logger Logger = LoggerFactor.GetLogger4CurrentClass();

    // Rate tracking for traffic pattern analysis (server sizing, etc.)
    private static int _activeRequests = 0;
    /// <summary>
    /// Highest active count seen in the current window; ComputeRate resets it together with the
    /// window.
    /// </summary>
    private static int _peakActiveRequests = 0;
    /// <summary>
    /// Calls started since the current window began.
    /// </summary>
    private static long _windowRequestCount = 0;
    /// <summary>
    /// Stopwatch ticks at the start of the current window; the first window begins when the type is
    /// loaded.
    /// </summary>
    private static long _windowStartTicks = Stopwatch.GetTimestamp();
    private const double RateWindowSeconds = 10.0;
    /// <summary>
    /// Above these limits a call start is also logged at Debug level with a suggested server
    /// setting.
    /// </summary>
    private const int MaxConcurrentRequestsThreshold = 1000;
    private const double MaxRequestsPerSecondThreshold = 10000.0;

    /// <summary>
    /// The decrement runs as a continuation of the response task, so it happens on success, fault
    /// or cancellation. GetResult then passes the result on or rethrows the failure to the caller.
    /// </summary>
    public override AsyncUnaryCall<TResponse> AsyncUnaryCall<TRequest, TResponse>(
        TRequest request,
        ClientInterceptorContext<TRequest, TResponse> context,
        AsyncUnaryCallContinuation<TRequest, TResponse> continuation)
    {
        var (newContext, traceId) = AddTraceHeaders(context);
        string methodName = context.Method.FullName;

        TrackStart(methodName, traceId);

        var call = continuation(request, newContext);

        return new AsyncUnaryCall<TResponse>(
            call.ResponseAsync.ContinueWith(t =>
            {
                int active = Interlocked.Decrement(ref _activeRequests);
                Logger.Trace($"{methodName} {traceId} done | active={active}");
                return t.GetAwaiter().GetResult();
            }, default, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default),
            call.ResponseHeadersAsync,
            call.GetStatus,
            call.GetTrailers,
            call.Dispose);
    }

    /// <summary>
    /// Streaming calls have no single completion task, so the active count is decremented in the
    /// dispose delegate, that is, when the caller disposes the call.
    /// </summary>
    public override AsyncServerStreamingCall<TResponse> AsyncServerStreamingCall<TRequest, TResponse>(
        TRequest request,
        ClientInterceptorContext<TRequest, TResponse> context,
        AsyncServerStreamingCallContinuation<TRequest, TResponse> continuation)
    {
        var (newContext, traceId) = AddTraceHeaders(context);
        string methodName = context.Method.FullName;

        TrackStart(methodName, traceId);

        var call = continuation(request, newContext);

        return new AsyncServerStreamingCall<TResponse>(
            call.ResponseStream,
            call.ResponseHeadersAsync,
            call.GetStatus,
            call.GetTrailers,
            () =>
            {
                int active = Interlocked.Decrement(ref _activeRequests);
                Logger.Trace($"{methodName} {traceId} done | active={active}");
                call.Dispose();
            });
    }

    /// <summary>
    /// Uses the same decrement-on-dispose wrapping as the server-streaming case.
    /// </summary>
    public override AsyncClientStreamingCall<TRequest, TResponse> AsyncClientStreamingCall<TRequest, TResponse>(
        ClientInterceptorContext<TRequest, TResponse> context,
        AsyncClientStreamingCallContinuation<TRequest, TResponse> continuation)
    {
        var (newContext, traceId) = AddTraceHeaders(context);
        string methodName = context.Method.FullName;

        TrackStart(methodName, traceId);

        var call = continuation(newContext);

        return new AsyncClientStreamingCall<TRequest, TResponse>(
            call.RequestStream,
            call.ResponseAsync,
            call.ResponseHeadersAsync,
            call.GetStatus,
            call.GetTrailers,
            () =>
            {
                int active = Interlocked.Decrement(ref _activeRequests);
                Logger.Trace($"{methodName} {traceId} done | active={active}");
                call.Dispose();
            });
    }

    /// <summary>
    /// Uses the same decrement-on-dispose wrapping as the server-streaming case.
    /// </summary>
    public override AsyncDuplexStreamingCall<TRequest, TResponse> AsyncDuplexStreamingCall<TRequest, TResponse>(
        ClientInterceptorContext<TRequest, TResponse> context,
        AsyncDuplexStreamingCallContinuation<TRequest, TResponse> continuation)
    {
        var (newContext, traceId) = AddTraceHeaders(context);
        string methodName = context.Method.FullName;

        TrackStart(methodName, traceId);

        var call = continuation(newContext);

        return new AsyncDuplexStreamingCall<TRequest, TResponse>(
            call.RequestStream,
            call.ResponseStream,
            call.ResponseHeadersAsync,
            call.GetStatus,
            call.GetTrailers,
            () =>
            {
                int active = Interlocked.Decrement(ref _activeRequests);
                Logger.Trace($"{methodName} {traceId} done | active={active}");
                call.Dispose();
            });
    }

    /// <summary>
    /// X-B3-TraceId is a GUID written as 32 hex digits without dashes, and X-B3-SpanId is its first
    /// 16 digits. The trace ID is returned as well, for the start and done log lines.
    /// </summary>
    private static (ClientInterceptorContext<TRequest, TResponse> Context, string TraceId) AddTraceHeaders<TRequest, TResponse>(
        ClientInterceptorContext<TRequest, TResponse> context)
        where TRequest : class
        where TResponse : class
    {
        // The caller's headers are copied, so a Metadata reused for several calls never collects
        // the trace IDs of earlier ones.
        var headers = new Metadata();
        // A call without headers starts from an empty list.
        foreach (var entry in context.Options.Headers ?? [])
        {
            headers.Add(entry);
        }
        string traceId = Guid.NewGuid().ToString("N");
        headers.Add(new Metadata.Entry("X-B3-TraceId", traceId));
        headers.Add(new Metadata.Entry("X-B3-SpanId", traceId[..16]));

        var newOptions = context.Options.WithHeaders(headers);
        return (new ClientInterceptorContext<TRequest, TResponse>(context.Method, context.Host, newOptions), traceId);
    }

    /// <summary>
    /// Counts the call as active and as part of the window, raises the peak, then logs the call and
    /// checks both thresholds.
    /// </summary>
    private static void TrackStart(string methodName, string traceId)
    {
        int active = Interlocked.Increment(ref _activeRequests);
        Interlocked.Increment(ref _windowRequestCount);

        // Track peak concurrency
        int prev;
        // Compare-and-swap loop: it ends once the stored peak is at least active or this thread
        // has written active. A failed swap means another thread changed the peak, so the value is
        // read again.
        do
        {
            prev = Volatile.Read(ref _peakActiveRequests);
        } while (active > prev && Interlocked.CompareExchange(ref _peakActiveRequests, active, prev) != prev);

        double rate = ComputeRate();
        Logger.Trace($"{methodName} {traceId} start | active={active} rate={rate:F1}/s");

        if (active > MaxConcurrentRequestsThreshold)
        {
            Logger.Debug($"High concurrent gRPC requests: active={active} threshold={MaxConcurrentRequestsThreshold} method={methodName} | hint: max-burst>={active}");
        }
        if (rate > MaxRequestsPerSecondThreshold)
        {
            Logger.Debug($"High gRPC request rate: {rate:F1}/s threshold={MaxRequestsPerSecondThreshold} | hint: refresh-rate-per-second>={(int)Math.Ceiling(rate)}");
        }
    }

    /// <summary>
    /// Returns the current requests-per-second rate and resets the window when the window has elapsed.
    /// </summary>
    private static double ComputeRate()
    {
        long now = Stopwatch.GetTimestamp();
        long windowStart = Interlocked.Read(ref _windowStartTicks);
        // Tick difference divided by Stopwatch.Frequency gives seconds.
        double elapsed = (double)(now - windowStart) / Stopwatch.Frequency;

        if (elapsed >= RateWindowSeconds)
        {
            // Try to win the window reset
            if (Interlocked.CompareExchange(ref _windowStartTicks, now, windowStart) == windowStart)
            {
                long windowCount = Interlocked.Exchange(ref _windowRequestCount, 0);
                int peak = Interlocked.Exchange(ref _peakActiveRequests, 0);
                // Example: 25,000 calls over 10.0 s give 2,500/s, reported as
                // refresh-rate-per-second>=2500.
                double rate = windowCount / elapsed;
                Logger.Trace($"gRPC traffic window ({elapsed:F1}s): rate={rate:F1}/s peak-concurrent={peak} | suggested server params: refresh-rate-per-second>={(int)Math.Ceiling(rate)} max-burst>={peak}");
                return rate;
            }
            // Another thread won, read the values it just set
            windowStart = Interlocked.Read(ref _windowStartTicks);
            elapsed = (double)(now - windowStart) / Stopwatch.Frequency;
        }

        long count = Interlocked.Read(ref _windowRequestCount);
        // The guard avoids dividing by zero; after another thread's reset, the count covers only
        // the new, short window.
        return elapsed > 0 ? count / elapsed : 0;
    }
}
