/*
 * Manages favorites grouped into categories. It offers a change-set stream, a direct read of the
 * categories, and calls that create, rename, move and delete both categories and single favorites.
 */
using DynamicData;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Favorite.Models;

namespace CYTEREN.Domain.Services.Favorite;

public interface IOneHubFavoriteService : IOneHubService
{
    IObservable<IChangeSet<OneHubFavoriteGroup>> Connect();

    IEnumerable<OneHubFavoriteGroup> GetFavoriteCategories();

    /// <summary>
    /// Creates a category at a given position together with its initial favorites.
    /// </summary>
    Task CreateFavoriteCategoryAsync(string name, int position, List<IOneHubNewFavorite> newFavorites);

    /// <summary>
    /// There is one create call for each OneHubFavoriteContentType member, and the three differ
    /// only in their target: a user id, a group id or a phone number.
    /// </summary>
    Task CreateUserFavoriteAsync(string favoriteGroupId, string name, int position, string userId);

    Task CreateCategoryFavoriteAsync(string favoriteGroupId, string name, int position, string groupId);

    Task CreateDirectCallFavoriteAsync(string favoriteGroupId, string name, int position, string phoneNumber);

    Task RenameFavoriteCategoryAsync(string favoriteGroupId, string name);

    Task RenameFavoriteAsync(string favoriteId, string name);

    Task MoveFavoriteCategoryAsync(string favoriteGroupId, int position);

    Task MoveFavoriteAsync(string favoriteId, int position);

    /// <summary>
    /// Takes the target category id and the position within that category.
    /// </summary>
    Task MoveFavoriteToAnotherGroupAsync(string favoriteId, string favoriteGroupId, int groupPosition);

    Task DeleteFavoriteCategoryAsync(string favoriteGroupId);

    Task DeleteFavoriteAsync(string favoriteId);

}
