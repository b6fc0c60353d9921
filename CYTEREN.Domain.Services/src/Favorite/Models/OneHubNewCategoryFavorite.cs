/*
 * Data for creating a category favorite with its name, position and target group id.
 */
namespace CYTEREN.Domain.Services.Favorite.Models;
public record OneHubNewCategoryFavorite(string Name, int Position, string GroupId) : IOneHubNewFavorite;
