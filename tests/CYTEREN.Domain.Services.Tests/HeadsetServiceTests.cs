/*
 * Drives simulated headsets of four vendor SDKs through the program's HeadsetService: calls on
 * Alice's soft phone must show on every headset, and each headset's buttons must act on calls
 * through PhoneService. Each headset is the first device of its SDK's static list, so all tests
 * share the same four devices. Before each test, InitializeAsync awaits the server's
 * ListeningAsync for call, me and presence events, then waits until every headset is idle. Soft
 * phone tests hold it through SoftPhoneAsync with await using, so it is switched off even when an
 * assertion fails. ReconnectAsync signs out and in and waits until the chat is back.
 */
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Chat;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.Presence;
using Jalvotro.Onehub.Api.V1.Call;
using Jalvotro.Onehub.Api.V1.Me;
using Jalvotro.Onehub.Api.V1.Presence;
using NLog;
using NLog.Targets;
using SipAdaptorStandIn;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;
using static CYTEREN.Domain.Services.Tests.Waits;
using EposCallState = EposSdk.CallState;
using EposButton = EposSdk.HeadsetButton;
using EposConnection = EposSdk.EposConnection;
using JabraButton = JabraSDK.ButtonId;
using JabraProvider = JabraSDK.SimulatedNativeProvider;
using PolyButton = PolySdk.PolyButton;
using PolyCallState = PolySdk.PolyCallState;
using PolySession = PolySdk.PolySession;
using UsbBusylight = YealinkUsbSDK.UsbBusylight;
using YealinkButton = YealinkUsbSDK.HidInputDef;
using YealinkConnector = YealinkUsbSDK.IntegrationService;
using YealinkDevice = YealinkUsbSDK.SimulatedDevice;
using YealinkDevices = YealinkUsbSDK.DeviceService;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>
/// The headsets through HeadsetService as DomainServices.Register starts it, on the stand-ins of the four vendor SDKs
/// (one simulated headset each, shared by the whole process): Alice's soft phone calls reach the headsets through
/// PhoneService, and the headsets' buttons reach PhoneService.
/// </summary>
[Collection(DomainServicesCollection.Name)]
public class HeadsetServiceTests(DomainServicesFixture fixture) : IAsyncLifetime
{
    private static IPhoneService Phone => Get<IPhoneService>();
    /// <summary>
    /// Each property reads the first device of its SDK's list anew on every access; the Yealink
    /// entry is cast to its simulated type.
    /// </summary>
    private static JabraSDK.SimulatedDevice Jabra => JabraProvider.Instance.Devices[0];
    private static YealinkDevice Yealink => (YealinkDevice)YealinkDevices.Devices[0];
    private static EposSdk.SimulatedHeadset Epos => EposConnection.Devices[0];
    private static PolySdk.PolyDevice Poly => PolySession.Devices[0];

    /// <summary>The far end of the soft phone's calls from Carol: the stand-in's PBX calling from her number.</summary>
    private static string Carol => "203@" + Get<IAuthenticationService>().NetworkHost;

    public async Task InitializeAsync()
    {
        await fixture.Server.ListeningAsync<CallEventResponse>();
        await fixture.Server.ListeningAsync<MeEventResponse>();
        await fixture.Server.ListeningAsync<PresenceEventResponse>();
        // Waiting for idle keeps a ringing or off-hook headset left by one test from breaking the
        // next.
        await Until(IsIdle);
    }

    public Task DisposeAsync() => Task.CompletedTask;

    /// <summary>
    /// Idle means Jabra and Yealink neither ringing nor off hook and EPOS and Poly in their Idle
    /// call state; IsConnected below wants off hook and Active instead.
    /// </summary>
    private static bool IsIdle() =>
        Jabra is { IsRinging: false, IsOffHook: false } && Yealink is { IsRinging: false, IsOffHook: false } &&
        Epos.CallState == EposCallState.Idle && Poly.CallState == PolyCallState.Idle;

    private static bool IsConnected() =>
        Jabra is { IsRinging: false, IsOffHook: true } && Yealink is { IsRinging: false, IsOffHook: true } &&
        Epos.CallState == EposCallState.Active && Poly.CallState == PolyCallState.Active;

    /// <summary>Alice takes and places her calls on the soft phone, until the returned scope ends.</summary>
    private static async Task<IAsyncDisposable> SoftPhoneAsync()
    {
        // StartSoftPhoneAsync returns only after the primary phone is "SIP/alice-sip" and the SIP
        // registration reports registered.
        await StartSoftPhoneAsync();
        // Disposing the scope runs StopSoftPhoneAsync, which turns the soft phone off and sets the
        // primary phone back to "ph-alice-soft".
        return new Scope(StopSoftPhoneAsync);
    }

    private sealed class Scope(Func<Task> end) : IAsyncDisposable
    {
        public async ValueTask DisposeAsync() => await end();
    }

    /// <summary>Carol calls Alice, whose soft phone rings, and so her headsets.</summary>
    private async Task RingFromCarolAsync()
    {
        // Server.Act makes account u-carol dial 201; the wait checks only Jabra and Poly, so
        // callers check the other headsets themselves.
        fixture.Server.Act(s => s.Dial(s.Account("u-carol"), "201"));
        await Until(() => Jabra.IsRinging && Poly.IsRinging);
    }

    /// <summary>Signs out and in again: the services disconnect and connect.</summary>
    private async Task ReconnectAsync(Func<bool> whileDisconnected)
    {
        // whileDisconnected is polled together with the chat being logged out and its connection
        // gone, so a caller can check a state that holds only between sign-out and sign-in.
        var authentication = Get<IAuthenticationService>();
        var connection = Get<IOneHubConnectionService>();
        var chat = (ChatService)Get<IChatService>();
        await authentication.LogoutAsync(revokeToken: false, deleteToken: false);
        await WaitForAsync(connection.ServicesConnectionStatusChanged, s => s.Disconnected);
        await Until(() => whileDisconnected() && !chat.IsLoggedIn && chat.OpenFireConnection == null);
        await fixture.SignInAsync(authentication, Password);
        await WaitForAsync(connection.ServicesConnectionStatusChanged, s => s.Connected);
        // The chat signs in again too, before the next test uses it.
        await Until(() => chat.IsLoggedIn && chat.IsArchiveSynchronized);
    }

    [Fact]
    public async Task InstalledSdksStartWithTheProgramAndTheirHeadsetsAreListedOnConnect()
    {
        // Both SDKs must report "CYTEREN" as the connected application once the program's services
        // are registered.
        Assert.Equal(("CYTEREN", "CYTEREN"), (JabraProvider.Instance.ConnectedSoftphone, YealinkConnector.ConnectedApplication));
        // A memory target on the "Tracking" logger records only message text, so the metric lines
        // can be compared as plain strings.
        var metrics = new MemoryTarget { Layout = "${message}" };
        LogManager.Setup().LoadConfiguration(configuration => configuration.ForLogger("Tracking").WriteTo(metrics));
        // The second Yealink device is attached before reconnecting, so the headsets listed on
        // connect include it.
        var second = new YealinkDevice(2, 0x0104, "Yealink Second Headset");
        YealinkDevices.Attach(second);
        try
        {
            await ReconnectAsync(() => true);
            // The new product's metric line marks the end of the listing on connect.
            await Until(() => metrics.Logs.Contains("Metric ConnectedHeadset: Yealink Second Headset"));
            // The products changed, the manufacturers did not: only the products are tracked again.
            Assert.Equal(
                ["Metric ConnectedHeadset: EPOS Simulated Headset", "Metric ConnectedHeadset: Jabra Simulated Headset",
                 "Metric ConnectedHeadset: Poly Simulated Headset", "Metric ConnectedHeadset: Yealink Second Headset",
                 "Metric ConnectedHeadset: Yealink Simulated Headset"],
                metrics.Logs.Where(log => log.Contains("Headset")).Order());
        }
        finally
        {
            // The finally removes the extra device and the logging configuration, so later tests
            // see neither.
            YealinkDevices.Detach(second);
            LogManager.Configuration = null;
        }
    }

    [Fact]
    public async Task SoftPhoneIsReadyOnTheHeadsetsWhileTheServicesAreConnected()
    {
        // Ready while connected, not ready during the sign-out, ready again afterwards.
        await Until(() => JabraProvider.Instance.IsSoftphoneReady && YealinkConnector.IsSoftphoneReady);

        await ReconnectAsync(() => !JabraProvider.Instance.IsSoftphoneReady && !YealinkConnector.IsSoftphoneReady);

        await Until(() => JabraProvider.Instance.IsSoftphoneReady && YealinkConnector.IsSoftphoneReady);
    }

    [Fact]
    public async Task CallStateReachesTheHeadsets()
    {
        await using var softPhone = await SoftPhoneAsync();
        await RingFromCarolAsync();
        // Carol's number and name must reach Yealink and Poly, and Jabra must ring without going
        // off hook until the call is answered.
        Assert.Equal(("203", "Carol Cramer"), (Yealink.TalkContact?.Number, Yealink.TalkContact?.Name));
        Assert.Equal(("203", "Carol Cramer"), (Poly.CallerNumber, Poly.CallerName));
        Assert.True(Yealink.IsRinging && Epos.IsRinging && !Jabra.IsOffHook);

        await Phone.AnswerCallAsync();
        await Until(IsConnected);

        await Phone.HangupCallAsync();
        await Until(IsIdle);
    }

    [Fact]
    public async Task DoNotDisturbLightsTheBusyLights()
    {
        var presence = Get<IOneHubPresenceService>();
        var me = Get<IOneHubMeService>();
        // Alice's own presence is subscribed first; DND on must turn Jabra's busylight on and set
        // Yealink's to Busy, DND off sets them back to off and CloseStatus.
        await presence.SubscribeUserPresenceStateAsync("u-alice");
        await me.SetDoNotDisturbAsync(true);
        await Until(() => Jabra.IsBusylightOn && Yealink.Busylight == UsbBusylight.Busy);

        await me.SetDoNotDisturbAsync(false);
        await Until(() => !Jabra.IsBusylightOn && Yealink.Busylight == UsbBusylight.CloseStatus);
        await presence.UnsubscribeUserPresenceStatesAsync("u-alice");
    }

    [Fact]
    public async Task HeadsetButtonsAnswerSendDigitsEndAndRejectCalls()
    {
        await using var softPhone = await SoftPhoneAsync();
        await RingFromCarolAsync();
        // Jabra's off-hook key answers; Yealink's key 1 and Poly's '#' must then reach Carol's end
        // as the digits "1" and "1#".
        Jabra.Press(JabraButton.OffHook);
        await Until(IsConnected);
        // Two headsets' SDKs report on their own threads: the second key is pressed once the first was sent.
        Yealink.Press(YealinkButton.Dial1);
        await Until(() => SipSimulation.ReceivedDigits(Carol) == "1");
        Poly.PressKey('#');
        await Until(() => SipSimulation.ReceivedDigits(Carol) == "1#");
        // Poly's hook key ends the call, and Carol's account must then have no calls left.
        Poly.Press(PolyButton.Hook);
        await Until(IsIdle);
        Assert.Empty(fixture.Server.State.Account("u-carol").Calls);

        await RingFromCarolAsync();
        // Rejecting a ringing call on EPOS must leave Carol without a call too.
        Epos.Press(EposButton.Reject);
        await Until(IsIdle);
        Assert.Empty(fixture.Server.State.Account("u-carol").Calls);
    }

    [Fact]
    public async Task HeadsetKeypadDialsAndRedials()
    {
        await using var softPhone = await SoftPhoneAsync();
        // Dialing "0049895550123" on the Poly keypad must place a call to "+49895550123": the
        // leading "00" becomes "+".
        Poly.Dial("0049895550123");
        await Until(IsConnected);
        Assert.Equal(["+49895550123"], fixture.Server.State.Account("u-alice").Calls.Select(leg => leg.Call.RemoteParticipant.Number));
        // Jabra's off-hook key with false hangs up; the wait also needs Alice's calls at zero, so
        // the redial starts from a clean state.
        Jabra.Press(JabraButton.OffHook, false);
        await Until(() => IsIdle() && fixture.Server.State.Account("u-alice").Calls.Count == 0);

        // Yealink's redial key must call the same number again.
        Yealink.Press(YealinkButton.Redial);
        await Until(IsConnected);
        Assert.Equal(["+49895550123"], fixture.Server.State.Account("u-alice").Calls.Select(leg => leg.Call.RemoteParticipant.Number));
        // EPOS's hook key ends the redialed call.
        Epos.Press(EposButton.Hook);
        await Until(IsIdle);
    }
}
