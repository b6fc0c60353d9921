/*
 * Keeps a copy of the Smack roster for one XMPP connection: a map from bare JID to
 * RosterEntryWithPresence, a list of group names, and a replay subject that reports when the
 * roster has loaded. Smack calls the listener methods, and each one enqueues a Func<Task> on the
 * AsyncQueue base. HandleQueuedObjectAsync awaits each item, and the work runs through Task.Run
 * under _rosterLock. Initialize must run first to obtain the roster and register the listeners.
 * UnInitialize, also reached from Dispose, unregisters them and clears the map and the groups. All
 * of this state is static, so every instance shares it and the lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Chat.Models;

namespace CYTEREN.Domain.Services.Chat;

public class RosterController : AsyncQueue<Func<Task>>, org.jivesoftware.smack.roster.RosterListener, org.jivesoftware.smack.roster.RosterLoadedListener
{
    #region fields

    private readonly NLog.Logger _logger;
    private bool _disposed;
    /// <summary>
    /// This static lock guards the map, the group list and _roster for every instance. C# lock is
    /// re-entrant, so methods that already hold it can call AddRosterEntry or UpdateRosterEntry,
    /// which lock again.
    /// </summary>
    private static readonly object _rosterLock = new();
    /// <summary>
    /// Keyed by bare JID; it holds roster contacts and, through AddOwnUser, the own account.
    /// </summary>
    private static readonly ConcurrentDictionary<org.jxmpp.jid.BareJid, RosterEntryWithPresence> _jabberIdToRosterEntry = new();
    private static readonly List<string> _rosterGroups = new();
    /// <summary>
    /// Replays the last value to new subscribers of RosterLoadedChanged; in this class it is only
    /// ever fed true.
    /// </summary>
    private static readonly global::System.Reactive.Subjects.ISubject<bool> _rosterLoaded = new global::System.Reactive.Subjects.ReplaySubject<bool>(1);
    /// <summary>
    /// Set when _roster is fetched and cleared by UnInitialize; while it is set, Initialize keeps
    /// using the stored _roster whatever connection it is given.
    /// </summary>
    private static bool _isRosterInitialized;
    private static org.jivesoftware.smack.roster.Roster _roster;

    #endregion

    internal RosterController(string agentName) : base(50)
    {
        // The logger is named per agentName, unlike the shared static roster state.
        _logger = NLogConfigurator.GetLogger4CurrentClass(agentName);
    }

    /// <summary>
    /// xmpp observables
    /// </summary>
    public IObservable<bool> RosterLoadedChanged => _rosterLoaded.AsObservable();

    #region public

    #region org.jivesoftware.smack.roster.RosterLoadedListener interface methods and handlers

    /// <inheritdoc />
    public void onRosterLoadingFailed(java.lang.Exception ex)
    {
        // The failure is only logged; _rosterLoaded is not signalled, so RosterLoadedChanged emits
        // nothing for a failed load.
        _logger.Error(ex);
    }

    #endregion

    #region org.jivesoftware.smack.roster.RosterListener interface methods and handlers

    /// <summary>
    /// Roster event handler
    /// </summary>
    /// <param name="rosterEntries"></param>
    public void entriesAdded(java.util.Collection rosterEntries)
    {
        _logger.Debug("");
        // The callback only queues work; the iteration runs later on a pool thread under
        // _rosterLock.
        Enqueue(() =>
        {
            return Task.Run(() =>
            {
                lock (_rosterLock)
                {
                    // A null collection ends the work without changes.
                    var jidOrRosterEntryIterator = rosterEntries?.iterator();
                    if (jidOrRosterEntryIterator == null)
                    {
                        return;
                    }

                    while (jidOrRosterEntryIterator.hasNext())
                    {
                        try
                        {
                            var obj = jidOrRosterEntryIterator.next();

                            // Jid items are resolved through _roster and skipped if it has no
                            // entry, RosterEntry items are used directly, and anything else is
                            // ignored.
                            switch (obj)
                            {
                                // it is possible that the object is a jid!
                                case org.jxmpp.jid.Jid jid:
                                    {
                                        var rosterEntry = _roster.getEntry(jid.asBareJid());
                                        if (rosterEntry == null)
                                        {
                                            // continue moves on to the next item of the while
                                            // loop, not just out of the switch.
                                            continue;
                                        }

                                        AddRosterEntry(rosterEntry);
                                        break;
                                    }
                                case org.jivesoftware.smack.roster.RosterEntry rosterEntry:
                                    AddRosterEntry(rosterEntry);
                                    break;
                            }
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }
                }
            });
        });
    }

    /// <summary>
    /// Roster event handler
    /// </summary>
    /// <param name="rosterEntries"></param>
    public void entriesUpdated(java.util.Collection rosterEntries)
    {
        Enqueue(() =>
        {
            return Task.Run(() =>
            {
                lock (_rosterLock)
                {
                    // Only Jid items are handled here; other item types are skipped.
                    var jidOrRosterEntryIterator = rosterEntries.iterator();
                    while (jidOrRosterEntryIterator.hasNext())
                    {
                        try
                        {
                            var jid = jidOrRosterEntryIterator.next() as org.jxmpp.jid.Jid;
                            if (jid == null)
                            {
                                continue;
                            }

                            var rosterEntry = _roster.getEntry(jid.asBareJid());
                            if (rosterEntry == null)
                            {
                                continue;
                            }

                            // This only renames entries already in the map; a JID that has not
                            // been added yet is not created here.
                            UpdateRosterEntry(rosterEntry);
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }
                }
            });
        });
    }

    /// <summary>
    /// Roster event handler
    /// </summary>
    /// <param name="rosterEntries"></param>
    public void entriesDeleted(java.util.Collection rosterEntries)
    {
        Enqueue(() =>
        {
            return Task.Run(() =>
            {
                lock (_rosterLock)
                {
                    // Entries are looked up in _roster before removal; a Jid the roster no longer
                    // returns is removed from the map by its bare Jid.
                    var jidOrRosterEntryIterator = rosterEntries.iterator();

                    while (jidOrRosterEntryIterator.hasNext())
                    {
                        try
                        {
                            var jid = jidOrRosterEntryIterator.next() as org.jxmpp.jid.Jid;
                            if (jid == null)
                            {
                                continue;
                            }

                            var rosterEntry = _roster.getEntry(jid.asBareJid());
                            if (rosterEntry == null)
                            {
                                _jabberIdToRosterEntry.TryRemove(jid.asBareJid(), out _);
                                continue;
                            }

                            RemoveRosterEntry(rosterEntry);
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }
                }
            });
        });
    }

    /// <summary>
    ///  An available presence update arrived
    /// </summary>
    /// <param name="presence"></param>
    public void presenceChanged(org.jivesoftware.smack.packet.Presence presence)
    {
        Enqueue(() =>
        {
            return Task.Run(() =>
           {
               // Reading the JID and converting the presence need no shared state, so they run
               // before the lock is taken.
               var bareJid = presence.getFrom().asBareJid();

               if (!RosterPresence.TryConvertPresence(presence, out var rosterPresence))
               {
                   return;
               }

               lock (_rosterLock)
               {
                   // Presence from a JID not in the map is dropped; AddRosterEntry seeds new
                   // entries from the roster's stored presences instead.
                   if (!_jabberIdToRosterEntry.TryGetValue(bareJid, out var rosterEntryWithPresence))
                   {
                       return;
                   }

                   rosterEntryWithPresence.AddOrUpdatePresence(rosterPresence);
               }
           });
        });
    }

    internal List<RosterPresence> GetPresencesForJabberId(org.jxmpp.jid.BareJid bareJid)
    {
        // Returns a new list, which is empty when the JID is null or unknown or the lookup throws.
        var presences = new List<RosterPresence>();

        try
        {
            lock (_rosterLock)
            {
                var rosterEntry = GetRosterEntryForJabberId(bareJid);
                if (rosterEntry != null)
                {
                    presences.AddRange(rosterEntry.GetRosterPresences());
                }
            }
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }

        return presences;
    }

    /// <summary>
    /// Returns the live entry object from the shared map, not a copy, or null for a null or unknown
    /// JID or on an exception.
    /// </summary>
    public RosterEntryWithPresence GetRosterEntryForJabberId(org.jxmpp.jid.BareJid bareJid)
    {
        if (bareJid == null)
        {
            return null;
        }

        try
        {
            lock (_rosterLock)
            {
                if (_jabberIdToRosterEntry.TryGetValue(bareJid, out var rosterEntryWithPresence))
                {
                    return rosterEntryWithPresence;
                }
            }
        }
        catch (Exception)
        {
            // ignored
        }

        return null;
    }

    #endregion

    #endregion

    #region internal

    internal void Initialize(org.jivesoftware.smack.XMPPConnection xmppConnection)
    {
        // Without a connection nothing is registered, and the state stays as it was.
        if (xmppConnection is null)
        {
            return;
        }

        try
        {
            _logger.Debug("Initializing roster");

            lock (_rosterLock)
            {
                if (!_isRosterInitialized)
                {
                    _roster = org.jivesoftware.smack.roster.Roster.getInstanceFor(xmppConnection);
                    _isRosterInitialized = true;
                }

                // The listeners are added on every call, including when _roster was already
                // stored.
                _roster.addRosterListener(this);
                _roster.addRosterLoadedListener(this);

                // force reload
                if (!_roster.isLoaded())
                {
                    // While the roster is still loading, the listener registered above lets Smack
                    // report the load later through onRosterLoaded.
                    return;
                }

                _logger.Debug("Force entries added");
                // For an already loaded roster, its entries and groups are pushed through the
                // normal handlers. Both handlers only enqueue, so their locked work runs after
                // this lock is released.
                entriesAdded(_roster.getEntries());

                onRosterLoaded(_roster);
            }
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    internal void UnInitialize()
    {
        try
        {
            lock (_rosterLock)
            {
                // _roster itself is kept; only the listeners, the map, the groups and the flag are
                // reset, so the next Initialize fetches a roster again.
                _roster?.removeRosterListener(this);
                _roster?.removeRosterLoadedListener(this);
                _jabberIdToRosterEntry.Clear();
                _rosterGroups.Clear();
                _isRosterInitialized = false;
            }
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    /// <summary>
    /// Adds the own account under its bare JID so that lookups and GetRosterEntries include it; an
    /// existing entry only gets its display name replaced. This runs at once under the lock instead
    /// of through the queue.
    /// </summary>
    internal void AddOwnUser(org.jxmpp.jid.BareJid bareJid, string displayName)
    {
        if (bareJid == null)
        {
            return;
        }

        _logger.Trace($"{bareJid}, {displayName}");

        lock (_rosterLock)
        {
            if (_jabberIdToRosterEntry.TryGetValue(bareJid, out var rosterEntryWithPresence))
            {
                rosterEntryWithPresence.DisplayName = displayName;
                return;
            }

            // Unlike AddRosterEntry, no presences are seeded from _roster here.
            var newOwnRosterEntryWithPresence = new RosterEntryWithPresence(bareJid, displayName);
            _jabberIdToRosterEntry[bareJid] = newOwnRosterEntryWithPresence;
        }
    }

    public List<ChatParticipant> GetRosterEntries()
    {
        // Builds fresh ChatParticipant objects, so callers get a snapshot of JIDs and display
        // names.
        var rosterEntries = new List<ChatParticipant>();

        lock (_rosterLock)
        {
            foreach (var rosterEntryWithPresence in _jabberIdToRosterEntry.Values)
            {
                rosterEntries.Add(new ChatParticipant(rosterEntryWithPresence.BareJid, rosterEntryWithPresence.DisplayName));
            }
        }

        return rosterEntries;
    }

    /// <summary>
    /// returns all roster group names
    /// </summary>
    /// <returns></returns>
    public List<string> GetRosterGroupNames()
    {
        lock (_rosterLock)
        {
            // Returns a copy, so callers can enumerate it while the handlers refill _rosterGroups.
            return new List<string>(_rosterGroups);
        }
    }

    /// <inheritdoc />
    public void onRosterLoaded(org.jivesoftware.smack.roster.Roster roster)
    {
        _logger.Debug($"entries, {roster.getEntryCount()}, groups {roster.getGroupCount()}");

        Enqueue(() =>
        {
            return Task.Run(() =>
            {
                try
                {
                    // Groups are read before the lock is taken. The list is then cleared and
                    // refilled in one locked step, so readers see either the old names or the new
                    // ones.
                    var rosterGroups = roster.getGroups();

                    lock (_rosterLock)
                    {
                        _rosterGroups.Clear();
                        AddRosterGroups(rosterGroups);
                    }

                    // Signalled outside the lock and after the groups are stored, so subscribers
                    // that call GetRosterGroupNames find them.
                    _rosterLoaded.OnNext(true);
                }
                catch (Exception e)
                {
                    _logger.Error(e);
                }
            });
        });
    }

    #endregion

    #region private

    /// <summary>
    /// Adds a new entry and seeds its presences; when the JID is already mapped, it only refreshes
    /// the display name through UpdateRosterEntry.
    /// </summary>
    private void AddRosterEntry(org.jivesoftware.smack.roster.RosterEntry rosterEntry)
    {
        _logger.Trace($"{rosterEntry.getJid()}, {rosterEntry.getName()}");

        lock (_rosterLock)
        {
            if (_jabberIdToRosterEntry.ContainsKey(rosterEntry.getJid()))
            {
                UpdateRosterEntry(rosterEntry);
                return;
            }

            var newRosterEntryWithPresence = new RosterEntryWithPresence(rosterEntry);
            // The entry is stored before InitializePresence, which fills the same object
            // afterwards.
            _jabberIdToRosterEntry[newRosterEntryWithPresence.BareJid] = newRosterEntryWithPresence;
            InitializePresence(newRosterEntryWithPresence);
        }
    }

    /// <summary>
    /// Changes nothing but DisplayName and ignores JIDs that are not in the map.
    /// </summary>
    private void UpdateRosterEntry(org.jivesoftware.smack.roster.RosterEntry rosterEntry)
    {
        lock (_rosterLock)
        {
            var displayName = rosterEntry.getName();
            var bareJid = rosterEntry.getJid();

            if (!_jabberIdToRosterEntry.TryGetValue(bareJid, out var rosterEntryWithPresence))
            {
                return;
            }

            if (rosterEntryWithPresence.DisplayName == displayName)
            {
                return;
            }

            rosterEntryWithPresence.DisplayName = displayName;
        }
    }

    /// <summary>
    /// The entry is removed under the bare JID stored in the map, found through the roster entry's
    /// JID.
    /// </summary>
    private void RemoveRosterEntry(org.jivesoftware.smack.roster.RosterEntry rosterEntry)
    {
        lock (_rosterLock)
        {
            if (!_jabberIdToRosterEntry.TryGetValue(rosterEntry.getJid(), out var rosterEntryWithPresence))
            {
                return;
            }

            _jabberIdToRosterEntry.TryRemove(rosterEntryWithPresence.BareJid, out _);
        }
    }

    private void InitializePresence(RosterEntryWithPresence rosterEntryWithPresence)
    {
        // Reads the presences Smack already holds for this JID; a null result, or a null _roster,
        // leaves the entry without them.
        var presences = _roster?.getPresences(rosterEntryWithPresence.BareJid);
        if (presences == null)
        {
            return;
        }

        var presenceIterator = presences.iterator();
        while (presenceIterator.hasNext())
        {
            try
            {
                var presence = (org.jivesoftware.smack.packet.Presence)presenceIterator.next();
                if (presence == null)
                {
                    // A null element stops the whole loop rather than skipping one item.
                    break;
                }

                if (!RosterPresence.TryConvertPresence(presence, out var rosterPresence))
                {
                    // Presences that RosterPresence cannot convert are skipped.
                    continue;
                }

                rosterEntryWithPresence.AddOrUpdatePresence(rosterPresence);
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
    
    /// <summary>
    /// Appends to _rosterGroups without clearing it or removing duplicates; onRosterLoaded clears
    /// the list first.
    /// </summary>
    private void AddRosterGroups(java.util.Collection rosterGroups)
    {
        lock (_rosterLock)
        {
            var rosterGroupIterator = rosterGroups?.iterator();
            if (rosterGroupIterator == null)
            {
                return;
            }

            var debugStr = "\n";
            while (rosterGroupIterator.hasNext())
            {
                try
                {
                    var rosterGroup = (org.jivesoftware.smack.roster.RosterGroup)rosterGroupIterator.next();
                    if (rosterGroup == null)
                    {
                        continue;
                    }

                    var rosterGroupName = rosterGroup.getName();
                    debugStr += $"{rosterGroupName}\n";
                    _rosterGroups.Add(rosterGroupName);
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            // Logged at Info level with one group name per line.
            _logger.Info("Roster groups: " + debugStr);
        }
    }

    protected override void Dispose(bool disposing)
    {
        // _disposed makes UnInitialize run at most once, and only for explicit disposal; the base
        // is disposed on every call.
        if (!_disposed)
        {
            if (disposing)
            {
                UnInitialize();
            }

            _disposed = true;
        }

        base.Dispose(disposing);
    }

    protected override async Task HandleQueuedObjectAsync(Func<Task> queuedObject)
    {
        // Invoking the queued function starts its Task.Run work, and awaiting it means this item
        // finishes only when that work has finished.
        await queuedObject();
    }

    #endregion
}
