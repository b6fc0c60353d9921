/*
 * Represents one resource's presence in a form the roster can rank: JID, state, status message,
 * priority, conversion time, and whether the resource is a Cyteren client. The constructor is
 * private, so TryConvertPresence, which maps a Smack presence, is the only way to create one. Only
 * available and unavailable presences convert; any other type returns false with a null result.
 * Priority is kept within the signed byte range.
 */
using System;
using org.jxmpp.jid;
using CYTEREN.Domain.Models.Events;

namespace CYTEREN.Domain.Services.Chat.Models
{
    public class RosterPresence
    {
        private RosterPresence(Jid jid, XmppPresenceState state, string message, int priority, DateTime timestamp)
        {
            Jid = jid;
            State = state;
            // A null status becomes an empty string, so Message is never null after construction.
            Message = message ?? string.Empty;
            Priority = priority;
            Timestamp = timestamp;
            // A JID containing "/cyteren" in any case counts as a Cyteren client; a null JID
            // does not.
            IsCyterenClient = jid?.toString().ToLowerInvariant().Contains("/cyteren") == true;

            if (Priority < sbyte.MinValue)
            {
                Priority = 0;
            }

            // Example: a priority of 200 is stored as 127.
            if (Priority > sbyte.MaxValue)
            {
                Priority = sbyte.MaxValue;
            }
        }

        internal Jid Jid { get; set; }

        internal string Message { get; set; }

        internal XmppPresenceState State { get; set; }

        internal int Priority { get; set; }

        internal DateTime Timestamp { get; private set; }

        internal bool IsCyterenClient { get; private set; }

        public static bool TryConvertPresence(org.jivesoftware.smack.packet.Presence smackPresence,
            out RosterPresence rosterPresence)
        {
            rosterPresence = null;
            if (smackPresence == null)
            {
                return false;
            }

            var type = smackPresence.getType();
            var mode = smackPresence.getMode();

            if (type.ordinal() < 0)
            {
                return false;
            }
            // In Smack's Presence.Type enum only available and unavailable come at or before
            // unavailable, so subscription, error and probe presences are rejected.
            if (type.ordinal() > org.jivesoftware.smack.packet.Presence.Type.unavailable.ordinal())
            {
                return false;
            }

            var state = XmppPresenceState.Unavailable;
            // Any type other than available that reaches this point is unavailable, so the
            // Unavailable default stands.
            if (type == org.jivesoftware.smack.packet.Presence.Type.available)
            {
                state = XmppPresenceState.Available;
                if (mode != null)
                {
                    // The ordinals follow Smack's Mode enum order: chat, available, away, xa, dnd.
                    // Ordinal 1 and an absent mode both yield Available.
                    switch (mode.ordinal())
                    {
                        case 0:
                            state = XmppPresenceState.FreeForChat;
                            break;
                        case 2:
                            state = XmppPresenceState.Away;
                            break;
                        case 3:
                            state = XmppPresenceState.ExtendedAway;
                            break;
                        case 4:
                            state = XmppPresenceState.DoNotDisturb;
                            break;
                        default:
                            state = XmppPresenceState.Available;
                            break;
                    }
                }
            }

            // The timestamp is the local time of conversion, not a time carried in the stanza.
            rosterPresence = new RosterPresence(smackPresence.getFrom(), state, smackPresence.getStatus(),
                smackPresence.getPriority(), DateTime.Now);
            return true;
        }
    }
}
