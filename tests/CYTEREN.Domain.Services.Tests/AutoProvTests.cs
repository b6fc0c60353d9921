using System.Diagnostics;

namespace CYTEREN.Domain.Services.Tests;

public class AutoProvTests
{
    /// <summary>
    /// The example program finds the server through 004's auto-provisioning, against the stand-in responder, both in a
    /// network namespace of their own (stubs/AutoProvServer/netns.sh, as root like CI), so the multicast stays here.
    /// </summary>
    [Fact]
    public async Task ServerIsFoundBySipMulticastAndHttp()
    {
        var bin = AppContext.BaseDirectory;
        var start = new ProcessStartInfo("sh")
        {
            ArgumentList =
            {
                Path.Combine(bin, "netns.sh"), Path.Combine(bin, "AutoProvServer.dll"), "pbx.example",
                "dotnet", Path.Combine(bin, "DomainServices.dll"), "--detect-server"
            },
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        using var process = Process.Start(start)!;
        var output = process.StandardOutput.ReadToEndAsync();
        var errors = await process.StandardError.ReadToEndAsync();
        await process.WaitForExitAsync();

        Assert.True(process.ExitCode == 0, errors);
        Assert.Equal("Server found: pbx.example", (await output).Trim());
        // The stand-in heard the subscription from the namespace's link and handed out the settings file.
        Assert.Matches(@"Subscription of [0-9A-F]{12} from 10\.88\.0\.2:\d+\nSettings sent to [0-9A-F]{12}", errors);
    }
}
