// OneHub server stand-in: what calls leave behind, per account: Journal, Voicemail, Fax, AudioRecord and the
// transcriptions (Transcription, SummaryTask, TranscriptionSession). Lists honour the request's filter, order,
// offset and limit; changes go out on the matching event stream; downloads stream the stored files.
using System.Text.RegularExpressions;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Jalvotro.Onehub.Api.V1.Ai.Audio;
using Jalvotro.Onehub.Api.V1.Ai.Transcription;
using Jalvotro.Onehub.Api.V1.Audiorecord;
using Jalvotro.Onehub.Api.V1.Call;
using Jalvotro.Onehub.Api.V1.Fax;
using Jalvotro.Onehub.Api.V1.Journal;
using Jalvotro.Onehub.Api.V1.Types;
using Jalvotro.Onehub.Api.V1.Voicemail;
using static OneHub.StandIn.OneHubState;
using Task = System.Threading.Tasks.Task;
using TranscriptionState = Jalvotro.Onehub.Api.V1.Ai.Transcription.TranscriptionState;

namespace OneHub.StandIn;

public sealed class JournalServer(OneHubState state) : JournalService.JournalServiceBase
{
    /// <summary>The group filter's id for calls of no group (the user's own calls).</summary>
    private const string NonGroup = "NON_GROUP";

    public override Task<GetJournalResponse> GetJournal(GetJournalRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var filter = request.JournalFilter ?? new JournalFilter();
        var found = Me(context).Journal.Where(e => Within(e.StartTime, filter.FilterFrom, filter.FilterUntil)
                                                   && (filter.CallDirectionFilter == CallDirection.Unspecified || e.CallDirection == filter.CallDirectionFilter)
                                                   && (filter.AnswerTypeFilter == AnswerType.Unspecified || e.AnswerType == filter.AnswerTypeFilter)
                                                   && (filter.CommentFilter == CommentFilter.Unspecified || Comment(e) != null == (filter.CommentFilter == CommentFilter.WithComment))
                                                   && (filter.CalledBackFilter == CalledBackFilter.Unspecified || (CalledBack(e)?.CalledBack ?? false) == (filter.CalledBackFilter == CalledBackFilter.CalledBack))
                                                   && (filter.GroupId == null || filter.GroupId.Id == "" || (e.GroupCallInfo?.GroupId?.Id ?? "") == (filter.GroupId.Id == NonGroup ? "" : filter.GroupId.Id))
                                                   && (Has(e.RemoteParticipant.Name, filter.SearchTerm) || Has(e.RemoteParticipant.Number, filter.SearchTerm))).ToList();
        Func<JournalEntry, IComparable?>? key = request.JournalEntryOrderBy switch
        {
            JournalEntryOrderBy.Id => e => e.JournalEntryId.Id,
            JournalEntryOrderBy.StartTime => e => e.StartTime?.ToDateTime(),
            JournalEntryOrderBy.Duration => e => e.Duration?.ToTimeSpan(),
            _ => null
        };
        return new GetJournalResponse { TotalCount = (uint)found.Count, JournalEntries = { Page(found, key, request.OrderDirection, request.Offset, request.Limit) } };
    });

    public override Task<Empty> SetJournalEntryComment(SetCommentRequest request, ServerCallContext context) => SetComment(context, request.JournalEntryId, request.Comment);

    public override Task<Empty> ClearJournalEntryComment(ClearCommentRequest request, ServerCallContext context) => SetComment(context, request.JournalEntryId, null);

    private Task<Empty> SetComment(ServerCallContext context, JournalEntryId id, string? text) => Change(context, id, (me, entry) =>
    {
        Drop(entry, JournalEntryExtension.ExtensionOneofCase.Comment);
        var comment = new JournalEntryComment { Comment = text ?? "", CommentAuthor = Name(me.User), CommentModified = Now() };
        if (text != null) entry.Extensions.Add(new JournalEntryExtension { Comment = comment });
        return new JournalEventResponse { JournalEntryCommentUpdated = new() { JournalEntryId = id, Comment = comment } };
    });

    public override Task<Empty> SetJournalEntryCalledBack(SetCalledBackRequest request, ServerCallContext context) => Change(context, request.JournalEntryId, (me, entry) =>
    {
        Drop(entry, JournalEntryExtension.ExtensionOneofCase.CallBack);
        var calledBack = new JournalEntryCalledBack { CalledBack = request.CalledBack, CalledBackBy = Name(me.User), CalledBackModified = Now() };
        entry.Extensions.Add(new JournalEntryExtension { CallBack = calledBack });
        return new JournalEventResponse { JournalEntryCalledBackChanged = new() { JournalEntryId = request.JournalEntryId, CalledBack = calledBack } };
    });

    public override Task<Empty> DeleteJournalEntry(DeleteJournalEntryRequest request, ServerCallContext context) => Change(context, request.JournalEntryId, (me, entry) =>
    {
        me.Journal.Remove(entry);
        return new JournalEventResponse { JournalEntryDeleted = new() { JournalEntryId = request.JournalEntryId } };
    });

    public override Task SubscribeJournalEvents(Empty request, IServerStreamWriter<JournalEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream);

    private Task<Empty> Change(ServerCallContext context, JournalEntryId id, Func<Account, JournalEntry, JournalEventResponse> change) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        var entry = me.Journal.FirstOrDefault(e => e.JournalEntryId.Id == id.Id) ?? throw NotFound("journal entry " + id.Id);
        state.Publish(me, change(me, entry));
    });

    private static void Drop(JournalEntry entry, JournalEntryExtension.ExtensionOneofCase kind)
    {
        foreach (var extension in entry.Extensions.Where(x => x.ExtensionCase == kind).ToList()) entry.Extensions.Remove(extension);
    }

    private static JournalEntryComment? Comment(JournalEntry entry) => entry.Extensions.FirstOrDefault(x => x.ExtensionCase == JournalEntryExtension.ExtensionOneofCase.Comment)?.Comment;

    private static JournalEntryCalledBack? CalledBack(JournalEntry entry) => entry.Extensions.FirstOrDefault(x => x.ExtensionCase == JournalEntryExtension.ExtensionOneofCase.CallBack)?.CallBack;
}

/// <summary>
/// The account's mailboxes and voicemails. Listening to one calls a phone: it rings with the voicemail system
/// (and connects when accepted); a call sent to a mailbox leaves a voicemail when it ends.
/// </summary>
public sealed class VoicemailServer(OneHubState state) : VoiceMailService.VoiceMailServiceBase
{
    public override Task<GetVoicemailsResponse> GetVoicemails(GetVoicemailsRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var found = Me(context).Voicemails.Where(v => Within(v.Time, request.FilterFrom, request.FilterUntil)
                                                      && (request.MailboxId == null || request.MailboxId.Id == "" || v.MailboxId == request.MailboxId.Id)
                                                      && (request.VoicemailFolder == VoicemailFolder.Unspecified || v.Voicemail.VoicemailFolder == request.VoicemailFolder)).ToList();
        Func<StoredVoicemail, IComparable?>? key = request.OrderBy switch
        {
            VoicemailOrderBy.Id => v => v.Voicemail.VoicemailId.Id,
            VoicemailOrderBy.RemoteParticipantName => v => v.Voicemail.RemoteParticipant.Name,
            VoicemailOrderBy.StartTime => v => v.Time?.ToDateTime(),
            VoicemailOrderBy.Duration => v => v.Duration?.ToTimeSpan(),
            _ => null
        };
        return new GetVoicemailsResponse { TotalCount = found.Count, Voicemails = { Page(found, key, request.OrderDirection, request.Offset, request.Limit).Select(v => v.Voicemail) } };
    });

    public override Task<GetVoicemailResponse> GetVoicemail(GetVoicemailRequest request, ServerCallContext context) =>
        state.ReplyAsync(() => new GetVoicemailResponse { Voicemail = Find(Me(context), request.VoicemailId).Voicemail });

    public override Task<MailboxesResponse> GetMailboxes(Empty request, ServerCallContext context) =>
        state.ReplyAsync(() => new MailboxesResponse { Mailboxes = { Me(context).Mailboxes } });

    public override Task<Empty> DeleteVoicemail(DeleteVoicemailRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        me.Voicemails.Remove(Find(me, request.VoicemailId));
        state.Files.Remove("voicemail:" + request.VoicemailId.Id);
        state.Publish(me, new VoicemailEventResponse { VoicemailDeleted = new() { VoicemailId = request.VoicemailId } });
    });

    public override Task<Empty> MoveVoicemail(MoveVoicemailRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        Find(me, request.VoicemailId).Voicemail.VoicemailFolder = request.DestinationFolder;
        state.Publish(me, new VoicemailEventResponse { VoicemailMoved = new() { VoicemailId = request.VoicemailId, NewFolder = request.DestinationFolder } });
    });

    public override Task DownloadVoicemailFile(DownloadVoicemailRequest request, IServerStreamWriter<FileChunkResponse> responseStream, ServerCallContext context)
    {
        lock (state) Find(Me(context), request.VoicemailId);
        return state.Download("voicemail:" + request.VoicemailId.Id, responseStream, chunk => new FileChunkResponse { FileChunk = chunk });
    }

    public override Task<Empty> CallMailboxViaNumber(CallMailboxViaNumberRequest request, ServerCallContext context) =>
        state.ChangeAsync(() => Ring(Me(context), request.PhoneNumber, null, Mailbox(Me(context), request.MailboxId).Name, CallState.VoicemailMain));

    public override Task<Empty> CallMailboxViaPhone(CallMailboxViaPhoneRequest request, ServerCallContext context) =>
        state.ChangeAsync(() => Ring(Me(context), null, request.PhoneId.Id, Mailbox(Me(context), request.MailboxId).Name, CallState.VoicemailMain));

    public override Task<Empty> CallVoicemailViaNumber(CallVoicemailViaNumberRequest request, ServerCallContext context) =>
        state.ChangeAsync(() => Ring(Me(context), request.PhoneNumber, null, Mailbox(Me(context), Find(Me(context), request.VoicemailId)).Name, CallState.VoicemailLinked));

    public override Task<Empty> CallVoicemailViaPhone(CallVoicemailViaPhoneRequest request, ServerCallContext context) =>
        state.ChangeAsync(() => Ring(Me(context), null, request.PhoneId.Id, Mailbox(Me(context), Find(Me(context), request.VoicemailId)).Name, CallState.VoicemailLinked));

    /// <summary>Takes over a call that is leaving a message in one of my mailboxes.</summary>
    public override Task<Empty> GrabVoicemailBoxCall(GrabVoicemailBoxCallRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        var caller = state.FindLeg(request.CallId.Id) is { } leg && me.Mailboxes.Any(m => m.MailboxId.Id == leg.MailboxId) ? leg : throw NotFound("call " + request.CallId.Id + " in a mailbox");
        caller.MailboxId = "";
        var remote = state.Account(caller.UserId).User;
        state.Incoming(me, Name(remote), MainNumber(remote), request.PhoneId?.Id, caller.Call.CallId.Id);
    });

    /// <summary>Sends my call's other side to a mailbox; my leg ends.</summary>
    public override Task<Empty> TransferCallToVoicemailBox(TransferCallToVoicemailBoxRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var leg = MyLeg(Me(context), request.CallId);
        var mailbox = state.Accounts.SelectMany(a => a.Mailboxes).FirstOrDefault(m => m.MailboxId.Id == request.MailboxId.Id) ?? throw NotFound("mailbox " + request.MailboxId.Id);
        var caller = state.FindLeg(leg.PeerCallId) ?? throw Invalid("the other side is not a user's call");
        state.End(leg);
        state.ToMailbox(caller, mailbox);
    });

    public override Task SubscribeVoicemailEvents(Empty request, IServerStreamWriter<VoicemailEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream);

    /// <summary>The voicemail system calls a phone of mine, or a number (a user's, if it reaches one; else no one here sees it), and plays.</summary>
    private void Ring(Account me, string? number, string? phoneId, string mailboxName, CallState playing)
    {
        var target = number == null ? me : state.Reach(number).User;
        if (target != null) state.SetState(state.Incoming(target, "Voicemail " + mailboxName, "", phoneId), playing);
    }

    private static StoredVoicemail Find(Account me, VoicemailId id) =>
        me.Voicemails.FirstOrDefault(v => v.Voicemail.VoicemailId.Id == id.Id) ?? throw NotFound("voicemail " + id.Id);

    private static Mailbox Mailbox(Account me, MailboxId id) => me.Mailboxes.FirstOrDefault(m => m.MailboxId.Id == id.Id) ?? throw NotFound("mailbox " + id.Id);

    private static Mailbox Mailbox(Account me, StoredVoicemail voicemail) => Mailbox(me, new MailboxId { Id = voicemail.MailboxId });
}

/// <summary>
/// The account's faxes. A fax to send is transmitted once its upload is answered, each step on the outgoing-fax
/// stream (see <see cref="Transmit"/>).
/// </summary>
public sealed class FaxServer(OneHubState state) : FaxService.FaxServiceBase
{
    public override Task<GetFaxesResponse> GetFaxes(GetFaxesRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var found = Me(context).Faxes.Where(f => Within(f.FaxTime, request.FilterFrom, request.FilterUntil)
                                                 && (request.FolderFilter == FaxFolder.Unspecified || f.Folder == request.FolderFilter)
                                                 && (request.GroupId == null || request.GroupId.Id == "" || f.GroupFaxInfo?.GroupId?.Id == request.GroupId.Id)).ToList();
        Func<Fax, IComparable?>? key = request.FaxOrderBy switch
        {
            FaxOrderBy.Id => f => f.FaxId.Id,
            FaxOrderBy.Time => f => f.FaxTime?.ToDateTime(),
            FaxOrderBy.Partial => f => f.Partial,
            _ => null
        };
        return new GetFaxesResponse { TotalCount = (uint)found.Count, Faxes = { Page(found, key, request.OrderDirection, request.Offset, request.Limit) } };
    });

    public override async Task<SendFaxResponse> SendFax(IAsyncStreamReader<SendFaxRequest> requestStream, ServerCallContext context)
    {
        var data = new MemoryStream();
        var number = "";
        await foreach (var request in requestStream.ReadAllAsync())
        {
            number = request.FaxNumber;
            request.FileChunk?.Data.WriteTo(data);
        }

        if (!number.Any(char.IsDigit)) throw new RpcException(new Status(StatusCode.InvalidArgument, "no fax number"));
        return state.Reply(() =>
        {
            var me = Me(context);
            var id = new FaxId { Id = NewId() };
            var pages = (uint)Math.Max(1, Regex.Count(System.Text.Encoding.Latin1.GetString(data.ToArray()), @"/Type\s*/Page\b"));
            var outgoing = new OutgoingFax { FaxId = id, ReceivingNumber = number, TotalPages = pages };
            me.OutgoingFaxes.Add(outgoing);
            _ = Transmit(me, outgoing, data);
            return new SendFaxResponse { FaxId = id };
        });
    }

    /// <summary>
    /// Transmits after the upload has been answered, a step each quarter second: waiting, sending, then the result. An
    /// empty file is no file; a number that reaches a phone (not a fax) is no fax; an internal number no one holds
    /// does not answer; else the fax is sent, kept in my Sent folder and delivered to the user whose fax number it reaches.
    /// </summary>
    private async Task Transmit(Account me, OutgoingFax outgoing, MemoryStream data)
    {
        var number = outgoing.ReceivingNumber;
        OutgoingFaxState result;
        Account? receiver;
        lock (state)
        {
            receiver = state.Accounts.FirstOrDefault(a => a.User.PhoneNumbers.Any(n => n.IsFax && Reaches(number, n)));
            var (user, group) = state.Reach(number);
            result = data.Length == 0 ? OutgoingFaxState.NoFile
                : receiver == null && (user != null || group != null) ? OutgoingFaxState.NoFax
                : receiver == null && state.Seed.Server.LineConfiguration.LocalInternalNumberBlocks.Any(b => number.StartsWith(b.Prefix)
                    && uint.TryParse(number[b.Prefix.Length..], out var n) && n >= b.InternalNumberRangeStart && n <= b.InternalNumberRangeEnd) ? OutgoingFaxState.NoAnswer
                : OutgoingFaxState.Sent;
        }

        foreach (var step in result == OutgoingFaxState.NoFile ? [result] : result == OutgoingFaxState.Sent ? [OutgoingFaxState.Waiting, OutgoingFaxState.Sending, result] : new[] { OutgoingFaxState.Waiting, result })
        {
            await Task.Delay(250);
            state.Change(() =>
            {
                outgoing.OutgoingFaxState = step;
                outgoing.StateChanged = Now();
                outgoing.SentPages = step == OutgoingFaxState.Sent ? outgoing.TotalPages : 0;
                state.Publish(me, new OutgoingFaxEventResponse { OutgoingFaxUpdated = new() { OutgoingFaxId = outgoing.FaxId, OutgoingFaxState = step, SentPages = outgoing.SentPages, TotalPages = outgoing.TotalPages } });
                if (step != OutgoingFaxState.Sent) return;
                var local = new LocalParticipant { Name = Name(me.User), Number = me.User.PhoneNumbers.Where(n => n.IsFax).Select(Number).FirstOrDefault() ?? MainNumber(me.User) };
                Keep(me, new Fax { FaxId = outgoing.FaxId.Clone(), Folder = FaxFolder.Sent, FaxTime = Now(), LocalParticipant = local, RemoteParticipant = new() { Name = receiver == null ? "" : Name(receiver.User), Number = number, UserId = receiver?.User.UserId.Clone() ?? new() } }, data);
                if (receiver != null)
                    Keep(receiver, new Fax
                    {
                        FaxId = new FaxId { Id = NewId() }, Folder = FaxFolder.New, FaxTime = Now(), LocalParticipant = new() { Name = Name(receiver.User), Number = number },
                        RemoteParticipant = new() { Name = local.Name, Number = local.Number, UserId = me.User.UserId.Clone() }
                    }, data);
            });
        }
    }

    private void Keep(Account owner, Fax fax, MemoryStream data)
    {
        state.Files["fax:" + fax.FaxId.Id] = data.ToArray();
        owner.Faxes.Add(fax);
        state.Publish(owner, new FaxEventResponse { FaxCreated = new() { Fax = fax } });
    }

    public override Task DownloadFaxFile(DownloadFaxFileRequest request, IServerStreamWriter<FileChunkResponse> responseStream, ServerCallContext context)
    {
        lock (state) Find(Me(context), request.FaxId);
        return state.Download("fax:" + request.FaxId.Id, responseStream, chunk => new FileChunkResponse { FileChunk = chunk });
    }

    public override Task<Empty> DeleteFax(DeleteFaxRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        me.Faxes.Remove(Find(me, request.FaxId));
        state.Files.Remove("fax:" + request.FaxId.Id);
        state.Publish(me, new FaxEventResponse { FaxDeleted = new() { FaxId = request.FaxId } });
    });

    public override Task<Empty> MoveFax(MoveFaxRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        Find(me, request.FaxId).Folder = request.FaxFolder;
        state.Publish(me, new FaxEventResponse { FaxMoved = new() { FaxId = request.FaxId, FaxFolder = request.FaxFolder } });
    });

    public override Task SubscribeFaxEvents(Empty request, IServerStreamWriter<FaxEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream);

    public override Task SubscribeOutgoingFaxEvents(Empty request, IServerStreamWriter<OutgoingFaxEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream);

    private static Fax Find(Account me, FaxId id) => me.Faxes.FirstOrDefault(f => f.FaxId.Id == id.Id) ?? throw NotFound("fax " + id.Id);
}

/// <summary>The account's call recordings (a recorded call adds one when it ends).</summary>
public sealed class AudioRecordServer(OneHubState state) : AudioRecordService.AudioRecordServiceBase
{
    public override Task<GetAudioRecordsResponse> GetAudioRecords(GetAudioRecordsRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        Func<AudioRecord, IComparable?>? key = request.OrderBy switch
        {
            AudioRecordOrderBy.Id => r => r.AudioRecordId.Id,
            AudioRecordOrderBy.CallBackNumber => r => r.CallBackNumber,
            AudioRecordOrderBy.AudioRecordStart => r => r.AudioRecordStartTime?.ToDateTime(),
            AudioRecordOrderBy.AudioRecordEnd => r => r.AudioRecordEndTime?.ToDateTime(),
            AudioRecordOrderBy.Duration => r => r.AudioRecordDuration?.ToTimeSpan(),
            _ => null
        };
        var found = Me(context).AudioRecords.Where(r => Within(r.AudioRecordStartTime, request.FilterFrom, request.FilterUntil));
        return new GetAudioRecordsResponse { AudioRecords = { Page(found, key, request.OrderDirection, request.Offset, request.Limit) } };
    });

    public override Task<Empty> DeleteAudioRecord(DeleteAudioRecordRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        me.AudioRecords.Remove(Find(me, request.AudioRecordId));
        state.Files.Remove("audiorecord:" + request.AudioRecordId.Id);
        state.Publish(me, new AudioRecordEventResponse { AudioRecordDeleted = new() { AudioRecordId = request.AudioRecordId } });
    });

    public override Task DownloadAudioRecordFile(DownloadAudioRecordRequest request, IServerStreamWriter<FileChunkResponse> responseStream, ServerCallContext context)
    {
        lock (state) Find(Me(context), request.AudioRecordId);
        return state.Download("audiorecord:" + request.AudioRecordId.Id, responseStream, chunk => new FileChunkResponse { FileChunk = chunk });
    }

    public override Task SubscribeAudioRecordEvents(Empty request, IServerStreamWriter<AudioRecordEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream);

    private static AudioRecord Find(Account me, AudioRecordId id) => me.AudioRecords.FirstOrDefault(r => r.AudioRecordId.Id == id.Id) ?? throw NotFound("audio record " + id.Id);
}

public sealed class TranscriptionServer(OneHubState state) : TranscriptionService.TranscriptionServiceBase
{
    /// <summary>A transcription by its id, or by its (deprecated) session id.</summary>
    public override Task<Transcription> GetTranscription(GetTranscriptionRequest request, ServerCallContext context) =>
        state.ReplyAsync(() => Find(Me(context), request.TranscriptionId?.Id, request.SessionId?.Id));

    public static Transcription Find(Account me, string? id, string? sessionId) =>
        me.Transcriptions.FirstOrDefault(t => !string.IsNullOrEmpty(id) && t.TranscriptionId?.Id == id || !string.IsNullOrEmpty(sessionId) && t.SessionId?.Id == sessionId)
        ?? throw NotFound("transcription " + (id ?? sessionId));
}

public sealed class SummaryTaskServer(OneHubState state) : SummaryTaskService.SummaryTaskServiceBase
{
    public override Task<ListTaskResponse> ListByTranscription(ListByTranscriptionRequest request, ServerCallContext context) =>
        state.ReplyAsync(() => new ListTaskResponse { Items = { TranscriptionServer.Find(Me(context), request.TranscriptionId.Id, null).Summary?.Tasks ?? [] } });

    /// <summary>Sets the task's completion (toggles it when the request leaves it out).</summary>
    public override Task<Jalvotro.Onehub.Api.V1.Ai.Transcription.Task> UpdateState(UpdateTaskStateRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var task = TranscriptionServer.Find(Me(context), request.TranscriptionId.Id, null).Summary?.Tasks.FirstOrDefault(t => t.TaskId.Id == request.TaskId.Id)
                   ?? throw NotFound("task " + request.TaskId.Id);
        task.IsCompleted = request.HasIsCompleted ? request.IsCompleted : !task.IsCompleted;
        return task;
    });
}

/// <summary>Live transcription of a call: the session runs until paused or the call ends (its transcription is then ready).</summary>
public sealed class TranscriptionSessionServer(OneHubState state) : TranscriptionSessionService.TranscriptionSessionServiceBase
{
    public override Task<StartTranscriptionResponse> StartTranscription(StartTranscriptionRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var me = Me(context);
        var leg = MyLeg(me, request.CallId);
        var session = new TranscriptionSession { SessionId = new AiSessionId { Id = NewId() }, CallId = leg.Call.CallId.Id, State = AiTranscriptionState.Running };
        me.TranscriptionSessions.Add(session);
        var transcription = new Transcription
        {
            SessionId = session.SessionId, TranscriptionId = new TranscriptionId { Id = NewId() }, CallId = leg.Call.CallId, CreatedAt = Now(),
            Type = TranscriptionType.Call, State = TranscriptionState.Pending, EdgeNodeId = new EdgeNodeId { Id = state.Seed.Server.EdgeNodeId }
        };
        me.Transcriptions.Add(transcription);
        // The call refers to its transcription by the session that makes it (the client polls that session).
        leg.Call.TranscriptionReference = session.SessionId.Id;
        state.Send(leg, new CallEventResponse { CallTranscriptionReferenceChanged = new() { CallId = leg.Call.CallId, TranscriptionReference = leg.Call.TranscriptionReference } });
        return new StartTranscriptionResponse { AiSessionId = session.SessionId };
    });

    public override Task<Empty> PauseTranscription(PauseTranscriptionRequest request, ServerCallContext context) =>
        Set(context, request.AiSessionId, AiTranscriptionState.Running, AiTranscriptionState.Paused);

    public override Task<Empty> ResumeTranscription(ResumeTranscriptionRequest request, ServerCallContext context) =>
        Set(context, request.AiSessionId, AiTranscriptionState.Paused, AiTranscriptionState.Running);

    public override Task<GetSessionStateResponse> GetSessionState(AiSessionId request, ServerCallContext context) =>
        state.ReplyAsync(() => new GetSessionStateResponse { AiTranscriptionState = Find(Me(context), request).State });

    private Task<Empty> Set(ServerCallContext context, AiSessionId id, AiTranscriptionState from, AiTranscriptionState to) => state.ChangeAsync(() =>
    {
        var session = Find(Me(context), id);
        session.State = session.State == from ? to : throw Invalid("transcription session is " + session.State);
    });

    private static TranscriptionSession Find(Account me, AiSessionId id) =>
        me.TranscriptionSessions.FirstOrDefault(s => s.SessionId.Id == id.Id) ?? throw NotFound("transcription session " + id.Id);
}
