using System.Reactive.Linq;
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.Group;
using CYTEREN.Domain.Services.Group.Models;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.Presence;
using CYTEREN.Domain.Services.Presence.Models;
using CYTEREN.Domain.Services.Queue;
using CYTEREN.Domain.Services.SipDevice;
using CYTEREN.Domain.Services.SipDevice.Models;
using CYTEREN.Domain.Services.User;
using CYTEREN.Domain.Services.User.Models;
using CYTEREN.Domain.Services.UserIdLookup;
using CYTEREN.Domain.Services.UserIdLookup.Models;
using CYTEREN.Domain.Services.Vip;
using DynamicData;
using Google.Protobuf.WellKnownTypes;
using Grpc.Net.Client;
using Jalvotro.Onehub.Api.V1.Call;
using Jalvotro.Onehub.Api.V1.Me;
using Jalvotro.Onehub.Api.V1.Presence;
using Jalvotro.Onehub.Api.V1.Queue;
using Jalvotro.Onehub.Api.V1.Sfpbx.Group;
using Jalvotro.Onehub.Api.V1.Sipdevice;
using Jalvotro.Onehub.Api.V1.Types;
using OneHub.StandIn;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>Alice, the users and groups she sees, their presence, her SIP device and her queues.</summary>
[Collection(DomainServicesCollection.Name)]
public class PeopleTests(DomainServicesFixture fixture) : IAsyncLifetime
{
    /// <summary>
    /// Before each test, the server's ListeningAsync is awaited once for each event response type
    /// the tests depend on.
    /// </summary>
    public async Task InitializeAsync()
    {
        await fixture.Server.ListeningAsync<MeEventResponse>();
        await fixture.Server.ListeningAsync<PresenceEventResponse>();
        await fixture.Server.ListeningAsync<GroupEventResponse>();
        await fixture.Server.ListeningAsync<QueueCallEventResponse>();
        await fixture.Server.ListeningAsync<SipDeviceEventResponse>();
        await fixture.Server.ListeningAsync<CallEventResponse>();
    }

    public Task DisposeAsync() => Task.CompletedTask;

    [Fact]
    public async Task MeHoldsTheOwnUserPhonesPermissionsAndAvatar()
    {
        var me = Get<IOneHubMeService>();
        // The user name carries a bracketed suffix ("[edge-1]") that the search results in other
        // tests also show.
        Assert.Equal(("u-alice", "Alice Adler [edge-1]"), (me.User.Id, me.User.Name));
        Assert.True(me.IsUserMe("u-alice"));
        Assert.Equal(["Alice softphone", "Alice desk phone", "SIP/alice-sip"], (await me.GetPhonesAsync()).Select(p => p.Name));
        Assert.Equal("ph-alice-soft", me.PrimaryPhone!.Id);
        Assert.Equal("+49301234201", (await me.GetPhoneNumbersConfigAsync())!.ExternalPhoneNumber.ResolvedNumber);

        Assert.True(me.IsPermissionGranted("journal"));
        Assert.False(me.IsPermissionGranted("queue_supervisor"));
        // Ensuring a permission that is not yet granted grants it, and the permission is reported
        // as granted from then on.
        Assert.True(await me.EnsurePermissionGrantedAsync("queue_supervisor"));
        Assert.True(me.IsPermissionGranted("queue_supervisor"));

        // The wait targets the desk phone specifically, so an earlier notification for another
        // phone does not complete it.
        var primary = WaitForAsync(me.PrimaryPhoneChanged, p => p?.Id == "ph-alice-desk");
        await me.SetPrimaryPhoneAsync("ph-alice-desk");
        await primary;
        // The softphone is restored as primary, which the assert above expects at the start of
        // this test.
        await me.SetPrimaryPhoneAsync("ph-alice-soft");

        var users = Get<IOneHubUserService>();
        // The current avatar is kept so it can be restored at the end of the test.
        var before = await users.GetAvatarAsync("u-alice");
        var changed = WaitForAsync(me.AvatarChanged, _ => true);
        // 3 bytes followed by 2000 zero bytes gives the 2003 bytes checked below.
        await me.UpdateAvatarAsync([1, 2, 3, .. new byte[2000]]);
        await changed;
        Assert.Equal(2003, (await users.GetAvatarAsync("u-alice")).Length);
        await me.UpdateAvatarAsync(before);
    }

    [Fact]
    public async Task SoftPhoneGetsItsSipCredentialsAndLearnsOfATakeover()
    {
        var sipDevice = Get<IOneHubSipDeviceService>();
        // The configuration event is awaited only after registration. Starting the wait first
        // ensures the event raised during registration is caught.
        var config = WaitForAsync(sipDevice.SipDeviceConfigChanged, _ => true);
        Assert.Equal("SIP/alice-sip", await sipDevice.RegisterSoftPhoneAsync());
        Assert.Equal(new OneHubSipDeviceConfig("127.0.0.1", "alice-sip", "alice-sip-secret", "127.0.0.1", 5060), await config);
        // Registering a second time returns the same device name.
        Assert.Equal("SIP/alice-sip", await sipDevice.RegisterSoftPhoneAsync());

        var takenOver = WaitForAsync(sipDevice.SipDeviceRegisteredElsewhere, _ => true);
        // A separate client using Alice's token registers another SIP device, and the service is
        // expected to report this as a registration elsewhere.
        await OtherDevice().RegisterSipDeviceAsync(new RegisterSipDeviceRequest { SipDeviceId = new SipDeviceId { Id = "desk-phone-of-alice" } });
        await takenOver;
    }

    [Fact]
    public async Task PresenceOfUsersFollowsTheirCallsAndOwnChanges()
    {
        var presence = Get<IOneHubPresenceService>();
        var bob = await presence.SubscribeUserPresenceStateAsync("u-bob");
        Assert.Equal((OneHubChatState.Away, "back at 3", OneHubTelephonyState.Available), (bob.ChatState, bob.ChatStateMessage, bob.TelephonyState));
        var ringing = WaitForAsync(bob.TelephonyStateChanged, s => s == OneHubTelephonyState.Ringing);
        // Carol dials 202, Bob's internal number, which puts Bob into Ringing.
        fixture.Server.Act(s => s.Dial(s.Account("u-carol"), "202"));
        await ringing;
        // Carol has exactly one call at this point, so Single() picks it out to hang up.
        fixture.Server.Act(s => s.Hangup(s.Account("u-carol").Calls.Single()));
        await WaitForAsync(bob.TelephonyStateChanged, s => s == OneHubTelephonyState.Available);

        var alice = (await presence.SubscribeUserPresenceStatesAsync(["u-alice"])).Single();
        var me = Get<IOneHubMeService>();
        var doNotDisturb = WaitForAsync(alice.DoNotDisturbChanged, on => on);
        var message = WaitForAsync(alice.ChatStateMessageChanged, m => m == "in a meeting");
        await me.SetDoNotDisturbAsync(true);
        await me.SetChatPresenceMessageAsync("in a meeting");
        // The do-not-disturb and message waits were both started before the two changes, so they
        // can complete in either order.
        await Task.WhenAll(doNotDisturb, message);
        // Both changes are undone so other tests find Alice without do-not-disturb and with an
        // empty message.
        await me.SetDoNotDisturbAsync(false);
        await me.SetChatPresenceMessageAsync("");
        await presence.UnsubscribeUserPresenceStatesAsync("u-bob", "u-alice");
    }

    [Fact]
    public async Task PresenceOfGroupsFollowsTheirCalls()
    {
        var presence = Get<IOneHubPresenceService>();
        var support = (await presence.SubscribeGroupPresenceStatesAsync(["g-support"])).Single();
        Assert.Equal(OneHubTelephonyState.Available, support.TelephonyState);
        var ringing = WaitForAsync(presence.GroupPresenceStateChanged, s => s.Id == "g-support" && s.TelephonyState == OneHubTelephonyState.Ringing);
        // 250 is the Support group's internal number, so dialling it rings the group.
        fixture.Server.Act(s => s.Dial(s.Account("u-carol"), "250"));
        await ringing;
        fixture.Server.Act(s => s.Hangup(s.Account("u-carol").Calls.Single()));
        await WaitForAsync(support.TelephonyStateChanged, s => s == OneHubTelephonyState.Available);
        await presence.UnsubscribeGroupPresenceStatesAsync("g-support");
    }

    /// <summary>
    /// Subscriptions to one user are counted: every subscriber shares one state and one server subscription, which
    /// ends with the last unsubscribe only.
    /// </summary>
    [Fact]
    public async Task PresenceSubscriptionsAreSharedAndCounted()
    {
        var presence = Get<IOneHubPresenceService>();
        // Carol is subscribed twice here, once on her own and once in the list with Bob, so her
        // count is two.
        var first = await presence.SubscribeUserPresenceStateAsync("u-carol");
        var second = (await presence.SubscribeUserPresenceStatesAsync(["u-carol", "u-bob"]))[0];
        Assert.Same(first, second);
        // Carol starts with do-not-disturb on in the seed.
        Assert.True(first.DoNotDisturb);

        // This removes one of Carol's two subscriptions and Bob's only one. The server keeps Carol
        // subscribed but drops Bob.
        await presence.UnsubscribeUserPresenceStatesAsync("u-carol", "u-bob");
        Assert.Contains("u-carol", fixture.Server.State.Account("u-alice").PresenceSubscriptions);
        Assert.DoesNotContain("u-bob", fixture.Server.State.Account("u-alice").PresenceSubscriptions);
        // Carol's last subscription ends, which removes her server subscription as well.
        await presence.UnsubscribeUserPresenceStatesAsync("u-carol");
        Assert.DoesNotContain("u-carol", fixture.Server.State.Account("u-alice").PresenceSubscriptions);
        // After the count has reached zero, subscribing again creates a new state object instead
        // of reusing the old one.
        Assert.NotSame(first, await presence.SubscribeUserPresenceStateAsync("u-carol"));
        await presence.UnsubscribeUserPresenceStatesAsync("u-carol");
    }

    [Fact]
    public async Task UsersAreFetchedSearchedAndTheirIdsLookedUp()
    {
        var users = Get<IOneHubUserService>();
        var bob = await users.GetUserAsync("u-bob");
        Assert.Equal(("Bob", "Berger", "202"), (bob!.FirstName, bob.LastName, bob.InternalPhoneNumber!.SubscriberNumber));
        Assert.Equal("Bob Berger [edge-1]", users.TryResolveUserName("u-bob"));
        // A partial address like "carol@" is enough for an email search.
        Assert.Equal(["u-carol"], (await users.SearchUsersAsync("carol@", OneHubUserSearchType.Email)).Select(u => u.Id));
        Assert.Equal(["u-bob"], (await users.SearchUsersAsync("+49301234202", OneHubUserSearchType.PhoneNumber)).Select(u => u.Id));
        // All six seeded users come back, sorted by last name in ascending order.
        Assert.Equal(["Adler", "Berger", "Cramer", "Dorn", "Eck", "Fink"], (await users.GetUsersAsync(OneHubUserOrderBy.LastName, Common.OneHubOrderDirection.Ascending)).Select(u => u.LastName));
        Assert.NotEmpty(await users.GetAvatarAsync("u-alice"));
        // A user without an avatar yields an empty result, not null.
        Assert.Empty(await users.GetAvatarAsync("u-bob"));

        var lookup = Get<IOneHubUserIdLookupService>();
        // The same triple of account id, user id and OneHub user id is expected from each of the
        // three lookups.
        var ids = new OneHubUserIds("acc-bob", "u-bob", "oh-bob");
        Assert.Equal(ids, await lookup.GetUserIdsFromAccountId("acc-bob"));
        Assert.Equal(ids, await lookup.GetUserIdsFromUserId("u-bob"));
        Assert.Equal(ids, await lookup.GetUserIdsFromOneHubUserId("oh-bob"));
        // An unknown account id gives null.
        Assert.Null(await lookup.GetUserIdsFromAccountId("acc-nobody"));
    }

    [Fact]
    public async Task VipsAreShownWithTheirDetailsInOrderAndStored()
    {
        var vips = Get<IVipService>();
        // The observable list follows the service's changes, and Waits.Until polls its count after
        // each Replace.
        using var list = vips.Connect().AsObservableList();
        vips.Replace(["u-carol", "u-bob"]);
        await Waits.Until(() => list.Count == 2);
        // VIPs keep the order given to Replace (Carol before Bob), not alphabetical order.
        Assert.Equal(["Cramer", "Berger"], list.Items.Select(vip => vip.User.LastName));

        vips.Replace(["u-bob"]);
        await Waits.Until(() => list.Count == 1);
        Assert.Equal("Berger", list.Items.Single().User.LastName);
        // The VIP list is written to vips.xml in the settings folder.
        Assert.Contains("u-bob", File.ReadAllText(CYTEREN.Utils.CommonUtils.GetCombinedSettingsPath("vips.xml")));
        // The list is cleared so other tests start without VIPs.
        vips.Replace([]);
    }

    [Fact]
    public async Task GroupsAreListedFoundAndLoggedOnAndOff()
    {
        var groups = Get<IOneHubGroupService>();
        // The first published membership list may be empty, so the test waits for a non-empty one.
        var listed = await WaitForAsync(groups.GroupMembershipsChanged, list => list.Count > 0);
        // The names are sorted before comparing because the arrival order of memberships is not
        // fixed.
        Assert.Equal(["Support", "Team"], listed.Select(m => m.Name).Order());
        var support = listed.Single(m => m.Id == "g-support");
        Assert.Equal(("g-support", "Support", true), (support.Id, support.Name, support.IsLoggedOn));
        Assert.Equal("Support", groups.TryResolveGroupName("g-support"));
        // The partial name "supp" finds the Support group, whose internal number is 250.
        Assert.Equal("250", (await groups.SearchGroupsAsync("supp", OneHubGroupSearchType.Name)).Single().InternalPhoneNumber.SubscriberNumber);

        var off = WaitForAsync(support.IsLoggedOnChanged, on => !on);
        await groups.LogOffAsync("g-support");
        await off;
        // Logging back on restores the logged-on state asserted at the start of the test.
        var on = WaitForAsync(support.IsLoggedOnChanged, on => on);
        await groups.LogOnAsync("g-support");
        await on;
    }

    [Fact]
    public async Task QueueShowsItsAgentsAndCallsAndAQueuedCallIsGrabbed()
    {
        var queues = Get<IOneHubQueueService>();
        Assert.Equal("Hotline", queues.GetQueues().Single().Name);
        using var agents = queues.ConnectQueueAgents("q-hotline").AsObservableList();
        // The expected list shows Alice not paused in the queue and Bob paused.
        Assert.Equal([("Alice Adler", false), ("Bob Berger", true)], agents.Items.Select(a => (a.Name, a.InQueuePause)));

        using var calls = queues.ConnectQueueCalls("q-hotline").AsObservableList();
        // The wait is started before the call is injected, so the added event cannot be missed.
        var queued = WaitForAsync(calls.Connect().ToCollection(), c => c.Any(q => q.Number == "+4940777123"));
        fixture.Server.Act(s =>
        {
            // The call is added to the seed and announced to every account with a QueueCallAdded
            // event, as if a caller had just joined the queue.
            var call = new QueueCall { CallId = new CallId { Id = "qc-dora" }, CallerName = "Dora Dietz", CallerNumber = "+4940777123", Position = 2, QueueCallState = QueueCallState.Waiting, IncomingTime = OneHubState.Now() };
            s.Seed.QueueCalls.Add(new QueuedCall { QueueId = "q-hotline", Call = call });
            foreach (var account in s.Accounts) s.Publish(account, new QueueCallEventResponse { QueueCallAdded = new() { QueueId = new QueueId { Id = "q-hotline" }, QueueCalls = { call } } });
        });
        var dora = (await queued).Single(q => q.Number == "+4940777123");

        // This is the call service, named with an underscore because calls already holds the
        // queue's call list.
        var calls_ = Get<Call.IOneHubCallService>();
        // Both waits are started before the grab. The grabbed call should leave the queue list and
        // show up connected to the caller's number.
        var connected = WaitForAsync(calls_.CallUpdated, c => c.RemoteParticipant.Number == "+4940777123" && c.CallState == Call.Models.OneHubCallState.Connected);
        var removed = WaitForAsync(calls.Connect().ToCollection(), c => c.All(q => q.CallId != "qc-dora"));
        await queues.GrabQueueCallAsync("q-hotline", dora.CallId);
        await removed;
        var call_ = await connected;
        // The test hangs up the connected call and waits for it to be reported Disconnected, so no
        // call is left open for other tests.
        var gone = WaitForAsync(calls_.CallUpdated, c => c.Id == call_.Id && c.CallState == Call.Models.OneHubCallState.Disconnected);
        await calls_.HangupCallAsync(call_.Id);
        await gone;
    }

    /// <summary>Another device of Alice's, talking to the server with her token.</summary>
    private SipDeviceService.SipDeviceServiceClient OtherDevice() =>
        new(GrpcChannel.ForAddress(fixture.Server.Address, new GrpcChannelOptions
        {
            HttpClient = Get<Common.IHttpClientFactoryService>().CreateHttpClient(new Connection.GrpcHttpHeaderHandler(() => Get<IAuthenticationService>().AccessToken))
        }));
}
