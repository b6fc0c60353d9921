/*
 * Name and position shared by the favorites passed to CreateFavoriteCategoryAsync.
 */
namespace CYTEREN.Domain.Services.Favorite.Models;

public interface IOneHubNewFavorite
{
    string Name { get; }

    int Position { get; }
}
