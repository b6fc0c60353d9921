// Stand-in for NetSparkleUpdater (not served here): the enums that 002 and 004 use.
namespace NetSparkleUpdater.Enums;

public enum UpdateStatus
{
    UpdateAvailable,
    UpdateNotAvailable,
    UserSkipped,
    CouldNotDetermine
}

public enum SecurityMode
{
    /// <summary>The appcast and the downloaded files must carry a valid signature.</summary>
    Strict,
    /// <summary>Only the downloaded files must carry a valid signature; the appcast is read as it is.</summary>
    OnlyVerifySoftwareDownloads
}
