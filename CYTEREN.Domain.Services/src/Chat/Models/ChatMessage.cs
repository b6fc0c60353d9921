/*
 * Holds one chat message between the own account and a peer; apart from the seen flag, nothing can
 * change after construction. Both constructors go through Init, which normalises the text with
 * FixSmackLineBreak. Unless a hash is supplied, Init also derives MessageHash from the peer JID,
 * stanza id and normalised text. Messages sort by Timestamp.
 */
using System;
using org.jxmpp.jid;
using org.jxmpp.jid.impl;
using SolvaRia.Utils.Utils;
using CYTEREN.Utils.Extensions;

namespace CYTEREN.Domain.Services.Chat.Models;

/// <summary>
/// Chat message viewmodel representation
/// </summary>
public class ChatMessage : IComparable
{
    private bool _seen;

    internal ChatMessage(BareJid ownBareJid, BareJid peerBareJid, string stanzaId, string messageText, bool outbound, DateTime timestamp, bool seen, string displayName, string hash = null)
    {
        Init(ownBareJid, peerBareJid, stanzaId, messageText, outbound, timestamp, seen, displayName, hash);
    }

    internal ChatMessage(string ownBareJid, string peerBareJid, string stanzaId, string messageText, bool outbound, DateTime timestamp, bool seen, string displayName, string hash = null)
    {
        // String JIDs are turned into bare JIDs with JidCreate.bareFrom before Init runs.
        Init(JidCreate.bareFrom(ownBareJid), JidCreate.bareFrom(peerBareJid), stanzaId, messageText, outbound, timestamp, seen, displayName, hash);
    }

    private void Init(BareJid ownBareJid, BareJid peerBareJid, string stanzaId, string messageText, bool outbound, DateTime timestamp, bool seen, string displayName, string hash = null)
    {
        OwnBareJid = ownBareJid;
        PeerBareJid = peerBareJid;
        StanzaId = stanzaId;
        MessageText = messageText.FixSmackLineBreak();
        Outbound = outbound;
        Timestamp = timestamp;
        DisplayName = displayName;
        _seen = seen;

        // This line must run after PeerBareJid, StanzaId and MessageText are set, since the
        // interpolation reads those properties; a supplied hash is kept unchanged.
        MessageHash = hash ?? $"{PeerJabberId}{StanzaId}{MessageText}".GetSha512HashStringLower();
    }

    public string OwnJabberId => OwnBareJid.toString();
    public BareJid OwnBareJid { get; private set; }
    public string PeerJabberId => PeerBareJid.toString();
    public BareJid PeerBareJid { get; private set; }
    public string DisplayName { get; private set; }
    public string StanzaId { get; private set; }
    public string MessageText { get; private set; }
    public bool Outbound { get; private set; }
    public DateTime Timestamp { get; private set; }

    internal void SetSeen(bool seen)
    {
        // Writing the same value again changes nothing.
        if (seen == _seen)
        {
            return;
        }

        _seen = seen;
    }

    public bool Seen => _seen;

    public string MessageHash { get; private set; }

    public int CompareTo(object obj)
    {
        // Any object that is not a ChatMessage, including null, compares as equal.
        if (obj is ChatMessage otherChatMessage)
        {
            return Timestamp.CompareTo(otherChatMessage.Timestamp);
        }

        return 0;
    }
}
