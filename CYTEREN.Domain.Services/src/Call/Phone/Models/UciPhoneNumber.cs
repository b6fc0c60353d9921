/*
 * Phone number with an id and a type, built from a raw number, from a OneHubPhoneNumber or from a
 * UserPhoneNumber of the Java-side types. The type is chosen with fax first, then internal,
 * otherwise other.
 */
using de.cyteren.integration.uci.java.v30.types;
using CYTEREN.Domain.Services.Me.Models;

namespace CYTEREN.Domain.Services.Call.Phone.Models
{
    public class UciPhoneNumber
    {
        public int Id { get; set; }
        public string? Number { get; set; }
        public UciPhoneNumberType NumberType { get; set; }

        public UciPhoneNumber(string number, UciPhoneNumberType numberType)
        {
            // Numbers built from a plain string get id 0.
            Id = 0;
            Number = number;
            NumberType = numberType;
        }

        public UciPhoneNumber(OneHubPhoneNumber phoneNumber)
        {
            // int.Parse throws if the id is null or not a whole number.
            Id = int.Parse(phoneNumber.Id);
            Number = phoneNumber.ResolvedNumber;
            // A number with no country code counts as internal.
            NumberType = GetUciPhoneNumberType(phoneNumber.IsFax, string.IsNullOrEmpty(phoneNumber.CountryCode));
        }

        internal UciPhoneNumber(UserPhoneNumber userPhoneNumber)
        {
            Id = userPhoneNumber.getTelephoneNumberId();
            Number = GetNumber(userPhoneNumber);
            NumberType = GetUciPhoneNumberType(userPhoneNumber.isFaxNumber(), userPhoneNumber.isInternalNumber());
        }

        private string GetNumber(UserPhoneNumber userPhoneNumber)
        {
            var number = userPhoneNumber.getPhoneNumber();

            // Internal numbers are returned as given, without prefixes.
            if (userPhoneNumber.isInternalNumber())
            {
                return number;
            }

            var nationalPrefix = GetNationalPrefix(userPhoneNumber.getNationalPrefix());
            var localPrefix = userPhoneNumber.getLocalPrefix();

            // For example, national prefix "49", local prefix "30" and number "123456" give
            // "+4930123456". A null local prefix adds nothing.
            return nationalPrefix + localPrefix + number;
        }

        private string GetNationalPrefix(string? nationalPrefix)
        {
            // The plus is added only when a national prefix exists, so a number without one
            // carries no international marker.
            if (!string.IsNullOrEmpty(nationalPrefix))
            {
                return "+" + nationalPrefix;
            }
            return string.Empty;
        }

        private UciPhoneNumberType GetUciPhoneNumberType(bool isFaxNumber, bool isInternalNumber)
        {
            // Fax takes precedence, so an internal fax number is still typed as fax.
            if (isFaxNumber)
            {
                return UciPhoneNumberType.PhoneNumberFax;
            }

            if (isInternalNumber)
            {
                return UciPhoneNumberType.PhoneNumberInternal;
            }

            return UciPhoneNumberType.PhoneNumberOther;
        }
    }
}
