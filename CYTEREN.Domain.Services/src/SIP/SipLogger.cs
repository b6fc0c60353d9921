using NLog;
using SolvaRia.Utils.Utils;

namespace CYTEREN.Domain.Services.SIP;

/// <summary>
/// Receives the SIP stack's log lines (PJSIP levels 0 fatal, 1 error, 2 warning, 3 info, 4 debug, 5 and
/// above trace) and writes them to NLog.
/// </summary>
public class SipLogger : SipLoggerBase
{
    private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

    public override void Log(int level, string data, int len)
    {
        var logLevel = level switch
        {
            <= 0 => LogLevel.Fatal,
            1 => LogLevel.Error,
            2 => LogLevel.Warn,
            3 => LogLevel.Info,
            4 => LogLevel.Debug,
            _ => LogLevel.Trace
        };

        Logger.Log(logLevel, data.TrimEnd());
    }
}
