/*
 * Event data naming the device that was removed, handed to subscribers.
 */
using System;

namespace JabraSDK
{
    public class DeviceRemovedEventArgs : EventArgs
    {
        public IDevice Device { get; set; }
    }

}
