/*
 * What a favorite points to: a user, a group or a direct call.
 */
namespace CYTEREN.Domain.Services.Favorite.Models;

public enum OneHubFavoriteContentType
{
    User,
    Group,
    DirectCall,
}
