/*
 * Holds catalogue settings and raises OnDeviceDataUpdated when the internal delegate is called
 * with a device id.
 */
using System;
using System.Threading.Tasks;

namespace JabraSDK
{
    public class DeviceCatalogue : IDeviceCatalogue
    {
        internal DeviceDataUpdatedFunc DeviceDataUpdatedDelegate;

        public string PreloadZipFile { get; set; }

        public uint DelayInSecondsBeforeStartingRefresh { get; set; }

        public bool RefreshAtConnect { get; set; }

        public bool RefreshAtStartup { get; set; }

        public int RefreshScope { get; set; }

        public bool FetchDataForUnknownDevicesInTheBackground { get; set; }

        public event EventHandler<DeviceDataUpdatedEventArgs> OnDeviceDataUpdated = null;

        public DeviceCatalogue()
        {
            // Binding the private handler here lets code in this assembly invoke it through the
            // internal field.
            DeviceDataUpdatedDelegate = DeviceDataUpdatedEvent;
        }

        private void DeviceDataUpdatedEvent(UInt16 deviceId)
        {
            // The local copy keeps a concurrent unsubscribe from leaving a null handler between
            // the check and the call.
            EventHandler<DeviceDataUpdatedEventArgs> deviceDataUpdated = OnDeviceDataUpdated;
            if (deviceDataUpdated == null)
            {
                return;
            }

            // Subscribers run on the thread pool, so the caller returns without waiting for them.
            Task.Run(() =>
            {
                // The UInt16 id widens into the int DeviceId.
                deviceDataUpdated(this, new DeviceDataUpdatedEventArgs() { DeviceId = deviceId });
            });
        }
    }

}
