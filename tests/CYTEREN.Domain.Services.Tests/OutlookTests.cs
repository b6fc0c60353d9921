using CYTEREN.Domain.Services.ContactResolver;
using CYTEREN.Domain.Services.Outlook;
using CYTEREN.Domain.Services.Search;
using CYTEREN.Domain.Services.Search.Models;
using CYTEREN.Domain.WCF.Model;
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
    private static readonly string BrowserFolder = Path.Combine(AppContext.BaseDirectory, "browser");

    public GraphServer Server { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        Server = await GraphServer.StartAsync(Path.Combine(AppContext.BaseDirectory, "seed", "mailbox.json"));
        Environment.SetEnvironmentVariable("MicrosoftLoginServer", Server.Address);
        Environment.SetEnvironmentVariable("MicrosoftGraphServer", Server.Address);
        Browser(true);
    }

    /// <summary>Whether a browser opens the sign-in page (the user signs in) or none does.</summary>
    public static void Browser(bool available)
    {
        var path = (Environment.GetEnvironmentVariable("PATH") ?? "").Split(':').Where(p => p != BrowserFolder);
        Environment.SetEnvironmentVariable("PATH", string.Join(':', available ? path.Prepend(BrowserFolder) : path));
    }

    public async Task DisposeAsync()
    {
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
        Configure(disabled: false, "outlook-contacts");
    }

    public void Dispose() => Configure(disabled: true, "");

    private void Configure(bool disabled, string clientId) => _fixture.Server.Act(s =>
    {
        var configuration = s.Seed.Server.OauthConfigurations.Single().Configuration;
        (configuration.Disabled, configuration.ClientId) = (disabled, clientId);
    });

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
        await outlook.TryDisconnectAsync();
        var connected = WaitForAsync(outlook.IsConnectedChanged, c => c);
        Assert.True(await outlook.TryConnectAsync());
        await connected;
        Assert.Equal("alice@example.test", outlook.ConnectedUsername);
        var folders = await WaitForAsync(Live(outlook.CachedContactFolders()), f => f.Count == 3);
        Assert.Equal(["Suppliers", "Suppliers / Local", "Private"], folders.Select(f => f.DisplayName));

        Assert.Equal("Gustav Graf", outlook.ResolveNumberToName("040 5550201"));
        Assert.Null(outlook.ResolveNumberToName("+49 30 5550401"));
        outlook.UpdatePreferredContactFolders(["cf-local"]);
        await outlook.CacheContactsAsync();
        Assert.Equal("Ida Imhof", outlook.ResolveNumberToName("+49 30 5550401"));
    }
}
