/*
 * Tests the call, conference call and call back on busy services against fixture.Server. The
 * server's State holds each account's call legs, and its Act method changes that state on behalf
 * of the other parties. Before each action, a test starts waiting for the event that the action
 * should cause, and only then acts and awaits. This order means an update that arrives quickly is
 * never missed. Every test ends by hanging up the calls it made, either through the service or on
 * the server, because all tests share one collection fixture and the checks that use Single()
 * expect exactly one leg.
 */
using CYTEREN.Domain.Services.Call;
using CYTEREN.Domain.Services.Call.CallBackOnBusy;
using CYTEREN.Domain.Services.Call.ConferenceCall;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Call.Phone;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using Jalvotro.Onehub.Api.V1.Call;
using Jalvotro.Onehub.Api.V1.Conference;
using Jalvotro.Onehub.Api.V1.Types;
using OneHub.StandIn;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>
/// Alice's calls through the call, conference call and call back on busy services. Other users' sides are played
/// on the stand-in's state (carol dials, bob's phone rings); outside numbers answer at once.
/// </summary>
[Collection(DomainServicesCollection.Name)]
public class CallTests(DomainServicesFixture fixture) : IAsyncLifetime
{
    /// <summary>
    /// Resolved from the fixture's container on each access, through the static Get imported from
    /// DomainServicesFixture.
    /// </summary>
    private static IOneHubCallService Calls => Get<IOneHubCallService>();

    /// <summary>
    /// Runs before each test and returns only once the server listens for both event streams, so
    /// the first call or conference update a test waits for is not lost.
    /// </summary>
    public async Task InitializeAsync()
    {
        await fixture.Server.ListeningAsync<CallEventResponse>();
        await fixture.Server.ListeningAsync<ConferenceCallEventResponse>();
    }

    /// <summary>
    /// Has nothing to release, because each test hangs up its own calls.
    /// </summary>
    public Task DisposeAsync() => Task.CompletedTask;

    [Fact]
    public async Task PlacedCallIsShownProvisionallyThenAsTheServersCallAndHangsUp()
    {
        // The client picks the id as 32 hex digits ("N" format) and passes the same id to both the
        // provisional call and PlaceCallAsync, so the server's call and the provisional call share
        // it.
        var id = Guid.NewGuid().ToString("N");
        // The provisional call exists only on the client, before the server is asked for anything.
        var provisional = Calls.CreateProvisionalCall(id, "+4989555001", "Alice softphone");
        Assert.Equal((OneHubCallState.Provisional, "+4989555001"), (provisional.CallState, provisional.RemoteParticipant.Number));

        // The wait is started before PlaceCallAsync so that a Connected update arriving during the
        // call is still caught.
        var connected = Next(id, OneHubCallState.Connected);
        Assert.Equal(id, await Calls.PlaceCallAsync("+4989555001", id));
        var call = await connected;
        // 201 is the local number the server gives u-alice, and PhoneNames holds just the phone
        // name passed to CreateProvisionalCall.
        Assert.Equal((OneHubCallDirection.Outbound, "201", "Alice softphone"), (call.CallDirection, call.LocalParticipant.Number, call.PhoneNames.Single()));

        var gone = Next(id, OneHubCallState.Disconnected);
        await Calls.HangupCallAsync(id);
        await gone;
        // The empty leg list shows that the hangup reached the server, not just the client's
        // cache.
        Assert.Empty(fixture.Server.State.Account("u-alice").Calls);
    }

    [Fact]
    public async Task IncomingCallIsOfferedAndAcceptedElsewhere()
    {
        var call = await Incoming();
        Assert.Equal(("Carol Cramer", "203", "u-carol"), (call.RemoteParticipant.Name, call.RemoteParticipant.Number, call.RemoteParticipant.UserId));

        // AcceptCallRequested reports the phone the call was on ("ph-alice-soft") together with
        // the target passed to AcceptCallElsewhereAsync.
        var offer = WaitForAsync(Calls.AcceptCallRequested, r => r.CallId == call.Id);
        var connected = Next(call.Id, OneHubCallState.Connected);
        await Calls.AcceptCallElsewhereAsync(call.Id, "workstation-7");
        Assert.Equal(new OneHubAcceptCallRequested(call.Id, "ph-alice-soft", "workstation-7"), await offer);
        await connected;
        // The server-side leg of the caller must be connected as well, not only the local view of
        // the call.
        Assert.Equal(CallState.Connected, CarolsLeg().Call.CallState);
        await HangUp(call.Id);
    }

    [Fact]
    public async Task HeldCallIsResumed()
    {
        var id = await Outside("+4989555002");
        // In this model a held call is reported in the Parked state, and resuming returns it to
        // Connected.
        var held = Next(id, OneHubCallState.Parked);
        await Calls.HoldCallAsync(id);
        await held;
        var resumed = Next(id, OneHubCallState.Connected);
        await Calls.ResumeCallAsync(id);
        await resumed;
        await HangUp(id);
    }

    [Fact]
    public async Task RingingCallIsForwardedToAnotherUser()
    {
        var call = await Incoming();
        // Once forwarded, the ringing call leaves the local side as Disconnected.
        var gone = Next(call.Id, OneHubCallState.Disconnected);
        await Calls.ForwardCallAsync(call.Id, "202");
        await gone;

        // The forwarded call now rings at u-bob, with the caller's number 203 as the remote side.
        // Single() requires exactly one leg.
        var bobs = fixture.Server.State.Account("u-bob").Calls.Single();
        Assert.Equal((CallState.Ringing, "203"), (bobs.Call.CallState, bobs.Call.RemoteParticipant.Number));
        // Bob's leg is never answered, so it is hung up on the server to leave no calls for later
        // tests.
        OnServer(s => s.Hangup(bobs));
    }

    [Fact]
    public async Task BlindTransferConnectsTheTwoOtherSides()
    {
        var fromCarol = await Answered(await Incoming());
        var toOutside = await Outside("+4989555003");
        // Both local calls end when they are joined, so the test waits for both disconnects
        // together.
        var ended = Task.WhenAll(Next(fromCarol, OneHubCallState.Disconnected), Next(toOutside, OneHubCallState.Disconnected));
        await Calls.TransferCallAsync(fromCarol, toOutside);
        await ended;
        // The caller's remaining leg now faces the outside number, which shows that the two other
        // sides were connected to each other.
        Assert.Equal("+4989555003", CarolsLeg().Call.RemoteParticipant.Number);
        OnServer(s => s.Hangup(CarolsLeg()));
    }

    [Fact]
    public async Task ConsultationCallHoldsTheCallAndIsTransferred()
    {
        var fromCarol = await Answered(await Incoming());
        // The consultation call arrives as a separate call whose ConsultationCallId points at the
        // held call and whose state is Consult.
        var consulting = WaitForAsync(Calls.CallUpdated, c => c.ConsultationCallId == fromCarol && c.CallState == OneHubCallState.Consult);
        var held = Next(fromCarol, OneHubCallState.Parked);
        var consultId = await Calls.PlaceConsultationCallAsync(fromCarol, "+4989555004");
        Assert.Equal(consultId, (await consulting).Id);
        await held;

        // PlaceConsultationCallAsync returns a nullable id, which the earlier match against the
        // update has already checked.
        var ended = Task.WhenAll(Next(fromCarol, OneHubCallState.Disconnected), Next(consultId!, OneHubCallState.Disconnected));
        await Calls.TransferConsultationCallAsync(consultId!);
        await ended;
        Assert.Equal("+4989555004", CarolsLeg().Call.RemoteParticipant.Number);
        OnServer(s => s.Hangup(CarolsLeg()));
    }

    [Fact]
    public async Task ParkedCallWaitsInOrbitAndARingingCallIsGrabbed()
    {
        var fromCarol = await Answered(await Incoming());
        var gone = Next(fromCarol, OneHubCallState.Disconnected);
        // Parking ends the local call, while the caller's leg stays on the server in the Parked
        // state.
        await Calls.ParkAndOrbitAsync(fromCarol, "*80");
        await gone;
        Assert.Equal(CallState.Parked, CarolsLeg().Call.CallState);
        OnServer(s => s.Hangup(CarolsLeg()));

        // The u-carol account dials 202, which rings at u-bob (the same number used in the forward
        // test). GrabCallByUserAsync then pulls that ringing call to the local user.
        OnServer(s => s.Dial(s.Account("u-carol"), "202"));
        var grabbed = WaitForAsync(Calls.CallUpdated, c => c.RemoteParticipant.Number == "203" && c.CallState == OneHubCallState.Connected);
        var id = await Calls.GrabCallByUserAsync("u-bob");
        Assert.Equal(id, (await grabbed).Id);
        // After the grab, u-bob holds no leg at all.
        Assert.Empty(fixture.Server.State.Account("u-bob").Calls);

        await HangUp(id!);
        // The test expects the call dialled to 250 to surface with GroupId "g-support", so that it
        // can be grabbed by group.
        OnServer(s => s.Dial(s.Account("u-carol"), "250"));
        var groupCall = WaitForAsync(Calls.CallUpdated, c => c.GroupId == "g-support" && c.CallState == OneHubCallState.Connected);
        var groupCallId = await Calls.GrabCallByGroupAsync("g-support");
        Assert.Equal(groupCallId, (await groupCall).Id);
        await HangUp(groupCallId!);
    }

    [Fact]
    public async Task RecordingStartsAndStopsAndDtmfIsSent()
    {
        var id = await Outside("+4989555005");
        // RecordCallAsync toggles recording. The first call marks the user as recording owner, and
        // the same call again resets RecordBy to Unspecified and IsRecordOwner to false.
        var recording = WaitForAsync(Calls.CallUpdated, c => c.Id == id && c is { RecordBy: OneHubRecordBy.User, IsRecordOwner: true });
        await Calls.RecordCallAsync(id);
        await recording;
        var stopped = WaitForAsync(Calls.CallUpdated, c => c.Id == id && c is { RecordBy: OneHubRecordBy.Unspecified, IsRecordOwner: false });
        await Calls.RecordCallAsync(id);
        await stopped;

        // DTMF digits collect on the server leg in the order they are sent: "12#" then "*9" gives
        // "12#*9".
        await Calls.SendDtmfAsync(id, "12#");
        await Calls.SendDtmfAsync(id, "*9");
        Assert.Equal("12#*9", fixture.Server.State.Account("u-alice").Calls.Single(l => l.Call.CallId.Id == id).Dtmf);
        await HangUp(id);
    }

    [Fact]
    public async Task CallEventsKeepTheCallCurrent()
    {
        var id = await Outside("+4989555006");
        // GetValueOrDefault yields null until the key is present, so the predicate stays false
        // until the value has been set.
        var data = WaitForAsync(Calls.CallUpdated, c => c.Id == id && c.CallData.GetValueOrDefault("note") == "order 42");
        await Calls.SetCallDataAsync(id, "note", "order 42");
        await data;
        // After the switch, the call must list exactly the desk phone and no longer the softphone
        // it was placed from.
        var switched = WaitForAsync(Calls.CallUpdated, c => c.Id == id && c.PhoneNames.SetEquals(["Alice desk phone"]));
        await Calls.SwitchPhoneAsync(id);
        await switched;
        await HangUp(id);
    }

    /// <summary>
    /// The cache's rules: an outbound server call merges into the provisional call of its id; a consultation call is
    /// a call of its own; a call that ends clears the references of the calls that consulted from it; a
    /// provisional call the server never took is removed as it stands.
    /// </summary>
    [Fact]
    public async Task CallCacheMergesProvisionalCallsAndClearsStaleReferences()
    {
        var mainId = Guid.NewGuid().ToString("N");
        // The provisional call here has an empty phone name, so the name checked below can only
        // come from the server's call.
        Calls.CreateProvisionalCall(mainId, "+4989555007", "");
        var merged = Next(mainId, OneHubCallState.Connected);
        await Calls.PlaceCallAsync("+4989555007", mainId);
        // The local participant's name is filled in from the server's call, which shows that the
        // server's call merged into the provisional call with the same id.
        Assert.Equal("Alice Adler", (await merged).LocalParticipant.Name);

        var consulting = WaitForAsync(Calls.CallUpdated, c => c.ConsultationCallId == mainId && c.CallState == OneHubCallState.Consult);
        var consultId = await Calls.PlaceConsultationCallAsync(mainId, "+4989555008");
        Assert.NotEqual(mainId, (await consulting).Id);
        // An empty ConsultationCallId is how the cleared reference to the ended main call appears.
        var cleared = WaitForAsync(Calls.CallUpdated, c => c.Id == consultId && c.ConsultationCallId == "");
        await Calls.HangupCallAsync(mainId);
        Assert.False((await cleared).IsConsultationCall);
        await HangUp(consultId!);

        var neverPlaced = Guid.NewGuid().ToString("N");
        Calls.CreateProvisionalCall(neverPlaced, "+4989555009", "");
        // RemoveCall raises one final update for the call, still in the Provisional state it had.
        var removed = WaitForAsync(Calls.CallUpdated, c => c.Id == neverPlaced);
        Calls.RemoveCall(neverPlaced);
        Assert.Equal(OneHubCallState.Provisional, (await removed).CallState);
        // PhoneService mirrors the call; as it does itself after removing one, it is told the call ended (a lingering
        // provisional call would keep later tests from answering through it).
        var phone = (PhoneService)Get<IPhoneService>();
        phone.Enqueue(() => phone.OnCallUpdatedAsync(new OneHubCall(neverPlaced, OneHubCallState.Disconnected, OneHubCallDirection.Unspecified)));
    }

    [Fact]
    public async Task CallBackOnBusyIsOfferedActivatedAndDeactivated()
    {
        var id = Guid.NewGuid().ToString("N");
        var offered = WaitForAsync(Calls.CallBackOnBusyRequestChanged, r => r.CallId == id);
        await Calls.PlaceCallAsync("203", id);
        Assert.Equal(OneHubCallBackOnBusyState.Available, (await offered).CallBackOnBusyState);

        var callBack = Get<IOneHubCallBackOnBusyService>();
        var active = WaitForAsync(Calls.CallBackOnBusyRequestChanged, r => r.CallId == id && r.CallBackOnBusyState == OneHubCallBackOnBusyState.Active);
        await callBack.ActivateCallBackOnBusyAsync(id);
        await active;
        var inactive = WaitForAsync(Calls.CallBackOnBusyRequestChanged, r => r.CallId == id && r.CallBackOnBusyState == OneHubCallBackOnBusyState.Inactive);
        await callBack.DeactivateCallBackOnBusyAsync(id);
        await inactive;
        await HangUp(id);
    }

    [Fact]
    public async Task ConferenceIsJoinedMutedAndLeft()
    {
        // A fresh room id keeps this seeded conference apart from any earlier one in the shared
        // server state.
        var room = new ConferenceCallRoomId { Id = Guid.NewGuid().ToString("N") };
        // The seeded conference already has u-bob as a moderator participant, with a call id built
        // from the room id.
        OnServer(s => s.Seed.ConferenceCalls.Add(new ConferenceCall
        {
            ConferenceCallRoomId = room,
            ConferenceCallParticipants = { new ConferenceCallParticipant { CallId = new CallId { Id = "bob-in-" + room.Id }, UserId = new UserId { Id = "u-bob" }, Name = "Bob Berger", IsModerator = true } }
        }));
        var conferences = Get<IOneHubConferenceCallService>();
        // The null-conditional operator skips participant updates that have no RemoteParticipant.
        var joined = WaitForAsync(conferences.ConferenceCallParticipantUpdated, p => p.ConferenceCallId == room.Id && p.RemoteParticipant?.UserId == "u-alice");
        await conferences.JoinToConferenceAsync(room.Id);
        var me = await joined;
        // A joining user is listening but is not a moderator, and the joined call is in the
        // ConferenceActive state.
        Assert.Equal((OneHubCallState.ConferenceActive, false, true), (me.CallState, me.IsModerator, me.IsListening));

        var muted = WaitForAsync(conferences.ConferenceCallParticipantUpdated, p => p.CallId == me.CallId && p.IsMuted);
        await conferences.MuteAsync(me.CallId);
        await muted;
        var left = WaitForAsync(conferences.ConferenceCallParticipantUpdated, p => p.CallId == me.CallId && p.CallState == OneHubCallState.Disconnected);
        // Leaving is requested by room id, yet the update that confirms it is matched through the
        // participant's own call id.
        await conferences.LeaveConferenceAsync(room.Id);
        await left;
    }

    /// <summary>The next update of a call that reaches the state (started before the action that leads there).</summary>
    private static Task<OneHubCall> Next(string id, OneHubCallState state) =>
        WaitForAsync(Calls.CallUpdated, c => c.Id == id && c.CallState == state);

    /// <summary>
    /// Applies a change to the server's state, as the other parties or the server itself would.
    /// </summary>
    private void OnServer(Action<OneHubState> change) => fixture.Server.Act(change);

    /// <summary>
    /// Single() throws unless u-carol has exactly one leg, which is why every test hangs up its
    /// calls.
    /// </summary>
    private CallLeg CarolsLeg() => fixture.Server.State.Account("u-carol").Calls.Single();

    /// <summary>Carol calls Alice (201); Alice's call rings.</summary>
    private async Task<OneHubCall> Incoming()
    {
        // Matches only an inbound ringing call from 203, and starts waiting before the dial so the
        // ringing update is caught.
        var ringing = WaitForAsync(Calls.CallUpdated, c => c.CallDirection == OneHubCallDirection.Inbound && c.RemoteParticipant.Number == "203" && c.CallState == OneHubCallState.Ringing);
        OnServer(s => s.Dial(s.Account("u-carol"), "201"));
        return await ringing;
    }

    /// <summary>
    /// Answers on another device named "tests" and returns the id once the call reports Connected.
    /// </summary>
    private static async Task<string> Answered(OneHubCall ringing)
    {
        var connected = Next(ringing.Id, OneHubCallState.Connected);
        await Calls.AcceptCallElsewhereAsync(ringing.Id, "tests");
        return (await connected).Id;
    }

    /// <summary>
    /// Generates a new call id, places the call to the number and returns that id once the call is
    /// connected.
    /// </summary>
    private static async Task<string> Outside(string number)
    {
        var id = Guid.NewGuid().ToString("N");
        var connected = Next(id, OneHubCallState.Connected);
        await Calls.PlaceCallAsync(number, id);
        await connected;
        return id;
    }

    /// <summary>
    /// Hangs up a call and returns only once its Disconnected update has arrived.
    /// </summary>
    private static async Task HangUp(string id)
    {
        var gone = Next(id, OneHubCallState.Disconnected);
        await Calls.HangupCallAsync(id);
        await gone;
    }
}
