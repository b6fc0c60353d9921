/*
 * Three styles for writing a phone number: canonical, international or national.
 */
namespace CYTEREN.Domain.Services.Call.Phone.Models;

public enum PhoneNumberFormat
{
    Canonical,

    International,

    National,
}
