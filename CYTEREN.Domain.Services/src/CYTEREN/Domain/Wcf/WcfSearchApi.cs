/*
 * Runs function key searches through a search service and returns the hits as UccFunctionKey
 * items. The constructor keeps a live bound collection of transformed search results, and each
 * search waits for a finish signal carrying its own id before copying that collection. One search
 * runs at a time: a new call first cancels the pending wait, then takes a one-slot semaphore.
 * _terminateLock guards the cancellation source that searches and Dispose share.
 */
using System.Collections.ObjectModel;
using DynamicData;
using DynamicData.Binding;
using CYTEREN.Domain.Services.Search;
using CYTEREN.Domain.Services.Search.Models;
using CYTEREN.Domain.Services.Call.Phone.Models;
using CYTEREN.Domain.Utils;
using CYTEREN.Domain.WCF.Wcf;
using NLog;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using CYTEREN.Domain.WCF.Model;

// ReSharper disable once CheckNamespace
namespace CYTEREN.Domain.Wcf;

public sealed class WcfSearchApi : SearchApi, IDisposable
{
	#region fields

	private readonly ISearchService _searchService;
	private readonly SemaphoreSlim _asyncLock;
	private readonly object _terminateLock;
	private readonly ReadOnlyObservableCollection<UccFunctionKey> _searchResults;
	private CancellationTokenSource? _searchRequestCancellation;
	private readonly IDisposable _searchResultsSubscribe;

	#endregion
	#region ctor/dtor


	internal WcfSearchApi(ISearchService? searchService = null)
	{
		_searchService = ValidateUtils.EnsureService(searchService);

		_asyncLock = new SemaphoreSlim(1);
		_terminateLock = new object();

		// Each result becomes a function key built from user details if present, otherwise from
		// group details, otherwise from the resolved contact. Contacts get no internal number, and
		// the home phone is the resolved value of the first listed number.
		_searchResultsSubscribe = _searchService.SearchResults()
		                                        .Transform(x =>
		                                                   {
			                                                   if (x.UserDetails is not null)
			                                                   {
				                                                   var user = x.UserDetails;
				                                                   return new UccFunctionKey
				                                                          {
					                                                          Name = user.Name,
					                                                          HomePhone = user.PhoneNumbers.FirstOrDefault()?.ResolvedNumber,
					                                                          InternalPhone = user.InternalPhoneNumber?.ResolvedNumber
				                                                          };
			                                                   }
			                                                   
			                                                   if (x.GroupDetails is not null)
			                                                   {
				                                                   var group = x.GroupDetails;
				                                                   return new UccFunctionKey()
				                                                          {
					                                                          Name = group.Group.Name,
					                                                          HomePhone = group.Group.PhoneNumbers.FirstOrDefault()?.ResolvedNumber,
					                                                          InternalPhone = group.Group.InternalPhoneNumber?.ResolvedNumber,
				                                                          };
			                                                   }
			                                                   
			                                                   var contact = x.ResolvedContact;
			                                                   return new UccFunctionKey()
			                                                          {
				                                                          Name = contact.Name,
				                                                          HomePhone = contact.PhoneNumbers.FirstOrDefault()?.ResolvedNumber
			                                                          };
		                                                   }).Bind(out _searchResults, 25).Subscribe();
	}

	#endregion

	#region overrides

	/// <summary>
	/// Returns null when the wait is canceled by a newer search or by Dispose. Otherwise it returns
	/// a snapshot of the bound results paired with the search term.
	/// </summary>
	public override async Task<UccFunctionKeySearchResult?> SearchFunctionKeys(string? searchTerm, bool includeAvatar)
	{
		// Cancelling before waiting lets an earlier call, still blocked on its finish signal, end
		// with null and release the semaphore, so the new search is not stuck behind it.
		TerminateSearchRequest();
		await _asyncLock.WaitAsync();

		try
		{
			string searchId;
			Task searchFinishedTask;
			lock (_terminateLock)
			{
				_searchRequestCancellation = new CancellationTokenSource();
				searchId = Guid.NewGuid().ToString();
				// The finish-signal wait is set up before Search is called, so a quick finish for
				// this id cannot be missed. The id filter ignores signals from other searches.
				searchFinishedTask = _searchService.SearchFinished.Where(x => x.Equals(searchId)).FirstAsync().ToTask(_searchRequestCancellation.Token);
			}

			_searchService.Search(searchTerm, searchId, false, true);

			try
			{
				await searchFinishedTask;
				// ToList copies the collection, so later result updates do not change the returned
				// list.
				return new UccFunctionKeySearchResult(searchTerm, _searchResults.ToList());
			}
			catch (TaskCanceledException)
			{
				return null;
			}
		}
		finally
		{
			_asyncLock.Release();
		}
	}
	#endregion

	#region helpers

	/// <summary>
	/// Cancels, then disposes, the current source under the lock. The field is cleared in finally
	/// even if cancellation throws, so repeated calls are harmless.
	/// </summary>
	private void TerminateSearchRequest()
	{
		lock (_terminateLock)
		{
			try
			{
				_searchRequestCancellation?.Cancel();
				_searchRequestCancellation?.Dispose();
			}
			finally
			{
				_searchRequestCancellation = null;
			}
		}
	}

	/// <summary>
	/// Returns the Number of the first entry of the given type, or an empty string when none
	/// matches.
	/// </summary>
	private string GetPhoneNumber(List<UciPhoneNumber> phoneNumbers, UciPhoneNumberType phoneNumberType)
	{
		return phoneNumbers.FirstOrDefault(x => x.NumberType == phoneNumberType)?.Number ?? string.Empty;
	}

	#endregion
	#region implement IDisposable
	/// <summary>
	/// Ends any pending search before disposing the semaphore, the results subscription and the
	/// search service.
	/// </summary>
	public void Dispose()
	{
		TerminateSearchRequest();
		_asyncLock?.Dispose();
		_searchResultsSubscribe?.Dispose();
		_searchService?.Dispose();
	}
	#endregion
}
