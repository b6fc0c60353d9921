namespace de.cyteren.integration.uci.java.v30.types;

/// <summary>
/// A user's phone number as the phone system's UCI interface hands it over (a Java bean, hence the
/// getter names): an internal number is the extension alone, an external one is split into national
/// prefix (country code), local prefix (area code) and number.
/// </summary>
public class UserPhoneNumber(int telephoneNumberId, string phoneNumber, string? nationalPrefix, string? localPrefix, bool internalNumber, bool faxNumber)
{
    public int getTelephoneNumberId() => telephoneNumberId;

    public string getPhoneNumber() => phoneNumber;

    public string? getNationalPrefix() => nationalPrefix;

    public string? getLocalPrefix() => localPrefix;

    public bool isInternalNumber() => internalNumber;

    public bool isFaxNumber() => faxNumber;
}
