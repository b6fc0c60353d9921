using CYTEREN.Domain.WCF.Model;
using CYTEREN.Domain.WCF.Wcf.Interfaces;

namespace CYTEREN.Domain.WCF.Wcf;

/// <summary>The function key search of the local API.</summary>
public abstract class SearchApi : ISearchApi
{
    public abstract Task<UccFunctionKeySearchResult> SearchFunctionKeys(string searchTerm, bool includeAvatar);
}
