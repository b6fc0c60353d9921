/*
 * Mirrors the API's PhoneType values, so casting between the two enums keeps each member.
 */
using Jalvotro.Onehub.Api.V1.Types;

namespace CYTEREN.Domain.Services.Call.Phone.Models
{
    public enum OneHubPhoneType
    {
        Unspecified = PhoneType.Unspecified,

        User = PhoneType.User,

        Teamwork = PhoneType.Teamwork,

        Neon = PhoneType.Neon
    }
}
