/*
 * Mirrors the API's OrderDirection values, so a cast in either direction keeps the member.
 */
using Jalvotro.Onehub.Api.V1.Types;

namespace CYTEREN.Domain.Services.Common
{
    public enum OneHubOrderDirection
    {
        Unspecified = OrderDirection.Unspecified,

        Desc = OrderDirection.Desc,

        Asc = OrderDirection.Asc
    }
}
