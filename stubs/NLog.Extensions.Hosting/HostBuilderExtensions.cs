// Stand-in for NLog.Extensions.Hosting (not served here): UseNLog(), over the served NLog.Extensions.Logging.
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;

namespace NLog.Extensions.Hosting;

public static class HostBuilderExtensions
{
    /// <summary>Adds NLog, as the program configured it, to the host's loggers.</summary>
    public static IHostBuilder UseNLog(this IHostBuilder builder) =>
        builder.ConfigureLogging(logging => logging.AddNLog());
}
