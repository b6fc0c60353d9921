/*
 * Event data carrying the id of a device whose data was updated.
 */
using System;

namespace JabraSDK
{
    public class DeviceDataUpdatedEventArgs : EventArgs
    {
        public int DeviceId { get; set; }
    }

}
