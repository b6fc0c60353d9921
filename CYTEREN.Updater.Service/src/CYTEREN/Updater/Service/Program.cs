/*
 * Runs the updater as a Windows service that hosts an HTTP/2 Kestrel server on a loopback address,
 * registers the two update services as singletons and starts a hosted service. Main configures
 * NLog first so that build or run failures are logged.
 */
using System.ServiceProcess;
using CYTEREN.Updater.Service.Services;
using CYTEREN.Updater.Service.Services.SelfUpdates;
using CYTEREN.Updater.Service.Services.Updates;
using SolvaRia.Utils.Utils;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using NLog;
using NLog.Extensions.Hosting;

namespace CYTEREN.Updater.Service;

public static class Program
{
    public static void Main(string[] args)
    {
        NLogConfigurator.Configure("CYTEREN GmbH", "CYTEREN.Updater.Service", false, 5);

        try
        {
            var builder = CreateHostBuilder(args);
            var host = builder.Build();
            // Run blocks until the host stops; any exception from building or running is logged
            // and Main returns.
            host.Run();
        }
        catch (Exception e)
        {
            NLogConfigurator.GetLogger4CurrentClass().Error(e);
        }
    }

    public static void Shutdown()
    {
        using var serviceController = new ServiceController("CYTEREN.Updater.Service");
        serviceController.Stop();
    }

    public static IHostBuilder CreateHostBuilder(string[] args)
    {
        return Host.CreateDefaultBuilder(args)
            .ConfigureWebHostDefaults(b =>
            {
                // Port 0 lets the OS pick a free loopback port at startup.
                b.ConfigureKestrel(o =>
                {
                    // Endpoints accept only HTTP/2, so clients must speak HTTP/2 over plain http.
                    o.ConfigureEndpointDefaults(d => { d.Protocols = HttpProtocols.Http2; });
                })
                .UseStartup<WebHost>()
                .UseUrls("http://127.0.0.1:0");
            })
            .ConfigureServices(b =>
            {
                b.AddSingleton<SelfUpdateService>();
                b.AddSingleton<UpdateService>();
                b.AddHostedService<HostedService>();
            })
            .UseNLog()
            .UseWindowsService(
                b =>
                {
                    // Matches the name Shutdown passes to ServiceController.
                    b.ServiceName = "CYTEREN.Updater.Service";
                });
    }
}
