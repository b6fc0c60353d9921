using System.Reactive.Linq;
using CYTEREN.Domain.Services.ContactResolver;
using CYTEREN.Domain.Services.Outlook;
using CYTEREN.Domain.Services.Search;
using CYTEREN.Domain.Services.Search.Models;
using Graph.StandIn;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;
using static CYTEREN.Domain.Services.Tests.Waits;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>
/// The Graph and sign-in stand-in, which the settings MicrosoftLoginServer and MicrosoftGraphServer point the
/// Outlook service at, and the browser stand-in first on PATH. The registered Outlook service is signed out after.
/// </summary>
public sealed class GraphFixture : IAsyncLifetime
{
    /// <summary>
    /// PATH entries are compared with this folder exactly, so Browser can add it or remove it
    /// without touching other entries.
    /// </summary>
    private static readonly string BrowserFolder = Path.Combine(AppContext.BaseDirectory, "browser");

    public GraphServer Server { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        Server = await GraphServer.StartAsync(Path.Combine(AppContext.BaseDirectory, "seed", "mailbox.json"));
        Environment.SetEnvironmentVariable("MicrosoftLoginServer", Server.Address);
        Environment.SetEnvironmentVariable("MicrosoftGraphServer", Server.Address);
        // The first interactive sign-in needs a browser, so the browser folder is put on PATH
        // before any test runs.
        Browser(true);
    }

    /// <summary>Whether a browser opens the sign-in page (the user signs in) or none does.</summary>
    public static void Browser(bool available)
    {
        // Entries are split and joined on ':', and every copy of the browser folder is dropped
        // first. After the call PATH holds that folder at most once, at the front. For example,
        // "/usr/bin:<browser>" becomes "/usr/bin" when the browser is unavailable. An unset PATH
        // is treated as empty.
        var path = (Environment.GetEnvironmentVariable("PATH") ?? "").Split(':').Where(p => p != BrowserFolder);
        Environment.SetEnvironmentVariable("PATH", string.Join(':', available ? path.Prepend(BrowserFolder) : path));
    }

    public async Task DisposeAsync()
    {
        // The registered service is shared, so signing it out here keeps later test classes from
        // starting connected.
        await Get<IOutlookService>().TryDisconnectAsync();
        Browser(false);
        await Server.DisposeAsync();
    }
}

/// <summary>Outlook contacts over Graph, and the number resolution and search that use them.</summary>
[Collection(DomainServicesCollection.Name)]
public sealed class OutlookTests : IClassFixture<GraphFixture>, IDisposable
{
    private readonly DomainServicesFixture _fixture;

    /// <summary>The server's OAuth configuration names the app that signs in to Graph (the sample's is disabled).</summary>
    public OutlookTests(DomainServicesFixture fixture)
    {
        _fixture = fixture;
        // xUnit builds a new instance for each test, so this runs before every test and Dispose
        // after it. Each test therefore sees the OAuth configuration enabled with client id
        // "outlook-contacts".
        Configure(disabled: false, "outlook-contacts");
    }

    public void Dispose() => Configure(disabled: true, "");

    /// <summary>
    /// Single() throws unless the server seed holds exactly one OAuth configuration. Both fields
    /// are set together through a tuple assignment.
    /// </summary>
    private void Configure(bool disabled, string clientId) => _fixture.Server.Act(s =>
    {
        var configuration = s.Seed.Server.OauthConfigurations.Single().Configuration;
        (configuration.Disabled, configuration.ClientId) = (disabled, clientId);
    });

    /// <summary>
    /// Connecting must succeed, or the assert fails the test. The preferred folders are set before
    /// caching because resolution only sees cached contacts. Passing no ids leaves only the default
    /// folder cached.
    /// </summary>
    private static async Task<IOutlookService> SignedInAsync(params string[] preferredFolderIds)
    {
        var outlook = Get<IOutlookService>();
        Assert.True(await outlook.TryConnectAsync());
        outlook.UpdatePreferredContactFolders([.. preferredFolderIds]);
        await outlook.CacheContactsAsync();
        return outlook;
    }

    [Fact]
    public async Task SignInReadsTheFoldersAndCachesTheNumbersOfTheContacts()
    {
        var outlook = Get<IOutlookService>();
        // Disconnecting first ensures TryConnectAsync raises a real change on IsConnectedChanged.
        // The wait is started before connecting so that change cannot be missed.
        await outlook.TryDisconnectAsync();
        var connected = WaitForAsync(outlook.IsConnectedChanged, c => c);
        Assert.True(await outlook.TryConnectAsync());
        await connected;
        Assert.Equal("alice@example.test", outlook.ConnectedUsername);
        var folders = await WaitForAsync(Live(outlook.CachedContactFolders()), f => f.Count == 3);
        Assert.Equal(["Suppliers", "Suppliers / Local", "Private"], folders.Select(f => f.DisplayName));

        // The national form "040 5550201" resolves to the same contact that another test reaches
        // with "+49 40 5550201".
        Assert.Equal("Gustav Graf", outlook.ResolveNumberToName("040 5550201"));
        // This number belongs to a contact in cf-local, which is not cached until that folder is
        // made preferred and the cache is refreshed.
        Assert.Null(outlook.ResolveNumberToName("+49 30 5550401"));
        outlook.UpdatePreferredContactFolders(["cf-local"]);
        await outlook.CacheContactsAsync();
        Assert.Equal("Ida Imhof", outlook.ResolveNumberToName("+49 30 5550401"));
    }

    [Fact]
    public async Task SearchFindsNamesAndCompaniesInTheDefaultThenThePreferredFoldersAndNumbersInTheCache()
    {
        var outlook = await SignedInAsync("cf-suppliers");
        // "HUBER" matches case-insensitively on both a name (Hanna Huber) and a company (Bernd
        // Berger of Huber Holz).
        Assert.Equal(["Bernd Berger", "Hanna Huber"], (await outlook.SearchContactsAsync("HUBER", default)).Select(c => c.DisplayName));
        Assert.Empty(await outlook.SearchContactsAsync("Jung", default));
        // Digit strings are looked up in the cache. "0305550101" is the national form of a number
        // held by Frieda.
        var frieda = Assert.Single(await outlook.SearchContactsAsync("0305550101", default));
        Assert.Equal(("Frieda", "frieda@fuchs-bau.example", "+49 30 5550109"),
            (frieda.GivenName, frieda.EmailAddresses!.Single().Address, frieda.SingleValueExtendedProperties!.Single().Value));
    }

    [Fact]
    public async Task StoredRefreshTokenSignsInWithoutTheBrowserUntilSignOut()
    {
        await SignedInAsync();
        // A second, independent service with the browser removed can only connect through the
        // refresh token that the first sign-in stored.
        using var second = new OutlookService();
        GraphFixture.Browser(false);
        try
        {
            Assert.True(await second.TryConnectAsync());
            Assert.Equal("alice@example.test", second.ConnectedUsername);
            Assert.Equal("Gustav Graf", second.ResolveNumberToName("+49 40 5550201"));
            // Signing out empties this service's cache and deletes the stored token file, as the
            // next two asserts check.
            Assert.True(await second.TryDisconnectAsync());
            Assert.Null(second.ResolveNumberToName("+49 40 5550201"));
            Assert.False(File.Exists(Path.Combine(CYTEREN.Utils.CommonUtils.GetSettingsPath(), "token")));
        }
        finally
        {
            // The browser is restored even when an assert fails, so later tests can still sign in
            // interactively.
            GraphFixture.Browser(true);
        }
    }

    [Fact]
    public async Task NumberResolvesFromOutlookFirstThenFromTheConnectedProgram()
    {
        var outlook = await SignedInAsync();
        var addIn = AddIn.Connect();
        addIn.Knows(AddIn.Contact("Gus", "Graf", "+49 40 5550201"), AddIn.Contact("Kurt", "Kramer", "+49 30 7770001"));
        var resolver = Get<IContactResolverService>();
        // Both Outlook and the program know this number, and Outlook's name wins over "Gus Graf".
        Assert.Equal("Gustav Graf", await resolver.ResolveNumberToNameAsync("+49 40 5550201"));
        Assert.Equal("Kurt Kramer", await resolver.ResolveNumberToNameAsync("+49 30 7770001"));
        Assert.Null(await resolver.ResolveNumberToNameAsync("+49 30 7779999"));
        await outlook.TryDisconnectAsync();
        // With Outlook signed out, the resolver answers from the program's contact instead.
        Assert.Equal("Gus Graf", await resolver.ResolveNumberToNameAsync("+49 40 5550201"));
    }

    [Fact]
    public async Task SearchCombinesUsersAddressBookAndOutlookContacts()
    {
        await SignedInAsync();
        // The expected list is in ordinal order. "Outlook" comes before "address book" because 'O'
        // (0x4F) sorts before 'a' (0x61).
        Assert.Equal(["Outlook: Bernd Berger (Huber Holz)", "address book: Bob Berger", "user: Bob Berger [edge-1] (bob@127.0.0.1)"],
            await SearchAsync(Get<ISearchService>(), "Berger"));
    }

    [Fact]
    public async Task WithoutOutlookSearchTakesTheConnectedProgramsContactsWithNumbersAndGroupsOnlyWhenAsked()
    {
        await Get<IOutlookService>().TryDisconnectAsync();
        AddIn.Connect().Knows(AddIn.Contact("Berta", "Berger", "+49 30 7770002"), AddIn.Contact("Bruno", "Berger"));
        var search = Get<ISearchService>();
        // The program's contacts count as Outlook contacts in the results. Bruno Berger has no
        // number and is left out.
        Assert.Equal(["Outlook: Berta Berger", "address book: Bob Berger", "user: Bob Berger [edge-1] (bob@127.0.0.1)"], await SearchAsync(search, "Berger"));
        Assert.Empty(await SearchAsync(search, "Support"));
        Assert.Equal(["group: Support"], await SearchAsync(search, "Support", includeGroups: true));
        // An empty term yields no results at all.
        Assert.Empty(await SearchAsync(search, ""));
    }

    /// <summary>The results of one search, when it has finished: each as its source and name, sorted.</summary>
    private static async Task<List<string>> SearchAsync(ISearchService search, string term, bool includeGroups = false)
    {
        // Both the results stream and the finished wait are set up before Search starts, so
        // neither can miss this search. The fresh id ties SearchFinished to this call alone.
        var results = Live(search.SearchResults());
        var id = Guid.NewGuid().ToString();
        var finished = WaitForAsync(search.SearchFinished, finishedId => finishedId == id);
        search.Search(term, id, includeGroups, includeOutlook: true);
        await finished;
        // Results are sorted ordinally, so the comparison does not depend on the order in which
        // the sources answered.
        return (await results.FirstAsync()).Select(Describe).Order(StringComparer.Ordinal).ToList();
    }

    /// <summary>
    /// User details are checked first, then group details. Any other result is assumed to carry a
    /// resolved contact, which is then labelled by IsOutlookContact.
    /// </summary>
    private static string Describe(SearchResult result) =>
        result.UserDetails is { } user ? $"user: {user.Name} ({user.ChatId})"
        : result.GroupDetails is { } group ? $"group: {group.Group.Name}"
        : (result.ResolvedContact!.IsOutlookContact ? "Outlook: " : "address book: ") + result.ResolvedContact.Name;
}
