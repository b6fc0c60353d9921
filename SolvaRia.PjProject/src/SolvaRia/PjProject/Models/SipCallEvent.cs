/*
 * Pairs a SipCall with the kind of change it went through, as a value type for the user agent's
 * call event stream.
 */
namespace SolvaRia.PjProject.Models
{
    public struct SipCallEvent
    {
        public SipCall SipCall;
        public EventTypes EventType;

        public SipCallEvent(SipCall sipCall, EventTypes eventType)
        {
            this.SipCall = sipCall;
            EventType = eventType;
        }

        /// <summary>
        /// Event kinds only; nothing in this struct ties a kind to a particular CallState.
        /// </summary>
        public enum EventTypes
        {
            OnIncomingCall,
            OnNewCall,
            OnRemovedCall,
            OnRinging,
            OnCalling,
            OnRingBack,
            OnUpdatedEarlyMedia,
            OnUpdatedCallData,
            OnHoldState,
            OnConnect,
            OnDisconnect
        }
    }
}
