// Stand-in for NetSparkleUpdater (not served here): the appcast parser that 002 and 004 derive from, and its filter's result.
using System.Globalization;
using System.Xml.Linq;
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater.AppCastHandlers;

/// <summary>Reads a sparkle RSS appcast into <see cref="Items"/>.</summary>
public class XMLAppCast
{
    public static readonly XNamespace SparkleNamespace = "http://www.andymatuschak.org/xml-namespaces/sparkle";

    private string? _installedVersion;

    public IAppCastFilter? AppCastFilter { get; set; }

    public List<AppCastItem> Items { get; } = [];

    /// <summary>
    /// Parses the appcast, lets <see cref="AppCastFilter"/> choose among its items and keeps those newer than the
    /// installed version, newest first.
    /// </summary>
    internal List<AppCastItem> GetAvailableUpdates(string appCast, Version installed)
    {
        _installedVersion = installed.ToString();
        ParseAppCast(appCast);

        var items = AppCastFilter?.GetFilteredAppCastItems(installed, Items).Items ?? Items;

        return items.Where(i => System.Version.TryParse(i.Version, out var version) && version > installed)
            .OrderByDescending(i => System.Version.Parse(i.Version))
            .ToList();
    }

    /// <summary>Fills <see cref="Items"/> with the appcast's items that have an enclosure.</summary>
    protected virtual void ParseAppCast(string appCast)
    {
        Items.Clear();

        var channel = XDocument.Parse(appCast).Root?.Element("channel");

        foreach (var item in channel?.Elements("item") ?? [])
        {
            var enclosure = item.Element("enclosure") ?? item.Element(SparkleNamespace + "enclosure");

            if (enclosure == null) continue;

            var releaseNotes = item.Element(SparkleNamespace + "releaseNotesLink");

            Items.Add(new AppCastItem
            {
                AppName = channel!.Element("title")?.Value,
                AppVersionInstalled = _installedVersion,
                Title = item.Element("title")?.Value,
                Description = item.Element("description")?.Value,
                PublicationDate = DateTime.TryParse(item.Element("pubDate")?.Value, CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out var date) ? date : DateTime.MinValue,
                ReleaseNotesLink = releaseNotes?.Value,
                ReleaseNotesSignature = releaseNotes?.Attribute(SparkleNamespace + "edSignature")?.Value,
                Version = enclosure.Attribute(SparkleNamespace + "version")?.Value ?? string.Empty,
                ShortVersion = enclosure.Attribute(SparkleNamespace + "shortVersionString")?.Value,
                DownloadLink = enclosure.Attribute("url")?.Value,
                DownloadSignature = enclosure.Attribute(SparkleNamespace + "edSignature")?.Value,
                UpdateSize = long.TryParse(enclosure.Attribute("length")?.Value, out var length) ? length : 0,
                MIMEType = enclosure.Attribute("type")?.Value,
                OperatingSystemString = enclosure.Attribute(SparkleNamespace + "os")?.Value,
                IsCriticalUpdate = item.Element(SparkleNamespace + "criticalUpdate") != null
            });
        }
    }
}

/// <summary>The items a filter lets through.</summary>
public class FilterResult(bool isWarning, List<AppCastItem> items)
{
    public bool IsWarning { get; } = isWarning;

    public List<AppCastItem> Items { get; } = items;
}
