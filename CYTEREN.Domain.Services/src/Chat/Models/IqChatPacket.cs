/*
 * Holds the parsed result of an archive chat retrieval. It carries the conversation's with, start,
 * subject, version and thread values, the result-set paging element and the list of messages, all
 * filled in after construction through the settable properties and the mutable list.
 */
using org.jivesoftware.smack.packet;
using System.Collections.Generic;

namespace CYTEREN.Domain.Services.Chat.Models;

public class IqChatPacket(string element, string @namespace, java.lang.CharSequence content) : UnparsedIQ(element, @namespace, content)
{
    public string With { get; set; }

    public string Start { get; set; }

    public string Subject { get; set; }

    public string Version { get; set; }

    public string Thread { get; set; }

    public CollectionListSetElement Set { get; } = new();

    public List<ChatMessageElement> Messages { get; } = [];
}
