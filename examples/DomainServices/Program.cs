// Signs in to a OneHub server through 004's registered services and prints what the services report:
//   dotnet run --project examples/DomainServices -- <host> <web port> <login> <password> [--trust-any-certificate]
// or finds the server by auto-provisioning (SIP multicast, then HTTP) and prints its host:
//   dotnet run --project examples/DomainServices -- --detect-server
using System.Reactive.Linq;
using System.Security;
using CYTEREN.Domain.Services;
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.Authentication.Models;
using CYTEREN.Domain.Services.AutoProv;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.System;
using Splat;

if (args is ["--detect-server"])
{
    DomainServices.Register();
    var autoProv = Locator.Current.GetService<IAutoProvService>()!;
    string? host = null;
    using (autoProv.AutoProvInfoChanged.Subscribe(info => host = info.HostAddress))
    {
        await autoProv.DetectServerAsync();
    }

    Console.WriteLine(host != null ? $"Server found: {host}" : "No server found");
    return host != null ? 0 : 1;
}

if (args.Length < 4)
{
    Console.Error.WriteLine("usage: DomainServices <host> <web port> <login> <password> [--trust-any-certificate] | --detect-server");
    return 2;
}

DomainServices.Register(trustAnyCertificate: args.Contains("--trust-any-certificate"));
var authentication = Locator.Current.GetService<IAuthenticationService>()!;
var connection = Locator.Current.GetService<IOneHubConnectionService>()!;
var system = Locator.Current.GetService<IOneHubSystemService>()!;
connection.ServicesConnectionStatusChanged.Subscribe(status => Console.WriteLine($"Connection state: {status.ServicesConnectionState}{(status.ErrorCode is { } error ? $" ({error})" : "")}"));

var password = new SecureString();
foreach (var c in args[3]) password.AppendChar(c);
var settings = new ConnectionSettings("example", args[0]) { WebPort = int.Parse(args[1]), LoginId = args[2], Password = password };
var status = await authentication.LoginAsync(settings, isSilentLogin: true, enableRetry: false);
Console.WriteLine($"Sign-in: {status.State}{(status.Error is { } code ? $" ({code})" : "")}");
if (!authentication.IsConnected)
{
    return 1;
}

if (!await DomainServices.ApplyLoginPermissionAsync())
{
    Console.WriteLine($"{settings.LoginId} may not use the server");
    return 1;
}
await connection.ServicesConnectionStatusChanged.Where(status => status.Connected).FirstAsync().Timeout(TimeSpan.FromSeconds(30));
Console.WriteLine($"Signed in as {authentication.LoginId}; server version {system.ServerVersion}, web server {system.WebServerConfig?.Protocol}//{authentication.NetworkHost}:{system.WebServerConfig?.Port}");

await authentication.LogoutAsync(revokeToken: true, deleteToken: true);
return 0;
