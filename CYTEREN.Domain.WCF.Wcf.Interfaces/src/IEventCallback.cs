/*
 * One-way callback contract; the service pushes events without awaiting any reply.
 */
using CoreWCF;
using CYTEREN.Domain.WCF.Model.Events;

namespace CYTEREN.Domain.WCF.Wcf.Interfaces
{
    public interface IEventCallback
    {
        [OperationContract(IsOneWay = true)]
        void OnUccEvent(UccEventBase uccEvent);
    }
}
