using CYTEREN.Domain.Services.Call.Phone.Models;

namespace CYTEREN.Domain.Services.Call.Phone.Interfaces;

/// <summary>
/// Prefix and code settings drive every conversion below; change them before converting.
/// </summary>
public interface IPhoneNumberConverterService
{
    string CountryCode { get; set; }
    string AreaCode { get; set; }
    string InternationalCallPrefix { get; set; }
    string LongDistanceCallPrefix { get; set; }
    string PublicAccessPrefix { get; set; }
    bool HideOwnCountryCode { get; set; }
    /// <summary>
    /// Call before re-adding ranges, or old ranges stay in force alongside the new ones.
    /// </summary>
    void ClearInternalNumberRanges();
    /// <summary>
    /// firstNumber and lastNumber bound the range; isFederation marks ranges that reach other
    /// systems.
    /// </summary>
    void AddInternalNumberRange(string prefix, uint firstNumber, uint lastNumber, bool isFederation);
    /// <summary>
    /// Replaces the service number list given earlier.
    /// </summary>
    void SetServiceNumbers(List<string> serviceNumbers);
    /// <summary>
    /// Returns the number unchanged unless HideOwnCountryCode is set.
    /// </summary>
    string StripOwnCountryCodeIfConfigured(string phoneNumber, PhoneNumberSource source);

    /// <summary>
    ///     Convert a phone number.
    /// </summary>
    /// <param name="phoneNumber">Phone number to convert</param>
    /// <param name="phoneNumberSource">Source of the phone number</param>
    /// <param name="numberWithoutPublicAccessPrefix">Phone number without public access prefix</param>
    /// <param name="numberWithoutOwnCountryCode">Phone number without own country code</param>
    /// <param name="canonicalNumber">Canonical form of phone number</param>
    void ConvertPhoneNumber(string phoneNumber, PhoneNumberSource phoneNumberSource,
        out string numberWithoutPublicAccessPrefix, out string numberWithoutOwnCountryCode,
        out string canonicalNumber);

    /// <summary>
    ///     Convert a phone number.
    /// </summary>
    /// <param name="phoneNumber">Phone number to convert</param>
    /// <param name="phoneNumberSource">Source of the phone number</param>
    /// <param name="phoneNumberFormat">Format of the phone number</param>
    string ConvertPhoneNumber(string phoneNumber, PhoneNumberSource phoneNumberSource,
        PhoneNumberFormat phoneNumberFormat);

    /// <summary>
    ///     Removes unwanted characters from a phone number that is dialled.
    /// </summary>
    /// <param name="phoneNumber">Number to clear.</param>
    /// <param name="phoneNumberSource">The source of the phone number.</param>
    /// <returns>Phone number with only wanted characters.</returns>
    string CleanAndFixDialString(string phoneNumber, PhoneNumberSource phoneNumberSource);

    /// <summary>
    /// Checks whether the phone number is valid regarding network or non-network phone number sources.
    /// </summary>
    bool IsValidPhoneNumber(string phoneNumber, PhoneNumberSource phoneNumberSource);

    /// <summary>
    /// Normalize a phone number to a consistent format that can be used for comparison.
    /// </summary>
    string NormalizeNumber(string phoneNumber, PhoneNumberSource phoneNumberSource);
}
