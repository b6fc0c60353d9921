// OneHub server stand-in: calls between the seed's users and outside numbers, kept as one leg per user side.
// A number that reaches a user rings that user (a group's number rings its logged-on members); an outside number
// answers at once. Every change goes out on the owners' call event streams; an ended leg leaves a journal entry
// (and an audio record when it was recorded) and the owners' telephony presence follows their calls. A leg on a
// user's soft phone is also a SIP call from the PBX to that phone on the simulated SIP network (stubs/SipUserAgentAdaptor).
using Google.Protobuf.WellKnownTypes;
using Jalvotro.Onehub.Api.V1.Audiorecord;
using Jalvotro.Onehub.Api.V1.Call;
using Jalvotro.Onehub.Api.V1.Journal;
using Jalvotro.Onehub.Api.V1.Presence;
using Jalvotro.Onehub.Api.V1.Types;
using Jalvotro.Onehub.Api.V1.Voicemail;
using SipAdaptorStandIn;

namespace OneHub.StandIn;

public sealed partial class OneHubState
{
    private readonly Dictionary<string, TelephonyState> _groupTelephonyStates = [];

    public IEnumerable<CallLeg> Legs => Accounts.SelectMany(a => a.Calls);

    public CallLeg? FindLeg(string id) => id == "" ? null : Legs.FirstOrDefault(l => l.Call.CallId.Id == id);

    public static CallLeg MyLeg(Account me, CallId? id) =>
        me.Calls.FirstOrDefault(l => l.Call.CallId.Id == id?.Id) ?? throw NotFound("call " + id?.Id);

    /// <summary>Places a call from me to a number; returns my leg.</summary>
    public CallLeg Dial(Account me, string number, string? callId = null, string? phoneId = null, string consultationOf = "")
    {
        var (user, group) = Reach(number);
        var leg = NewLeg(me, CallDirection.Outbound, CallState.RingBack, user == null ? group?.Name ?? "" : Name(user.User),
            number, user?.User.UserId.Id ?? "", phoneId);
        if (!string.IsNullOrEmpty(callId)) leg.Call.CallId.Id = callId;
        leg.Call.ConsultationCallId.Id = consultationOf;
        if (group != null) leg.Call.GroupId = group.GroupId.Clone();
        Created(leg);
        Route(leg, number);
        return leg;
    }

    /// <summary>The user a number reaches (fax numbers aside), else the group, else neither (an outside number).</summary>
    public (Account? User, Group? Group) Reach(string number)
    {
        var user = Accounts.FirstOrDefault(a => a.User.PhoneNumbers.Any(n => !n.IsFax && Reaches(number, n)));
        return (user, user == null ? Seed.Groups.FirstOrDefault(g => g.PhoneNumbers.Any(n => Reaches(number, n))) : null);
    }

    /// <summary>
    /// Rings what a number reaches for a caller's leg: a user, or a group's logged-on members; an outside number
    /// answers. A user's enabled redirect (always, or busy when busy or on do-not-disturb) leads on to its target;
    /// a busy user without one offers call back on busy.
    /// </summary>
    private void Route(CallLeg caller, string number, int hops = 0)
    {
        var (user, group) = Reach(number);
        if (user == null && group == null)
        {
            Answer(caller);
            return;
        }

        var busy = user != null && (user.DoNotDisturb || !user.CallWaitingIndication && user.Calls.Any(l => l.Call.ConnectedTimestamp != null));
        if (user?.Redirects.Select(r => r.Redirect).FirstOrDefault(r => r.Enabled && (r.RedirectType == RedirectType.Always || busy && r.RedirectType == RedirectType.Busy)) is { } redirect && hops < 5)
        {
            if (redirect.RedirectTarget.RedirectTargetCase == RedirectTarget.RedirectTargetOneofCase.Mailbox) ToMailbox(caller, redirect.RedirectTarget.Mailbox);
            else Route(caller, redirect.RedirectTarget.PhoneNumber, hops + 1);
            return;
        }

        if (busy)
        {
            Send(caller, new CallEventResponse { CallBackOnBusyStateChanged = new() { CallId = caller.Call.CallId, CallBackOnBusyState = CallBackOnBusyState.Available } });
            return;
        }

        var owner = Account(caller.UserId);
        var members = user != null ? [user] : Accounts.Where(a => a != owner && a.GroupMemberships.Any(m => m.GroupId.Id == group!.GroupId.Id && m.LoggedOn));
        foreach (var member in members.ToList())
        {
            var leg = NewLeg(member, CallDirection.Inbound, CallState.Ringing, Name(owner.User), MainNumber(owner.User), owner.User.UserId.Id, null);
            leg.PeerCallId = caller.Call.CallId.Id;
            if (group != null) leg.Call.GroupId = group.GroupId.Clone();
            Created(leg);
        }
    }

    /// <summary>The caller's leg goes to a mailbox (the legs ringing for it end); when it ends, a voicemail is left there.</summary>
    public void ToMailbox(CallLeg caller, Mailbox mailbox)
    {
        foreach (var other in Legs.Where(l => l.PeerCallId == caller.Call.CallId.Id).ToList()) End(other);
        caller.PeerCallId = "";
        caller.MailboxId = mailbox.MailboxId.Id;
        caller.Call.ConnectedTimestamp = Now();
        SetState(caller, CallState.VoicemailLinked);
    }

    private CallLeg NewLeg(Account owner, CallDirection direction, CallState state, string remoteName, string remoteNumber, string remoteUserId, string? phoneId)
    {
        var phone = owner.Phones.FirstOrDefault(p => p.PhoneId.Id == (phoneId ?? owner.PrimaryPhoneId)) ?? owner.Phones.FirstOrDefault();
        var leg = new CallLeg
        {
            UserId = owner.User.UserId.Id,
            StartTime = Now(),
            Call = new Call
            {
                CallId = new CallId { Id = NewId() },
                CallState = state,
                CallDirection = direction,
                IsInternalCall = remoteUserId != "",
                LocalParticipant = new LocalParticipant { Name = Name(owner.User), Number = MainNumber(owner.User) },
                RemoteParticipant = new RemoteParticipant { Name = remoteName, Number = remoteNumber, UserId = new UserId { Id = remoteUserId } },
                AvatarHash = FindAccount(remoteUserId)?.User.AvatarHash ?? ""
            }
        };
        var softPhone = phone?.PhoneId.Id == "SIP/" + owner.SipDevice.SipUserId.Id;
        if (phone != null) leg.Call.PhoneNames.Add(phone.Name);
        // The channel to the phone, named as the PBX names them; the Windows client's soft phone is marked so.
        if (phone != null) leg.Call.ChannelNames.Add(softPhone ? $"PJSIP/{owner.SipDevice.SipUserId.Id}.WinClient-{leg.Call.CallId.Id}" : $"PJSIP/{phone.PhoneId.Id}-{leg.Call.CallId.Id}");
        Fill(leg);
        owner.Calls.Add(leg);
        if (softPhone) RingSoftPhone(owner, leg, remoteNumber, state != CallState.Ringing);
        return leg;
    }

    /// <summary>
    /// The PBX calls the account's soft phone for a leg on it: a leg the user places or takes at once is answered by
    /// the phone itself (answer-after), a ringing one rings there. The phone answering connects a ringing leg; the
    /// phone hanging up ends the leg. Nothing happens when no soft phone of the account is on the simulated SIP
    /// network of this process.
    /// </summary>
    private void RingSoftPhone(Account owner, CallLeg leg, string from, bool answerAfter)
    {
        var device = owner.SipDevice;
        var sipCallId = SipSimulation.CallFromServer($"{device.SipUserId.Id}@{device.Realm}", from, answerAfter ? $"?Call-Info=<sip:{device.Realm}>;answer-after=0" : "",
            connected => Change(() =>
            {
                if (!owner.Calls.Contains(leg)) return;
                if (!connected) Hangup(leg);
                else if (leg.Call.CallState == CallState.Ringing) Connect(leg);
            }));
        if (sipCallId == null) return;
        leg.SipCallId = sipCallId;
        leg.Call.SipCallIds.Add(sipCallId);
    }

    public void Send(CallLeg leg, CallEventResponse message) => Publish(leg.UserId, message);

    private void Created(CallLeg leg)
    {
        Send(leg, new CallEventResponse { CallCreated = new CallCreatedEvent { Calls = { leg.Call } } });
        UpdatePresence(Account(leg.UserId));
    }

    public void SetState(CallLeg leg, CallState state)
    {
        leg.Call.CallState = state;
        Send(leg, new CallEventResponse { CallStateChanged = new() { CallId = leg.Call.CallId, CallState = state, ConnectedTimestamp = leg.Call.ConnectedTimestamp } });
        UpdatePresence(Account(leg.UserId));
    }

    /// <summary>A ringing leg is answered: it and its caller connect, and the other legs ringing for that caller end.</summary>
    public void Connect(CallLeg leg)
    {
        if (FindLeg(leg.PeerCallId) is { } caller)
        {
            foreach (var other in Legs.Where(l => l.PeerCallId == caller.Call.CallId.Id && l != leg).ToList()) End(other);
            caller.PeerCallId = leg.Call.CallId.Id;
            Answer(caller);
        }

        Answer(leg);
    }

    private void Answer(CallLeg leg)
    {
        leg.Call.ConnectedTimestamp = Now();
        SetState(leg, leg.Call.ConsultationCallId.Id != "" ? CallState.Consult : CallState.Connected);
    }

    /// <summary>Ends a leg and the other side: its peer, the legs still ringing for it, or its caller once no one rings for that any more.</summary>
    public void Hangup(CallLeg leg)
    {
        var id = leg.Call.CallId.Id;
        End(leg);
        foreach (var other in Legs.Where(l => l.PeerCallId == id).ToList()) End(other);
        if (FindLeg(leg.PeerCallId) is { } peer && !Legs.Any(l => l.PeerCallId == peer.Call.CallId.Id)) End(peer);
    }

    /// <summary>Ends one leg only: disconnected event, journal entry, audio record of a recording, presence.</summary>
    public void End(CallLeg leg)
    {
        var owner = Account(leg.UserId);
        if (!owner.Calls.Remove(leg)) return;
        if (leg.SipCallId != "") SipSimulation.HangupFromServer(leg.SipCallId);
        var call = leg.Call;
        Send(leg, new CallEventResponse { CallDisconnected = new() { CallId = call.CallId } });
        var end = Now();
        var talk = call.ConnectedTimestamp == null ? new Duration() : Duration.FromTimeSpan(end.ToDateTime() - call.ConnectedTimestamp.ToDateTime());
        var entry = new JournalEntry
        {
            JournalEntryId = new JournalEntryId { Id = NewId() },
            RemoteParticipant = call.RemoteParticipant.Clone(),
            LocalParticipant = call.LocalParticipant.Clone(),
            StartTime = leg.StartTime,
            EndTime = end,
            Duration = talk,
            CallDirection = call.CallDirection,
            AnswerType = call.ConnectedTimestamp == null ? AnswerType.Missed : AnswerType.Answered
        };
        if (Seed.Groups.FirstOrDefault(g => g.GroupId.Id == call.GroupId.Id) is { } group)
            entry.GroupCallInfo = new JournalEntryGroupCallInfo { GroupId = group.GroupId.Clone(), GroupName = group.Name, GroupCallAnsweredBy = call.ConnectedTimestamp == null ? "" : Name(owner.User) };
        Fill(entry);
        owner.Journal.Add(entry);
        Publish(owner, new JournalEventResponse { JournalEntryCreated = new() { JournalEntry = entry } });

        if (call.IsRecordOwner)
        {
            var record = new AudioRecord
            {
                AudioRecordId = new AudioRecordId { Id = NewId() },
                CdrId = new CdrId { Id = entry.JournalEntryId.Id },
                CallerInfo = call.CallDirection == CallDirection.Inbound ? call.RemoteParticipant.Name : call.LocalParticipant.Name,
                CalleeInfo = call.CallDirection == CallDirection.Inbound ? call.LocalParticipant.Name : call.RemoteParticipant.Name,
                CallBackNumber = call.RemoteParticipant.Number,
                AudioRecordStartTime = call.ConnectedTimestamp ?? end,
                AudioRecordEndTime = end,
                AudioRecordDuration = talk
            };
            Files["audiorecord:" + record.AudioRecordId.Id] = Wav(talk.ToTimeSpan());
            owner.AudioRecords.Add(record);
            Publish(owner, new AudioRecordEventResponse { AudioRecordCreated = new() { AudioRecord = record } });
        }

        if (Accounts.FirstOrDefault(a => a.Mailboxes.Any(m => leg.MailboxId != "" && m.MailboxId.Id == leg.MailboxId)) is { } box)
        {
            var voicemail = new StoredVoicemail
            {
                Voicemail = new Voicemail
                {
                    VoicemailId = new VoicemailId { Id = NewId() }, VoicemailFolder = VoicemailFolder.Inbox,
                    LocalParticipant = new LocalParticipant { Name = Name(box.User), Number = MainNumber(box.User) },
                    RemoteParticipant = new RemoteParticipant { Name = Name(owner.User), Number = MainNumber(owner.User), UserId = owner.User.UserId.Clone() }
                },
                MailboxId = leg.MailboxId, Time = call.ConnectedTimestamp, Duration = talk
            };
            Files["voicemail:" + voicemail.Voicemail.VoicemailId.Id] = Wav(talk.ToTimeSpan());
            box.Voicemails.Add(voicemail);
            Publish(box, new VoicemailEventResponse { VoicemailCreated = new() { Voicemail = voicemail.Voicemail } });
        }

        foreach (var session in owner.TranscriptionSessions.Where(s => s.CallId == call.CallId.Id && s.State is AiTranscriptionState.Running or AiTranscriptionState.Paused))
        {
            session.State = AiTranscriptionState.TranscriptionReady;
            foreach (var transcription in owner.Transcriptions.Where(t => t.SessionId?.Id == session.SessionId.Id))
            {
                transcription.State = Jalvotro.Onehub.Api.V1.Ai.Transcription.TranscriptionState.Ready;
                // What was said is not heard here: the summary of a ready transcription is empty.
                transcription.Summary ??= new Jalvotro.Onehub.Api.V1.Ai.Transcription.Summary();
            }
        }

        UpdatePresence(owner);
    }

    /// <summary>Connects the peers of two of my legs with each other and ends my two legs.</summary>
    public void Transfer(CallLeg a, CallLeg b)
    {
        var (peerA, peerB) = (FindLeg(a.PeerCallId), FindLeg(b.PeerCallId));
        End(a);
        End(b);
        if (peerA != null) Relink(peerA, peerB, b.Call.RemoteParticipant);
        if (peerB != null) Relink(peerB, peerA, a.Call.RemoteParticipant);
    }

    private void Relink(CallLeg leg, CallLeg? peer, RemoteParticipant remote)
    {
        leg.PeerCallId = peer?.Call.CallId.Id ?? "";
        leg.Call.RemoteParticipant = remote.Clone();
        leg.Call.IsInternalCall = remote.UserId.Id != "";
        Send(leg, new CallEventResponse { CallProvisionalChanged = new() { CallId = leg.Call.CallId, LocalParticipant = leg.Call.LocalParticipant, RemoteParticipant = leg.Call.RemoteParticipant } });
    }

    /// <summary>My ringing leg goes to another number: the caller is told and rung on there; my leg ends.</summary>
    public void Forward(CallLeg leg, string number)
    {
        var caller = FindLeg(leg.PeerCallId);
        var me = Account(leg.UserId);
        End(leg);
        if (caller == null) return;
        Send(caller, new CallEventResponse { CallForwarded = new() { CallId = caller.Call.CallId, ForwardingDetails = new() { ForwardType = ForwardType.Cfi, ForwarderName = Name(me.User), ForwarderNumber = MainNumber(me.User) } } });
        if (!Legs.Any(l => l.PeerCallId == caller.Call.CallId.Id)) Route(caller, number);
    }

    /// <summary>I pick up another user's ringing leg: it ends and a leg of mine connects to its caller.</summary>
    public CallLeg Grab(Account me, CallLeg ringing, string? phoneId)
    {
        End(ringing);
        return Incoming(me, ringing.Call.RemoteParticipant.Name, ringing.Call.RemoteParticipant.Number, phoneId, ringing.PeerCallId, ringing.Call.GroupId);
    }

    /// <summary>A call that reaches me answered (from a queue, the voicemail system, or the caller leg named), connected to that caller.</summary>
    public CallLeg Incoming(Account me, string name, string number, string? phoneId, string peerCallId = "", GroupId? group = null)
    {
        var leg = NewLeg(me, CallDirection.Inbound, CallState.Ringing, name, number, FindLeg(peerCallId)?.UserId ?? "", phoneId);
        leg.PeerCallId = peerCallId;
        leg.Call.GroupId = group?.Clone() ?? new GroupId();
        Created(leg);
        Connect(leg);
        return leg;
    }

    /// <summary>The telephony presence of the account and of the groups (ringing while a group call rings) follows the calls.</summary>
    private void UpdatePresence(Account account)
    {
        foreach (var group in Seed.Groups)
        {
            var groupState = GroupTelephonyState(group.GroupId.Id);
            if (_groupTelephonyStates.GetValueOrDefault(group.GroupId.Id, TelephonyState.Available) == groupState) continue;
            _groupTelephonyStates[group.GroupId.Id] = groupState;
            PublishPresence(group.GroupId.Id, new PresenceEventResponse { TelephonyStateChanged = new() { GroupId = group.GroupId, TelephonyState = groupState } });
        }

        var state = account.Calls.Any(l => l.Call.CallState == CallState.Ringing) ? TelephonyState.Ringing
            : account.Calls.Count > 0 ? TelephonyState.Active : TelephonyState.Available;
        if (state == account.TelephonyState) return;
        account.TelephonyState = state;
        PublishPresence(account.User.UserId.Id, new PresenceEventResponse { TelephonyStateChanged = new() { UserId = account.User.UserId, TelephonyState = state } });
    }

    public TelephonyState GroupTelephonyState(string groupId) =>
        Legs.Any(l => l.Call.GroupId.Id == groupId && l.Call.CallState == CallState.Ringing) ? TelephonyState.Ringing : TelephonyState.Available;

    /// <summary>Sends a presence event about a user or group to the users who subscribed to it.</summary>
    public void PublishPresence(string targetId, PresenceEventResponse message)
    {
        foreach (var account in Accounts.Where(a => a.PresenceSubscriptions.Contains(targetId))) Publish(account, message);
    }

    /// <summary>A WAV file of silence (8 kHz, 8 bit, mono) of the given length, at least 0.1 s.</summary>
    public static byte[] Wav(TimeSpan length)
    {
        var samples = (int)(8000 * Math.Max(length.TotalSeconds, 0.1));
        using var stream = new MemoryStream();
        using var writer = new BinaryWriter(stream);
        writer.Write("RIFF"u8);
        writer.Write(36 + samples);
        writer.Write("WAVEfmt "u8);
        writer.Write(16);
        writer.Write((short)1);
        writer.Write((short)1);
        writer.Write(8000);
        writer.Write(8000);
        writer.Write((short)1);
        writer.Write((short)8);
        writer.Write("data"u8);
        writer.Write(samples);
        writer.Write(Enumerable.Repeat((byte)128, samples).ToArray());
        return stream.ToArray();
    }
}
