/*
 * Data for creating a favorite that directly calls a given phone number.
 */
namespace CYTEREN.Domain.Services.Favorite.Models;
public record OneHubNewDirectCallFavorite(string Name, int Position, string DirectCallPhoneNumber) : IOneHubNewFavorite;
