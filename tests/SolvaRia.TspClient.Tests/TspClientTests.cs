/*
 * Tests TestTspClient against a TspRegistryService that receives the client's messages and sends
 * it commands. Environment variables tell the client the service's running state and port, which
 * is why all tests share one class. RegisterAsync drives registration and waits for both the
 * RegisterClient request at the service and the client's handled response, while Tick runs one
 * keep-alive step. The tests cover registration fields, the loss and return of the service, log
 * level, unregistration, call state and removal messages, dispatch of commands to the client's
 * handlers, and XML escaping.
 */
using System.Xml.Linq;
using SolvaRia.TspClient.Model;
using SolvaRia.TspRegistrySrv;

namespace SolvaRia.TspClient.Tests;

// One class: the setting that stands for the registry (where the service's state and port are found) is the process's.
public sealed class TspClientTests : IDisposable
{
    private TspRegistryService _service = new(0, "CYTEREN Line 1");
    private readonly TestTspClient _client = new();

    public TspClientTests() => PointRegistryAt(_service.Port);

    public void Dispose()
    {
        _client.Dispose();
        _service.Dispose();
    }

    private static void PointRegistryAt(int port)
    {
        // These must be set before registering. The second test sets them again for its
        // replacement service.
        Environment.SetEnvironmentVariable("SolvaRia_TspRegistrySrv_RunningState", "1");
        Environment.SetEnvironmentVariable("SolvaRia_TspRegistrySrv_TcpPort", port.ToString());
    }

    /// <summary>
    /// Both waits give up after ten seconds, so a missing command or response fails the test
    /// instead of hanging it.
    /// </summary>
    private Task<string> NextCommandAsync() => _client.Commands.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10));
    private Task<string> NextResponseAsync() => _client.Responses.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10));

    private async Task<XElement> RegisterAsync(bool clientConnected = true, bool sipConnected = false)
    {
        await _client.StartRegistrationAsync(clientConnected, sipConnected);
        // The RegisterClient request must reach the service and the client must handle its
        // response before the test goes on. The request is returned so its attributes can be
        // checked.
        var request = await _service.ReceiveAsync("RegisterClient");
        await NextResponseAsync();
        return request;
    }

    /// <summary>
    /// An absent attribute shows as "&lt;missing&gt;", so the failure shows a readable value.
    /// </summary>
    private static string[] Attributes(XElement element, params string[] names) =>
        names.Select(name => (string?)element.Attribute(name) ?? "<missing>").ToArray();

    [Fact]
    public async Task RegistersOnItsLineFromItsConnectionsPortAndKeepsTheRegistrationAlive()
    {
        var request = await RegisterAsync(clientConnected: true, sipConnected: false);

        // Boolean flags arrive as the text "True" or "False".
        Assert.Equal([TestTspClient.AppId, "CYTEREN", Environment.UserName, "True", "False"],
            Attributes(request, "appId", "appName", "windowsUserName", "clientConnected", "sipConnected"));
        var registration = Assert.Single(_service.Registrations);
        // The service keys the registration by the tcpPort sent in the request and assigns the
        // registration to its own line name.
        Assert.Equal((int)request.Attribute("tcpPort")!, registration.Key);
        Assert.Equal("CYTEREN Line 1", registration.Value.TapiLineName);

        // One tick must send UpdateClient, and the response the client then handles must read
        // Registered.
        _client.Tick();
        var update = await _service.ReceiveAsync();
        Assert.Equal("UpdateClient", update.Name.LocalName);
        Assert.Equal("Registered", await NextResponseAsync());
    }

    [Fact]
    public async Task WithoutALineItStaysRegisteredAndRegistersAgainWhenTheServiceComesBack()
    {
        // The service is rebuilt with a line name different from the client's. After registering
        // and one tick, the client is told NoTapiLineFound.
        _service.Dispose();
        _service = new TspRegistryService(0, "Other Line");
        PointRegistryAt(_service.Port);
        await RegisterAsync();
        _client.Tick();
        Assert.Equal("UpdateClient", (await _service.ReceiveAsync()).Name.LocalName);
        Assert.Equal("NoTapiLineFound", await NextResponseAsync());

        var port = _service.Port;
        _service.Dispose();
        // The new service reuses the old port, and the client must send RegisterClient again
        // without the test calling Tick.
        _service = new TspRegistryService(port, "CYTEREN Line 1");

        await _service.ReceiveAsync("RegisterClient");
        Assert.Equal("Registered", await NextResponseAsync());
    }

    [Fact]
    public async Task SetLogLevelReachesTheServiceOnlyOnceRegistered()
    {
        // A level set before registration is not sent: the first message after registering must be
        // SetLogLevel with 5, not 3.
        _client.SetLogLevel(3);
        await RegisterAsync();
        _client.SetLogLevel(5);

        var setLogLevel = await _service.ReceiveAsync();
        Assert.Equal(("SetLogLevel", "5"), (setLogLevel.Name.LocalName, (string?)setLogLevel.Attribute("logLevel")));
    }

    [Fact]
    public async Task UnRegisterTellsTheServiceOnce()
    {
        await RegisterAsync(clientConnected: true, sipConnected: true);

        // UnregisterClient must carry both flags as False even though registration sent True for
        // both, and the service drops the registration.
        _client.UnRegister();
        var unregister = await _service.ReceiveAsync();
        Assert.Equal("UnregisterClient", unregister.Name.LocalName);
        Assert.Equal(["False", "False"], Attributes(unregister, "clientConnected", "sipConnected"));
        Assert.Empty(_service.Registrations);

        // A second UnRegister and a Tick must send nothing, which is shown by SetLogLevel being
        // the next message the service receives.
        _client.UnRegister();
        _client.Tick();
        _client.SetLogLevel(1);
        Assert.Equal("SetLogLevel", (await _service.ReceiveAsync()).Name.LocalName);
    }

    [Fact]
    public async Task CallStatesAndRemovedCallsReachTheServiceOnTheClientsLine()
    {
        await RegisterAsync();

        _client.SetCallState(new ClientCall
        {
            ClientCallId = "call-1", ClientCallState = ClientCallState.CallStateConnected, IsCaller = true, CallReason = 486,
            OwnNumber = "200", OwnName = "Me", PeerNumber = "+49 30 123", PeerName = "Müller & Co",
            ForwarderNumber = "300", ForwardType = CallForwardType.Timeout
        });
        var callState = await _service.ReceiveAsync("CallState");
        Assert.Equal(["1000", "Connected", "call-1", "True", "486"],
            Attributes(callState, "permanentLineId", "callState", "clientCallId", "isCaller", "callReason"));
        Assert.Equal(["200", "Me", "+49 30 123", "Müller & Co", "300", "", "CFNR"],
            [.. Attributes(callState.Element("Self")!, "phoneNumber", "name"), .. Attributes(callState.Element("Peer")!, "phoneNumber", "name"),
             .. Attributes(callState.Element("Forwarder")!, "phoneNumber", "name", "forwardType")]);

        _client.RemoveCall("call-1");
        Assert.Equal(["1000", "call-1"], Attributes(await _service.ReceiveAsync("CallRemoved"), "permanentLineId", "clientCallId"));
    }

    [Fact]
    public async Task EachCallCommandReachesItsHandlerAndOneMissingAnAttributeIsDropped()
    {
        await RegisterAsync();

        var id = TestTspClient.AppId;
        // This placeCall lacks phoneNumber and must be dropped, so the first recorded command
        // comes from the second placeCall.
        _service.SendCommand(id, "placeCall", ("requestedClientCallId", "r1"));
        _service.SendCommand(id, "placeCall", ("phoneNumber", "0301234"), ("requestedClientCallId", "r1"));
        _service.SendCommand(id, "acceptCall", ("clientCallId", "c1"));
        _service.SendCommand(id, "holdCall", ("clientCallId", "c1"));
        _service.SendCommand(id, "resumeCall", ("clientCallId", "c1"));
        _service.SendCommand(id, "transferCall", ("clientCallId", "c1"), ("clientCallOnHoldId", "c2"));
        _service.SendCommand(id, "forwardCall", ("clientCallId", "c1"), ("phoneNumber", "400"));
        _service.SendCommand(id, "attendedTransferCall", ("clientCallId", "c1"), ("phoneNumber", "500"));
        _service.SendCommand(id, "playDtmf", ("clientCallId", "c1"), ("digits", "12#"));
        _service.SendCommand(id, "hangupCall", ("clientCallId", "c1"));

        // Each recorded command is the handler's word followed by its arguments, joined by spaces,
        // in the order the commands were sent.
        string[] handled = ["place 0301234 r1", "accept c1", "hold c1", "resume c1", "transfer c1 c2", "forward c1 400",
            "attendedTransfer c1 500", "dtmf c1 12#", "hangup c1"];
        foreach (var expected in handled)
            Assert.Equal(expected, await NextCommandAsync());
    }

    [Fact]
    public void EscapeReplacesTheAmpersandFirstAndUnEscapeLast()
    {
        // Escaping turns the existing &amp; into &amp;amp;, so & must be replaced before the other
        // entities. Unescaping turns &amp;amp; back into &amp;, so & is restored after them, and
        // &apos; becomes an apostrophe.
        Assert.Equal("&lt;a href=&quot;x&quot;&gt; &amp;amp;", "<a href=\"x\"> &amp;".EscapeString());
        Assert.Equal("<a href=\"x\"> &amp; 'b'", "&lt;a href=&quot;x&quot;&gt; &amp;amp; &apos;b&apos;".UnEscapeString());
    }
}
