/*
 * Sort keys for fax queries; Unspecified is the zero default.
 */
namespace CYTEREN.Domain.Services.Fax.Models;

public enum OneHubFaxOrderBy
{
    Unspecified,

    Id,

    Time,

    Partial,
}
