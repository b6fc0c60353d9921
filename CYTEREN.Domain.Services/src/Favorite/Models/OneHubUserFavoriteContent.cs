/*
 * Favorite content that points at a user from the user models.
 */
namespace CYTEREN.Domain.Services.Favorite.Models;
public record OneHubUserFavoriteContent(CYTEREN.Domain.Services.User.Models.OneHubUser User) : IOneHubFavoriteContent;
