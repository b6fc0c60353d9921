using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Office.Uc;
using NLog;
using SolvaRia.IMProvider.Interfaces;
using SolvaRia.IMProvider.Models;
using SolvaRia.Utils.Utils;

namespace SolvaRia.IMProvider
{
	/// <summary>
	/// Abstract COM entry point Office activates by ClassId; subclasses supply the server calls for
	/// users, chats and calls.
	/// </summary>
	[ComVisible(true)]
	[Guid(ClassId)]
	[ComSourceInterfaces(typeof(_IUCOfficeIntegrationEvents))]
	public abstract class UcOfficeIntegration : UCOfficeIntegration, IDisposable
	{
		public const string ClassId = "42ADB043-9002-4F88-9A22-6B069870C494";

		private readonly Logger _logger;

		private readonly UcLyncClient _lyncClient;
		private readonly UcOfficeAutomation _officeAutomation;

		#region code behind methods
		public abstract void PlaceCall(string phoneNumber);
		public abstract void ShowChatSession(string jabberId);
		public abstract Task CreateMultiUserChatSessionAsync(string subject, List<string> jabberIds);
		public abstract Task<IUcOfficeUser?> SubscribeOfficeUserAsync(SearchType searchType,
			string searchValue);

		public abstract Task UnsubscribeOfficeUserAsync(string id);
		#endregion
		#region Properties

		/// <summary>
		/// XMPP Login Identifier, in most cases the email address of the logged-on user.
		/// </summary>
		public string LoginId { get; set; }

		public string XmppDomain { get; set; }
		#endregion
		#region events
		/// <summary>
		/// Invoked when the Unified Communications (UC) Office plugin client instance is shutting down.
		/// </summary>
		public event _IUCOfficeIntegrationEvents_OnShuttingDownEventHandler? OnShuttingDown;

		#endregion

		#region contructor
		protected UcOfficeIntegration(string loginId, string xmppDomain)
		{
			_logger = NLogConfigurator.GetLogger4CurrentClass();

			LoginId = loginId;
			XmppDomain = xmppDomain;

			// The Lync client is created first because the automation object needs its contact
			// manager.
			_lyncClient = new UcLyncClient(this);

			_officeAutomation =
				new UcOfficeAutomation(this, (UcOfficeContactManager)_lyncClient.ContactManager);

		}
		#endregion

		#region overrides
		public OIFeature GetSupportedFeatures(string version)
		{
			// Office requires us to specify all supported interfaces and features at registration.
			// In order to support Groups, Contact Management and Conversations, we need to report
			// oiLyncClientFeature, oiSearchableAddressBookFeature and oiIMFeature. To support team mode
			// we need to report this as EndUserMyselfTeamMode. Once the session is started we can degrade
			// to a lower feature if the policy or server does not support IM
			return OIFeature.EndUserMyselfTeamMode | OIFeature.EndUserMyself | OIFeature.oiLyncClientFeature | OIFeature.oiSearchableAddressBookFeature | OIFeature.oiIMFeature;
		}

		public string GetAuthenticationInfo(string version)
		{
			// Return empty string for the following reasons:
			// 1. We will not be using Lync authentication protocol (NTLM/Kerberos),
			//    reason why we will return empty string to skip it.
			// 2. Skipping authentication will require UI compatibility in order to 
			//    update Presence controls status icons.

			const string supportedVersion = "15.0.0.0";
			_logger.Info("Office version: " + version);
			if (supportedVersion != version)
			{
				return string.Empty;
			}

			// Only support Lync protocol for UCWA
			return "<authenticationinfo>";
		}

		public object GetInterface(string version, OIInterface @interface)
		{
			switch (@interface)
			{
				case OIInterface.oiInterfaceILyncClient:
					return _lyncClient;
				case OIInterface.oiInterfaceIAutomation:
					return _officeAutomation;
				default:
					// Office receives an exception for any interface other than the Lync client
					// and automation.
					throw new NotImplementedException();
			}
		}

		public async Task UpdateConnectionStateAsync(bool isConnected, bool isInstantMessagingEnabled, string? loginId = null, string? xmppDomain = null)
		{
			// Empty or null values keep the current login and domain.
			if (!string.IsNullOrEmpty(loginId))
				LoginId = loginId;

			if (!string.IsNullOrEmpty(xmppDomain))
				XmppDomain = xmppDomain;

			// Static flag, so it applies to every contact manager in the process.
			UcOfficeContactManager.IsInstantMessagingEnabled = isInstantMessagingEnabled;
			await _lyncClient.UpdateConnectionStateAsync(isConnected);
		}

		public void UpdateUcOfficeContact(IUcOfficeUser ucOfficeUser)
		{
			_lyncClient.UpdateUcOfficeContact(ucOfficeUser);
		}

		#endregion

		#region Dispose

		public void Dispose()
		{
			_lyncClient.CleanUp();
		}
		#endregion
	}
}
