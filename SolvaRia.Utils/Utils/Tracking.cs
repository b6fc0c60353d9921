using NLog;

namespace SolvaRia.Utils.Utils;

/// <summary>
/// Usage metrics (which feature was used, and how). No metrics server is configured, so each metric
/// is written to the log, where the program's log configuration decides whether it is kept.
/// </summary>
public static class Tracking
{
    private static readonly Logger Logger = LogManager.GetLogger("Tracking");

    public static void TrackMetrics(string metric, object? value = null)
    {
        Logger.Info(value == null ? $"Metric {metric}" : $"Metric {metric}: {value}");
    }
}
