using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using NLog;

namespace SolvaRia.Utils.Utils;

/// <summary>
/// XML requests, responses and events exchanged with peers on this machine over TCP. Each message is one frame:
/// a 4-byte big-endian length, then that many bytes of the envelope in the link's encoding:
/// <c>&lt;Request id="n"&gt;content&lt;/Request&gt;</c>, <c>&lt;Response id="n"&gt;…</c> (n: the id of the request
/// it answers) or <c>&lt;Event id="n"&gt;…</c>. A peer is known by its remote port. Received messages and the
/// connected/disconnected callbacks run through the queue, one at a time, in order with the work enqueued.
/// </summary>
public abstract class TcpLink : AsyncQueue<Func<Task>>
{
    private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();
    private const int ConnectAttempts = 3;
    private const int ConnectRetryDelayMilliseconds = 500;

    private readonly Encoding _encoding;
    private readonly ConcurrentDictionary<int, Connection> _connections = new();
    private int _lastId;

    protected TcpLink(Encoding encoding) : base(100)
    {
        _encoding = encoding;
    }

    protected abstract void OnPeerConnected(int remotePort);
    protected abstract void OnPeerDisconnected(int remotePort);
    protected abstract void OnXmlRequestReceived(XmlNode requestContent, int remotePort, int requestId);
    protected abstract void OnXmlResponseReceived(XmlNode responseContent, int remotePort, int requestId);
    protected abstract void OnXmlEventReceived(XmlNode eventContent, int remotePort, int eventId);

    public bool IsConnected() => !_connections.IsEmpty;

    /// <summary>
    /// Connects to the peer listening on <paramref name="remotePort"/> of this machine, trying up to three times
    /// half a second apart. A peer already connected is kept. Returns the local port of the connection, 0 if no
    /// attempt succeeded.
    /// </summary>
    protected async Task<int> ConnectAsync(int remotePort)
    {
        if (_connections.TryGetValue(remotePort, out var existing))
            return existing.LocalPort;

        for (var attempt = 1; attempt <= ConnectAttempts; attempt++)
        {
            var client = new TcpClient(AddressFamily.InterNetwork);
            try
            {
                await client.ConnectAsync(IPAddress.Loopback, remotePort);
                var connection = new Connection(client, remotePort);
                _connections[remotePort] = connection;
                Enqueue(() => { OnPeerConnected(remotePort); return Task.CompletedTask; });
                _ = Task.Run(() => ReceiveAsync(connection));
                return connection.LocalPort;
            }
            catch (SocketException e)
            {
                client.Dispose();
                Logger.Debug($"Connect to {remotePort}, attempt {attempt}: {e.SocketErrorCode}");
            }

            if (attempt < ConnectAttempts)
                await Task.Delay(ConnectRetryDelayMilliseconds);
        }

        return 0;
    }

    /// <summary>Returns the request's id, 0 when no peer is connected on that port.</summary>
    protected int SendRequest(XmlNode requestContent, int remotePort) => Send("Request", requestContent, remotePort);

    /// <summary>Returns the event's id, 0 when no peer is connected on that port.</summary>
    protected int SendEvent(XmlNode eventContent, int remotePort) => Send("Event", eventContent, remotePort);

    /// <summary>A failed write drops the connection and throws.</summary>
    private int Send(string kind, XmlNode content, int remotePort)
    {
        if (!_connections.TryGetValue(remotePort, out var connection))
        {
            Logger.Warn($"{content.Name} not sent: no peer on port {remotePort}");
            return 0;
        }

        var id = Interlocked.Increment(ref _lastId);
        var envelope = _encoding.GetBytes($"<{kind} id=\"{id}\">{content.OuterXml}</{kind}>");
        var frame = new byte[4 + envelope.Length];
        BinaryPrimitives.WriteInt32BigEndian(frame, envelope.Length);
        envelope.CopyTo(frame, 4);
        try
        {
            lock (connection)
                connection.Stream.Write(frame);
        }
        catch (Exception)
        {
            Drop(connection);
            throw;
        }

        return id;
    }

    private async Task ReceiveAsync(Connection connection)
    {
        var header = new byte[4];
        try
        {
            while (true)
            {
                await connection.Stream.ReadExactlyAsync(header);
                var body = new byte[BinaryPrimitives.ReadInt32BigEndian(header)];
                await connection.Stream.ReadExactlyAsync(body);
                Dispatch(_encoding.GetString(body), connection.RemotePort);
            }
        }
        catch (Exception e)
        {
            Logger.Debug($"Peer on port {connection.RemotePort}: {e.Message}");
        }

        Drop(connection);
    }

    /// <summary>A frame that is no envelope with an id and a content element is logged and skipped.</summary>
    private void Dispatch(string envelope, int remotePort)
    {
        try
        {
            var document = new XmlDocument();
            document.LoadXml(envelope);
            var root = document.DocumentElement!;
            var id = int.Parse(root.GetAttribute("id"));
            if (root.FirstChild is not XmlElement content)
                throw new XmlException("no content");

            Action handle = root.Name switch
            {
                "Request" => () => OnXmlRequestReceived(content, remotePort, id),
                "Response" => () => OnXmlResponseReceived(content, remotePort, id),
                "Event" => () => OnXmlEventReceived(content, remotePort, id),
                _ => throw new XmlException($"unknown message {root.Name}")
            };
            Enqueue(() => { handle(); return Task.CompletedTask; });
        }
        catch (Exception e) when (e is XmlException or FormatException)
        {
            Logger.Warn($"Frame from {remotePort} skipped: {e.Message}");
        }
    }

    private void Drop(Connection connection)
    {
        if (!_connections.TryRemove(new KeyValuePair<int, Connection>(connection.RemotePort, connection)))
            return;

        connection.Client.Dispose();
        Enqueue(() => { OnPeerDisconnected(connection.RemotePort); return Task.CompletedTask; });
    }

    protected override async Task HandleQueuedObjectAsync(Func<Task> queuedObject)
    {
        await queuedObject();
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
            foreach (var connection in _connections.Values)
                connection.Client.Dispose();
    }

    public static void AddXmlNodeAttribute(XmlNode xmlNode, string name, string? value)
    {
        var attribute = xmlNode.OwnerDocument!.CreateAttribute(name);
        attribute.Value = value ?? string.Empty;
        xmlNode.Attributes!.Append(attribute);
    }

    /// <summary>
    /// The port ranges Windows reserves for <paramref name="protocol"/> ("tcp" or "udp"), from
    /// <c>netsh interface ipv4 show excludedportrange</c>; empty elsewhere, or when netsh fails.
    /// </summary>
    public static async Task<HashSet<int>> GetExcludedPortsAsync(string protocol)
    {
        var excludedPorts = new HashSet<int>();
        if (!OperatingSystem.IsWindows())
            return excludedPorts;

        try
        {
            using var netsh = Process.Start(new ProcessStartInfo("netsh", $"interface ipv4 show excludedportrange protocol={protocol}")
                { RedirectStandardOutput = true, UseShellExecute = false, CreateNoWindow = true })!;
            var output = await netsh.StandardOutput.ReadToEndAsync();
            await netsh.WaitForExitAsync();
            // Lines of a range: start port, end port, and "*" for an administered exclusion.
            foreach (Match range in Regex.Matches(output, @"^\s*(\d+)\s+(\d+)", RegexOptions.Multiline))
                for (var port = int.Parse(range.Groups[1].Value); port <= int.Parse(range.Groups[2].Value); port++)
                    excludedPorts.Add(port);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }

        return excludedPorts;
    }

    /// <summary>
    /// The first port from <paramref name="fromPort"/> to <paramref name="toPort"/> that is not excluded and that a
    /// listener on this machine can take; 0 when there is none.
    /// </summary>
    public static Task<int> FindFreeTcpPortAsync(int fromPort, int toPort, HashSet<int> excludedPorts)
    {
        return Task.Run(() =>
        {
            for (var port = fromPort; port <= toPort; port++)
            {
                if (excludedPorts.Contains(port))
                    continue;
                var listener = new TcpListener(IPAddress.Loopback, port);
                try
                {
                    listener.Start();
                    return port;
                }
                catch (SocketException)
                {
                }
                finally
                {
                    listener.Stop();
                }
            }

            return 0;
        });
    }

    private sealed class Connection(TcpClient client, int remotePort)
    {
        public TcpClient Client { get; } = client;
        public NetworkStream Stream { get; } = client.GetStream();
        public int RemotePort { get; } = remotePort;
        public int LocalPort { get; } = ((IPEndPoint)client.Client.LocalEndPoint!).Port;
    }
}
