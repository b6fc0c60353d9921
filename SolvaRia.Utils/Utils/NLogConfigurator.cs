using System.Diagnostics;
using System.Runtime.CompilerServices;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace SolvaRia.Utils.Utils;

/// <summary>
/// Sets up NLog for a program and hands out loggers named after the class that asks for them.
/// </summary>
public static class NLogConfigurator
{
    private const string Layout = "${longdate} ${level:uppercase=true:padding=-5} [${threadid}] ${logger}${when:when='${event-properties:AgentName}'!='':inner= (${event-properties:AgentName})}: ${message}${onexception:inner= ${exception:format=tostring}}";

    /// <summary>
    /// Logs to {CommonApplicationData}/{company}/{application}/Logs/{application}.log, one archive a day,
    /// keeping <paramref name="maxArchiveFiles"/> of them; Debug and above when
    /// <paramref name="isDebugEnabled"/>, else Info and above.
    /// </summary>
    public static void Configure(string company, string application, bool isDebugEnabled, int maxArchiveFiles)
    {
        var logDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), company, application, "Logs");
        var fileTarget = new FileTarget("file")
        {
            FileName = Path.Combine(logDirectory, application + ".log"),
            Layout = Layout,
            ArchiveEvery = FileArchivePeriod.Day,
            MaxArchiveFiles = maxArchiveFiles,
            KeepFileOpen = false
        };

        var configuration = new LoggingConfiguration();
        configuration.AddRule(isDebugEnabled ? LogLevel.Debug : LogLevel.Info, LogLevel.Fatal, fileTarget);
        LogManager.Configuration = configuration;
    }

    /// <summary>Logger of the calling class.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Logger GetLogger4CurrentClass() => GetLogger(CallingType(), null);

    /// <summary>Logger of the calling class whose events carry the agent's name (several agents may run in one process).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Logger GetLogger4CurrentClass(string? agentName) => GetLogger(CallingType(), agentName);

    /// <summary>
    /// Logger named after <paramref name="type"/>, or after the calling class when it is null. Generic so that a
    /// plain <c>null</c> argument binds to the agent-name overload instead of being ambiguous.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Logger GetLogger4CurrentClass<TType>(TType? type) where TType : Type => GetLogger(type ?? CallingType(), null);

    private static Logger GetLogger(Type? type, string? agentName)
    {
        var logger = LogManager.GetLogger(type?.FullName ?? "Default");
        return string.IsNullOrEmpty(agentName) ? logger : logger.WithProperty("AgentName", agentName);
    }

    // Frame 0 is this method, frame 1 the public overload, frame 2 its caller.
    private static Type? CallingType()
    {
        var type = new StackFrame(2, false).GetMethod()?.DeclaringType;
        // Lambdas, iterators and async methods live in compiler-made nested classes.
        while (type?.DeclaringType != null && type.IsDefined(typeof(CompilerGeneratedAttribute), false))
        {
            type = type.DeclaringType;
        }
        return type;
    }
}
