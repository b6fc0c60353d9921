// OneHub server stand-in: the Call, CallBackOnBusy and ConferenceCall services over the calls of State.Calls.cs.
// No desk phone answers here, so AcceptCallElsewhere (which asks the user's phone to pick up) also answers the call,
// unless it rings on the user's soft phone, which answers it over SIP.
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Jalvotro.Onehub.Api.V1.Call;
using Jalvotro.Onehub.Api.V1.Ccbs;
using Jalvotro.Onehub.Api.V1.Conference;
using Jalvotro.Onehub.Api.V1.Types;
using static OneHub.StandIn.OneHubState;

namespace OneHub.StandIn;

public sealed class CallServer(OneHubState state) : CallService.CallServiceBase
{
    public override Task<GetCallsResponse> GetCalls(Empty request, ServerCallContext context) =>
        state.ReplyAsync(() => new GetCallsResponse { Calls = { Me(context).Calls.Select(l => l.Call) } });

    public override Task<PlaceCallResponse> PlaceCall(PlaceCallRequest request, ServerCallContext context) =>
        state.ReplyAsync(() => new PlaceCallResponse { CallId = state.Dial(Me(context), request.Number, request.RequestedCallId?.Id, request.PhoneId?.Id).Call.CallId });

    public override Task<GrabCallResponse> GrabCall(GrabCallRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var me = Me(context);
        var ringing = state.Legs.FirstOrDefault(l => l.Call.CallState == CallState.Ringing && l.Call.CallDirection == CallDirection.Inbound && l.UserId != me.User.UserId.Id
                                                     && (request.TargetCase == GrabCallRequest.TargetOneofCase.UserId ? l.UserId == request.UserId.Id : l.Call.GroupId.Id == request.GroupId?.Id))
                      ?? throw NotFound("ringing call");
        return new GrabCallResponse { CallId = state.Grab(me, ringing, request.PhoneId?.Id).Call.CallId };
    });

    public override Task<Empty> HangupCall(HangupCallRequest request, ServerCallContext context) =>
        state.ChangeAsync(() => state.Hangup(MyLeg(Me(context), request.CallId)));

    public override Task<Empty> HoldCall(HoldCallRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var leg = MyLeg(Me(context), request.CallId);
        if (leg.Call.CallState is not (CallState.Connected or CallState.Consult)) throw Invalid("call is not connected");
        state.SetState(leg, CallState.Parked);
    });

    public override Task<Empty> ResumeCall(ResumeCallRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var leg = MyLeg(Me(context), request.CallId);
        if (leg.Call.CallState != CallState.Parked) throw Invalid("call is not on hold");
        state.SetState(leg, leg.Call.ConsultationCallId.Id != "" ? CallState.Consult : CallState.Connected);
    });

    public override Task<Empty> ForwardCall(ForwardCallRequest request, ServerCallContext context) =>
        state.ChangeAsync(() => state.Forward(Ringing(context, request.CallId), request.Number));

    public override Task<Empty> TransferCall(TransferCallRequest request, ServerCallContext context) =>
        state.ChangeAsync(() => state.Transfer(MyLeg(Me(context), request.CallId), MyLeg(Me(context), request.CallIdParked)));

    /// <summary>Holds the call and places the consultation call, which refers to it.</summary>
    public override Task<PlaceConsultationCallResponse> PlaceConsultationCall(PlaceConsultationCallRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var me = Me(context);
        var held = MyLeg(me, request.CallId);
        if (held.Call.CallState == CallState.Connected) state.SetState(held, CallState.Parked);
        return new PlaceConsultationCallResponse { CallId = state.Dial(me, request.Number, null, request.PhoneId?.Id, held.Call.CallId.Id).Call.CallId };
    });

    /// <summary>Transfers a consultation call and the call it refers to (either may be named).</summary>
    public override Task<Empty> TransferConsultationCall(TransferConsultationCallRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        var leg = MyLeg(me, request.CallId);
        var other = leg.Call.ConsultationCallId.Id != "" ? MyLeg(me, leg.Call.ConsultationCallId)
            : me.Calls.FirstOrDefault(l => l.Call.ConsultationCallId.Id == leg.Call.CallId.Id) ?? throw NotFound("consultation call");
        state.Transfer(leg, other);
    });

    /// <summary>Asks the phone the call rings on to take it: the soft phone answers over SIP; any other phone is taken to answer.</summary>
    public override Task<Empty> AcceptCallElsewhere(AcceptCallElsewhereRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        var leg = Ringing(context, request.CallId);
        var phoneId = leg.SipCallId != "" ? "SIP/" + me.SipDevice.SipUserId.Id : me.PrimaryPhoneId;
        state.Send(leg, new CallEventResponse { CallAcceptRequested = new() { CallId = leg.Call.CallId, Context = request.Context, PhoneId = new PhoneId { Id = phoneId } } });
        if (leg.SipCallId == "") state.Connect(leg);
    });

    /// <summary>Starts or stops recording; the other user's side is told it is recorded by someone.</summary>
    public override Task<Empty> RecordCall(RecordCallRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var leg = MyLeg(Me(context), request.CallId);
        var start = !leg.Call.IsRecordOwner;
        foreach (var side in new[] { leg, state.FindLeg(leg.PeerCallId) }.OfType<CallLeg>())
        {
            side.Call.IsRecordOwner = start && side == leg;
            side.Call.RecordBy = !start ? RecordBy.Unspecified : side == leg ? RecordBy.User : RecordBy.Someone;
            state.Send(side, new CallEventResponse { CallRecordingChanged = new() { CallId = side.Call.CallId, RecordBy = side.Call.RecordBy, IsRecordOwner = side.Call.IsRecordOwner } });
        }
    });

    /// <summary>Moves the call to the user's next phone.</summary>
    public override Task<Empty> SwitchPhone(SwitchPhoneRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        var leg = MyLeg(me, request.CallId);
        var index = me.Phones.ToList().FindIndex(p => leg.Call.PhoneNames.Contains(p.Name));
        if (me.Phones.Count < 2) throw Invalid("no other phone");
        leg.Call.PhoneNames.Clear();
        leg.Call.PhoneNames.Add(me.Phones[(index + 1) % me.Phones.Count].Name);
        state.Send(leg, new CallEventResponse { CallMetadataChanged = new() { CallId = leg.Call.CallId, PhoneNames = { leg.Call.PhoneNames }, ChannelNames = { leg.Call.ChannelNames }, SipCallIds = { leg.Call.SipCallIds } } });
    });

    /// <summary>Parks the other side (it waits on hold) and ends my leg.</summary>
    public override Task<Empty> ParkAndOrbit(ParkAndOrbitRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var leg = MyLeg(Me(context), request.CallId);
        var peer = state.FindLeg(leg.PeerCallId);
        state.End(leg);
        if (peer == null) return;
        peer.PeerCallId = "";
        state.SetState(peer, CallState.Parked);
    });

    public override Task<Empty> SendDtmf(SendDtmfRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var leg = MyLeg(Me(context), request.CallId);
        if (leg.Call.ConnectedTimestamp == null) throw Invalid("call is not connected");
        if (request.Digits.Any(c => !char.IsDigit(c) && c is not ('*' or '#' or 'A' or 'B' or 'C' or 'D'))) throw new RpcException(new Status(StatusCode.InvalidArgument, "not DTMF digits: " + request.Digits));
        leg.Dtmf += request.Digits;
    });

    /// <summary>Sets a call data entry on both sides of the call.</summary>
    public override Task<Empty> SetCallData(SetCallDataRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var leg = MyLeg(Me(context), request.CallId);
        foreach (var side in new[] { leg, state.FindLeg(leg.PeerCallId) }.OfType<CallLeg>())
        {
            side.Call.CallData[request.Key] = request.Value;
            state.Send(side, new CallEventResponse { CallDataChanged = new() { CallId = side.Call.CallId, CallData = { side.Call.CallData } } });
        }
    });

    public override Task SubscribeCallEvents(Empty request, IServerStreamWriter<CallEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream);

    private static CallLeg Ringing(ServerCallContext context, CallId id)
    {
        var leg = MyLeg(Me(context), id);
        return leg.Call.CallState == CallState.Ringing ? leg : throw Invalid("call is not ringing");
    }
}

public sealed class CallBackOnBusyServer(OneHubState state) : CallBackOnBusyService.CallBackOnBusyServiceBase
{
    public override Task<Empty> ActivateCallBackOnBusy(ActivateCallBackOnBusyRequest request, ServerCallContext context) => Set(context, request.CallId, CallBackOnBusyState.Active);

    public override Task<Empty> DeactivateCallBackOnBusy(DeactivateCallBackOnBusyRequest request, ServerCallContext context) => Set(context, request.CallId, CallBackOnBusyState.Inactive);

    private Task<Empty> Set(ServerCallContext context, CallId id, CallBackOnBusyState value) => state.ChangeAsync(() =>
        state.Send(MyLeg(Me(context), id), new CallEventResponse { CallBackOnBusyStateChanged = new() { CallId = id, CallBackOnBusyState = value } }));
}

/// <summary>
/// Conference calls (rooms). Participants are known by call id: the remote sides by the moderator's call legs, the
/// moderator and those who join by a call id of their own. Room events go to the users taking part.
/// </summary>
public sealed class ConferenceCallServer(OneHubState state) : ConferenceCallService.ConferenceCallServiceBase
{
    public override Task<Empty> InitiateConference(InitiateConferenceRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        var legs = request.CallIds.Select(id => MyLeg(me, id)).ToList();
        if (legs.Count == 0) throw Invalid("no calls to join");
        var room = new ConferenceCall { ConferenceCallRoomId = new ConferenceCallRoomId { Id = NewId() } };
        state.Seed.ConferenceCalls.Add(room);
        Add(room, Self(me, true));
        foreach (var leg in legs) Bring(room, leg, true);
    });

    public override Task<Empty> JoinToConference(JoinToConferenceRequest request, ServerCallContext context) =>
        state.ChangeAsync(() => Add(Room(request.ConferenceCallRoomId), Self(Me(context), false)));

    public override Task<Empty> LeaveConference(LeaveConferenceRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var room = Room(request.ConferenceCallRoomId);
        var me = Me(context);
        foreach (var participant in room.ConferenceCallParticipants.Where(p => p.UserId.Id == me.User.UserId.Id).ToList()) Remove(room, participant);
        foreach (var leg in me.Calls.Where(l => l.Call.ConferenceCallRoomId.Id == room.ConferenceCallRoomId.Id).ToList()) state.End(leg);
    });

    /// <summary>The moderator ends the conference for everyone.</summary>
    public override Task<Empty> QuitConference(QuitConferenceRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var room = Room(request.ConferenceCallRoomId);
        if (!room.ConferenceCallParticipants.Any(p => p.UserId.Id == Me(context).User.UserId.Id && p.IsModerator)) throw new RpcException(new Status(StatusCode.PermissionDenied, "not the moderator"));
        foreach (var participant in room.ConferenceCallParticipants) Send(room, Disconnected(room, participant));
        foreach (var leg in state.Legs.Where(l => l.Call.ConferenceCallRoomId.Id == room.ConferenceCallRoomId.Id).ToList()) state.End(leg);
        state.Seed.ConferenceCalls.Remove(room);
    });

    public override Task<Empty> Mute(MuteRequest request, ServerCallContext context) => Flag(request.ParticipantCallId, p => { p.Muted = true; return new() { ConferenceCallParticipantMuted = new() }; });

    public override Task<Empty> Unmute(UnmuteRequest request, ServerCallContext context) => Flag(request.ParticipantCallId, p =>
    {
        p.Muted = p.WantsToSpeak = false;
        return new() { ConferenceCallParticipantUnmuted = new() };
    });

    public override Task<Empty> EnableListening(EnableListeningRequest request, ServerCallContext context) => Flag(request.ParticipantCallId, p => { p.Listening = true; return new() { ConferenceCallParticipantListeningEnabled = new() }; });

    public override Task<Empty> DisableListening(DisableListeningRequest request, ServerCallContext context) => Flag(request.ParticipantCallId, p => { p.Listening = false; return new() { ConferenceCallParticipantListeningDisabled = new() }; });

    public override Task<Empty> RequestToSpeak(RequestToSpeakRequest request, ServerCallContext context) => Flag(request.ParticipantCallId, p => { p.WantsToSpeak = true; return new() { ConferenceCallParticipantRequestedSpeaking = new() }; });

    public override Task<Empty> EnableListeningAll(EnableListeningAllRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var room = Room(request.ConferenceCallRoomId);
        foreach (var each in room.ConferenceCallParticipants.Where(p => !p.Listening)) Flag(room, each, p => { p.Listening = true; return new() { ConferenceCallParticipantListeningEnabled = new() }; });
    });

    public override Task<Empty> EnableSpeakingAll(EnableSpeakingAllRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var room = Room(request.ConferenceCallRoomId);
        foreach (var each in room.ConferenceCallParticipants.Where(p => p.Muted)) Flag(room, each, p => { p.Muted = false; return new() { ConferenceCallParticipantUnmuted = new() }; });
    });

    public override Task<Empty> DisableSpeakingAllExceptModerator(DisableSpeakingAllExceptModeratorRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var room = RoomOf(request.ParticipantCallId);
        foreach (var each in room.ConferenceCallParticipants.Where(p => !p.IsModerator && !p.Muted)) Flag(room, each, p => { p.Muted = true; return new() { ConferenceCallParticipantMuted = new() }; });
    });

    public override Task<Empty> TransferToConference(TransferToConferenceRequest request, ServerCallContext context) =>
        state.ChangeAsync(() => Bring(Room(request.ConferenceCallRoomId), MyLeg(Me(context), request.CallIdToTransfer), false));

    /// <summary>Calls a number into the room: it joins as a participant at once (no one answers here).</summary>
    public override Task<Empty> CallNumberToConference(CallNumberToConferenceRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var user = state.Reach(request.PhoneNumber).User?.User;
        Add(Room(request.ConferenceCallRoomId), new ConferenceCallParticipant
        {
            CallId = new CallId { Id = NewId() }, CallState = CallState.ConferenceActive, Name = user == null ? request.PhoneNumber : Name(user),
            Number = request.PhoneNumber, UserId = user?.UserId.Clone() ?? new UserId(), AvatarHash = user?.AvatarHash ?? "", Listening = true
        });
    });

    /// <summary>Brings a consultation call into the conference of the call it refers to (or a new one).</summary>
    public override Task<Empty> TransferToConferenceConsultationCall(TransferToConferenceConsultationCallRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        var leg = MyLeg(me, request.CallId);
        var held = leg.Call.ConsultationCallId.Id != "" ? MyLeg(me, leg.Call.ConsultationCallId) : null;
        var room = state.Seed.ConferenceCalls.FirstOrDefault(r => r.ConferenceCallRoomId.Id == held?.Call.ConferenceCallRoomId.Id);
        if (room == null)
        {
            room = new ConferenceCall { ConferenceCallRoomId = new ConferenceCallRoomId { Id = NewId() } };
            state.Seed.ConferenceCalls.Add(room);
            Add(room, Self(me, true));
            if (held != null) Bring(room, held, true);
        }

        Bring(room, leg, room.ConferenceCallParticipants.Any(p => p.UserId.Id == me.User.UserId.Id && p.IsModerator));
    });

    public override Task SubscribeConferenceCallEvents(Empty request, IServerStreamWriter<ConferenceCallEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream);

    private static ConferenceCallParticipant Self(Account me, bool moderator) => new()
    {
        CallId = new CallId { Id = NewId() }, CallState = CallState.ConferenceActive, Name = Name(me.User), Number = MainNumber(me.User),
        UserId = me.User.UserId.Clone(), AvatarHash = me.User.AvatarHash, IsModerator = moderator, Listening = true
    };

    /// <summary>One of my calls joins the room: its other side becomes a participant, and the call (both sides) is in the conference.</summary>
    private void Bring(ConferenceCall room, CallLeg leg, bool admin)
    {
        var remote = leg.Call.RemoteParticipant;
        Add(room, new ConferenceCallParticipant
        {
            CallId = leg.Call.CallId.Clone(), CallState = CallState.ConferenceActive, Name = remote.Name, Number = remote.Number,
            UserId = remote.UserId.Clone(), AvatarHash = leg.Call.AvatarHash, Listening = true
        });
        foreach (var side in new[] { leg, state.FindLeg(leg.PeerCallId) }.OfType<CallLeg>())
        {
            side.Call.ConferenceCallRoomId = room.ConferenceCallRoomId.Clone();
            side.Call.IsConferenceAdmin = admin && side == leg;
            state.Send(side, new CallEventResponse { CallConferenceCreated = new() { CallId = side.Call.CallId, ConferenceCallRoomId = room.ConferenceCallRoomId, IsConferenceAdmin = side.Call.IsConferenceAdmin } });
            state.SetState(side, CallState.ConferenceActive);
        }
    }

    private void Add(ConferenceCall room, ConferenceCallParticipant participant)
    {
        room.ConferenceCallParticipants.Add(participant);
        Send(room, new() { ConferenceCallParticipantConnected = new() { ConferenceCallRoomId = room.ConferenceCallRoomId, ConferenceCallParticipants = { participant } } });
    }

    private void Remove(ConferenceCall room, ConferenceCallParticipant participant)
    {
        Send(room, Disconnected(room, participant));
        room.ConferenceCallParticipants.Remove(participant);
    }

    private static ConferenceCallEventResponse Disconnected(ConferenceCall room, ConferenceCallParticipant participant) =>
        new() { ConferenceCallParticipantDisconnected = new() { ConferenceCallRoomId = room.ConferenceCallRoomId, ConferenceCallParticipantCallId = participant.CallId } };

    private Task<Empty> Flag(CallId participantCallId, Func<ConferenceCallParticipant, ConferenceCallEventResponse> change) => state.ChangeAsync(() =>
    {
        var room = RoomOf(participantCallId);
        Flag(room, room.ConferenceCallParticipants.First(p => p.CallId.Id == participantCallId.Id), change);
    });

    /// <summary>Changes a participant and sends the event the change returns, with the room and participant filled in.</summary>
    private void Flag(ConferenceCall room, ConferenceCallParticipant participant, Func<ConferenceCallParticipant, ConferenceCallEventResponse> change)
    {
        var message = change(participant);
        var inner = (Google.Protobuf.IMessage)ConferenceCallEventResponse.Descriptor.Oneofs[0].Accessor.GetCaseFieldDescriptor(message)!.Accessor.GetValue(message);
        inner.Descriptor.FindFieldByName("conference_call_room_id").Accessor.SetValue(inner, room.ConferenceCallRoomId.Clone());
        inner.Descriptor.FindFieldByName("conference_call_participant_call_id").Accessor.SetValue(inner, participant.CallId.Clone());
        Send(room, message);
    }

    private void Send(ConferenceCall room, ConferenceCallEventResponse message)
    {
        foreach (var userId in room.ConferenceCallParticipants.Select(p => p.UserId.Id).Where(id => id != "").Distinct()) state.Publish(userId, message);
    }

    private ConferenceCall Room(ConferenceCallRoomId id) =>
        state.Seed.ConferenceCalls.FirstOrDefault(r => r.ConferenceCallRoomId.Id == id.Id) ?? throw NotFound("conference " + id.Id);

    private ConferenceCall RoomOf(CallId participantCallId) =>
        state.Seed.ConferenceCalls.FirstOrDefault(r => r.ConferenceCallParticipants.Any(p => p.CallId.Id == participantCallId.Id)) ?? throw NotFound("participant " + participantCallId.Id);
}
