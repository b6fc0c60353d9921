namespace SolvaRia.TspClient.Model
{
    public enum ClientCallState
    {
        /// <summary>
        /// -1 marks no state; 7 to 10 and 14 are not used, so the numbers do not follow on from
        /// each other.
        /// </summary>
        CallStateNone = -1,
        CallStateIncoming = 0,
        CallStateOutgoing = 1,
        CallStateRinging = 2,
        CallStateRingBack = 3,
        CallStateConnected = 4,
        CallStateParked = 5,
        CallStateConferenceActive = 6,
        CallStateConsult = 11,                      // Consultation call placed to at transfer/conference destination
        CallStateConferenceConsult = 12,            // Consultation call placed while conference call active
        CallStateConferenceInactive = 13,           // Conference call placed on hold while negotiating transfer or conference setup
        CallStateHangup = 15
    }

    public enum CallForwardType
    {
        None = 0,
        Interactive = 1,
        Unconditionally = 2,                // Unconditionally
        Busy = 3,                           // Busy
        Timeout = 4,                        // Timeout
        Pickup = 5,
        BlindTransfer = 6,
        Transfer = 7,
        BlindTransferTimeout = 8,
    }

    /// <summary>
    /// Value type; each SetCallState call encodes a copy of the caller's fields at that moment.
    /// </summary>
    public struct ClientCall
    {
        public bool IsCaller;
        public string OwnNumber;
        public string OwnName;
        public string PeerNumber;
        public string PeerName;
        public string ClientCallId;
        public ClientCallState ClientCallState;
        public string ForwarderNumber;
        public string ForwarderName;
        public CallForwardType ForwardType;
        public int CallReason;
    }
}
