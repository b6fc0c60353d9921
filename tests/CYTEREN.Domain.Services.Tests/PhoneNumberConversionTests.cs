/*
 * Checks the registered phone-number converter against the server's line configuration. The tests
 * cover the prefixes it reports, how raw numbers from each PhoneNumberSource are cleaned into dial
 * strings, conversion to canonical, international and national forms, and optional stripping of
 * the own country code. The last test builds a converter directly with its own settings to show
 * the hiding behaviour.
 */
using CYTEREN.Domain.Services.Call.Phone;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Call.Phone.Models;
using static CYTEREN.Domain.Services.Call.Phone.Models.PhoneNumberSource;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>
/// The registered converter works with the server's line configuration (country 49, Alice's area code 30 from her
/// external number, outside-line prefix 0, extensions 200–299, service numbers 110 and 112).
/// </summary>
[Collection(DomainServicesCollection.Name)]
public class PhoneNumberConversionTests
{
    /// <summary>
    /// The converter is fetched from the fixture on each access.
    /// </summary>
    private static IPhoneNumberConverterService Converter => Get<IPhoneNumberConverterService>();

    [Fact]
    public void ConverterTakesTheServersLineConfiguration()
    {
        // The outside-line prefix and the long-distance prefix are both "0", and "00" starts
        // international calls.
        Assert.Equal(("49", "30", "00", "0", "0"), (Converter.CountryCode, Converter.AreaCode, Converter.InternationalCallPrefix, Converter.LongDistanceCallPrefix, Converter.PublicAccessPrefix));
    }

    [Theory]
    [InlineData("201", IsUserInput, "201")] // extension
    [InlineData("110", IsUserInput, "110")] // service number
    [InlineData("00301234567", IsUserInput, "+49301234567")] // outside line + national
    [InlineData("00033145454545", IsUciCallerId, "+33145454545")] // outside line + international
    [InlineData("01234567", IsUserInput, "+49301234567")] // outside line + local number
    [InlineData("030 1234567", IsFromAddressbook, "+49301234567")] // national, no outside line
    [InlineData("0033 1 45 45 45 45", IsFromOffice, "+33145454545")] // international
    [InlineData("+49 (0)30 1234-567", IsFromAddressbook, "+49301234567")] // canonical with the obsolete zero
    [InlineData("tel:+4930123", IsUciCallerId, "+4930123")] // call link
    [InlineData("**1*00301234", IsUserInput, "**1*+49301234")] // line selection kept in front
    [InlineData("a12345", IsUserInput, "a12345")] // function key
    [InlineData("abc", IsUserInput, "")]
    public void DialStringsAreCleanedAndCanonical(string number, PhoneNumberSource source, string dialString)
    {
        Assert.Equal(dialString, Converter.CleanAndFixDialString(number, source));
        // A number counts as valid exactly when cleaning leaves a non-empty dial string, so "abc"
        // is invalid.
        Assert.Equal(dialString != "", Converter.IsValidPhoneNumber(number, source));
    }

    [Theory]
    [InlineData("030 1234567", "+49301234567", "0049301234567", "0301234567", "0301234567")]
    [InlineData("0033 1 45 45 45 45", "+33145454545", "0033145454545", "0033145454545", "0033145454545")]
    [InlineData("+4989555010", "+4989555010", "004989555010", "089555010", "004989555010")]
    [InlineData("201", "201", "201", "201", "201")]
    public void NumbersAreConvertedToEachForm(string number, string canonical, string international, string national, string dialledAsIs)
    {
        Assert.Equal(canonical, Converter.ConvertPhoneNumber(number, IsFromAddressbook, PhoneNumberFormat.Canonical));
        Assert.Equal(international, Converter.ConvertPhoneNumber(number, IsFromAddressbook, PhoneNumberFormat.International));
        Assert.Equal(national, Converter.ConvertPhoneNumber(number, IsFromAddressbook, PhoneNumberFormat.National));
        // The out values come in this order: without the outside line, without the own country
        // code (equal to the national form), and canonical.
        Converter.ConvertPhoneNumber(number, IsFromAddressbook, out var withoutOutsideLine, out var withoutOwnCountryCode, out var canonicalToo);
        Assert.Equal((dialledAsIs, national, canonical), (withoutOutsideLine, withoutOwnCountryCode, canonicalToo));
    }

    [Fact]
    public void OwnCountryCodeIsStrippedOnlyWhenConfigured()
    {
        // The registered converter does not hide the own country code, so the number is returned
        // unchanged.
        Assert.Equal("0049301234", Converter.StripOwnCountryCodeIfConfigured("0049301234", IsFromAddressbook));
        var hiding = new PhoneNumberConverterService("0", "30", "49", hideOwnCountryCode: true);
        Assert.Equal("0301234", hiding.StripOwnCountryCodeIfConfigured("0049301234", IsFromAddressbook));
        Assert.Equal("00301234", hiding.StripOwnCountryCodeIfConfigured("00049301234", IsUciCallerId));
        // A foreign country code is never stripped.
        Assert.Equal("0033145", hiding.StripOwnCountryCodeIfConfigured("0033145", IsFromAddressbook));
    }
}
