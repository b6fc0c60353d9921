/*
 * Records where a dialled number came from, such as user input, address book or CRM.
 */
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Call.Phone.Models;

public enum PhoneNumberSource
{
    IsUciCallerId,
    IsUciCallList,
    IsUserInput,
    IsFromTapi,
    IsFromOffice,
    IsFromAddressbook,
    IsFromCRM,
    IsFromUnknownSource,
}
