/*
 * Each test starts the updater service host from Program.CreateHostBuilder against a fresh
 * UpdateFeedServer and talks to it over gRPC. StartServiceAsync has to come first in every test.
 * BeginDownloadAsync chooses the update with GetUpdateMetadata, starts the download and subscribes
 * to progress, and LastAsync reads that stream to its end. Dispose stops the host, closes the feed
 * and deletes the test's temp folder.
 */
extern alias service;
using CYTEREN.Utils;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Program = service::CYTEREN.Updater.Service.Program;

namespace CYTEREN.Updater.Service.Tests;

/// <summary>
/// Each test starts the updater service as Program builds it, on 127.0.0.1 and pointed at the local update feed,
/// with its own temp folder, and calls it with a gRPC client.
/// </summary>
public sealed class UpdateServiceTests : IDisposable
{
    private const string Setup = "CYTEREN_Setup_10.1.0.bat";

    private static readonly string TempRoot = Path.Combine(Path.GetTempPath(), "CYTEREN.Updater.Service.Tests");

    private readonly UpdateFeedServer _feed = new();
    /// <summary>
    /// A Guid in "N" form gives every test instance its own folder under TempRoot.
    /// </summary>
    private readonly string _temp = Directory.CreateDirectory(Path.Combine(TempRoot, Guid.NewGuid().ToString("N"))).FullName;
    private IHost? _host;

    static UpdateServiceTests()
    {
        // The installed client's version (1.0.0.0) is read below Program Files, which is "" here: the working folder.
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        // Overwriting is allowed because the file can remain from an earlier run or from another
        // test class.
        File.Copy(typeof(Program).Assembly.Location, Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), Constants.APP_RELATIVE_DLL_PATH), true);
    }

    /// <summary>
    /// On Unix Path.GetTempPath reads TMPDIR, so the service's downloads land in this test's
    /// folder.
    /// </summary>
    public UpdateServiceTests() => Environment.SetEnvironmentVariable("TMPDIR", _temp);

    public void Dispose()
    {
        // Dispose is synchronous, so the host's stop is waited for by blocking.
        _host?.StopAsync().Wait();
        _host?.Dispose();
        _feed.Dispose();
        Directory.Delete(_temp, true);
    }

    /// <summary>
    /// For server 3.5 each channel's appcast offers its own version: for example, Beta gives
    /// 10.1.1.
    /// </summary>
    [Theory]
    [InlineData(ReleaseChannel.Public, "10.1.0")]
    [InlineData(ReleaseChannel.Beta, "10.1.1")]
    [InlineData(ReleaseChannel.Development, "10.1.2")]
    [InlineData(ReleaseChannel.Internal, "10.1.3")]
    public async Task GetUpdateMetadata_offers_the_channels_update_for_the_server_version(ReleaseChannel channel, string version)
    {
        var client = await StartServiceAsync();

        var response = await GetUpdateMetadataAsync(client, "3.5", channel);

        Assert.True(response.IsAvailable);
        Assert.Equal(version, response.Version);
        Assert.StartsWith($"CYTEREN App {version}", response.Title);
    }

    [Theory]
    [InlineData("2.0")] // below every item's minServerVersion
    [InlineData("6.0")] // above every item's maxServerVersion
    public async Task GetUpdateMetadata_offers_no_item_outside_its_server_versions(string serverVersion)
    {
        var client = await StartServiceAsync();

        // Server 3.5 is checked first to show the feed offers an update, so the false result comes
        // from the server version alone.
        Assert.True((await GetUpdateMetadataAsync(client, "3.5")).IsAvailable);
        Assert.False((await GetUpdateMetadataAsync(client, serverVersion)).IsAvailable);
    }

    [Fact]
    public async Task DownloadUpdate_reports_progress_until_finished()
    {
        var client = await StartServiceAsync();

        // The feed holds the .bat, so the first progress message is read while the download is
        // still unfinished.
        var progress = await BeginDownloadAsync(client, "3.5", held: true);
        _feed.Release();
        var last = await LastAsync(progress);

        Assert.True(last.IsDownloadFinished);
        Assert.False(last.ErrorOccurred);
        Assert.Equal(100, last.Progress);
        // The bytes received have to match the size of the feed's own setup file.
        Assert.Equal(new FileInfo(UpdateFeedServer.FeedFile("clients/Windows/" + Setup)).Length, last.BytesReceived);
        Assert.Equal(last.BytesReceived, last.TotalBytes);
        Assert.True(File.Exists(Path.Combine(_temp, Setup)));
    }

    [Theory]
    [InlineData("4.5")] // 10.2.0: its signature was made for another file
    [InlineData("5.5")] // 10.3.0: its file is missing on the server
    public async Task DownloadUpdate_that_fails_ends_with_an_error(string serverVersion)
    {
        var client = await StartServiceAsync();

        var last = await LastAsync(await BeginDownloadAsync(client, serverVersion));

        Assert.True(last.IsDownloadFinished);
        Assert.True(last.ErrorOccurred);
        // No partial file may remain: the start marker is already gone, so any file here would
        // come from the failed download.
        Assert.Empty(Directory.GetFiles(_temp));

        // The next download in the same service starts afresh.
        Assert.False((await LastAsync(await BeginDownloadAsync(client, "3.5"))).ErrorOccurred);
    }

    [Fact]
    public async Task CancelUpdateDownload_ends_the_running_download()
    {
        var client = await StartServiceAsync();
        var progress = await BeginDownloadAsync(client, "3.5", held: true);

        // The cancel arrives while the feed is still holding the .bat, so the download cannot have
        // finished.
        Assert.True((await client.CancelUpdateDownloadAsync(new Empty())).IsCanceled);
        var last = await LastAsync(progress);

        Assert.True(last.IsDownloadFinished);
        Assert.False(last.ErrorOccurred);
        Assert.Empty(Directory.GetFiles(_temp));
    }

    [Fact]
    public async Task InstallUpdate_then_GetInstallationInfo_gives_the_installers_exit_code()
    {
        var client = await StartServiceAsync();
        // The installer has to be downloaded before InstallUpdate can run it.
        await LastAsync(await BeginDownloadAsync(client, "3.5"));

        await client.InstallUpdateAsync(new Empty());

        // The feed's installer ends with "exit 3".
        Assert.Equal(3, (await client.GetInstallationInfoAsync(new Empty())).ExitCode);
    }

    [Theory]
    [InlineData(ReleaseChannel.Public, "/clients/Windows/Updater/appcast.xml")]
    [InlineData(ReleaseChannel.Beta, "/clients/Windows/Updater/beta/appcast.xml")]
    [InlineData(ReleaseChannel.Development, "/clients/Windows/Updater/dev/appcast.xml")]
    [InlineData(ReleaseChannel.Internal, "/clients/Windows/Updater/internal/appcast.xml")]
    public async Task StartSelfUpdate_downloads_and_starts_the_channels_updater(ReleaseChannel channel, string appCast)
    {
        var client = await StartServiceAsync();

        var response = await client.StartSelfUpdateAsync(new StartSelfUpdateRequest { ReleaseChannel = channel });

        Assert.True(response.UpdateStarted);
        Assert.Contains(appCast, _feed.Requests);
        // The feed's updater installer leaves this file beside itself.
        Assert.True(await WaitUntilAsync(() => File.Exists(Path.Combine(_temp, "updater-installed.txt"))));
    }

    [Fact]
    public async Task StartSelfUpdate_refuses_an_appcast_whose_signature_does_not_verify()
    {
        const string appCast = "/clients/Windows/Updater/appcast.xml";
        // The appcast text is changed but its signature stays as it was, and the feed serves this
        // text in place of the file.
        _feed.Replacements[appCast] = File.ReadAllText(UpdateFeedServer.FeedFile(appCast)).Replace("1.3.0 public", "1.3.0 changed");
        var client = await StartServiceAsync();

        var response = await client.StartSelfUpdateAsync(new StartSelfUpdateRequest { ReleaseChannel = ReleaseChannel.Public });

        Assert.False(response.UpdateStarted);
        Assert.Empty(Directory.GetFiles(_temp));
    }

    [Fact]
    public async Task Start_removes_old_setup_files_from_the_temp_folder()
    {
        // The three CYTEREN_Setup_ files are expected to go and the notes file to stay.
        foreach (var name in new[] { "CYTEREN_Setup_9.0.exe", "CYTEREN_Setup_9.0.msi", "CYTEREN_Setup_9.0.bat", "CYTEREN_notes.txt" })
            File.WriteAllText(Path.Combine(_temp, name), string.Empty);

        await StartServiceAsync();

        // The removal runs in the background, so the test waits for it before checking the folder.
        Assert.True(await WaitUntilAsync(() => Directory.GetFiles(_temp).Length == 1));
        Assert.Equal(["CYTEREN_notes.txt"], Directory.GetFiles(_temp).Select(Path.GetFileName));
    }

    private async Task<Update.UpdateClient> StartServiceAsync()
    {
        // Its start removes old setup files in the background: this one tells when, so that no download is removed.
        var oldSetup = Path.Combine(_temp, "CYTEREN_Setup_0.bat");
        File.WriteAllText(oldSetup, string.Empty);
        // The arguments act as command-line configuration. Every call builds a new host and
        // replaces _host.
        _host = Program.CreateHostBuilder([$"--UpdateServer={_feed.Url}", "--Logging:LogLevel:Default=Warning"]).Build();
        await _host.StartAsync();
        // WaitUntilAsync gives up after about 10 s, and then the assertion fails the test.
        Assert.True(await WaitUntilAsync(() => !File.Exists(oldSetup)));

        // The first address the started server reports is the one the gRPC client dials.
        var address = _host.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();

        return new Update.UpdateClient(GrpcChannel.ForAddress(address));
    }

    private static async Task<GetUpdateMetadataResponse> GetUpdateMetadataAsync(Update.UpdateClient client,
        string serverVersion, ReleaseChannel channel = ReleaseChannel.Public) =>
        await client.GetUpdateMetadataAsync(new GetUpdateMetadataRequest { ServerVersion = serverVersion, ReleaseChannel = channel });

    /// <summary>
    /// Looks for the update for the server version, downloads it and subscribes to the progress. When the feed holds
    /// the file back (<paramref name="held"/>), the first progress, unfinished, is read while it waits.
    /// </summary>
    private async Task<IAsyncStreamReader<DownloadProgressResponse>> BeginDownloadAsync(Update.UpdateClient client,
        string serverVersion, bool held = false)
    {
        // DownloadUpdate takes no arguments, so it downloads the update found by this metadata
        // call.
        await GetUpdateMetadataAsync(client, serverVersion);
        _feed.HoldInstallers = held;
        await client.DownloadUpdateAsync(new Empty());
        var progress = client.SubscribeDownloadProgressEvents(new Empty()).ResponseStream;

        if (held)
        {
            Assert.True(await progress.MoveNext());
            Assert.False(progress.Current.IsDownloadFinished);
        }

        return progress;
    }

    /// <summary>
    /// Polls up to 100 times at 100 ms (about 10 s) and returns a final check so the caller can
    /// assert on it.
    /// </summary>
    private static async Task<bool> WaitUntilAsync(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++) await Task.Delay(100);

        return condition();
    }

    private static async Task<DownloadProgressResponse> LastAsync(IAsyncStreamReader<DownloadProgressResponse> progress)
    {
        // The 10 s token makes a stream that never ends fail the test with a cancellation rather
        // than hang.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        DownloadProgressResponse? last = null;

        while (await progress.MoveNext(timeout.Token))
            last = progress.Current;

        // The result is null if the stream ended without a single message.
        return last!;
    }
}
