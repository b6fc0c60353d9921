/*
 * Data for creating a favorite that refers to a user by id.
 */
namespace CYTEREN.Domain.Services.Favorite.Models;
public record OneHubNewUserFavorite(string Name, int Position, string UserId) : IOneHubNewFavorite;
