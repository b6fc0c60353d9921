using System;
using System.Collections.Generic;
using SolvaRia.Headsets.Headsets;

namespace SolvaRia.Headsets.Interfaces
{
    /// <summary>
    /// The connected headsets as one device: call state, do-not-disturb and soft-phone readiness go to
    /// every enabled headset, and their button presses come back as HeadsetAction events.
    /// </summary>
    public interface IHeadsets : IDisposable
    {
        /// <summary>
        /// pjCallId is the call the action applies to (-1 when it starts a new call); digits carry the
        /// dialled number or DTMF digits, empty otherwise.
        /// </summary>
        delegate void HeadsetActionHandler(HeadsetAction headsetAction, int pjCallId, string digits);

        event HeadsetActionHandler HeadsetAction;

        IEnumerable<ConnectedHeadset> GetConnectedHeadsets();

        void SetDnD(bool isDnD);

        void SetIdle();

        void SetRinging(int pjCallId, string number = "", string name = "");

        void SetConnected(int pjCallId, string number = "", string name = "");

        void SetSoftPhoneReady(bool isSoftPhoneReady);
    }
}
