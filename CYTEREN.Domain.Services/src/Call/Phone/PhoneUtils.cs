using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using CYTEREN.Domain.Services.Call.ConferenceCall.Models;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Call.Phone.Models;

namespace CYTEREN.Domain.Services.Call.Phone
{
    /// <summary>
    /// Utility class providing call merging, state mapping and participant management logic for the universal call interface.
    /// </summary>
    public static class PhoneUtils
    {
        /// <summary>
        /// Stores blind transfer destination of transferor in call data. The transfer destination is relevant if the entered number was invalid.
        /// </summary>
        public const string CallDataReturnedBlindTransferKey = "ReturnedBlindTransferDestination";

        /// <summary>
        /// Stores note in call data.
        /// </summary>
        public const string CallDataNoteKey = "Note";

        private static readonly NLog.Logger Logger;

        /// <summary>
        /// Initializes the static members of the <see cref="PhoneUtils"/> class.
        /// Logger configurator.
        /// </summary>
        static PhoneUtils()
        {
            Logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass();
        }

        /// <summary>
        /// Updates a given call group with the data of the given call.
        /// If the call is not part of an exising call group it will create a new one and add it to the call groups.
        /// </summary>
        /// <param name="callGroup">The concerned call group.</param>
        /// <param name="call">Update data. Will be null for removed calls.</param>
        /// <param name="requestedCallParticipantId">Optional ID to be used if we need to create a new participant.</param>
        internal static void UpdateFromCall(CallGroup callGroup, OneHubCall call, string requestedCallParticipantId = "")
        {
            Logger.Debug($"Update call group {callGroup.CallGroupId} from UCI call {call.Id}");

            var callParticipant = callGroup.CallParticipants.FirstOrDefault(cp => cp.CallId == call.Id);

            if (callParticipant != null)
            {
                PhoneUtils.UpdateFromCall(callParticipant, call);

                // The referenced consultation call ID is also recorded in the group's call IDs, so
                // later events for that call can be matched to this group.
                if (callParticipant.IsConsultationCall && !string.IsNullOrEmpty(callParticipant.ConsultationCallReference))
                {
                    _ = callGroup.CallIds.Add(callParticipant.ConsultationCallReference);
                }

                // Removal is checked only for participants that already existed. A new participant
                // is never added when its call is already Disconnected, as the branch below shows.
                PhoneUtils.RemoveParticipantWhenObsolete(callGroup, callParticipant);
            }
            else if (call.CallState != OneHubCallState.Disconnected)
            {
                // add new participant
                callParticipant = new CallParticipant(call, requestedCallParticipantId);
                PhoneUtils.UpdateFromCall(callParticipant, call);
                PhoneUtils.AddCallParticipant(callGroup, callParticipant);
            }

            // These steps run last because validation and recomputation must see the participant
            // list after any add or remove.
            PhoneUtils.ValidateConsultationCallReferences(callGroup);
            PhoneUtils.UpdateCombinedPropertiesFromParticipants(callGroup);
        }

        /// <summary>
        /// Makes consultation links two-way. If A refers to B and B has no reference, B gets a
        /// reference back to A. Links that point to a missing participant, or that disagree, are
        /// only logged and left unchanged.
        /// </summary>
        private static void ValidateConsultationCallReferences(CallGroup callGroup)
        {
            foreach (var callParticipant in callGroup.CallParticipants)
            {
                if (!string.IsNullOrEmpty(callParticipant.ConsultationCallReference))
                {
                    var referencedParticipant = callGroup.CallParticipants.FirstOrDefault(x => x.CallId == callParticipant.ConsultationCallReference);
                    if (referencedParticipant == null)
                    {
                        Logger.Warn($"Found no referenced participant with UCI call {callParticipant.CallId}");
                        continue;
                    }
                    if (string.IsNullOrEmpty(referencedParticipant.ConsultationCallReference))
                    {
                        Logger.Info($"Assign consultation call. Particpant {referencedParticipant.CallParticipantId} -> UCI call {callParticipant.CallId}");
                        referencedParticipant.SetConsultationCallReference(callParticipant.CallId, true);
                    }
                    // This also runs right after the assignment above, where the two now match, so
                    // the warning only fires when B already pointed elsewhere.
                    if (referencedParticipant.ConsultationCallReference != callParticipant.CallId)
                    {
                        Logger.Warn($"Participant {callParticipant.CallParticipantId} is related to UCI call {callParticipant.ConsultationCallReference}");
                        Logger.Warn($"But th referenced participant {referencedParticipant.CallParticipantId} is related to a different UCI call {referencedParticipant.ConsultationCallReference}");
                    }
                }
            }
        }

        /// <summary>
        /// Updates call group from participants. This method is called after a call or conference call update.
        /// </summary>
        /// <param name="callGroup">The concerned call group.</param>
        internal static void UpdateCombinedPropertiesFromParticipants(CallGroup callGroup)
        {
            // Clear obsolete data
            callGroup.SipCallIds.Clear();
            foreach (var callParticipant in callGroup.CallParticipants)
            {
                callGroup.SipCallIds.UnionWith(callParticipant.SipCallIdsFromUciCall);
            }

            // An empty group is marked Disconnected, and nothing else is recalculated for it.
            if (!callGroup.HasParticipants)
            {
                callGroup.SetUciCallState(OneHubCallState.Disconnected);
                return;
            }

            // The first participant is the reference for the group: admin flag, internal flag,
            // room, answer flags, peer number and peer name are all copied from it below. Changing
            // the insertion order in AddCallParticipant changes what the group shows.
            var firstParticipant = callGroup.CallParticipants.First();
            // First() throws on an empty list rather than returning null. HasParticipants has
            // already been checked above, so this branch is only reached if the list holds a null
            // entry.
            if (firstParticipant == null)
            {
                return;
            }

            callGroup.SetIsConferenceAdmin(firstParticipant.IsOwnConferenceAdmin);
            callGroup.IsInternalCall = firstParticipant.IsInternalCall;
            callGroup.ConferenceRoomId = firstParticipant.ConferenceRoomId;
            callGroup.IsAnswerCallPossible = firstParticipant.IsAnswerCallPossible;
            callGroup.IsAnswerLocalSipCallPossible = firstParticipant.IsAnswerLocalSipCallPossible;
            callGroup.IsAcceptCallElsewherePossible = firstParticipant.IsAcceptCallElsewherePossible;
            callGroup.IsConsultationCall = firstParticipant.IsConsultationCall && !string.IsNullOrEmpty(firstParticipant.ConsultationCallReference);

            var primaryParticipant = PhoneUtils.DeterminePrimaryParticipant(callGroup, firstParticipant);
            callGroup.SetPrimaryCallParticipant(primaryParticipant);

            if (callGroup.CallParticipants.Count == 1)
            {
                callGroup.SetUciCallState(firstParticipant.CallState);
                callGroup.SetConnectedTimestamp(firstParticipant.ConnectedTimestamp);
            }
            else
            {
                var activeConsultCallParticipant = callGroup.CallParticipants.FirstOrDefault(cp => cp.CallState == OneHubCallState.Consult || cp.CallState == OneHubCallState.ConferenceConsult);
                var hasConsultationCallParticipant = callGroup.CallParticipants.FirstOrDefault(cp => cp.IsConsultationCall) != null;

                // With several participants and any consultation call among them, the group state
                // comes from the group's consult-scenario rule instead of from the first
                // participant. For example, a held call plus its consultation call does not simply
                // report the held call's state.
                callGroup.SetUciCallState(hasConsultationCallParticipant ? callGroup.GetUciCallStateOnConsultScenario() : firstParticipant.CallState);
                // The connected time follows the participant in Consult or ConferenceConsult when
                // there is one, so the displayed duration is that of the consultation leg.
                // Otherwise it falls back to the first participant.
                callGroup.SetConnectedTimestamp(activeConsultCallParticipant?.ConnectedTimestamp ?? firstParticipant.ConnectedTimestamp);
            }

            // This reads the state just set above, so it must stay after the SetUciCallState
            // calls.
            callGroup.SetIsVoicemailCall(callGroup.CallState is OneHubCallState.VoicemailMain or OneHubCallState.LoginLogout);
            callGroup.PeerNumber = firstParticipant.PeerNumber;
            callGroup.PeerName = firstParticipant.PeerName;
        }

        internal static void UpdatePossibleActions(CallParticipant callParticipant)
        {
            callParticipant.SetIsAnswerCallPossible(callParticipant.IsAnswerLocalSipCallPossible || callParticipant.IsAcceptCallElsewherePossible);
            callParticipant.SetIsHoldCallPossible(callParticipant.CallState is OneHubCallState.Connected or OneHubCallState.Consult);
            callParticipant.SetIsResumeCallPossible(callParticipant.CallState == OneHubCallState.Parked);
            callParticipant.SetIsSwitchPhonePossible(callParticipant.CallState == OneHubCallState.Connected);
            callParticipant.SetIsPlayDtmfPossible(callParticipant.CallState is OneHubCallState.Connected
                or OneHubCallState.ConferenceActive
                or OneHubCallState.VoicemailMain
                or OneHubCallState.LoginLogout);
            callParticipant.SetIsMonitorCallPossible(callParticipant.CallState == OneHubCallState.Connected);
            callParticipant.SetIsParkAndOrbitPossible(callParticipant.CallState == OneHubCallState.Connected);

            // Forwarding is allowed for an inbound call that is still Provisional, and for any
            // call that is Ringing or Connected.
            bool isForwardPossible = callParticipant.CallState == OneHubCallState.Provisional && callParticipant.CallDirection == OneHubCallDirection.Inbound;
            if (!isForwardPossible)
            {
                isForwardPossible = callParticipant.CallState is OneHubCallState.Ringing or OneHubCallState.Connected;
            }
            callParticipant.SetIsForwardCallPossible(isForwardPossible);

            callParticipant.SetIsTransferToVoicemailBoxPossible((callParticipant.CallState == OneHubCallState.Provisional && callParticipant.CallDirection == OneHubCallDirection.Inbound) || callParticipant.CallState == OneHubCallState.Ringing);
            callParticipant.SetIsTransferSourcePossible(callParticipant.CallState is OneHubCallState.Connected or OneHubCallState.Consult);
            callParticipant.SetIsTransferDestinationPossible(callParticipant.CallState == OneHubCallState.Parked);
            callParticipant.SetIsPlaceConsultationCallPossible(callParticipant.CallState is OneHubCallState.Connected or OneHubCallState.ConferenceActive);
            // Transferring a consultation is possible from the Consult leg itself, or from a
            // Connected leg that holds a consultation reference.
            callParticipant.SetIsTransferConsultationCallPossible(callParticipant.CallState == OneHubCallState.Consult || (callParticipant.CallState == OneHubCallState.Connected && !string.IsNullOrEmpty(callParticipant.ConsultationCallReference)));
            callParticipant.SetIsTransferToConferenceConsultationCallPossible(callParticipant.CallState is OneHubCallState.Consult or OneHubCallState.ConferenceConsult || (callParticipant.CallState == OneHubCallState.Connected && !string.IsNullOrEmpty(callParticipant.ConsultationCallReference)));
            callParticipant.SetIsConferencePossible(callParticipant.CallState is OneHubCallState.ConferenceActive or OneHubCallState.ConferenceInactive);
            // The `is ... or ...` pattern binds only to the CallState test, so the admin flag is
            // required for both conference states.
            callParticipant.SetIsTransferToConferenceDestinationPossible(callParticipant != null
                                                                         && callParticipant.IsOwnConferenceAdmin
                                                                         && callParticipant.CallState is OneHubCallState.ConferenceActive or OneHubCallState.ConferenceInactive);
            callParticipant.SetIsGrabVoicemailBoxCallPossible(callParticipant.CallState == OneHubCallState.VoicemailLinked);
        }

        /// <summary>
        /// Updates a given call group with the data of the given conference call, also known as a ROOM.
        /// </summary>
        /// <param name="callGroup">The concerned call group.</param>
        /// <param name="conferenceCallParticipant">Update data. Will be null for removed conference calls.</param>
        internal static void UpdateFromConferenceCall(CallGroup callGroup, OneHubConferenceCallParticipant conferenceCallParticipant)
        {
            var callParticipant = callGroup.CallParticipants.FirstOrDefault(cp => cp.CallId == conferenceCallParticipant.CallId);

            if (callParticipant != null)
            {
                PhoneUtils.UpdateFromConferenceCall(callParticipant, conferenceCallParticipant);
                // The user's own conference leg is never removed here. Its removal is driven by
                // the normal call updates in UpdateFromCall, which clear the whole group.
                if (!callParticipant.IsOwnConferenceParticipant)
                {
                    PhoneUtils.RemoveParticipantWhenObsolete(callGroup, callParticipant);
                }
            }
            else
            {
                if (conferenceCallParticipant.CallState != OneHubCallState.Disconnected)
                {
                    // add new participant
                    callParticipant = new CallParticipant(conferenceCallParticipant);
                    PhoneUtils.UpdateFromConferenceCall(callParticipant, conferenceCallParticipant);
                    PhoneUtils.AddCallParticipant(callGroup, callParticipant);
                }
            }

            PhoneUtils.UpdateCombinedPropertiesFromParticipants(callGroup);
        }

        /// <summary>
        /// Updates a given call group with the data of the given ccbs state, also known as a OneHubCallBackOnBusyRequest.
        /// </summary>
        /// <param name="callGroup">The concerned call group.</param>
        /// <param name="callBackOnBusyRequest">Update data. Will be null for removed call back on busy requests.</param>
        internal static void UpdateFromCcbsCall(CallGroup callGroup, OneHubCallBackOnBusyRequest callBackOnBusyRequest)
        {
            var callParticipant = callGroup.CallParticipants.FirstOrDefault(cp => cp.CallId == callBackOnBusyRequest.CallId);

            // Callback-on-busy updates only change participants that already exist; they never
            // create one.
            if (callParticipant == null)
            {
                return;
            }
            PhoneUtils.UpdateFromCcbsCall(callParticipant, callBackOnBusyRequest);
            PhoneUtils.RemoveParticipantWhenObsolete(callGroup, callParticipant);
            PhoneUtils.UpdateCombinedPropertiesFromParticipants(callGroup);
        }

        internal static void UpdateFromCall(CallParticipant callParticipant, OneHubCall call)
        {
            Logger.Debug($"Update call participant {callParticipant.CallParticipantId} from UCI call {call.Id}");
            callParticipant.ReceivedCallEvent = true;

            var newUciState = call.CallState;
            var dtmfCode = call.DoorLineDtmfCode;
            callParticipant.SetIsOpenDoorPossible(dtmfCode, newUciState);
            callParticipant.SetDoorLineDtmfCode(dtmfCode);
            callParticipant.SetDoorLineCamUrl(call.DoorLineCamUrl);
            callParticipant.SetCallState(newUciState);
            callParticipant.SetCallDirection(call.CallDirection);

            // While callback-on-busy is offered, the identity and forwarding data are kept as they
            // were. Updates to a busy call then cannot overwrite the number to call back.
            if (!callParticipant.IsCallbackOnBusyPossible)
            {
                // Inside a conference room the local and remote parties come from the conference
                // update, so the call's party data is ignored here.
                if (string.IsNullOrEmpty(call.ConferenceCallRoomId))
                {
                    callParticipant.SetOwnNumber(call.LocalParticipant.Number);
                    callParticipant.SetOwnName(call.LocalParticipant.Name);

                    callParticipant.SetPeerNumber(call.RemoteParticipant.Number);
                    callParticipant.SetPeerName(call.RemoteParticipant.Name);
                    callParticipant.SetPeerUserId(call.RemoteParticipant.UserId);
                }

                // A parked call keeps its previous avatar.
                if (callParticipant.CallState != OneHubCallState.Parked)
                {
                    callParticipant.SetPeerAvatarHash(call.AvatarHash);
                }
                callParticipant.SetForwarderNumber(call.ForwarderNumber);
                callParticipant.SetForwarderName(call.ForwarderName);
                callParticipant.SetForwardType(call.ForwardType);
            }

            // WasConnected is set once and never cleared here. It records that the call reached
            // any talking state, conference and voicemail states included.
            if (!callParticipant.WasConnected)
            {
                switch (callParticipant.CallState)
                {
                    case OneHubCallState.Connected:
                    case OneHubCallState.Consult:
                    case OneHubCallState.ConferenceActive:
                    case OneHubCallState.ConferenceInactive:
                    case OneHubCallState.ConferenceConsult:
                    case OneHubCallState.VoicemailMain:
                    case OneHubCallState.LoginLogout:
                        callParticipant.WasConnected = true;
                        break;
                }
            }

            // The connected timestamp is only taken while the state is Connected, so a later hold
            // or consult keeps the original start time.
            if (callParticipant.CallState == OneHubCallState.Connected)
            {
                callParticipant.SetConnectedTimestamp(call.ConnectedTimestamp);
            }

            callParticipant.SetConferenceRoomId(call.ConferenceCallRoomId);
            callParticipant.SetIsConferenceAdmin(call.IsConferenceAdmin);
            callParticipant.SetIsOwnConferenceParticipant(!string.IsNullOrEmpty(call.ConferenceCallRoomId));
            callParticipant.SetIsConsultationCall(call.IsConsultationCall);
            // The false argument contrasts with the true that ValidateConsultationCallReferences
            // passes when it assigns the reverse link.
            callParticipant.SetConsultationCallReference(call.ConsultationCallId, false);
            callParticipant.SetIsMonitoringCall(call.RecordBy == OneHubRecordBy.Monitoring || call.RecordBy == OneHubRecordBy.Artificial);
            callParticipant.SetTranscriptionReference(call.TranscriptionReference);
            callParticipant.SetBotOutput(call.BotOutput);
            callParticipant.IsInternalCall = call.IsInternalCall;
            // The blind transfer destination and the note are only set when their key is present.
            // A missing key keeps the earlier value rather than clearing it.
            if (call.CallData?.TryGetValue(CallDataReturnedBlindTransferKey, out var returnedBlindTransferDestination) == true)
            {
                callParticipant.SetReturnedBlindTransferDestination(returnedBlindTransferDestination);
            }
            if (call.CallData?.TryGetValue(CallDataNoteKey, out var note) == true)
            {
                callParticipant.SetNote(note);
            }

            // The SIP ID set is rebuilt, skipping empty entries. Only a change in count marks the
            // participant for the dump, so swapping one ID for another goes unflagged.
            var oldCount = callParticipant.SipCallIdsFromUciCall.Count;
            callParticipant.SipCallIdsFromUciCall.Clear();
            foreach (var sipId in call.SipCallIds?.Where(sipId => !string.IsNullOrEmpty(sipId)) ?? Enumerable.Empty<string>())
            {
                _ = callParticipant.SipCallIdsFromUciCall.Add(sipId);
            }

            if (callParticipant.SipCallIdsFromUciCall.Count != oldCount)
            {
                callParticipant.ChangedSinceLastDump = true;
            }

            callParticipant.ChannelNames = ListToLogString(call.ChannelNames);
            callParticipant.PhoneNames = ListToLogString(call.PhoneNames);

            // Accepting elsewhere requires a ringing call that has a channel whose name contains
            // the desktop client marker. This check matches substrings of the comma-joined channel
            // names.
            callParticipant.SetIsAcceptCallElsewherePossible(callParticipant.CallState == OneHubCallState.Ringing
                && (callParticipant.ChannelNames.Contains(".WinClient-") || callParticipant.ChannelNames.Contains(".MacClient-")));

           // Possible actions are derived last, after the state and the consultation reference
           // have been updated.
           PhoneUtils.UpdatePossibleActions(callParticipant);
        }

        internal static void UpdateFromCcbsCall(CallParticipant callParticipant, OneHubCallBackOnBusyRequest callBackOnBusyRequest)
        {
            Logger.Debug($"{callBackOnBusyRequest.CallBackOnBusyState}");
            callParticipant.SetCallBackOnBusyState(callBackOnBusyRequest.CallBackOnBusyState);
            // A missing callback-on-busy state counts as not Available.
            callParticipant.SetCallbackOnBusyPossible(callParticipant.CallBackOnBusyState.GetValueOrDefault() == OneHubCallBackOnBusyState.Available);
            // Inactive means the callback offer has ended, so the participant is set to
            // Disconnected, and the caller's RemoveParticipantWhenObsolete can then remove it.
            if (callBackOnBusyRequest.CallBackOnBusyState == OneHubCallBackOnBusyState.Inactive)
            {
                callParticipant.SetCallState(OneHubCallState.Disconnected);
            }

            PhoneUtils.UpdatePossibleActions(callParticipant);
        }

        /// <summary>
        /// Adds a call participant to a call group.
        /// </summary>
        /// <param name="callGroup">The concerned call group.</param>
        /// <param name="callParticipant">The call participant to be added.</param>
        internal static void AddCallParticipant(CallGroup callGroup, CallParticipant callParticipant)
        {
            Logger.Debug($"Call group {callGroup.CallGroupId} add participant {callParticipant.CallParticipantId} for UCI call {callParticipant.CallId}");

            if (callParticipant.IsConferenceParticipant || !callGroup.CallParticipants.Any())
            {
                callGroup.CallParticipants.Add(callParticipant);
            }
            else
            {
                // A new non-conference participant goes at index 1, never 0, so the first
                // participant keeps driving the group's combined state. For example, with [A, B]
                // and a new C, the list becomes [A, C, B]. Conference participants are appended at
                // the end instead.
                callGroup.CallParticipants.Insert(1, callParticipant);
            }
            callGroup.CallConferenceParticipantSourceList.Edit(innerList =>
            {
                // Only other people's conference legs go into the observable conference list. The
                // user's own leg and ordinary calls are left out.
                if (!callParticipant.IsConferenceParticipant)
                {
                    return;
                }

                if (callParticipant.IsOwnConferenceParticipant)
                {
                    return;
                }

                innerList.Add(callParticipant);
            });

            _ = callGroup.CallParticipantIds.Add(callParticipant.CallParticipantId);
            _ = callGroup.CallIds.Add(callParticipant.CallId);
            if (callParticipant.IsConsultationCall && !string.IsNullOrEmpty(callParticipant.ConsultationCallReference))
            {
                callGroup.CallIds.Add(callParticipant.ConsultationCallReference);
            }
            // This marks the group for the next state dump, and the same flag is set on every add
            // and remove.
            callGroup.ChangedSinceLastDump = true;
        }

        /// <summary>
        /// Removes a call participant from a call group if not needed any more.
        /// This method should be called after an call or conference call update.
        /// CAUTION: Conference admin has to be the last participant, because any update is triggered from his call data.
        /// </summary>
        /// <param name="callGroup">The call group.</param>
        /// <param name="callParticipant">The call participant.</param>
        internal static void RemoveParticipantWhenObsolete(CallGroup callGroup, CallParticipant callParticipant)
        {
            Logger.Debug($"Call group {callGroup.CallGroupId}, {callParticipant.CallParticipantId}, {callParticipant.CallState}, ccbs possible: {callParticipant.IsCallbackOnBusyPossible}, is consultation call: {callParticipant.IsConsultationCall}");
            // Only Disconnected participants are removed. The null check comes after the log line,
            // which already reads the participant's properties.
            if (callParticipant == null || callParticipant.CallState != OneHubCallState.Disconnected)
            {
                return;
            }
            // A disconnected call that still offers callback-on-busy stays in the group so that
            // the callback can be requested. Consultation calls are removed even then.
            if (callParticipant.IsCallbackOnBusyPossible && !callParticipant.IsConsultationCall)
            {
                // let callNumberConfirmation stay because we don't clear call groups from there
                return;
            }

            PhoneUtils.RemoveCallParticipant(callGroup, callParticipant);
            // Any participant whose consultation reference pointed at the removed call has that
            // reference cleared, so no link is left pointing at a missing call.
            PhoneUtils.RemoveZombieConsultationCallReference(callGroup, callParticipant);

            // When the participant removed was the user's own conference leg, the whole conference
            // group is gone, so every remaining participant is dropped.
            if (!callParticipant.IsOwnConferenceParticipant)
            {
                return;
            }

            // force removal of all other participants
            PhoneUtils.RemoveAllParticipants(callGroup);
        }

        /// <summary>
        /// Determines if call group is connected and not handled yet. If not handled yet, it is in a state
        /// in which the caller has to answer.
        /// </summary>
        /// <param name="callGroup">The call group.</param>
        /// <param name="handledCallGroupIds">A collection of either handled call group IDs or SIP call IDs.</param>
        /// <param name="callParticipantIdToHold">Call participant ID on which to place the call the hold.</param>
        /// <returns>True if call group is connected and not handled yet, otherwise false.</returns>
        internal static bool IsUnhandledActiveCall(
            CallGroup callGroup,
            HashSet<string> handledCallGroupIds,
            out string callParticipantIdToHold)
        {
            callParticipantIdToHold = string.Empty;
            if (handledCallGroupIds.Contains(callGroup.CallGroupId))
            {
                return false;
            }

            // The participant to act on is looked up from the group's combined state, and it can
            // be null when no participant matches. The call group ID alone decides whether the
            // group counts as handled.
            callParticipantIdToHold = callGroup.GetCallParticipantFromState(callGroup.CallState)?.CallParticipantId;
            Logger.Debug($"Found connected call group {callGroup.CallGroupId}, participant {callParticipantIdToHold}");
            return true;
        }

        /// <summary>
        /// Determines if call group is busy and not handled yet. If not handled yet, it is in a state
        /// in which the caller has to answer.
        /// </summary>
        /// <param name="callGroup">The call group.</param>
        /// <param name="handledCallGroupIds">A collection of either handled call group IDs or SIP call IDs.</param>
        /// <param name="callParticipantIdToHangup">Call participant ID on which to place the call the hangup.</param>
        /// <returns>True if call group is busy and not handled yet, otherwise false.</returns>
        internal static bool IsUnhandledCcbsCall(
            CallGroup callGroup,
            HashSet<string> handledCallGroupIds,
            out string callParticipantIdToHangup)
        {
            callParticipantIdToHangup = string.Empty;
            if (handledCallGroupIds.Contains(callGroup.CallGroupId))
            {
                return false;
            }

            callParticipantIdToHangup = callGroup.GetCallParticipantFromState(callGroup.CallState)?.CallParticipantId;
            Logger.Debug($"Found busy call group {callGroup.CallGroupId} with CCBS option, partipant {callParticipantIdToHangup}");
            return true;
        }

        /// <summary>
        /// Determines if call group is outgoing or is ringback and not handled yet.
        /// </summary>
        /// <param name="callGroup">The call group.</param>
        /// <param name="handledCallGroupIds">A collection of either handled call group IDs or SIP call IDs.</param>
        /// <param name="callParticipantIdToHangup">Call participant ID on which to place the call the hangup.</param>
        /// <returns>True call group is outgoing / ringback and not handled yet, otherwise false.</returns>
        internal static bool IsUnhandledOtherCall(CallGroup callGroup, HashSet<string> handledCallGroupIds, out string callParticipantIdToHangup)
        {
            callParticipantIdToHangup = string.Empty;
            if (handledCallGroupIds.Contains(callGroup.CallGroupId))
            {
                return false;
            }

            callParticipantIdToHangup = callGroup.GetCallParticipantFromState(callGroup.CallState)?.CallParticipantId;
            Logger.Debug($"Found outgoing / ringback call group {callGroup}, participant {callParticipantIdToHangup}");
            return true;
        }

        /// <summary>
        /// Determines if call group has some assoticiated SIP data. This is important if we want to handle SIP call states in conjunction with UCI call states.
        /// </summary>
        /// <param name="callGroup">The call group.</param>
        /// <returns>True if call group has some assoticiated SIP data, otherwise false.</returns>
        internal static bool HasAssociatedSipCall(CallGroup callGroup)
        {
            if (!string.IsNullOrEmpty(callGroup.LocalSipCallId))
            {
                return true;
            }

            Logger.Trace($"Ignore call group {callGroup.CallGroupId}, no local SIP call");
            return false;
        }

        /// <summary>
        /// Determines if SIP call in relation with a call gorup is in sta e ringing.
        /// </summary>
        /// <param name="callGroup">The call group.</param>
        /// <returns>True if SIP call in relation with a call gorup is in sta e ringing, otherwise false.</returns>
        internal static bool IsSipCallRinging(CallGroup callGroup)
        {
            if (callGroup.IsAnswerLocalSipCallPossible)
            {
                return true;
            }

            Logger.Trace($"Ignore call group {callGroup.CallGroupId}, SIP call is in state ringing");
            return false;
        }

        /// <summary>
        /// Determines if conference call group is active and not handled yet. If not handled yet, it has to be terminated.
        /// </summary>
        /// <param name="callGroup">The call group.</param>
        /// <param name="handledCallGroupIds">A collection of either handled call group IDs or SIP call IDs.</param>
        /// <param name="conferenceRoomId2Leave">Conference ID to leave.</param>
        /// <returns>True if call group is active and not handled yet, otherwise false.</returns>
        internal static bool IsUnhandledActiveConferenceCall(CallGroup callGroup, HashSet<string> handledCallGroupIds, out string conferenceRoomId2Leave)
        {
            conferenceRoomId2Leave = string.Empty;
            if (handledCallGroupIds.Contains(callGroup.CallGroupId))
            {
                return false;
            }

            conferenceRoomId2Leave = callGroup.ConferenceRoomId;
            Logger.Debug($"Found active conference call {conferenceRoomId2Leave}");
            return true;
        }

        /// <summary>
        /// Strips the country code of the current user from the caller number and the peer number if configured to do so.
        /// </summary>
        /// <param name="call">Call information from UCI.</param>
        /// <param name="stripNumber">Function to strip numbers.</param>
        internal static void StripOwnCountryCodeFromNumbersIfConfigured(OneHubCall call, Func<string, string> stripNumber)
        {
            // The numbers are changed on the incoming call object itself, and the forwarder number
            // is stripped too.
            call.LocalParticipant.Number  = StripOwnCountryCodeFromNumber(call.LocalParticipant.Number, stripNumber);
            call.RemoteParticipant.Number = StripOwnCountryCodeFromNumber(call.RemoteParticipant.Number, stripNumber);
            call.ForwarderNumber          = StripOwnCountryCodeFromNumber(call.ForwarderNumber, stripNumber);
        }

        /// <summary>
        /// Strips the country code of the current user from the remote number if configured to do so.
        /// </summary>
        /// <param name="conferenceCallParticipant">Call information from UCI.</param>
        /// <param name="stripNumber">Function to strip numbers.</param>
        internal static void StripOwnCountryCodeFromNumbersIfConfigured(OneHubConferenceCallParticipant conferenceCallParticipant, Func<string, string> stripNumber)
        {
            // A conference participant without a remote party is left unchanged.
            if (conferenceCallParticipant.RemoteParticipant == null)
            {
                return;
            }
            conferenceCallParticipant.RemoteParticipant.Number = StripOwnCountryCodeFromNumber(conferenceCallParticipant.RemoteParticipant.Number, stripNumber);
        }

        /// <summary>
        /// Determines whether a call is connected, is ringing or is locally active.
        /// To achieve backward compatibility we check sip call state, too.
        /// </summary>
        /// <param name="callGroup">The call group.</param>
        /// <returns><c>true</c> if is a connected call, <c>false</c> otherwise.</returns>
        internal static bool IsCallConnected(CallGroup callGroup)
        {
            // An outbound call that is still Provisional counts as connected, as does a confirmed
            // SIP call. Otherwise the talking states are checked.
            bool isConnectedCall = callGroup.SipCallState == SolvaRia.PjProject.Models.SipCall.SipCallState.Confirmed
                                   || (callGroup.CallState == OneHubCallState.Provisional && callGroup.CallDirection == OneHubCallDirection.Outbound);

            if (!isConnectedCall)
            {
                isConnectedCall = callGroup.CallState is OneHubCallState.Connected
                                  or OneHubCallState.Consult
                                  or OneHubCallState.ConferenceActive
                                  or OneHubCallState.ConferenceInactive
                                  or OneHubCallState.ConferenceConsult
                                  or OneHubCallState.VoicemailMain
                                  or OneHubCallState.LoginLogout;
            }

            return isConnectedCall;
        }

        /// <summary>
        /// Determines whether a call is ringing or is locally active.
        /// To achieve backward compatibility we check sip call state, too.
        /// </summary>
        /// <param name="callGroup">The call group.</param>
        /// <returns><c>true</c> if this call is ringing, <c>false</c> otherwise.</returns>
        internal static bool IsCallRinging(CallGroup callGroup)
        {
            // 007 turns an incoming call that rings (180 sent) from Incoming into Ringing.
            return callGroup.SipCallState is SolvaRia.PjProject.Models.SipCall.SipCallState.Incoming or SolvaRia.PjProject.Models.SipCall.SipCallState.Ringing;
        }

        /// <summary>
        /// Updates a call participant with the data of the given conference call, also known as a ROOM.
        /// </summary>
        /// <param name="callParticipant">The call participant.</param>
        /// <param name="conferenceCallParticipant">Update data. Will be null for removed conference calls.</param>
        internal static void UpdateFromConferenceCall(CallParticipant callParticipant, OneHubConferenceCallParticipant conferenceCallParticipant)
        {
            callParticipant.ReceivedConferenceCallEvent = true;
            callParticipant.SetConferenceRoomId(conferenceCallParticipant.ConferenceCallId);
            callParticipant.SetIsConferenceAdmin(conferenceCallParticipant.IsModerator);
            callParticipant.SetCallState(conferenceCallParticipant.CallState);
            callParticipant.SetPeerNumber(conferenceCallParticipant.RemoteParticipant?.Number);
            callParticipant.SetPeerName(conferenceCallParticipant.RemoteParticipant?.Name);
            callParticipant.SetPeerUserId(conferenceCallParticipant.RemoteParticipant?.UserId);
            callParticipant.SetPeerAvatarHash(conferenceCallParticipant.AvatarHash);
            callParticipant.SetIsConferenceMuted(conferenceCallParticipant.IsMuted);
            callParticipant.SetIsConferenceListening(conferenceCallParticipant.IsListening);
            callParticipant.SetIsConferenceTalking(conferenceCallParticipant.IsTalking);
            callParticipant.SetDoesWantToSpeakToConference(conferenceCallParticipant.WantsToSpeak);

            PhoneUtils.UpdatePossibleActions(callParticipant);
        }

        private static CallParticipant DeterminePrimaryParticipant(CallGroup callGroup, CallParticipant firstParticipant)
        {
            if (callGroup.CallParticipants.Count <= 1)
            {
                return firstParticipant;
            }

            // In a ringing conference consultation, the consulting leg becomes the primary
            // participant. Otherwise the primary is the first participant that is not Parked, so
            // an active call shows before held ones. If none matches, the first participant is
            // used.
            var primaryParticipant = PhoneUtils.IsRingingConferenceConsultationCall(firstParticipant)
                ? callGroup.CallParticipants.FirstOrDefault(x => x.CallState == OneHubCallState.Consult || x.CallState == OneHubCallState.ConferenceConsult)
                : callGroup.CallParticipants.FirstOrDefault(x => x.CallState != OneHubCallState.Parked);

            return primaryParticipant ?? firstParticipant;
        }

        private static bool IsRingingConferenceConsultationCall(CallParticipant firstParticipant)
        {
            return firstParticipant.CallState == OneHubCallState.ConferenceInactive
                && (firstParticipant.IsConsultationCall || !string.IsNullOrEmpty(firstParticipant.ConsultationCallReference));
        }

        private static void RemoveCallParticipant(CallGroup callGroup, CallParticipant callParticipant)
        {
            Logger.Debug($"Call group {callGroup.CallGroupId} remove participant {callParticipant.CallParticipantId}");
            _ = callGroup.CallParticipants.Remove(callParticipant);
            callGroup.CallConferenceParticipantSourceList.Edit(innerList =>
            {
                _ = innerList.Remove(callParticipant);
            });
            _ = callGroup.CallIds.Remove(callParticipant.CallId);
            _ = callGroup.CallParticipantIds.Remove(callParticipant.CallParticipantId);
            callGroup.ChangedSinceLastDump = true;
        }

        private static void RemoveAllParticipants(CallGroup callGroup)
        {
            Logger.Debug($"Call group {callGroup.CallGroupId} remove all participants");
            callGroup.CallParticipants.Clear();
            callGroup.CallConferenceParticipantSourceList.Edit(innerList =>
            {
                innerList.Clear();
            });
            callGroup.CallIds.Clear();
            callGroup.CallParticipantIds.Clear();
            callGroup.ChangedSinceLastDump = true;
        }

        private static void RemoveZombieConsultationCallReference(CallGroup callGroup, CallParticipant callParticipant)
        {
            foreach (var p in callGroup.CallParticipants.Where(x =>  x.ConsultationCallReference == callParticipant.CallId))
            {
                p.SetConsultationCallReference(string.Empty, true);
            }
        }

        private static string StripOwnCountryCodeFromNumber(string number, Func<string, string> stripNumber)
        {
            // Null or empty numbers are never passed to the strip function, and a null result from
            // it becomes an empty string. For example, null becomes "".
            return (string.IsNullOrEmpty(number) ? number : stripNumber.Invoke(number)) ?? string.Empty;
        }

        /// <summary>
        /// The strings are joined with ", " and empty entries are skipped, so {"a", "", "b"} gives
        /// "a, b". An empty set gives "".
        /// </summary>
        private static string ListToLogString(HashSet<string> strings)
        {
            var result = string.Empty;
            foreach (var s in strings.Where(s => !string.IsNullOrEmpty(s)))
            {
                if (string.IsNullOrEmpty(result))
                {
                    result = s;
                }
                else
                {
                    result += ", " + s;
                }
            }

            return result;
        }
    }
}
