// OneHub server stand-in: the host. One HTTPS port on 127.0.0.1 (HTTP/1.1 for the sign-in, HTTP/2 for gRPC) with a
// self-signed certificate made at start; state from the seed file named on the command line.
//   dotnet run --project stubs/OneHubServer -- stubs/OneHubServer/seed/sample.json [--port 9092]
// Tests start it in-process: await using var server = await OneHubServer.StartAsync(seedFile); (port 0: a free one).
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace OneHub.StandIn;

public sealed class OneHubServer : IAsyncDisposable
{
    private OneHubServer(WebApplication app, string address)
    {
        App = app;
        Address = address;
    }

    public WebApplication App { get; }

    /// <summary>https://127.0.0.1:port — the sign-in authority and the gRPC address alike.</summary>
    public string Address { get; }

    public int Port => new Uri(Address).Port;

    public OneHubState State => App.Services.GetRequiredService<OneHubState>();

    public static async Task<OneHubServer> StartAsync(string seedFile, int port = 0)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.Configure<HostOptions>(options => options.ShutdownTimeout = TimeSpan.FromSeconds(5));
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port, listen =>
        {
            listen.Protocols = HttpProtocols.Http1AndHttp2;
            listen.UseHttps(Certificate());
        }));
        builder.Services.AddSingleton(services => new OneHubState(seedFile, services.GetRequiredService<IHostApplicationLifetime>().ApplicationStopping));
        builder.Services.AddSingleton<SignIn>();
        builder.Services.AddGrpc(options => options.Interceptors.Add<Gate>());

        var app = builder.Build();
        app.Services.GetRequiredService<SignIn>().Map(app);
        app.MapGrpcService<SystemServer>();
        app.MapGrpcService<CapabilityServer>();
        app.MapGrpcService<ModuleServer>();
        app.MapGrpcService<SipDeviceServer>();
        app.MapGrpcService<NeonServer>();
        app.MapGrpcService<ChatServer>();
        app.MapGrpcService<UserIdLookupServer>();
        app.MapGrpcService<CallServer>();
        app.MapGrpcService<CallBackOnBusyServer>();
        app.MapGrpcService<ConferenceCallServer>();
        app.MapGrpcService<UserServer>();
        app.MapGrpcService<MeServer>();
        app.MapGrpcService<GroupServer>();
        app.MapGrpcService<PresenceServer>();
        app.MapGrpcService<ContactServer>();
        app.MapGrpcService<FavoriteServer>();
        app.MapGrpcService<JournalServer>();
        app.MapGrpcService<VoicemailServer>();
        app.MapGrpcService<FaxServer>();
        app.MapGrpcService<AudioRecordServer>();
        app.MapGrpcService<TranscriptionServer>();
        app.MapGrpcService<SummaryTaskServer>();
        app.MapGrpcService<TranscriptionSessionServer>();
        app.MapGrpcService<RedirectServer>();
        app.MapGrpcService<FmcPhoneServer>();
        app.MapGrpcService<QueueServer>();
        app.MapGrpcService<ConferenceServer>();
        await app.StartAsync();
        return new OneHubServer(app, app.Urls.First());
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
            Console.Error.WriteLine("usage: OneHubServer <seed.json> [--port <port>]   (default port 9092)");
            Environment.Exit(2);
        }

        var portIndex = Array.IndexOf(args, "--port");
        await using var server = await StartAsync(args[0], portIndex >= 0 ? int.Parse(args[portIndex + 1]) : 9092);
        Console.WriteLine($"OneHub stand-in listening on {server.Address} (sign-in and gRPC); Ctrl+C stops it.");
        await server.App.WaitForShutdownAsync();
    }

    /// <summary>A self-signed certificate for 127.0.0.1 and localhost, made for this run.</summary>
    private static X509Certificate2 Certificate()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=OneHub stand-in", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddIpAddress(IPAddress.Loopback);
        names.AddDnsName("localhost");
        request.CertificateExtensions.Add(names.Build());
        using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
    }
}
