/*
 * Contact fields usable as the orderBy key of GetContactsAsync; Unspecified is the zero default.
 */
namespace CYTEREN.Domain.Services.Contact.Models;

public enum OneHubContactDisplayType
{
    Unspecified,
    Name,
    Surname,
    Salutation,
    Title,
    Email,
    Country,
    City,
    State,
    PostalCode,
    Street,
    Url,
    Company,
    Messenger,
    Birthday,
    Note,
    JobTitle,
    PhoneNumber,
    PrivatePhoneNumber,
    OfficePhoneNumber,
    MobilePhoneNumber,
    FaxNumber,
    Description,
    UserDefined,
}
