/*
 * Holds a parsed archive collection list reply: the result-set paging element and one entry per
 * listed chat collection, both filled in after construction.
 */
using org.jivesoftware.smack.packet;
using java.lang;
using System.Collections.Generic;

namespace CYTEREN.Domain.Services.Chat.Models;

public class IqCollectionListPacket(string element, string @namespace, CharSequence content) : UnparsedIQ(element, @namespace, content)
{
    public CollectionListSetElement Set { get; } = new CollectionListSetElement();

    public List<CollectionListChatElement> Chats { get; } = [];
}
