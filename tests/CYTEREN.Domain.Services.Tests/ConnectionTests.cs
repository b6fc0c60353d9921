/*
 * Exercises sign-in, token refresh, revocation and reconnection of the domain services against the
 * server that the shared fixture started in-process, where "alice" is already signed in. Most
 * tests use the fixture's registered services through Get<T>, so they share one signed-in session.
 * Tests that must fail or revoke a session build their own AuthenticationService with a distinct
 * agentName. A test that signs the shared service out signs it in again before it ends, because
 * later tests in the collection expect it connected.
 */
using System.Reactive.Linq;
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.Authentication.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Connection.Models;
using CYTEREN.Domain.Services.System;
using CYTEREN.Utils;
using Grpc.Core;
using Grpc.Net.Client;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;

namespace CYTEREN.Domain.Services.Tests;

[Collection(DomainServicesCollection.Name)]
public class ConnectionTests(DomainServicesFixture fixture)
{
    [Fact]
    public void SignInWithGoodPasswordConnects()
    {
        // The fixture's InitializeAsync signed this shared service in with Login and Password, so
        // this test only reads the resulting state.
        var authentication = Get<IAuthenticationService>();
        Assert.True(authentication.IsConnected);
        Assert.Equal(Login, authentication.LoginId);
        Assert.Equal("edge-1", authentication.EdgeNodeId);
        Assert.NotEmpty(authentication.AccessToken);
    }

    [Fact]
    public async Task SignInWithWrongPasswordIsRefused()
    {
        // A separate service instance, so a refused sign-in leaves the shared, signed-in service
        // untouched.
        var authentication = new AuthenticationService(Get<IHttpClientFactoryService>(), agentName: "wrong");
        var status = await fixture.SignInAsync(authentication, "not-the-password");
        // A wrong password must end Disconnected with code Unauthenticated, and leave no OAuth
        // token cached for this service.
        Assert.Equal(new ConnectionStatus(ConnectionState.Disconnected, ConnectionStateCode.Unauthenticated), status);
        Assert.False(authentication.IsConnected);
        Assert.False(authentication.HasCachedOAuthToken());
    }

    [Fact]
    public async Task ServerVersionAndConfigurationAreRead()
    {
        var system = Get<IOneHubSystemService>();
        Assert.Equal(new Version(6, 4, 2), system.ServerVersion);
        // The web server config must report https and the port the fixture's server listens on.
        Assert.Equal(("https:", fixture.Server.Port), (system.WebServerConfig!.Protocol, system.WebServerConfig.Port));
        // The line config can be null at first, so the wait ignores values until one is set.
        var lineConfig = await WaitForAsync(system.GlobalLineConfigChanged, config => config != null);
        Assert.Equal(("49", "30", 3), (lineConfig.CountryCode, lineConfig.AreaCode, lineConfig.InternalNumberLength));
        Assert.True((await system.GetOAuthConfigAsync())!.Disabled);
    }

    [Fact]
    public async Task SystemProbeAnswersOnlyWithAValidToken()
    {
        var probe = Get<IOneHubSystemProbeService>();
        // Invoker builds its own channel that sends the given token, so the service's shared
        // access token is accepted while the made-up "forged" one fails with an Unauthenticated
        // RpcException.
        Assert.True(await probe.IsServerReadyAsync(Invoker(Get<IAuthenticationService>().AccessToken), CancellationToken.None));
        var refused = await Assert.ThrowsAsync<RpcException>(() => probe.IsServerReadyAsync(Invoker("forged"), CancellationToken.None));
        Assert.Equal(StatusCode.Unauthenticated, refused.StatusCode);
    }

    [Fact]
    public async Task ConnectionStateFollowsSignOutAndSignIn()
    {
        var authentication = Get<IAuthenticationService>();
        var connection = Get<IOneHubConnectionService>();
        var system = Get<IOneHubSystemService>();
        // Both waits are subscribed before LogoutAsync, so a status emitted during the sign-out
        // can't pass unseen.
        var disconnected = WaitForAsync(connection.ServicesConnectionStatusChanged, s => s.Disconnected);
        var systemDown = WaitForAsync(system.IsConnectedChanged, isConnected => !isConnected);
        await authentication.LogoutAsync(revokeToken: false, deleteToken: false);
        await Task.WhenAll(disconnected, systemDown);

        // Skip(1) ignores the first status this subscription sees, so only a Connected status
        // arriving after it meets the wait.
        var connected = WaitForAsync(connection.ServicesConnectionStatusChanged.Skip(1), s => s.Connected);
        Assert.Equal(ConnectionState.Connected, (await fixture.SignInAsync(authentication, Password)).State);
        await connected;
        Assert.True(system.IsConnected);
    }

    [Fact]
    public async Task AccessTokenIsRefreshedBeforeItExpires()
    {
        var authentication = Get<IAuthenticationService>();
        var before = authentication.AccessToken;
        // Access tokens last AccessTokenSeconds (3 s), so a refresh falls well inside the 9-second
        // wait; the wait is met once AccessToken differs from the value read before, and the
        // reported code must be Ok.
        Assert.Equal(ConnectionStateCode.Ok, await WaitForAsync(authentication.RefreshedExpiredToken, _ => authentication.AccessToken != before, AccessTokenSeconds * 3));
        Assert.True(authentication.IsConnected);
        // The services go on with the new token on the channel they have.
        Assert.True(await Get<IOneHubSystemProbeService>().IsServerReadyAsync(Invoker(authentication.AccessToken), CancellationToken.None));
    }

    [Fact]
    public async Task RefreshWithARevokedRefreshTokenEndsAtOnceAsUnauthenticated()
    {
        // Its own service, so revoking its refresh token does not end the shared session.
        var authentication = new AuthenticationService(Get<IHttpClientFactoryService>(), agentName: "revoked");
        Assert.Equal(ConnectionState.Connected, (await fixture.SignInAsync(authentication, Password)).State);
        try
        {
            // The server revokes the session (as after a sign-out elsewhere): its refresh is refused with invalid_grant.
            using (var http = Get<IHttpClientFactoryService>().CreateHttpClient(10))
            {
                // Posts this service's refresh token to the server's /revoke endpoint as form
                // data, so its next refresh is refused.
                var revoke = await http.PostAsync($"{fixture.Server.Address}/revoke",
                    new FormUrlEncodedContent(new Dictionary<string, string> { ["client_id"] = "windows-app", ["token"] = authentication.RefreshToken }));
                Assert.True(revoke.IsSuccessStatusCode);
            }

            // The timer's refresh (after about 80% of the access token's seconds) reports at once, without retries.
            Assert.Equal(ConnectionStateCode.Unauthenticated, await WaitForAsync(authentication.RefreshedExpiredToken, _ => true, AccessTokenSeconds * 3));
            // Once Unauthenticated is reported, the service must no longer count as connected.
            Assert.False(authentication.IsConnected);
        }
        finally
        {
            // Logout runs in finally so a failed assertion still ends this session and leaves no
            // cached token, as the line after checks; WaitAsync caps the logout at 5 seconds.
            await authentication.LogoutAsync(revokeToken: false, deleteToken: true).WaitAsync(TimeSpan.FromSeconds(5));
        }
        Assert.False(authentication.HasCachedOAuthToken());
    }

    [Fact]
    public async Task FailedStreamReconnectsTheServices()
    {
        var connection = Get<IOneHubConnectionService>();
        // Subscribed before the failure is reported; Skip(1) leaves out the first invoker this
        // subscription sees, so only a new, non-null one counts.
        var newInvoker = WaitForAsync(connection.GrpcInvokerChanged.Skip(1), invoker => invoker != null);
        // An Unavailable RpcException stands for a broken stream; the services must get a new
        // invoker and the system service must report connected again.
        await connection.HandleStreamFailureAsync(new RpcException(new Status(StatusCode.Unavailable, "stream broke")));
        Assert.NotNull(await newInvoker);
        await WaitForAsync(Get<IOneHubSystemService>().IsConnectedChanged, connected => connected);
    }

    [Fact]
    public void RefreshTokenIsStoredProtectedInTheSettingsFolder()
    {
        // The fixture points XDG_CONFIG_HOME at its temporary SettingsHome, so the token file lies
        // at SettingsHome/CYTEREN/oauth_token.
        var tokenFile = Path.Combine(fixture.SettingsHome, "CYTEREN", "oauth_token");
        Assert.Equal(tokenFile, CommonUtils.GetCombinedSettingsPath("oauth_token"));
        var refreshToken = Get<IAuthenticationService>().RefreshToken;
        // The raw refresh token must not appear in the file text, yet OAuthSession.Get must read
        // it back.
        Assert.DoesNotContain(refreshToken, File.ReadAllText(tokenFile));
        Assert.Equal(refreshToken, OAuthSession.Get(tokenFile)!.RefreshToken);

        var altered = Path.Combine(fixture.SettingsHome, "altered_token");
        var text = File.ReadAllText(tokenFile);
        // Replaces the fourth character from the end, with 'B' if it is 'A' and 'A' otherwise:
        // "abcdefg" becomes "abcAefg"; Get must then return null for the altered copy.
        File.WriteAllText(altered, text[..^4] + (text[^4] == 'A' ? 'B' : 'A') + text[^3..]);
        Assert.Null(OAuthSession.Get(altered));
    }

    /// <summary>
    /// Builds a new channel to the server on each call; the header handler's lambda returns the
    /// token passed in, apart from the services' own channel.
    /// </summary>
    private CallInvoker Invoker(string accessToken) =>
        GrpcChannel.ForAddress(fixture.Server.Address, new GrpcChannelOptions
        {
            HttpClient = Get<IHttpClientFactoryService>().CreateHttpClient(new GrpcHttpHeaderHandler(() => accessToken))
        }).CreateCallInvoker();
}
