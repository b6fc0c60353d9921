/*
 * Numeric range of internal numbers with an optional prefix, the digit count excluding that
 * prefix, and whether the range is local or federated.
 */
namespace CYTEREN.Domain.Services.Call.Phone.Models
{
    internal class InternalNumberRange
    {
        internal InternalNumberRange(string prefix, uint rangeStart, uint rangeEnd, int digitsWithoutPrefix, bool isFederation)
        {
            Prefix = prefix;
            // A null or empty prefix both count as having no prefix.
            HasPrefix = !string.IsNullOrEmpty(prefix);

            RangeStart = rangeStart;
            RangeEnd = rangeEnd;
            DigitsWithoutPrefix = digitsWithoutPrefix;
            IsFederation = isFederation;
        }

        /// <summary>
        /// Same as the first constructor called with an empty prefix.
        /// </summary>
        internal InternalNumberRange(uint rangeStart, uint rangeEnd, int digitsWithoutPrefix, bool isFederation)
        {
            Prefix = string.Empty;
            HasPrefix = false;

            RangeStart = rangeStart;
            RangeEnd = rangeEnd;
            DigitsWithoutPrefix = digitsWithoutPrefix;
            IsFederation = isFederation;
        }

        private bool IsFederation { get; }

        /// <summary>
        /// Outside code sees only this negation, never the private federation flag.
        /// </summary>
        internal bool IsLocal
        {
            get { return !IsFederation; }
        }
        private bool HasPrefix { get; }

        internal uint RangeStart { get; }
        internal uint RangeEnd { get; }

        internal int DigitsWithoutPrefix { get; }

        internal string Prefix { get; }
    }
}
