/*
 * Event data carrying a device id and an on/off flag, filled in only inside this assembly.
 */
using System;

namespace JabraSDK
{
    public class HearThroughSettingChangeHandlerEventArgs : EventArgs
    {
        public int DeviceId { get; internal set; }

        public bool Enabled { get; internal set; }
    }
}
