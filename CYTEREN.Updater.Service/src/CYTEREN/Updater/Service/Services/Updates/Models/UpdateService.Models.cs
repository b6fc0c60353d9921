/*
 * Extends appcast parsing with a server-version range for each item and filters updates by that
 * range. UpdateHandler runs the library parser first. It then re-reads the raw XML to find each
 * item's minServerVersion and maxServerVersion elements and replaces the parsed items with
 * UpdateItem copies that carry both values. UpdateFilter is set as the handler's filter and keeps
 * only the items whose range contains the server version given at construction.
 */
using System.Xml.Linq;
using NetSparkleUpdater.AppCastHandlers;
using NetSparkleUpdater.Interfaces;

namespace CYTEREN.Updater.Service.Services.Updates.Models;

public class UpdateFilter : IAppCastFilter
{
    private readonly Version _serverVersion;

    internal UpdateFilter(Version serverVersion)
    {
        _serverVersion = serverVersion;
    }

    public FilterResult GetFilteredAppCastItems(Version installed, List<NetSparkleUpdater.AppCastItem> items)
    {
        var updateItems = new List<NetSparkleUpdater.AppCastItem>();

        foreach (var item in items)
        {
            // Items that are not UpdateItem are dropped, so an item that UpdateHandler did not
            // produce never passes.
            if (item is not UpdateItem updateItem) continue;

            if (IsServerVersionValid(updateItem.MinServerVersion, updateItem.MaxServerVersion))
                updateItems.Add(item);
        }

        return new FilterResult(isWarning: false, updateItems);
    }

    /// <summary>
    /// Both bounds are inclusive. With server 2.5, a range of 2.0 to 3.0 passes, while server 3.1
    /// fails that range. If Version cannot parse a bound, the item fails instead of throwing.
    /// </summary>
    private bool IsServerVersionValid(string minServerVersion, string maxServerVersion)
    {
        try
        {
            var minVersion = new Version(minServerVersion);
            var maxVersion = new Version(maxServerVersion);

            if (_serverVersion < minVersion) return false;

            if (_serverVersion > maxVersion) return false;
        }
        catch (Exception)
        {
            return false;
        }
        
        return true;
    }
}

public class UpdateHandler : XMLAppCast
{
    internal UpdateHandler(Version serverVersion)
    {
        AppCastFilter = new UpdateFilter(serverVersion);
    }

    protected override void ParseAppCast(string appCast)
    {
        base.ParseAppCast(appCast);

        var xDocument = XDocument.Parse(appCast);

        var updateItems = new List<UpdateItem>();

        foreach (var item in Items)
        {
            var updateItem = new UpdateItem(item);
            // Links the parsed item to its XML element by version string. If no element matches,
            // both bounds become empty.
            updateItem.ParseServerVersion(GetItem(xDocument, item.Version));

            // Items missing either bound are dropped here, before any filtering.
            if (!string.IsNullOrEmpty(updateItem.MinServerVersion) && !string.IsNullOrEmpty(updateItem.MaxServerVersion))
                updateItems.Add(updateItem);
        }

        // Replaces the list in place, so later filtering sees only UpdateItem instances.
        Items.Clear();
        Items.AddRange(updateItems);
    }

    private XElement? GetItem(XDocument xDocument, string version)
    {
        foreach (var result in xDocument.Descendants("item"))
        {
            // Accepts the enclosure with or without the Sparkle namespace, but the version
            // attribute must carry that namespace. The first item with an equal version wins.
            var enclosureElement = result.Element("enclosure") ?? result.Element(SparkleNamespace + "enclosure");
            var versionString = enclosureElement?.Attribute(SparkleNamespace + "version")?.Value ?? string.Empty;

            if (version != versionString) continue;

            return result;
        }

        return null;
    }
}

public class UpdateItem : NetSparkleUpdater.AppCastItem
{
    public string MinServerVersion { get; set; }
    public string MaxServerVersion { get; set; }

    /// <summary>
    /// Copies the listed properties from the library's parsed item. ParseServerVersion sets the
    /// server bounds afterwards.
    /// </summary>
    internal UpdateItem(NetSparkleUpdater.AppCastItem appCastItem)
    {
        AppVersionInstalled = appCastItem.AppVersionInstalled;
        AppName = appCastItem.AppName;
        UpdateSize = appCastItem.UpdateSize;
        IsCriticalUpdate = appCastItem.IsCriticalUpdate;
        OperatingSystemString = appCastItem.OperatingSystemString;
        MIMEType = appCastItem.MIMEType;
        Title = appCastItem.Title;
        ReleaseNotesSignature = appCastItem.ReleaseNotesSignature;
        ReleaseNotesLink = appCastItem.ReleaseNotesLink;
        Description = appCastItem.Description;
        Version = appCastItem.Version;
        ShortVersion = appCastItem.ShortVersion;
        DownloadLink = appCastItem.DownloadLink;
        DownloadSignature = appCastItem.DownloadSignature;
        PublicationDate = appCastItem.PublicationDate;
    }

    internal void ParseServerVersion(XElement? item)
    {
        MinServerVersion = item?.Element("minServerVersion")?.Value ?? string.Empty;
        MaxServerVersion = item?.Element("maxServerVersion")?.Value ?? string.Empty;
    }
}
