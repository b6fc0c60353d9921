/*
 * Serves files on a loopback HTTP listener for the updater tests. The constructor picks a free
 * port, starts the listener and begins ServeAsync, which hands each request to RespondAsync on the
 * thread pool. RespondAsync records the path, answers with Replacements text first, else the file
 * under UpdateFeed, else 404. When HoldInstallers is set, .bat responses wait for Release. Dispose
 * releases any held responses before closing the listener.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace CYTEREN.Updater.Service.Tests;

/// <summary>
/// Serves the local update feed (stubs/UpdateFeed, copied beside the tests) on 127.0.0.1. It can hold the installer
/// files back until <see cref="Release"/> and serve other text in place of a file.
/// </summary>
public sealed class UpdateFeedServer : IDisposable
{
    private readonly HttpListener _listener = new();
    /// <summary>
    /// RunContinuationsAsynchronously keeps Release from running the held responses' writes inline
    /// on the caller's thread.
    /// </summary>
    private readonly TaskCompletionSource _release = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public UpdateFeedServer()
    {
        // Port 0 lets the OS choose a free port; the probe is stopped so that HttpListener can
        // bind the same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();

        _listener.Prefixes.Add(Url);
        _listener.Start();
        _ = ServeAsync();
    }

    public string Url { get; }

    public ConcurrentQueue<string> Requests { get; } = new();

    public ConcurrentDictionary<string, string> Replacements { get; } = new();

    public bool HoldInstallers { get; set; }

    /// <summary>
    /// The leading '/' is trimmed because Path.Combine would otherwise drop the base folder for a
    /// rooted part.
    /// </summary>
    public static string FeedFile(string path) => Path.Combine(AppContext.BaseDirectory, "UpdateFeed", path.TrimStart('/'));

    public void Release() => _release.TrySetResult();

    public void Dispose()
    {
        // Held responses are let go first, so none is left waiting on _release when the listener
        // closes.
        Release();
        _listener.Close();
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            var context = await _listener.GetContextAsync();
            // Each request runs apart from the accept loop, so a held .bat does not stop other
            // paths, such as an appcast, from being served.
            _ = Task.Run(() => RespondAsync(context));
        }
    }

    private async Task RespondAsync(HttpListenerContext context)
    {
        using var response = context.Response;
        var path = context.Request.Url!.AbsolutePath;
        Requests.Enqueue(path);

        var content = Replacements.TryGetValue(path, out var text) ? Encoding.UTF8.GetBytes(text)
            : File.Exists(FeedFile(path)) ? await File.ReadAllBytesAsync(FeedFile(path)) : null;

        if (content == null)
        {
            response.StatusCode = 404;
            return;
        }

        // The hold comes after the content is read and before any header is set, so the client
        // receives nothing until Release.
        if (HoldInstallers && path.EndsWith(".bat"))
            await _release.Task;

        try
        {
            response.ContentLength64 = content.Length;
            await response.OutputStream.WriteAsync(content);
        }
        catch (HttpListenerException)
        {
            // The client went away (a canceled download).
        }
    }
}
