/*
 * Groups the messages with one peer under a timestamp and fills Title from inbound messages.
 */
using System;
using System.Collections.Generic;

namespace CYTEREN.Domain.Services.Chat.Models;

/// <summary>
/// Model to hold chat messages
/// </summary> 
public class ChatMessageCollection
{
    public string Title { get; internal set; }
    public string PeerJabberId { get; }
    public DateTime Timestamp { get; }
    public List<ChatMessage> ChatMessages { get; } = [];

    internal ChatMessageCollection(string peerJabberId, DateTime timestamp)
    {
        PeerJabberId = peerJabberId;
        Timestamp = timestamp;
    }

    internal void AddChatMessage(ChatMessage chatMessage)
    {
        ChatMessages.Add(chatMessage);
        // Once Title is non-empty it is kept. Outbound messages never set it, and a null or empty
        // DisplayName leaves it open for the next inbound message.
        if (!string.IsNullOrEmpty(Title))
        {
            return;
        }

        if (chatMessage.Outbound)
        {
            return;
        }

        Title = chatMessage.DisplayName;
    }
}
