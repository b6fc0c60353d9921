/*
 * Event data wrapping a single link quality value with a public setter.
 */
using System;

namespace JabraSDK
{
    public class LinkQualityEventArgs : EventArgs
    {
        public LinkQuality LinkQuality { get; set; }
    }
}
