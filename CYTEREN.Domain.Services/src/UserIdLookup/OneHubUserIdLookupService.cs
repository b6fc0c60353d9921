/*
 * Resolves a user's full set of identifiers over gRPC from any one of them: account id, user id or
 * OneHub user id. Each method sets just one field of a GetUserIdentifiersRequest and sends it
 * through the base class's ExecuteWithRetryAsync. It maps the reply into OneHubUserIds. Argument
 * validation runs before the try block, so its failures reach the caller. Every other failure, and
 * a reply without identifiers, is logged and turned into a null result.
 */
using Jalvotro.Onehub.Api.V1.Useridlookup;
using Grpc.Core;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.UserIdLookup.Models;
using CYTEREN.Domain.Utils;
using System;
using System.Threading.Tasks;

namespace CYTEREN.Domain.Services.UserIdLookup;

public class OneHubUserIdLookupService(IOneHubConnectionService oneHubConnectionService = null)
    : OneHubService<UserIdLookupService.UserIdLookupServiceClient>(oneHubConnectionService),
        IOneHubUserIdLookupService
{
    public async Task<OneHubUserIds?> GetUserIdsFromAccountId(string accountId)
    {
        ValidateUtils.EnsureNotNullOrEmpty(accountId, nameof(accountId));

        try
        {
            // The account id is sent as given, unlike the other two lookups, which convert their
            // id through OneHubUtils first.
            var request = new GetUserIdentifiersRequest
            {
                UserIdentifier = new UserIdentifier
                {
                    AccountId = accountId
                }
            };

            // The lambda receives the client and cancellation token from the base class. It awaits
            // only the response message, not headers or trailers.
            var response = await ExecuteWithRetryAsync(async (service, cancelToken) => await service.GetUserIdentifiersAsync(request, cancellationToken: cancelToken).ResponseAsync);

            // Treats both a null response and a reply with no identifier block as "not found"
            // rather than an error.
            if (response?.UserIdentifiers is null)
            {
                Logger.Debug("Response was null");
                return null;
            }

            // Sub-messages missing from the reply become null fields in the result instead of
            // throwing.
            return new OneHubUserIds(response.UserIdentifiers.AccountId, response.UserIdentifiers.UserId?.Id, response.UserIdentifiers.OneHubUserId?.Id);
        }
        catch (RpcException e) when (e.StatusCode == StatusCode.NotFound)
        {
            // NotFound is an expected outcome, so it is logged at debug level only.
            Logger.Debug(e.Message);
            return null;
        }
        catch (Exception e)
        {
            // Any other failure is logged as an error but still returns null, so callers cannot
            // tell it apart from "not found".
            Logger.Error(e);
            return null;
        }
    }

    public async Task<OneHubUserIds?> GetUserIdsFromUserId(string userId)
    {
        ValidateUtils.EnsureNotNullOrEmpty(userId, nameof(userId));

        try
        {
            // Same flow as the account lookup, keyed by the converted user id.
            var request = new GetUserIdentifiersRequest
            {
                UserIdentifier = new UserIdentifier
                {
                    UserId = OneHubUtils.ConvertToGrpcUserId(userId),
                }
            };

            var response = await ExecuteWithRetryAsync(async (service, cancelToken) => await service.GetUserIdentifiersAsync(request, cancellationToken: cancelToken).ResponseAsync);

            if (response?.UserIdentifiers is null)
            {
                Logger.Debug("Response was null");
                return null;
            }

            return new OneHubUserIds(response.UserIdentifiers.AccountId, response.UserIdentifiers.UserId?.Id, response.UserIdentifiers.OneHubUserId?.Id);
        }
        catch (RpcException e) when (e.StatusCode == StatusCode.NotFound)
        {
            Logger.Debug(e.Message);
            return null;
        }
        catch (Exception e)
        {
            Logger.Error(e);
            return null;
        }
    }

    public async Task<OneHubUserIds?> GetUserIdsFromOneHubUserId(string oneHubUserId)
    {
        ValidateUtils.EnsureNotNullOrEmpty(oneHubUserId, nameof(oneHubUserId));

        try
        {
            // Same flow again, keyed by the converted OneHub user id.
            var request = new GetUserIdentifiersRequest
            {
                UserIdentifier = new UserIdentifier
                {
                    OneHubUserId = OneHubUtils.ConvertToGrpcUserId(oneHubUserId),
                }
            };

            var response = await ExecuteWithRetryAsync(async (service, cancelToken) => await service.GetUserIdentifiersAsync(request, cancellationToken: cancelToken).ResponseAsync);

            if (response?.UserIdentifiers is null)
            {
                Logger.Debug("Response was null");
                return null;
            }

            return new OneHubUserIds(response.UserIdentifiers.AccountId, response.UserIdentifiers.UserId?.Id, response.UserIdentifiers.OneHubUserId?.Id);
        }
        catch (RpcException e) when (e.StatusCode == StatusCode.NotFound)
        {
            Logger.Debug(e.Message);
            return null;
        }
        catch (Exception e)
        {
            Logger.Error(e);
            return null;
        }
    }
}
