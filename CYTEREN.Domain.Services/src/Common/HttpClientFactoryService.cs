/*
 * Creates HttpClient instances that validate server certificates through the injected service and
 * send a cached User-Agent header. One overload uses a plain HttpClientHandler; the other puts a
 * tuned SocketsHttpHandler beneath a caller-supplied delegating handler and defaults to HTTP/2.
 * Enabling logging wraps either chain in a LoggingHttpMessageHandler as the outermost handler.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using NLog;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Utils;
using CYTEREN.Utils;

namespace CYTEREN.Domain.Services.Common;

public class HttpClientFactoryService : IHttpClientFactoryService
{
    private readonly Logger _logger = NLogConfigurator.GetLogger4CurrentClass();
    private readonly ICertificateValidationService _certificateValidationService;
    /// <summary>
    /// Shared by all instances; it stays null until the first read of UserAgent fills it.
    /// </summary>
    private static string? _userAgent;

    public HttpClientFactoryService(ICertificateValidationService? certificateValidationService = null)
    {
        _certificateValidationService = ValidateUtils.EnsureService(certificateValidationService);
    }
    
    public static string UserAgent => GetUserAgentString();

    private static string GetUserAgentString()
    {
        if (_userAgent != null)
        {
            return _userAgent;
        }

        // Combines the fixed product token with the OS version, the .NET runtime version and the
        // architecture from GetCpuArchitecture.
        _userAgent = $"CYTEREN (win) 10.0.1.27 ({Environment.OSVersion.Version}; {Environment.Version}; {GetCpuArchitecture()})";
        return _userAgent;
    }

    private static string GetCpuArchitecture()
    {
        // Any process that is not ARM64 is reported as x64.
        return ProcessUtils.IsArm64() ? "arm64" : "x64";
    }

    public HttpClient CreateHttpClient(int timeoutSeconds = 100, bool enableLogging = false)
    {
        var httpClientHandler = new HttpClientHandler()
        {
            ClientCertificateOptions = ClientCertificateOption.Manual,
            ServerCertificateCustomValidationCallback = _certificateValidationService.RestCertValidate
        };

        HttpClient httpClient;

        if (enableLogging)
        {
            var loggingHttpMessageHandler = new LoggingHttpMessageHandler(_logger)
            {
                InnerHandler = httpClientHandler,
            };

            httpClient = new HttpClient(loggingHttpMessageHandler);
        }
        else
        {
            httpClient = new HttpClient(httpClientHandler);
        }

        httpClient.DefaultRequestHeaders.Add("User-Agent", UserAgent);
        // timeoutSeconds must be positive here, because HttpClient rejects zero or negative values
        // and this overload has no infinite fallback.
        httpClient.Timeout = TimeSpan.FromSeconds(timeoutSeconds);

        return httpClient;
    }
    
    public HttpClient CreateHttpClient(DelegatingHandler delegatingHandler, int timeoutSeconds = 100, bool enableLogging = false)
    {
        // Replaces any inner handler the caller set, so the passed handler must not have sent a
        // request yet. Pings keep idle HTTP/2 connections alive every 25 s and fail them after 10
        // s without a reply.
        delegatingHandler.InnerHandler = new SocketsHttpHandler
        {
            KeepAlivePingDelay = TimeSpan.FromSeconds(25),
            KeepAlivePingTimeout = TimeSpan.FromSeconds(10),
            KeepAlivePingPolicy = HttpKeepAlivePingPolicy.Always,
            PooledConnectionIdleTimeout = Timeout.InfiniteTimeSpan,
            EnableMultipleHttp2Connections = true,
            SslOptions = new()
            {
                RemoteCertificateValidationCallback = _certificateValidationService.RestCertValidate
            }
        };

        HttpClient httpClient;

        if (enableLogging)
        {
            var loggingHttpMessageHandler = new LoggingHttpMessageHandler(_logger)
            {
                InnerHandler = delegatingHandler,
            };

            httpClient = new HttpClient(loggingHttpMessageHandler);
        }
        else
        {
            httpClient = new HttpClient(delegatingHandler);
        }

        httpClient.DefaultRequestHeaders.Add("User-Agent", UserAgent);

        // Zero or negative means no timeout: 0 gives InfiniteTimeSpan, while 30 gives 30 seconds.
        httpClient.Timeout = timeoutSeconds <= 0 ? Timeout.InfiniteTimeSpan : TimeSpan.FromSeconds(timeoutSeconds);
        httpClient.DefaultRequestVersion = HttpVersion.Version20;
        // Requests start as HTTP/2 and may only be upgraded, never downgraded to HTTP/1.1.
        httpClient.DefaultVersionPolicy = HttpVersionPolicy.RequestVersionOrHigher;
        
        return httpClient;
    }
}
