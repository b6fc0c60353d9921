/*
 * Immutable favorite content that holds a direct-call phone number.
 */
namespace CYTEREN.Domain.Services.Favorite.Models;
public record OneHubDirectCallFavoriteContent(string PhoneNumber) : IOneHubFavoriteContent;
