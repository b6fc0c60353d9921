/*
 * Wraps one notification's payload string in the Value field.
 */
namespace SolvaRia.PjProject.Models
{
    public class SipNotifyEvent
    {
        public string Value;

        public SipNotifyEvent(string sipNotifyEvent)
        {
            Value = sipNotifyEvent;
        }
    }
}
