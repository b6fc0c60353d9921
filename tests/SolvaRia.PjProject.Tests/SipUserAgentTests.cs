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
        Assert.Equal(0, SipUserAgent.InitializePjSip(new SipUserAgentConfiguration { LocalRecordingBaseDir = _recordingFolder }, new SipLoggerBase()));
    }

    public void Dispose()
    {
        _agents.ForEach(agent => agent.Dispose());
        Assert.Equal(0, SipUserAgent.UnInitializePjSip());
        Directory.Delete(_recordingFolder, true);
    }

    private ISipUserAgent Agent(string user)
    {
        var agent = SipUserAgent.CreateUserAgent(new SipAccountConfiguration { Host = "pbx.test", SipUserId = user, SipPassword = "secret" }, true);
        _agents.Add(agent);
        return agent;
    }

    private static List<SipCallEvent.EventTypes> Events(ISipUserAgent agent)
    {
        var events = new List<SipCallEvent.EventTypes>();
        agent.SipCallEvent.Subscribe(callEvent => events.Add(callEvent.EventType));
        return events;
    }

    private (ISipUserAgent Caller, SipCall Call) ConnectedCall()
    {
        var (caller, callee) = (Agent("100"), Agent("200"));
        caller.MakeCall("200");
        callee.Answer(Assert.Single(callee.SipCalls));
        return (caller, Assert.Single(caller.SipCalls));
    }

    [Fact]
    public void RegistrationIsReportedAndFollowed()
    {
        var agent = Agent("100");
        SipRegistrationEvent? registration = null;
        agent.SipRegistrationEvent.Subscribe(registrationEvent => registration = registrationEvent);

        Assert.True(agent.IsRegistered);
        Assert.Equal((true, 200), (registration!.IsRegistered, registration.SipStatusCode));

        agent.SetAccountRegistration(false);
        Assert.False(agent.IsRegistered);
        Assert.False(registration.IsRegistered);
    }

    [Fact]
    public void ACallRingsConnectsAndEndsOnBothSides()
    {
        var (caller, callee) = (Agent("100"), Agent("200"));
        var (callerEvents, calleeEvents) = (Events(caller), Events(callee));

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
        Assert.Equal(SipCallInfo.CallEndReasons.RemoteHangup, incoming.CallEndReason);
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
        Assert.Equal([OnHoldState, OnHoldState], events.Skip(1));
    }

    [Fact]
    public void AFinishedRecordingHandsBackItsCallFileAndContext()
    {
        var (caller, call) = ConnectedCall();
        var context = new object();
        SipRecordingCompletedEvent? completed = null;
        caller.SipRecordingCompletedEvent.Subscribe(recordingEvent => completed = recordingEvent);

        Assert.Equal(0, caller.StartRecording(call, "call.wav", context));
        Assert.True(caller.IsRecording(call));
        caller.StopRecording(call);

        Assert.Same(call, completed!.Value.SipCall);
        Assert.Same(context, completed.Value.CustomContext);
        Assert.Equal("call.wav", completed.Value.FileName);
        Assert.False(caller.IsRecording(call));
    }
}
