/*
 * Screens app cast items against the server version this client talks to, keeping only UpdateItem
 * entries whose declared minimum and maximum server versions enclose it. UpdateHandler creates it
 * with that server version and installs it as its app cast filter.
 */
using NetSparkleUpdater;
using NetSparkleUpdater.AppCastHandlers;
using NetSparkleUpdater.Interfaces;
using CYTEREN.Domain.Services.Update.Models;

namespace CYTEREN.Domain.Models.Various.Update;

public class UpdateFilter : IAppCastFilter
{
    private readonly Version _serverVersion;

    internal UpdateFilter(Version serverVersion) => _serverVersion = serverVersion;

    public FilterResult GetFilteredAppCastItems(Version installed,
                                                List<AppCastItem> items)
    {
        var filteredItems = new List<AppCastItem>();

        foreach (var item in items)
        {
            // Plain AppCastItem entries carry no server range, so they are dropped rather than
            // passed through.
            if (item is not UpdateItem updateItem) continue;

            if (IsServerVersionValid(updateItem.MinServerVersion,
                                     updateItem.MaxServerVersion))
                filteredItems.Add(item);
        }

        return new FilterResult(false,
                                filteredItems);
    }

    /// <summary>
    /// Both bounds are inclusive, and an unparseable or null bound makes Version throw, which
    /// counts as not valid. Version treats missing parts as lower, so a server version of 2.1.0
    /// fails a maximum of "2.1".
    /// </summary>
    private bool IsServerVersionValid(string minServerVersion,
                                      string maxServerVersion)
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
