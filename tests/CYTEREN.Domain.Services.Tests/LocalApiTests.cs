/*
 * Plays a program attached to the client's local WCF API and checks what that program sees. AddIn
 * sets the CoreWCF OperationContext to itself before opening a ConnectionApi, so the calls that
 * follow are made as that program. It also collects the UccEventBase callbacks in a ReplaySubject,
 * so EventAsync finds events raised before it was asked. It answers resolver callbacks from its
 * own contact list and counts the number lookups it gets. The tests cover connection state,
 * placing calls and the line configuration, the call list, function-key search, number and name
 * resolution across several resolvers, and the combined calendar state.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using CoreWCF;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.WCF.Model;
using CYTEREN.Domain.WCF.Model.Events;
using CYTEREN.Domain.WCF.Services;
using CYTEREN.Domain.WCF.Services.Interfaces;
using CYTEREN.Domain.WCF.Wcf;
using CYTEREN.Domain.WCF.Wcf.Interfaces;
using Grpc.Core;
using Jalvotro.Onehub.Api.V1.Call;
using Jalvotro.Onehub.Api.V1.Journal;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;
using static CYTEREN.Domain.WCF.Model.UccOfficeCalendarState;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>
/// A program connected to the client's local API (such as the mail program's add-in), with the host's part played:
/// the connection API is opened in its session, and its callback channel collects the events and answers as a
/// contact resolver from the contacts it knows.
/// </summary>
public sealed class AddIn : IEventCallback, IContactResolverCallback
{
    /// <summary>
    /// An unbounded replay keeps every event, so a wait set up after an event arrived still sees
    /// it.
    /// </summary>
    private readonly ReplaySubject<UccEventBase> _events = new();
    private readonly List<UccResolvedContact> _contacts = [];

    public ConnectionApi Api { get; private set; } = null!;

    /// <summary>
    /// Counts the ResolveNumberToName callbacks, which lets tests show when the API answers without
    /// asking this program.
    /// </summary>
    public int NumbersAsked { get; private set; }

    /// <summary>Connects: the calls of the test that follow are this program's (its operation context).</summary>
    public static AddIn Connect()
    {
        var addIn = new AddIn();
        // The context must be current before Open, because the opened API and later calls from
        // this test take it as the calling program.
        OperationContext.Current = new OperationContext(addIn);
        // The cast reaches Open on the concrete service. Asking for calendar state is what
        // IsClientInterestedInCalendarState later reports.
        addIn.Api = ((WcfService)Get<IWcfService>()).Open(isInterestedInCalendarState: true);
        return addIn;
    }

    /// <summary>Its contacts, registered as the ready resolver.</summary>
    public AddIn Knows(params UccResolvedContact[] contacts)
    {
        _contacts.AddRange(contacts);
        // The program registers as a resolver and then marks itself ready. While it is not ready,
        // it is not asked.
        Api.RegisterResolverCallback("Outlook");
        Api.ResolverReady(true);
        return this;
    }

    public static UccResolvedContact Contact(string firstName, string lastName, params string[] numbers) => new()
    {
        FirstName = firstName, LastName = lastName, PhoneNumbers = [.. numbers.Select(number => new UccPhoneNumber { Number = number })]
    };

    public Task<T> EventAsync<T>(Func<T, bool> condition) where T : UccEventBase => WaitForAsync(_events.OfType<T>(), condition);

    public void OnUccEvent(UccEventBase uccEvent) => _events.OnNext(uccEvent);

    public UccResolvedContact? ResolveNumberToName(string number)
    {
        NumbersAsked++;
        // Numbers are matched by exact string, and the first matching contact is returned; with no
        // match the answer is null.
        return _contacts.FirstOrDefault(contact => contact.PhoneNumbers.Any(p => p.Number == number));
    }

    /// <summary>
    /// Matches a case-insensitive part of "first last" and returns an empty list, not null, when
    /// nothing matches.
    /// </summary>
    public List<UccResolvedContact>? FindContactsByName(string searchString) =>
        [.. _contacts.Where(contact => $"{contact.FirstName} {contact.LastName}".Contains(searchString, StringComparison.OrdinalIgnoreCase))];
}

/// <summary>The client's local API as a connected program uses it.</summary>
[Collection(DomainServicesCollection.Name)]
public class LocalApiTests(DomainServicesFixture fixture) : IAsyncLifetime
{
    public async Task InitializeAsync()
    {
        // Both streams are listened to first, so call and journal events raised in a test reach
        // the client.
        await fixture.Server.ListeningAsync<CallEventResponse>();
        await fixture.Server.ListeningAsync<JournalEventResponse>();
    }

    public Task DisposeAsync() => Task.CompletedTask;

    [Fact]
    public async Task ConnectionReportsTheServerConnectionAndTheResolversReadiness()
    {
        var addIn = AddIn.Connect();
        Assert.True((await addIn.EventAsync<UccServerConnectionStateEvent>(_ => true)).IsConnected);
        Assert.Equal(UccServerConnectionState.Connected, addIn.Api.ConnectionState());

        // The wait is set up before the program registers its resolver, so the change to connected
        // cannot be missed.
        var outlookConnected = WaitForAsync(Get<IWcfService>().IsOutlookConnectedChanged, connected => connected);
        addIn.Knows();
        await outlookConnected;

        var connection = Get<IOneHubConnectionService>();
        // A broken-stream failure must first be reported as a disconnect and then be followed by a
        // reconnect that the API also reports as connected.
        await connection.HandleStreamFailureAsync(new RpcException(new Status(StatusCode.Unavailable, "stream broke")));
        await addIn.EventAsync<UccServerConnectionStateEvent>(e => !e.IsConnected && e.ConnectionState == UccServerConnectionState.Disconnected);
        await addIn.EventAsync<UccServerConnectionStateEvent>(e => e.IsConnected && addIn.Api.ConnectionState() == UccServerConnectionState.Connected);
    }

    [Fact]
    public async Task TelephonyPlacesAndHangsUpACallAndTellsTheLineConfiguration()
    {
        var addIn = AddIn.Connect();
        var api = addIn.Api;
        var lineConfig = await addIn.EventAsync<UccLineConfigChangedEvent>(_ => true);
        Assert.Equal(("49", "30", 3, "200"), (lineConfig.CountryCode, lineConfig.AreaCode, lineConfig.InternalNumberLength, lineConfig.NumberRanges.Single().StartRange));
        Assert.Equal(("49", "30", 3), (api.GetCountryCode(), api.GetAreaCode(), api.GetInternalNumberLength()));

        var id = api.PlaceCallEx("00895550131", UccPhoneNumberSource.IsUserInput);
        Assert.True((await addIn.EventAsync<UccNewCallEvent>(e => e.Call.UciCallId == id)).Call.IsCaller);
        var connected = await addIn.EventAsync<UccCallStateChangedEvent>(e => e.Call.UciCallId == id && e.Call.CallState == UccCallState.Connected);
        Assert.Equal("+49895550131", connected.Call.PeerNumber);
        api.HangupCall(id);
        await addIn.EventAsync<UccCallRemovedEvent>(e => e.UciCallId == id);
    }

    [Fact]
    public async Task CallListSendsTheRequestedEntriesAndEachNewOne()
    {
        var addIn = AddIn.Connect();
        var api = addIn.Api;
        var created = new List<string>();
        // Two calls to the same number. Each waits for a new call-list entry, not an update, whose
        // id was not seen before, so the second call cannot pick up the first call's entry.
        for (var i = 0; i < 2; i++)
        {
            var id = api.PlaceCallEx("0895550132", UccPhoneNumberSource.IsUciCallList);
            // The entry wait is made before the hang-up that produces the entry.
            var entry = addIn.EventAsync<UccCdrListChangedEvent>(e => e.Entry?.CalledNumber == "+49895550132" && !created.Contains(e.Entry.Id) && !e.IsUpdate);
            await addIn.EventAsync<UccCallStateChangedEvent>(e => e.Call.UciCallId == id && e.Call.CallState == UccCallState.Connected);
            api.HangupCall(id);
            created.Add((await entry).Entry!.Id);
        }

        // Asks for two entries with duplicates kept. The request id comes back in the answering
        // event, which is how each answer is told apart.
        await api.RequestCallProtocolAsync(2, showGroupCalls: true, suppressDuplicates: false, "all", isManualRequest: false);
        var all = await addIn.EventAsync<UccRedialListChangedEvent>(e => e.RequestId == "all");
        Assert.Equal(["+49895550132", "+49895550132"], all.Entries.Select(e => e.PhoneNumber));
        Assert.All(all.Entries, e => Assert.False(e.Inbound));

        // With duplicates suppressed, the number appears once, as the first entry, and nowhere
        // after it.
        await api.RequestCallProtocolAsync(2, showGroupCalls: true, suppressDuplicates: true, "unique", isManualRequest: false);
        var unique = await addIn.EventAsync<UccRedialListChangedEvent>(e => e.RequestId == "unique");
        Assert.Equal("+49895550132", unique.Entries[0].PhoneNumber);
        Assert.DoesNotContain(unique.Entries.Skip(1), e => e.PhoneNumber == "+49895550132");
    }

    [Fact]
    public async Task SearchFindsFunctionKeys()
    {
        // The search merges a server user's internal number with a resolver contact's number,
        // which is shown as a home phone.
        var addIn = AddIn.Connect().Knows(AddIn.Contact("Berta", "Berger", "+49 30 7770002"));
        var result = await addIn.Api.SearchFunctionKeys("Berger", includeAvatar: false);
        Assert.Equal("Berger", result.SearchTerm);
        Assert.Contains(result.FunctionKeys, key => (key.Name, key.InternalPhone) == ("Bob Berger [edge-1]", "202"));
        Assert.Contains(result.FunctionKeys, key => (key.Name, key.HomePhone) == ("Berta Berger", "+49 30 7770002"));
    }

    [Fact]
    public async Task ContactResolverAsksTheReadyResolversAndKeepsTheNamesFound()
    {
        var addIn = AddIn.Connect();
        var api = addIn.Api;
        addIn.Knows(AddIn.Contact("Kurt", "Kramer", "+49 30 7770001"));
        // Registered but not ready: resolution returns null without asking, so NumbersAsked stays
        // zero.
        api.ResolverReady(false);
        Assert.True(api.IsResolverCallbackRegistered());
        Assert.Null(await api.ResolveNumberToNameAsync("+49 30 7770001"));
        Assert.Equal(0, addIn.NumbersAsked);

        api.ResolverReady(true);
        // A padded number resolves like the plain one, and the second lookup is answered without
        // asking again, which leaves the count at one.
        Assert.Equal("Kurt Kramer", await api.ResolveNumberToNameAsync(" +49 30 7770001 "));
        Assert.Equal("Kurt Kramer", await api.ResolveNumberToNameAsync("+49 30 7770001"));
        Assert.Equal(1, addIn.NumbersAsked);
        Assert.Equal("Kramer", (await api.FindContactsByNameAsync("kurt", default))!.Single().LastName);

        api.UnRegisterResolverCallback();
        Assert.False(api.IsResolverCallbackRegistered());
        // With no resolver registered, a name search returns null rather than an empty list.
        Assert.Null(await api.FindContactsByNameAsync("kurt", default));
    }

    [Fact]
    public async Task ContactSearchKeepsTheMatchesOfAnEarlierResolverWhenALaterOneFindsNone()
    {
        var first = AddIn.Connect().Knows(AddIn.Contact("Kurt", "Kramer", "+49 30 7770001"));
        var api = first.Api;
        // A second program with no contacts registers as another ready resolver in its own
        // context. The search still returns the first program's match.
        OperationContext.Current = new OperationContext(new AddIn());
        api.RegisterResolverCallback("Teams");
        api.ResolverReady(true);
        try
        {
            Assert.Equal("Kramer", (await api.FindContactsByNameAsync("kurt", default))!.Single().LastName);
        }
        finally
        {
            // Each program unregisters in its own context: first the second program, then, with
            // the first context restored, the first program.
            api.UnRegisterResolverCallback();
            OperationContext.Current = new OperationContext(first);
            api.UnRegisterResolverCallback();
        }
    }

    [Fact]
    public void CalendarStateChangesWhenTheBusiestStateOfAllCalendarsDoes()
    {
        var api = AddIn.Connect().Api;
        var changes = new List<(UccOfficeCalendarState, UccOfficeCalendarState)>();
        api.RegisterOfficeCalenderStateChanged((oldState, newState) => changes.Add((oldState, newState)));
        // Trace: one calendar Busy gives (Undefined, Busy); a second calendar Free leaves Busy as
        // the busiest, so nothing is reported; Tentative then gives (Busy, Tentative); the first
        // calendar dropping to Undefined leaves Free, which gives (Tentative, Free).
        api.OfficeCalendarStateChanged(Undefined, Busy, "Outlook");
        api.OfficeCalendarStateChanged(Undefined, Free, "Teams");
        api.OfficeCalendarStateChanged(Busy, Tentative, "Outlook");
        api.OfficeCalendarStateChanged(Tentative, Undefined, "Outlook");
        Assert.Equal([(Undefined, Busy), (Busy, Tentative), (Tentative, Free)], changes);

        Assert.True(api.IsClientInterestedInCalendarState());
        api.RegisterCalendarStateCallback("Outlook");
        Assert.True(api.IsCalendarStateCallbackRegistered());
        api.UnRegisterCalendarStateCallback();
        Assert.False(api.IsCalendarStateCallbackRegistered());
    }
}
