/*
 * Converts text to and from XML entity form by chained replacements. "&" is escaped first and
 * unescaped last, so "&lt;" escapes to "&amp;lt;" and unescapes back unchanged.
 */
using System;

namespace SolvaRia.TspClient
{
    public static class StringExtensions
    {
        public static string EscapeString(this string input)
        {
            return input.Replace("&", "&amp;")
                .Replace("\"", "&quot;")
                .Replace(">", "&gt;")
                .Replace("<", "&lt;");
        }

        public static string UnEscapeString(this string input)
        {
            return input.Replace("&quot;", "\"")
                .Replace("&apos;", "'")
                .Replace("&gt;", ">")
                .Replace("&lt;", "<")
                .Replace("&amp;", "&");
        }
    }
}
