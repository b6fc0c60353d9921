/*
 * Tests for TcpLink against a real loopback socket peer. A subclass records each connection and
 * XML callback as a line in a channel, and the tests read those lines back in order. The tests
 * check the length-prefixed Latin-1 framing in both directions, reconnect behaviour when the peer
 * comes and goes, and free-port search with exclusions.
 */
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Channels;
using System.Xml;
using SolvaRia.Utils.Utils;

namespace SolvaRia.Utils.Tests;

// The peer is a plain socket, so the bytes on the wire are what is checked.
public class TcpLinkTests
{
    /// <summary>
    /// Builds the link with Latin-1 encoding, which is why the test frames are encoded the same
    /// way. It exposes the protected connect and request calls to the tests.
    /// </summary>
    private sealed class RecordingLink() : TcpLink(Encoding.Latin1)
    {
        /// <summary>
        /// The channel is unbounded, so TryWrite from any callback always succeeds, and the tests
        /// read events in the order they were written.
        /// </summary>
        public readonly Channel<string> Log = Channel.CreateUnbounded<string>();

        /// <summary>
        /// The ten-second limit makes a callback that never comes fail the test instead of hanging
        /// it.
        /// </summary>
        public Task<string> NextAsync() => Log.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10));
        public Task<int> Connect(int remotePort) => ConnectAsync(remotePort);

        public int Request(string xml, int remotePort)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return SendRequest(document.DocumentElement!, remotePort);
        }

        protected override void OnPeerConnected(int remotePort) => Log.Writer.TryWrite($"connected {remotePort}");
        protected override void OnPeerDisconnected(int remotePort) => Log.Writer.TryWrite($"disconnected {remotePort}");
        protected override void OnXmlRequestReceived(XmlNode content, int remotePort, int requestId) => Log.Writer.TryWrite($"request {requestId} {content.OuterXml}");
        protected override void OnXmlResponseReceived(XmlNode content, int remotePort, int requestId) => Log.Writer.TryWrite($"response {requestId} {content.OuterXml}");
        protected override void OnXmlEventReceived(XmlNode content, int remotePort, int eventId) => Log.Writer.TryWrite($"event {eventId} {content.OuterXml}");
    }

    /// <summary>
    /// Builds a frame as a four-byte big-endian body length followed by the Latin-1 body. A 10-byte
    /// envelope gets header bytes 00 00 00 0A.
    /// </summary>
    private static byte[] Frame(string envelope)
    {
        var body = Encoding.Latin1.GetBytes(envelope);
        var frame = new byte[4 + body.Length];
        BinaryPrimitives.WriteInt32BigEndian(frame, body.Length);
        body.CopyTo(frame, 4);
        return frame;
    }

    [Fact]
    public async Task FramesAreALengthAndAnEnvelopeInTheLinksEncodingBothWays()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        using var link = new RecordingLink();
        var localPort = await link.Connect(port);
        using var peer = await listener.AcceptTcpClientAsync();
        listener.Stop();
        var stream = peer.GetStream();
        // The peer's remote port must match the local port that Connect returned.
        Assert.Equal(localPort, ((IPEndPoint)peer.Client.RemoteEndPoint!).Port);
        Assert.Equal($"connected {port}", await link.NextAsync());

        // The first request on a new link is expected to get id 1 and to be wrapped in a Request
        // envelope.
        Assert.Equal(1, link.Request("<placeCall phoneNumber=\"Müller &amp; Söhne\" />", port));
        var header = new byte[4];
        await stream.ReadExactlyAsync(header);
        var body = new byte[BinaryPrimitives.ReadInt32BigEndian(header)];
        await stream.ReadExactlyAsync(body);
        Assert.Equal("<Request id=\"1\"><placeCall phoneNumber=\"Müller &amp; Söhne\" /></Request>", Encoding.Latin1.GetString(body));
        // Latin-1 uses one byte per character, so "Müller" is 6 bytes here, where UTF-8 would need
        // 7.
        Assert.Equal(body.Length, Encoding.Latin1.GetByteCount(Encoding.Latin1.GetString(body)));

        // One frame in two pieces, then a frame that is no envelope (skipped) and two frames in one write.
        var response = Frame("<Response id=\"1\"><RegistrationResponse tapiLineName=\"Zürich\" /></Response>");
        // The first 9 bytes are the 4-byte header plus "<Resp", so the link must buffer a partial
        // body until the rest arrives.
        await stream.WriteAsync(response.AsMemory(0, 9));
        await Task.Delay(50);
        await stream.WriteAsync(response.AsMemory(9));
        // Three frames are sent in a single write, so the reader has to split them by their length
        // prefixes. The "no xml" frame must produce no callback.
        await stream.WriteAsync((byte[])[.. Frame("no xml"), .. Frame("<Event id=\"7\"><CallState /></Event>"), .. Frame("<Request id=\"9\"><hangupCall /></Request>")]);

        Assert.Equal("response 1 <RegistrationResponse tapiLineName=\"Zürich\" />", await link.NextAsync());
        Assert.Equal("event 7 <CallState />", await link.NextAsync());
        Assert.Equal("request 9 <hangupCall />", await link.NextAsync());
    }

    [Fact]
    public async Task ConnectRetriesKeepsALiveConnectionAndConnectsAnewAfterThePeerLeaves()
    {
        // Searches the dynamic port range with nothing excluded, so the port is free but no one is
        // listening on it yet.
        var port = await TcpLink.FindFreeTcpPortAsync(49152, 65535, []);
        var listener = new TcpListener(IPAddress.Loopback, port);
        using var link = new RecordingLink();

        var connecting = link.Connect(port);
        // The first connect attempt happens while nothing is listening, so Connect has to keep
        // retrying until the listener starts.
        await Task.Delay(200);
        listener.Start();
        var localPort = await connecting;
        Assert.NotEqual(0, localPort);
        var peer = await listener.AcceptTcpClientAsync();
        Assert.Equal($"connected {port}", await link.NextAsync());

        // Calling Connect while already connected returns the same local port and opens no second
        // connection.
        Assert.Equal(localPort, await link.Connect(port));
        Assert.False(listener.Pending());

        peer.Dispose();
        Assert.Equal($"disconnected {port}", await link.NextAsync());
        Assert.False(link.IsConnected());
        // A request on a closed link returns 0 instead of an id.
        Assert.Equal(0, link.Request("<hangupCall />", port));

        Assert.NotEqual(0, await link.Connect(port));
        var second = await listener.AcceptTcpClientAsync();
        Assert.Equal($"connected {port}", await link.NextAsync());
        Assert.True(link.IsConnected());

        listener.Stop();
        second.Dispose();
        Assert.Equal($"disconnected {port}", await link.NextAsync());
        // With no listener and no live connection, Connect is expected to give up and return 0.
        Assert.Equal(0, await link.Connect(port));
    }

    [Fact]
    public async Task AFreePortIsNeitherExcludedNorTaken()
    {
        var taken = new TcpListener(IPAddress.Loopback, 0);
        taken.Start();
        var port = ((IPEndPoint)taken.LocalEndpoint).Port;
        var excluded = await TcpLink.GetExcludedPortsAsync("tcp");
        // Port is taken and port + 1 is excluded, so the only free port left in the range port to
        // port + 2 is port + 2.
        excluded.Add(port + 1);

        Assert.Equal(port + 2, await TcpLink.FindFreeTcpPortAsync(port, port + 2, excluded));
        taken.Stop();
    }
}
