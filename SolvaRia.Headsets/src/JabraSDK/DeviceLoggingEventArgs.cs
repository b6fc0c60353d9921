/*
 * Event data pairing a device id with a logging string; only this assembly can set them.
 */
using System;

namespace JabraSDK
{
    public class DeviceLoggingEventArgs : EventArgs
    {
        public Int32 DeviceId
        {
            get;
            internal set;
        }

        public string Data
        {
            get;
            internal set;
        }
    }

}
