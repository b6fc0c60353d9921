/*
 * Keeps a local cache of OneHub favorite groups and their favorites, and sends change requests for
 * them to the server over gRPC. The create, rename, move and delete methods only send a request
 * and log any failure; they never touch the cache. The cache changes only when events arrive on
 * the stream opened in ActivateServiceAsync, and each handler routes its event into the SourceList
 * and the two id-keyed dictionaries. The handlers change those collections inside
 * ExecuteLockedAsync, keeping every favorite of a cached group present in both dictionaries.
 * Teardown disposes and clears all of this before the base teardown runs.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalvotro.Onehub.Api.V1;
using Jalvotro.Onehub.Api.V1.Favorite;
using DynamicData;
using static Jalvotro.Onehub.Api.V1.Favorite.FavoriteService;
using Grpc.Core;
using Google.Protobuf.WellKnownTypes;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Favorite.Models;
using CYTEREN.Domain.Utils;
using Logger = CYTEREN.Utils.Logging.Logger;

#endregion

namespace CYTEREN.Domain.Services.Favorite;

/// <summary>
/// Provides service methods for reading and modifying OneHub favorite groups/favorites and
/// reacting to corresponding favorite events.
/// </summary>
public class OneHubFavoriteService : OneHubService<FavoriteServiceClient>, IOneHubFavoriteService
{
    /// <summary>
    /// The collection of cached favorite groups.
    /// </summary>
    private readonly SourceList<OneHubFavoriteGroup> _favoriteGroups = new();

    /// <summary>
    /// Utility object to find favorites by id faster.
    /// </summary>
    private readonly Dictionary<string, OneHubFavorite> _favorites = new();

    /// <summary>
    /// Utility object to find corresponding favorite groups by favorite id faster.
    /// </summary>
    private readonly Dictionary<string, OneHubFavoriteGroup> _favoriteToGroup = new();

    /// <summary>
    /// Creates a OneHubFavoriteService with a given OneHubConnectionService, usually obtained from the app's DI container.
    /// </summary>
    /// <param name="oneHubConnectionService">The OneHubConnectionService to use for gRPC requests.</param>
    public OneHubFavoriteService(IOneHubConnectionService? oneHubConnectionService = null) :
        base(oneHubConnectionService)
    {
    }

    /// <summary>
    /// Returns a change set of favorite groups.
    /// </summary>
    /// <returns>The change set of favorite groups.</returns>
    public IObservable<IChangeSet<OneHubFavoriteGroup>> Connect() =>
        _favoriteGroups.Connect();

    /// <inheritdoc />
    public IEnumerable<OneHubFavoriteGroup> GetFavoriteCategories() =>
        _favoriteGroups.Items;

    /// <inheritdoc />
    public async Task CreateFavoriteCategoryAsync(string name, int position,
        List<IOneHubNewFavorite> newFavorites)
    {
        // These checks run outside the try block, so anything they throw reaches the caller;
        // failures of the request itself are only logged below.
        ValidateUtils.EnsureNotNullOrEmpty(name, nameof(name));
        ValidateUtils.EnsurePositive(position, nameof(position));
        ValidateUtils.EnsureNotNull(newFavorites, nameof(newFavorites));
        
        // The catch swallows every exception, so the returned task completes normally whether or
        // not the server accepted the request. The new group appears in the cache only when the
        // matching FavoriteGroupCreated event comes back on the event stream.
        try
        {
            // The collection initializer adds each element of the projection to the repeated
            // Favorites field, converting every entry with ConvertToGrpcNewFavorite; an empty list
            // creates a group with no favorites.
            var request = new CreateFavoriteGroupRequest
            {
                Name = name, Position = position,
                Favorites = { newFavorites.Select(OneHubUtils.ConvertToGrpcNewFavorite) }
            };
            // The request is built once outside the delegate, so whatever number of times the base
            // class invokes it, the same message is sent, with the cancellation token the base
            // class supplies.
            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.CreateFavoriteGroupAsync(request,
                    cancellationToken: cancelToken).ResponseAsync);
        }
        catch
        (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <inheritdoc />
    public async Task CreateUserFavoriteAsync(string favoriteGroupId, string name, int position, string userId)
    {
        ValidateUtils.EnsureNotNullOrEmpty(favoriteGroupId, nameof(favoriteGroupId));
        ValidateUtils.EnsureNotNullOrEmpty(name, nameof(name));
        ValidateUtils.EnsurePositive(position, nameof(position));
        ValidateUtils.EnsureNotNullOrEmpty(userId, nameof(userId));
        
        try
        {
            // The three CreateXFavoriteAsync methods build the same request and differ only in
            // which target field of NewFavorite they fill: UserId here, GroupId or
            // DirectCallPhoneNumber in the others.
            var request = new CreateFavoriteRequest
            {
                FavoriteGroupId = new FavoriteGroupId { Id = favoriteGroupId },
                NewFavorite = new NewFavorite
                    { Name = name, Position = position, UserId = OneHubUtils.ConvertToGrpcUserId(userId) }
            };
            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.CreateFavoriteAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch
        (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <inheritdoc />
    public async Task CreateCategoryFavoriteAsync(string favoriteGroupId, string name, int position, string groupId)
    {
        ValidateUtils.EnsureNotNullOrEmpty(favoriteGroupId, nameof(favoriteGroupId));
        ValidateUtils.EnsureNotNullOrEmpty(name, nameof(name));
        ValidateUtils.EnsurePositive(position, nameof(position));
        ValidateUtils.EnsureNotNullOrEmpty(groupId, nameof(groupId));
        
        try
        {
            // groupId is the target group of the favorite, converted with ConvertToGrpcGroupId;
            // favoriteGroupId is the favorite group that will contain it.
            var request = new CreateFavoriteRequest
            {
                FavoriteGroupId = new FavoriteGroupId { Id = favoriteGroupId },
                NewFavorite = new NewFavorite
                    { Name = name, Position = position, GroupId = OneHubUtils.ConvertToGrpcGroupId(groupId) }
            };
            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.CreateFavoriteAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch
        (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <inheritdoc />
    public async Task CreateDirectCallFavoriteAsync(string favoriteGroupId, string name, int position,
        string phoneNumber)
    {
        ValidateUtils.EnsureNotNullOrEmpty(favoriteGroupId, nameof(favoriteGroupId));
        ValidateUtils.EnsureNotNullOrEmpty(name, nameof(name));
        ValidateUtils.EnsurePositive(position, nameof(position));
        ValidateUtils.EnsureNotNullOrEmpty(phoneNumber, nameof(phoneNumber));
        
        try
        {
            // The phone number goes into the request as given, with no conversion, unlike the user
            // and group targets.
            var request = new CreateFavoriteRequest
            {
                FavoriteGroupId = new FavoriteGroupId { Id = favoriteGroupId },
                NewFavorite = new NewFavorite { Name = name, Position = position, DirectCallPhoneNumber = phoneNumber }
            };
            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.CreateFavoriteAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch
        (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <inheritdoc />
    public async Task RenameFavoriteCategoryAsync(string favoriteGroupId, string name)
    {
        ValidateUtils.EnsureNotNullOrEmpty(favoriteGroupId, nameof(favoriteGroupId));
        // The name is only checked for null, so an empty string passes here, while the create
        // methods require a non-empty name.
        ValidateUtils.EnsureNotNull(name, nameof(name));
        
        try
        {
            var request = new RenameFavoriteGroupRequest
            {
                FavoriteGroupId = new FavoriteGroupId { Id = favoriteGroupId },
                Name = name
            };
            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.RenameFavoriteGroupAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch
        (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <inheritdoc />
    public async Task RenameFavoriteAsync(string favoriteId, string name)
    {
        ValidateUtils.EnsureNotNullOrEmpty(favoriteId, nameof(favoriteId));
        // As with group renaming, an empty name is accepted; the cached favorite is renamed only
        // when the FavoriteNameChanged event arrives.
        ValidateUtils.EnsureNotNull(name, nameof(name));
        
        try
        {
            var request = new RenameFavoriteRequest { FavoriteId = new FavoriteId { Id = favoriteId }, Name = name };
            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.RenameFavoriteAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch
        (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <inheritdoc />
    public async Task MoveFavoriteCategoryAsync(string favoriteGroupId, int position)
    {
        ValidateUtils.EnsureNotNullOrEmpty(favoriteGroupId, nameof(favoriteGroupId));
        ValidateUtils.EnsurePositive(position, nameof(position));
        
        try
        {
            // Only the position inside the current order is sent; the group is identified but not
            // changed.
            var request = new MoveFavoriteGroupRequest
            {
                FavoriteGroupId = new FavoriteGroupId { Id = favoriteGroupId },
                Position = position
            };
            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.MoveFavoriteGroupAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch
        (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <inheritdoc />
    public async Task MoveFavoriteAsync(string favoriteId, int position)
    {
        ValidateUtils.EnsureNotNullOrEmpty(favoriteId, nameof(favoriteId));
        ValidateUtils.EnsurePositive(position, nameof(position));
        
        try
        {
            // Setting Position rather than GroupPosition keeps the favorite in its current group;
            // MoveFavoriteToAnotherGroupAsync uses the same request type with the other field.
            var request = new MoveFavoriteRequest
            {
                FavoriteId = new FavoriteId { Id = favoriteId },
                Position = position
            };
            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.MoveFavoriteAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch
        (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <inheritdoc />
    public async Task MoveFavoriteToAnotherGroupAsync(string favoriteId, string favoriteGroupId, int groupPosition)
    {
        ValidateUtils.EnsureNotNullOrEmpty(favoriteId, nameof(favoriteId));
        ValidateUtils.EnsureNotNullOrEmpty(favoriteGroupId, nameof(favoriteGroupId));
        ValidateUtils.EnsurePositive(groupPosition, nameof(groupPosition));
        
        try
        {
            // GroupPosition carries both the destination group and the position inside it, so one
            // request moves the favorite and places it.
            var request = new MoveFavoriteRequest
            {
                FavoriteId = new FavoriteId { Id = favoriteId },
                GroupPosition = new NewGroupPosition
                {
                    FavoriteGroupId = new FavoriteGroupId { Id = favoriteGroupId },
                    Position = groupPosition
                }
            };
            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.MoveFavoriteAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch
        (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <inheritdoc />
    public async Task DeleteFavoriteCategoryAsync(string favoriteGroupId)
    {
        ValidateUtils.EnsureNotNullOrEmpty(favoriteGroupId, nameof(favoriteGroupId));
        
        try
        {
            // The cached group and its favorites are removed and disposed only when the
            // FavoriteGroupDeleted event arrives.
            var request = new DeleteFavoriteGroupRequest { FavoriteGroupId = new FavoriteGroupId { Id = favoriteGroupId } };
            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.DeleteFavoriteGroupAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch
        (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <inheritdoc />
    public async Task DeleteFavoriteAsync(string favoriteId)
    {
        ValidateUtils.EnsureNotNullOrEmpty(favoriteId, nameof(favoriteId));
        
        try
        {
            // The cached favorite stays until the FavoriteDeleted event is handled by
            // OnFavoriteDeletedAsync.
            var request = new DeleteFavoriteRequest { FavoriteId = new FavoriteId { Id = favoriteId } };
            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.DeleteFavoriteAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch
        (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <inheritdoc />
    protected override async Task ActivateServiceAsync()
    {
        // Base activation runs first, then the event subscription is registered with the base
        // class, which supplies the client and cancellation token.
        await base.ActivateServiceAsync();
        SubscribeEvents(async (service, cancellationToken) =>
        {
            // The using declaration disposes the streaming call when the loop ends, whether by
            // stream completion, cancellation or an exception.
            using var stream = service.SubscribeFavoritesEvents(new Empty(), cancellationToken: cancellationToken);
            await foreach (var evt in stream.ResponseStream.ReadAllAsync(cancellationToken))
            {
                // Each handler is awaited before the next event is read, so cache changes are
                // applied strictly in stream order; event cases not listed here are ignored.
                switch (evt.FavoriteEventCase)
                {
                    case FavoriteEventResponse.FavoriteEventOneofCase.FavoriteCreated:
                        await OnFavoriteCreatedAsync(evt.FavoriteCreated);
                        break;
                    case FavoriteEventResponse.FavoriteEventOneofCase.FavoriteGroupCreated:
                        await OnFavoriteGroupCreatedAsync(evt.FavoriteGroupCreated);
                        break;
                    case FavoriteEventResponse.FavoriteEventOneofCase.FavoriteNameChanged:
                        await OnFavoriteNameChangedAsync(evt.FavoriteNameChanged);
                        break;
                    case FavoriteEventResponse.FavoriteEventOneofCase.FavoriteGroupNameChanged:
                        await OnFavoriteGroupNameChangedAsync(evt.FavoriteGroupNameChanged);
                        break;
                    case FavoriteEventResponse.FavoriteEventOneofCase.FavoritePositionChanged:
                        await OnFavoritePositionChangedAsync(evt.FavoritePositionChanged);
                        break;
                    case FavoriteEventResponse.FavoriteEventOneofCase.FavoriteGroupPositionChanged:
                        await OnFavoriteGroupPositionChangedAsync(evt.FavoriteGroupPositionChanged);
                        break;
                    case FavoriteEventResponse.FavoriteEventOneofCase.FavoriteDeleted:
                        await OnFavoriteDeletedAsync(evt.FavoriteDeleted);
                        break;
                    case FavoriteEventResponse.FavoriteEventOneofCase.FavoriteGroupDeleted:
                        await OnFavoriteGroupDeletedAsync(evt.FavoriteGroupDeleted);
                        break;
                    case FavoriteEventResponse.FavoriteEventOneofCase.FavoritesReplaced:
                        await OnFavoritesReplacedAsync(evt.FavoritesReplaced);
                        break;
                }
            }
        });
    }

    /// <inheritdoc />
    protected override async Task CompleteTeardownAsync()
    {
        // Every cached group and favorite is disposed and all three collections emptied before the
        // base teardown, so a later activation starts from an empty cache.
        foreach (var favoriteGroup in _favoriteGroups.Items)
            favoriteGroup.Dispose();
        _favoriteGroups.Clear();
        foreach (var favorite in _favorites.Values)
            favorite.Dispose();
        _favorites.Clear();
        _favoriteToGroup.Clear();
        await base.CompleteTeardownAsync();
    }

    /// <summary>
    /// Applies a server-side favorite creation; if the containing group is not cached, the event is
    /// dropped with a warning.
    /// </summary>
    private async Task OnFavoriteCreatedAsync(FavoriteCreatedEvent e)
    {
        var favoriteGroupId = e.FavoriteGroupId.Id;
        var favoriteId = e.Favorite.FavoriteId.Id;
        Logger.Debug($"Favorite with id {favoriteId} created in group with id {favoriteGroupId}");
        var favoriteGroup = await GetCachedFavoriteGroupAsync(favoriteGroupId);
        if (favoriteGroup == null)
        {
            Logger.Warn($"The creation of favorite of id {favoriteId} could not be applied");
            return;
        }

        // The conversion runs outside the lock; only the collection updates are done while holding
        // it.
        var favorite = OneHubUtils.ConvertFromGrpcFavorite(e.Favorite);
        await ExecuteLockedAsync(() =>
        {
            // Dictionary.Add throws on a duplicate key, so a second creation event for the same id
            // fails at this line before the group's Favorites is changed.
            _favorites.Add(favoriteId, favorite);
            _favoriteToGroup.Add(favoriteId, favoriteGroup);
            favoriteGroup.Favorites.Add(favorite);
        });
    }

    private async Task OnFavoriteGroupCreatedAsync(FavoriteGroupCreatedEvent e)
    {
        // One event can carry several groups, each handled on its own; a group whose id is already
        // cached is skipped, so a repeated event does not add it twice.
        foreach (var favoriteGroup in e.FavoriteGroups)
        {
            var favoriteGroupId = favoriteGroup.FavoriteGroupId.Id;
            Logger.Debug($"Favorite group with id {favoriteGroupId} created");
            var existingFavoriteGroup = await GetCachedFavoriteGroupAsync(favoriteGroupId);
            if (existingFavoriteGroup != null)
            {
                Logger.Warn($"The creation of favorite group of id {favoriteGroupId} could not be applied");
                continue;
            }

            var newFavoriteGroup = OneHubUtils.ConvertFromGrpcFavoriteGroup(favoriteGroup);
            // The lookup above and this update take the lock separately, once per group rather
            // than once for the whole event.
            await ExecuteLockedAsync(() =>
            {
                // The favorites are indexed before the group is added to the SourceList, keeping
                // the rule that every favorite in a cached group is present in both dictionaries.
                foreach (var favorite in newFavoriteGroup.Favorites)
                {
                    _favorites.Add(favorite.Id, favorite);
                    _favoriteToGroup.Add(favorite.Id, newFavoriteGroup);
                }

                _favoriteGroups.Add(newFavoriteGroup);
            });
        }
    }

    private async Task OnFavoriteNameChangedAsync(FavoriteNameChangedEvent e)
    {
        var favoriteId = e.FavoriteId.Id;
        Logger.Debug($"Favorite name with id {favoriteId} was changed");
        var favorite = await GetCachedFavoriteAsync(favoriteId);
        if (favorite == null)
        {
            Logger.Warn($"The name change of the favorite of id {favoriteId} could not be applied");
            return;
        }

        // The cached object is updated in place without taking the lock.
        favorite.SetName(e.Name);
    }

    private async Task OnFavoriteGroupNameChangedAsync(FavoriteGroupNameChangedEvent e)
    {
        var favoriteGroupId = e.FavoriteGroupId.Id;
        Logger.Debug($"Favorite group name with id {favoriteGroupId} was changed");
        var favoriteGroup = await GetCachedFavoriteGroupAsync(favoriteGroupId);
        if (favoriteGroup == null)
        {
            Logger.Warn($"The name change of the favorite group of id {favoriteGroupId} could not be applied");
            return;
        }

        favoriteGroup.SetName(e.Name);
    }

    /// <summary>
    /// Only the position is applied; the group id in the event is logged, while _favoriteToGroup
    /// and the group's Favorites are left as they are.
    /// </summary>
    private async Task OnFavoritePositionChangedAsync(FavoritePositionChangedEvent e)
    {
        var favoriteId = e.FavoriteId.Id;
        var favoriteGroupId = e.FavoriteGroupId.Id;
        Logger.Debug($"Favorite position with id {favoriteId} and group id {favoriteGroupId} was changed to {e.Position}");
        var favorite = await GetCachedFavoriteAsync(favoriteId);
        if (favorite == null)
        {
            Logger.Warn($"The position change of the favorite of id {favoriteId} could not be applied");
            return;
        }

        favorite.SetPosition(e.Position);
    }

    /// <summary>
    /// Updates only the group's own position value; the order of items in the SourceList is not
    /// changed here.
    /// </summary>
    private async Task OnFavoriteGroupPositionChangedAsync(FavoriteGroupPositionChangedEvent e)
    {
        var favoriteGroupId = e.FavoriteGroupId.Id;
        Logger.Debug($"Favorite group position with id {favoriteGroupId} was changed to {e.Position}");
        var favoriteGroup = await GetCachedFavoriteGroupAsync(favoriteGroupId);
        if (favoriteGroup == null)
        {
            Logger.Warn($"The position change of the favorite group of id {favoriteGroupId} could not be applied");
            return;
        }

        favoriteGroup.SetPosition(e.Position);
    }

    private async Task OnFavoriteDeletedAsync(FavoriteDeletedEvent e)
    {
        var favoriteId = e.FavoriteId.Id;
        Logger.Debug($"Favorite with id {favoriteId} was deleted");
        var favorite = await GetCachedFavoriteAsync(favoriteId);
        if (favorite == null)
        {
            Logger.Warn($"The deletion of the favorite of id {favoriteId} could not be applied");
            return;
        }

        // The group is looked up again under the lock, because the lock is released after
        // GetCachedFavoriteAsync and the mapping may have been removed in between; in that case
        // nothing is changed or disposed.
        await ExecuteLockedAsync(() =>
        {
            if (!_favoriteToGroup.TryGetValue(favoriteId, out var favoriteGroup))
                return;
            // The favorite is taken out of its group and both indexes before it is disposed, so no
            // collection still holds it once it has been disposed.
            favoriteGroup.Favorites.Remove(favorite);
            _favorites.Remove(favoriteId);
            _favoriteToGroup.Remove(favoriteId);
            favorite.Dispose();
        });
    }

    /// <summary>
    /// Removes a group together with every favorite it holds, so neither dictionary keeps an entry
    /// pointing at the deleted group.
    /// </summary>
    private async Task OnFavoriteGroupDeletedAsync(FavoriteGroupDeletedEvent e)
    {
        var favoriteGroupId = e.FavoriteGroupId.Id;
        Logger.Debug($"Favorite group with id {favoriteGroupId} was deleted");
        var favoriteGroup = await GetCachedFavoriteGroupAsync(favoriteGroupId);
        if (favoriteGroup == null)
        {
            Logger.Warn($"The deletion of the favorite group of id {favoriteGroupId} could not be applied");
            return;
        }

        await ExecuteLockedAsync(() =>
        {
            // Each favorite is disposed and removed from both indexes; the group's own Favorites
            // collection is not cleared before the group is disposed.
            foreach (var favorite in favoriteGroup.Favorites)
            {
                favorite.Dispose();
                _favorites.Remove(favorite.Id);
                _favoriteToGroup.Remove(favorite.Id);
            }
            favoriteGroup.Dispose();
            _favoriteGroups.Remove(favoriteGroup);
        });
    }

    /// <summary>
    /// Replaces the whole cache with the groups carried by the event, all inside one locked step.
    /// </summary>
    private async Task OnFavoritesReplacedAsync(FavoritesReplacedEvent e)
    {
        Logger.Debug("Favorite groups were replaced");
        await ExecuteLockedAsync(() =>
        {
            // All old favorites are disposed and both indexes cleared before the group list is
            // rebuilt, so no stale id can collide with an Add below.
            foreach (var oneHubFavorite in _favorites.Values) oneHubFavorite.Dispose();
            _favorites.Clear();
            _favoriteToGroup.Clear();

            // Edit applies the clear and all additions as one batch, so Connect subscribers
            // receive a single change set rather than one per group.
            _favoriteGroups.Edit(oneHubFavoriteGroups =>
            {
                // The old groups are disposed here, after their favorites were disposed above.
                foreach (var oneHubFavoriteGroup in oneHubFavoriteGroups) oneHubFavoriteGroup.Dispose();
                oneHubFavoriteGroups.Clear();

                foreach (var favoriteGroup in e.FavoriteGroups)
                {
                    var oneHubFavoriteGroup = OneHubUtils.ConvertFromGrpcFavoriteGroup(favoriteGroup);
                    foreach (var oneHubFavorite in oneHubFavoriteGroup.Favorites)
                    {
                        // A favorite id appearing twice in the replacement set makes Add throw,
                        // stopping the rebuild part-way.
                        _favorites.Add(oneHubFavorite.Id, oneHubFavorite);
                        _favoriteToGroup.Add(oneHubFavorite.Id, oneHubFavoriteGroup);
                    }

                    oneHubFavoriteGroups.Add(oneHubFavoriteGroup);
                }
            });
        });
    }

    /// <summary>
    /// Searches the cached groups one by one under the lock and returns null when no group matches
    /// or the search throws; exceptions are logged instead of propagating.
    /// </summary>
    private async Task<OneHubFavoriteGroup?> GetCachedFavoriteGroupAsync(string favoriteGroupId)
    {
        OneHubFavoriteGroup? favoriteGroup = null;
        await ExecuteLockedAsync(() =>
        {
            try
            {
                favoriteGroup = _favoriteGroups.Items.FirstOrDefault(favoriteGroup =>
                    favoriteGroup.Id.Equals(favoriteGroupId));
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        });

        return favoriteGroup;
    }

    /// <summary>
    /// The argument is used as a key into _favorites, the favorite-by-id dictionary. On a miss
    /// TryGetValue leaves favorite null; a null key makes it throw, which is logged here and also
    /// yields null.
    /// </summary>
    private async Task<OneHubFavorite?> GetCachedFavoriteAsync(string favoriteGroupId)
    {
        OneHubFavorite? favorite = null;
        await ExecuteLockedAsync(() =>
        {
            try
            {
                _favorites.TryGetValue(favoriteGroupId, out favorite);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        });

        return favorite;
    }
}
