/*
 * Immutable triple of one user's three identifiers, returned together by the lookup.
 */
namespace CYTEREN.Domain.Services.UserIdLookup.Models;

public record OneHubUserIds(string AccountId, string UserId, string OneHubUserId);
