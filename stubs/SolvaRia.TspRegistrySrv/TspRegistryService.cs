// Stand-in for the TSP registry service, the Windows service SolvaRia.TspRegistrySrv that links the TAPI service
// provider's lines to the applications that serve them (another product part, not in this repository). It listens
// on 127.0.0.1 and speaks TcpLink's protocol: frames of a 4-byte big-endian length and a <Request id>, <Response id>
// or <Event id> envelope in the link's encoding. It registers applications on its TAPI lines, answers RegisterClient
// and UpdateClient with a RegistrationResponse, and sends an application's line the call commands (placeCall, …) a
// TAPI program would ask for. No TAPI runs here: a test sends the commands and reads what the applications sent.
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Channels;
using System.Xml.Linq;

namespace SolvaRia.TspRegistrySrv;

public sealed class TspRegistryService : IDisposable
{
    private readonly TcpListener _listener;
    private readonly string[] _tapiLineNames;
    private readonly ConcurrentDictionary<int, NetworkStream> _peers = new();
    private readonly ConcurrentDictionary<int, Registration> _registrations = new();
    private readonly Channel<XElement> _received = Channel.CreateUnbounded<XElement>();
    private readonly Lock _sync = new();
    private int _lastRequestId;

    /// <summary>A registered application: its request's attributes, and the line it serves (null: none found).</summary>
    public sealed record Registration(XElement Request, string? TapiLineName, int PermanentLineId);

    /// <summary>Listens on <paramref name="port"/> of 127.0.0.1 (0: a free one) with the TAPI lines named.</summary>
    public TspRegistryService(int port, params string[] tapiLineNames)
    {
        _tapiLineNames = tapiLineNames;
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        _ = AcceptAsync();
    }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    /// <summary>The registered applications by the port the service reaches each one on.</summary>
    public IReadOnlyDictionary<int, Registration> Registrations => _registrations;

    /// <summary>The next request or event content an application sent (named <paramref name="name"/>, when given: others are passed over).</summary>
    public async Task<XElement> ReceiveAsync(string? name = null, int seconds = 15)
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(seconds));
        while (true)
        {
            var content = await _received.Reader.ReadAsync(timeout.Token);
            if (name == null || content.Name.LocalName == name)
                return content;
        }
    }

    /// <summary>Sends a call command to the application registered with <paramref name="appId"/>.</summary>
    public void SendCommand(string appId, string command, params (string Name, string Value)[] attributes)
    {
        var port = _registrations.Single(r => (string?)r.Value.Request.Attribute("appId") == appId).Key;
        Send(port, "Request", Interlocked.Increment(ref _lastRequestId),
            new XElement(command, attributes.Select(a => new XAttribute(a.Name, a.Value))));
    }

    private async Task AcceptAsync()
    {
        try
        {
            while (true)
            {
                var client = await _listener.AcceptTcpClientAsync();
                _ = ServeAsync(client);
            }
        }
        catch (Exception e) when (e is SocketException or ObjectDisposedException)
        {
        }
    }

    private async Task ServeAsync(TcpClient client)
    {
        var port = ((IPEndPoint)client.Client.RemoteEndPoint!).Port;
        var stream = client.GetStream();
        _peers[port] = stream;
        try
        {
            var length = new byte[4];
            while (true)
            {
                await stream.ReadExactlyAsync(length);
                var envelope = new byte[BinaryPrimitives.ReadInt32BigEndian(length)];
                await stream.ReadExactlyAsync(envelope);
                Handle(port, XElement.Parse(Encoding.Default.GetString(envelope)));
            }
        }
        catch (Exception e) when (e is IOException or EndOfStreamException or ObjectDisposedException)
        {
        }
        finally
        {
            // A lost connection ends the application's registration and frees its line.
            _peers.TryRemove(port, out _);
            _registrations.TryRemove(port, out _);
            client.Dispose();
        }
    }

    private void Handle(int port, XElement envelope)
    {
        var content = envelope.Elements().First();
        if (envelope.Name == "Request")
        {
            var requestId = (int)envelope.Attribute("id")!;
            switch (content.Name.LocalName)
            {
                case "RegisterClient":
                    Register(content);
                    Respond(port, requestId, content);
                    break;
                case "UpdateClient":
                    var tcpPort = (int)content.Attribute("tcpPort")!;
                    if (_registrations.TryGetValue(tcpPort, out var registration))
                        _registrations[tcpPort] = registration with { Request = content };
                    Respond(port, requestId, content);
                    break;
                case "UnregisterClient":
                    _registrations.TryRemove((int)content.Attribute("tcpPort")!, out _);
                    break;
            }
        }

        _received.Writer.TryWrite(content);
    }

    /// <summary>
    /// An application is reached on the port it names, so it registers only if it is connected from that port.
    /// It gets the first free line whose name begins with its app name, or none.
    /// </summary>
    private void Register(XElement request)
    {
        var tcpPort = (int)request.Attribute("tcpPort")!;
        if (!_peers.ContainsKey(tcpPort))
            return;

        lock (_sync)
        {
            _registrations.TryRemove(tcpPort, out _);
            var appName = (string?)request.Attribute("appName") ?? "";
            var line = Array.FindIndex(_tapiLineNames, name => name.StartsWith(appName, StringComparison.Ordinal)
                && _registrations.Values.All(r => r.TapiLineName != name));
            _registrations[tcpPort] = line < 0
                ? new Registration(request, null, 0)
                : new Registration(request, _tapiLineNames[line], 1000 + line);
        }
    }

    private void Respond(int port, int requestId, XElement request)
    {
        var state = !_registrations.TryGetValue((int)request.Attribute("tcpPort")!, out var registration) ? "NotRegistered"
            : registration.TapiLineName == null ? "NoTapiLineFound" : "Registered";
        Send(port, "Response", requestId, new XElement("RegistrationResponse",
            new XAttribute("tapiLineName", registration?.TapiLineName ?? ""),
            new XAttribute("permanentLineId", registration?.PermanentLineId ?? 0),
            new XAttribute("registrationState", state)));
    }

    private void Send(int port, string kind, int id, XElement content)
    {
        var envelope = Encoding.Default.GetBytes(new XElement(kind, new XAttribute("id", id), content).ToString(SaveOptions.DisableFormatting));
        var frame = new byte[envelope.Length + 4];
        BinaryPrimitives.WriteInt32BigEndian(frame, envelope.Length);
        envelope.CopyTo(frame.AsSpan(4));
        var stream = _peers[port];
        lock (stream)
            stream.Write(frame);
    }

    public void Dispose()
    {
        _listener.Stop();
        foreach (var stream in _peers.Values)
            stream.Socket.Close();
    }
}
