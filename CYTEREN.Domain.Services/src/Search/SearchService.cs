using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using NLog;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Chat;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Contact;
using CYTEREN.Domain.Services.Contact.Models;
using CYTEREN.Domain.Services.Group;
using CYTEREN.Domain.Services.Group.Models;
using CYTEREN.Domain.Services.Outlook;
using CYTEREN.Domain.Services.Presence;
using CYTEREN.Domain.Services.Search.Models;
using CYTEREN.Domain.Services.User;
using CYTEREN.Domain.Services.User.Models;
using CYTEREN.Domain.Utils;
using CYTEREN.Domain.WCF.Services.Interfaces;
using static SolvaRia.Utils.Utils.NLogConfigurator;

namespace CYTEREN.Domain.Services.Search;

/// <summary>
/// Service that provides search functionality.
/// </summary>
public sealed class SearchService : AsyncQueue<Func<Task>>, ISearchService
{
  #region Constants

  /// <summary>
  /// Limit for search results.
  /// </summary>
  private const int ResultLimit = 10;

  /// <summary>
  /// Page size for paginated queries.
  /// </summary>
  private const int PageSize = 10;

  #endregion Constants

  #region Private Fields

  /// <summary>
  /// Lock for <see cref="_cancellationTokenSource" />.
  /// </summary>
  private readonly Lock _lock = new();

  /// <summary>
  /// User service.
  /// </summary>
  private readonly IOneHubUserService                 _oneHubUserService;
  /// <summary>
  /// Group service.
  /// </summary>
  private readonly IOneHubGroupService                _oneHubGroupService;
  /// <summary>
  /// Presence service.
  /// </summary>
  private readonly IOneHubPresenceService             _oneHubPresenceService;
  /// <summary>
  /// Chat service.
  /// </summary>
  private readonly IOneHubChatService                 _oneHubChatService;
  /// <summary>
  /// Contact service.
  /// </summary>
  private readonly IOneHubContactService              _oneHubContactService;
  /// <summary>
  /// WCF service.
  /// </summary>
  private readonly IWcfService                        _wcfService;
  /// <summary>
  /// Outlook service.
  /// </summary>
  private readonly IOutlookService                    _outlookService;
  /// <summary>
  /// Search results.
  /// </summary>
  private readonly SourceList<SearchResult>           _searchResults        = new();
  /// <summary>
  /// Contains ids of completed searches.
  /// </summary>
  private readonly ReplaySubject<string>              _searchFinished       = new(bufferSize: 1);
  /// <summary>
  /// Logging.
  /// </summary>
  private readonly Logger                             _logger;

  /// <summary>
  /// Whether this instance was disposed.
  /// </summary>
  private          bool                               _disposed;
  /// <summary>
  /// Used to cancel current search.
  /// </summary>
  private          CancellationTokenSource?           _cancellationTokenSource;
  /// <summary>
  /// Whether to cache the search result for applications like the Quick Dial View or not.
  /// </summary>
  private readonly bool                               _cacheData;

  #endregion Private Fields

  /// <summary>
  /// Contains ids of completed searches.
  /// </summary>
  public IObservable<string> SearchFinished => _searchFinished.AsObservable();

  #region Construction

  /// <summary>
  /// Constructor.
  /// </summary>
  public SearchService(
    IOneHubUserService?      oneHubUserService      = null,
    IOneHubGroupService?     oneHubGroupService     = null,
    IOneHubPresenceService?  oneHubPresenceService  = null,
    IOneHubChatService?      oneHubChatService      = null,
    IOneHubContactService?   oneHubContactService   = null,
    IWcfService?             wcfService             = null,
    IOutlookService?         outlookService         = null,
    bool                     cacheData              = true)
    : base(50)
  {
    _logger                = GetLogger4CurrentClass();
    _cacheData             = cacheData;
    _oneHubUserService     = ValidateUtils.EnsureService(oneHubUserService);
    _oneHubGroupService    = ValidateUtils.EnsureService(oneHubGroupService);
    _oneHubPresenceService = ValidateUtils.EnsureService(oneHubPresenceService);
    _oneHubChatService     = ValidateUtils.EnsureService(oneHubChatService);
    _oneHubContactService  = ValidateUtils.EnsureService(oneHubContactService);
    _wcfService            = ValidateUtils.EnsureService(wcfService);
    _outlookService        = ValidateUtils.EnsureService(outlookService);
  }

  #endregion Construction

  #region Public Methods - ISearchService

  /// <summary>
  /// Observes the current search results.
  /// </summary>
  /// <returns>Search results.</returns>
  public IObservable<IChangeSet<SearchResult>> SearchResults()
    => _searchResults.Connect();

  /// <summary>
  /// Executes a queued search operation.
  /// </summary>
  protected override async Task HandleQueuedObjectAsync(Func<Task> queuedObject)
  {
    await queuedObject();
  }

  /// <summary>
  /// Searches current user directory for user accounts matching given search term.
  /// </summary>
  public void Search(string searchTerm, string searchId, bool includeGroups, bool includeOutlook)
  {
    if (!string.IsNullOrEmpty(searchTerm))
    {
      _logger.Debug($"Search for input='{searchTerm}', id='{searchId}'");
    }
    using (_lock.EnterScope())
    {
      if (_disposed)
      {
        return;
      }
      _logger.Trace("Cancel previous search");
      // Cancelling the old token makes an already queued or running search stop at its next
      // cancellation check, so only the newest search goes on to fill the result list. The swap
      // happens under the lock so that Dispose and concurrent callers never see a half-replaced
      // source.
      _cancellationTokenSource?.Cancel();
      _cancellationTokenSource = new CancellationTokenSource();
      var token = _cancellationTokenSource.Token;
      // Searches run one at a time through the queue, and each one captures its own token. The
      // previous search's token is cancelled but its source is not disposed here.
      Enqueue(() => SearchAsync(searchTerm, searchId, includeGroups, includeOutlook, token));
    }
  }

  /// <summary>
  /// Returns true, if a search term can be searched (empty string or string length &gt;= 2), but is not an int.
  /// </summary>
  /// <param name="searchTerm">A search term String</param>
  /// <returns>true if can be searched.</returns>
  public static bool IsValidSearchTerm(string searchTerm)
    => (string.IsNullOrEmpty(searchTerm) || searchTerm.Length >= 2) && !int.TryParse(searchTerm, out _);

  #endregion Public Methods - ISearchService

  #region Private Methods

  /// <summary>
  /// Searches users account based on a search input.
  /// </summary>
  /// <param name="searchTerm">This could be a name or phone number.</param>
  /// <param name="searchId">An ID to identify the call result event.</param>
  /// <param name="includeGroups">Set to true, if you want the result list to include groups too.</param>
  /// <param name="includeOutlook">Set to true, if you want the result list to include Outlook contacts too.</param>
  /// <param name="token">Cancellation token</param>
  private async Task SearchAsync(string searchTerm, string searchId, bool includeGroups, bool includeOutlook, CancellationToken token)
  {
    if (!string.IsNullOrEmpty(searchTerm))
    {
      _logger.Debug($"Search for input='{searchTerm}', id='{searchId}'");
    }
    try
    {
      // Clearing comes first, so an empty search term still empties the list, and a new search
      // never mixes with the rows of the previous one.
      ClearSearchResults();

      // Was the search cancelled whilst we were clearing the results?
      token.ThrowIfCancellationRequested();

      // An empty term only clears the list, yet the finally block still announces its id, so
      // listeners get a completion for every search.
      if (string.IsNullOrEmpty(searchTerm))
      {
        // This was just a search to clear the results
        return;
      }

      var stopwatch = Stopwatch.StartNew();
      var searchTasks = new List<Task>
      {
        SearchUsersAsync(searchTerm, searchId, token),
        SearchAddressBookContactsAsync(searchTerm, searchId, token)
      };
      if (includeGroups)
      {
        searchTasks.Add(SearchGroupsAsync(searchTerm, searchId, token));
      }
      if (includeOutlook)
      {
        searchTasks.Add(SearchOutlookContactsAsync(searchTerm, searchId, token));
      }
      // The sources run concurrently and each appends to the shared list on its own. Rows
      // therefore arrive in whatever order the sources finish, not grouped in a fixed order.
      await Task.WhenAll(searchTasks);
      stopwatch.Stop();
      _logger.Debug($"Waited for search input='{searchTerm}', id='{searchId}', elapsed='{stopwatch.Elapsed}");
    }
    catch (OperationCanceledException)
    {
      // A cancelled clear-only search is not logged, matching the rule that empty terms are never
      // logged.
      if (string.IsNullOrEmpty(searchTerm))
      {
        return;
      }
      // Cancelled
      _logger.Debug($"Canceled search input='{searchTerm}', id='{searchId}'");
    }
    catch (Exception ex)
    {
      _logger.Error(ex);
    }
    finally
    {
      if (!string.IsNullOrEmpty(searchTerm))
      {
        _logger.Debug($"Publish search completed input='{searchTerm}', id='{searchId}'");
      }
      // This runs on success, cancellation and error alike. Because the subject replays one value,
      // a late subscriber still receives the id of the last finished search.
      _searchFinished.OnNext(searchId);
    }
  }

  /// <summary>
  /// Searches current user directory for user accounts matching given search term.
  /// </summary>
  /// <param name="searchTerm">This could be a name or phone number.</param>
  /// <param name="searchId">An ID to identify the call result event.</param>
  /// <param name="token">Cancellation token</param>
  private async Task SearchUsersAsync(string searchTerm, string searchId, CancellationToken token)
  {
    _logger.Debug($"Search user for input='{searchTerm}', id='{searchId}'");
    try
    {
      // When the user service is not connected, users are skipped silently and the other sources
      // still contribute.
      if (!_oneHubUserService.IsConnected)
      {
        return;
      }
      var stopwatch    = Stopwatch.StartNew();
      var users        = await _oneHubUserService.SearchUsersAsync(searchTerm, OneHubUserSearchType.Name, OneHubUserSearchType.PhoneNumber);
      // Cancellation is checked only after the remote call returns, so a superseded search still
      // waits for that call to finish. Even so, it adds no rows.
      token.ThrowIfCancellationRequested();
      if (users.Count == 0)
      {
        return;
      }
      _logger.Debug($"Found {users.Count} users for input='{searchTerm}', id='{searchId}'");

      var userIds = users.Select(account => account.Id).ToList();

      // Only users with a returned presence state become results. A user missing from the presence
      // reply is dropped.
      var presenceStates = await _oneHubPresenceService.SubscribeUserPresenceStatesAsync(userIds);
      _logger.Debug($"Got {presenceStates.Count} user states.");

      var searchResults = new List<SearchResult>();
      foreach (var presenceState in presenceStates)
      {
        // We have a presence result, search for user info
        var user = users.SingleOrDefault(f => f.Id == presenceState.Id);

        if (user == null)
        {
          _logger.Debug("Didn't find user data with account id " + presenceState.Id);
          continue;
        }

        // Found user and presence data
        var chatId         = await _oneHubChatService.GetChatIdAsync(user.Id);
        var userDetails    = new UserDetails(user, presenceState, chatId);
        var searchResult   = new SearchResult(userDetails);

        // Add to search results
        searchResults.Add(searchResult);

        token.ThrowIfCancellationRequested();
      }
      stopwatch.Stop();
      _logger.Debug($"Found {searchResults.Count} user with presence for input='{searchTerm}', id='{searchId}', elapsed={stopwatch.Elapsed}");

      // Add to search results
      if (_cacheData)
      {
        _searchResults.AddRange(searchResults);
      }
    }
    catch (OperationCanceledException)
    {
      _logger.Debug($"Canceled search user for input='{searchTerm}', id='{searchId}'");
      // Cancellation is rethrown so SearchAsync's Task.WhenAll ends as cancelled. Other errors are
      // only logged, so one failing source does not hide the others.
      throw;
    }
    catch (Exception ex)
    {
      _logger.Error(ex);
    }
  }

  /// <summary>
  /// Searches for groups.
  /// </summary>
  /// <param name="searchTerm">Search string.</param>
  /// <param name="searchId">Search ID.</param>
  /// <param name="token">Cancellation token.</param>
  private async Task SearchGroupsAsync(string searchTerm, string searchId, CancellationToken token)
  {
    _logger.Debug($"Search group for input='{searchTerm}', id='{searchId}'");
    try
    {
      // Group search depends on the user service's connection state, not on a separate state of
      // the group service.
      if (!_oneHubUserService.IsConnected)
      {
        return;
      }
      var stopwatch = Stopwatch.StartNew();
      var groups = await _oneHubGroupService.SearchGroupsAsync(searchTerm, OneHubGroupSearchType.Name, OneHubGroupSearchType.PhoneNumber);
      token.ThrowIfCancellationRequested();
      if (groups.Count == 0)
      {
        return;
      }
      _logger.Debug($"Found {groups.Count} groups for input='{searchTerm}', id='{searchId}'");

      var groupIds = groups.Select(group => group.Id).ToList();

      var presenceStates = await _oneHubPresenceService.SubscribeGroupPresenceStatesAsync(groupIds);
      _logger.Debug($"Found {presenceStates.Count} presence states.");

      var searchResults = new List<SearchResult>();
      foreach (var presenceState in presenceStates)
      {
        // We have a presence result, find matching group
        var group = groups.SingleOrDefault(group => group.Id == presenceState.Id);

        if (group == null)
        {
          // Sanity check, should always be a match
          _logger.Debug("Didn't find presence with group id " + presenceState.Id);
          continue;
        }
        var groupDetails = new GroupDetails(group, presenceState);
        var searchResult = new SearchResult(groupDetails);
        searchResults.Add(searchResult);
        token.ThrowIfCancellationRequested();
      }
      stopwatch.Stop();
      _logger.Debug($"Found {searchResults.Count} groups with presence for input='{searchTerm}', id='{searchId}', elapsed={stopwatch.Elapsed}");

      // Add to search results
      if (_cacheData)
      {
        _searchResults.AddRange(searchResults);
      }
    }
    catch (OperationCanceledException)
    {
      _logger.Debug($"Canceled search group='{searchTerm}', id='{searchId}'");
      throw;
    }
    catch (Exception ex)
    {
      _logger.Error(ex);
    }
  }

  /// <summary>
  /// Searches for addressbook contacts.
  /// </summary>
  /// <param name="searchTerm">Search string.</param>
  /// <param name="searchId">Search ID.</param>
  /// <param name="token">Cancellation token.</param>
  private async Task SearchAddressBookContactsAsync(string searchTerm, string searchId, CancellationToken token)
  {
    _logger.Debug($"Search addressbook contacts for input='{searchTerm}', id='{searchId}'");
    try
    {
      var stopwatch = Stopwatch.StartNew();
      var contacts = await GetContactsAsync(searchTerm, searchId, token);
      token.ThrowIfCancellationRequested();
      if (contacts.Count == 0)
      {
        return;
      }
      stopwatch.Stop();
      _logger.Debug($"Found {contacts.Count} addressbook contacts for input='{searchTerm}', id='{searchId}', elapsed={stopwatch.Elapsed}");

      // Add to search results
      if (_cacheData)
      {
        _searchResults.AddRange(contacts.Select(contact => new SearchResult(new ResolvedContact(contact))));
      }
    }
    catch (OperationCanceledException)
    {
      _logger.Debug($"Canceled search addressbook contacts for input='{searchTerm}', id='{searchId}'");
      throw;
    }
    catch (Exception ex)
    {
      _logger.Error(ex);
    }
  }

  /// <summary>
  /// Searches for Outlook / MS Graph API contacts.
  /// </summary>
  /// <param name="searchTerm">Search string.</param>
  /// <param name="searchId">Search ID.</param>
  /// <param name="token">Cancellation token.</param>
  private async Task SearchOutlookContactsAsync(string searchTerm, string searchId, CancellationToken token)
  {
    _logger.Debug($"Search Outlook / MS Graph API contacts for input='{searchTerm}', id='{searchId}'");
    try
    {
      var searchResults = new List<SearchResult>();

      // When the Outlook service is connected, it is the only contact source used here. Otherwise
      // the WCF service is used as a fallback, which may return null.
      if (_outlookService.IsConnected)
      {
        var stopwatch = Stopwatch.StartNew();
        var contacts = await _outlookService.SearchContactsAsync(searchTerm, token);
        token.ThrowIfCancellationRequested();
        if (contacts.Count == 0)
        {
          return;
        }

        foreach (var contact in contacts)
        {
          searchResults.Add(new SearchResult(new ResolvedContact(contact)));
          token.ThrowIfCancellationRequested();
        }
        stopwatch.Stop();
        _logger.Debug($"Found {searchResults.Count} MS Graph API contacts for input='{searchTerm}', id='{searchId}', elapsed={stopwatch.Elapsed}");
      }
      else
      {
        var stopwatch = Stopwatch.StartNew();
        var contacts = await _wcfService.FindContactsByNameAsync(searchTerm, token);
        token.ThrowIfCancellationRequested();
        if (contacts == null || contacts.Count == 0)
        {
          return;
        }

        foreach (var contact in contacts)
        {
          // Fallback contacts without a phone number are skipped, but contacts from the Outlook
          // service are kept regardless.
          if (contact.PhoneNumbers.Count > 0)
          {
            searchResults.Add(new SearchResult(new ResolvedContact(contact)));
            token.ThrowIfCancellationRequested();
          }
        }
        stopwatch.Stop();
        _logger.Debug($"Found {searchResults.Count} Outlook contacts for input='{searchTerm}', id='{searchId}', elapsed={stopwatch.Elapsed}");
      }

      // Add to search results
      if (_cacheData)
      {
        _searchResults.AddRange(searchResults);
      }
    }
    catch (OperationCanceledException)
    {
      _logger.Debug($"Canceled search Outlook contacts for input='{searchTerm}', id='{searchId}'");
      throw;
    }
    catch (Exception ex)
    {
      _logger.Error(ex);
    }
  }

  /// <summary>
  /// Gets the addressbook contacts.
  /// </summary>
  /// <param name="searchTerm">Search string.</param>
  /// <param name="searchId">Search ID.</param>
  /// <param name="token">Cancellation token.</param>
  private async Task<List<OneHubContact>> GetContactsAsync(string searchTerm, string searchId, CancellationToken token)
  {
    var contacts = new List<OneHubContact>();
    var tempContactList = new List<OneHubContact>();
    var page = 0;
    // The Count >= 0 test is always true, so the loop ends only on the limit or one of the breaks.
    // Whole pages are appended, so the list can exceed ResultLimit. With both set to 10, one full
    // page of 10 stops the loop.
    while (tempContactList.Count >= 0 && contacts.Count < ResultLimit)
    {
      token.ThrowIfCancellationRequested();
      // The page index increments after the call, so the first request is page 0.
      tempContactList = await _oneHubContactService.GetContactsAsync(PageSize, page++ * PageSize, searchTerm, "",
        OneHubContactDisplayType.Name, OneHubOrderDirection.Ascending);  // Ordering mandatory otherwise no search results
      if (tempContactList.Count == 0)
      {
        // Search term empty, no results or user not logged in
        break;
      }
      contacts.AddRange(tempContactList);
      // A short page is taken as the last one, which saves a request that would return nothing.
      if (tempContactList.Count < PageSize)
      {
        break;
      }
    }
    return contacts;
  }

  /// <summary>
  /// Clears search results.
  /// </summary>
  private void ClearSearchResults()
  {
    _searchResults.Clear();
  }

  #endregion Private Methods

  #region Private Methods - SolvaRia.Utils.Utils.AsyncQueue

  protected override void Dispose(bool disposing)
  {
    if (!_disposed)
    {
      if (disposing)
      {
        using (_lock.EnterScope())
        {
          // Cancelling under the lock stops a running search from publishing. A Search call made
          // after this point sees _disposed and returns without queuing anything.
          _cancellationTokenSource?.Cancel();
          _cancellationTokenSource?.Dispose();
          _searchResults.Clear();
          _searchResults.Dispose();
          _cancellationTokenSource = null;
          _disposed = true;
        }
      }
      // The flag is set under the lock above, so a Search call racing with Dispose sees it; here it
      // is also set when not disposing.
      _disposed = true;
    }
    // The base Dispose is called on every call, even when this instance was already disposed.
    base.Dispose(disposing);
  }

  #endregion Private Methods - SolvaRia.Utils.Utils.AsyncQueue
}
