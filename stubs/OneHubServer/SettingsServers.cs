// OneHub server stand-in: where calls go and who takes them: Redirect and FmcPhone (per account), Queue (the
// seed's queues, shown to their agents) and Conference (planned meetings, shown to their participants).
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Jalvotro.Onehub.Api.V1.Conference;
using Jalvotro.Onehub.Api.V1.Fmcphone;
using Jalvotro.Onehub.Api.V1.Presence;
using Jalvotro.Onehub.Api.V1.Queue;
using Jalvotro.Onehub.Api.V1.Redirect;
using Jalvotro.Onehub.Api.V1.Types;
using static OneHub.StandIn.OneHubState;

namespace OneHub.StandIn;

/// <summary>The account's redirects (call forwarding); an enabled one leads the calls that reach the user (see State.Calls.cs).</summary>
public sealed class RedirectServer(OneHubState state) : RedirectService.RedirectServiceBase
{
    public override Task<GetRedirectsResponse> GetRedirects(GetRedirectsRequest request, ServerCallContext context) =>
        state.ReplyAsync(() => new GetRedirectsResponse { Redirects = { Me(context).Redirects } });

    public override Task<Empty> UpdateRedirect(UpdateRedirectRequest request, ServerCallContext context) => Change(context, request.RedirectId, (_, redirect) =>
    {
        var target = request.RedirectTarget ?? redirect.RedirectTarget;
        if (target.RedirectTargetCase == RedirectTarget.RedirectTargetOneofCase.PhoneNumber) redirect.LastDestinationNumber = target.PhoneNumber;
        else redirect.LastDestinationMailbox = target.Mailbox;
        redirect.RedirectTarget = target;
        redirect.Timeout = request.Timeout ?? redirect.Timeout;
        return new RedirectEventResponse
        {
            RedirectChanged = new()
            {
                RedirectId = redirect.RedirectId, RedirectTarget = redirect.RedirectTarget, Timeout = redirect.Timeout,
                LastDestinationNumber = redirect.LastDestinationNumber, LastDestinationMailbox = redirect.LastDestinationMailbox
            }
        };
    });

    public override Task<Empty> EnableRedirect(EnableRedirectRequest request, ServerCallContext context) => Enable(context, request.RedirectId, true);

    public override Task<Empty> DisableRedirect(DisableRedirectRequest request, ServerCallContext context) => Enable(context, request.RedirectId, false);

    /// <summary>Switches a redirect; the presence of its user (or group) follows whether any of theirs is on.</summary>
    private Task<Empty> Enable(ServerCallContext context, RedirectId id, bool enabled) => Change(context, id, (me, redirect) =>
    {
        redirect.Enabled = enabled;
        var group = redirect.GroupId.Id;
        var on = group == "" ? me.Redirects.Any(r => r.Redirect.GroupId.Id == "" && r.Redirect.Enabled)
            : state.Accounts.SelectMany(a => a.Redirects).Any(r => r.Redirect.GroupId.Id == group && r.Redirect.Enabled);
        state.PublishPresence(group == "" ? me.User.UserId.Id : group, new PresenceEventResponse
        {
            RedirectStatusChanged = group == "" ? new() { UserId = me.User.UserId, RedirectEnabled = on } : new() { GroupId = redirect.GroupId, RedirectEnabled = on }
        });
        return enabled ? new RedirectEventResponse { RedirectEnabled = new() { RedirectId = id } } : new RedirectEventResponse { RedirectDisabled = new() { RedirectId = id } };
    });

    public override Task SubscribeRedirectEvents(Empty request, IServerStreamWriter<RedirectEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream);

    private Task<Empty> Change(ServerCallContext context, RedirectId id, Func<Account, Redirect, RedirectEventResponse> change) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        var redirect = me.Redirects.FirstOrDefault(r => r.Redirect.RedirectId.Id == id.Id) ?? throw NotFound("redirect " + id.Id);
        if (redirect.ReadOnly) throw Invalid("redirect is read-only");
        state.Publish(me, change(me, redirect.Redirect));
    });
}

public sealed class FmcPhoneServer(OneHubState state) : FmcPhoneService.FmcPhoneServiceBase
{
    public override Task<GetFmcPhonesResponse> GetFmcPhones(Empty request, ServerCallContext context) =>
        state.ReplyAsync(() => new GetFmcPhonesResponse { FmcPhones = { Me(context).FmcPhones } });

    public override Task<Empty> CreateFmcPhone(CreateFmcPhoneRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        var phone = request.FmcPhone.Clone();
        phone.FmcPhoneId = new FmcPhoneId { Id = NewId() };
        me.FmcPhones.Add(phone);
        state.Publish(me, new FmcPhoneEventResponse { FmcPhoneCreated = new() { FmcPhones = { phone } } });
    });

    public override Task<Empty> UpdateFmcPhone(UpdateFmcPhoneRequest request, ServerCallContext context) => Change(context, request.FmcPhoneId, phone =>
    {
        phone.Number = request.Number;
        phone.Delay = request.Delay;
        phone.ConfirmByKeypress = request.ConfirmByKeypress;
        phone.FmcPhoneSchedules.Clear();
        phone.FmcPhoneSchedules.Add(request.FmcPhoneSchedules);
        return new FmcPhoneEventResponse
        {
            FmcPhoneChanged = new() { FmcPhoneId = phone.FmcPhoneId, Number = phone.Number, Delay = phone.Delay, ConfirmByKeypress = phone.ConfirmByKeypress, FmcPhoneSchedules = { phone.FmcPhoneSchedules } }
        };
    });

    public override Task<Empty> EnableFmcPhone(EnableFmcPhoneRequest request, ServerCallContext context) => Change(context, request.FmcPhoneId, phone =>
    {
        phone.Enabled = true;
        return new FmcPhoneEventResponse { FmcPhoneEnabled = new() { FmcPhoneId = phone.FmcPhoneId } };
    });

    public override Task<Empty> DisableFmcPhone(DisableFmcPhoneRequest request, ServerCallContext context) => Change(context, request.FmcPhoneId, phone =>
    {
        phone.Enabled = false;
        return new FmcPhoneEventResponse { FmcPhoneDisabled = new() { FmcPhoneId = phone.FmcPhoneId } };
    });

    public override Task<Empty> DeleteFmcPhone(DeleteFmcPhoneRequest request, ServerCallContext context) => Change(context, request.FmcPhoneId, phone =>
    {
        Me(context).FmcPhones.Remove(phone);
        return new FmcPhoneEventResponse { FmcPhoneDeleted = new() { FmcPhoneId = phone.FmcPhoneId } };
    });

    /// <summary>The stream starts with the account's current FMC phones (one FmcPhoneCreated), then every change.</summary>
    public override Task SubscribeFmcPhoneEvents(Empty request, IServerStreamWriter<FmcPhoneEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream, () => [new FmcPhoneEventResponse { FmcPhoneCreated = new() { FmcPhones = { Me(context).FmcPhones } } }]);

    private Task<Empty> Change(ServerCallContext context, FmcPhoneId id, Func<FmcPhone, FmcPhoneEventResponse> change) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        state.Publish(me, change(me.FmcPhones.FirstOrDefault(p => p.FmcPhoneId.Id == id.Id) ?? throw NotFound("FMC phone " + id.Id)));
    });
}

/// <summary>
/// Queues, shown to their agents: each stream starts with the current queues, their waiting calls and their
/// statistics; a call taken from a queue reaches the agent connected.
/// </summary>
public sealed class QueueServer(OneHubState state) : QueueService.QueueServiceBase
{
    public override Task<Empty> GrabQueueCall(GrabQueueCallRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        var queue = Mine(me).FirstOrDefault(q => q.QueueId.Id == request.QueueId.Id) ?? throw NotFound("queue " + request.QueueId.Id);
        var queued = state.Seed.QueueCalls.FirstOrDefault(c => c.QueueId == queue.QueueId.Id && c.Call.CallId.Id == request.CallId.Id) ?? throw NotFound("queue call " + request.CallId.Id);
        state.Seed.QueueCalls.Remove(queued);
        Send(queue, new QueueCallEventResponse { QueueCallRemoved = new() { QueueId = queue.QueueId, CallId = queued.Call.CallId } });
        Send(queue, new QueueStatisticsEventResponse { QueueId = queue.QueueId, QueueStatistics = Statistics(queue) });
        state.Incoming(me, queued.Call.CallerName, queued.Call.CallerNumber, request.PhoneId?.Id);
    });

    public override Task SubscribeQueueEvents(Empty request, IServerStreamWriter<QueueEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream, () => [new QueueEventResponse { AddedToQueue = new() { Queues = { Mine(Me(context)) } } }]);

    public override Task SubscribeQueueCallEvents(Empty request, IServerStreamWriter<QueueCallEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream, () => Mine(Me(context)).Select(q => new QueueCallEventResponse
        {
            QueueCallAdded = new() { QueueId = q.QueueId, QueueCalls = { state.Seed.QueueCalls.Where(c => c.QueueId == q.QueueId.Id).Select(c => c.Call) } }
        }));

    public override Task SubscribeQueueStatisticsEvents(Empty request, IServerStreamWriter<QueueStatisticsEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream, () => Mine(Me(context)).Select(q => new QueueStatisticsEventResponse { QueueId = q.QueueId, QueueStatistics = Statistics(q) }));

    private IEnumerable<Queue> Mine(Account me) => state.Seed.Queues.Where(q => q.QueueAgents.Any(a => a.UserId.Id == me.User.UserId.Id));

    private QueueStatistics Statistics(Queue queue)
    {
        var calls = state.Seed.QueueCalls.Where(c => c.QueueId == queue.QueueId.Id).Select(c => c.Call).ToList();
        var waiting = calls.Where(c => c.QueueCallState == QueueCallState.Waiting).ToList();
        return new QueueStatistics
        {
            CallersInQueue = waiting.Count, TotalCalls = calls.Count,
            FreeAgents = queue.QueueAgents.Count(a => a.LoggedIn && !a.InQueuePause && state.FindAccount(a.UserId.Id)?.Calls.Count is null or 0),
            AverageWaitingTime = waiting.Count == 0 ? 0 : (int)waiting.Average(c => (DateTime.UtcNow - (c.IncomingTime?.ToDateTime() ?? DateTime.UtcNow)).TotalSeconds)
        };
    }

    private void Send<T>(Queue queue, T message) where T : Google.Protobuf.IMessage<T>
    {
        foreach (var agent in queue.QueueAgents) state.Publish(agent.UserId.Id, message);
    }
}

/// <summary>Planned meetings: a user sees those that list them, as moderator or not; only a moderator changes one.</summary>
public sealed class ConferenceServer(OneHubState state) : ConferenceService.ConferenceServiceBase
{
    public override Task<GetConferencesResponse> GetConferences(GetConferencesRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var me = Me(context).User.UserId.Id;
        Func<Conference, IComparable?>? key = request.OrderBy switch
        {
            ConferenceOrderBy.Id => c => c.ConferenceId.Id,
            ConferenceOrderBy.Name => c => c.Name,
            ConferenceOrderBy.StartTime => c => c.StartTime?.ToDateTime(),
            _ => null
        };
        var mine = state.Seed.Conferences.Where(c => c.Participants.Any(p => p.UserId.Id == me)).Select(c => View(c, me));
        return new GetConferencesResponse { Conferences = { Page(mine, key, request.OrderDirection, request.Offset, request.Limit) } };
    });

    /// <summary>Creates a meeting; its creator takes part as moderator.</summary>
    public override Task<Empty> CreateConference(CreateConferenceRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        var conference = new Conference
        {
            ConferenceId = new ConferenceId { Id = NewId() }, Name = request.Name, StartTime = request.StartTime, Recurrence = request.Recurrence,
            ConferenceState = ConferenceState.Planned, Participants = { request.ConferenceParticipants.Select(p => p.Clone()) }
        };
        if (conference.Participants.FirstOrDefault(p => p.UserId?.Id == me.User.UserId.Id) is not { } self)
            conference.Participants.Add(self = new ConferenceParticipant { UserId = me.User.UserId.Clone(), DisplayName = Name(me.User), PhoneNumber = MainNumber(me.User) });
        self.IsModerator = true;
        Complete(conference);
        state.Seed.Conferences.Add(conference);
        Send(conference, userId => new ConferenceEventResponse { ConferenceCreated = new() { Conference = View(conference, userId) } });
    });

    public override Task<Empty> UpdateConference(UpdateConferenceRequest request, ServerCallContext context) => Moderate(context, request.ConferenceId, conference =>
    {
        if (conference.Name != request.Name)
        {
            conference.Name = request.Name;
            Send(conference, _ => new ConferenceEventResponse { ConferenceNameChanged = new() { ConferenceId = conference.ConferenceId, Name = conference.Name } });
        }

        if (!Equals(conference.StartTime, request.StartTime) || conference.Recurrence != request.Recurrence)
        {
            conference.StartTime = request.StartTime;
            conference.Recurrence = request.Recurrence;
            Send(conference, _ => new ConferenceEventResponse { ConferenceScheduleChanged = new() { ConferenceId = conference.ConferenceId, StartTime = conference.StartTime, Recurrence = conference.Recurrence } });
        }

        if (!conference.Participants.SequenceEqual(request.ConferenceParticipants))
        {
            var before = conference.Participants.ToList();
            conference.Participants.Clear();
            conference.Participants.Add(request.ConferenceParticipants);
            Complete(conference);
            Send(conference, _ => new ConferenceEventResponse { ConferenceParticipantsChanged = new() { ConferenceId = conference.ConferenceId, ConferenceParticipants = { conference.Participants } } }, before);
        }
    });

    public override Task<Empty> StartConference(StartConferenceRequest request, ServerCallContext context) => Moderate(context, request.ConferenceId, conference =>
    {
        conference.ConferenceState = ConferenceState.Active;
        Send(conference, _ => new ConferenceEventResponse { ConferenceCallStarted = new() { ConferenceId = conference.ConferenceId } });
    });

    public override Task<Empty> DeleteConference(DeleteConferenceRequest request, ServerCallContext context) => Moderate(context, request.ConferenceId, conference =>
    {
        state.Seed.Conferences.Remove(conference);
        Send(conference, _ => new ConferenceEventResponse { ConferenceDeleted = new() { ConferenceId = conference.ConferenceId } });
    });

    public override Task SubscribeConferenceEvents(Empty request, IServerStreamWriter<ConferenceEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream);

    private Task<Empty> Moderate(ServerCallContext context, ConferenceId id, Action<Conference> change) => state.ChangeAsync(() =>
    {
        var conference = state.Seed.Conferences.FirstOrDefault(c => c.ConferenceId.Id == id.Id) ?? throw NotFound("conference " + id.Id);
        if (!conference.Participants.Any(p => p.UserId.Id == Me(context).User.UserId.Id && p.IsModerator)) throw new RpcException(new Status(StatusCode.PermissionDenied, "not a moderator"));
        change(conference);
    });

    private static void Complete(Conference conference)
    {
        foreach (var p in conference.Participants.Where(p => p.ParticipantId == null || p.ParticipantId.Id == "")) p.ParticipantId = new ConferenceParticipantId { Id = NewId() };
        Fill(conference);
    }

    private static Conference View(Conference conference, string userId)
    {
        var view = conference.Clone();
        view.IsModerator = conference.Participants.Any(p => p.UserId.Id == userId && p.IsModerator);
        return view;
    }

    /// <summary>Sends to the users taking part (and to those who did before a change of participants).</summary>
    private void Send(Conference conference, Func<string, ConferenceEventResponse> message, IEnumerable<ConferenceParticipant>? before = null)
    {
        foreach (var userId in conference.Participants.Concat(before ?? []).Select(p => p.UserId?.Id ?? "").Where(id => id != "").Distinct())
            state.Publish(userId, message(userId));
    }
}
