/*
 * Event data pairing a device id with one boolean value, set only within the assembly.
 */
using System;

namespace JabraSDK
{
    public class LeftEarbudStatusEventArgs : EventArgs
    {
        public int DeviceId { get; internal set; }

        public bool Value { get; internal set; }
    }
}
