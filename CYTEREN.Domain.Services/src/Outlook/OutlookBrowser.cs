/*
 * Implements the OIDC client's browser step through a loopback redirect. It starts an HttpListener
 * on localhost at the given port, opens the system browser at the start URL, and waits for one
 * incoming request. That request's URL is captured and answered with a small localized HTML page,
 * then returned whole as the response for the OIDC client to parse. If the caller cancels or five
 * minutes pass, the result is Timeout instead. The listener is stopped on every exit path.
 */
using System.Diagnostics;
using System.Net;
using System.Text;
using IdentityModel.OidcClient.Browser;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Outlook;

/// <summary>
/// The port must be free and accepted as a listener prefix, otherwise Start throws before the
/// browser is ever opened.
/// </summary>
internal sealed class OutlookBrowser(int port) : IBrowser
{
    private readonly int _port = port;

    public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
    {
        using var listener = new HttpListener();
        // HttpListener requires prefixes to end with a slash, and this prefix matches any path on
        // that port.
        listener.Prefixes.Add($"http://localhost:{_port}/");
        // The listener starts before the browser launches, so a fast redirect cannot arrive while
        // nothing is listening.
        listener.Start();

        // Open the default browser using the auth url
        Process.Start(new ProcessStartInfo(options.StartUrl) { UseShellExecute = true })?.Dispose();

        try
        {
            // The linked source fires on either the caller's token or the five-minute limit,
            // whichever comes first.
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cts.CancelAfter(TimeSpan.FromMinutes(5)); // Timeout BEFORE calling GetContextAsync

            // WaitAsync only abandons the wait and does not stop the pending GetContextAsync; the
            // Stop in finally ends it. Only the first request that reaches the listener is treated
            // as the callback.
            var context = await listener.GetContextAsync().WaitAsync(cts.Token);
            // The full URL, including the query string the authorization server appended, is
            // returned unparsed.
            var callbackUrl = context.Request.Url!.ToString();

            // The $$ raw string keeps the single braces in the CSS literal while double braces
            // interpolate. Each localized text is HTML-encoded before insertion.
            var msg = $$"""
                  <html>
                    <head>
                      <meta charset="utf-8" />
                      <meta name="viewport" content="width=device-width, initial-scale=1" />
                      <title>{{WebUtility.HtmlEncode(LocalizationResource.WindowMainTitle)}}</title>
                      <style>
                        :root {
                          --bg: #f3f2f1;
                          --card: #ffffff;
                          --text: #323130;
                          --muted: #605e5c;
                          --accent: #0078d4;
                          --border: #e1dfdd;
                          --shadow: 0 2px 8px rgba(0, 0, 0, 0.08);
                        }

                        html, body {
                          margin: 0;
                          width: 100%;
                          height: 100%;
                          background: var(--bg);
                          color: var(--text);
                          font-family: "Segoe UI", SegoeUI, "Helvetica Neue", Arial, sans-serif;
                        }

                        body {
                          display: flex;
                          align-items: center;
                          justify-content: center;
                        }

                        .card {
                          width: min(560px, calc(100vw - 32px));
                          background: var(--card);
                          border: 1px solid var(--border);
                          border-radius: 8px;
                          box-shadow: var(--shadow);
                          padding: 32px 36px;
                          box-sizing: border-box;
                        }

                        h1 {
                          margin: 0 0 12px 0;
                          font-size: 24px;
                          font-weight: 600;
                          line-height: 1.25;
                        }

                        p {
                          margin: 0;
                          font-size: 14px;
                          line-height: 1.6;
                        }

                        .divider {
                          margin: 24px 0 18px 0;
                          height: 1px;
                          background: var(--border);
                        }

                        .footer {
                          font-size: 12px;
                          color: var(--muted);
                        }
                      </style>
                    </head>
                    <body>
                      <div class="card">
                        <h1>{{WebUtility.HtmlEncode(LocalizationResource.WindowMainTitle)}}</h1>
                        <p>{{WebUtility.HtmlEncode(LocalizationResource.MicrosoftGraphLoginSucceeded)}}</p>

                        <div class="divider"></div>

                        <div class="footer">
                          {{WebUtility.HtmlEncode(LocalizationResource.MicrosoftGraphLoginCloseTabMessage)}}
                        </div>
                      </div>
                    </body>
                  </html>
                  """;

            var buffer = Encoding.UTF8.GetBytes(msg);
            // The length is the UTF-8 byte count, not the character count, since non-ASCII
            // localized text encodes to more bytes than characters.
            context.Response.ContentLength64 = buffer.Length;
            await context.Response.OutputStream.WriteAsync(buffer, cts.Token);
            context.Response.Close();

            return new BrowserResult { ResultType = BrowserResultType.Success, Response = callbackUrl };
        }
        catch (OperationCanceledException)
        {
            // Both caller cancellation and the internal five-minute limit surface as
            // OperationCanceledException, so both are reported as Timeout.
            return new BrowserResult { ResultType = BrowserResultType.Timeout };
        }
        finally
        {
            // Stop runs on success, timeout and any other exception; other exceptions still
            // propagate to the caller.
            listener.Stop();
        }
    }
}
