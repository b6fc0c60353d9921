// Stand-in for WixSharp (not served here): the extension methods 005 calls. The path helpers take
// both '\' and '/' as separators, as paths on Windows do, wherever the build program runs.
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Deployment.WindowsInstaller;

namespace WixSharp
{
    public static class Extensions
    {
        /// <summary>True while the feature is being installed (its action state is local).</summary>
        public static Condition BeingInstall(this Feature feature)
        {
            return new Condition("&" + feature.Id + "=3");
        }

        public static string PathGetFileName(this string path)
        {
            return path.Substring(path.LastIndexOfAny(Separators) + 1);
        }

        public static string PathGetDirName(this string path)
        {
            int index = path.LastIndexOfAny(Separators);
            return index < 0 ? "" : path.Substring(0, index);
        }

        /// <summary>Equal, ignoring case.</summary>
        public static bool SameAs(this string text, string other)
        {
            return string.Equals(text, other, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The first element of that local name, in document order, or null.</summary>
        public static XElement FindFirst(this XDocument document, string name)
        {
            return document.Descendants().FirstOrDefault(e => e.Name.LocalName == name);
        }

        public static string Property(this Session session, string name)
        {
            return session[name];
        }

        internal static readonly char[] Separators = { '\\', '/' };
    }
}
