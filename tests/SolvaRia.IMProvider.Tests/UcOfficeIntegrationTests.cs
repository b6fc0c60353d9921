/*
 * Tests the UC integration's own rules against a subclass that keeps a two-user directory and
 * records every subscription search and every placed call. Each test builds a client from the
 * shared integration, looks up a SIP address through it, and then checks what the integration
 * recorded or what the client reports. The cases are: an unknown address is searched only once,
 * presence flags map onto availability and activity strings, an audio conversation with no number
 * places no call, and a contact looked up before sign-in is the object later returned as the self
 * contact. xUnit calls Dispose after each test, which disposes the integration.
 */
using SolvaRia.IMProvider.Interfaces;
using SolvaRia.IMProvider.Models;
using static Office;

namespace SolvaRia.IMProvider.Tests;

/// <summary>
/// 013's own rules, with a code behind that records what Office asked for. The jobs through 004's ImProviderService
/// are tested in tests/CYTEREN.Domain.Services.Tests (ImProviderTests).
/// </summary>
public class UcOfficeIntegrationTests : IDisposable
{
    /// <summary>
    /// Directory entry returned by a search. The optional availability parameters default to
    /// Available, so a user looks free unless a test overrides them.
    /// </summary>
    private sealed record User(string Id, string? JabberId, string? Name, string? Email, bool DoNotDisturb = false,
        TelephonyAvailability TelephonyAvailability = TelephonyAvailability.Available,
        ChatAvailability ChatAvailability = ChatAvailability.Available) : IUcOfficeUser
    {
        public string? ChatPresenceMessage { get; init; }
        /// <summary>
        /// All phone properties stay null for both directory users, which the audio-call test
        /// relies on when it expects no call.
        /// </summary>
        public string? InternalPhone { get; init; }
        public string? MobilePhone { get; init; }
        public string? Phone { get; init; }
        public string? Phone2 { get; init; }
        public string? HomePhone { get; init; }
    }

    /// <summary>The code behind the integration: a user directory and a record of the searches.</summary>
    private sealed class Integration(params User[] users) : UcOfficeIntegration("me", "chat.example")
    {
        public readonly List<string> Searches = [];

        /// <summary>
        /// Numbers passed to PlaceCall, so a test can check whether any call was placed.
        /// </summary>
        public readonly List<string> Calls = [];

        /// <summary>
        /// Both lists are written under a lock on the list itself, and the tests read them only
        /// after awaiting.
        /// </summary>
        public override void PlaceCall(string phoneNumber) { lock (Calls) Calls.Add(phoneNumber); }
        public override void ShowChatSession(string jabberId) { }
        public override Task CreateMultiUserChatSessionAsync(string subject, List<string> jabberIds) => Task.CompletedTask;

        public override Task<IUcOfficeUser?> SubscribeOfficeUserAsync(SearchType searchType, string searchValue)
        {
            lock (Searches) Searches.Add($"{searchType}:{searchValue}");
            var user = users.FirstOrDefault(u => (searchType == SearchType.Email ? u.Email : u.JabberId) == searchValue);
            return Task.FromResult<IUcOfficeUser?>(user);
        }

        public override Task UnsubscribeOfficeUserAsync(string id) => Task.CompletedTask;
    }

    private readonly Integration _integration = new(new User("2", "bob@chat.example", "Bob", "bob@corp.example"),
        new User("1", "me@chat.example", "Me", "me@corp.example"));

    public void Dispose() => _integration.Dispose();

    [Fact]
    public async Task UnknownAddressIsNotSearchedAgainWhileBlacklisted()
    {
        // The first lookup searches by email and finds nobody. The contact manager must then hold
        // no contact for that address, and the second lookup must return null without searching
        // again, so Searches keeps exactly one entry.
        var client = Client(_integration);
        Assert.Null(await LookupAsync(client, "sip:nobody@corp.example"));

        Assert.Null(client.ContactManager.GetContactByUri("sip:nobody@corp.example"));
        Assert.Null(await LookupAsync(client, "sip:nobody@corp.example"));
        Assert.Equal(["Email:nobody@corp.example"], _integration.Searches);
    }

    /// <summary>
    /// The first row shows do-not-disturb outweighing telephony: availability is DoNotDisturb while
    /// activity follows chat as Away. Without the flag, availability follows telephony and activity
    /// follows chat, with Available shown as Free.
    /// </summary>
    [Theory]
    [InlineData(true, TelephonyAvailability.Available, ChatAvailability.Away, "ucAvailabilityDoNotDisturb", "Away")]
    [InlineData(false, TelephonyAvailability.Busy, ChatAvailability.DoNotDisturb, "ucAvailabilityBusy", "DoNotDisturb")]
    [InlineData(false, TelephonyAvailability.Available, ChatAvailability.Available, "ucAvailabilityFree", "Free")]
    [InlineData(false, TelephonyAvailability.Offline, ChatAvailability.Offline, "ucAvailabilityOffline", "Offline")]
    public async Task MapsPresenceToOfficeAvailabilityAndActivity(bool doNotDisturb, TelephonyAvailability telephony,
        ChatAvailability chat, string availability, string activity)
    {
        // Bob is looked up before the update, and this same contact object is read afterwards for
        // the new values.
        var bob = (await LookupAsync(Client(_integration), "sip:bob@corp.example"))!;

        // The update carries only Id "2" and the three flags; name, Jabber id and email are null.
        _integration.UpdateUcOfficeContact(new User("2", null, null, null, DoNotDisturb: doNotDisturb,
            TelephonyAvailability: telephony, ChatAvailability: chat));

        Assert.Equal(availability, Info(bob, "ucPresenceAvailability"));
        Assert.Equal(activity, Info(bob, "ucPresenceActivity"));
    }

    [Fact]
    public async Task AudioCallToAContactWithoutANumberPlacesNothing()
    {
        Assert.NotNull(await LookupAsync(Client(_integration), "sip:bob@corp.example"));
        // The automation interface is reached through dynamic dispatch on the integration, with
        // OfficeVersion and a Uc value as arguments.
        dynamic automation = ((dynamic)_integration).GetInterface(OfficeVersion, Uc("OIInterface.oiInterfaceIAutomation"));

        // Starts an audio conversation with Bob, whose phone properties are all null.
        automation.StartConversation(Uc("AutomationModalities.uiaConversationModeAudio"), new[] { "sip:bob@corp.example" },
            (dynamic)UcArray("AutomationModalitySettings"), Array.Empty<object>());

        Assert.Empty(_integration.Calls);
    }

    [Fact]
    public async Task OwnContactLookedUpBeforeSignInBecomesTheSelfContact()
    {
        var client = Client(_integration);
        var me = await LookupAsync(client, "sip:me@corp.example");

        // The lookup above runs before UpdateConnectionStateAsync(true, true). Assert.Same then
        // requires GetSelfContact to return that very object, not an equal copy.
        await _integration.UpdateConnectionStateAsync(true, true);

        Assert.Same(me, client.ContactManager.GetSelfContact());
    }
}
