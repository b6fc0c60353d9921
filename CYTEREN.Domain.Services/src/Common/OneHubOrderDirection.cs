/*
 * Sort direction for OneHub queries; Unspecified is the zero default.
 */
namespace CYTEREN.Domain.Services.Common;

public enum OneHubOrderDirection
{
    Unspecified,

    Ascending,

    Descending,
}
