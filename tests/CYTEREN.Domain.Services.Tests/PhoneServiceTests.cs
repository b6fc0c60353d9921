/*
 * Drives the phone service against the simulated server and SIP network, and checks the call
 * groups it publishes. Each test keeps a live list from Connect, finds its group by the normalized
 * peer number, and polls that group object because it changes in place rather than being replaced.
 * The tests share the fixture's server and services. Tests that switch the soft phone or the
 * primary phone put the primary phone back to "ph-alice-soft" at the end, so later tests start
 * from the same device.
 */
using System.Reactive.Linq;
using CYTEREN.Domain.Services.Call;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Call.Phone.Models;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.SIP;
using DynamicData;
using Jalvotro.Onehub.Api.V1.Call;
using Jalvotro.Onehub.Api.V1.Me;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>
/// Alice's calls as PhoneService joins them into call groups: server calls on her desk phone, and calls on her soft
/// phone, which the stand-in's PBX rings on the simulated SIP network where SipService's user agent takes them.
/// </summary>
[Collection(DomainServicesCollection.Name)]
public class PhoneServiceTests(DomainServicesFixture fixture) : IAsyncLifetime
{
    private static IPhoneService Phone => Get<IPhoneService>();

    /// <summary>
    /// Before each test, this waits until the client listens to the call and me event streams, so
    /// events raised by the test's first action are not lost.
    /// </summary>
    public async Task InitializeAsync()
    {
        await fixture.Server.ListeningAsync<CallEventResponse>();
        await fixture.Server.ListeningAsync<MeEventResponse>();
    }

    public Task DisposeAsync() => Task.CompletedTask;

    [Fact]
    public async Task CallsOnTheDeskPhoneFormCallGroupsWithTheirConsultationCalls()
    {
        // The observable list follows Connect's changes until it is disposed at the end of the
        // test, so the groups read from it keep changing and can be polled.
        using var groups = Phone.Connect().AsObservableList();
        await Phone.PlaceCallWithPhoneAsync("00895550121", "ph-alice-desk", PhoneNumberSource.IsUserInput);
        // The group is matched by the peer number as the server reports it, "+49895550121", not by
        // the digits dialed, "00895550121".
        var group = await Eventually(() => groups.Items.FirstOrDefault(g => g.PrimaryCallParticipant?.PeerNumber == "+49895550121"));
        await Until(() => group.CallState == OneHubCallState.Connected);
        var main = group.PrimaryCallParticipant;
        Assert.Equal(("Alice desk phone", OneHubCallDirection.Outbound), (main.PhoneNames, group.CallDirection));

        // The consultation call is placed against the main participant's id, and the test expects
        // it to join the main call's group as a second participant.
        await Phone.PlaceConsultationCallAsync("0040777123", main.CallParticipantId, PhoneNumberSource.IsUserInput);
        await Until(() => group.CallParticipants.Count == 2);
        var consult = group.CallParticipants.Single(p => p != main);
        Assert.Equal(("+4940777123", true), (consult.PeerNumber, consult.IsConsultationCall));
        // The consultation call must not also appear as a group of its own: exactly one group may
        // contain it.
        Assert.Single(groups.Items, g => g.CallParticipants.Contains(consult));

        // The consultation call is hung up before the main call. The group is expected to leave
        // the list only after both are gone.
        await Phone.HangupCallAsync(consult.CallParticipantId);
        await Phone.HangupCallAsync(main.CallParticipantId);
        await Until(() => !groups.Items.Contains(group));
    }

    [Fact]
    public async Task CallRingingOnASoftPhoneElsewhereIsAcceptedThroughTheServer()
    {
        // With the soft phone switched off there is no local user agent, so the ringing group can
        // only be accepted through the server and IsAnswerLocalSipCallPossible must read false.
        await Phone.SetUseSoftPhoneAsync(false);
        var me = Get<IOneHubMeService>();
        await me.SetPrimaryPhoneAsync("SIP/alice-sip");
        // The primary phone change comes back through the me service's stream, and the call is
        // dialed only after that change has arrived.
        await WaitForAsync(me.PrimaryPhoneChanged, phone => phone?.Id == "SIP/alice-sip");
        using var groups = Phone.Connect().AsObservableList();
        fixture.Server.Act(s => s.Dial(s.Account("u-carol"), "201"));
        var group = await Eventually(() => groups.Items.FirstOrDefault(g => g.PrimaryCallParticipant?.PeerNumber == "203" && g.CallState == OneHubCallState.Ringing));
        Assert.Equal((true, false), (group.IsAcceptCallElsewherePossible, group.IsAnswerLocalSipCallPossible));

        // Answering by participant id goes through the server, because the SIP device has no local
        // user agent here.
        await Phone.AnswerCallAsync(group.PrimaryCallParticipant.CallParticipantId);
        await Until(() => group.CallState == OneHubCallState.Connected);
        // With no id passed, the hangup is expected to end the one connected call, and the group
        // then leaves the list.
        await Phone.HangupCallAsync();
        await Until(() => !groups.Items.Contains(group));
        await me.SetPrimaryPhoneAsync("ph-alice-soft");
    }

    [Fact]
    public async Task SoftPhoneTakesCallsRungOnItAndPlacesCallsThroughIt()
    {
        var me = Get<IOneHubMeService>();
        var sip = Get<ISipService>();
        using var groups = Phone.Connect().AsObservableList();
        await Phone.SetUseSoftPhoneAsync(false);
        // The flag is set while the soft phone is off, so the next switch-on also makes the SIP
        // device the primary phone.
        Phone.SelectSoftPhoneOnLogin = true;
        // Waiting starts before the switch, so a primary phone change raised during
        // SetUseSoftPhoneAsync is not missed.
        var primary = WaitForAsync(me.PrimaryPhoneChanged, phone => phone?.Id == "SIP/alice-sip");
        await Phone.SetUseSoftPhoneAsync(true);
        await primary;
        await WaitForAsync(sip.SipRegistrationStateChanged, state => state?.IsRegistered == true);

        fixture.Server.Act(s => s.Dial(s.Account("u-carol"), "201"));
        // Here the group must offer a local SIP answer, because the soft phone is registered on
        // the simulated SIP network.
        var incoming = await Eventually(() => groups.Items.FirstOrDefault(g => g.PrimaryCallParticipant?.PeerNumber == "203" && g.IsAnswerLocalSipCallPossible));
        Assert.Equal(OneHubCallState.Ringing, incoming.CallState);
        // Accepting elsewhere through the call service is expected to end with the group connected
        // and mute possible.
        await Get<IOneHubCallService>().AcceptCallElsewhereAsync(incoming.PrimaryCallParticipant.CallId, "another device of Alice's");
        await Until(() => incoming is { IsMutePossible: true, CallState: OneHubCallState.Connected });
        await Phone.HangupCallAsync();
        await Until(() => !groups.Items.Contains(incoming));

        await Phone.PlaceCallWithPhoneAsync("00895550122", "SIP/alice-sip", PhoneNumberSource.IsUserInput);
        var outgoing = await Eventually(() => groups.Items.FirstOrDefault(g => g.PrimaryCallParticipant?.PeerNumber == "+49895550122"));
        await Until(() => outgoing is { IsMutePossible: true, CallState: OneHubCallState.Connected });
        // A non-empty local SIP call id shows the outgoing call runs on the soft phone's user
        // agent and not only on the server.
        Assert.NotEmpty(outgoing.PrimaryCallParticipant.LocalSipCallId);
        // Mute is addressed by group id, and the test waits until the group itself reports
        // IsMuted.
        await Phone.SetMuteAsync(outgoing.CallGroupId, true);
        await Until(() => outgoing.IsMuted);
        await Phone.HangupCallAsync(outgoing.PrimaryCallParticipant.CallParticipantId);
        await Until(() => !groups.Items.Contains(outgoing));

        // Switching the soft phone off must drop the SIP user agent straight away; the assertion
        // that follows does not wait.
        await Phone.SetUseSoftPhoneAsync(false);
        Assert.False(sip.HasSipUserAgent);
        await me.SetPrimaryPhoneAsync("ph-alice-soft");
    }

    /// <summary>Call groups change in place: these poll until the value is there or the condition holds.</summary>
    private static async Task<T> Eventually<T>(Func<T?> value) where T : class =>
        (await WaitForAsync(Observable.Interval(TimeSpan.FromMilliseconds(20)).Select(_ => value()), v => v != null))!;

    /// <summary>
    /// A true condition becomes a non-null value and a false one becomes null, so Eventually keeps
    /// polling every 20 ms until the condition holds.
    /// </summary>
    private static Task Until(Func<bool> condition) => Eventually(() => condition() ? "" : null);
}
