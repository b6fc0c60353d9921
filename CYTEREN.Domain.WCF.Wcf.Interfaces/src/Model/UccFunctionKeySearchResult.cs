using System.Collections.Generic;

namespace CYTEREN.Domain.WCF.Model
{
    /// <summary>
    /// One search hit as a function key: a name and the numbers to dial it by.
    /// </summary>
    public class UccFunctionKey
    {
        public string? Name { get; set; }
        public string? HomePhone { get; set; }
        public string? InternalPhone { get; set; }
    }

    /// <summary>
    /// The function keys found for a search term.
    /// </summary>
    public class UccFunctionKeySearchResult(string? searchTerm, List<UccFunctionKey> functionKeys)
    {
        public string? SearchTerm { get; } = searchTerm;
        public List<UccFunctionKey> FunctionKeys { get; } = functionKeys;
    }
}
