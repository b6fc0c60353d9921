/*
 * Asks the server for a NEON access token through the retrying client call of the OneHubService
 * base class. A missing token and any exception both give null, with the reason logged, so callers
 * must treat null as having no token.
 */
using System;
using System.Threading.Tasks;
using Jalvotro.Onehub.Api.V1.Sfpbx.Neon;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Utils.Extensions;

namespace CYTEREN.Domain.Services.Neon;

public class OneHubNeonService
(
    IOneHubConnectionService oneHubConnectionService = null
)

    : OneHubService<Jalvotro.Onehub.Api.V1.Sfpbx.Neon.NeonService.NeonServiceClient>(oneHubConnectionService),
      IOneHubNeonService
{
    public async Task<string> GetTokenAsync()
    {
        try
        {
            var response = await ExecuteWithRetryAsync(async (service, cancelToken) =>
            {
                return await service.GetNeonTokenAsync(new(), cancellationToken: cancelToken);
            });

            // Covers both a null response and a response without a token.
            if (response?.Token is null)
            {
                Logger.Debug("No access token returned");
                return null;
            }

            return response.Token;
        }
        catch (Exception e)
        {
            Logger.Error(e);
            return null;
        }
    }
}
