/*
 * Startup class for the web host. It registers gRPC and maps GrpcUpdateService as its endpoint,
 * which is how clients reach the updater.
 */
using CYTEREN.Updater.Service.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace CYTEREN.Updater.Service;

public class WebHost(IConfiguration configuration)
{
    public IConfiguration Configuration { get; } = configuration;

    public void ConfigureServices(IServiceCollection services)
    {
        services.AddGrpc();
    }

    public void Configure(IApplicationBuilder builder, IWebHostEnvironment environment)
    {
        // Routing must be added before UseEndpoints so the mapped gRPC routes can be matched.
        builder.UseRouting();
        builder.UseEndpoints(e => { e.MapGrpcService<GrpcUpdateService>(); });
    }
}
