/*
 * Favorite content that points at a group from the group models.
 */
namespace CYTEREN.Domain.Services.Favorite.Models;
public record OneHubGroupFavoriteContent(CYTEREN.Domain.Services.Group.Models.OneHubGroup Group) : IOneHubFavoriteContent;
