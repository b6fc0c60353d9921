using System.Collections.Generic;
using CoreWCF;
using CYTEREN.Domain.WCF.Model;

namespace CYTEREN.Domain.WCF.Wcf.Interfaces
{
    /// <summary>
    /// What a connected program that registered as a contact resolver answers: the contact behind a number and
    /// the contacts matching a name; null when it knows none.
    /// </summary>
    public interface IContactResolverCallback
    {
        [OperationContract]
        UccResolvedContact? ResolveNumberToName(string number);

        [OperationContract]
        List<UccResolvedContact>? FindContactsByName(string searchString);
    }
}
