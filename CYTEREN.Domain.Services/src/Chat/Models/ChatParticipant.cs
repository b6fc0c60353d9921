/*
 * Pairs a bare JID, readable only as the string JabberId, with a display name.
 */
using org.jxmpp.jid;
using org.jxmpp.jid.impl;

namespace CYTEREN.Domain.Services.Chat.Models;

public class ChatParticipant
{
    internal ChatParticipant(BareJid bareJid, string displayName)
    {
        BareJid = bareJid;
        DisplayName = displayName;
    }

    public string JabberId => BareJid.toString();
    private BareJid BareJid { get; set; }
    public string DisplayName { get; private set; }
}
