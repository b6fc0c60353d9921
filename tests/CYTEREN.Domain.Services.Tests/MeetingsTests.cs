/*
 * Exercises conferences, the meeting launcher, call transcription, transcript content and summary
 * tasks, entity details and the authenticated web-view address against the fixture server.
 * Conference and call events are listened to first, because created, started and deleted meetings
 * and placed calls reach the services through those streams. Tests wait on observables with
 * WaitForAsync or poll with Until rather than assume when an update lands. Placed calls use fresh
 * ids, and any state a test changes is either set back afterwards or is its own.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using CYTEREN.Domain.Models.Various.Neon;
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.Call;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Conference;
using CYTEREN.Domain.Services.Conference.Models;
using CYTEREN.Domain.Services.Neon;
using CYTEREN.Domain.Services.Transcription;
using CYTEREN.Domain.Services.Transcription.Models;
using Jalvotro.Onehub.Api.V1.Call;
using Jalvotro.Onehub.Api.V1.Conference;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;
using static CYTEREN.Domain.Services.Tests.Waits;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>Meetings and the meeting program, transcriptions of calls, entity details and web view addresses.</summary>
[Collection(DomainServicesCollection.Name)]
public class MeetingsTests(DomainServicesFixture fixture) : IAsyncLifetime
{
    public async Task InitializeAsync()
    {
        await fixture.Server.ListeningAsync<ConferenceEventResponse>();
        await fixture.Server.ListeningAsync<CallEventResponse>();
    }

    public Task DisposeAsync() => Task.CompletedTask;

    [Fact]
    public async Task MeetingIsCreatedScheduledStartedListedAndDeleted()
    {
        var oneHubConferences = Get<IOneHubConferenceService>();
        // WaitForAsync over this source checks each conference list it yields, so the conditions
        // below are tests on the whole list.
        var meetings = Live(Get<IConferencesService>().Connect());
        var listed = await WaitForAsync(meetings, m => m.Any(c => c.Id == "conf-1") && m.Any(c => c.Id == "conf-2"));
        Assert.Equal(OneHubRecurrence.Weekly, listed.Single(c => c.Id == "conf-1").Recurrence);
        Assert.Equal((true, false), (listed.Single(c => c.Id == "conf-1").CanStart, listed.Single(c => c.Id == "conf-2").CanStart));

        // The start time is given in local time so the listed StartTime compares equal to the
        // value passed in.
        var start = new DateTime(2031, 3, 4, 10, 0, 0, DateTimeKind.Local);
        await oneHubConferences.CreateConferenceAsync("Planning", start, OneHubRecurrence.Once,
            [new OneHubConferenceParticipant("", "u-bob", "Bob Berger", "202", false, true, "bob@example.test")]);
        var planning = (await WaitForAsync(meetings, m => m.Any(c => c.Name == "Planning"))).Single(c => c.Name == "Planning");
        Assert.Equal((start, true, true), (planning.StartTime, planning.IsModerator, planning.CanStart));
        Assert.Equal(["Bob Berger", "Alice Adler"], planning.ConferenceParticipants.Select(p => p.DisplayName));

        await oneHubConferences.UpdateConferenceAsync(planning.Id, "Planning", start.AddDays(1), OneHubRecurrence.Monthly, planning.ConferenceParticipants);
        // The start-time change is awaited as an event with a 20-second limit, while the
        // recurrence is polled.
        Assert.Equal(start.AddDays(1), await planning.StartTimeChanged.FirstAsync().Timeout(TimeSpan.FromSeconds(20)));
        await Until(() => planning.Recurrence == OneHubRecurrence.Monthly);

        // The wait for the active state is created before starting the meeting, so the change
        // cannot be missed.
        var active = WaitForAsync(planning.ConferenceStateChanged, s => s == OneHubConferenceState.Active);
        await oneHubConferences.StartConferenceAsync(planning.Id);
        await active;
        Assert.Contains(planning.Id, (await oneHubConferences.GetConferencesAsync(0)).Select(c => c.Id));

        await oneHubConferences.DeleteConferenceAsync(planning.Id);
        // Deleting is confirmed once no listed conference has the id any more.
        await WaitForAsync(meetings, m => m.All(c => c.Id != planning.Id));
    }

    [Fact]
    public async Task MeetingProgramIsStartedWithAMeetingToken()
    {
        var neon = Get<INeonService>();
        var record = Path.Combine(AppContext.BaseDirectory, "neonapp", "started-with.txt");
        // The record is deleted first so the check below reads only what this launch wrote.
        File.Delete(record);
        // Without a given token a new non-empty one is made; a given token comes back unchanged.
        Assert.NotEmpty(neon.GetToken(null)!);
        Assert.Equal("given", await neon.GetTokenAsync("given"));

        // The first three launcher statuses are captured before the launch that raises them.
        var statuses = neon.NeonLauncherStatusChanged.Take(3).ToArray().ToTask();
        await neon.TryLaunchNeonAsync(meetingId: "conf-1", displayName: "Alice Adler", joinPassword: "a&b");
        Assert.Equal([NeonLauncherStatus.Launching, NeonLauncherStatus.Active, NeonLauncherStatus.Inactive], await statuses.WaitAsync(TimeSpan.FromSeconds(20)));
        var startedWith = Assert.Single(await File.ReadAllLinesAsync(record));
        // The launch argument is URL-encoded: the space in the name becomes + and the & in the
        // password becomes %26, and the token is 24 hex characters.
        Assert.Matches("^--url=\"https://meeting\\.neon\\.example/\\?token=[0-9a-f]{24}&meetingId=conf-1&displayName=Alice\\+Adler&joinPassword=a%26b&skipLobby=False&muteMicrophone=False&muteCamera=False\"$", startedWith);
    }

    [Fact]
    public async Task CallIsTranscribedPausedResumedAndItsTranscriptionIsReady()
    {
        var calls = Get<IOneHubCallService>();
        var sessions = Get<IOneHubTranscriptionSessionService>();
        // A new 32-character id keeps this call apart from calls placed by other tests and earlier
        // runs.
        var callId = Guid.NewGuid().ToString("N");
        // The connected wait is made before placing the call so the update cannot be missed.
        var connected = WaitForAsync(calls.CallUpdated, c => c.Id == callId && c.CallState == OneHubCallState.Connected);
        await calls.PlaceCallAsync("+4930555999", callId);
        await connected;

        var session = await sessions.StartTranscriptionAsync(callId);
        Assert.Equal(OneHubTranscriptionState.Started, session.TranscriptionState);
        Assert.Same(session, sessions.GetTranscriptionSession(session.SessionId));
        // Pause and resume each return the new state; the server reports the same state when
        // asked.
        Assert.Equal(OneHubTranscriptionState.Paused, await sessions.PauseTranscriptionAsync(session));
        Assert.Equal(OneHubTranscriptionState.Paused, await sessions.GetTranscriptionStateAsync(session.SessionId));
        Assert.Equal(OneHubTranscriptionState.Started, await sessions.ResumeTranscriptionAsync(session));

        // Hanging up ends the transcription. The ready wait is created first, because the ready
        // event follows the hang-up.
        var ready = WaitForAsync(sessions.TranscriptionReady, t => t.SessionId == session.SessionId);
        await calls.HangupCallAsync(callId);
        await ready;
        Assert.Equal(OneHubTranscriptionState.TranscriptionReady, session.TranscriptionState);
    }

    [Fact]
    public async Task TranscriptPollingCarriesOnWhenOneCallsTranscriptCannotBeRead()
    {
        var calls = Get<IOneHubCallService>();
        var sessions = Get<IOneHubTranscriptionSessionService>();
        var (first, second) = (Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N"));
        var connected = Task.WhenAll(
            WaitForAsync(calls.CallUpdated, c => c.Id == first && c.CallState == OneHubCallState.Connected),
            WaitForAsync(calls.CallUpdated, c => c.Id == second && c.CallState == OneHubCallState.Connected));
        await calls.PlaceCallAsync("+4930555997", first);
        await calls.PlaceCallAsync("+4930555998", second);
        await connected;
        var unreadable = await sessions.StartTranscriptionAsync(first);
        var readable = await sessions.StartTranscriptionAsync(second);

        // The first call's transcript is gone from the server, so reading it fails.
        fixture.Server.Act(s =>
        {
            var transcriptions = s.Account("u-alice").Transcriptions;
            // Removing the first session's transcription on the server makes reading it fail when
            // the call ends.
            transcriptions.Remove(transcriptions.Single(t => t.SessionId?.Id == unreadable.SessionId));
        });
        // Only the second call's ready event is awaited; if a failed read stopped the polling,
        // this wait would not complete.
        var ready = WaitForAsync(sessions.TranscriptionReady, t => t.SessionId == readable.SessionId);
        await calls.HangupCallAsync(first);
        await calls.HangupCallAsync(second);
        await ready;
    }

    [Fact]
    public async Task TranscriptionContentSnippetsAndSummaryTasksAreRead()
    {
        var content = await Get<IOneHubTranscriptionService>().GetTranscriptionContent("ai-1");
        Assert.Equal(("Printer order", "Bob asks for printer toner; Alice orders it."), (content!.Title, content.Summary));
        Assert.Equal(["printer", "toner"], content.Keywords!);
        Assert.Equal(["s-alice", "s-bob"], content.Participants!.Select(p => p.StreamId));
        Assert.Equal([("s-bob", "Hi Alice, we need new printer toner."), ("s-alice", "I will order it today.")], content.Snippets!.Select(s => (s.StreamId, s.Text)));

        var tasks = Get<IOneHubSummaryTaskService>();
        var task = Assert.Single(await tasks.GetSummaryTasks("t-1"));
        Assert.Equal(("task-1", "Order printer toner", false), (task.Id, task.Description, task.IsCompleted));
        // The task is completed and then reopened, so the seeded task is back in its first state
        // for later tests.
        Assert.True((await tasks.UpdateSummaryTask("t-1", "task-1", true))!.IsCompleted);
        Assert.True(Assert.Single(await tasks.GetSummaryTasks("t-1")).IsCompleted);
        Assert.False((await tasks.UpdateSummaryTask("t-1", "task-1", false))!.IsCompleted);
    }

    [Fact]
    public async Task EntityDetailsAreMadeFromUserChatAndGroupIds()
    {
        var details = Get<IEntityDetailsFactory>();
        var bob = await details.CreateUserDetailsByUserIdAsync("u-bob");
        Assert.Equal(("u-bob", "bob@127.0.0.1", "bob@example.test"), (bob.Id, bob.ChatId, bob.EmailAddress));
        Assert.NotNull(bob.PresenceState);
        // Looking up by chat id maps back to the same user id.
        Assert.Equal("u-bob", (await details.CreateUserDetailsByChatIdAsync("bob@127.0.0.1")).Id);
        var support = await details.CreateGroupDetailsAsync("g-support");
        Assert.Equal("Support", support.Group.Name);
        Assert.NotNull(support.PresenceState);
        // An unknown user id gives null instead of throwing.
        Assert.Null(await details.CreateUserDetailsByUserIdAsync("u-nobody"));
    }

    [Fact]
    public void WebViewAddressCarriesTheSignInAndTheServer()
    {
        var authentication = Get<IAuthenticationService>();
        var uri = Get<IWebViewUriBuilder>().GetAuthenticatedWebViewUri("calendar", "dark", "de")!;
        // The path is the authentication service's web-view base followed by the requested view.
        Assert.Equal(authentication.WebViewBaseUrl + "/calendar", uri.GetLeftPart(UriPartial.Path));
        // The query carries the refresh token, the server's edge node and version, and the
        // requested colour mode and language, in a fixed order.
        Assert.Equal($"?token={authentication.RefreshToken}&edgeNode=edge-1&colorMode=dark&language=de&edgeNodeVersion=6.4.2", uri.Query);
    }
}
