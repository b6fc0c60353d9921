namespace SolvaRia.Headsets.Headsets
{
    /// <summary>
    /// Which headset SDKs HeadsetWrapper starts; all are on unless switched off.
    /// </summary>
    public class SupportedHeadsets
    {
        public bool EnableJabra { get; set; } = true;
        public bool EnableYealink { get; set; } = true;
        public bool EnablePoly { get; set; } = true;
        public bool EnableEpos { get; set; } = true;

        /// <summary>
        /// Enables the search for HID handsets (Gigaset).
        /// </summary>
        public bool EnableGigaset { get; set; } = true;
    }
}
