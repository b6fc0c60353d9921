/*
 * Session-bound service contract with one asynchronous search operation that takes a search term
 * and an avatar flag and returns a function-key result.
 */
using System.Threading.Tasks;
using CoreWCF;
using CYTEREN.Domain.WCF.Model;

namespace CYTEREN.Domain.WCF.Wcf.Interfaces
{
    [ServiceContract(Namespace = "http://cyteren/winapp", Name = "SearchApi", SessionMode = SessionMode.Required)]
    public interface ISearchApi
    {
        [OperationContract]
        Task<UccFunctionKeySearchResult> SearchFunctionKeys(string searchTerm, bool includeAvatar);
    }
}
