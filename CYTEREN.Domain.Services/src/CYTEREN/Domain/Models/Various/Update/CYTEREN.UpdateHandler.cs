/*
 * Extends the XML app cast parser so that each item also reads a server version range from its XML
 * element, and only items with both bounds survive parsing. The base parser runs first and fills
 * Items. This class then re-reads the same XML, finds each item's element by version, and replaces
 * Items with the enriched UpdateItem copies.
 */
using System.Xml.Linq;
using NetSparkleUpdater;
using NetSparkleUpdater.AppCastHandlers;
using CYTEREN.Domain.Services.Update.Models;

namespace CYTEREN.Domain.Models.Various.Update;

public class UpdateHandler : XMLAppCast
{
    /// <summary>
    /// Filtering against serverVersion happens later in UpdateFilter, on the items this parser
    /// keeps.
    /// </summary>
    internal UpdateHandler(Version serverVersion) => AppCastFilter = new UpdateFilter(serverVersion);

    protected override void ParseAppCast(string appCast)
    {
        base.ParseAppCast(appCast);

        var xDocument = XDocument.Parse(appCast);
        var updateItems = new List<UpdateItem>();

        foreach (var appCastItem in Items)
        {
            var updateItem = new UpdateItem(appCastItem);
            // A version with no matching element passes null here.
            updateItem.ParseServerVersion(GetItem(xDocument,
                                                  appCastItem.Version));

            // Items missing either bound are discarded, so the filter only ever sees complete
            // ranges.
            if (!string.IsNullOrEmpty(updateItem.MinServerVersion) &&
                !string.IsNullOrEmpty(updateItem.MaxServerVersion))
                updateItems.Add(updateItem);
        }

        Items.Clear();
        Items.AddRange(updateItems);
    }

    /// <summary>
    /// Matches on the sparkle version attribute of the enclosure, whether or not the enclosure
    /// element itself is namespaced. The first item with that version wins, and null means none
    /// matched.
    /// </summary>
    private XElement GetItem(XDocument xDocument,
                             string version)
    {
        foreach (var item in xDocument.Descendants("item"))
        {
            var enclosure = item.Element("enclosure") ??
                            item.Element(SparkleNamespace + "enclosure");
            var itemVersion = enclosure?
                                  .Attribute(SparkleNamespace + "version")
                                  ?.Value ??
                              string.Empty;

            if (version == itemVersion) return item;
        }

        return null;
    }
}
