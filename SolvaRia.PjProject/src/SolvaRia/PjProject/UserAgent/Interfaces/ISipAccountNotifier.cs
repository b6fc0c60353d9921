/*
 * Callback contract that receives message-waiting counts for an account id.
 */
namespace SolvaRia.PjProject.UserAgent.Interfaces
{
    public interface ISipAccountNotifier
    {
        void
            OnMwi(int accountId, int newMessages, int oldMessages);
    }
}
