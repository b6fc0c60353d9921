using System.Reactive.Linq;
using CYTEREN.Domain.Services.Connection;
using Google.Protobuf;
using Jalvotro.Onehub.Api.V1.Me;
using OneHub.StandIn;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>What other people do on the server while a test runs (callers, administrators), and waiting for Alice's client.</summary>
public static class ServerSide
{
    public static void Act(this OneHubServer server, Action<OneHubState> change) => server.State.Change(() => change(server.State));

    /// <summary>An administrator grants a user a permission; the user's clients are told.</summary>
    public static void Grant(this OneHubServer server, string userId, string permission) => server.Act(s =>
    {
        var account = s.Account(userId);
        if (!account.Permissions.Contains(permission)) account.Permissions.Add(permission);
        s.Publish(account, new MeEventResponse { PermissionChanged = new() { Permission = permission, Granted = true } });
    });

    /// <summary>
    /// Waits until the services are connected (a test before may have reconnected them) and Alice's client listens to
    /// the server's events of the given type.
    /// </summary>
    public static async Task ListeningAsync<TEvent>(this OneHubServer server) where TEvent : IMessage<TEvent>
    {
        await WaitForAsync(Get<IOneHubConnectionService>().ServicesConnectionStatusChanged, s => s.Connected);
        for (var wait = 0; !server.State.IsListening<TEvent>("u-alice"); wait += 20)
            await (wait < 10_000 ? Task.Delay(20) : throw new TimeoutException(typeof(TEvent).Name + " stream"));
    }
}
