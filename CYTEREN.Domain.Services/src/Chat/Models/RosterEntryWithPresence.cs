/*
 * Combines all presences received for one contact into a single effective presence. Presences are
 * stored per full JID, so each connected resource keeps its own entry. An unavailable presence
 * removes its resource's entry, and any other presence replaces it. After each change the
 * HighestPresence values are recomputed from the stored presences, preferring resources flagged as
 * Cyteren clients. With no usable presence left, the contact reads as unavailable with an empty
 * message.
 */
using org.jxmpp.jid;
using org.jivesoftware.smack.roster;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CYTEREN.Domain.Models.Events;

namespace CYTEREN.Domain.Services.Chat.Models
{
    public class RosterEntryWithPresence
    {
        /// <summary>
        /// Keyed by the presence's JID. An entry is removed only by an unavailable presence from
        /// that same JID.
        /// </summary>
        private readonly ConcurrentDictionary<Jid, RosterPresence> _presences =
            new ConcurrentDictionary<Jid, RosterPresence>();

        /// <summary>
        /// A new entry starts as unavailable with DateTime.MinValue as its timestamp, unlike the
        /// DateTime.Now stored once recomputation finds no usable presence.
        /// </summary>
        internal RosterEntryWithPresence(BareJid bareJid, string displayName)
        {
            BareJid = bareJid;
            DisplayName = displayName;
            HighestPresenceState = XmppPresenceState.Unavailable;
            HighestPresenceMessage = string.Empty;
            HighestPresenceTimeStamp = DateTime.MinValue;
            HighestPresence = null;
        }

        /// <summary>
        /// Name and JID are read from the roster entry, and the entry itself is kept in
        /// RosterEntry.
        /// </summary>
        internal RosterEntryWithPresence(RosterEntry rosterEntry) : this(rosterEntry.getJid(), rosterEntry.getName())
        {
            RosterEntry = rosterEntry;
        }

        internal BareJid BareJid { get; set; }

        internal RosterEntry RosterEntry { get; private set; }

        internal string DisplayName { get; set; }

        internal XmppPresenceState HighestPresenceState { get; private set; }

        internal string HighestPresenceMessage { get; private set; }

        internal DateTime HighestPresenceTimeStamp { get; private set; }

        internal RosterPresence HighestPresence { get; private set; }

        internal void AddOrUpdatePresence(RosterPresence presence)
        {
            if (presence.State == XmppPresenceState.Unavailable)
            {
                // An unavailable presence from an unknown resource changes nothing and triggers no
                // recomputation, so the timestamp keeps its previous value.
                if (!_presences.ContainsKey(presence.Jid))
                {
                    return;
                }
                RosterPresence removedPresence;
                _presences.TryRemove(presence.Jid, out removedPresence);
            }
            else
            {
                // A later presence of the same resource replaces the one stored for it.
                _presences[presence.Jid] = presence;
            }

            // Recomputation runs after every stored or removed presence. For example, removing the
            // only presence, an Available one with priority 5, falls back to Unavailable with an
            // empty message.
            UpdateCombinedPresence();
        }

        internal List<RosterPresence> GetRosterPresences()
        {
            // Returns a new list, so callers can enumerate it while presences keep changing.
            return _presences.Values.ToList();
        }

        /// <summary>
        /// Resources with negative priority are never chosen. Within each group the highest
        /// priority wins, and on equal priority the higher state value wins: priorities 5 and 5
        /// with states Away and Available pick whichever state ranks higher. A resource whose JID
        /// marks it as a Cyteren client beats any other resource, whatever their priorities.
        /// </summary>
        private void UpdateCombinedPresence()
        {
            RosterPresence highestCyterenPresence = null;
            RosterPresence highestNonCyterenPresence = null;

            foreach (var rosterPresence in _presences.Values)
            {
                // A resource with negative priority stays stored but is never picked. If only such
                // resources remain, the contact reads as unavailable.
                if (rosterPresence.Priority >= 0)
                {
                    // Cyteren and other clients are ranked apart so the Cyteren one can be
                    // preferred afterward.
                    if (rosterPresence.IsCyterenClient)
                    {
                        if (highestCyterenPresence == null)
                        {
                            highestCyterenPresence = rosterPresence;
                        }
                        else if (rosterPresence.Priority > highestCyterenPresence.Priority)
                        {
                            highestCyterenPresence = rosterPresence;
                        }
                        else if (rosterPresence.Priority >= highestCyterenPresence.Priority)
                        {
                            if (rosterPresence.State > highestCyterenPresence.State)
                            {
                                highestCyterenPresence = rosterPresence;
                            }
                        }
                    }
                    else
                    {
                        if (highestNonCyterenPresence == null)
                        {
                            highestNonCyterenPresence = rosterPresence;
                        }
                        else if (rosterPresence.Priority > highestNonCyterenPresence.Priority)
                        {
                            highestNonCyterenPresence = rosterPresence;
                        }
                        else if (rosterPresence.Priority >= highestNonCyterenPresence.Priority)
                        {
                            if (rosterPresence.State > highestNonCyterenPresence.State)
                            {
                                highestNonCyterenPresence = rosterPresence;
                            }
                        }
                    }
                }
            }

            // Example: a Cyteren resource at priority 0 and Away beats another client at priority
            // 10 and Available.
            if (highestCyterenPresence != null)
            {
                HighestPresence = highestCyterenPresence;
                HighestPresenceState = highestCyterenPresence.State;
                HighestPresenceMessage = highestCyterenPresence.Message ?? string.Empty;
                HighestPresenceTimeStamp = highestCyterenPresence.Timestamp;
            }
            else if (highestNonCyterenPresence != null)
            {
                HighestPresence = highestNonCyterenPresence;
                HighestPresenceState = highestNonCyterenPresence.State;
                HighestPresenceMessage = highestNonCyterenPresence.Message ?? string.Empty;
                HighestPresenceTimeStamp = highestNonCyterenPresence.Timestamp;
            }
            else
            {
                HighestPresence = null;
                HighestPresenceState = XmppPresenceState.Unavailable;
                HighestPresenceMessage = string.Empty;
                // This timestamp marks when recomputation found no usable presence, not a time
                // reported by the server.
                HighestPresenceTimeStamp = DateTime.Now;
            }
        }
    }
}
