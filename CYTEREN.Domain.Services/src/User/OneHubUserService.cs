/*
 * Fetches users from a gRPC user service and keeps them in a thread-safe in-memory cache keyed by
 * user id. Single-user lookups read the cache first, while paged and search calls always go to the
 * server and pass each returned user through AddOrUpdate, which converts new users and merges
 * known ones into their cached entry. Activation starts an event subscription that applies avatar
 * hash changes to cached users, and teardown empties the cache. Server errors are mostly logged
 * and turned into null, an empty list or an empty byte array instead of being thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalvotro.Onehub.Api.V1.Types;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.User.Models;
using CYTEREN.Domain.Utils;
using CYTEREN.Utils.Extensions;
using UserService = Jalvotro.Onehub.Api.V1.User.UserService.UserServiceClient;

namespace CYTEREN.Domain.Services.User;

public class OneHubUserService : OneHubService<UserService>, IOneHubUserService
{
    /// <summary>
    /// Shared by every lookup path and the avatar event handler; entries live until
    /// CompleteTeardownAsync clears them.
    /// </summary>
    private readonly ConcurrentDictionary<string, OneHubUser> _users = new();

    public OneHubUserService(IOneHubConnectionService oneHubConnectionService = null)
        : base(oneHubConnectionService) { }

    public OneHubUser CacheUser(OneHubUser user)
    {
        if (user != null)
        {
            // If the id is already cached, GetOrAdd returns the cached instance and ignores the
            // argument, so callers should use the return value.
            return _users.GetOrAdd(user.Id, user);
        }

        return null;
    }

    public async Task<OneHubUser> GetUserAsync(string userId)
    {
        ValidateUtils.EnsureNotNullOrEmpty(userId, nameof(userId));

        // A cache hit skips the server, so the result reflects the last fetch, list, search or
        // avatar event rather than current server data.
        if (TryGetCachedUser(userId, out var oneHubUser))
        {
            return oneHubUser;
        }

        try
        {
            var request = new GetUserRequest { UserId = OneHubUtils.ConvertToGrpcUserId(userId) };
            var response = await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.GetUserAsync(request, cancellationToken: cancelToken).ResponseAsync);

            if (response?.User == null)
            {
                Logger.Debug("No user returned");
                return null;
            }

            // Keyed by the requested id, not by the id inside the response.
            var user = AddOrUpdate(userId, response.User);
            LogUserDetails(user);

            return user;
        }
        catch (RpcException rpcEx) when (rpcEx.StatusCode == StatusCode.NotFound)
        {
            Logger.Debug(rpcEx.Message);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }

        return null;
    }

    public async Task<List<OneHubUser>> GetUsersAsync(OneHubUserOrderBy orderBy, OneHubOrderDirection orderDirection,
                                                      int limit, int offset)
    {
        var users = new List<OneHubUser>();

        try
        {
            // Pages are fetched until the limit is met or the server returns a short or empty
            // batch.
            const int MAX_USERS_PER_REQUEST = 50;

            // A limit of 0 means all users are fetched
            var getAll = limit == 0;

            var fetchNextBatch = true;
            while (fetchNextBatch)
            {
                // Example with limit 120: batches request 50, 50, then Math.Min(50, 120 - 100) =
                // 20. With limit 0, every batch asks for 50.
                var actualLimit = getAll ? MAX_USERS_PER_REQUEST : Math.Min(MAX_USERS_PER_REQUEST, limit - users.Count);
                var request = new GetUsersRequest
                              {
                                  OrderBy = (UserOrderBy)orderBy,
                                  OrderDirection = (OrderDirection)orderDirection,
                                  Limit = actualLimit,
                                  Offset = offset
                              };

                var response = await ExecuteWithRetryAsync(async (service, cancelToken) =>
                    await service.GetUsersAsync(request, cancellationToken: cancelToken).ResponseAsync);

                if (response == null || response.Users.Count == 0)
                {
                    Logger.Debug("No users returned");
                    break;
                }

                // Entries without an id are skipped, and WhereNotNull drops nulls from
                // AddOrUpdate, so a batch can add fewer users than it returned.
                users.AddRange(
                    response.Users.Where(user => !string.IsNullOrEmpty(user.UserId?.Id))
                            .Select(user => AddOrUpdate(user.UserId.Id, user))
                            .WhereNotNull()
                            .ToList());
                // This loops over all users gathered so far, not just the current batch.
                // AddOrUpdate has already stored them, so CacheUser returns the existing entries.
                foreach (var user in users)
                {
                    CacheUser(user);
                    LogUserDetails(user);
                }

                /* Stop fetching batches if the requested limit has been reached
                 * or the last batch was smaller than requested
                 */
                if ((!getAll && users.Count >= limit) || response.Users.Count < actualLimit)
                {
                    fetchNextBatch = false;
                }
                else
                {
                    // The offset advances by the requested size, not by the number of users kept.
                    // Example: offset 0 with batches of 50 requests offsets 0, 50, 100.
                    offset += actualLimit;
                }
            }
        }
        catch (Exception e)
        {
            // A failure partway through paging still returns the users gathered in earlier
            // batches.
            Logger.Error(e);
        }

        return users;
    }

    public async Task<List<OneHubUser>> SearchUsersAsync(string searchTerm,
                                                         params OneHubUserSearchType[] userSearchTypes)
    {
        var users = new List<OneHubUser>();

        try
        {
            var request = new SearchUsersRequest
                          {
                              SearchTerm = searchTerm, UserSearchTypes = { userSearchTypes.Cast<UserSearchType>().ToList() }
                          };

            var response = await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.SearchUsersAsync(request, cancellationToken: cancelToken).ResponseAsync);

            if (response == null || response.Users.Count <= 0)
            {
                Logger.Trace("No users returned or response was null: " + searchTerm);
                return users;
            }

            // Results keep server order, and each is merged into the cache as it is read. An
            // exception here returns the users added so far.
            foreach (var user in response.Users)
            {
                var oneHubUser = AddOrUpdate(user.UserId.Id, user);
                users.Add(oneHubUser);
                LogUserDetails(oneHubUser);
            }
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }

        return users;
    }

    public async Task<byte[]> GetAvatarAsync(string userId)
    {
        if (string.IsNullOrEmpty(userId))
        {
            // An empty string is also reported as ArgumentNullException.
            throw new ArgumentNullException(nameof(userId));
        }

        var avatar = Array.Empty<byte>();
        try
        {
            var avatarChunks = new List<byte[]>();
            // Calls Service directly rather than through ExecuteWithRetryAsync, so the stream is
            // not retried.
            using var responseReader = Service.GetAvatar(new GetAvatarRequest { UserId = OneHubUtils.ConvertToGrpcUserId(userId) });
            await foreach (var response in responseReader.ResponseStream.ReadAllAsync())
            {
                avatarChunks.Add(response.AvatarChunk.Data.ToByteArray());
            }

            // Chunks are joined in arrival order. If reading fails partway, this line is not
            // reached and the empty array is returned.
            avatar = avatarChunks.SelectMany(avatarChunk => avatarChunk).ToArray();
        }
        catch (RpcException rpcEx) when (rpcEx.StatusCode == StatusCode.NotFound)
        {
            // A missing avatar returns an empty array without logging. Other errors are logged and
            // also return empty.
            return avatar;
        }
        catch (RpcException rpcEx)
        {
            Logger.Error(rpcEx);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }

        return avatar;
    }

    protected override async Task ActivateServiceAsync()
    {
        await base.ActivateServiceAsync();

        // Only UserAvatarChanged events are handled; other event cases are read and ignored.
        SubscribeEvents(async (service, cancellationToken) =>
        {
            using var stream = service.SubscribeUserEvents(new Empty(), cancellationToken: cancellationToken);

            await foreach (var userEvent in stream.ResponseStream.ReadAllAsync(cancellationToken))
            {
                switch (userEvent.UserEventCase)
                {
                    case UserEventResponse.UserEventOneofCase.UserAvatarChanged:
                        OnUserAvatarChanged(userEvent.UserAvatarChanged);
                        break;
                }
            }
        });
    }

    protected override async Task CompleteTeardownAsync()
    {
        // The cache is emptied before base teardown runs.
        _users.Clear();

        await base.CompleteTeardownAsync();
    }

    private void OnUserAvatarChanged(UserAvatarChangedEvent e)
    {
        var userId = e.UserId.Id;
        Logger.Debug($"Avatar of user {userId} changed");
        // An avatar change for a user who is not cached is dropped with a warning; the user is not
        // fetched.
        if (!TryGetCachedUser(userId, out var oneHubUser))
        {
            Logger.Warn($"Cannot apply avatar change of user {userId}");
            return;
        }

        oneHubUser?.SetAvatarHash(e.AvatarHash);
    }

    private OneHubUser AddOrUpdate(string userId, Jalvotro.Onehub.Api.V1.Types.User user)
    {
        if (string.IsNullOrEmpty(userId))
        {
            return null;
        }

        // A new id stores a converted user. An existing id stores the result of UpdateFromGrpcUser
        // applied to the cached entry. As usual with ConcurrentDictionary, these factories may run
        // more than once under contention.
        return _users.AddOrUpdate(userId,
                                  _ => OneHubUtils.ConvertFromGrpcUser(user),
                                  (key, cachedUser) => OneHubUtils.UpdateFromGrpcUser(user, cachedUser));
    }

    private void LogUserDetails(OneHubUser user)
    {
        if (user == null)
        {
            return;
        }

        Logger.Debug($"User fetched: Id='{user.Id}', Name='{user.Name}'");
    }

    private bool TryGetCachedUser(string userId, out OneHubUser oneHubUser)
    {
        oneHubUser = null;

        try
        {
            // A null key makes TryGetValue throw. The catch logs it and reports a miss.
            return _users.TryGetValue(userId, out oneHubUser);
        }
        catch (Exception e)
        {
            Logger.Error(e);
            return false;
        }
    }

    public string TryResolveUserName(string userId)
    {
        // Reads only the cache and never calls the server. It returns an empty string, not null,
        // when the id is empty, the user is not cached, or the name is empty.
        return string.IsNullOrEmpty(userId) || !TryGetCachedUser(userId, out var user) || user == null ||
               string.IsNullOrEmpty(user.Name)
            ? string.Empty
            : user.Name;
    }
}
