/*
 * Copies a NetSparkle AppCastItem into a subclass that also holds the server version range read
 * from the app cast XML. ParseServerVersion has to be called after construction to fill that
 * range; until then both strings are null.
 */
using System;
using System.Xml.Linq;
using NetSparkleUpdater;

namespace CYTEREN.Domain.Services.Update.Models
{
    public class UpdateItem : AppCastItem
    {
        /// <summary>
        /// Copies each listed property one by one; any property not listed here keeps its default
        /// value.
        /// </summary>
        internal UpdateItem(AppCastItem appCastItem)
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

        public string MinServerVersion { get; set; }

        public string MaxServerVersion { get; set; }

        /// <summary>
        /// A null item or a missing element yields an empty string, so after this call neither
        /// property is null.
        /// </summary>
        internal void ParseServerVersion(XElement? item)
        {
            MinServerVersion = item?.Element(XName.Get("minServerVersion"))?.Value ?? string.Empty;
            MaxServerVersion = item?.Element(XName.Get("maxServerVersion"))?.Value ?? string.Empty;
        }
    }
}
