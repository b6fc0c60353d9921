/*
 * Mutable model of one call. Its id and direction are fixed at construction, and the rest
 * describes participants, conference, forwarding, door line, recording and linked SIP, channel and
 * phone names. The constructor starts every collection empty and both participants blank, so none
 * of them is null. Clone builds new collections and participant objects, so changing the copy's
 * collections or participants leaves the original untouched.
 */
using Microsoft.Graph.Models;
using System;
using System.Collections.Generic;

namespace CYTEREN.Domain.Services.Call.Models
{
    public class OneHubCall
    {
        public OneHubCall(string id, OneHubCallState callState, OneHubCallDirection callDirection)
        {
            Id = id;
            CallState = callState;
            CallDirection = callDirection;
            CallData = [];
            // Participants start with an empty name and number and a null user id, not as null
            // references.
            LocalParticipant = new OneHubParticipant(string.Empty, string.Empty);
            RemoteParticipant = new OneHubParticipant(string.Empty, string.Empty);
            SipCallIds = [];
            ChannelNames = [];
            PhoneNames = [];
            BotOutput = [];
        }

        public string Id { get; }
        public OneHubCallState CallState { get; set; }
        public OneHubCallDirection CallDirection { get; }

        public string? ConsultationCallId { get; set; }

        public string? GroupId { get; set; }
        public DateTime ConnectedTimestamp { get; set; }
        public bool IsInternalCall { get; set; }
        public Dictionary<string, string> CallData { get; set; }

        public OneHubParticipant LocalParticipant { get; set; }
        public OneHubParticipant RemoteParticipant { get; set; }

        public string? AvatarHash { get; set; }

        public string? ConferenceCallRoomId { get; set; }
        public bool IsConferenceAdmin { get; set; }

        public OneHubForwardType ForwardType { get; set; }
        public string? ForwarderName { get; set; }
        public string? ForwarderNumber { get; set; }

        public string? DoorLineCamUrl { get; set; }
        public string? DoorLineDtmfCode { get; set; }

        public OneHubRecordBy RecordBy { get; set; }
        public bool IsRecordOwner { get; set; }

        public HashSet<string> SipCallIds { get; set; }
        public HashSet<string> ChannelNames { get; set; }
        public HashSet<string> PhoneNames { get; set; }

        /// <summary>
        /// An empty string counts as no consultation, the same as null.
        /// </summary>
        public bool IsConsultationCall => !string.IsNullOrEmpty(ConsultationCallId);

        public string? TranscriptionReference { get; set; }

        public Dictionary<string, string> BotOutput { get; set; }

        /// <summary>
        /// Chaining sets the id, state and direction and the empty defaults, which the assignments
        /// below then overwrite.
        /// </summary>
        private OneHubCall(OneHubCall other) : this(other.Id, other.CallState, other.CallDirection)
        {
            ConsultationCallId = other.ConsultationCallId;
            GroupId = other.GroupId;
            ConnectedTimestamp = other.ConnectedTimestamp;
            IsInternalCall = other.IsInternalCall;
            // Entries are copied into a new dictionary; because keys and values are strings, the
            // copy is fully independent.
            CallData = new Dictionary<string, string>(other.CallData);
            // The user id is passed explicitly, because the public constructor would otherwise
            // leave it null.
            LocalParticipant = new OneHubParticipant(other.LocalParticipant.Name, other.LocalParticipant.Number, other.LocalParticipant.UserId);
            RemoteParticipant = new OneHubParticipant(other.RemoteParticipant.Name, other.RemoteParticipant.Number, other.RemoteParticipant.UserId);
            AvatarHash = other.AvatarHash;
            ConferenceCallRoomId = other.ConferenceCallRoomId;
            IsConferenceAdmin = other.IsConferenceAdmin;
            ForwardType = other.ForwardType;
            ForwarderName = other.ForwarderName;
            ForwarderNumber = other.ForwarderNumber;
            DoorLineCamUrl = other.DoorLineCamUrl;
            DoorLineDtmfCode = other.DoorLineDtmfCode;
            RecordBy = other.RecordBy;
            IsRecordOwner = other.IsRecordOwner;
            // Each set is copied so that adding ids to the clone does not change the original
            // call.
            SipCallIds = new HashSet<string>(other.SipCallIds);
            ChannelNames = new HashSet<string>(other.ChannelNames);
            PhoneNames = new HashSet<string>(other.PhoneNames);
            TranscriptionReference = other.TranscriptionReference;
            BotOutput = new Dictionary<string, string>(other.BotOutput);
        }

        /// <summary>
        /// Use this when a snapshot of the call must not change as the live call is updated.
        /// </summary>
        public OneHubCall Clone()
        {
            return new OneHubCall(this);
        }
    }
}
