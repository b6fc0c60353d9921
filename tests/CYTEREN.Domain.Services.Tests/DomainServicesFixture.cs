using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Security;
using System.Text.Json.Nodes;
using CYTEREN.Domain.Services;
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.Authentication.Models;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.SIP;
using OneHub.StandIn;
using Splat;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>
/// The OneHub stand-in started in-process with its sample seed (access tokens of a few seconds, so that
/// they are refreshed during the run), 004's services registered as the program does it, and the seed's
/// user "alice" signed in. The settings folder (token file) is a temporary one.
/// </summary>
public sealed class DomainServicesFixture : IAsyncLifetime
{
    public const string Login = "alice";
    public const string Password = "alice-secret";
    public const int AccessTokenSeconds = 3;

    public string SettingsHome { get; } = Directory.CreateTempSubdirectory("cyteren-tests").FullName;

    public OneHubServer Server { get; private set; } = null!;

    public static T Get<T>() => Locator.Current.GetService<T>()!;

    /// <summary>Alice takes and places her calls on her soft phone, once SipService has registered it.</summary>
    public static async Task StartSoftPhoneAsync()
    {
        var phone = Get<IPhoneService>();
        var me = Get<IOneHubMeService>();
        await phone.SetUseSoftPhoneAsync(false);
        phone.SelectSoftPhoneOnLogin = true;
        var primary = WaitForAsync(me.PrimaryPhoneChanged, p => p?.Id == "SIP/alice-sip");
        await phone.SetUseSoftPhoneAsync(true);
        await primary;
        await WaitForAsync(Get<ISipService>().SipRegistrationStateChanged, state => state?.IsRegistered == true);
    }

    /// <summary>The soft phone off again, and Alice's primary phone the one of the seed.</summary>
    public static async Task StopSoftPhoneAsync()
    {
        await Get<IPhoneService>().SetUseSoftPhoneAsync(false);
        await Get<IOneHubMeService>().SetPrimaryPhoneAsync("ph-alice-soft");
    }

    public async Task InitializeAsync()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", SettingsHome);
        var seedFolder = Path.Combine(AppContext.BaseDirectory, "seed");
        var seed = JsonNode.Parse(await File.ReadAllTextAsync(Path.Combine(seedFolder, "sample.json")))!;
        seed["server"]!["accessTokenSeconds"] = AccessTokenSeconds;
        var seedFile = Path.Combine(seedFolder, "tests.json");
        await File.WriteAllTextAsync(seedFile, seed.ToJsonString());
        Server = await OneHubServer.StartAsync(seedFile);

        DomainServices.Register(trustAnyCertificate: true);
        var status = await SignInAsync(Get<IAuthenticationService>(), Password);
        Assert.True(status.State == Common.ConnectionState.Connected, $"sign-in: {status}");
        Assert.True(await DomainServices.ApplyLoginPermissionAsync(), "login permission");
        // All services connected: the list services load only from then on.
        await WaitForAsync(Get<IOneHubConnectionService>().ServicesConnectionStatusChanged, status => status.Connected);
    }

    public Task<Common.ConnectionStatus> SignInAsync(IAuthenticationService authenticationService, string password) =>
        authenticationService.LoginAsync(Settings(password), isSilentLogin: true, enableRetry: false);

    public ConnectionSettings Settings(string password)
    {
        var securePassword = new SecureString();
        foreach (var c in password) securePassword.AppendChar(c);
        return new ConnectionSettings("tests", "127.0.0.1") { WebPort = Server.Port, LoginId = Login, Password = securePassword };
    }

    public static Task<T> WaitForAsync<T>(IObservable<T> source, Func<T, bool> condition, int seconds = 20) =>
        source.Where(condition).FirstAsync().Timeout(TimeSpan.FromSeconds(seconds)).ToTask();

    public async Task DisposeAsync()
    {
        await Get<IAuthenticationService>().LogoutAsync(revokeToken: true, deleteToken: true);
        await Server.DisposeAsync();
        Directory.Delete(SettingsHome, true);
    }
}

[CollectionDefinition(Name)]
public sealed class DomainServicesCollection : ICollectionFixture<DomainServicesFixture>
{
    public const string Name = "OneHub stand-in with 004's services signed in";
}
