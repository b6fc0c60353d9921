using System.Threading.Tasks;

namespace CYTEREN.UI.Controls;

/// <summary>
///     Classes implementing this interface can provide suggestions for
///     an auto complete TextBox.
/// </summary>
public interface ISuggestionProvider
{
    /// <summary>
    ///     Determines whether the search string can be searched for.
    /// </summary>
    /// <param name="searchTerm">Currently entered search string</param>
    bool IsSearchTermValid(string searchTerm);

    /// <summary>
    /// Completes without returning results; implementers expose suggestions some other way.
    /// </summary>
    Task GetSuggestionsAsync(string searchTerm);

    void ClearSuggestions();

    /// <summary>
    /// Stops a running search; ClearSuggestions only empties the current results.
    /// </summary>
    void CancelSearch();
}
