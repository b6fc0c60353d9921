using System.Diagnostics;

namespace CYTEREN.Domain.Services.Tests;

public class AutoProvTests
{
    [Fact]
    public async Task ServerIsFoundBySipMulticastAndHttp()
    {
        var (exitCode, output, errors) = await DetectInNetworkNamespaceAsync(Path.Combine(AppContext.BaseDirectory, "AutoProvServer.dll"), "pbx.example");

        Assert.True(exitCode == 0, errors);
        Assert.Equal("Server found: pbx.example", output);
        // The stand-in heard the subscription from the namespace's link and handed out the settings file.
        Assert.Matches(@"Subscription of [0-9A-F]{12} from 10\.88\.0\.2:\d+\nSettings sent to [0-9A-F]{12}", errors);
    }

    [Fact]
    public async Task WithoutAnAnswerTheSearchEndsAfterItsWait()
    {
        var (exitCode, output, _) = await DetectInNetworkNamespaceAsync("-", "-");

        Assert.Equal((1, "No server found"), (exitCode, output));
    }

    /// <summary>
    /// The example program looks for the server through 004's auto-provisioning, in a network namespace of its own with
    /// the stand-in responder or none (stubs/AutoProvServer/netns.sh, as root like CI), so the multicast stays here.
    /// </summary>
    private static async Task<(int ExitCode, string Output, string Errors)> DetectInNetworkNamespaceAsync(string server, string serverName)
    {
        var bin = AppContext.BaseDirectory;
        var start = new ProcessStartInfo("sh")
        {
            ArgumentList = { Path.Combine(bin, "netns.sh"), server, serverName, "dotnet", Path.Combine(bin, "DomainServices.dll"), "--detect-server" },
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        using var process = Process.Start(start)!;
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60));
        using var _ = timeout.Token.Register(() => process.Kill(entireProcessTree: true));
        var output = process.StandardOutput.ReadToEndAsync();
        var errors = await process.StandardError.ReadToEndAsync();
        await process.WaitForExitAsync();
        return (process.ExitCode, (await output).Trim(), errors);
    }
}
