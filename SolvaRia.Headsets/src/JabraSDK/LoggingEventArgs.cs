/*
 * Event data carrying one string of log data, set only within the assembly.
 */
using System;

namespace JabraSDK
{
    public class LoggingEventArgs : EventArgs
    {
        public string Data { get; internal set; }
    }
}
