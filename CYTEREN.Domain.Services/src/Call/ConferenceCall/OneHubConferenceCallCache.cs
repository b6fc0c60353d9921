/*
 * Groups call participants by conference id, with a bag of participants for each conference. Adds
 * and removals take one shared lock, so a removal's copy-and-replace cannot interleave with an add
 * to the same conference. Lookups read the dictionary and bag without that lock. Removing the last
 * participant drops the whole conference entry.
 */
using CYTEREN.Domain.Services.Call.Cache;
using System;
using System.Linq;
using System.Collections.Concurrent;
using CYTEREN.Domain.Services.Call.ConferenceCall.Models;

namespace CYTEREN.Domain.Services.Call.ConferenceCall
{
    public class OneHubConferenceCallCache
    {
        /// <summary>
        /// Keyed by each participant's ConferenceCallId. A bag allows duplicates, so adding the
        /// same CallId twice keeps both entries, and a removal drops all of them.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentBag<OneHubConferenceCallParticipant>> _conferenceCalls = new();
        private readonly object _participantsLock = new();

        internal void AddConferenceCallParticipant(OneHubConferenceCallParticipant call)
        {
            lock (_participantsLock)
            {
                // The first participant of a conference creates its empty bag.
                _conferenceCalls.GetOrAdd(call.ConferenceCallId, _ => []).Add(call);
            }
        }

        internal bool TryRemoveConferenceCallParticipant(string conferenceCallRoomId, string callId)
        {
            lock (_participantsLock)
            {
                if (!_conferenceCalls.TryGetValue(conferenceCallRoomId, out var conferenceCallParticipants))
                {
                    return false;
                }

                // Bags cannot remove one item, so a filtered copy replaces the stored bag; adds
                // wait on the same lock meanwhile.
                conferenceCallParticipants = [.. conferenceCallParticipants.Where(conferenceCallParticipant => conferenceCallParticipant.CallId != callId)];

                // A conference with no participants left is removed rather than kept as an empty
                // bag.
                if (conferenceCallParticipants.IsEmpty)
                {
                    return _conferenceCalls.TryRemove(conferenceCallRoomId, out _);
                }
                else
                {
                    _conferenceCalls[conferenceCallRoomId] = conferenceCallParticipants;
                    return true;
                }
            }
        }

        internal bool TryGetConferenceCallParticipant(string conferenceCallId, string callId, out OneHubConferenceCallParticipant? call)
        {
            call = null;

            if (!_conferenceCalls.TryGetValue(conferenceCallId, out var conferenceCallParticipants))
            {
                return false;
            }
            // Returns true only when the call was found in the conference.
            call = conferenceCallParticipants.FirstOrDefault(x => x.CallId.Equals(callId));
            return call != null;
        }
    }
}
