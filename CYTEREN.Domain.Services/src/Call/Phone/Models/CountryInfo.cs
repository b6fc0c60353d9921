/*
 * Dialing data for one country: code, international and long-distance prefixes, name, language and
 * emergency numbers. Only code in the same assembly can create it.
 */
using System.Collections.Generic;

namespace CYTEREN.Domain.Services.Call.Phone.Models
{
    public class CountryInfo
    {
        internal CountryInfo(string countryCode, string internationalCallPrefix, string longDistanceCallPrefix,
            string countryName, string languageCode, HashSet<string> emergenyNumbers)
        {
            CountryCode = countryCode;

            InternationalCallPrefix = internationalCallPrefix;
            LongDistanceCallPrefix = longDistanceCallPrefix;
            // Concatenated once, e.g. prefix "00" and code "49" give "0049". It is not recomputed
            // later, and the get-only properties cannot change.
            CountryCodeWithPrefix = internationalCallPrefix + countryCode;
            CountryName = countryName;
            LanguageCode = languageCode;
            EmergencyNumbers = emergenyNumbers;
        }

        public string CountryCode { get; }

        public string InternationalCallPrefix { get; }
        public string LongDistanceCallPrefix { get; }
        public string CountryCodeWithPrefix { get; }

        [Annotations.Localization]
        public string CountryName { get; }
        public string LanguageCode { get; }
        /// <summary>
        /// The set passed in is stored as-is, so the caller and this instance share one set.
        /// </summary>
        public HashSet<string> EmergencyNumbers { get; }

        /// <summary>
        /// Formatting an instance as text yields its country name.
        /// </summary>
        public override string? ToString()
        {
            return CountryName;
        }
    }
}
