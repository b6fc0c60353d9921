// Stand-in for NetSparkleUpdater (not served here): the interfaces that 002 and 004 implement or hand in.
using NetSparkleUpdater.AppCastHandlers;
using NetSparkleUpdater.Enums;

namespace NetSparkleUpdater.Interfaces;

/// <summary>Receives the updater's log messages.</summary>
public interface ILogger
{
    void PrintMessage(string message, params object[] arguments);
}

/// <summary>Chooses which of an appcast's items may be offered.</summary>
public interface IAppCastFilter
{
    FilterResult GetFilteredAppCastItems(Version installed, List<AppCastItem> items);
}

/// <summary>Checks the signatures of the appcast (strict mode only) and of downloaded files.</summary>
public interface ISignatureVerifier
{
    SecurityMode SecurityMode { get; }

    /// <summary>False when the signature is missing or does not fit; throws when it can't be read.</summary>
    bool VerifySignature(string? signature, byte[] data);

    /// <inheritdoc cref="VerifySignature"/>
    bool VerifySignatureOfFile(string? signature, string path);
}
