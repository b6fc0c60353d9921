/*
 * Builds user details from either a user id or a chat id, and group details from a group id.
 */
using CYTEREN.Domain.Models.Events;
namespace CYTEREN.Domain.Services.Common;

public interface IEntityDetailsFactory
{
    Task<UserDetails> CreateUserDetailsByUserIdAsync(string userId);

    Task<UserDetails> CreateUserDetailsByChatIdAsync(string chatId);

    Task<GroupDetails> CreateGroupDetailsAsync(string groupId);
}
