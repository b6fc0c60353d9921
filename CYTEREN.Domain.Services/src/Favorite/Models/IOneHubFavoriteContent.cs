namespace CYTEREN.Domain.Services.Favorite.Models;

/// <summary>
/// What a favorite points at: a user, a group or a number to call.
/// </summary>
public interface IOneHubFavoriteContent;
