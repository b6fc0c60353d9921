/*
 * Saved presence presets, each a presence state plus a message, published as a change-set stream
 * with add and remove calls.
 */
using DynamicData;
using CYTEREN.Domain.Models.Events;
using CYTEREN.Domain.Services.Chat.Models;

namespace CYTEREN.Domain.Services.Chat;

public interface IChatStatusPresetsService
{
    IObservable<IChangeSet<ChatStatusPreset>> Connect();

    void AddChatStatusPreset(XmppPresenceState xmppPresenceState, string message);

    void RemoveChatStatusPreset(ChatStatusPreset chatStatusPreset);
}
