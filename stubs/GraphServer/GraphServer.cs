// Microsoft Graph and Entra sign-in stand-in: the host. Plain HTTP on 127.0.0.1 (the OIDC client and the Graph
// client accept http on the loopback address); the mailbox from the seed file named on the command line.
//   dotnet run --project stubs/GraphServer -- stubs/GraphServer/seed/mailbox.json [--port 9093]
// Tests start it in-process: await using var server = await GraphServer.StartAsync(seedFile); (port 0: a free one).
using System.Net;
using System.Text.Json.Nodes;

namespace Graph.StandIn;

public sealed class GraphServer : IAsyncDisposable
{
    private GraphServer(WebApplication app, Mailbox mailbox)
    {
        App = app;
        Mailbox = mailbox;
    }

    public WebApplication App { get; }

    public Mailbox Mailbox { get; }

    /// <summary>http://127.0.0.1:port — the sign-in authority's and Graph's scheme, host and port alike.</summary>
    public string Address => App.Urls.First();

    public static async Task<GraphServer> StartAsync(string seedFile, int port = 0)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        var mailbox = new Mailbox(JsonNode.Parse(await File.ReadAllTextAsync(seedFile))!.AsObject());
        var signIn = new SignIn(mailbox);
        signIn.Map(app);
        new GraphApi(mailbox, signIn).Map(app);
        await app.StartAsync();
        return new GraphServer(app, mailbox);
    }

    public async ValueTask DisposeAsync()
    {
        await App.StopAsync();
        await App.DisposeAsync();
    }

    public static async Task Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: GraphServer <mailbox.json> [--port <port>]   (default port 9093)");
            Environment.Exit(2);
        }

        var portIndex = Array.IndexOf(args, "--port");
        await using var server = await StartAsync(args[0], portIndex >= 0 ? int.Parse(args[portIndex + 1]) : 9093);
        Console.WriteLine($"Graph and sign-in stand-in listening on {server.Address}; Ctrl+C stops it.");
        await server.App.WaitForShutdownAsync();
    }
}

/// <summary>
/// The seed's mailbox: its owner (<c>user</c>), the one app allowed to sign in (<c>clientId</c>), the contacts of
/// the default folder (<c>contacts</c>) and the contact folders (<c>contactFolders</c>, each with its
/// <c>contacts</c> and <c>childFolders</c>), in Graph's JSON. Changes go through <see cref="Change"/>.
/// </summary>
public sealed class Mailbox(JsonObject seed)
{
    public JsonObject Seed { get; } = seed;

    public string ClientId => (string)Seed["clientId"]!;

    public JsonObject User => Seed["user"]!.AsObject();

    public JsonArray Contacts => Seed["contacts"]!.AsArray();

    public JsonArray ContactFolders => Seed["contactFolders"]!.AsArray();

    public T Change<T>(Func<Mailbox, T> change)
    {
        lock (Seed) return change(this);
    }

    /// <summary>The folder of that id, at any depth.</summary>
    public JsonObject? Folder(string id) => Folders(ContactFolders).FirstOrDefault(folder => (string?)folder["id"] == id);

    /// <summary>The contact of that id, in any folder (ids are the mailbox's).</summary>
    public JsonObject? Contact(string id) =>
        Contacts.Concat(Folders(ContactFolders).SelectMany(folder => folder["contacts"]?.AsArray() ?? []))
            .Select(contact => contact!.AsObject()).FirstOrDefault(contact => (string?)contact["id"] == id);

    private static IEnumerable<JsonObject> Folders(JsonArray folders) =>
        folders.Select(folder => folder!.AsObject()).SelectMany(folder => Folders(folder["childFolders"]?.AsArray() ?? []).Prepend(folder));
}
