/*
 * Maps between user ids and chat ids, in both directions, over a OneHub connection.
 */
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Chat;

public interface IOneHubChatService : IOneHubService
{
    Task<string> GetChatIdAsync(string userId);

    Task<string> GetUserIdAsync(string chatId);
}
