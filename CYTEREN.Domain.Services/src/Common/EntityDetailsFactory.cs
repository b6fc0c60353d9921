/*
 * Builds user and group detail records by querying the user, group, presence and chat services one
 * after another and combining the results. Each method returns null on an empty id or when a
 * required lookup yields nothing, so callers never receive a record with a missing user, group or
 * presence state. Presence is requested only after the user or group itself has been found, so an
 * unknown id never triggers a presence subscription.
 */
using System;
using System.Threading.Tasks;
using CYTEREN.Domain.Services.Chat;
using CYTEREN.Domain.Services.Group;
using CYTEREN.Domain.Services.Presence;
using CYTEREN.Domain.Services.User;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Common;

public class EntityDetailsFactory : IEntityDetailsFactory
{
    private readonly IOneHubUserService _oneHubUserService;
    private readonly IOneHubGroupService _oneHubGroupService;
    private readonly IOneHubPresenceService _oneHubPresenceService;
    private readonly IOneHubChatService _oneHubChatService;

    public EntityDetailsFactory(
        IOneHubUserService? oneHubUserService = null,
        IOneHubGroupService? oneHubGroupService = null,
        IOneHubPresenceService? oneHubPresenceService = null,
        IOneHubChatService? oneHubChatService = null)
    {
        _oneHubUserService = ValidateUtils.EnsureService(oneHubUserService);
        _oneHubGroupService = ValidateUtils.EnsureService(oneHubGroupService);
        _oneHubPresenceService = ValidateUtils.EnsureService(oneHubPresenceService);
        _oneHubChatService = ValidateUtils.EnsureService(oneHubChatService);
    }
    
    public async Task<UserDetails?> CreateUserDetailsByUserIdAsync(string userId)
    {
        if (string.IsNullOrEmpty(userId))
        {
            return null;
        }
        
        // Only a null-or-empty check guards the id, so whitespace-only ids still reach the user
        // service.
        var user = await _oneHubUserService.GetUserAsync(userId);
        if (user == null)
        {
            return null;
        }

        var presenceState = await _oneHubPresenceService.SubscribeUserPresenceStateAsync(userId);
        if (presenceState == null)
        {
            return null;
        }
        
        // The chat id is passed on unchecked, so UserDetails may be built with whatever
        // GetChatIdAsync returns, including null or empty.
        var chatId = await _oneHubChatService.GetChatIdAsync(userId);

        return new UserDetails(user, presenceState, chatId);
    }
    
    
    
    /// <summary>
    /// Resolves the user behind the chat first; the caller's chatId is then reused in the result
    /// rather than fetched again.
    /// </summary>
    public async Task<UserDetails?> CreateUserDetailsByChatIdAsync(string chatId)
    {
        if (string.IsNullOrEmpty(chatId))
        {
            return null;
        }
        
        var userId = await _oneHubChatService.GetUserIdAsync(chatId);
        if (string.IsNullOrEmpty(userId))
        {
            return null;
        }

        var user = await _oneHubUserService.GetUserAsync(userId);
        if (user == null)
        {
            return null;
        }
        
        var presenceState = await _oneHubPresenceService.SubscribeUserPresenceStateAsync(userId);
        if (presenceState == null)
        {
            return null;
        }
        
        return new UserDetails(user, presenceState, chatId);
    }
    
    
    
    public async Task<GroupDetails?> CreateGroupDetailsAsync(string groupId)
    {
        if (string.IsNullOrEmpty(groupId))
        {
            return null;
        }
        
        var group = await _oneHubGroupService.GetGroupAsync(groupId);
        if (group == null)
        {
            return null;
        }

        // A null presence state discards the group already fetched, so no partial GroupDetails is
        // ever returned.
        var presenceState = await _oneHubPresenceService.SubscribeGroupPresenceStateAsync(groupId);
        if (presenceState == null)
        {
            return null;
        }

        return new GroupDetails(group, presenceState);
    }
}
