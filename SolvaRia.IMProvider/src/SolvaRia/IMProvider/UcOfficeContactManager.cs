/*
 * Keeps an in-memory cache of Office contacts resolved through UcOfficeIntegration and answers
 * Office's contact queries from it. Each contact is indexed by id, SIP URI, jabber id and email.
 * GetContactByUri reads these indexes synchronously; on a miss it starts Lookup, which resolves
 * the address on a background task through GetOrCreateContactAsync and stores the result with
 * TryAddContact, so a later call finds it. Addresses that resolve to no user are blacklisted for
 * 60 minutes. A 30-second timer, and every reconnect, evicts contacts that have been unsubscribed
 * for over two minutes and unsubscribes them from the integration.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Office.Uc;
using NLog;
using SolvaRia.IMProvider.EventData;
using SolvaRia.IMProvider.Interfaces;
using SolvaRia.IMProvider.Models;
using SolvaRia.Utils.Utils;

namespace SolvaRia.IMProvider
{
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[ComSourceInterfaces(typeof(_IContactManagerEvents))]
	public class UcOfficeContactManager : ContactManager
	{
		/// <summary>
		/// Static, so it is shared by every instance;
		/// UcOfficeIntegration.UpdateConnectionStateAsync sets it on each connection update.
		/// </summary>
		internal static bool IsInstantMessagingEnabled;
		private readonly Logger _logger;

		private readonly UcOfficeIntegration _ucOfficeIntegration;

		/// <summary>
		/// Master list of cached contacts. The four dictionaries below index the same objects, and
		/// TryAddContact and RemoveUnsubscribedContactsAsync update the list and all indexes
		/// together under _lock.
		/// </summary>
		private readonly List<UcOfficeContact> _cachedContacts;
		private readonly Dictionary<string, UcOfficeContact> _cachedContactsById;
		private readonly Dictionary<string, UcOfficeContact> _cachedContactsBySipUri;
		private readonly Dictionary<string, UcOfficeContact> _cachedContactsByJabberId;
		private readonly Dictionary<string, UcOfficeContact> _cachedContactsByEmail;
		private readonly List<UcOfficeContactSubscription> _contactSubscriptions;
		/// <summary>
		/// Jabber ids of every contact ever added. Eviction does not remove them, so
		/// CreateContactAsync still searches such a value by jabber id rather than by email after
		/// its contact has left the cache.
		/// </summary>
		private readonly HashSet<string> _knownJabberIds;

		/// <summary>
		/// Lookup strings with a background Lookup in flight. Only the keys matter (the value is
		/// always 0), and TryAdd serves as a per-string gate.
		/// </summary>
		private readonly ConcurrentDictionary<string, int> _runningLookUps;
		/// <summary>
		/// Maps a lookup value with any leading "sip:" removed to the time its search returned no
		/// user.
		/// </summary>
		private readonly Dictionary<string, DateTime> _eMailLookupBlackList;

		/// <summary>
		/// Guards the list, the four indexes, _knownJabberIds, the blacklist and writes to
		/// _ownOfficeContact. It is never held across an await.
		/// </summary>
		private readonly object _lock;

		private readonly Timer _cleanUpTimer;

		/// <summary>
		/// The signed-in user's contact. It is set only when isOwnContact is true, and eviction
		/// always skips it.
		/// </summary>
		private UcOfficeContact _ownOfficeContact;

		/// <summary>
		/// Gets the collection of groups associated with the UcOffice contact manager.
		/// </summary>
		public GroupCollection Groups { get; }

		/// <summary>
		/// Occurs when a contact's group membership changes.
		/// </summary>
		public event _IContactManagerEvents_OnGroupAddedEventHandler? OnGroupAdded;

		/// <summary>
		/// Occurs when a contact's group membership changes.
		/// </summary>
		public event _IContactManagerEvents_OnGroupRemovedEventHandler? OnGroupRemoved;

		/// <summary>
		/// Invoked when the contact manager's state changes in response to
		/// normal operations, such as sync complete and sync failed. Does
		/// not include changes to specific providers.
		/// </summary>
		public event _IContactManagerEvents_OnSearchProviderStateChangedEventHandler?
			OnSearchProviderStateChanged;

		#region constructor
		internal UcOfficeContactManager(UcOfficeIntegration ucOfficeIntegration)
		{
			_logger = NLogConfigurator.GetLogger4CurrentClass();

			_ucOfficeIntegration = ucOfficeIntegration;

			_cachedContacts = new List<UcOfficeContact>();
			_cachedContactsById = new Dictionary<string, UcOfficeContact>();
			_cachedContactsBySipUri = new Dictionary<string, UcOfficeContact>();
			_cachedContactsByJabberId = new Dictionary<string, UcOfficeContact>();
			_cachedContactsByEmail = new Dictionary<string, UcOfficeContact>();
			_contactSubscriptions = new List<UcOfficeContactSubscription>();
			_knownJabberIds = new HashSet<string>();

			_runningLookUps = new ConcurrentDictionary<string, int>();
			_eMailLookupBlackList = new Dictionary<string, DateTime>();

			_lock = new object();

			// A due time of 0 runs the first cleanup immediately on a thread-pool thread, then
			// every 30 000 ms. CleanUp stops it.
			_cleanUpTimer = new Timer(OnCleanUpTimerElapsed, null, 0, 30000);

			Groups = new UcOfficeGroupCollection();
		}
		#endregion constructor

		#region overrides
		/// <summary>
		/// Creates a new contact subscription object.
		/// </summary>
		public ContactSubscription CreateSubscription()
		{
			// The subscription is recorded before it is returned. Contacts later added to it are
			// marked through their own AddSubscription, not through this list.
			UcOfficeContactSubscription subscription = new UcOfficeContactSubscription();
			_contactSubscriptions.Add(subscription);
			return subscription;
		}

		public AsynchronousOperation Search(string searchString,
			SearchProviders providers = SearchProviders.ucSearchProviderDefault,
			SearchFields searchFields = SearchFields.ucSearchAllFields,
			SearchOptions searchOptions = SearchOptions.ucSearchDefault,
			uint maxResults = 30,
			[MarshalAs(UnmanagedType.IUnknown)] object contactsAndGroupsCallback = null,
			[MarshalAs(UnmanagedType.Struct)] object state = null)
		{
			throw new NotImplementedException();
		}

		public AsynchronousOperation RemoveContactFromAllGroups(Contact contact,
			[MarshalAs(UnmanagedType.IUnknown)] object contactsAndGroupsCallback = null,
			[MarshalAs(UnmanagedType.Struct)] object state = null)
		{
			throw new NotImplementedException();
		}

		public string GetSearchProviderID(SearchProviders provider)
		{
			throw new NotImplementedException();
		}

		public AsynchronousOperation AddCustomGroup(string customGroupName,
			[MarshalAs(UnmanagedType.IUnknown)] object contactsAndGroupsCallback = null,
			[MarshalAs(UnmanagedType.Struct)] object state = null)
		{
			throw new NotImplementedException();
		}

		public AsynchronousOperation AddDistributionGroup(DistributionGroup distributionGroup,
			[MarshalAs(UnmanagedType.IUnknown)] object contactsAndGroupsCallback = null,
			[MarshalAs(UnmanagedType.Struct)] object state = null)
		{
			throw new NotImplementedException();
		}

		public AsynchronousOperation RemoveGroup(Group group,
			[MarshalAs(UnmanagedType.IUnknown)] object contactsAndGroupsCallback = null,
			[MarshalAs(UnmanagedType.Struct)] object state = null)
		{
			throw new NotImplementedException();
		}

		public void SuspendSubscriptions()
		{
			throw new NotImplementedException();
		}

		public void ResumeSubscriptions()
		{
			throw new NotImplementedException();
		}

		public SearchFields GetSearchFields()
		{
			throw new NotImplementedException();
		}

		public SearchProviderStatusType GetSearchProviderStatus(SearchProviders provider)
		{
			throw new NotImplementedException();
		}

		public string GetExpertSearchQueryString(string searchString)
		{
			throw new NotImplementedException();
		}

		public Contact GetSelfContact()
		{
			// Null until GetContactByJabberIdFromServerAsync or TryAddContact sets the own
			// contact.
			return _ownOfficeContact;
		}

		public Contact GetContactByUri(string contactUri)
		{
			// A null or empty URI returns null without starting a lookup.
			if (string.IsNullOrEmpty(contactUri))
				return null;

			lock (_lock)
			{
				// Addresses without "@" return null here and never reach Lookup.
				if (!contactUri.Contains("@")) // don't support telephone numbers yet
					return null;

				// A blacklisted address returns null here while its entry is younger than the lookup's
				// 60 minutes; older entries fall through so the lookup can expire and retry them.
				if (_eMailLookupBlackList.TryGetValue(contactUri, out DateTime blacklistTimestamp)
					&& (DateTime.Now - blacklistTimestamp).TotalMinutes < 60)
					return null;

				// first check the sip uri cach
				if (_cachedContactsBySipUri.TryGetValue(contactUri, out UcOfficeContact contact))
				{
					_logger.Trace($"Return contact {contact.Name}, found by URI {contactUri}");
					return contact;
				}

				// The SIP index is keyed by the contact's full Uri, while the jabber and email
				// indexes hold bare addresses. Replace removes every "sip:" occurrence, e.g.
				// "sip:bob@corp" becomes "bob@corp".
				string lookupValue = contactUri.Replace("sip:", string.Empty);

				// check the jabber id cache
				if (_cachedContactsByJabberId.TryGetValue(lookupValue, out contact))
				{
					_logger.Trace($"Return contact {contact.Name}, found by jabber ID {contactUri}");
					return contact;
				}

				// check the email cach
				if (_cachedContactsByEmail.TryGetValue(lookupValue, out contact))
				{
					_logger.Trace($"Return contact {contact.Name}, found by E-Mail {contactUri}");
					return contact;
				}
			}

			// The lock is released before Lookup runs, so the background task can take it. This
			// call returns null; the resolved contact only enters the cache for later calls,
			// because Lookup is started without a callback.
			_logger.Trace($"Not found in cache: {contactUri}, trigger async lookup");

			//not in cache, trigger async search
			Lookup(contactUri);
			return null;
		}

		public Contact GetContactByTel(string telUri)
		{
			throw new NotImplementedException();
		}

		public AsynchronousOperation Lookup(string lookupString,
			[MarshalAs(UnmanagedType.IUnknown)] object contactsAndGroupsCallback = null,
			[MarshalAs(UnmanagedType.Struct)] object state = null)
		{
			_logger.Trace(lookupString ?? "");
         // The operation is returned at once. IsCompleted becomes true only after the callback on
         // the normal path; an exception or a duplicate lookup string leaves it incomplete.
         UcOfficeAsyncOperation asyncOp = new UcOfficeAsyncOperation(state);

			_IContactsAndGroupsCallback? callbackFunc = contactsAndGroupsCallback as _IContactsAndGroupsCallback;

			Task.Run(async () =>
			{
				try
				{
					// If the same string is already in _runningLookUps, this task ends without
					// searching, calling back or completing asyncOp.
					if (!_runningLookUps.TryAdd(lookupString, 0))
					{
						// still searching for this lookup string
						return;
					}

					string verifiedLookupValue = VerifyLookupValue(lookupString);
					// The raw string is passed for the SIP index and the stripped value for the
					// email and jabber indexes and the server search. The result is null when the
					// value is blacklisted or the server finds no user; TryAddContact then returns
					// false, and IsSucceeded stays false.
					UcOfficeContact officeContact = await GetOrCreateContactAsync(lookupString, verifiedLookupValue);
					if (TryAddContact(officeContact))
					{
						asyncOp.IsSucceeded = true;
					}

					// The callback also runs when officeContact is null, so receivers see failed
					// lookups too.
					callbackFunc?.OnLookup(this, officeContact, asyncOp);
					asyncOp.IsCompleted = true;
				}
				catch (TargetException)
				{
					// happens when closing office application
					// nothing to do
					_logger.Trace($"Lookup {lookupString} failed. Maybe the Office application is incompatibele or has been terminated already.");
				}
				catch (Exception ex)
				{
					_logger.Error(ex.Message);
				}
				finally
				{
					// Removing the entry lets a later call for the same string search again.
					_runningLookUps.TryRemove(lookupString, out _);
				}
			});

			return asyncOp;
		}
		#endregion

		#region local overrides
		internal async Task<Contact?> GetContactByJabberIdFromServerAsync(string jabberId, bool isOwnContact)
		{
			_logger.Trace(jabberId ?? "");
			// Only the jabber-id index is consulted here. A cached hit with isOwnContact set
			// becomes the self contact without being re-indexed.
			if (TryGetCachedOfficeContact(jabberId, out UcOfficeContact officeContact))
			{
				if (isOwnContact)
				{
					lock (_lock)
					{
						_ownOfficeContact = officeContact;
					}
				}

				return officeContact;
			}

			// Unlike GetOrCreateContactAsync, this path ignores the blacklist, and a failed search
			// is not blacklisted.
			officeContact = await CreateOwnContactAsync(jabberId);
			if (officeContact == null)
			{
				return null;
			}

			// isOwnContact is passed on, so TryAddContact sets _ownOfficeContact under the same
			// lock as the indexing.
			TryAddContact(officeContact, isOwnContact);
			return officeContact;
		}

		internal async Task RefreshContactSearchResultAsync(UcOfficeContact contact)
		{
			if (contact == null)
			{
				return;
			}

			// The contact is unsubscribed by Id before it is resubscribed by jabber id. This call
			// is outside the try, so its exceptions reach the caller; in
			// RefreshSearchRequestsAsync they end the loop for the remaining contacts.
			await _ucOfficeIntegration.UnsubscribeOfficeUserAsync(contact.Id);
			try
			{
				IUcOfficeUser? ucOfficeUser = await _ucOfficeIntegration.SubscribeOfficeUserAsync(SearchType.JabberId, contact.JabberId);
				if (ucOfficeUser == null)
				{
					return;
				}

				// When the server returns no user, the method returns before this line, and the
				// contact stays cached but unsubscribed.
				contact.Update(ucOfficeUser, true);
			}
			catch (Exception ex)
			{
				_logger.Error(ex.Message);
			}
		}

		internal async Task SetClientConnectedStateAsync(bool isConnected)
		{
			// A disconnect leaves caches, blacklist and subscriptions untouched.
			if (!isConnected)
			{
				return;
			}

			try
			{
				// first remove all cons that will no longer be needed
				await RemoveUnsubscribedContactsAsync();
				// The refresh runs after eviction, so contacts just removed are not resubscribed.
				await RefreshSearchRequestsAsync();
				// Office is sent both statuses back to back, in-progress then succeeded, once the
				// refresh has finished.
				SendSearchProviderStateChanged(SearchProviderStatusType.ucProviderStatusSyncInProgress);
				SendSearchProviderStateChanged(SearchProviderStatusType.ucProviderStatusSyncSucceeded);
			}
			catch (Exception ex)
			{
				_logger.Error(ex.Message);
			}
		}

		internal void UpdateUcOfficeContact(IUcOfficeUser ucOfficeUser)
		{
			UcOfficeContact? officeContact;
			lock (_lock)
			{
				// Only contacts already indexed by Id are updated; unknown users are ignored.
				// Update runs outside the lock.
				if (!_cachedContactsById.TryGetValue(ucOfficeUser.Id, out officeContact))
				{
					return;
				}
			}

			officeContact.Update(ucOfficeUser, false);
		}

		internal void CleanUp()
		{
			// This only stops further timer ticks; a tick already running still completes, and the
			// caches are kept.
			_cleanUpTimer.Change(Timeout.Infinite, Timeout.Infinite);
		}
		#endregion

		#region private methods

		/// <summary>
		/// Only a leading "sip:" (4 characters) is removed, e.g. "sip:bob@corp" becomes "bob@corp".
		/// </summary>
		private string VerifyLookupValue(string lookupValue) => lookupValue.StartsWith("sip:")
			? lookupValue.Substring(4)
			: lookupValue;

		private bool TryGetCachedOfficeContact(string jabberId, [NotNullWhen(true)] out UcOfficeContact? officeContact)
		{
			lock (_lock)
			{
				if (!_cachedContactsByJabberId.TryGetValue(jabberId, out officeContact))
				{
					return false;
				}

				_logger.Trace("Resolved " + jabberId + " from cache.");
				return true;
			}
		}

		private async Task<UcOfficeContact?> GetOrCreateContactAsync(string lookupValue, string verifiedLookupValue)
		{
			// The same 60-minute window is used both to honour blacklist entries and when logging
			// a new blacklisting.
			if (TryGetContact(lookupValue, verifiedLookupValue, 60, out UcOfficeContact? officeContact))
			{
				return officeContact;
			}

			return await CreateContactAsync(verifiedLookupValue, 60);
		}

		/// <summary>
		/// Checks the email index, then jabber, then SIP. It returns true with a null contact while
		/// the value is blacklisted, so the caller returns null without a server call.
		/// </summary>
		private bool TryGetContact(string lookupValue, string verifiedLookupValue, int blackListMinutes, [NotNullWhen(true)] out UcOfficeContact? contact)
		{
			lock (_lock)
			{
				if (_cachedContactsByEmail.TryGetValue(verifiedLookupValue, out contact))
				{
					_logger.Trace("Resolved " + verifiedLookupValue + " from cache.");
					return true;
				}

				if (_cachedContactsByJabberId.TryGetValue(verifiedLookupValue, out contact))
				{
					_logger.Trace("Resolved " + verifiedLookupValue + " from cache.");
					return true;
				}

				if (_cachedContactsBySipUri.TryGetValue(lookupValue, out contact))
				{
					_logger.Trace("Resolved " + lookupValue + " from cache.");
					return true;
				}

				// Example: a value blacklisted at 10:00 and looked up at 10:30 gives 30 < 60, so
				// true/null is returned. At 11:05 it gives 65, the entry is removed, and false
				// triggers a fresh search.
				if (_eMailLookupBlackList.TryGetValue(verifiedLookupValue, out DateTime blacklistTimestamp))
				{
					if ((DateTime.Now - blacklistTimestamp).TotalMinutes < blackListMinutes) //feste Konstante Wert
					{
						return true;
					}

					_logger.Trace($"Lookup {verifiedLookupValue} again, blacklisted entry timed out after {blackListMinutes} minutes.");
					_eMailLookupBlackList.Remove(verifiedLookupValue); // free memory
				}
			}

			return false;
		}

		private async Task<UcOfficeContact?> CreateContactAsync(string verifiedLookupValue, int blackListMinutes)
		{
			IUcOfficeUser? ucOfficeUser;
			bool isKnownJabberId;
			lock (_lock)
			{
				// Values seen as a contact's jabber id are searched by jabber id, everything else
				// by email. The lock is released before the await.
				isKnownJabberId = _knownJabberIds.Contains(verifiedLookupValue);
			}

			if (isKnownJabberId)
			{
				_logger.Trace("Lookup " + verifiedLookupValue + " by jabber id");
				ucOfficeUser =
					await _ucOfficeIntegration.SubscribeOfficeUserAsync(SearchType.JabberId,
						verifiedLookupValue);
			}
			else
			{ _logger.Trace("Lookup " + verifiedLookupValue + " by email");
				ucOfficeUser =
					await _ucOfficeIntegration.SubscribeOfficeUserAsync(SearchType.Email, verifiedLookupValue);
			}

			lock (_lock)
			{
				if (ucOfficeUser == null)
				{
					_logger.Trace($"Add to blacklist {verifiedLookupValue} for {blackListMinutes} minutes.");
					// Overwrites any older timestamp, so the 60-minute window restarts from this
					// failure.
					_eMailLookupBlackList[verifiedLookupValue] = DateTime.Now;
					return null;
				}

				_logger.Trace("Resolved " + verifiedLookupValue + ", create contact.");

				// The new contact is not indexed here; Lookup does that through TryAddContact.
				return new UcOfficeContact(ucOfficeUser, _ucOfficeIntegration);
			}
		}

		private async Task<UcOfficeContact?> CreateOwnContactAsync(string jabberId)
		{
			IUcOfficeUser? ucOfficeUser =
				await _ucOfficeIntegration.SubscribeOfficeUserAsync(SearchType.JabberId, jabberId);
			if (ucOfficeUser == null)
			{
				_logger.Trace("No user for " + jabberId);
				return null;
			}

			_logger.Trace("Resolved " + jabberId + ", create contact.");

			return new UcOfficeContact(ucOfficeUser, _ucOfficeIntegration);
		}

		/// <summary>
		/// Each non-empty key overwrites its index entry, so the newest contact wins. The list
		/// check compares objects, so a different object with the same keys is still added to the
		/// list, while the indexes point only to the newest one.
		/// </summary>
		private bool TryAddContact(UcOfficeContact? officeContact, bool isOwnContact = false)
		{
			if (officeContact == null)
			{
				return false;
			}

			lock (_lock)
			{
				if (!_cachedContacts.Contains(officeContact))
				{
					_cachedContacts.Add(officeContact);
				}

				if (!string.IsNullOrEmpty(officeContact.Id))
				{
					_cachedContactsById[officeContact.Id] = officeContact;
				}

				if (!string.IsNullOrEmpty(officeContact.Uri))
				{
					_cachedContactsBySipUri[officeContact.Uri] = officeContact;
				}

				if (!string.IsNullOrEmpty(officeContact.Email))
				{
					_cachedContactsByEmail[officeContact.Email] = officeContact;
				}

				if (!string.IsNullOrEmpty(officeContact.JabberId))
				{
					_cachedContactsByJabberId[officeContact.JabberId] = officeContact;
				}

				// Recorded in _knownJabberIds as well, which keeps the id after the contact is
				// evicted.
				if (!string.IsNullOrEmpty(officeContact.JabberId))
				{
					_knownJabberIds.Add(officeContact.JabberId);
				}

				if (isOwnContact)
				{
					_ownOfficeContact = officeContact;
				}
			}

			return true;
		}

		/// <summary>
		/// The catch is needed because an exception escaping an async void method is rethrown on
		/// the thread pool, where it can end the process.
		/// </summary>
		private async void OnCleanUpTimerElapsed(object? sender)
		{
			try
			{
				await RemoveUnsubscribedContactsAsync();
			}
			catch (Exception ex)
			{
				_logger.Error(ex.Message);
			}
		}

		private async Task RemoveUnsubscribedContactsAsync()
		{
			// Works in two phases. Selection and index removal happen under the lock; the awaited
			// unsubscribe calls happen outside it, since a lock cannot span an await.
			List<UcOfficeContact> contactsToRemove = new List<UcOfficeContact>();
			DateTime now = DateTime.Now;
			lock (_lock)
			{
				// Only remove search result contacts.
				foreach (UcOfficeContact officeContact in _cachedContacts)
				{
					// The own contact and subscribed contacts are kept whatever their age.
					if (officeContact == _ownOfficeContact || officeContact.IsSubscribed)
						continue;

					// Strictly more than two minutes, e.g. a contact unsubscribed at 10:00:00 is
					// evicted on the first tick after 10:02:00.
					if ((now - officeContact.UnSubscriptionTimestamp).TotalMinutes > 2)
					{
						contactsToRemove.Add(officeContact);
					}
				}

				foreach (UcOfficeContact contactToRemove in contactsToRemove)
				{
					// cache data is already locked.
					_logger.Trace("Remove timed out search result from cache: " + contactToRemove.Name);
					_cachedContacts.Remove(contactToRemove);

					if (!string.IsNullOrEmpty(contactToRemove.Id))
					{
						_cachedContactsById.Remove(contactToRemove.Id);
					}

					if (!string.IsNullOrEmpty(contactToRemove.Uri))
					{
						_cachedContactsBySipUri.Remove(contactToRemove.Uri);
					}

					if (!string.IsNullOrEmpty(contactToRemove.Email))
					{
						_cachedContactsByEmail.Remove(contactToRemove.Email);
					}

					if (!string.IsNullOrEmpty(contactToRemove.JabberId))
					{
						_cachedContactsByJabberId.Remove(contactToRemove.JabberId);
					}
				}
			}

			// Unsubscribes run one at a time; an exception stops the rest, though their cache
			// entries are already gone.
			foreach (UcOfficeContact contactToRemove in contactsToRemove)
			{
				// and unsubscribe it form office
				await _ucOfficeIntegration.UnsubscribeOfficeUserAsync(contactToRemove.Id);
			}
		}

		private async Task RefreshSearchRequestsAsync()
		{
			// Iterates a copy taken under the lock, since the list may change during the awaits.
			List<UcOfficeContact> contacts;
			lock (_lock)
			{
				contacts = new List<UcOfficeContact>(_cachedContacts);
			}

			foreach (UcOfficeContact officeContact in contacts)
			{
				// Contacts are refreshed one at a time, each awaiting its unsubscribe and
				// resubscribe.
				await RefreshContactSearchResultAsync(officeContact);
			}
		}

		private void SendSearchProviderStateChanged(SearchProviderStatusType statusType)
		{
			// With no handlers attached, no event data is created.
			if (OnSearchProviderStateChanged == null)
			{
				return;
			}

			try
			{
				UcOfficeSearchProviderStateChangedEventData eventData = new UcOfficeSearchProviderStateChangedEventData(statusType);

				// Each handler is invoked separately, so an exception from one does not stop the
				// remaining ones.
				foreach (Delegate @delegate in OnSearchProviderStateChanged.GetInvocationList())
				{
					if (@delegate is _IContactManagerEvents_OnSearchProviderStateChangedEventHandler handler)
					{
						try
						{
							handler(this, eventData);
						}
						catch (Exception)
						{
							// ignored
						}
					}
				}
			}
			catch (Exception)
			{
				// ignored
			}
		}
		#endregion
	}
}
