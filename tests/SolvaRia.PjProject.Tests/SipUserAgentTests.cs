/*
 * Exercises SipUserAgent end to end with several accounts on pbx.test calling each other inside
 * one process. SipSimulation reports what each account hears and sets each account's voice-message
 * counts. The constructor initializes the SIP stack with a temporary recording folder. Dispose
 * disposes every agent made through Agent, then uninitializes the stack and deletes the folder, so
 * each test starts from a fresh stack. Helpers create agents, collect call event types, and
 * connect a call by dialling, answering the callee's ringing call and returning the caller's side.
 */
using SipAdaptorStandIn;
using SolvaRia.PjProject.Models;
using SolvaRia.PjProject.UserAgent;
using SolvaRia.PjProject.UserAgent.Interfaces;
using static SolvaRia.PjProject.Models.SipCallEvent.EventTypes;

namespace SolvaRia.PjProject.Tests;

/// <summary>
/// The user agent's jobs over the stand-in of the native adaptor. The SIP stack is one per process, so these run in
/// one class, each between its own initialize and uninitialize.
/// </summary>
public sealed class SipUserAgentTests : IDisposable
{
    private readonly string _recordingFolder = Directory.CreateTempSubdirectory().FullName;
    private readonly List<ISipUserAgent> _agents = [];

    public SipUserAgentTests()
    {
        // InitializePjSip is expected to return 0, and recordings go under the temporary folder.
        Assert.Equal(0, SipUserAgent.InitializePjSip(new SipUserAgentConfiguration { LocalRecordingBaseDir = _recordingFolder }, new SipLoggerBase()));
    }

    public void Dispose()
    {
        // Agents are disposed first; then UnInitializePjSip must return 0, and the folder is
        // deleted with its contents.
        _agents.ForEach(agent => agent.Dispose());
        Assert.Equal(0, SipUserAgent.UnInitializePjSip());
        Directory.Delete(_recordingFolder, true);
    }

    private ISipUserAgent Agent(string user)
    {
        // Each agent registers on pbx.test under its own user id and is kept in _agents so that
        // Dispose can release it.
        var agent = SipUserAgent.CreateUserAgent(new SipAccountConfiguration { Host = "pbx.test", SipUserId = user, SipPassword = "secret" }, true);
        _agents.Add(agent);
        return agent;
    }

    private static List<SipCallEvent.EventTypes> Events(ISipUserAgent agent)
    {
        var events = new List<SipCallEvent.EventTypes>();
        // Only the event type is kept, in the order the events arrive.
        agent.SipCallEvent.Subscribe(callEvent => events.Add(callEvent.EventType));
        return events;
    }

    private (ISipUserAgent Caller, SipCall Call) ConnectedCall()
    {
        var caller = Agent("100");
        return (caller, Connect(caller, Agent("200"), "200"));
    }

    /// <summary>
    /// Single throws unless the callee has exactly one ringing call and the caller has exactly one
    /// call to that number, so any other outcome fails the calling test.
    /// </summary>
    private static SipCall Connect(ISipUserAgent caller, ISipUserAgent callee, string number)
    {
        caller.MakeCall(number);
        callee.Answer(callee.SipCalls.Single(call => call.CallState == SipCall.SipCallState.Ringing));
        return caller.SipCalls.Single(call => call.RemoteNumber == number);
    }

    /// <summary>
    /// Heard maps each address an account hears to a level, as the gain test shows. Only the keys
    /// are returned, sorted so that the assertions do not depend on order.
    /// </summary>
    private static IEnumerable<string> Heard(string account) => SipSimulation.Heard(account + "@pbx.test").Keys.Order();

    [Fact]
    public void RegistrationIsReportedAndFollowed()
    {
        var agent = Agent("100");
        SipRegistrationEvent? registration = null;
        agent.SipRegistrationEvent.Subscribe(registrationEvent => registration = registrationEvent);

        // Registration is expected to be complete when the agent is returned: IsRegistered is
        // already true, and the handler has already received an event with status 200.
        Assert.True(agent.IsRegistered);
        Assert.Equal((true, 200), (registration!.IsRegistered, registration.SipStatusCode));

        // Turning registration off must clear both IsRegistered on the agent and IsRegistered on
        // the latest event.
        agent.SetAccountRegistration(false);
        Assert.False(agent.IsRegistered);
        Assert.False(registration.IsRegistered);
    }

    [Fact]
    public void ACallRingsConnectsAndEndsOnBothSides()
    {
        var (caller, callee) = (Agent("100"), Agent("200"));
        var (callerEvents, calleeEvents) = (Events(caller), Events(callee));

        // MakeCall returns 0. The ?PAI= suffix carries a quoted name and URI, and the callee then
        // sees that name as RemoteName.
        Assert.Equal(0, caller.MakeCall("200", "?PAI=\"Max Muster\" <sip:100@pbx.test>"));
        var outgoing = Assert.Single(caller.SipCalls);
        var incoming = Assert.Single(callee.SipCalls);
        Assert.Equal((SipCall.SipCallState.RingBack, SipCall.SipCallState.Ringing), (outgoing.CallState, incoming.CallState));
        Assert.Equal(("Max Muster", "100", "200"), (incoming.RemoteName, incoming.RemoteNumber, outgoing.RemoteNumber));

        callee.Answer(incoming);
        Assert.True(outgoing.IsConnected && incoming.IsConnected);

        caller.Hangup(outgoing);
        Assert.Empty(caller.SipCalls);
        Assert.Empty(callee.SipCalls);
        // The callee's call ends as RemoteHangup because the caller hung up.
        Assert.Equal(SipCallInfo.CallEndReasons.RemoteHangup, incoming.CallEndReason);
        // Both sides get six events. The caller's begin with OnNewCall and OnRingBack, where the
        // callee's begin with OnIncomingCall and OnRinging.
        Assert.Equal([OnNewCall, OnRingBack, OnUpdatedCallData, OnConnect, OnDisconnect, OnRemovedCall], callerEvents);
        Assert.Equal([OnIncomingCall, OnRinging, OnUpdatedCallData, OnConnect, OnDisconnect, OnRemovedCall], calleeEvents);
    }

    [Fact]
    public void HoldAndRetrieveAreReportedOnTheCall()
    {
        var (caller, call) = ConnectedCall();
        var events = Events(caller);

        caller.Hold(call);
        Assert.True(call.IsOnHold && caller.IsCallOnHold(call));

        caller.Retrieve(call);
        Assert.False(call.IsOnHold);
        // The first event after subscribing is skipped; hold and retrieve then each give one
        // OnHoldState.
        Assert.Equal([OnHoldState, OnHoldState], events.Skip(1));
    }

    [Fact]
    public void AFinishedRecordingHandsBackItsCallFileAndContext()
    {
        var (caller, call) = ConnectedCall();
        var context = new object();
        SipRecordingCompletedEvent? completed = null;
        caller.SipRecordingCompletedEvent.Subscribe(recordingEvent => completed = recordingEvent);

        // StartRecording must return 0. The completion event hands back the same call and context
        // objects together with the file name, and IsRecording turns false once recording stops.
        Assert.Equal(0, caller.StartRecording(call, "call.wav", context));
        Assert.True(caller.IsRecording(call));
        caller.StopRecording(call);

        Assert.Same(call, completed!.Value.SipCall);
        Assert.Same(context, completed.Value.CustomContext);
        Assert.Equal("call.wav", completed.Value.FileName);
        Assert.False(caller.IsRecording(call));
    }

    [Fact]
    public void BlindTransferHandsTheRemotePartyOn()
    {
        var (caller, call) = ConnectedCall();
        var target = Agent("300");

        // Blind transfer to 300 ends the caller's call as Transferred and leaves 300 ringing, with
        // the former callee 200 as the remote number.
        Assert.Equal(0, caller.Transfer(call, "300"));

        Assert.Empty(caller.SipCalls);
        Assert.Equal(SipCallInfo.CallEndReasons.Transferred, call.CallEndReason);
        var offered = Assert.Single(target.SipCalls);
        Assert.Equal(("200", SipCall.SipCallState.Ringing), (offered.RemoteNumber, offered.CallState));
    }

    [Fact]
    public void AttendedTransferConnectsTheOtherTwoParties()
    {
        var (agent, transferee, target) = (Agent("100"), Agent("200"), Agent("300"));
        // The first call is held before the second is made. The attended transfer then removes
        // both calls from the agent and leaves 200 connected to 300.
        var first = Connect(agent, transferee, "200");
        agent.Hold(first);
        var second = Connect(agent, target, "300");

        Assert.Equal(0, agent.AttendedTransfer(first, second));

        Assert.Empty(agent.SipCalls);
        Assert.Equal(SipCallInfo.CallEndReasons.Transferred, second.CallEndReason);
        var joined = Assert.Single(transferee.SipCalls);
        Assert.Equal(("300", true), (joined.RemoteNumber, joined.IsConnected));
    }

    [Fact]
    public void ConferenceLetsTheOtherPartiesHearEachOther()
    {
        var (agent, second, third) = (Agent("100"), Agent("200"), Agent("300"));
        var (toSecond, toThird) = (Connect(agent, second, "200"), Connect(agent, third, "300"));
        // Before conferencing, each party hears only the agent. Adding both calls lets 200 and 300
        // hear each other, and removing one call takes 300 out of what 200 hears.
        Assert.Equal(["sip:100@pbx.test"], Heard("200"));

        agent.AddToConference(toSecond);
        agent.AddToConference(toThird);
        Assert.Equal(["sip:100@pbx.test", "sip:300@pbx.test"], Heard("200"));
        Assert.Equal(["sip:100@pbx.test", "sip:200@pbx.test"], Heard("300"));

        agent.RemoveFromConference(toThird);
        Assert.Equal(["sip:100@pbx.test"], Heard("200"));
    }

    [Fact]
    public void MicrophoneGainSetsTheLevelTheFarEndHears()
    {
        var (caller, call) = ConnectedCall();

        // A gain of 40 must appear as the level at which 200 hears 100.
        caller.SetMicrophoneGain(call, 40);

        Assert.Equal(40, SipSimulation.Heard("200@pbx.test")["sip:100@pbx.test"]);
    }

    [Fact]
    public void HangupAllEndsEveryCall()
    {
        var (agent, second, third) = (Agent("100"), Agent("200"), Agent("300"));
        Connect(agent, second, "200");
        Connect(agent, third, "300");

        // Calls on both far ends must be gone as well as the agent's own.
        agent.HangupAllCalls();

        Assert.Empty(agent.SipCalls.Concat(second.SipCalls).Concat(third.SipCalls));
    }

    [Fact]
    public void WaitingMessagesAreReportedOnRegistrationAndOnChange()
    {
        // The counts are set before the agent exists, so the first report arrives with
        // registration. The second check reads whichever event the handler stored last.
        SipSimulation.SetVoiceMessages("400@pbx.test", 1, 3);
        var agent = Agent("400");
        SipMwiEvent? waiting = null;
        agent.SipMwiEvent.Subscribe(mwiEvent => waiting = mwiEvent);
        Assert.Equal((1, 3), (waiting!.NewMessages, waiting.OldMessages));

        SipSimulation.SetVoiceMessages("400@pbx.test", 0, 4);
        Assert.Equal((0, 4), (waiting.NewMessages, waiting.OldMessages));
    }

    [Fact]
    public void BusyLampFollowsTheWatchedAccount()
    {
        var watcher = Agent("100");
        var states = new List<SipBlfStatus.SipBuddyStates>();
        watcher.SipBlfEvent.Subscribe(blfEvent => states.Add(blfEvent.BuddyState));

        // Subscribing before 200 exists gives Offline. Then 200's registration gives Online, the
        // call from 300 gives Ringing, and answering gives OnPhone. Unsubscribing before the
        // hangup means no further state is recorded.
        var subscription = watcher.SubscribeSipBlf("200");
        var watched = Agent("200");
        Agent("300").MakeCall("200");
        watched.Answer(Assert.Single(watched.SipCalls));
        watcher.UnSubscribeSipBlf(subscription);
        watched.HangupAllCalls();

        Assert.Equal([SipBlfStatus.SipBuddyStates.Offline, SipBlfStatus.SipBuddyStates.Online, SipBlfStatus.SipBuddyStates.Ringing, SipBlfStatus.SipBuddyStates.OnPhone], states);
    }
}
