/*
 * Classifies phone number strings from users and call sources, and rewrites them into dialable,
 * canonical (+country), international, national or local forms. Most public methods first call the
 * private parser. It strips line-selection and private-call prefixes, call-link schemes and stray
 * characters, then decides the format from the configured country code, area code, public access
 * prefix, service numbers and internal number ranges. The caller then builds its output from that
 * format and the cleaned digits. Configuration arrives through subscriptions: a global line config
 * replaces prefix, service numbers and ranges, and a user connection can switch country and area
 * code to the user's external number. A static country table, built on first construction,
 * supplies dialing prefixes and emergency numbers for all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using NLog;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Call.Phone.Models;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.Me.Models;
using CYTEREN.Domain.Services.System;
using CYTEREN.Domain.Services.System.Models;
using CYTEREN.Utils;

namespace CYTEREN.Domain.Services.Call.Phone;

/// <summary>
/// Holds per-instance dialing configuration. The country table and the emergency-number set are
/// static, so they are shared with every other instance.
/// </summary>
public class PhoneNumberConverterService : IPhoneNumberConverterService
{
    /// <summary>
    /// Matches any single non-digit character. It is used to tell plain digit strings apart from
    /// patterns, DTMF strings and other input.
    /// </summary>
    private static readonly Regex NotDigitsRegex = new(@"[^\d]");
    private static readonly Regex NotReasonablePhoneNumberCharsRegex = new(@"[^\+\d\*\#\(\)\-\s]");
    private static readonly Regex DigitsRegex = new(@"\d");
    /// <summary>
    /// Matches every character except '+', digits, '*' and '#'. RemoveNonPhoneNumberChars deletes
    /// these, so brackets, spaces and dashes all disappear.
    /// </summary>
    private static readonly Regex NotDtmfBracketsPlusRegex = new(@"[^\+\d\*\#]");
    /// <summary>
    /// Whole-string match for 'a' or 'e' followed by at least four digits, e.g. "e1234". The parser
    /// lowercases input first, so "E1234" also matches.
    /// </summary>
    private static readonly Regex FunctionKeyId = new(@"^[ae]\d{4,}\z");
    /// <summary>
    /// Whole-string match for strings made of digits, '*' and '#' that contain at least one '*' or
    /// '#'. After that character, 'a', 'e' and commas may also appear. For example "*21#" matches,
    /// while "12345" and "+49..." do not.
    /// </summary>
    private static readonly Regex AsteriskCode = new(@"^[0-9\*\#]*[\*\#][ae0-9\*\#,]*\z");
    /// <summary>
    /// Four characters: two asterisks, one digit and an asterisk, e.g. "**1*".
    /// </summary>
    private static readonly Regex LineSelectionPrefix = new(@"^\*\*[\d]\*");
    private static readonly Regex PrivateCallPrefix = new(@"^\*2");
    /// <summary>
    /// Not anchored, so a match anywhere counts. The number group stops at the first non-digit,
    /// e.g. "sip:+4930123@host" yields "+4930123".
    /// </summary>
    private static readonly Regex PhoneCallLink = new(@"(?<protocol>sip|tel|call|callto|phone)\:(?<number>\+?\d+)");
    /// <summary>
    /// A leading country code from the listed set directly followed by a zero.
    /// CleanCountryCodeWithObsoleteTrailingZero drops that zero, e.g. "490301234" becomes
    /// "49301234".
    /// </summary>
    private static readonly Regex CanonicalObsoleteTrailingZeroRegex = new(@"^(31|32|33|41|43|44|46|49)0");

    /// <summary>
    /// Filled once by InitializeCountryInfos. It is only consulted in the default zone branch of
    /// AddCountryInfo, where membership selects an empty long distance prefix instead of "0".
    /// </summary>
    private static readonly HashSet<string> CountriesWithoutLongDistancePrefix = new();

    private readonly IOneHubSystemService _oneHubSystemService;
    private readonly IOneHubMeService _oneHubMeService;
    private readonly Logger _logger;

    /// <summary>
    /// Prefix that numbers from some sources carry in front of the external part, per
    /// ExternalNumberContainsPublicAccessPrefix. The parser strips it, and
    /// StripOwnCountryCodeIfConfigured puts it back.
    /// </summary>
    private string _publicAccessPrefix;

    /// <summary>
    /// Cache of InternationalCallPrefix + CountryCode, e.g. "0049" for country "49". Only the
    /// CountryCode setter rebuilds it.
    /// </summary>
    private string _internationalCallPrefixWithCountryCode;
    /// <summary>
    /// Cache of public access prefix + the value above, e.g. "00049" when the prefix is "0". Both
    /// the CountryCode and PublicAccessPrefix setters rebuild it.
    /// </summary>
    private string _internationalCallPrefixWithCountryCodeAndPublicAccessPrefix;

    private string _countryCode;
    /// <summary>
    /// Country and area code from the latest global line config. They are kept even while the
    /// user's codes are in use, so a later fallback can restore them.
    /// </summary>
    private string _globalCountryCode;
    private string _globalAreaCode;
    /// <summary>
    /// True only while the user's external number supplied a non-empty country code.
    /// ApplyCountryAndAreaCode then uses the user's codes instead of the global ones.
    /// </summary>
    private bool _preferUserPhoneNumberConfig;
    private string _userCountryCode;
    private string _userAreaCode;

    #region ServiceNumbers

    /// <summary>
    /// Pure-digit service numbers, matched exactly. Entries with any other character go into the
    /// regex list below.
    /// </summary>
    private HashSet<string> _serviceNumbersSet;
    /// <summary>
    /// Patterns built from configured entries that contain non-digits. A number counts as a service
    /// number when a pattern's first match covers the whole string.
    /// </summary>
    private List<Regex> _serviceNumbersRegExList;

    #endregion

    #region CountryInfo

    /// <summary>
    /// Keyed by numeric country code. Codes shared by several entries map to the last one added,
    /// while _countryInfos keeps every entry.
    /// </summary>
    private static Dictionary<string, CountryInfo> _countryInfosByCountryCode;
    private static List<CountryInfo> _countryInfos;

    private static List<string> _supportedCountryCodes;

    /// <summary>
    /// Starts as a small built-in set. Each CountryCode assignment that finds its code in the table
    /// replaces it, and because it is static, that change applies to all instances.
    /// </summary>
    private static HashSet<string> _defaultEmergencyNumbers;

    #endregion

    #region InternalNumberRange

    /// <summary>
    /// Ranges without a prefix, compared against the whole number. The digit count must not exceed
    /// the range's DigitsWithoutPrefix.
    /// </summary>
    private List<InternalNumberRange> _internalNumberRangesNoPrefix;
    /// <summary>
    /// Ranges grouped by prefix. IsInternalNumber compares them against the number with the prefix
    /// removed.
    /// </summary>
    private MultiValueDictionary<string, InternalNumberRange> _prefix2InternalNumberRangesDictionary;
    /// <summary>
    /// Distinct prefixes in insertion order. IsInternalNumber tries them in this order, and the
    /// first range that matches wins.
    /// </summary>
    private List<string> _internalNumberRangePrefixes;
    /// <summary>
    /// Length of the longest known internal number, prefix included. Longer inputs are rejected
    /// before any range is checked, and the value 0 rejects every non-empty input.
    /// </summary>
    private int _maxInternalNumberLengthIncludingPrefix;

    #endregion

    public PhoneNumberConverterService(bool hideOwnCountryCode, IOneHubSystemService oneHubSystemService = null,
        IOneHubMeService oneHubMeService = null, string agentName = null)
    {
        _logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass(agentName);
        // When no service is passed in, it is looked up in Splat's current locator. If the result
        // is still null, Initialize skips the matching subscription.
        _oneHubSystemService = oneHubSystemService ?? Splat.DependencyResolverMixins.GetService<IOneHubSystemService>(Splat.Locator.Current);
        _oneHubMeService = oneHubMeService ?? Splat.DependencyResolverMixins.GetService<IOneHubMeService>(Splat.Locator.Current);
        // With these defaults, the public access prefix and area code are empty and country "49"
        // gives international prefix "00" and long distance prefix "0".
        Initialize("", "", "49", hideOwnCountryCode);
    }

    public PhoneNumberConverterService(string publicAccessPrefix, string areaCode, string countryCode,
        bool hideOwnCountryCode, IOneHubSystemService oneHubSystemService = null,
        IOneHubMeService oneHubMeService = null, string agentName = null)
    {
        _logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass(agentName);
        _oneHubSystemService = oneHubSystemService ?? Splat.DependencyResolverMixins.GetService<IOneHubSystemService>(Splat.Locator.Current);
        _oneHubMeService = oneHubMeService ?? Splat.DependencyResolverMixins.GetService<IOneHubMeService>(Splat.Locator.Current);
        Initialize(publicAccessPrefix, areaCode, countryCode, hideOwnCountryCode);
    }

    private void Initialize(string publicAccessPrefix, string areaCode, string countryCode, bool hideOwnCountryCode)
    {
        // Must run before CountryCode is assigned, because the setter looks the code up in the
        // static table.
        InitializeCountryInfos();

        _serviceNumbersSet = new HashSet<string>();
        _serviceNumbersRegExList = new List<Regex>();
        _internalNumberRangesNoPrefix = new List<InternalNumberRange>();
        _prefix2InternalNumberRangesDictionary = new MultiValueDictionary<string, InternalNumberRange>();
        _internalNumberRangePrefixes = new List<string>();

        // Written to the field rather than through the property. The CountryCode setter two lines
        // later reads this field, so it must be set first for the combined prefix cache to include
        // it.
        _publicAccessPrefix = publicAccessPrefix;
        AreaCode = areaCode;
        CountryCode = countryCode;
        HideOwnCountryCode = hideOwnCountryCode;

        if (_oneHubSystemService != null)
        {
            // Each emitted config runs HandleGlobalLineConfigChanged. It replaces codes, prefix,
            // service numbers and internal ranges together.
            _oneHubSystemService.GlobalLineConfigChanged.Subscribe(HandleGlobalLineConfigChanged);
        }

        if (_oneHubMeService == null) return;

        // Each connection state change goes to OnOneHubMeServiceConnected. Only the transition to
        // connected triggers work.
        _oneHubMeService.IsConnectedChanged.Subscribe(OnOneHubMeServiceConnected);
    }

    /// <summary>
    /// The order matters. Country and area code come first, so that the PublicAccessPrefix setter
    /// combines the new prefix with the already refreshed international-plus-country cache.
    /// </summary>
    private void HandleGlobalLineConfigChanged(OneHubGlobalLineConfig globalLineConfig)
    {
        _globalCountryCode = globalLineConfig.CountryCode;
        _globalAreaCode = globalLineConfig.AreaCode;
        // If the user's external number is preferred, the global codes just stored are not applied
        // now. They are still kept for a later fallback.
        ApplyCountryAndAreaCode();

        PublicAccessPrefix = globalLineConfig.PublicAccessPrefix;
        SetServiceNumbers(globalLineConfig.ServiceNumbers);
        // Clearing first means the ranges afterwards are exactly those of this config. The maximum
        // internal number length is also recomputed from scratch by the following adds.
        ClearInternalNumberRanges();
        foreach (OneHubNumberRange oneHubNumberRange in globalLineConfig.NumberRanges)
        {
            // Each range goes through the public AddInternalNumberRange. Invalid ranges are
            // silently skipped, and non-federation ranges with a prefix are also registered
            // without the prefix.
            AddInternalNumberRange(oneHubNumberRange.Prefix, oneHubNumberRange.FirstNumber, oneHubNumberRange.LastNumber,
                oneHubNumberRange.IsFederation);
        }
    }

    /// <summary>
    /// Declared async void, so exceptions cannot reach the event source. The catch block logs them
    /// instead. A disconnect leaves the current codes unchanged.
    /// </summary>
    private async void OnOneHubMeServiceConnected(bool isConnected)
    {
        if (!isConnected) return;

        try
        {
            var phoneNumberConfig =
                await _oneHubMeService.GetPhoneNumbersConfigAsync();
            OneHubPhoneNumber externalOneHubPhoneNumber = phoneNumberConfig?.ExternalPhoneNumber;
            // No external number, or one without an Id, means there are no user codes. The service
            // falls back to the global codes only if user codes are currently in effect; otherwise
            // nothing changes.
            if (externalOneHubPhoneNumber?.Id == null)
            {
                if (!_preferUserPhoneNumberConfig)
                    return;

                _preferUserPhoneNumberConfig = false;
                ApplyCountryAndAreaCode();
                return;
            }

            _userCountryCode = externalOneHubPhoneNumber.CountryCode;
            _userAreaCode = externalOneHubPhoneNumber.NationalDestinationCode;
            // An area code alone does not switch sources. Without a country code the global codes
            // stay in use, even though the user area code is stored.
            _preferUserPhoneNumberConfig = !string.IsNullOrEmpty(_userCountryCode);
            ApplyCountryAndAreaCode();
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    /// <summary>
    /// Chooses between the user's and the global country and area code. It applies them through the
    /// property setters, so prefixes and emergency numbers follow the new country.
    /// </summary>
    private void ApplyCountryAndAreaCode()
    {
        string newCountryCode;
        string newAreaCode;
        if (_preferUserPhoneNumberConfig)
        {
            newCountryCode = _userCountryCode;
            newAreaCode = _userAreaCode;
            _logger.Info($"Use country code {newCountryCode} and area code {newAreaCode} from primary external number.");
        }
        else
        {
            newCountryCode = _globalCountryCode;
            newAreaCode = _globalAreaCode;
            _logger.Info($"Use country code {newCountryCode} and area code {newAreaCode} from global line configuration.");
        }

        // The CountryCode setter runs here. It refreshes InternationalCallPrefix,
        // LongDistanceCallPrefix, the emergency set and both cached prefix strings.
        CountryCode = newCountryCode;
        AreaCode = newAreaCode;
    }

    #region Public properties, Getter and Setter

    public string PublicAccessPrefix
    {
        get => _publicAccessPrefix;
        set
        {
            _publicAccessPrefix = value;
            // For example, prefix "0" and cached "0049" give "00049".
            // StripOwnCountryCodeIfConfigured matches against this string for sources that carry
            // the prefix.
            _internationalCallPrefixWithCountryCodeAndPublicAccessPrefix = _publicAccessPrefix + _internationalCallPrefixWithCountryCode;
        }
    }

    public string AreaCode { get; set; }

    /// <summary>
    /// Overwritten by every CountryCode assignment that finds its code in the table. Setting it
    /// directly does not rebuild the cached combined prefixes.
    /// </summary>
    public string InternationalCallPrefix { get; set; }

    /// <summary>
    /// Can be empty (zone 1, 6 and 9 countries and the listed exceptions) or null (never set).
    /// String concatenation treats null as empty, and the parser checks it with null-safe length.
    /// </summary>
    public string LongDistanceCallPrefix { get; set; }

    /// <summary>
    /// Only StripOwnCountryCodeIfConfigured reads this flag. The other conversions ignore it.
    /// </summary>
    public bool HideOwnCountryCode { get; set; }

    public string CountryCode
    {
        get => _countryCode;
        set
        {
            // True when no country was set before. The informational log is then skipped, which
            // keeps the constructor's first assignment quiet.
            bool isInitialization = string.IsNullOrEmpty(_countryCode);
            // Null is stored as an empty string, so the lookup below and later StartsWith checks
            // never receive null.
            _countryCode = value ?? string.Empty;

            _countryInfosByCountryCode.TryGetValue(_countryCode, out var countryInfo);
            if (countryInfo != null)
            {
                InternationalCallPrefix = countryInfo.InternationalCallPrefix;
                LongDistanceCallPrefix = countryInfo.LongDistanceCallPrefix;
                // Replaces the static set, so IsEmergencyNumber on every instance now uses this
                // country's numbers.
                _defaultEmergencyNumbers = countryInfo.EmergencyNumbers;
                if (!isInitialization)
                {
                    _logger.Info($"Country code: {_countryCode}. " +
                                 $"International call prefix: {InternationalCallPrefix}. " +
                                 $"Long distance call prefix: {LongDistanceCallPrefix}.");
                }
            }
            else
            {
                // For unknown codes only the international prefix is reset to "00".
                // LongDistanceCallPrefix and the emergency set keep the values of the previous
                // country, or null and the built-in defaults if no country was set before.
                InternationalCallPrefix = "00";
                _logger.Warn($"Fallback: Country code: {_countryCode}. " +
                             $"International call prefix: {InternationalCallPrefix}. " +
                             $"Long distance call prefix: {LongDistanceCallPrefix}.");
            }

            // For example, country "49" with international prefix "00" gives "0049", and with
            // public access prefix "0" the combined value is "00049".
            _internationalCallPrefixWithCountryCode = InternationalCallPrefix + _countryCode;
            _internationalCallPrefixWithCountryCodeAndPublicAccessPrefix =
                _publicAccessPrefix + _internationalCallPrefixWithCountryCode;
        }
    }

    /// <summary>
    /// Builds fresh collections and swaps them in only after the loop. If any entry is not a valid
    /// regex, the constructor throws and the previous service numbers stay in place.
    /// </summary>
    public void SetServiceNumbers(List<string> serviceNumbers)
    {
        var serviceNumberSet = new HashSet<string>();
        var serviceNumberRegExList = new List<Regex>();

        foreach (string serviceNumber in serviceNumbers)
        {
            // Any non-digit character makes the entry a regex pattern, e.g. "\*9\d". Special regex
            // characters in it are therefore interpreted, not matched literally.
            if (NotDigitsRegex.IsMatch(serviceNumber))
            {
                serviceNumberRegExList.Add(new Regex(serviceNumber));
                continue;
            }
            serviceNumberSet.Add(serviceNumber);
        }

        _serviceNumbersRegExList = serviceNumberRegExList;
        _serviceNumbersSet = serviceNumberSet;
    }

    public bool IsServiceNumber(string number)
    {
        // Emergency numbers are checked first, then exact entries, then patterns. A pattern only
        // counts if its first match is as long as the input, which means it spans the whole
        // string. For example, a pattern for "*98" matches "*98" (length 3 = 3) but not "*9812345"
        // (3 ≠ 8).
        return IsEmergencyNumber(number) ||
               _serviceNumbersSet.Contains(number) ||
               _serviceNumbersRegExList.Select(
                       serviceNumberRegEx => serviceNumberRegEx.Match(number))
                   .Any(match => match.Length == number.Length);
    }

    private static bool IsFunctionKeyId(string number)
    {
        return FunctionKeyId.IsMatch(number);
    }

    private static bool IsAsteriskCode(string number)
    {
        return AsteriskCode.IsMatch(number);
    }

    /// <summary>
    /// Peels prefixes off the front repeatedly and appends them to prefixes in order. For example,
    /// "**1**2030" first loses "**1*" and then "*2", leaving number "030" and prefixes "**1**2".
    /// </summary>
    private static void RemoveLineSelectionAndPrivateCallPrefixes(ref string number, out string prefixes)
    {
        prefixes = string.Empty;
        while (true)
        {
            if (LineSelectionPrefix.IsMatch(number))
            {
                // A line selection prefix is always four characters, as fixed by
                // LineSelectionPrefix.
                prefixes += number.Substring(0, 4);
                number = number.Substring(4);
            }
            else if (PrivateCallPrefix.IsMatch(number))
            {
                prefixes += number.Substring(0, 2);
                number = number.Substring(2);
            }
            else
            {
                break;
            }
        }
    }

    private static bool IsPhoneCallLink(string number)
    {
        return PhoneCallLink.IsMatch(number);
    }

    private static string CleanPhoneCallLink(string number)
    {
        Match match = PhoneCallLink.Match(number);
        if (match.Success)
        {
            // Returns only the captured digits with an optional '+'. Anything before the scheme
            // and after the digits is dropped.
            return match.Groups["number"].Value;
        }

        return number;
    }

    private static string RemoveNonPhoneNumberChars(string number)
    {
        // For example, "+49 (30) 123-4" becomes "+49301234".
        return NotDtmfBracketsPlusRegex.Replace(number, string.Empty);
    }

    public static bool IsEmergencyNumber(string number)
    {
        // Exact string match against the static set of the most recently applied known country, or
        // against the built-in defaults before that.
        return _defaultEmergencyNumbers.Contains(number);
    }

    /// <summary>
    /// Drops everything before the first '+' and then turns a leading "+00" into "+". For example,
    /// "0+0049301" becomes "+0049301" and then "+49301". Strings without '+' are left unchanged.
    /// </summary>
    public static void CleanBadCanonicalPrefix(ref string phoneNumber)
    {
        int plusIndex = phoneNumber.IndexOf('+');
        if (plusIndex == -1)
        {
            return;
        }

        if (plusIndex != 0)
        {
            phoneNumber = phoneNumber.Substring(plusIndex);
        }

        if (phoneNumber.StartsWith("+00"))
        {
            // Removes the two zeros at index 1 and 2, right after the plus sign. Only one "00" is
            // removed.
            phoneNumber = phoneNumber.Remove(1, 2);
        }
    }

    public static void CleanCountryCodeWithObsoleteTrailingZero(ref string phoneNumber)
    {
        // Fix country codes that have an obsolete trailing zero
        if (CanonicalObsoleteTrailingZeroRegex.IsMatch(phoneNumber))
        {
            // "$1" keeps the captured country code and drops the zero after it, e.g. "330145"
            // becomes "33145".
            phoneNumber = CanonicalObsoleteTrailingZeroRegex.Replace(phoneNumber, "$1");
        }
    }

    /// <summary>
    /// Clears all internal number ranges for this client
    /// </summary>
    public void ClearInternalNumberRanges()
    {
        _internalNumberRangesNoPrefix.Clear();
        _prefix2InternalNumberRangesDictionary.Clear();
        _internalNumberRangePrefixes.Clear();
        // With the maximum back at 0, IsInternalNumber rejects every non-empty number until ranges
        // are added again.
        _maxInternalNumberLengthIncludingPrefix = 0;
    }

    /// <summary>
    /// Adds internal numbers that are valid for this client.
    /// Each phone (with or without a prefix) can be called via an account on a certain server.
    /// </summary>
    public void AddInternalNumberRange(string prefix, uint firstNumber, uint lastNumber, bool isFederation)
    {
        // The values are unsigned, so this only rejects zero bounds.
        if (firstNumber <= 0 || lastNumber <= 0)
        {
            return;
        }

        // Rejects a first number with more digits than the last, e.g. 1000 to 999.
        if (firstNumber.ToString().Length > lastNumber.ToString().Length)
        {
            return;
        }

        if (firstNumber.ToString()[0] == '0' || lastNumber.ToString()[0] == '0')
        {
            return;
        }

        // The digit count comes from the last number. For example, range 100 to 2999 allows
        // unprefixed numbers of up to four digits.
        AddInternalNumberRange(prefix, firstNumber, lastNumber, lastNumber.ToString().Length, isFederation);
        // A non-federation range with a prefix is also registered without it, so the bare
        // extension is recognized as well. For example, prefix "8" with 100 to 299 makes both
        // "8150" and "150" internal.
        if (!isFederation && !string.IsNullOrEmpty(prefix))
        {
            AddInternalNumberRange(string.Empty, firstNumber, lastNumber, lastNumber.ToString().Length, false);
        }
    }

    private void AddInternalNumberRange(string prefix, uint rangeStart, uint rangeEnd, int countDigits, bool isFederation)
    {
        // Chooses the constructor by whether a prefix is present. A null or empty prefix therefore
        // ends up in the unprefixed list.
        AddInternalNumberRange(!string.IsNullOrEmpty(prefix)
            ? new InternalNumberRange(prefix, rangeStart, rangeEnd, countDigits, isFederation)
            : new InternalNumberRange(rangeStart, rangeEnd, countDigits, isFederation));
    }

    private void AddInternalNumberRange(InternalNumberRange numberRange)
    {
        if (!string.IsNullOrEmpty(numberRange.Prefix))
        {
            _prefix2InternalNumberRangesDictionary.Add(numberRange.Prefix, numberRange);
            if (!_internalNumberRangePrefixes.Contains(numberRange.Prefix))
            {
                _internalNumberRangePrefixes.Add(numberRange.Prefix);
            }

            // Keeps the maximum length across all ranges. For example, prefix "8" with three-digit
            // ranges gives 4, so "81500" is rejected by length alone.
            if (numberRange.DigitsWithoutPrefix + numberRange.Prefix.Length >
                _maxInternalNumberLengthIncludingPrefix)
            {
                _maxInternalNumberLengthIncludingPrefix = numberRange.DigitsWithoutPrefix +
                                                          numberRange.Prefix.Length;
            }
        }
        else
        {
            _internalNumberRangesNoPrefix.Add(numberRange);
            if (numberRange.DigitsWithoutPrefix > _maxInternalNumberLengthIncludingPrefix)
            {
                _maxInternalNumberLengthIncludingPrefix = numberRange.DigitsWithoutPrefix;
            }
        }
    }

    /// <summary>
    /// Decides whether a string of digits falls into a configured internal range. Prefixed ranges
    /// are tried first, then unprefixed ones. The shown callers pass false for
    /// considerServiceNumber, so service numbers are not excluded here.
    /// </summary>
    private bool IsInternalNumber(string number, bool considerServiceNumber)
    {
        if (string.IsNullOrEmpty(number))
        {
            return false;
        }

        // can't be an internal number if the entry is not a digit
        if (NotDigitsRegex.IsMatch(number))
        {
            return false;
        }

        var countDigits = number.Length;
        // A quick reject based on _maxInternalNumberLengthIncludingPrefix, before any parsing.
        if (countDigits > _maxInternalNumberLengthIncludingPrefix)
        {
            // entry is longer than any known internal number
            return false;
        }

        if (considerServiceNumber && IsServiceNumber(number))
        {
            return false;
        }

        // can't be an internal number if the entry is greater than MaxInt32
        foreach (string prefix in _internalNumberRangePrefixes)
        {
            // A prefix is skipped when the number does not start with it, or when the rest is
            // empty or too large for an int. For example, with prefix "9" and range 100 to 199,
            // "9150" leaves 150 and matches.
            if (!number.StartsWith(prefix) ||
                !_prefix2InternalNumberRangesDictionary.TryGetValue(prefix,
                    out HashSet<InternalNumberRange> internalNumberRangesForSinglePrefix) ||
                !int.TryParse(number.Substring(prefix.Length), out int numberWithoutPrefix))
            {
                continue;
            }

            foreach (InternalNumberRange internalNumberRange in internalNumberRangesForSinglePrefix)
            {
                // Both bounds are inclusive. The digit count is not checked for prefixed ranges,
                // so "9099" with prefix "9" parses to 99.
                if (numberWithoutPrefix >= internalNumberRange.RangeStart &&
                    numberWithoutPrefix <= internalNumberRange.RangeEnd)
                {
                    return true;
                }
            }
        }

        // Parsing fails for values above int.MaxValue. Such numbers can never match an unprefixed
        // range.
        if (!int.TryParse(number, out int intNumber))
        {
            return false;
        }

        foreach (InternalNumberRange range in _internalNumberRangesNoPrefix)
        {
            // The digit limit keeps leading zeros from sneaking in. For example, "0150" parses to
            // 150 but has 4 digits, so a three-digit range 100 to 199 rejects it.
            if (countDigits <= range.DigitsWithoutPrefix && intNumber >= range.RangeStart &&
                intNumber <= range.RangeEnd)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Tells whether numbers from a source are expected to start with the public access prefix. The
    /// answer is true only for caller IDs and for unlisted sources, and only if a prefix is
    /// configured.
    /// </summary>
    private bool ExternalNumberContainsPublicAccessPrefix(PhoneNumberSource numberSource)
    {
        if (string.IsNullOrEmpty(_publicAccessPrefix))
        {
            return false;
        }

        switch (numberSource)
        {
            case PhoneNumberSource.IsUciCallList:
            case PhoneNumberSource.IsFromTapi:
            case PhoneNumberSource.IsFromOffice:
            case PhoneNumberSource.IsFromAddressbook:
            case PhoneNumberSource.IsFromCRM:
            case PhoneNumberSource.IsFromUnknownSource:
                return false;
            case PhoneNumberSource.IsUciCallerId:
            // Enum values not listed above are treated like caller IDs, that is, as carrying the
            // prefix.
            default:
                return true;
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Returns the detected format and outputs the cleaned number with its own prefixes removed,
    /// plus any stripped line-selection or private-call prefix. Service numbers and function key
    /// IDs are tested on the lowercased raw input before any prefix stripping, so for them the
    /// prefix output stays empty.
    /// </summary>
    private ParsedNumberFormat ParsePhoneNumber(string phoneNumber, PhoneNumberSource phoneNumberSource, out string cleanPhoneNumber,
        out string lineSelectionOrPrivateCallPrefix)
    {
        // Stays IsEmpty for null or empty input. Both outputs are then empty strings.
        ParsedNumberFormat result = ParsedNumberFormat.IsEmpty;
        cleanPhoneNumber = string.Empty;
        lineSelectionOrPrivateCallPrefix = string.Empty;

        bool containsPublicAccessPrefix = ExternalNumberContainsPublicAccessPrefix(phoneNumberSource);

        if (!string.IsNullOrEmpty(phoneNumber))
        {
            // Lowercasing lets call-link schemes and function key IDs match regardless of the
            // caller's case.
            cleanPhoneNumber = phoneNumber.ToLower();

            // Filter service numbers first. Service numbers are case sensitive
            // (e.g. "*98" is a service number but "*9812345" isn't).
            if (IsServiceNumber(cleanPhoneNumber))
            {
                _logger.Debug("Detected service number " + cleanPhoneNumber);
                result = ParsedNumberFormat.IsServiceNumber;
            }
            else if (IsFunctionKeyId(cleanPhoneNumber))
            {
                _logger.Debug("Detected function key number " + cleanPhoneNumber);
                result = ParsedNumberFormat.IsFunctionKeyId;
            }
            else
            {
                // Prefixes are removed before the asterisk-code test, so that test and all later
                // ones see the bare number.
                RemoveLineSelectionAndPrivateCallPrefixes(ref cleanPhoneNumber,
                    out lineSelectionOrPrivateCallPrefix);
                // Asterisk codes keep their remaining characters untouched. Commas and the letters
                // allowed by AsteriskCode are not stripped.
                if (IsAsteriskCode(cleanPhoneNumber))
                {
                    result = ParsedNumberFormat.IsAsteriskCode;
                }
                else
                {
                    if (IsPhoneCallLink(cleanPhoneNumber))
                    {
                        // A number taken from a call link is treated as not carrying the public
                        // access prefix, whatever the source.
                        containsPublicAccessPrefix = false;
                        cleanPhoneNumber = CleanPhoneCallLink(cleanPhoneNumber);
                    }

                    cleanPhoneNumber = RemoveNonPhoneNumberChars(cleanPhoneNumber);
                    // Runs after character removal, so only '+', digits, '*' and '#' remain when
                    // the '+' position is checked.
                    CleanBadCanonicalPrefix(ref cleanPhoneNumber);

                    // filter canonical country code prefix
                    if (cleanPhoneNumber.StartsWith('+'))
                    {
                        cleanPhoneNumber = cleanPhoneNumber.Substring(1);
                        result = ParsedNumberFormat.IsCanonicalNumber;
                        // Canonical numbers only lose the zero after a listed country code. For
                        // example, "+49 (0) 30 1234" ends as "49301234".
                        CleanCountryCodeWithObsoleteTrailingZero(ref cleanPhoneNumber);
                    }

                    if (result == ParsedNumberFormat.IsCanonicalNumber)
                    {
                        // do not further process canonical number format
                    }
                    else if (containsPublicAccessPrefix)
                    {
                        // Do not filter internal numbers if they have a public access prefix
                        // e.g. "0033145454545" could be an internal number even though it would
                        // be a French number without public access prefix.

                        if (cleanPhoneNumber.StartsWith(_publicAccessPrefix) &&
                            IsServiceNumber(cleanPhoneNumber.Substring(_publicAccessPrefix.Length)))
                        {
                            // The public access prefix is stripped only when the remainder is a
                            // service number. A public access prefix followed by a service number
                            // thus parses as that service number.
                            cleanPhoneNumber = cleanPhoneNumber.Substring(_publicAccessPrefix.Length);
                            _logger.Debug("Detected service number " + cleanPhoneNumber);
                            result = ParsedNumberFormat.IsServiceNumber;
                        }
                        else if (IsInternalNumber(cleanPhoneNumber, false))
                        {
                            // Internal ranges are tested on the number with the public access
                            // prefix still present, before the prefix-based branches.
                            result = ParsedNumberFormat.IsInternalNumber;
                        }
                        else if (cleanPhoneNumber.StartsWith(_publicAccessPrefix + InternationalCallPrefix))
                        {
                            // For example, with prefix "0" and international prefix "00",
                            // "0004930123" becomes "4930123".
                            result = ParsedNumberFormat.IsInternationalNumber;
                            cleanPhoneNumber =
                                cleanPhoneNumber.Substring(_publicAccessPrefix.Length + InternationalCallPrefix.Length);
                            CleanCountryCodeWithObsoleteTrailingZero(ref cleanPhoneNumber);
                        }
                        else if (cleanPhoneNumber.StartsWith(_publicAccessPrefix + LongDistanceCallPrefix))
                        {
                            // If LongDistanceCallPrefix is null or empty, this test reduces to the
                            // public access prefix alone. Every prefixed number then becomes
                            // national here, and the MSN branch below is never reached.
                            result = ParsedNumberFormat.IsNationalNumber;
                            cleanPhoneNumber = cleanPhoneNumber.Substring(_publicAccessPrefix.Length +
                                                                          (LongDistanceCallPrefix?.Length ?? 0));
                        }
                        else if (cleanPhoneNumber.StartsWith(_publicAccessPrefix))
                        {
                            // A local subscriber number in the configured area. For example, with
                            // prefix "0" and long distance prefix "0", "01234" becomes "1234".
                            result = ParsedNumberFormat.IsMsn;
                            cleanPhoneNumber = cleanPhoneNumber.Substring(_publicAccessPrefix.Length);
                        }
                        else if (NotDigitsRegex.IsMatch(cleanPhoneNumber))
                        {
                            // Leftover '*' or '#' after the prefix checks marks the string as
                            // DTMF.
                            result = ParsedNumberFormat.IsDtmfCode;
                        }
                        else
                        {
                            // An empty result happens when character cleaning removed everything,
                            // e.g. input made only of brackets and spaces.
                            result = string.IsNullOrEmpty(cleanPhoneNumber)
                                ? ParsedNumberFormat.IsInvalidNumber
                                : ParsedNumberFormat.IsUnknown;
                        }
                    }
                    else
                    {
                        // Without a public access prefix, internal ranges are tested on the
                        // cleaned number first.
                        if (IsInternalNumber(cleanPhoneNumber, false))
                        {
                            result = ParsedNumberFormat.IsInternalNumber;
                        }
                        else if (cleanPhoneNumber.StartsWith(InternationalCallPrefix))
                        {
                            result = ParsedNumberFormat.IsInternationalNumber;
                            // For example, with international prefix "00", "004930123" becomes
                            // "4930123".
                            cleanPhoneNumber = cleanPhoneNumber.Substring(InternationalCallPrefix.Length);
                            CleanCountryCodeWithObsoleteTrailingZero(ref cleanPhoneNumber);
                        }
                        else if (NotDigitsRegex.IsMatch(cleanPhoneNumber))
                        {
                            result = ParsedNumberFormat.IsDtmfCode;
                        }
                        else if (string.IsNullOrEmpty(LongDistanceCallPrefix) ||
                                 cleanPhoneNumber.StartsWith(LongDistanceCallPrefix))
                        {
                            // With an empty long distance prefix, any remaining all-digit number
                            // counts as national. With "0", "030123" becomes "30123" and "30123"
                            // falls through to IsUnknown.
                            result = ParsedNumberFormat.IsNationalNumber;
                            cleanPhoneNumber = cleanPhoneNumber.Substring(LongDistanceCallPrefix?.Length ?? 0);
                        }
                        else
                        {
                            result = string.IsNullOrEmpty(cleanPhoneNumber)
                                ? ParsedNumberFormat.IsInvalidNumber
                                : ParsedNumberFormat.IsUnknown;
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Builds the string to dial. The stripped line-selection or private-call prefix is put back in
    /// front of most formats. MSN and national numbers are expanded to canonical form using the
    /// configured country and area code. Null or empty input is returned unchanged.
    /// </summary>
    public string CleanAndFixDialString(string phoneNumber, PhoneNumberSource phoneNumberSource)
    {
        string dialStr;
        if (string.IsNullOrEmpty(phoneNumber))
        {
            return phoneNumber;
        }

        ParsedNumberFormat parsedNumberFormat = ParsePhoneNumber(phoneNumber, phoneNumberSource, out string cleanNumber,
            out string lineSelectionOrPrivateCallPrefix);

        switch (parsedNumberFormat)
        {
            case ParsedNumberFormat.IsServiceNumber:
                dialStr = lineSelectionOrPrivateCallPrefix + cleanNumber;
                _logger.Debug("Service number: " + phoneNumber + " -> " +
                              dialStr);
                break;
            case ParsedNumberFormat.IsMsn:
                // For example, with country "49", area "30" and caller ID "01234" with public
                // access prefix "0", the result is "+49301234".
                dialStr = lineSelectionOrPrivateCallPrefix + "+" + CountryCode +
                          AreaCode + cleanNumber;
                _logger.Debug("MSN: " + phoneNumber + " -> " + dialStr);
                break;
            case ParsedNumberFormat.IsNationalNumber:
                dialStr = lineSelectionOrPrivateCallPrefix + "+" + CountryCode +
                          cleanNumber;
                _logger.Debug("National number: " + phoneNumber + " -> " +
                              dialStr);
                break;
            case ParsedNumberFormat.IsInternationalNumber:
                dialStr = lineSelectionOrPrivateCallPrefix + "+" + cleanNumber;
                _logger.Debug("International number: " + phoneNumber + " -> " +
                              dialStr);
                break;
            case ParsedNumberFormat.IsCanonicalNumber:
                dialStr = lineSelectionOrPrivateCallPrefix + "+" + cleanNumber;
                _logger.Debug("Canonical number: " + phoneNumber + " -> " + dialStr);
                break;
            case ParsedNumberFormat.IsUnknown:
                dialStr = lineSelectionOrPrivateCallPrefix + cleanNumber;
                _logger.Debug("Unknown number type: " + phoneNumber + " -> " +
                              dialStr);
                break;
            case ParsedNumberFormat.IsInternalNumber:
                dialStr = lineSelectionOrPrivateCallPrefix + cleanNumber;
                _logger.Debug("Internal number: " + phoneNumber + " -> " +
                              dialStr);
                break;
            case ParsedNumberFormat.IsDtmfCode:
                dialStr = lineSelectionOrPrivateCallPrefix + cleanNumber;
                _logger.Debug("DTMF code: " + phoneNumber + " -> " + dialStr);
                break;
            case ParsedNumberFormat.IsAsteriskCode:
                // Asterisk codes and function key IDs are returned without the stripped prefix.
                dialStr = cleanNumber;
                _logger.Debug("Asterisk code: " + phoneNumber + " -> " + dialStr);
                break;
            case ParsedNumberFormat.IsFunctionKeyId:
                dialStr = cleanNumber;
                _logger.Debug("Function key ID: " + phoneNumber + " -> " + dialStr);
                break;
            case ParsedNumberFormat.IsEmpty:
            case ParsedNumberFormat.IsInvalidNumber:
                _logger.Trace("Empty number: " + phoneNumber);
                // Empty and invalid parses both produce an empty dial string, not the original
                // input.
                return string.Empty;
            default:
                dialStr = cleanNumber;
                _logger.Debug("Default number type: " + phoneNumber + " -> " + dialStr);
                break;
        }

        return dialStr;
    }

    /// <summary>
    /// Returns false for null or empty input and for numbers parsed as empty, invalid or DTMF. It
    /// returns true for every other format, including unknown, internal, service and asterisk
    /// codes.
    /// </summary>
    public bool IsValidPhoneNumber(string phoneNumber, PhoneNumberSource phoneNumberSource)
    {
        if (string.IsNullOrEmpty(phoneNumber))
        {
            return false;
        }

        ParsedNumberFormat parsedNumberFormat = ParsePhoneNumber(phoneNumber, phoneNumberSource, out string cleanNumber,
            out string lineSelectionOrPrivateCallPrefix);
        bool isValid;
        // The local flag is set for the three rejected formats, and the method returns its
        // negation.
        if (parsedNumberFormat == ParsedNumberFormat.IsEmpty
            || parsedNumberFormat == ParsedNumberFormat.IsInvalidNumber
            || parsedNumberFormat == ParsedNumberFormat.IsDtmfCode)
        {
            isValid = true;
        }
        else
        {
            isValid = false;
        }

        return !isValid;
    }

    /// <summary>
    /// Like CleanAndFixDialString, but it never re-adds the line-selection or private-call prefix
    /// and has no null guard of its own. Null input parses as IsEmpty and yields an empty string.
    /// </summary>
    public string NormalizeNumber(string phoneNumber, PhoneNumberSource phoneNumberSource)
    {
        ParsedNumberFormat parsedNumberFormat = ParsePhoneNumber(phoneNumber, phoneNumberSource, out string cleanNumber,
            out string lineSelectionOrPrivateCallPrefix);

        string num;
        switch (parsedNumberFormat)
        {
            case ParsedNumberFormat.IsServiceNumber:
                {
                    num = cleanNumber;
                    break;
                }
            case ParsedNumberFormat.IsMsn:
                {
                    // For example, with country "49" and area "30", MSN "1234" becomes
                    // "+49301234".
                    num = "+" + CountryCode + AreaCode + cleanNumber;
                    break;
                }
            case ParsedNumberFormat.IsNationalNumber:
                {
                    num = "+" + CountryCode + cleanNumber;
                    break;
                }
            case ParsedNumberFormat.IsCanonicalNumber:
            case ParsedNumberFormat.IsInternationalNumber:
                {
                    num = "+" + cleanNumber;
                    break;
                }
            case ParsedNumberFormat.IsEmpty:
                {
                    return string.Empty;
                }
            case ParsedNumberFormat.IsUnknown:
                {
                    num = cleanNumber;
                    break;
                }
            case ParsedNumberFormat.IsFunctionKeyId:
            case ParsedNumberFormat.IsDtmfCode:
            case ParsedNumberFormat.IsInternalNumber:
                {
                    num = cleanNumber;
                    break;
                }
            default:
                {
                    // Invalid numbers land here. Their cleaned number is always empty.
                    num = cleanNumber;
                    break;
                }
        }

        return num;
    }

    /// <summary>
    /// Produces three forms at once: the number without the public access prefix, the number with
    /// the own country replaced by the long distance prefix, and the canonical form. Formats
    /// without a defined conversion return the cleaned number in all three outputs.
    /// </summary>
    public void ConvertPhoneNumber(string phoneNumber, PhoneNumberSource phoneNumberSource,
        out string numberWithoutPublicAccessPrefix, out string numberWithoutOwnCountryCode, out string canonicalNumber)
    {
        ParsedNumberFormat parsedNumberFormat = ParsePhoneNumber(phoneNumber, phoneNumberSource, out string cleanNumber,
            out string lineSelectionOrPrivateCallPrefix);

        switch (parsedNumberFormat)
        {
            case ParsedNumberFormat.IsCanonicalNumber:
            case ParsedNumberFormat.IsInternationalNumber:
                {
                    // For example, with Germany's prefixes, "4930123" gives "004930123" here,
                    // "030123" without the own country code and "+4930123" as canonical.
                    numberWithoutPublicAccessPrefix = InternationalCallPrefix + cleanNumber;
                    if (cleanNumber.StartsWith(CountryCode))
                    {
                        // The country test is a plain string prefix check on the cleaned digits
                        // after the country code. Foreign numbers keep the international prefix in
                        // the branch below.
                        numberWithoutOwnCountryCode = LongDistanceCallPrefix + cleanNumber.Substring(CountryCode.Length);
                    }
                    else
                    {
                        numberWithoutOwnCountryCode = InternationalCallPrefix + cleanNumber;
                    }

                    canonicalNumber = "+" + cleanNumber;
                    break;
                }
            case ParsedNumberFormat.IsNationalNumber:
                {
                    numberWithoutPublicAccessPrefix = LongDistanceCallPrefix + cleanNumber;
                    numberWithoutOwnCountryCode = LongDistanceCallPrefix + cleanNumber;
                    canonicalNumber = "+" + CountryCode + cleanNumber;
                    break;
                }
            case ParsedNumberFormat.IsMsn:
                {
                    numberWithoutPublicAccessPrefix = cleanNumber;
                    // For example, with area "30" and long distance prefix "0", MSN "1234" gives
                    // "0301234".
                    numberWithoutOwnCountryCode = LongDistanceCallPrefix + AreaCode + cleanNumber;
                    canonicalNumber = "+" + CountryCode + AreaCode + cleanNumber;
                    break;
                }
            case ParsedNumberFormat.IsServiceNumber:
                {
                    numberWithoutPublicAccessPrefix = cleanNumber;
                    numberWithoutOwnCountryCode = cleanNumber;
                    canonicalNumber = cleanNumber;
                    break;
                }
            case ParsedNumberFormat.IsEmpty:
            case ParsedNumberFormat.IsUnknown:
            default:
                {
                    numberWithoutPublicAccessPrefix = cleanNumber;
                    numberWithoutOwnCountryCode = cleanNumber;
                    canonicalNumber = cleanNumber;
                    break;
                }
        }
    }

    /// <summary>
    /// Converts to one requested format. Canonical, international and MSN parses throw
    /// ArgumentOutOfRangeException for unlisted PhoneNumberFormat values. All other parses return
    /// the cleaned number whatever format was asked for.
    /// </summary>
    public string ConvertPhoneNumber(string phoneNumber, PhoneNumberSource phoneNumberSource,
        PhoneNumberFormat phoneNumberFormat)
    {
        ParsedNumberFormat parsedNumberFormat = ParsePhoneNumber(phoneNumber, phoneNumberSource, out string cleanNumber,
            out string lineSelectionOrPrivateCallPrefix);

        string convertedPhoneNumber;
        switch (parsedNumberFormat)
        {
            case ParsedNumberFormat.IsCanonicalNumber:
            case ParsedNumberFormat.IsInternationalNumber:
                switch (phoneNumberFormat)
                {
                    case PhoneNumberFormat.Canonical:
                        convertedPhoneNumber = "+" + cleanNumber;
                        break;
                    case PhoneNumberFormat.International:
                        convertedPhoneNumber = InternationalCallPrefix + cleanNumber;
                        break;
                    case PhoneNumberFormat.National:
                        // For Switzerland (Austria etc.) we generate local call numbers if a call to a phone number in the local country is made.
                        // For Germany we remove the country code with 0 as long distance call prefix
                        if (cleanNumber.StartsWith(CountryCode))
                        {
                            // For example, with country "49", "4930123" becomes "030123". A
                            // foreign "33145" becomes "0033145" in the else branch.
                            convertedPhoneNumber = LongDistanceCallPrefix + cleanNumber.Substring(CountryCode.Length);
                        }
                        else
                        {
                            convertedPhoneNumber = InternationalCallPrefix + cleanNumber;
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(phoneNumberFormat), phoneNumberFormat, null);
                }

                break;
            case ParsedNumberFormat.IsNationalNumber:
                switch (phoneNumberFormat)
                {
                    case PhoneNumberFormat.Canonical:
                        convertedPhoneNumber = "+" + CountryCode + cleanNumber;
                        break;
                    case PhoneNumberFormat.International:
                        convertedPhoneNumber = InternationalCallPrefix + CountryCode + cleanNumber;
                        break;
                    case PhoneNumberFormat.National:
                        convertedPhoneNumber = LongDistanceCallPrefix + cleanNumber;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(phoneNumberFormat), phoneNumberFormat, null);
                }

                break;
            case ParsedNumberFormat.IsMsn:
                switch (phoneNumberFormat)
                {
                    case PhoneNumberFormat.Canonical:
                        convertedPhoneNumber = "+" + CountryCode + AreaCode + cleanNumber;
                        break;
                    case PhoneNumberFormat.International:
                        convertedPhoneNumber = InternationalCallPrefix + CountryCode + AreaCode + cleanNumber;
                        break;
                    case PhoneNumberFormat.National:
                        convertedPhoneNumber = LongDistanceCallPrefix + AreaCode + cleanNumber;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(phoneNumberFormat), phoneNumberFormat, null);
                }

                break;
            case ParsedNumberFormat.IsEmpty:
            case ParsedNumberFormat.IsFunctionKeyId:
            case ParsedNumberFormat.IsDtmfCode:
            case ParsedNumberFormat.IsInternalNumber:
            case ParsedNumberFormat.IsServiceNumber:
            case ParsedNumberFormat.IsUnknown:
            default:
                // Service, internal, DTMF, unknown and empty results pass through unchanged,
                // without any line-selection or private-call prefix.
                convertedPhoneNumber = cleanNumber;
                break;
        }

        return convertedPhoneNumber;
    }

    /// <summary>
    /// Works on the raw string without parsing. It only replaces a leading international prefix
    /// plus own country code, and does nothing unless HideOwnCountryCode is set.
    /// </summary>
    public string StripOwnCountryCodeIfConfigured(string phoneNumber, PhoneNumberSource phoneNumberSource)
    {
        if (!HideOwnCountryCode)
        {
            return phoneNumber;
        }

        // The same source rule as in parsing decides whether the string is expected to start with
        // the public access prefix.
        if (ExternalNumberContainsPublicAccessPrefix(phoneNumberSource))
        {
            if (!phoneNumber.StartsWith(_internationalCallPrefixWithCountryCodeAndPublicAccessPrefix))
            {
                return phoneNumber;
            }

            // For example, with prefix "0", country "49" and long distance prefix "0", caller ID
            // "000493012345" becomes "003012345".
            return _publicAccessPrefix + LongDistanceCallPrefix + phoneNumber.Substring(_internationalCallPrefixWithCountryCodeAndPublicAccessPrefix.Length);
        }

        if (!phoneNumber.StartsWith(_internationalCallPrefixWithCountryCode))
        {
            return phoneNumber;
        }

        // For example, "00493012345" becomes "03012345" for sources without the public access
        // prefix.
        return LongDistanceCallPrefix + phoneNumber.Substring(_internationalCallPrefixWithCountryCode.Length);
    }

    #endregion

    #region Initialize static data

    /// <summary>
    /// Builds the static country table once. The null check on _countryInfos makes later
    /// constructions reuse the existing table.
    /// </summary>
    private static void InitializeCountryInfos()
    {
        if (_countryInfos != null)
        {
            return;
        }

        // Defaults used by IsEmergencyNumber until a CountryCode assignment finds its country and
        // replaces them.
        _defaultEmergencyNumbers = new()
        {
            "110", "112", "911"
        };

        _countryInfosByCountryCode = new();
        _countryInfos = new();
        _supportedCountryCodes = new();

        // Numeric codes whose countries get an empty long distance prefix instead of "0". This
        // only has an effect for countries handled in the default zone branch of AddCountryInfo.
        CountriesWithoutLongDistancePrefix.Add("376");
        CountriesWithoutLongDistancePrefix.Add("244");
        CountriesWithoutLongDistancePrefix.Add("297");
        CountriesWithoutLongDistancePrefix.Add("973");
        CountriesWithoutLongDistancePrefix.Add("501");
        CountriesWithoutLongDistancePrefix.Add("229");
        CountriesWithoutLongDistancePrefix.Add("975");
        CountriesWithoutLongDistancePrefix.Add("267");
        CountriesWithoutLongDistancePrefix.Add("226");
        CountriesWithoutLongDistancePrefix.Add("673");
        CountriesWithoutLongDistancePrefix.Add("257");
        CountriesWithoutLongDistancePrefix.Add("237");
        CountriesWithoutLongDistancePrefix.Add("238");
        CountriesWithoutLongDistancePrefix.Add("236");
        CountriesWithoutLongDistancePrefix.Add("235");
        CountriesWithoutLongDistancePrefix.Add("269");
        CountriesWithoutLongDistancePrefix.Add("242");
        CountriesWithoutLongDistancePrefix.Add("682");
        CountriesWithoutLongDistancePrefix.Add("506");
        CountriesWithoutLongDistancePrefix.Add("357");
        CountriesWithoutLongDistancePrefix.Add("420");
        CountriesWithoutLongDistancePrefix.Add("45");
        CountriesWithoutLongDistancePrefix.Add("246");
        CountriesWithoutLongDistancePrefix.Add("253");
        CountriesWithoutLongDistancePrefix.Add("670");
        CountriesWithoutLongDistancePrefix.Add("503");
        CountriesWithoutLongDistancePrefix.Add("240");
        CountriesWithoutLongDistancePrefix.Add("372");
        CountriesWithoutLongDistancePrefix.Add("500");
        CountriesWithoutLongDistancePrefix.Add("298");
        CountriesWithoutLongDistancePrefix.Add("679");
        CountriesWithoutLongDistancePrefix.Add("689");
        CountriesWithoutLongDistancePrefix.Add("241");
        CountriesWithoutLongDistancePrefix.Add("220");
        CountriesWithoutLongDistancePrefix.Add("350");
        CountriesWithoutLongDistancePrefix.Add("30");
        CountriesWithoutLongDistancePrefix.Add("299");
        CountriesWithoutLongDistancePrefix.Add("502");
        CountriesWithoutLongDistancePrefix.Add("224");
        CountriesWithoutLongDistancePrefix.Add("245");
        CountriesWithoutLongDistancePrefix.Add("592");
        CountriesWithoutLongDistancePrefix.Add("509");
        CountriesWithoutLongDistancePrefix.Add("504");
        CountriesWithoutLongDistancePrefix.Add("852");
        CountriesWithoutLongDistancePrefix.Add("354");
        CountriesWithoutLongDistancePrefix.Add("870");
        CountriesWithoutLongDistancePrefix.Add("964");
        CountriesWithoutLongDistancePrefix.Add("39");
        CountriesWithoutLongDistancePrefix.Add("225");
        CountriesWithoutLongDistancePrefix.Add("686");
        CountriesWithoutLongDistancePrefix.Add("965");
        CountriesWithoutLongDistancePrefix.Add("371");
        CountriesWithoutLongDistancePrefix.Add("266");
        CountriesWithoutLongDistancePrefix.Add("231");
        CountriesWithoutLongDistancePrefix.Add("423");
        CountriesWithoutLongDistancePrefix.Add("352");
        CountriesWithoutLongDistancePrefix.Add("853");
        CountriesWithoutLongDistancePrefix.Add("265");
        CountriesWithoutLongDistancePrefix.Add("960");
        CountriesWithoutLongDistancePrefix.Add("223");
        CountriesWithoutLongDistancePrefix.Add("356");
        CountriesWithoutLongDistancePrefix.Add("222");
        CountriesWithoutLongDistancePrefix.Add("230");
        CountriesWithoutLongDistancePrefix.Add("377");
        CountriesWithoutLongDistancePrefix.Add("258");
        CountriesWithoutLongDistancePrefix.Add("674");
        CountriesWithoutLongDistancePrefix.Add("687");
        CountriesWithoutLongDistancePrefix.Add("505");
        CountriesWithoutLongDistancePrefix.Add("227");
        CountriesWithoutLongDistancePrefix.Add("683");
        CountriesWithoutLongDistancePrefix.Add("6723");
        CountriesWithoutLongDistancePrefix.Add("850");
        CountriesWithoutLongDistancePrefix.Add("47");
        CountriesWithoutLongDistancePrefix.Add("968");
        CountriesWithoutLongDistancePrefix.Add("680");
        CountriesWithoutLongDistancePrefix.Add("507");
        CountriesWithoutLongDistancePrefix.Add("675");
        CountriesWithoutLongDistancePrefix.Add("48");
        CountriesWithoutLongDistancePrefix.Add("351");
        CountriesWithoutLongDistancePrefix.Add("974");
        CountriesWithoutLongDistancePrefix.Add("250");
        CountriesWithoutLongDistancePrefix.Add("290");
        CountriesWithoutLongDistancePrefix.Add("508");
        CountriesWithoutLongDistancePrefix.Add("685");
        CountriesWithoutLongDistancePrefix.Add("378");
        CountriesWithoutLongDistancePrefix.Add("239");
        CountriesWithoutLongDistancePrefix.Add("221");
        CountriesWithoutLongDistancePrefix.Add("248");
        CountriesWithoutLongDistancePrefix.Add("65");
        CountriesWithoutLongDistancePrefix.Add("677");
        CountriesWithoutLongDistancePrefix.Add("252");
        CountriesWithoutLongDistancePrefix.Add("211");
        CountriesWithoutLongDistancePrefix.Add("34");
        CountriesWithoutLongDistancePrefix.Add("268");
        CountriesWithoutLongDistancePrefix.Add("88216");
        CountriesWithoutLongDistancePrefix.Add("228");
        CountriesWithoutLongDistancePrefix.Add("690");
        CountriesWithoutLongDistancePrefix.Add("676");
        CountriesWithoutLongDistancePrefix.Add("216");
        CountriesWithoutLongDistancePrefix.Add("688");
        CountriesWithoutLongDistancePrefix.Add("678");
        CountriesWithoutLongDistancePrefix.Add("379");
        CountriesWithoutLongDistancePrefix.Add("681");


        #region Init country info

        // Sources:
        // https://wikitravel.org/wiki/de/index.php/Wikitravel:Vorwahlen
        // https://de.wikipedia.org/wiki/Notruf
        AddCountryInfo("Afghanistan", "AF", "93", 9);
        // Every entry passes a name, a two-letter code, a numeric code (optionally "1-" or "61-"
        // followed by a subcode) and a zone. The zone selects the dialing prefixes in
        // AddCountryInfo.
        AddCountryInfo("Albania", "AL", "355", 3);
        AddCountryInfo("Algeria", "DZ", "213", 2);
        AddCountryInfo("American Samoa", "AS", "684", 6);
        AddCountryInfo("Andorra", "AD", "376", 3);
        AddCountryInfo("Angola", "AO", "244", 2);
        AddCountryInfo("Anguilla", "AI", "1-264", 1);
        AddCountryInfo("Antarctica", "AQ", "672", 6);
        AddCountryInfo("Antigua and Barbuda", "AG", "1-268", 1);
        AddCountryInfo("Argentina", "AR", "54", 5);
        AddCountryInfo("Armenia", "AM", "374", 3);
        AddCountryInfo("Aruba", "AW", "297", 2);
        AddCountryInfo("Australia", "AU", "61", 6);
        AddCountryInfo("Austria", "AT", "43", 4);
        AddCountryInfo("Azerbaijan", "AZ", "994", 9);
        AddCountryInfo("Bahamas", "BS", "1-242", 1);
        AddCountryInfo("Bahrain", "BH", "973", 9);
        AddCountryInfo("Bangladesh", "BD", "880", 8);
        AddCountryInfo("Barbados", "BB", "1-246", 1);
        AddCountryInfo("Belarus", "BY", "375", 3);
        AddCountryInfo("Belgium", "BE", "32", 3);
        AddCountryInfo("Belize", "BZ", "501", 5);
        AddCountryInfo("Benin", "BJ", "229", 2);
        AddCountryInfo("Bermuda", "BM", "1-441", 1);
        AddCountryInfo("Bhutan", "BT", "975", 9);
        AddCountryInfo("Bolivia", "BO", "591", 5);
        AddCountryInfo("Bosnia and Herzegowina", "BA", "387", 3);
        AddCountryInfo("Botswana", "BW", "267", 2);
        AddCountryInfo("Brazil", "BR", "55", 5);
        AddCountryInfo("British Indian Ocean Territory", "IO", "1-284", 1);
        AddCountryInfo("Brunei Darussalam", "BN", "673", 6);
        AddCountryInfo("Bulgaria", "BG", "359", 3);
        AddCountryInfo("Burkina Faso", "BF", "226", 2);
        AddCountryInfo("Burundi", "BI", "257", 2);
        AddCountryInfo("Cambodia", "KH", "855", 8);
        AddCountryInfo("Cameroon", "CM", "237", 2);
        // Canada, USA and all "1-" entries end up under key "1". USA is added last, so it is the
        // entry stored in the dictionary. All of them are zone 1, so the prefixes are the same.
        AddCountryInfo("Canada", "CA", "1", 1);
        AddCountryInfo("Cape Verde", "CV", "238", 2);
        AddCountryInfo("Cayman Islands", "KY", "1-345", 1);
        AddCountryInfo("Central African Republic", "CF", "236", 2);
        AddCountryInfo("Chad", "TD", "235", 2);
        AddCountryInfo("Chile", "CL", "56", 5);
        AddCountryInfo("China", "CN", "86", 8);
        // The "61-" codes collapse to "61" and replace Australia's entry in the dictionary. All
        // are zone 6, so only the stored name differs.
        AddCountryInfo("Christmas Island", "CX", "61-89164", 6);
        AddCountryInfo("Cocos Islands", "CC", "61-89162", 6);
        AddCountryInfo("Colombia", "CO", "57", 5);
        AddCountryInfo("Comoros", "KM", "269", 2);
        AddCountryInfo("Congo", "CG", "242", 2);
        AddCountryInfo("Cook Islands", "CK", "682", 6);
        AddCountryInfo("Costa Rica", "CR", "506", 5);
        AddCountryInfo("Cote D'Ivoire", "CI", "225", 2);
        AddCountryInfo("Croatia", "HR", "385", 3);
        AddCountryInfo("Cuba", "CU", "53", 5);
        AddCountryInfo("Cyprus", "CY", "357", 3);
        AddCountryInfo("CzechRepublic", "CZ", "420", 4);
        AddCountryInfo("Denmark", "DK", "45", 4);
        AddCountryInfo("Djibouti", "DJ", "253", 2);
        AddCountryInfo("Dominica", "DM", "1-767", 1);
        AddCountryInfo("Dominican Republic", "DO", "1-809", 1);
        AddCountryInfo("East Timor", "TP", "670", 6);
        AddCountryInfo("Ecuador", "EC", "593", 5);
        AddCountryInfo("Egypt", "EG", "20", 2);
        AddCountryInfo("El Salvador", "SV", "503", 5);
        AddCountryInfo("Equatorial Guinea", "GQ", "240", 2);
        AddCountryInfo("Eritrea", "ER", "291", 2);
        AddCountryInfo("Spain", "ES", "34", 3);
        AddCountryInfo("Estonia", "EE", "372", 3);
        AddCountryInfo("Ethiopia", "ET", "251", 2);
        AddCountryInfo("Falkland Islands", "FK", "500", 5);
        AddCountryInfo("Faroe Islands", "FO", "298", 2);
        AddCountryInfo("Fiji", "FJ", "679", 6);
        AddCountryInfo("Finland", "FI", "358", 3);
        AddCountryInfo("France", "FR", "33", 3);
        AddCountryInfo("French Guiana", "GF", "594", 5);
        AddCountryInfo("French Polynesia", "PF", "689", 6);
        AddCountryInfo("Gabon", "GA", "241", 2);
        AddCountryInfo("Gambia", "GM", "220", 2);
        AddCountryInfo("Georgia", "GE", "995", 9);
        AddCountryInfo("Germany", "DE", "49", 4);
        AddCountryInfo("Ghana", "GH", "233", 2);
        AddCountryInfo("Gibraltar", "GI", "350", 3);
        AddCountryInfo("Greece", "GR", "30", 3);
        AddCountryInfo("Greenland", "GL", "299", 2);
        AddCountryInfo("Grenada", "GD", "1-473", 1);
        AddCountryInfo("Guadeloupe", "GP", "590", 5);
        AddCountryInfo("Guam", "GU", "1-671", 1);
        AddCountryInfo("Guatemala", "GT", "502", 5);
        AddCountryInfo("Guinea", "GN", "224", 2);
        AddCountryInfo("Guinea-Bissau", "GW", "245", 2);
        AddCountryInfo("Guyana", "GY", "592", 5);
        AddCountryInfo("Haiti", "HT", "509", 5);
        AddCountryInfo("Honduras", "HN", "504", 5);
        AddCountryInfo("HongKong", "HK", "852", 8);
        AddCountryInfo("Hungary", "HU", "36", 3);
        AddCountryInfo("Iceland", "IS", "354", 3);
        AddCountryInfo("India", "IN", "91", 9);
        AddCountryInfo("Indonesia", "ID", "62", 6);
        AddCountryInfo("Iran", "IR", "98", 9);
        AddCountryInfo("Iraq", "IQ", "964", 9);
        AddCountryInfo("Ireland", "IE", "353", 3);
        AddCountryInfo("Israel", "IL", "972", 9);
        AddCountryInfo("Italy", "IT", "39", 3);
        AddCountryInfo("Jamaica", "JM", "1-876", 1);
        AddCountryInfo("Japan", "JP", "81", 8);
        AddCountryInfo("Jordan", "JO", "962", 9);
        AddCountryInfo("Kazakhstan", "KZ", "7", 7);
        AddCountryInfo("Kenya", "KE", "254", 2);
        AddCountryInfo("Kiribati", "KI", "686", 6);
        AddCountryInfo("Korea (North)", "KP", "850", 8);
        AddCountryInfo("Korea (South)", "KR", "82", 8);
        AddCountryInfo("Kuwait", "KW", "965", 9);
        AddCountryInfo("Kyrgyzstan", "KG", "996", 9);
        AddCountryInfo("Latvia", "LV", "371", 3);
        AddCountryInfo("Lebanon", "LB", "961", 9);
        AddCountryInfo("Lesotho", "LS", "266", 2);
        AddCountryInfo("Liberia", "LR", "231", 2);
        AddCountryInfo("Liechtenstein", "LI", "423", 4);
        AddCountryInfo("Lithuania", "LT", "370", 3);
        AddCountryInfo("Luxembourg", "LU", "352", 3);
        AddCountryInfo("Macau", "MO", "853", 8);
        AddCountryInfo("Macedonia", "MK", "389", 3);
        AddCountryInfo("Madagascar", "MG", "261", 2);
        AddCountryInfo("Malawi", "MW", "265", 2);
        AddCountryInfo("Malaysia", "MY", "60", 6);
        AddCountryInfo("Maldives", "MV", "960", 9);
        AddCountryInfo("Mali", "ML", "223", 2);
        AddCountryInfo("Malta", "MT", "356", 3);
        AddCountryInfo("Marshall Islands", "MH", "692", 6);
        AddCountryInfo("Martinique", "MQ", "596", 5);
        AddCountryInfo("Mauritania", "MR", "222", 2);
        AddCountryInfo("Mauritius", "MU", "230", 2);
        AddCountryInfo("Mayotte", "YT", "269", 2);
        AddCountryInfo("Mexico", "MX", "52", 5);
        AddCountryInfo("Micronesia", "FM", "691", 6);
        AddCountryInfo("Moldova", "MD", "373", 3);
        AddCountryInfo("Monaco", "MC", "377", 3);
        AddCountryInfo("Mongolia", "MN", "976", 9);
        AddCountryInfo("Montserrat", "MS", "1-664", 1);
        AddCountryInfo("Morocco", "MA", "212", 2);
        AddCountryInfo("Mozambique", "MZ", "258", 2);
        AddCountryInfo("Myanmar", "MM", "95", 9);
        AddCountryInfo("Namibia", "NA", "264", 2);
        AddCountryInfo("Nauru", "NR", "674", 6);
        AddCountryInfo("Nepal", "NP", "977", 9);
        AddCountryInfo("Netherlands", "NL", "31", 3);
        AddCountryInfo("Netherlands Antilles", "AN", "599", 5);
        AddCountryInfo("New Zeland", "NZ", "64", 6);
        AddCountryInfo("Nicaragua", "NI", "505", 5);
        AddCountryInfo("Niger", "NE", "227", 2);
        AddCountryInfo("Nigeria", "NG", "234", 2);
        AddCountryInfo("Niue", "NU", "683", 6);
        AddCountryInfo("Norfolk Island", "NF", "672", 6);
        AddCountryInfo("Northern Mariana Islands", "MP", "1-670", 1);
        AddCountryInfo("Norway", "NO", "47", 4);
        AddCountryInfo("Oman", "OM", "968", 9);
        AddCountryInfo("Pakistan", "PK", "92", 9);
        AddCountryInfo("Palau", "PW", "680", 6);
        AddCountryInfo("Panama", "PA", "507", 5);
        AddCountryInfo("Papua New Guinea", "PG", "675", 6);
        AddCountryInfo("Paraguay", "PY", "595", 5);
        AddCountryInfo("Peru", "PE", "51", 5);
        AddCountryInfo("Philippines", "PH", "63", 6);
        AddCountryInfo("Poland", "PL", "48", 4);
        AddCountryInfo("Portugal", "PT", "351", 3);
        AddCountryInfo("Puerto Rico", "PR", "1-787", 1);
        AddCountryInfo("Qatar", "QA", "974", 9);
        AddCountryInfo("Reunion", "RE", "262", 2);
        AddCountryInfo("Romania", "RO", "40", 4);
        // Shares "7" with Kazakhstan and replaces it in the dictionary. Both are zone 7 and both
        // get the case 7 emergency numbers.
        AddCountryInfo("Russian Federation", "RU", "7", 7);
        AddCountryInfo("Rwanda", "RW", "250", 2);
        AddCountryInfo("Saint Kitts and Nevis", "KN", "1-869", 1);
        AddCountryInfo("Saint Lucia", "LC", "1-758", 1);
        AddCountryInfo("San Marino", "SM", "378", 3);
        AddCountryInfo("Sao Tome and Principe", "ST", "239", 2);
        AddCountryInfo("Saudi Arabia", "SA", "966", 9);
        AddCountryInfo("Senegal", "SN", "221", 2);
        AddCountryInfo("Seychelles", "SC", "248", 2);
        AddCountryInfo("Sierra Leone", "SL", "232", 2);
        AddCountryInfo("Singapore", "SG", "65", 6);
        AddCountryInfo("SlovakRepublic", "SK", "421", 4);
        AddCountryInfo("Slovenia", "SI", "386", 3);
        AddCountryInfo("Solomon Islands", "SB", "677", 6);
        AddCountryInfo("Somalia", "SO", "252", 2);
        AddCountryInfo("South Africa", "ZA", "27", 2);
        AddCountryInfo("Sri Lanka", "LK", "94", 9);
        AddCountryInfo("Sudan", "SD", "249", 2);
        AddCountryInfo("Suriname", "SR", "597", 5);
        AddCountryInfo("Swaziland", "SZ", "268", 2);
        AddCountryInfo("Sweden", "SE", "46", 4);
        AddCountryInfo("Switzerland", "CH", "41", 4);
        AddCountryInfo("Syrian Arab Republic", "SY", "963", 9);
        AddCountryInfo("Taiwan", "TW", "886", 8);
        AddCountryInfo("Tajikistan", "TJ", "992", 9);
        AddCountryInfo("Tanzania", "TZ", "255", 2);
        AddCountryInfo("Thailand", "TH", "66", 6);
        AddCountryInfo("Togo", "TG", "228", 2);
        AddCountryInfo("Tokelau", "TK", "690", 6);
        AddCountryInfo("Tonga", "TO", "676", 6);
        AddCountryInfo("Trinidad and Tobago", "TT", "1-868", 1);
        AddCountryInfo("Tunisia", "TN", "216", 2);
        AddCountryInfo("Turkey", "TR", "90", 9);
        AddCountryInfo("Turkmenistan", "TM", "993", 9);
        AddCountryInfo("Turks and Caicos Islands", "TC", "1-649", 1);
        AddCountryInfo("Tuvalu", "TV", "688", 6);
        AddCountryInfo("Uganda", "UG", "256", 2);
        AddCountryInfo("Ukraine", "UA", "380", 3);
        AddCountryInfo("United Arab Emirates", "AE", "971", 9);
        AddCountryInfo("UnitedKingdom", "UK", "44", 4);
        AddCountryInfo("Uruguay", "UY", "598", 5);
        AddCountryInfo("USA", "US", "1", 1);
        AddCountryInfo("Uzbekistan", "UZ", "998", 9);
        AddCountryInfo("Vanuatu", "VU", "678", 6);
        AddCountryInfo("Venezuela", "VE", "58", 5);
        AddCountryInfo("Viet Nam", "VN", "84", 8);
        AddCountryInfo("Western Sahara", "EH", "685", 6);
        AddCountryInfo("Yemen", "YE", "967", 9);
        AddCountryInfo("Zambia", "ZM", "260", 2);
        AddCountryInfo("Zimbabwe", "ZW", "263", 2);

        #endregion
    }

    /// <summary>
    /// Derives prefixes and emergency numbers from the zone and numeric code, then registers the
    /// entry. For example, Germany ("49", zone 4) gets international prefix "00", long distance
    /// prefix "0" and emergency numbers "112" and "110".
    /// </summary>
    private static void AddCountryInfo(string countryName, string languageCode, string countryCode, int zone)
    {
        string internationalCallPrefix;
        string longDistanceCallPrefix;
        var emergencyNumbers = new HashSet<string>();

        // Zone 1 uses "011" and zone 6 uses "0011", both with "911" or "000" respectively. Zone 9
        // uses "010" and adds no zone emergency number, and none of the three has a long distance
        // prefix. All other zones use "00" and "112".
        switch (zone)
        {
            case 1:
                internationalCallPrefix = "011";
                longDistanceCallPrefix = string.Empty;
                // Subcodes are dropped so that lookups by the plain code "1" find these countries.
                // The same happens for "61-" in zone 6.
                if (countryCode.StartsWith("1-"))
                {
                    countryCode = "1";
                }

                emergencyNumbers.Add("911"); // US
                break;
            case 6:
                internationalCallPrefix = "0011";
                longDistanceCallPrefix = string.Empty;
                if (countryCode.StartsWith("61-"))
                {
                    countryCode = "61";
                }

                emergencyNumbers.Add("000"); // AU
                break;
            case 9:
                internationalCallPrefix = "010";
                longDistanceCallPrefix = string.Empty;
                break;
            default:
                // For example, Denmark ("45") is in the set and gets an empty long distance
                // prefix, while Germany ("49") gets "0".
                if (CountriesWithoutLongDistancePrefix.Contains(countryCode))
                {
                    longDistanceCallPrefix = "";
                }
                else
                {
                    longDistanceCallPrefix = "0";
                }

                internationalCallPrefix = "00";
                emergencyNumbers.Add("112"); // EU
                break;
        }

        // If parsing fails, the value is 0, which takes the default case and keeps only the zone's
        // emergency numbers. A zone 9 country without a case below, e.g. "93", ends with an empty
        // set.
        int.TryParse(countryCode, out int intCountryCode);
        switch (intCountryCode)
        {
            case 7: // Russian Federation
                emergencyNumbers.Add("101");
                emergencyNumbers.Add("102");
                emergencyNumbers.Add("103");
                break;
            case 30: // Greece
                emergencyNumbers.Add("100");
                emergencyNumbers.Add("166");
                emergencyNumbers.Add("199");
                break;
            case 32: // Belgium
                emergencyNumbers.Add("100");
                emergencyNumbers.Add("101");
                break;
            case 33: // France
                emergencyNumbers.Add("15");
                emergencyNumbers.Add("17");
                emergencyNumbers.Add("18");
                break;
            case 34: // Spain
                emergencyNumbers.Add("061");
                emergencyNumbers.Add("080");
                emergencyNumbers.Add("091");
                emergencyNumbers.Add("092");
                break;
            case 39: // Italy
                emergencyNumbers.Add("113");
                emergencyNumbers.Add("115");
                emergencyNumbers.Add("118");
                break;
            case 41: // Switzerland
            case 423: // Liechtenstein
                emergencyNumbers.Add("117");
                emergencyNumbers.Add("118");
                emergencyNumbers.Add("144");
                break;
            case 43: // Austria
                emergencyNumbers.Add("133");
                emergencyNumbers.Add("122");
                emergencyNumbers.Add("144");
                break;
            case 44: // United Kingdom
                emergencyNumbers.Add("999");
                break;
            case 47:
                emergencyNumbers.Add("110");
                emergencyNumbers.Add("113");
                break;
            case 48: // Poland
                emergencyNumbers.Add("997");
                emergencyNumbers.Add("998");
                emergencyNumbers.Add("999");
                break;
            case 49: // Germany
                emergencyNumbers.Add("110");
                break;
            case 55: // Brazil
                emergencyNumbers.Add("190");
                emergencyNumbers.Add("192");
                emergencyNumbers.Add("193");
                emergencyNumbers.Add("911");
                break;
            case 64: // NewZeland
                emergencyNumbers.Add("111");
                break;
            case 65: // Singapore
                emergencyNumbers.Add("995");
                emergencyNumbers.Add("999");
                break;
            case 86: // China
                emergencyNumbers.Add("110");
                emergencyNumbers.Add("119");
                emergencyNumbers.Add("120");
                break;
            case 81: // Japan
                emergencyNumbers.Add("110");
                emergencyNumbers.Add("119");
                break;
            case 90: // Turkey
                emergencyNumbers.Add("110");
                emergencyNumbers.Add("155");
                break;
            case 91: // India
                emergencyNumbers.Add("101");
                emergencyNumbers.Add("102");
                emergencyNumbers.Add("103");
                emergencyNumbers.Add("108");
                break;
            case 352: // Luxembourg
                emergencyNumbers.Add("113");
                break;
            case 353: // Ireland
                emergencyNumbers.Add("999");
                break;
            case 962: // Jordan
                emergencyNumbers.Add("112");
                emergencyNumbers.Add("911");
                break;
            case 971: // United Arab Emirates
                emergencyNumbers.Add("997");
                emergencyNumbers.Add("998");
                emergencyNumbers.Add("999");
                break;
            case 972: // Israel
                emergencyNumbers.Add("100");
                emergencyNumbers.Add("101");
                emergencyNumbers.Add("102");
                break;
            default: // Add default emergency numbers (see above)
                break;
        }

        // The stored code is the one after subcode removal, so the record and the dictionary key
        // agree.
        var countryInfo = new CountryInfo(countryCode, internationalCallPrefix, longDistanceCallPrefix,
            countryName, languageCode, emergencyNumbers);

        _countryInfos.Add(countryInfo);
        // The indexer overwrites earlier entries with the same code instead of throwing. The list
        // above still keeps every entry.
        _countryInfosByCountryCode[countryCode] = countryInfo;
        // Collects the two-letter code passed as languageCode, one per call, including countries
        // whose numeric code is shared.
        _supportedCountryCodes.Add(languageCode);
    }

    #endregion
}
