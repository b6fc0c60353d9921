/*
 * Keeps one SIP call's state as a mutable model, built from native call snapshots and refreshed by
 * repeated Update calls. Each constructor fixes the direction and a starting state. Each Update
 * overload then routes fields through private setters, which write only when a value differs and
 * then set ChangedSinceLastDump. DumpToStringBuilder clears that flag while writing a text block,
 * so a caller can dump only the calls that changed. CallState is derived from the invite state
 * together with Direction, Answered and the status code, and incoming calls also derive the
 * caller's name and number, the redirecting party and an internal flag.
 */
using System;
using System.Text;

namespace SolvaRia.PjProject.Models
{
    public class SipCall
    {
        // Implemented from original PJSIP

        public enum SipCallDirection
        {
            None,
            Inbound,
            Outbound
        }

        /// <summary>
        /// SipcallNull shares its value with None, and Confirmed shares its value with Connected,
        /// so a check against either name of a pair matches the same state.
        /// </summary>
        public enum SipCallState
        {
            None,
            SipcallNull = None,
            Outgoing,
            Incoming,
            Calling, // Made by C# API
            RingBack, // Made by C# API
            Ringing, // Made by C# API
            Connected,
            Confirmed = Connected,
            Disconnected // Made by C# API
        }

        /// <summary>
        /// The declared order gives values 0 to 6. Update casts SipCallInfo.CallInviteState
        /// straight to this type, so the order must match those integers.
        /// </summary>
        public enum SipCallInviteState
        {
            PjsipInvStateNull, /**< Before INVITE is sent or received  */
            PjsipInvStateCalling, /**< After INVITE is sent	 */
            PjsipInvStateIncoming, /**< After INVITE is received.	    */
            PjsipInvStateEarly, /**< After response with To tag.	    */
            PjsipInvStateConnecting, /**< After 2xx is sent/received.	    */
            PjsipInvStateConfirmed, /**< After ACK is sent/received.	    */
            PjsipInvStateDisconnected /**< Session is terminated.	    */
        }

        /// <summary>
        /// Set by the constructors and by the setters below whenever they change a value, and
        /// cleared only by DumpToStringBuilder. Assigning Answered, HangUpCalled, IsMuted,
        /// Direction or CallGroupId directly leaves it untouched.
        /// </summary>
        public bool
            ChangedSinceLastDump
        {
            get;
            private set;
        }

        /// <summary>
        /// Read-only after construction; the parameterless constructor leaves it empty.
        /// </summary>
        public string
            SipCallId
        {
            get;
        } = string.Empty;

        public string
            UciCallId
        {
            get;
            private set;
        } = string.Empty;

        public string
            AlertInfo
        {
            get;
            private set;
        } = string.Empty;

        public string
            RemoteInfo
        {
            get;
            private set;
        } = string.Empty;

        public string
            RemoteName
        {
            get;
            private set;
        } = string.Empty;

        public string
            RemoteNumber
        {
            get;
            private set;
        } = string.Empty;

        public string
            DiversionInfo
        {
            get;
            private set;
        } = string.Empty;

        public string
            RedirectingName
        {
            get;
            private set;
        } = string.Empty;

        public string
            RedirectingNumber
        {
            get;
            private set;
        } = string.Empty;

        public string
            AssertedIdentity
        {
            get;
            private set;
        } = string.Empty;

        /// <summary>
        /// Both ids are -1 when the call is built with the parameterless constructor; otherwise
        /// they are copied from the call info.
        /// </summary>
        public int
            PjAccountId
        {
            get;
        }

        public int
            PjCallId
        {
            get;
        }

        public SipCallInviteState
            PjCallInviteInviteState
        {
            get;
            private set;
        }

        public SipCallState
            CallState
        {
            get;
            private set;
        }

        public int
            SipStatusCode
        {
            get;
            private set;
        }

        /// <summary>
        /// Read when an inbound call reaches the Early invite state: true makes CallState Connected
        /// instead of Ringing.
        /// </summary>
        public bool
            Answered
        {
            get;
            internal set;
        }

        public bool
            HangUpCalled
        {
            get;
            internal set;
        }

        public bool
            IsMuted
        {
            get;
            internal set;
        }

        public bool
            IsInternal
        {
            get;
            private set;
        }

        public bool
            HasEarlyMedia
        {
            get;
            private set;
        }

        public SipCallDirection
            Direction
        {
            get;
            internal set;
        }

        /// <summary>
        /// The three Is flags below are computed from CallState, so they change only through the
        /// invite-state switch.
        /// </summary>
        public bool
            IsDisconnected
        {
            get { return CallState == SipCallState.Disconnected; }
        }

        public bool
            IsRinging
        {
            get { return CallState == SipCallState.Ringing; }
        }

        public bool
            IsConnected
        {
            get { return CallState == SipCallState.Connected; }
        }

        /// <summary>
        /// Changed only through SetOnHold.
        /// </summary>
        public bool
            IsOnHold
        {
            get;
            private set;
        }

        public string
            SipStatusText
        {
            get;
            private set;
        } = string.Empty;

        /// <summary>
        /// Publicly settable and outside the change tracking.
        /// </summary>
        public string
            CallGroupId
        { get; set; } = string.Empty;

        public string
            CodecName
        {
            get;
            internal set;
        }

        public uint ChannelCount
        {
            get;
            internal set;
        }

        public uint ClockRate
        {
            get;
            internal set;
        }

        /// <summary>
        /// Updated only by Update with SipCallInfo; incoming-call updates leave it at its default.
        /// </summary>
        public SipCallInfo.CallEndReasons
            CallEndReason
        {
            get;
            internal set;
        }

        // constructor used for calls to initiate
        public SipCall()
        {
            // A blank call that has yet to be placed: no direction, state None, invite state Null,
            // and the change flag set so the first dump includes it.
            ChangedSinceLastDump = true;
            PjCallInviteInviteState = SipCallInviteState.PjsipInvStateNull;
            CallState = SipCallState.None;
            Direction = SipCallDirection.None;
            SipCallId = string.Empty;
            PjAccountId = -1;
            PjCallId = -1;
            CodecName = string.Empty;
        }

        // constructor used for outgoing calls.
        public SipCall(SipCallInfo sipCallInfo, bool sipNameUtf8Encoding )
        {
            ChangedSinceLastDump = true;
            PjCallInviteInviteState = SipCallInviteState.PjsipInvStateNull;
            // Starts as Outgoing. Update then replaces CallState from the invite state, except
            // when that state is still Null: the invite setter returns early on an equal state, so
            // Outgoing stays.
            CallState = SipCallState.Outgoing;
            Direction = SipCallDirection.Outbound;
            SipCallId = sipCallInfo.SipCallId;
            PjAccountId = sipCallInfo.AccountId;
            PjCallId = sipCallInfo.CallId;
            CodecName = string.Empty;

            Update(sipCallInfo, sipNameUtf8Encoding);
        }

        // constructor used for incoming calls.
        public SipCall(SipIncomingCallInfo sipIncomingCallInfo, bool sipNameUtf8Encoding, int maxInternalNumberLength )
        {
            ChangedSinceLastDump = true;
            PjCallInviteInviteState = SipCallInviteState.PjsipInvStateNull;
            CallState = SipCallState.Incoming;
            Direction = SipCallDirection.Inbound;
            SipCallId = sipIncomingCallInfo.SipCallId;
            PjAccountId = sipIncomingCallInfo.AccountId;
            PjCallId = sipIncomingCallInfo.CallId;
            CodecName = string.Empty;
            // Incoming info carries no status fields, so these 200/OK defaults remain until an
            // Update with SipCallInfo. With 200 rather than 180, an unanswered Early call keeps
            // its state instead of becoming Ringing.
            SipStatusCode = 200;
            SipStatusText = "OK";

            Update(sipIncomingCallInfo, sipNameUtf8Encoding, maxInternalNumberLength);
        }

        public void
            Update(SipCallInfo sipCallInfo, bool sipNameUtf8Encoding )
        {
            // Status fields are stored before the invite state at the end, because the Early
            // branch reads SipStatusCode to choose Ringing; reordering would make it use the
            // previous code.
            SetSipStatusCode(sipCallInfo.SipStatusCode);
            SetSipStatusText(sipCallInfo.SipStatusText);
            SetCallEndReason(sipCallInfo.CallEndReason);
            SetRemoteNameNumber(sipCallInfo.RemoteInfo, sipCallInfo.AssertedIdentity, sipNameUtf8Encoding );
            SetCodecInfo(sipCallInfo.CodecName, sipCallInfo.ChannelCount, sipCallInfo.ClockRate);
            SetEarlyMedia(sipCallInfo.HasEarlyMedia);
            // Cast from the integer in the call info. A value outside 0 to 6 falls to the default
            // branch and resets CallState to None.
            SetInviteStateAndDerivedProperties((SipCallInviteState) sipCallInfo.CallInviteState);
        }

        public void
            Update(SipIncomingCallInfo sipIncomingCallInfo, bool sipNameUtf8Encoding, int maxInternalNumberLength)
        {
            // AlertInfo and the remote number must be set before IsCallInternal reads them two
            // steps later.
            SetUciCallId(sipIncomingCallInfo.UciCallId);
            SetAlertInfo(sipIncomingCallInfo.AlertInfo);
            SetRemoteNameNumber(sipIncomingCallInfo.RemoteInfo, sipIncomingCallInfo.AssertedIdentity, sipNameUtf8Encoding );
            SetDiversionInfo(sipIncomingCallInfo.Diversion, sipNameUtf8Encoding );
            SetInternalFlag(IsCallInternal(AlertInfo, RemoteNumber, maxInternalNumberLength));
            // Ends in Incoming, which only confirms Direction as Inbound and leaves CallState as
            // the constructor set it.
            SetInviteStateAndDerivedProperties(SipCallInviteState.PjsipInvStateIncoming);
        }

        private void
            SetCodecInfo(string codecName, uint channelCount, uint clockRate)
        {
            // avoid logging every time SipCallInfo.CodecName is filled
            if (codecName == CodecName &&
                channelCount == ChannelCount &&
                clockRate == ClockRate) return;

            // Zero or empty inputs keep the earlier value. For example, an empty codec name with
            // clock rate 8000 keeps the old name and stores 8000.
            CodecName = !string.IsNullOrEmpty(codecName) ? codecName : CodecName;
            ChannelCount = (channelCount != 0) ? channelCount : ChannelCount;
            ClockRate = (clockRate != 0) ? clockRate : ClockRate;

            ChangedSinceLastDump = true;
        }

        private void
            SetRemoteNameNumber(string remoteInfo, string assertedIdentity, bool sipNameUtf8Encoding)
        {
            // RemoteInfo is replaced by any different value, even an empty one, while
            // AssertedIdentity only takes non-empty values, so once set it persists for the rest
            // of the call.
            bool changed = false;

            if (remoteInfo != RemoteInfo)
            {
                RemoteInfo = remoteInfo;
                changed = true;
            }

            if (!string.IsNullOrEmpty(assertedIdentity) && assertedIdentity != AssertedIdentity)
            {
                AssertedIdentity = assertedIdentity;
                changed = true;
            }

            // Parsing runs only after a change; otherwise the name and number from the last parse
            // stay.
            if (!changed) return;

            // AssertedIdentity should contain the info we want, from P-Asserted-Identity SIP header
            var identityWithPreference = !string.IsNullOrEmpty(AssertedIdentity) ? AssertedIdentity : RemoteInfo;
            (string sipName, string sipPhone) = Utils.Parser.ParseSipAddress(identityWithPreference);

            // make sure we parse UTF-8 if sipNameUtf8Encoding is true
            if (sipNameUtf8Encoding && !string.IsNullOrEmpty(sipName))
            {
                sipName = Utils.Parser.ConvertFromUtf8(sipName);
            }

            // The name falls back to the number: if parsing gives an empty name and 1234,
            // RemoteName and RemoteNumber both become 1234.
            RemoteName = !string.IsNullOrEmpty(sipName) ? sipName : sipPhone;
            RemoteNumber = sipPhone;
            ChangedSinceLastDump = true;
        }

        private void
            SetDiversionInfo(string diversionInfo, bool sipNameUtf8Encoding)
        {
            // Unlike the asserted identity, an empty or null diversion replaces the stored one and
            // is passed to the parser like any other value.
            if (diversionInfo == DiversionInfo) return;

            DiversionInfo = diversionInfo;
            (string sipName, string sipPhone) = Utils.Parser.ParseDiversionInfo(diversionInfo);

            // make sure we parse UTF-8 if sipNameUtf8Encoding is true
            if (sipNameUtf8Encoding && !string.IsNullOrEmpty(sipName))
            {
                sipName = Utils.Parser.ConvertFromUtf8(sipName);
            }

            // Same fallback as the remote name: an empty parsed name makes RedirectingName the
            // number.
            RedirectingName = !string.IsNullOrEmpty(sipName) ? sipName : sipPhone;
            RedirectingNumber = sipPhone;
            ChangedSinceLastDump = true;
        }

        private void
            SetInviteStateAndDerivedProperties(SipCallInviteState sipCallInviteState)
        {
            // only log relevant stateinfo once per call invite state
            if (sipCallInviteState == PjCallInviteInviteState) return;

            // The flag is set for every new invite state, even when the switch below leaves
            // CallState unchanged.
            PjCallInviteInviteState = sipCallInviteState;
            ChangedSinceLastDump = true;

            switch (PjCallInviteInviteState)
            {
                // Only fixes Direction; CallState keeps what the constructor or an earlier state
                // set.
                case SipCallInviteState.PjsipInvStateIncoming:
                    Direction = SipCallDirection.Inbound;
                    break;

                // Also forces Outbound, so a call built with the parameterless constructor gains a
                // direction here.
                case SipCallInviteState.PjsipInvStateCalling:
                    CallState = SipCallState.Calling;
                    Direction = SipCallDirection.Outbound;
                    break;

                // For an inbound call, Answered gives Connected; otherwise status 180 gives
                // Ringing, and any other code leaves CallState as it was. An outbound call always
                // becomes RingBack, and a call with no direction changes nothing.
                case SipCallInviteState.PjsipInvStateEarly:
                    switch (Direction)
                    {
                        case SipCallDirection.None:
                            break;
                        case SipCallDirection.Inbound:
                            if (Answered)
                            {
                                CallState = SipCallState.Connected;
                            }
                            else if (SipStatusCode == 180)
                            {
                                CallState = SipCallState.Ringing;
                            }

                            break;
                        case SipCallDirection.Outbound:
                            CallState = SipCallState.RingBack;
                            break;

                        default:
                            // Reached only by a Direction value outside the three declared
                            // members.
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
                case SipCallInviteState.PjsipInvStateConnecting:
                    // An inbound call keeps its state until Confirmed, and an outbound call stays
                    // in RingBack. A call still without a direction throws here, unlike in the
                    // Early branch.
                    switch (Direction)
                    {
                        case SipCallDirection.Inbound:
                        //do nothing, call actually not connected
                        break;
                        case SipCallDirection.Outbound:
                            CallState = SipCallState.RingBack;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
                // Confirmed and Disconnected set the state for either direction.
                case SipCallInviteState.PjsipInvStateConfirmed:
                    CallState = SipCallState.Connected;
                    break;
                case SipCallInviteState.PjsipInvStateDisconnected:
                    CallState = SipCallState.Disconnected;
                    break;
                default:
                    // Only PjsipInvStateNull or an undefined cast value arrives here, and it
                    // resets CallState to None.
                    CallState = SipCallState.None;
                    break;
            }
        }

        private void
            SetEarlyMedia(bool hasEarlyMedia)
        {
            if (hasEarlyMedia == HasEarlyMedia)
            {
                return;
            }

            HasEarlyMedia = hasEarlyMedia;
            ChangedSinceLastDump = true;
        }

        internal void
            SetOnHold(bool isOnHold)
        {
            // The only setter reachable from outside the class. Like the private setters, it
            // ignores an unchanged value so the flag stays accurate.
            if (isOnHold == IsOnHold)
            {
                return;
            }

            IsOnHold = isOnHold;
            ChangedSinceLastDump = true;
        }

        private void
            SetSipStatusCode(int sipStatusCode)
        {
            if (sipStatusCode == SipStatusCode)
            {
                return;
            }

            SipStatusCode = sipStatusCode;
            ChangedSinceLastDump = true;
        }

        private void
            SetSipStatusText(string sipStatusText)
        {
            // The static string.Equals accepts null on either side, so a null text from the call
            // info compares without throwing.
            if (string.Equals(sipStatusText, SipStatusText))
            {
                return;
            }

            SipStatusText = sipStatusText;
            ChangedSinceLastDump = true;
        }

        private void
            SetCallEndReason(SipCallInfo.CallEndReasons callEndReason)
        {
            if (callEndReason == CallEndReason)
            {
                return;
            }

            CallEndReason = callEndReason;
            ChangedSinceLastDump = true;
        }

        private void
            SetUciCallId(string uciCallId)
        {
            // An empty id is ignored, so a later update without one never clears a stored id.
            if (string.IsNullOrEmpty(uciCallId))
            {
                return;
            }

            if (string.Equals(uciCallId, UciCallId))
            {
                return;
            }

            UciCallId = uciCallId;
            ChangedSinceLastDump = true;
        }

        private void
            SetAlertInfo(string alertInfo)
        {
            // Same rule as the UCI id: empty input never clears AlertInfo, which IsCallInternal
            // keeps reading.
            if (string.IsNullOrEmpty(alertInfo))
            {
                return;
            }

            if (string.Equals(alertInfo, AlertInfo))
            {
                return;
            }

            AlertInfo = alertInfo;
            ChangedSinceLastDump = true;
        }

        private void
            SetInternalFlag(bool isInternal)
        {
            if (isInternal == IsInternal)
            {
                return;
            }

            IsInternal = isInternal;
            ChangedSinceLastDump = true;
        }

        /// <summary>
        /// An alert info tag decides first, and INTERN wins when both tags appear. Otherwise the
        /// number decides by length: with a maximum of 4, 1234 is internal, 12345 is external, and
        /// an empty number is always external.
        /// </summary>
        public static bool IsCallInternal(string alertInfo, string phoneNumber, int maxInternalNumberLength)
        {
            if (!string.IsNullOrEmpty(alertInfo))
            {
                if (alertInfo.Contains("info=EXTERN") || alertInfo.Contains("info=INTERN"))
                {
                    return alertInfo.Contains("info=INTERN");
                }
            }

            return !string.IsNullOrEmpty(phoneNumber) && (phoneNumber.Length <= maxInternalNumberLength);
        }

        public void
            DumpToStringBuilder(StringBuilder builder)
        {
            // The flag is cleared on every call, whatever the builder is then used for. The block
            // leaves out names, numbers, redirecting data, and hold and mute state.
            ChangedSinceLastDump = false;

            // Each block opens with a line of three tildes, marking where one call's data starts.
            builder.AppendLine("~~~");
            builder.AppendLine($"SIP Call ID:                       {SipCallId}");
            builder.AppendLine($"PJ Account ID:                     {PjAccountId}");
            builder.AppendLine($"PJ Call ID:                        {PjCallId}");
            builder.AppendLine($"PJ Invite state:                   {PjCallInviteInviteState}");
            builder.AppendLine($"SIP Status Code:                   {SipStatusCode}");
            builder.AppendLine($"SIP Status Text:                   {SipStatusText}");
            builder.AppendLine($"SIP Call state :                   {CallState}");
            builder.AppendLine($"Call end reason :                  {CallEndReason}");
            builder.AppendLine($"Asserted identity:                 {AssertedIdentity}");
            builder.AppendLine($"Alert info:                        {AlertInfo}");
            builder.AppendLine($"UCI call ID:                       {UciCallId}");
            builder.AppendLine($"Direction :                        {Direction}");
            builder.AppendLine($"HasEarlyMedia :                    {HasEarlyMedia}");
            builder.AppendLine($"IsInternal :                       {IsInternal}");
            builder.AppendLine($"Answered:                          {Answered}");
            builder.AppendLine($"Codec:                             {CodecName}");
            builder.AppendLine($"Clock rate:                        {ClockRate}");
        }
    }
}
