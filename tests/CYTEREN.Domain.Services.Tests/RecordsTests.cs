/*
 * Checks the list services that hold what calls leave behind: the call list, voicemails, faxes and
 * audio records. Each test loads a filter into a list service, follows its items through Live, and
 * waits for the expected ids. Other tests share the server, so checks either keep to seeded ids
 * through Seeded or pick entries by a number or name only that test uses. New entries come from
 * real calls placed and hung up on the simulated server through the helpers at the end. Fax tests
 * queue a PDF with a CSV result report and compare its row, minus the time stamp.
 */
using System.Reactive.Linq;
using CYTEREN.Domain.Services.AudioRecord;
using CYTEREN.Domain.Services.AudioRecord.Models;
using CYTEREN.Domain.Services.Call;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Fax;
using CYTEREN.Domain.Services.Fax.Models;
using CYTEREN.Domain.Services.Group.Models;
using CYTEREN.Domain.Services.Journal;
using CYTEREN.Domain.Services.Journal.Models;
using CYTEREN.Domain.Services.Redirect.Models;
using CYTEREN.Domain.Services.Voicemail;
using CYTEREN.Domain.Services.Voicemail.Models;
using Jalvotro.Onehub.Api.V1.Audiorecord;
using Jalvotro.Onehub.Api.V1.Call;
using FaxEventResponse = Jalvotro.Onehub.Api.V1.Fax.FaxEventResponse;
using OutgoingFaxEventResponse = Jalvotro.Onehub.Api.V1.Fax.OutgoingFaxEventResponse;
using Jalvotro.Onehub.Api.V1.Journal;
using Jalvotro.Onehub.Api.V1.Voicemail;
using OneHub.StandIn;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;
using static CYTEREN.Domain.Services.Tests.Waits;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>
/// What calls leave behind: the call list (journal), voicemails, faxes and audio records, through their list services.
/// The seed's entries (ids "j-", "vm-", "fax-", "ar-") are what the lists are checked against; other tests' calls add
/// entries of their own.
/// </summary>
[Collection(DomainServicesCollection.Name)]
public class RecordsTests(DomainServicesFixture fixture) : IAsyncLifetime
{
    private static IOneHubCallService Calls => Get<IOneHubCallService>();

    /// <summary>
    /// These waits make sure the client listens to every event stream the tests below depend on
    /// before any test acts.
    /// </summary>
    public async Task InitializeAsync()
    {
        await fixture.Server.ListeningAsync<CallEventResponse>();
        await fixture.Server.ListeningAsync<JournalEventResponse>();
        await fixture.Server.ListeningAsync<VoicemailEventResponse>();
        await fixture.Server.ListeningAsync<FaxEventResponse>();
        await fixture.Server.ListeningAsync<OutgoingFaxEventResponse>();
        await fixture.Server.ListeningAsync<AudioRecordEventResponse>();
    }

    public Task DisposeAsync() => Task.CompletedTask;

    [Fact]
    public async Task CallListFiltersByFolderAndTimeKeepsCommentAndCalledBackAndDeletes()
    {
        var callList = Get<ICallListService>();
        var journal = Get<IOneHubJournalService>();
        var list = Live(callList.Connect());
        // A reload with ListSort.Oldest must list the three seeded entries in ascending order:
        // j-1, j-2, j-3.
        callList.Load(new CallListFilter(CallFolder.All, TimeFilter.All, GroupFilter.Own, ListSort.Oldest, ""), reload: true);
        await WaitForAsync(list, l => Seeded(l, "j-").SequenceEqual(["j-1", "j-2", "j-3"]));
        callList.Load(new CallListFilter(CallFolder.Missed, TimeFilter.All, GroupFilter.Own, ListSort.Newest, ""), reload: true);
        // The Missed folder keeps only j-2, which must be an inbound call with answer type Missed.
        var missed = await WaitForAsync(list, l => Seeded(l, "j-").SequenceEqual(["j-2"]));
        Assert.All(missed, e => Assert.Equal((OneHubCallDirection.Inbound, OneHubJournalEntryAnswerType.Missed), (e.CallDirection, e.AnswerType)));

        // The Outgoing and LastSeven filter is loaded before the call, so the new entry shows up
        // in the live list without another Load.
        callList.Load(new CallListFilter(CallFolder.Outgoing, TimeFilter.LastSeven, GroupFilter.Own, ListSort.Newest, ""), reload: true);
        // The wait for the journal event starts before the call, so the entry's server id can be
        // read once the call ends.
        var created = WaitForAsync(journal.JournalEntryCreated, e => e.RemoteParticipant.Number == "+4930555777");
        await HangUp(await Call("+4930555777"));
        var id = (await created).Id;
        // Under this filter the list must hold the new entry and none of the seeded ones.
        var entry = (await WaitForAsync(list, l => l.Any(e => e.Id == id) && !Seeded(l, "j-").Any())).Single(e => e.Id == id);
        // The redial list is a separate stream, and it must also contain the outgoing call just
        // made.
        await WaitForAsync(Live(callList.ConnectRedials()), r => r.Any(e => e.Id == id));

        await journal.EditJournalEntryCommentAsync(id, "offer sent");
        // The comment's author is expected to be the signed-in user's name. The first value is
        // read with its own 20 second timeout.
        Assert.Equal(("offer sent", "Alice Adler"), await entry.CommentChanged.Select(c => (c.Text, c.Author)).FirstAsync().Timeout(TimeSpan.FromSeconds(20)));
        await journal.ClearJournalEntryCommentAsync(id);
        // A cleared comment arrives as a further CommentChanged value with empty text on the same
        // entry object.
        await WaitForAsync(entry.CommentChanged, c => c.Text == "");
        await journal.ToggleJournalEntryCalledBackAsync(id, true);
        await WaitForAsync(entry.CalledBackChanged, c => c.IsCalledBack);

        // DeleteEntryAsync is awaited, but the live list still has to drop the entry, so the test
        // waits for that.
        await callList.DeleteEntryAsync(id);
        await WaitForAsync(list, l => l.All(e => e.Id != id));
    }

    [Fact]
    public async Task VoicemailsAreListedDownloadedMovedAndDeleted()
    {
        var oneHubVoicemails = Get<IOneHubVoicemailService>();
        var voicemails = Get<IVoicemailService>();
        var list = Live(voicemails.Connect());
        // The mailbox stream may start empty, so the wait skips to its first non-empty value,
        // which must hold exactly Alice's mailbox.
        Assert.Equal([new OneHubMailbox("mb-alice", "Alice")], await WaitForAsync(Live(oneHubVoicemails.ConnectMailboxes()), m => m.Count > 0));
        // A GroupFilter with isMailbox narrows voicemails to one mailbox by its id.
        var mailbox = new GroupFilter("mb-alice", "Alice", isMailbox: true);
        voicemails.Load(new VoicemailsFilter(VoicemailFolder.Voicemail, TimeFilter.All, mailbox, ListSort.Newest), reload: true);
        await WaitForAsync(list, l => Seeded(l, "vm-").SequenceEqual(["vm-1", "vm-2"]));
        // The downloaded file's bytes must match the file the server holds under "voicemail:vm-1".
        Assert.Equal(fixture.Server.State.Files["voicemail:vm-1"], await File.ReadAllBytesAsync((await oneHubVoicemails.DownloadVoiceMailFileAsync("vm-1"))!));

        var vm2 = voicemails.Items.Single(v => v.Id == "vm-2");
        // Waiting on the entry's own folder stream starts before the move, so a change raised
        // during MoveEntryAsync is not missed.
        var moved = WaitForAsync(vm2.VoicemailFolderChanged, f => f == OneHubVoicemailFolder.Private);
        await voicemails.MoveEntryAsync("vm-2", OneHubVoicemailFolder.Private);
        await moved;
        Assert.Equal(OneHubVoicemailFolder.Private, voicemails.GetVoiceMailFolder("vm-2"));
        // After reloading the Private folder, only vm-2 may remain among the seeded voicemails.
        voicemails.Load(new VoicemailsFilter(VoicemailFolder.Private, TimeFilter.All, mailbox, ListSort.Newest), reload: true);
        await WaitForAsync(list, l => Seeded(l, "vm-").SequenceEqual(["vm-2"]));
        // vm-2 ends up in the Old folder.
        await voicemails.MoveEntryAsync("vm-2", OneHubVoicemailFolder.Old);

        // Carol is sent to the mailbox and hangs up: her voicemail is listed, and deleted.
        voicemails.Load(new VoicemailsFilter(VoicemailFolder.All, TimeFilter.LastSeven, GroupFilter.All, ListSort.Newest), reload: true);
        var left = WaitForAsync(list, l => l.Any(v => v.RemoteParticipant.Name == "Carol Cramer"));
        var carol = await CarolCallsAlice();
        // The transfer uses Alice's call id. The voicemail is expected only after Carol's leg is
        // hung up on the server.
        await oneHubVoicemails.TransferToVoicemailBoxAsync(carol.Alice, "mb-alice");
        // FindLeg looks up Carol's leg by its call id inside the server's state change.
        fixture.Server.Act(s => s.Hangup(s.FindLeg(carol.Carol)!));
        var voicemail = (await left).Single(v => v.RemoteParticipant.Name == "Carol Cramer");
        await voicemails.DeleteEntryAsync(voicemail.Id);
        await WaitForAsync(list, l => l.All(v => v.Id != voicemail.Id));
    }

    [Fact]
    public async Task MailboxIsCalledAndCallsInItAreTransferredAndGrabbed()
    {
        var voicemails = Get<IOneHubVoicemailService>();
        // Calling the mailbox shows up as a call to "Voicemail Alice" in the VoicemailMain state.
        var listening = WaitForAsync(Calls.CallUpdated, c => c.RemoteParticipant.Name == "Voicemail Alice" && c.CallState == OneHubCallState.VoicemailMain);
        await voicemails.CallMailboxViaPhoneAsync("mb-alice", "ph-alice-desk");
        await HangUp((await listening).Id);

        var carol = await CarolCallsAlice();
        // Transferring to the mailbox is expected to disconnect Alice's leg while Carol's leg
        // stays on the server.
        var inMailbox = WaitForAsync(Calls.CallUpdated, c => c.Id == carol.Alice && c.CallState == OneHubCallState.Disconnected);
        await voicemails.TransferToVoicemailBoxAsync(carol.Alice, "mb-alice");
        await inMailbox;
        // The server-side leg records which mailbox it now sits in.
        Assert.Equal("mb-alice", fixture.Server.State.FindLeg(carol.Carol)!.MailboxId);

        // Grabbing the call from the mailbox rings Alice's desk phone with Carol's number, "203".
        var grabbed = WaitForAsync(Calls.CallUpdated, c => c.RemoteParticipant.Number == "203" && c.CallState == OneHubCallState.Ringing);
        await voicemails.GrabVoicemailBoxCallAsync(carol.Carol, "ph-alice-desk");
        await HangUp((await grabbed).Id);
        // After the grabbed call is hung up, Carol's leg is gone from the server state.
        Assert.Null(fixture.Server.State.FindLeg(carol.Carol));
    }

    [Fact]
    public async Task FaxIsSentFromTheQueueReportedListedDownloadedAndDeleted()
    {
        var faxList = Get<IFaxListService>();
        var list = Live(faxList.Connect());
        // Passing null as the group filter still lists the seeded incoming fax.
        faxList.Load(new FaxListFilter(FaxFolder.Incoming, TimeFilter.All, null, ListSort.Newest), reload: true);
        await WaitForAsync(list, l => Seeded(l, "fax-").SequenceEqual(["fax-1"]));
        Assert.Equal(fixture.Server.State.Files["fax:fax-1"], await File.ReadAllBytesAsync(await Get<IOneHubFaxService>().DownloadFaxAsync("fax-1")));

        faxList.Load(new FaxListFilter(FaxFolder.Outgoing, TimeFilter.LastSeven, null, ListSort.Newest), reload: true);
        var sent = WaitForAsync(list, l => l.Any(f => f.FaxFolder == OneHubFaxFolder.Sent && f.RemoteParticipant.Number == "+4940777129"));
        // The first argument is the number as entered and the second the number dialed. The report
        // is expected to repeat both.
        var (pdf, report) = await QueueFaxAsync("040 777129", "+4940777129");
        var fax = (await sent).Single(f => f.RemoteParticipant.Number == "+4940777129");
        // A sent fax's row ends in "Sent", "0" and "1/1", after the entered number, the dialed
        // number and the PDF path.
        Assert.Equal($"\"040 777129\";\"+4940777129\";\"{pdf}\";\"Sent\";\"0\";\"1/1\"", await ReportAsync(report));
        // Once the fax has gone out, the queue must be empty.
        await WaitForAsync(Live(Get<IFaxQueueService>().Connect()), q => q.Count == 0);

        await faxList.DeleteEntryAsync(fax.Id);
        await WaitForAsync(list, l => l.All(f => f.Id != fax.Id));
    }

    [Fact]
    public async Task FaxThatIsNotAnsweredIsRetriedThriceThenReported()
    {
        // 299 is an internal number no one holds: no fax machine answers.
        var (pdf, report) = await QueueFaxAsync("299", "299");
        // A fax no one answers is expected to report "NoAnswer", "3" and "0/1" instead of a sent
        // fax's "0" and "1/1".
        Assert.Equal($"\"299\";\"299\";\"{pdf}\";\"NoAnswer\";\"3\";\"0/1\"", await ReportAsync(report));
        // The server keeps three outgoing fax attempts to "299" on Alice's account.
        Assert.Equal(3, fixture.Server.State.Account("u-alice").OutgoingFaxes.Count(f => f.ReceivingNumber == "299"));
    }

    [Fact]
    public async Task FaxSentManuallyIsTheOneChosenNotTheOneAheadOfIt()
    {
        // A number with no digits is refused: that fax stays first in the queue, and the next one waits behind it.
        var queue = Get<IFaxQueueService>();
        // The live queue has to show both faxes before the test can read their ids.
        var queued = Live(queue.Connect());
        await QueueFaxAsync("Fax office", "Fax office");
        var (pdf, report) = await QueueFaxAsync("040 777130", "+4940777130");
        var faxes = await WaitForAsync(queued, q => q.Count == 2);
        // The queue's own attempts are over once an item queued after them runs.
        var idle = new TaskCompletionSource();
        ((FaxQueueService)queue).Enqueue(() => { idle.SetResult(); return Task.CompletedTask; });
        await idle.Task;
        var chosen = faxes.Single(f => f.FaxNumber == "+4940777130").Id;
        // The fax chosen by id is sent even though the refused fax stays ahead of it in the queue.
        await queue.SendQueuedFaxManuallyAsync(chosen);
        // Sent manually again while it is in flight, it goes on as it was.
        await queue.SendQueuedFaxManuallyAsync(chosen);
        // The report shows a single successful send, even though the manual send was asked for
        // twice.
        Assert.Equal($"\"040 777130\";\"+4940777130\";\"{pdf}\";\"Sent\";\"0\";\"1/1\"", await ReportAsync(report));
        // The refused fax is deleted by hand; it does not leave the queue by itself.
        await queue.DeleteQueuedFaxAsync(faxes.Single(f => f.FaxNumber == "Fax office").Id);
        await WaitForAsync(queued, q => q.Count == 0);
    }

    [Fact]
    public async Task AudioRecordsAreListedDownloadedAddedByARecordedCallAndDeleted()
    {
        var audioRecords = Get<IAudioRecordService>();
        var list = Live(audioRecords.Connect());
        audioRecords.Load(new AudioRecordFilter(TimeFilter.All, ListSort.Newest), reload: true);
        // The wait only needs some seeded record to appear, and then ar-1 is picked from that
        // list.
        var record = (await WaitForAsync(list, l => Seeded(l, "ar-").Any())).Single(r => r.Id == "ar-1");
        // CdrId ties the seeded record to journal entry j-1.
        Assert.Equal(("Bob Berger / Alice Adler", "202", "j-1"), (record.Description, record.PhoneNumber, record.CdrId));
        Assert.Equal(fixture.Server.State.Files["audiorecord:ar-1"], await File.ReadAllBytesAsync((await Get<IOneHubAudioRecordService>().DownloadAudioRecordFileAsync("ar-1"))!));

        var id = await Call("+4930555888");
        // Recording is started on the connected call. The test waits for the server to report
        // Alice as the record owner before hanging up.
        await Calls.RecordCallAsync(id);
        await WaitForAsync(Calls.CallUpdated, c => c.Id == id && c.IsRecordOwner);
        await HangUp(id);
        // The new record is found by the number called, because its id is not known in advance.
        var recorded = (await WaitForAsync(list, l => l.Any(r => r.PhoneNumber == "+4930555888"))).Single(r => r.PhoneNumber == "+4930555888");
        await audioRecords.DeleteEntryAsync(recorded.Id);
        await WaitForAsync(list, l => l.All(r => r.Id != recorded.Id));
    }

    /// <summary>
    /// Filters entries down to ids with the given prefix, so entries from other tests do not break
    /// order or count checks.
    /// </summary>
    private static IEnumerable<string> Seeded<T>(IEnumerable<T> entries, string prefix) where T : IListEntry =>
        entries.Select(e => e.Id).Where(id => id.StartsWith(prefix));

    /// <summary>Queues a one-page fax with a result report; returns the file sent and the report file.</summary>
    private static async Task<(string Pdf, string Report)> QueueFaxAsync(string originalNumber, string number)
    {
        // Each fax gets its own temporary folder, so the report paths of different tests never
        // collide.
        var folder = Directory.CreateTempSubdirectory("fax").FullName;
        var pdf = Path.Combine(folder, "letter.pdf");
        // This writes a minimal single-page PDF as text, which is enough for the queue to send.
        await File.WriteAllTextAsync(pdf, "%PDF-1.4\n1 0 obj << /Type /Page >> endobj\n%%EOF\n");
        var report = Path.Combine(folder, "report.csv");
        // ResultOutputPath is where the queue writes its one-row CSV result report.
        Get<IFaxQueueService>().Enqueue(new QueuedFax { OriginalFaxNumber = originalNumber, FaxNumber = number, FilePath = pdf, ResultOutputPath = report });
        return (pdf, report);
    }

    /// <summary>The report's row without its time stamp.</summary>
    private static async Task<string> ReportAsync(string report)
    {
        // The report only exists once the queue has finished with the fax, so its appearance is
        // the signal to read it.
        await Until(() => File.Exists(report));
        var row = Assert.Single(await File.ReadAllLinesAsync(report));
        // The row is cut at its last semicolon, which drops the trailing time stamp so the rest
        // can be compared exactly.
        return row[..row.LastIndexOf(';')];
    }

    /// <summary>Carol dials Alice; returns both sides' call ids once Alice's call rings.</summary>
    private async Task<(string Carol, string Alice)> CarolCallsAlice()
    {
        // The wait starts before Carol dials, so the ringing update cannot be missed.
        var ringing = WaitForAsync(Calls.CallUpdated, c => c.RemoteParticipant.Number == "203" && c.CallState == OneHubCallState.Ringing);
        CallLeg? carol = null;
        // The dialed leg is captured inside the server's state change, and the first value
        // returned is its call id.
        fixture.Server.Act(s => carol = s.Dial(s.Account("u-carol"), "201"));
        return (carol!.Call.CallId.Id, (await ringing).Id);
    }

    private static async Task<string> Call(string number)
    {
        // A fresh GUID in "N" format, 32 hex digits, is passed as the call's id, so the connected
        // update can be matched to this call alone.
        var id = Guid.NewGuid().ToString("N");
        var connected = WaitForAsync(Calls.CallUpdated, c => c.Id == id && c.CallState == OneHubCallState.Connected);
        await Calls.PlaceCallAsync(number, id);
        return (await connected).Id;
    }

    private static async Task HangUp(string id)
    {
        // The wait starts before the hangup, so the disconnect update is caught even if it arrives
        // during HangupCallAsync.
        var gone = WaitForAsync(Calls.CallUpdated, c => c.Id == id && c.CallState == OneHubCallState.Disconnected);
        await Calls.HangupCallAsync(id);
        await gone;
    }
}
