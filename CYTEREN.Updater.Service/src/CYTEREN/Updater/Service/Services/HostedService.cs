/*
 * Runs in the background and, at startup, deletes leftover installer files from the temp folder.
 * It then writes the web server's listening port to the registry and idles until the host stops.
 * On a normal stop it resets the registry value to 0. An unexpected exception is logged and ends
 * the process with exit code 1.
 */
using CYTEREN.Updater.Service.Utils;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace CYTEREN.Updater.Service.Services;

public class HostedService : BackgroundService
{
    private readonly ILogger<HostedService> _logger;
    private readonly IServer _server;

    public HostedService(ILogger<HostedService> logger, IServer server)
    {
        _logger = logger;
        _server = server;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        try
        {
            TryRemoveOldSetupFiles();

            if (TryGetWebPort(_server, out var webPort))
                WriteWebPortToRegistry(webPort);

            // When a stop is requested, Delay throws TaskCanceledException. The first catch
            // handles it, and execution then reaches the reset below.
            while (!stoppingToken.IsCancellationRequested)
            {
                await Task.Delay(1000, stoppingToken);
            }
        }
        catch (TaskCanceledException)
        {
            _logger.LogInformation("Cancellation requested");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "{Message}", e.Message);

            // The process exits before the registry reset, so the last port written stays in
            // place.
            Environment.Exit(1);
        }

        WriteWebPortToRegistry(0);
    }

    private void TryRemoveOldSetupFiles()
    {
        try
        {
            // Matches, case-sensitively, names that start with the fixed prefix and end in exe,
            // msi or bat.
            const string pattern = @"^CYTEREN_(?:.*)(?:exe|msi|bat)$";

            var tmpPath = Path.GetTempPath();
            var files = Directory.GetFiles(tmpPath);

            _logger.LogInformation("TempPath {TmpPath}", tmpPath);

            foreach (var filePath in files)
            {
                var fileName = Path.GetFileName(filePath);

                if (!System.Text.RegularExpressions.Regex.IsMatch(fileName, pattern))
                    continue;

                // Each delete has its own try, so one locked file does not stop the rest. The
                // outer catch covers a failure to list the folder.
                try
                {
                    _logger.LogInformation("Remove file {TmpFilePath}", filePath);

                    File.Delete(filePath);
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception, "{Message}", exception.Message);
                }
            }
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "{Message}", exception.Message);
        }
    }

    private static bool TryGetWebPort(IServer server, out int webPort)
    {
        // With no bound addresses, First throws, and the outer catch in ExecuteAsync ends the
        // process.
        var serverAddressesFeature = server.Features.Get<IServerAddressesFeature>()!;
        var addresses = serverAddressesFeature.Addresses;

        var address = addresses.First();
        var addressSplit = address.Split(':');
        var port = addressSplit[2];

        return int.TryParse(port, out webPort);
    }

    private static void WriteWebPortToRegistry(int webPort)
    {
        RegistryUtils.WriteToRegistry("WebPort", webPort);
    }
}
