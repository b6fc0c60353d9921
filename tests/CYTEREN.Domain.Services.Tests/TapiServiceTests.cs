using System.Reactive.Linq;
using System.Reflection;
using System.Xml.Linq;
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.Tapi;
using Jalvotro.Onehub.Api.V1.Call;
using Jalvotro.Onehub.Api.V1.Types;
using OneHub.StandIn;
using SolvaRia.TspClient;
using SolvaRia.TspRegistrySrv;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>
/// The TAPI line of Alice's client: TapiService as DomainServices registers it, registered with the stand-in TSP
/// registry service, which plays the TAPI programs' commands; PhoneService carries them out on the OneHub stand-in,
/// and the line reports the calls back. The settings that stand for the registry point at this test's service.
/// </summary>
[Collection(DomainServicesCollection.Name)]
public sealed class TapiServiceTests(DomainServicesFixture fixture) : IAsyncLifetime
{
    private const string AppId = "6C098B3E-AEA0-470F-81C5-9FBC53AD0FB0";
    private static TapiService Tapi => (TapiService)Get<ITapiService>();
    private TspRegistryService _service = new(0, "CYTEREN Line 1");

    public async Task InitializeAsync()
    {
        await fixture.Server.ListeningAsync<CallEventResponse>();
        PointRegistryAt(_service.Port);
    }

    public async Task DisposeAsync()
    {
        Tapi.UnRegister();
        await Settled();
        _service.Dispose();
        await Waits.Until(() => !Tapi.IsConnected());
        await Settled();
    }

    [Fact]
    public async Task RegistersItsLineFromItsConnectionsPortAndKeepsTheRegistrationAlive()
    {
        var request = await RegisterAsync();
        Assert.Equal([AppId, "CYTEREN", Environment.UserName], Attributes(request, "appId", "appName", "windowsUserName"));
        var registration = Assert.Single(_service.Registrations);
        Assert.Equal(((int)request.Attribute("tcpPort")!, "CYTEREN Line 1"), (registration.Key, registration.Value.TapiLineName));

        // Only a client that took the registration response keeps it alive (else it registers again every 5 s).
        var keepAlive = await _service.ReceiveAsync("UpdateClient", seconds: 40);
        Assert.Equal(registration.Key, (int)keepAlive.Attribute("tcpPort")!);
    }

    [Fact]
    public async Task RegistersAgainWhenTheServiceComesBackAndWithoutALineStaysRegistered()
    {
        await RegisterAsync();
        var port = _service.Port;
        _service.Dispose();
        _service = new TspRegistryService(port, "Other Line");

        await _service.ReceiveAsync("RegisterClient");
        Assert.Null(Assert.Single(_service.Registrations).Value.TapiLineName);
        // A registered client unregisters when told to; one the service refused would send nothing.
        Tapi.UnRegister();
        await _service.ReceiveAsync("UnregisterClient");
    }

    [Fact]
    public async Task LogLevelReachesTheServiceOnceRegistered()
    {
        await Tapi.SetLogLevelAsync(3);
        await RegisterAsync();
        await Tapi.SetLogLevelAsync(5);

        var setLogLevel = await _service.ReceiveAsync();
        Assert.Equal(("SetLogLevel", "5"), (setLogLevel.Name.LocalName, (string?)setLogLevel.Attribute("logLevel")));
    }

    [Fact]
    public async Task LineIsUnregisteredOnceWhenTheServerConnectionDrops()
    {
        await RegisterAsync();
        var authentication = Get<IAuthenticationService>();
        var connection = Get<IOneHubConnectionService>();
        await authentication.LogoutAsync(revokeToken: false, deleteToken: false);

        var unregister = await _service.ReceiveAsync("UnregisterClient");
        Assert.Equal(["False", "False"], Attributes(unregister, "clientConnected", "sipConnected"));
        Assert.Empty(_service.Registrations);
        Tapi.UnRegister();
        await Settled();
        await Tapi.SetLogLevelAsync(2);
        Assert.Equal("SetLogLevel", (await _service.ReceiveAsync()).Name.LocalName);

        var connected = WaitForAsync(connection.ServicesConnectionStatusChanged.Skip(1), s => s.Connected);
        Assert.Equal(ConnectionState.Connected, (await fixture.SignInAsync(authentication, Password)).State);
        await connected;
    }

    [Fact]
    public async Task CallPlacedFromTheLineIsReportedUnderItsIdAndHungUp()
    {
        await RegisterAsync();
        var connected = await PlacedFromLineAsync("0895550141");
        var id = (string)connected.Attribute("clientCallId")!;
        Assert.Equal(["1000", "True"], Attributes(connected, "permanentLineId", "isCaller"));
        Assert.Equal(["201", "Alice Adler", "+49895550141"], [.. Attributes(connected.Element("Self")!, "phoneNumber", "name"),
            .. Attributes(connected.Element("Peer")!, "phoneNumber")]);

        await HangUpAsync(id);
        Assert.DoesNotContain(AlicesLegs(), l => l.Call.RemoteParticipant.Number == "+49895550141");
    }

    [Fact]
    public async Task RingingCallIsAcceptedFromTheLine()
    {
        // It rings on Alice's soft phone, which is not in use here: the server is asked to have it taken elsewhere.
        var me = Get<IOneHubMeService>();
        await me.SetPrimaryPhoneAsync("SIP/alice-sip");
        await WaitForAsync(me.PrimaryPhoneChanged, phone => phone?.Id == "SIP/alice-sip");
        await RegisterAsync();
        var id = await RingingFromCarolAsync();
        _service.SendCommand(AppId, "acceptCall", ("clientCallId", id));
        await CallStateAsync(id, "Connected");
        Assert.Equal(CallState.Connected, CarolsLeg().Call.CallState);
        await HangUpAsync(id);
        await me.SetPrimaryPhoneAsync("ph-alice-soft");
    }

    [Fact]
    public async Task CallIsHeldAndResumedFromTheLine()
    {
        await RegisterAsync();
        var id = await PlacedIdAsync("0895550142");
        _service.SendCommand(AppId, "holdCall", ("clientCallId", id));
        await CallStateAsync(id, "Parked");
        _service.SendCommand(AppId, "resumeCall", ("clientCallId", id));
        await CallStateAsync(id, "Connected");
        await HangUpAsync(id);
    }

    [Fact]
    public async Task ActiveCallIsTransferredToTheHeldOneFromTheLine()
    {
        await RegisterAsync();
        var held = await PlacedIdAsync("0895550143");
        _service.SendCommand(AppId, "holdCall", ("clientCallId", held));
        await CallStateAsync(held, "Parked");
        var active = await PlacedIdAsync("0895550144");

        _service.SendCommand(AppId, "transferCall", ("clientCallId", active), ("clientCallOnHoldId", held));
        var removed = new HashSet<string> { held, active };
        await LineSendsAsync("CallRemoved", e => removed.Remove((string)e.Attribute("clientCallId")!) && removed.Count == 0);
    }

    [Fact]
    public async Task RingingCallIsForwardedFromTheLine()
    {
        await RegisterAsync();
        var id = await RingingFromCarolAsync();
        _service.SendCommand(AppId, "forwardCall", ("clientCallId", id), ("phoneNumber", "202"));
        await RemovedAsync(id);

        var bobs = fixture.Server.State.Account("u-bob").Calls.Single();
        Assert.Equal((CallState.Ringing, "203"), (bobs.Call.CallState, bobs.Call.RemoteParticipant.Number));
        fixture.Server.Act(s => s.Hangup(bobs));
    }

    [Fact]
    public async Task AttendedTransferPlacesAConsultationCallFromTheLine()
    {
        await RegisterAsync();
        var id = await PlacedIdAsync("0895550145");
        _service.SendCommand(AppId, "attendedTransferCall", ("clientCallId", id), ("phoneNumber", "040777145"));
        var consult = await LineSendsAsync("CallState", e => (string?)e.Attribute("callState") == "Consult");
        Assert.Equal("+4940777145", (string?)consult.Element("Peer")!.Attribute("phoneNumber"));
        var main = AlicesLegs().Single(l => l.Call.RemoteParticipant.Number == "+49895550145");
        Assert.Equal(CallState.Parked, main.Call.CallState);

        await HangUpAsync((string)consult.Attribute("clientCallId")!);
        await HangUpAsync(id);
    }

    [Fact]
    public async Task DtmfIsPlayedFromTheLine()
    {
        await RegisterAsync();
        var id = await PlacedIdAsync("0895550146");
        _service.SendCommand(AppId, "playDtmf", ("clientCallId", id), ("digits", "12#"));
        await Waits.Until(() => AlicesLegs().Single(l => l.Call.RemoteParticipant.Number == "+49895550146").Dtmf == "12#");
        await HangUpAsync(id);
    }

    private static void PointRegistryAt(int port)
    {
        Environment.SetEnvironmentVariable("SolvaRia_TspRegistrySrv_RunningState", "1");
        Environment.SetEnvironmentVariable("SolvaRia_TspRegistrySrv_TcpPort", port.ToString());
    }

    /// <summary>
    /// TapiService registers (RegisterAsync) as the server connection comes up; RegisterAsync first starts the
    /// Windows service SolvaRia.TspRegistrySrv through the service control, which gives up off Windows and leaves
    /// registration off. What it does once the service runs is done here by name (no seam in the code lets a test
    /// past that step): registration enabled, the registration timer started.
    /// </summary>
    private async Task<XElement> RegisterAsync()
    {
        typeof(RegistryServiceTcpLink).GetField("_enableRegistration", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(Tapi, true);
        typeof(RegistryServiceTcpLink).GetMethod("StartReRegistrationTimer", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(Tapi, null);
        return await _service.ReceiveAsync("RegisterClient");
    }

    /// <summary>Waits until what TapiService queued so far is done.</summary>
    private static Task Settled()
    {
        var done = new TaskCompletionSource();
        Tapi.Enqueue(() => { done.SetResult(); return Task.CompletedTask; });
        return done.Task;
    }

    /// <summary>A TAPI program places a call on the line; returns the call's connected state.</summary>
    private Task<XElement> PlacedFromLineAsync(string number)
    {
        var id = "tapi-" + Guid.NewGuid().ToString("N");
        _service.SendCommand(AppId, "placeCall", ("phoneNumber", number), ("requestedClientCallId", id));
        return CallStateAsync(id, "Connected");
    }

    private async Task<string> PlacedIdAsync(string number) => (string)(await PlacedFromLineAsync(number)).Attribute("clientCallId")!;

    /// <summary>Carol calls Alice (201); the line reports the call ringing.</summary>
    private async Task<string> RingingFromCarolAsync()
    {
        fixture.Server.Act(s => s.Dial(s.Account("u-carol"), "201"));
        var ringing = await LineSendsAsync("CallState", e => (string?)e.Attribute("callState") == "Ringing"
            && (string?)e.Element("Peer")!.Attribute("name") == "Carol Cramer");
        return (string)ringing.Attribute("clientCallId")!;
    }

    private async Task HangUpAsync(string id)
    {
        _service.SendCommand(AppId, "hangupCall", ("clientCallId", id));
        await RemovedAsync(id);
    }

    private Task RemovedAsync(string id) => LineSendsAsync("CallRemoved", e => (string?)e.Attribute("clientCallId") == id);

    private Task<XElement> CallStateAsync(string id, string state) =>
        LineSendsAsync("CallState", e => (string?)e.Attribute("clientCallId") == id && (string?)e.Attribute("callState") == state);

    /// <summary>The next message of that name the line sends that matches (others are passed over).</summary>
    private async Task<XElement> LineSendsAsync(string name, Func<XElement, bool> match)
    {
        while (true)
        {
            var content = await _service.ReceiveAsync(name);
            if (match(content)) return content;
        }
    }

    private IEnumerable<CallLeg> AlicesLegs() => fixture.Server.State.Account("u-alice").Calls;

    private CallLeg CarolsLeg() => fixture.Server.State.Account("u-carol").Calls.Single();

    private static string[] Attributes(XElement element, params string[] names) =>
        names.Select(name => (string?)element.Attribute(name) ?? "<missing>").ToArray();
}
