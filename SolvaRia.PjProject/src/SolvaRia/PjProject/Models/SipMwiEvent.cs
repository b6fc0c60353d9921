/*
 * Carries the new and old message counts of one message-waiting notification, exactly as passed
 * in.
 */
namespace SolvaRia.PjProject.Models
{
    public class SipMwiEvent
    {
        public int NewMessages;
        public int OldMessages;

        public SipMwiEvent(int newMessages, int oldMessages)
        {
            NewMessages = newMessages;
            OldMessages = oldMessages;
        }
    }
}
