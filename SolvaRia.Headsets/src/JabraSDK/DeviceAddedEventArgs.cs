/*
 * Event data naming the device that was added, handed to subscribers.
 */
using System;

namespace JabraSDK
{
    public class DeviceAddedEventArgs : EventArgs
    {
        public IDevice Device { get; set; }
    }

}
