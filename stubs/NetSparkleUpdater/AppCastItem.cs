// Stand-in for NetSparkleUpdater (not served here): an appcast item and a check's result, as 002 and 004 read them.
using NetSparkleUpdater.Enums;

namespace NetSparkleUpdater;

/// <summary>One &lt;item&gt; of an appcast (sparkle RSS).</summary>
public class AppCastItem
{
    /// <summary>The channel's title.</summary>
    public string? AppName { get; set; }

    public string? AppVersionInstalled { get; set; }

    public string? Title { get; set; }

    public string? Description { get; set; }

    public DateTime PublicationDate { get; set; }

    public string? ReleaseNotesLink { get; set; }

    public string? ReleaseNotesSignature { get; set; }

    /// <summary>The enclosure's sparkle:version, compared with the installed version.</summary>
    public string Version { get; set; } = string.Empty;

    public string? ShortVersion { get; set; }

    /// <summary>The enclosure's url; a relative one is taken from the appcast's address.</summary>
    public string? DownloadLink { get; set; }

    /// <summary>The enclosure's sparkle:edSignature (Ed25519, base64) of the file.</summary>
    public string? DownloadSignature { get; set; }

    public long UpdateSize { get; set; }

    public string? MIMEType { get; set; }

    public string? OperatingSystemString { get; set; }

    public bool IsCriticalUpdate { get; set; }
}

public class UpdateInfo(UpdateStatus status, List<AppCastItem> updates)
{
    public UpdateStatus Status { get; } = status;

    /// <summary>The updates newer than the installed version, newest first.</summary>
    public List<AppCastItem> Updates { get; } = updates;
}
