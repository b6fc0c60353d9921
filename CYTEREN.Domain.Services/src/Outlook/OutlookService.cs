using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Kiota.Abstractions.Authentication;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Call.Phone.Models;
using CYTEREN.Domain.Services.Outlook.Models;
using CYTEREN.Domain.Services.System;
using CYTEREN.Domain.Services.System.Models;
using CYTEREN.Utils.Extensions;
using CYTEREN.Domain.Utils;
using DynamicData;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CYTEREN.Utils;
using File = System.IO.File;

namespace CYTEREN.Domain.Services.Outlook;

public sealed class OutlookService : IOutlookService, IDisposable {
	private const string XmlRoot = "PreferredContactFolder";

	// Fields to select when caching Contact objects from Graph.
	private static readonly string[] ContactCacheSelectFields = [
		"id",
		"displayName",
		"companyName",
		"mobilePhone",
		"businessPhones",
		"homePhones",
		"singleValueExtendedProperties"
	];

	// Fax numbers (0x3A24=Business Fax, 0x3A25=Home Fax, 0x3A26=Other Fax) are requested as extended properties.
	private static readonly string[] SingleValueExtendedPropertiesFaxFilter = [
		"singleValueExtendedProperties($filter=id eq 'String 0x3A24' or id eq 'String 0x3A25' or id eq 'String 0x3A26')"
	];

	private static readonly string[] ContactDetailsSelectFields = [
		"id",
		"displayName",
		"companyName",
		"givenName",
		"surname",
		"mobilePhone",
		"businessPhones",
		"homePhones",
		"singleValueExtendedProperties",
		"emailAddresses"
	];

	private readonly IOneHubSystemService _oneHubSystemService;
	private readonly IPhoneNumberConverterService _phoneNumberConverterService;
	private readonly ConcurrentDictionary<string, CachedContact> _cachedNumbersToContacts;
	private List<string> _preferredContactFolderIds;
	private readonly ReplaySubject<bool> _isConnectedChanged;
	private readonly ReplaySubject<bool> _isCachingFinishedChanged;
	private readonly SourceList<ContactFolderEx> _cachedContactFolders;
	private bool _disposed;

	// The default authority is the multi-tenant work/school endpoint; an issuer from the OAuth config overrides it.
	private const string DefaultAuthority = "https://login.microsoftonline.com/organizations/v2.0";
	private const string OidcScope = "openid offline_access user.read contacts.readwrite";

	private readonly NLog.Logger _logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass();
	private OidcClient? _oidcClient;
	private GraphServiceClient? _graphClient;

	private string? _accessToken;
	private DateTimeOffset _accessTokenExpiry = DateTimeOffset.MinValue;
	private string? _refreshToken;
	private readonly SemaphoreSlim _refreshLock = new(1, 1);
	private readonly string _cacheTokenDirectory = CommonUtils.GetSettingsPath();
	private const string CacheTokenFileName = "token";

	public IObservable<bool> IsConnectedChanged => _isConnectedChanged;

	public IObservable<bool> IsCachingFinishedChanged => _isCachingFinishedChanged;

	public string? ConnectedUsername { get; private set; }

	public bool IsConnected { get; private set; }

	public OutlookService(IOneHubSystemService? oneHubSystemService = null, IPhoneNumberConverterService? phoneNumberConverterService = null) {
		_oneHubSystemService = ValidateUtils.EnsureService(oneHubSystemService);
		_phoneNumberConverterService = ValidateUtils.EnsureService(phoneNumberConverterService);
		_cachedNumbersToContacts = new ConcurrentDictionary<string, CachedContact>();
		// A replay size of one lets late subscribers get the current state at once.
		_isConnectedChanged = new ReplaySubject<bool>(1);
		_isCachingFinishedChanged = new ReplaySubject<bool>(1);
		_cachedContactFolders = new SourceList<ContactFolderEx>();
		// Load contact folder preferences off the caller's thread.
		Task.Run(LoadPreferredContactFolders);
	}

	public IObservable<IChangeSet<ContactFolderEx>> CachedContactFolders() => _cachedContactFolders.Connect();

	/// <summary>
	/// Connects to Microsoft Entra using the OIDC Authorization Code flow with PKCE.
	///
	/// Client-ID and issuer are taken from the system's OAuth config (GetOAuthConfigAsync).
	/// A cached encrypted refresh token is tried silently first; only on failure the interactive login is started.
	/// </summary>
	public async Task<bool> TryConnectAsync() {
		if (IsConnected) {
			return true;
		}
		OneHubOAuthConfig config = await _oneHubSystemService.GetOAuthConfigAsync();
		// Matches both a null config and one with Disabled set.
		if (config is not { Disabled: false }) {
			// No config received or OAuth is disabled — no Entra sign-in.
			return false;
		}
		string? clientId = config.ClientId;
		if (string.IsNullOrEmpty(clientId)) {
			return false;
		}
		string? authority = Locate(string.IsNullOrEmpty(config.Issuer) ? DefaultAuthority : config.Issuer, "MicrosoftLoginServer");
		HashSet<int> excludedPorts = await SolvaRia.Utils.Utils.TcpLink.GetExcludedPortsAsync("tcp");
		// Port from the dynamic range 49152–65535, skipping ports the system excludes, so the
		// loopback listener can bind.
		int port = await SolvaRia.Utils.Utils.TcpLink.FindFreeTcpPortAsync(49152, 65535, excludedPorts);
		string redirectUri = $"http://localhost:{port}";
		_oidcClient = new OidcClient(new OidcClientOptions {
			Authority = authority,
			ClientId = clientId,
			Scope = OidcScope,
			// Loopback redirect for the local callback listener.
			RedirectUri = redirectUri,
			Browser = new OutlookBrowser(port),
			LoadProfile = false,
			RefreshDiscoveryDocumentForLogin = false,
			Policy = new Policy {
				Discovery = new DiscoveryPolicy {
					// Skip issuer validation — Entra issuer URLs contain placeholders that don't match fixed tenant IDs.
					ValidateIssuerName = false,
					ValidateEndpoints = false
				}
			}
		});
		// Try silent refresh using the encrypted cached refresh token.
		(string Refresh, string Username)? stored = LoadStoredToken();
		if (stored is { } savedToken) {
			RefreshTokenResult refresh = await _oidcClient.RefreshTokenAsync(savedToken.Refresh);
			if (!refresh.IsError) {
				// Keep the stored refresh token when the server does not rotate it, and reuse the
				// stored username so no /me call is needed on a silent sign-in.
				return await ApplyTokensAndConnectAsync(refresh.AccessToken, refresh.AccessTokenExpiration, refresh.RefreshToken ?? savedToken.Refresh, savedToken.Username);
			}
			_logger.Warn($"Silent token refresh failed ({refresh.Error}), falling back to interactive login");
			// A refresh token that fails once is dropped so the next start does not retry it
			// before the browser login.
			DeleteToken();
		}
		// Interactive login: opens the system browser, waits for the loopback callback with the auth code.
		LoginResult loginResult = await _oidcClient.LoginAsync();
		if (loginResult.IsError) {
			_logger.Error($"Entra login failed: {loginResult.Error}");
			return false;
		}
		return await ApplyTokensAndConnectAsync(loginResult.AccessToken, loginResult.AccessTokenExpiration, loginResult.RefreshToken);
	}

	/// <summary>
	/// Sets up GraphServiceClient with a delegated token provider, fetches username from Graph,
	/// saves the refresh token encrypted, updates connected state and triggers contact caching.
	/// </summary>
	private async Task<bool> ApplyTokensAndConnectAsync(string accessToken, DateTimeOffset expiry, string? refreshToken, string? knownUsername = null) {
		_accessToken = accessToken;
		_accessTokenExpiry = expiry;
		_refreshToken = refreshToken;
		// The provider calls GetAccessTokenAsync on every Graph request, so tokens refreshed later
		// are picked up without rebuilding the client.
		_graphClient = new GraphServiceClient(new GraphAuthenticationProvider(GetAccessTokenAsync));
		_graphClient.RequestAdapter.BaseUrl = Locate(_graphClient.RequestAdapter.BaseUrl!, "MicrosoftGraphServer");
		// Use the known username when available — avoids an extra /me Graph round-trip.
		string? username = knownUsername ?? await FetchUsernameFromGraphAsync();
		ConnectedUsername = username;
		if (refreshToken != null) {
			// Written only when a refresh token exists; an unknown username is stored as empty
			// text, which LoadStoredToken reads back as an empty username.
			SaveStoredToken(refreshToken, username ?? string.Empty);
		}
		// Connected state is set before caching, because CacheContactsAsync returns at once while
		// IsConnected is false.
		SetIsConnected(true);
		await CacheContactsAsync();
		return true;
	}

	/// <summary>Fetches the connected user's display identity (email / UPN / display name) from Microsoft Graph /me.</summary>
	private async Task<string?> FetchUsernameFromGraphAsync() {
		if (_graphClient is null) {
			return null;
		}
		try {
			Microsoft.Graph.Models.User? me = await _graphClient.Me.GetAsync(requestConfiguration => {
				requestConfiguration.QueryParameters.Select = ["mail", "userPrincipalName", "displayName"];
			});
			return me?.Mail ?? me?.UserPrincipalName ?? me?.DisplayName;
		} catch (Exception ex) {
			_logger.Warn("Could not retrieve user profile from Graph: " + ex.Message);
			return null;
		}
	}

	public Task<bool> TryDisconnectAsync() {
		if (!IsConnected) {
			return Task.FromResult(false);
		}
		DeleteToken();
		_oidcClient = null;
		_accessToken = null;
		_refreshToken = null;
		// Cached contacts and folders are cleared so a later account sees none of this account's
		// data.
		_cachedNumbersToContacts.Clear();
		_cachedContactFolders.Clear();
		_graphClient?.Dispose();
		_graphClient = null;
		ConnectedUsername = null;
		SetIsConnected(false);
		return Task.FromResult(true);
	}

	public async Task CacheContactsAsync() {
		if (!IsConnected) {
			return;
		}
		if (_graphClient is null) {
			return;
		}
		try {
			// The map is cleared before any fetch, so lookups miss until the new contacts are in;
			// a failed fetch leaves it empty.
			_cachedNumbersToContacts.Clear();
			// Folders are loaded first so the IsPreferred flags are current when the sub-folder
			// loop below reads them.
			await CacheContactFoldersAsync();
			// Root contacts.
			List<Microsoft.Graph.Models.Contact> contacts = [];
			ContactCollectionResponse? response = await _graphClient.Me.Contacts.GetAsync(request => {
				request.QueryParameters.Select = ContactCacheSelectFields;
				request.QueryParameters.Expand = SingleValueExtendedPropertiesFaxFilter;
			});
			if (response?.Value is not null) {
				contacts.AddRange(response.Value);
			}
			// Preferred sub-folders — all their contacts go to the cache.
			foreach (ContactFolderEx folder in _cachedContactFolders.Items.Where(f => f.IsPreferred)) {
				ContactCollectionResponse? folderResponse = await _graphClient.Me.ContactFolders[folder.Id].Contacts.GetAsync(request => {
					request.QueryParameters.Select = ContactCacheSelectFields;
					request.QueryParameters.Expand = SingleValueExtendedPropertiesFaxFilter;
				});
				if (folderResponse?.Value is not null) {
					contacts.AddRange(folderResponse.Value);
				}
			}
			// With no contacts at all, IsCachingFinishedChanged is not raised.
			if (contacts.Count == 0) {
				return;
			}
			foreach (Microsoft.Graph.Models.Contact contact in contacts) {
				List<string> phoneNumbers = [];
				if (contact.BusinessPhones is not null) {
					phoneNumbers.AddRange(contact.BusinessPhones);
				}
				if (contact.HomePhones is not null) {
					phoneNumbers.AddRange(contact.HomePhones);
				}
				if (!string.IsNullOrEmpty(contact.MobilePhone)) {
					phoneNumbers.Add(contact.MobilePhone);
				}
				// Fax numbers (Business 0x3A24, Home 0x3A25, Other 0x3A26) are not standard Graph properties — read from the extended properties.
				List<string>? faxPhoneNumbers = contact.SingleValueExtendedProperties?
					.Select(p => p.Value)
					.WhereNotNull()
					.Where(v => !string.IsNullOrWhiteSpace(v))
					.Distinct()
					.ToList();
				if (faxPhoneNumbers is not null) {
					phoneNumbers.AddRange(faxPhoneNumbers);
				}
				if (phoneNumbers.Count == 0) {
					continue;
				}
				string displayName = CommonUtils.MakeDisplayName(contact.DisplayName, contact.CompanyName);
				// A contact without an id is cached under an empty id; name lookups still work,
				// but number search then asks Graph for that empty id.
				CachedContact cachedContact = new(contact.Id ?? string.Empty, displayName);
				phoneNumbers.ForEach(number => {
					string cleanNumber = _phoneNumberConverterService.NormalizeNumber(number, PhoneNumberSource.IsUciCallList);
					// TryAdd keeps the first contact seen for a number: root contacts win over
					// sub-folder contacts, and earlier folders over later ones.
					_ = _cachedNumbersToContacts.TryAdd(cleanNumber, cachedContact);
				});
			}
			_isCachingFinishedChanged.OnNext(true);
		} catch (Exception ex) {
			_logger.Error(ex);
		}
	}

	public async Task<List<Microsoft.Graph.Models.Contact>> SearchContactsAsync(string searchTerm, CancellationToken cancellationToken) {
		List<Microsoft.Graph.Models.Contact> contacts = [];
		if (!IsConnected || _graphClient is null || string.IsNullOrEmpty(searchTerm)) {
			return contacts;
		}
		// First try phone number search
		contacts.AddRange(await SearchContactsByNumberAsync(searchTerm, cancellationToken));
		// Single quotes are doubled so the term stays an OData string literal.
		string escapedSearchTerm = searchTerm.Replace("'", "''");
		try {
			ContactCollectionResponse? response = await _graphClient.Me.Contacts.GetAsync(request => {
				request.QueryParameters.Filter = $"contains(displayName, '{escapedSearchTerm}') Or contains(companyName, '{escapedSearchTerm}')";
				request.QueryParameters.Select = ContactDetailsSelectFields;
				request.QueryParameters.Expand = SingleValueExtendedPropertiesFaxFilter; // Fax properties only.
			}, cancellationToken);
			if (response?.Value is not null) {
				contacts.AddRange(response.Value);
			}
			// Also search contacts in preferred folders
			foreach (ContactFolderEx folder in _cachedContactFolders.Items.Where(f => f.IsPreferred)) {
				ContactCollectionResponse? folderResponse = await _graphClient.Me.ContactFolders[folder.Id].Contacts.GetAsync(request => {
					request.QueryParameters.Filter = $"contains(displayName, '{escapedSearchTerm}') Or contains(companyName, '{escapedSearchTerm}')";
					request.QueryParameters.Select = ContactDetailsSelectFields;
					request.QueryParameters.Expand = SingleValueExtendedPropertiesFaxFilter;
				}, cancellationToken);
				if (folderResponse?.Value is not null) {
					contacts.AddRange(folderResponse.Value);
				}
			}
		} catch (OperationCanceledException) {
			// User re-typed / cleared the search box — normal control flow, not an error.
			throw;
		} catch (Exception ex) {
			_logger.Error(ex);
		}
		return contacts;
	}

	private async Task<List<Microsoft.Graph.Models.Contact>> SearchContactsByNumberAsync(string searchTerm, CancellationToken cancellationToken) {
		List<Microsoft.Graph.Models.Contact> contacts = [];
		if (!IsConnected || _graphClient is null || string.IsNullOrEmpty(searchTerm)) {
			return contacts;
		}
		try {
			// Check if search term looks like a phone number (contains digits, +, -, parentheses, etc.)
			if (!Regex.IsMatch(searchTerm, @"\d{2,}")) {
				return contacts; // Not enough digits for a phone number search
			}
			// Normalize phone number by removing non-digit characters (except +)
			if (Regex.IsMatch(searchTerm, @"^\+|[()]") || searchTerm.StartsWith(_phoneNumberConverterService.InternationalCallPrefix) || searchTerm.StartsWith(_phoneNumberConverterService.LongDistanceCallPrefix)) {
				searchTerm = _phoneNumberConverterService.NormalizeNumber(searchTerm, PhoneNumberSource.IsUciCallList);
			} else {
				searchTerm = Regex.Replace(searchTerm, @"\D+", "");
			}
			// Resolve the search term to contacts locally from the cached numbers.
			List<string> matchingNumbers = _cachedNumbersToContacts.Keys.Where(n => n.Contains(searchTerm, StringComparison.OrdinalIgnoreCase)).ToList();
			// Each match costs one Graph request, and contacts in sub-folders are still fetched
			// through /me/contacts by id.
			foreach (string matchingNumber in matchingNumbers) {
				if (!_cachedNumbersToContacts.TryGetValue(matchingNumber, out CachedContact? cachedContact)) {
					continue;
				}
				// A contact reached through several matching numbers is fetched and added once per
				// number.
				Microsoft.Graph.Models.Contact? contact = await _graphClient.Me.Contacts[cachedContact.ContactId].GetAsync(request => {
					request.QueryParameters.Select = ContactDetailsSelectFields;
					request.QueryParameters.Expand = SingleValueExtendedPropertiesFaxFilter;
				}, cancellationToken);
				if (contact is not null) {
					contacts.Add(contact);
				}
			}
		} catch (OperationCanceledException) {
			// Phone-number half of the merged search - same user-typed cancellation.
			throw;
		} catch (Exception ex) {
			_logger.Error(ex);
		}
		return contacts;
	}

	/// <summary>
	/// Synchronous single-number lookup against the connected contact cache (normalized via
	/// PhoneNumberConverterService.NormalizeNumber). Returns the matching contact's display name,
	/// or null when not connected, the number is empty, or no cached contact matches.
	/// Does NOT fall back to Microsoft Graph.
	/// </summary>
	public string? ResolveNumberToName(string number) {
		if (!IsConnected || string.IsNullOrEmpty(number)) {
			return null;
		}
		string? displayName = null;
		try {
			string cleanNumber = _phoneNumberConverterService.NormalizeNumber(number, PhoneNumberSource.IsUciCallList);
			if (_cachedNumbersToContacts.TryGetValue(cleanNumber, out CachedContact? cachedContact)) {
				displayName = cachedContact.DisplayName;
			}
		} catch (Exception ex) {
			_logger.Error(ex);
		}
		return displayName;
	}

	/// <summary>
	/// Stores the user's preferred contact folder ids, marks the cached contact folders accordingly and persists the ids.
	/// </summary>
	public void UpdatePreferredContactFolders(List<string> preferredContactFolderIds) {
		// Assumes LoadPreferredContactFolders, started from the constructor, has already set the
		// list.
		_preferredContactFolderIds.Clear();
		_preferredContactFolderIds.AddRange(preferredContactFolderIds);
		// Re-marks the folders already cached; the contact cache is not rebuilt here.
		UpdatePreferredContactFolders(_cachedContactFolders.Items.ToList());
		SavePreferredContactFolders(preferredContactFolderIds);
	}

	/// <summary>
	/// The settings MicrosoftLoginServer and MicrosoftGraphServer (environment variables, e.g. http://127.0.0.1:9093
	/// for stand-ins on this machine) take the place of the scheme, host and port of the sign-in authority and of the
	/// Graph address; without them the addresses stay.
	/// </summary>
	private static string Locate(string address, string setting) {
		string? server = Environment.GetEnvironmentVariable(setting);
		return string.IsNullOrEmpty(server) ? address : new Uri(new Uri(server), new Uri(address).PathAndQuery).ToString();
	}

	#region OIDC / PKCE token management

	/// <summary>
	/// Returns a valid bearer token, silently exchanging the refresh token for a fresh access_token when expired — no browser interaction.
	/// </summary>
	private async Task<string?> GetAccessTokenAsync(CancellationToken cancellationToken = default) {
		// Without an OIDC client or refresh token no refresh is possible, so whatever access token
		// is held (possibly null) is returned as is.
		if (_oidcClient is null || _refreshToken is null) {
			return _accessToken;
		}
		// Return the cached token if it is still valid for at least 2 more minutes.
		if (_accessTokenExpiry > DateTimeOffset.UtcNow.AddMinutes(2)) {
			return _accessToken;
		}
		// Synchronize token refresh — prevent competing simultaneous refresh requests.
		await _refreshLock.WaitAsync(cancellationToken);
		try {
			if (_accessTokenExpiry > DateTimeOffset.UtcNow.AddMinutes(2)) {
				// Second expiry check under the lock: a caller that waited while another refreshed
				// returns the new token instead of spending the refresh token again.
				return _accessToken;
			}
			RefreshTokenResult result = await _oidcClient.RefreshTokenAsync(_refreshToken, cancellationToken: cancellationToken);
			if (result.IsError) {
				_logger.Warn($"Background token refresh failed: {result.Error}");
				// On refresh failure the old token is still returned; Graph then rejects it, and
				// the caller sees that as a request error rather than a missing token.
				return _accessToken; // Return stale token.
			}
			_accessToken = result.AccessToken;
			_accessTokenExpiry = result.AccessTokenExpiration;
			// The refresh_token may be rotated — always replace with the latest one.
			_refreshToken = result.RefreshToken ?? _refreshToken;
			// Re-persist in case the refresh token was rotated.
			if (_refreshToken != null) {
				SaveStoredToken(_refreshToken, ConnectedUsername ?? string.Empty);
			}
			return _accessToken;
		} finally {
			_refreshLock.Release();
		}
	}
	#endregion

	#region OIDC token cache

	// The encrypted value is a single string "refreshToken|username" written to a file in the settings directory.
	// Only the refresh token is persisted; the access_token is always retrieved silently.

	/// <summary>Returns (refreshToken, username) from the cached file, or null if not yet connected.</summary>
	private (string Refresh, string Username)? LoadStoredToken() {
		try {
			string path = Path.Combine(_cacheTokenDirectory, CacheTokenFileName);
			if (!File.Exists(path)) {
				return null;
			}
			string protected_ = File.ReadAllText(path);
			string unprotected = PasswordEncryption.UnProtect(protected_);
			if (string.IsNullOrEmpty(unprotected)) {
				return null;
			}
			int separatorIndex = unprotected.IndexOf('|');
			// Splits at the first "|", so a username holding "|" comes back whole; a value with no
			// separator is taken as a bare refresh token.
			return separatorIndex < 0
				? (Refresh: unprotected, Username: string.Empty)
				: (Refresh: unprotected[..separatorIndex], Username: unprotected[(separatorIndex + 1)..]);
		} catch {
			return null;
		}
	}

	/// <summary>Encrypts "refreshToken|username" and writes it to the cached file.</summary>
	private void SaveStoredToken(string refreshToken, string username) {
		try {
			string path = Path.Combine(_cacheTokenDirectory, CacheTokenFileName);
			string unprotected = refreshToken + "|" + username;
			string protected_ = PasswordEncryption.Protect(unprotected);
			File.WriteAllText(path, protected_);
		} catch (Exception ex) {
			_logger.Error(ex);
		}
	}

	/// <summary>Removes the cached token file.</summary>
	private void DeleteToken() {
		string path = Path.Combine(_cacheTokenDirectory, CacheTokenFileName);
		if (File.Exists(path)) {
			File.Delete(path);
		}
	}
	#endregion

	#region PreferredContactFolders

	/// <summary>
	/// Retrieves available contact folders from the connected Entra ID account.
	/// </summary>
	private async Task CacheContactFoldersAsync() {
		if (_graphClient is null) {
			return;
		}
		try {
			ContactFolderCollectionResponse? response = await _graphClient.Me.ContactFolders.GetAsync(request => {
				request.QueryParameters.Expand = ["childFolders"];
			});
			if (response?.Value is { } folders) {
				List<ContactFolderEx> contactFolders = [];
				foreach (ContactFolder contactFolder in folders) {
					contactFolders.Add(new ContactFolderEx(contactFolder));
					if (contactFolder.ChildFolders is { Count: > 0 } childFolders) {
						// Only one level of child folders is expanded; each child carries its
						// parent's display name.
						contactFolders.AddRange(childFolders.Select(childFolder => new ContactFolderEx(childFolder, contactFolder.DisplayName)));
					}
				}
				_cachedContactFolders.Edit(list => {
					list.Clear();
					list.AddRange(contactFolders);
				});
				// The flags are set on the objects already in the SourceList, so subscribers see
				// them without a new change set.
				UpdatePreferredContactFolders(contactFolders);
			}
		} catch (OperationCanceledException) {
			throw;
		} catch (Exception ex) {
			_logger.Error(ex);
		}
	}

	private void UpdatePreferredContactFolders(List<ContactFolderEx> contactFolders) {
		if (contactFolders.Count == 0) {
			return;
		}
		// reset the list of preferred contact folders to not preferred
		contactFolders.ForEach(f => {
			f.SetIsPreferred(false);
		});
		if (_preferredContactFolderIds.Count == 0) {
			return;
		}
		foreach (ContactFolderEx contactFolder in contactFolders) {
			if (!string.IsNullOrEmpty(contactFolder.Id) && _preferredContactFolderIds.Contains(contactFolder.Id)) {
				contactFolder.SetIsPreferred(true);
			}
		}
	}

	private void SetIsConnected(bool isConnected) {
		// Repeated states are not republished, so subscribers only get real changes.
		if (isConnected == IsConnected) {
			return;
		}
		_logger.Debug($"Connected: {isConnected}");
		IsConnected = isConnected;
		_isConnectedChanged.OnNext(isConnected);
	}

	private void LoadPreferredContactFolders() {
		string loadFilePath = CommonUtils.GetCombinedSettingsPath("preferredcontactfolders.xml");
		_preferredContactFolderIds = XmlUtils.LoadXmlFile<List<string>>(loadFilePath, null, XmlRoot) ?? [];
	}

	private static void SavePreferredContactFolders(List<string> preferredContactFolderIds) {
		string saveFilePath = CommonUtils.GetCombinedSettingsPath("preferredcontactfolders.xml");
		XmlUtils.SaveXmlFile(saveFilePath, preferredContactFolderIds, XmlRoot);
	}
	#endregion

	#region IDisposable

	public void Dispose() {
		if (_disposed) {
			return;
		}
		_oidcClient = null;
		_accessToken = null;
		_refreshToken = null;
		_graphClient?.Dispose();
		_graphClient = null;
		// IsConnected and the subjects are left untouched.
		_refreshLock.Dispose();
		_disposed = true;
	}
	#endregion

	/// <summary>
	/// Authentication provider for Microsoft Graph: adds the bearer token supplied by the token delegate to each request.
	/// </summary>
	private sealed class GraphAuthenticationProvider(Func<CancellationToken, Task<string?>> getToken) : IAuthenticationProvider {
		private readonly Func<CancellationToken, Task<string?>> _getToken = getToken;

		public async Task AuthenticateRequestAsync(Microsoft.Kiota.Abstractions.RequestInformation request, Dictionary<string, object>? additionalAuthenticationContext = null, CancellationToken cancellationToken = default) {
			string? token = await _getToken(cancellationToken);
			// With no token the request goes out unauthenticated and Graph returns an
			// authorization error.
			if (!string.IsNullOrEmpty(token)) {
				request.Headers.Add("Authorization", "Bearer " + token);
			}
		}
	}
}
