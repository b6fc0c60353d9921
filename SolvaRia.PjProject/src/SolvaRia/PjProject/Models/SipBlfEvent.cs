/*
 * Copies a BLF status snapshot into a public event, with the subscription id, URI, buddy and
 * subscription states, and the termination code and reason.
 */
namespace SolvaRia.PjProject.Models;

public class SipBlfEvent(SipBlfStatus sipBlfStatus)
{
    public int SubscriptionId = sipBlfStatus.BlfSubscriptionId;
    public string Uri = sipBlfStatus.Uri;
    public SipBlfStatus.SipBuddyStates BuddyState = sipBlfStatus.BuddyState;
    public SipBlfStatus.SipSubscriptionState SubscriptionState = sipBlfStatus.SubscriptionState;
    public uint TerminationCode = sipBlfStatus.SubscriptionTerminationCode;
    public string TerminationReason = sipBlfStatus.SubscriptionTerminationReason;
}
