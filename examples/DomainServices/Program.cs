// Signs in to a OneHub server through 004's registered services and prints what the services report:
//   dotnet run --project examples/DomainServices -- <host> <web port> <login> <password> [--trust-any-certificate]
// and, with --office <contact uri>, plays Office in-process against its IM provider (Office.cs: Office's side);
// or finds the server by auto-provisioning (SIP multicast, then HTTP) and prints its host:
//   dotnet run --project examples/DomainServices -- --detect-server
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Security;
using CYTEREN.Domain.Services;
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.Authentication.Models;
using CYTEREN.Domain.Services.AutoProv;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Chat;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.ImProvider;
using CYTEREN.Domain.Services.System;
using DynamicData;
using Microsoft.Office.Uc;
using Splat;
using static Office;

// The program runs in one of two modes chosen by its arguments. With --detect-server as the only
// argument, it records the host that auto-provisioning reports and exits 0 if a host was found or
// 1 if not. Otherwise it signs in with host, web port, login and password, and checks the login
// permission. It then waits for the services connection, prints what the system service reports,
// and can play Office through PlayOfficeAsync before logging out. Exit code 2 means wrong usage
// and 1 means a failed step.
if (args is ["--detect-server"])
{
    DomainServices.Register();
    var autoProv = Locator.Current.GetService<IAutoProvService>()!;
    string? host = null;
    // The subscription is disposed once DetectServerAsync returns, so host keeps the last address
    // reported during detection, and any later update is not seen.
    using (autoProv.AutoProvInfoChanged.Subscribe(info => host = info.HostAddress))
    {
        await autoProv.DetectServerAsync();
    }

    Console.WriteLine(host != null ? $"Server found: {host}" : "No server found");
    return host != null ? 0 : 1;
}

// The four positional arguments come first and the flags after them. For example, "pbx 443 alice
// pw --office sip:bob@pbx" passes this check.
if (args.Length < 4)
{
    Console.Error.WriteLine("usage: DomainServices <host> <web port> <login> <password> [--trust-any-certificate] [--office <contact uri>] | --detect-server");
    return 2;
}

// Register must run before the Locator lookups below, because those services come from it.
DomainServices.Register(trustAnyCertificate: args.Contains("--trust-any-certificate"));
var authentication = Locator.Current.GetService<IAuthenticationService>()!;
var connection = Locator.Current.GetService<IOneHubConnectionService>()!;
var system = Locator.Current.GetService<IOneHubSystemService>()!;
// This subscription is made before sign-in so that the state changes during login are printed too.
// It is never disposed.
connection.ServicesConnectionStatusChanged.Subscribe(status => Console.WriteLine($"Connection state: {status.ServicesConnectionState}{(status.ErrorCode is { } error ? $" ({error})" : "")}"));

var password = new SecureString();
foreach (var c in args[3]) password.AppendChar(c);
// int.Parse throws on a web port that is not a number.
var settings = new ConnectionSettings("example", args[0]) { WebPort = int.Parse(args[1]), LoginId = args[2], Password = password };
var status = await authentication.LoginAsync(settings, isSilentLogin: true, enableRetry: false);
Console.WriteLine($"Sign-in: {status.State}{(status.Error is { } code ? $" ({code})" : "")}");
// The connection flag, not the printed state, decides whether to go on.
if (!authentication.IsConnected)
{
    return 1;
}

if (!await DomainServices.ApplyLoginPermissionAsync())
{
    Console.WriteLine($"{settings.LoginId} may not use the server");
    return 1;
}
// Timeout throws if no Connected status arrives within 30 seconds, and the program does not catch
// it.
await connection.ServicesConnectionStatusChanged.Where(status => status.Connected).FirstAsync().Timeout(TimeSpan.FromSeconds(30));
Console.WriteLine($"Signed in as {authentication.LoginId}; server version {system.ServerVersion}, web server {system.WebServerConfig?.Protocol}//{authentication.NetworkHost}:{system.WebServerConfig?.Port}");

var officeAt = Array.IndexOf(args, "--office");
// A trailing --office with no URI after it is ignored and yields exit code 0.
var exitCode = officeAt >= 0 && officeAt + 1 < args.Length ? await PlayOfficeAsync(args[officeAt + 1]) : 0;
// Logout runs whatever PlayOfficeAsync returned, before the exit code is handed back.
await authentication.LogoutAsync(revokeToken: true, deleteToken: true);
return exitCode;

// Office, in-process: it is handed the integration object that the program registered for COM (ImProviderService),
// asks it for the client and contact manager, looks the contact up, subscribes to its presence and starts a call and
// a chat with it.
async Task<int> PlayOfficeAsync(string contactUri)
{
    var provider = Locator.Current.GetService<IImProviderService>()!;
    var chat = Locator.Current.GetService<IChatService>()!;
    var phone = Locator.Current.GetService<IPhoneService>()!;
    // The program's part: once the chat is signed in, it tells the provider its login id and XMPP domain (the host).
    await chat.IsLoggedInChanged.StartWith(chat.IsLoggedIn).FirstAsync(loggedIn => loggedIn).Timeout(TimeSpan.FromSeconds(30));
    // args[0] here is the server host from the top-level arguments.
    await provider.UpdateConnectionStateAsync(true, true, chat.OwnXmppUserId, args[0]);

    // Late binding reaches members of the object that IImProviderService does not declare, the way
    // Office calls it over COM.
    dynamic office = provider;
    Console.WriteLine($"Office: features 0x{(int)office.GetSupportedFeatures(OfficeVersion):X}; authentication info {office.GetAuthenticationInfo(OfficeVersion)}");
    var client = Client(provider);
    var self = client.ContactManager.GetSelfContact();
    Console.WriteLine($"Office: signed in as {client.Uri}, {Info(self, "ucPresenceDisplayName")}, {Info(self, "ucPresenceAvailability")}");

    // LookupAsync polls for up to about 20 seconds (2000 × 10 ms) and returns null when the lookup
    // did not succeed.
    var contact = await LookupAsync(client, contactUri);
    if (contact == null)
    {
        Console.WriteLine($"Office: no contact for {contactUri}");
        return 1;
    }
    ContactEndpoint[] endpoints = ((dynamic)contact).GetContactInformation(Uc("ContactInformationType.ucPresenceContactEndpoints"));
    Console.WriteLine($"Office: {contactUri} is {contact.Uri}, {Info(contact, "ucPresenceDisplayName")}, {Info(contact, "ucPresenceEmailAddresses")}, " +
                      $"phones {string.Join(" ", endpoints.Select(e => e.Uri))}, {Info(contact, "ucPresenceAvailability")} ({Info(contact, "ucPresenceActivity")})");
    foreach (var endpoint in endpoints)
        Console.WriteLine($"Office: tel:{endpoint.Uri} is {client.ContactManager.GetContactByUri("tel:" + endpoint.Uri)?.Uri ?? "no contact (phone numbers are not looked up)"}");

    var subscription = client.ContactManager.CreateSubscription();
    foreach (var subscribed in new[] { self, contact })
    {
        subscription.AddContact(subscribed);
        // The handler is attached through On because the event's delegate type is an embedded
        // interop type that this code cannot name.
        On<Contact, ContactInformationChangedEventData>(subscribed, "OnContactInformationChanged",
            (changed, _) => Console.WriteLine($"Office: {changed.Uri} is now {Info(changed, "ucPresenceAvailability")} ({Info(changed, "ucPresenceActivity")})"));
    }

    var automation = office.GetInterface(OfficeVersion, Uc("OIInterface.oiInterfaceIAutomation"));
    // This is an empty array of the embedded settings type, passed where StartConversation expects
    // modality settings.
    var none = UcArray("AutomationModalitySettings");
    // The call list is built before the call starts so that the new call shows up in it. The list
    // is disposed when the method returns.
    using var calls = phone.Connect().AsObservableList();
    automation.StartConversation(Uc("AutomationModalities.uiaConversationModeAudio"), new[] { contact.Uri }, (dynamic)none, Array.Empty<object>());
    // This waits up to 10 seconds (100 × 100 ms) for a call to appear.
    for (var i = 0; i < 100 && calls.Count == 0; i++) await Task.Delay(100);
    var placed = calls.Count > 0;
    // The loop iterates a copy of the items, so hanging up does not act on the live list being
    // enumerated.
    foreach (var call in calls.Items.ToList())
    {
        Console.WriteLine($"Office started a call: {call.PrimaryCallParticipant?.PeerNumber}, {call.PrimaryCallParticipant?.CallState}");
        await Task.Delay(TimeSpan.FromSeconds(1));
        await phone.HangupCallAsync(call.PrimaryCallParticipant!.CallParticipantId);
    }

    // ToTask subscribes now, before the chat starts, so the signal cannot be missed. Awaiting it
    // throws if nothing comes within 10 seconds.
    var shown = provider.ShowRelatedChatChanged.FirstAsync().Timeout(TimeSpan.FromSeconds(10)).ToTask();
    automation.StartConversation(Uc("AutomationModalities.uiaConversationModeInstantMessage"), new[] { contact.Uri }, (dynamic)none, Array.Empty<object>());
    Console.WriteLine($"Office started a chat: the program shows the chat with {await shown}");
    subscription.RemoveContact(contact);
    // The result depends only on whether a call appeared; the chat step does not change it.
    return placed ? 0 : 1;
}
