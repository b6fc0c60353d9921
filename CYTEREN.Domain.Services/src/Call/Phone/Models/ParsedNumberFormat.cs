/*
 * Categories a parsed phone number string can fall into, from empty through invalid or unknown.
 */
namespace CYTEREN.Domain.Services.Call.Phone.Models;

public enum ParsedNumberFormat
{
    IsEmpty,

    IsAsteriskCode,

    IsFunctionKeyId,

    IsCanonicalNumber,

    IsDtmfCode,

    IsInternalNumber,

    IsInternationalNumber,

    IsNationalNumber,

    IsMsn,

    IsServiceNumber,

    IsInvalidNumber,

    IsUnknown,
}
