/*
 * Kind of phone number an entry holds: internal, office, company, mobile, home, or a fax variant.
 */
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Call.Phone.Models;

public enum UciPhoneNumberType
{
    PhoneNumberInternal,

    PhoneNumberOffice,

    PhoneNumberCompany,

    PhoneNumberOther,

    PhoneNumberMobile,

    PhoneNumberHome,

    PhoneNumberFax,

    PhoneNumberFaxHome,

    PhoneNumberFaxOther,
}
