/*
 * Logs every outgoing HTTP request and its response through NLog, masking credential and cookie
 * header values. SendAsync gives each call a random id, logs the request, forwards it to the inner
 * handler, logs the response, and returns the response unchanged. Both log entries are built by
 * the same pattern of first line, headers and optional body, with FormatHeaderValue deciding per
 * header whether its values are printed or masked.
 */
using System.Net.Http.Headers;
using NLog;

namespace CYTEREN.Domain.Services.Common;

public class LoggingHttpMessageHandler : DelegatingHandler
{
    /// <summary>
    /// Values of these headers are written as *** instead of their content. The comparer ignores
    /// case, so "authorization" or "COOKIE" are masked too.
    /// </summary>
    private static readonly HashSet<string> SensitiveHeaders = new(StringComparer.OrdinalIgnoreCase)
    {
        "Authorization",
        "Proxy-Authorization",
        "Cookie",
        "Set-Cookie"
    };

    private readonly ILogger _logger;

    public LoggingHttpMessageHandler(ILogger logger)
    {
        _logger = logger;
        // The handler creates its own inner handler, so an instance can be given to an HttpClient
        // directly without another handler behind it.
        InnerHandler = new SocketsHttpHandler();
    }

    protected override async Task<HttpResponseMessage> SendAsync(
        HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        // A fresh id per call links the request entry to its response entry when other calls log
        // in between.
        var requestId = Guid.NewGuid().ToString();

        await LogRequest(request, requestId);

        var response = await base.SendAsync(
            request,
            cancellationToken
        );

        // If the inner call throws, the exception propagates and no response entry is written for
        // this id.
        await LogResponse(response, requestId);

        return response;
    }

    private async Task LogRequest(
        HttpRequestMessage request,
        string requestId)
    {
        var message = new global::System.Text.StringBuilder();

        message.AppendLine($"[{requestId}] HTTP Request:");
        message.AppendLine($"{request.Method} {request.RequestUri}");

        foreach (var header in request.Headers)
        {
            message.AppendLine(
                $"{header.Key}: {FormatHeaderValue(header.Key, header.Value)}"
            );
        }

        if (request.Content != null)
        {
            // The body goes into its own Debug entry, which is written before the Info entry
            // holding the request line and headers.
            var content = await request.Content.ReadAsStringAsync();
            _logger.Debug($"[{requestId}] HTTP Request Content:\n{content}");
        }

        // Request lines and headers log at Info, request bodies and responses at Debug, so with
        // Info as the minimum level only the request line and headers are written.
        _logger.Info(message.ToString());
    }

    private async Task LogResponse(
        HttpResponseMessage response,
        string requestId)
    {
        var message = new global::System.Text.StringBuilder();

        message.AppendLine($"[{requestId}] HTTP Response:");
        // The status is written as number and name, for example "404 NotFound".
        message.AppendLine($"StatusCode: {(int)response.StatusCode} {response.StatusCode}");

        foreach (var header in response.Headers)
        {
            message.AppendLine(
                $"{header.Key}: {FormatHeaderValue(header.Key, header.Value)}"
            );
        }

        if (response.Content != null)
        {
            var content =
                await response.Content.ReadAsStringAsync();

            message.AppendLine("\nContent:");
            message.AppendLine(content);
        }

        _logger.Debug(message.ToString());
    }

    private static string FormatHeaderValue(string name, IEnumerable<string> values)
    {
        // Several values of one header are joined with ", ", so two Accept values become
        // "application/json, text/xml".
        return SensitiveHeaders.Contains(name)
            ? "***"
            : string.Join(", ", values);
    }
}
