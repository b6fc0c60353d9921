/*
 * Serves Office's UC integration as a COM object, handling contact-card requests to place calls,
 * open chats, create group chats and look up users. A user lookup searches the user service,
 * subscribes that user's presence, fetches the chat id and caches the resulting UcOfficeUser by
 * id. Later presence changes rebuild a contact from that cached entry plus the new state and push
 * it to Office through UpdateUcOfficeContact. ShowChatSession opens nothing itself: it publishes
 * the jabber id on ShowRelatedChatChanged for observers to act on. The explicit interface members
 * only forward to the base class.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Microsoft.Office.Uc;
using NLog;
using SolvaRia.IMProvider;
using SolvaRia.IMProvider.Interfaces;
using SolvaRia.IMProvider.Models;
using SolvaRia.Utils.Utils;
using Splat;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Call.Phone.Models;
using CYTEREN.Domain.Services.Chat;
using CYTEREN.Domain.Services.ImProvider.Models;
using CYTEREN.Domain.Services.Presence;
using CYTEREN.Domain.Services.Presence.Models;
using CYTEREN.Domain.Services.User;
using CYTEREN.Domain.Services.User.Models;
using CYTEREN.Domain.Utils;
using CYTEREN.Domain.WCF;
using CYTEREN.Utils;
using Logger = NLog.Logger;

namespace CYTEREN.Domain.Services.ImProvider
{
    public class ImProviderService : UcOfficeIntegration, IImProviderService, IDisposable
    {
        private readonly Logger _logger;
        private readonly IPhoneService _phoneService;
        private readonly IChatService _chatService;
        private readonly IOneHubUserService _oneHubUserService;
        private readonly IOneHubPresenceService _oneHubPresenceService;
        private readonly IOneHubChatService _oneHubChatService;
        private readonly ISubject<string> _showRelatedChatChanged;
        // The users found for Office, by id: a presence change carries only the id and the states.
        private readonly ConcurrentDictionary<string, UcOfficeUser> _officeUsers = new();
        public IObservable<string> ShowRelatedChatChanged => _showRelatedChatChanged.AsObservable();

        public ImProviderService(string xmppDomain, string loginId, IPhoneService phoneService = null, IChatService chatService = null, IOneHubUserService oneHubUserService = null, IOneHubPresenceService oneHubPresenceService = null, IOneHubChatService oneHubChatService = null)
            : base(loginId, xmppDomain)
        {
            _logger = NLogConfigurator.GetLogger4CurrentClass();
            _phoneService = phoneService ?? Splat.Locator.Current.GetService<IPhoneService>();
            _chatService = chatService ?? Splat.Locator.Current.GetService<IChatService>();
            _oneHubUserService = oneHubUserService ?? Splat.Locator.Current.GetService<IOneHubUserService>();
            _oneHubPresenceService = oneHubPresenceService ?? Splat.Locator.Current.GetService<IOneHubPresenceService>();
            _oneHubChatService = oneHubChatService ?? Splat.Locator.Current.GetService<IOneHubChatService>();
            // A replay of one lets an observer that subscribes after a request still receive the
            // last requested chat id.
            _showRelatedChatChanged = new ReplaySubject<string>(1);

            // Registered as IUCOfficeIntegration under a fixed class id, after the services above
            // are assigned, so that calls routed through the COM object find them set.
            NativeUtils.RegisterComObject(this, new Guid("42ADB043-9002-4F88-9A22-6B069870C494"), typeof(IUCOfficeIntegration));

            // Receives presence changes for every user the presence service reports, not only
            // those looked up for Office.
            _oneHubPresenceService.UserPresenceStateChanged.Subscribe(OnPresenceStateChanged);
        }

        public override void PlaceCall(string phoneNumber)
        {
            Tracking.TrackMetrics(nameof(PlaceCall), "OutlookContactCard");
            // The task is not awaited, so this returns before the call is placed, and its outcome
            // is not seen here.
            Task.Run(async () => { await _phoneService.PlaceCallWithPhoneAsync(phoneNumber, string.Empty, PhoneNumberSource.IsFromAddressbook, ""); });
        }

        public override void ShowChatSession(string jabberId)
        {
            _showRelatedChatChanged.OnNext(jabberId);
        }

        public override async Task CreateMultiUserChatSessionAsync(string subject, List<string> jabberIds)
        {
            // The room is created with the subject, before invitations go out.
            var temporaryMultiUserChat = await _chatService.CreateTemporaryMultiUserChatAsync(subject);

            // Invitations run concurrently, and WhenAll waits for all of them. If one fails, its
            // exception propagates and the chat is not shown.
            await Task.WhenAll(jabberIds.Select(jabberId => temporaryMultiUserChat.InviteToMultiUserChatSessionAsync(jabberId)));
            await _chatService.ShowChatSessionAsync(temporaryMultiUserChat);
        }

        public override async Task<IUcOfficeUser> SubscribeOfficeUserAsync(SearchType searchType, string searchValue)
        {
            // The whole lookup runs on the thread pool, off the caller's thread.
            return await Task.Run(async () =>
            {
                // A jabber id is the user's chat id (see GetChatIdAsync below), so it is searched as one.
                var oneHubSearchType = searchType == SearchType.Email ? OneHubUserSearchType.Email : OneHubUserSearchType.ChatId;
                var users = await _oneHubUserService.SearchUsersAsync(searchValue, [oneHubSearchType]);
                // Only the first match is used, and no match returns null without subscribing to
                // anything.
                var user = users.FirstOrDefault();
                if (user == null)
                {
                    return null;
                }
                var presenceState = await _oneHubPresenceService.SubscribeUserPresenceStateAsync(user.Id);
                if (presenceState == null)
                {
                    // Without a presence state the user is neither returned nor cached.
                    return null;
                }
                var jabberId = await _oneHubChatService.GetChatIdAsync(user.Id);
                var officeUser = new UcOfficeUser()
                {
                    Id = user.Id,
                    JabberId = jabberId,
                    Name = user.Name,
                    Email = user.EmailAddress,
                    ChatPresenceMessage = presenceState.ChatStateMessage,
                    InternalPhone = user.InternalPhoneNumber?.ResolvedNumber,
                    MobilePhone = string.Empty,
                    Phone = string.Empty,
                    Phone2 = string.Empty,
                    HomePhone = string.Empty,
                    DoNotDisturb = presenceState.DoNotDisturb,
                    TelephonyAvailability = presenceState.TelephonyState.Convert(),
                    ChatAvailability = presenceState.ChatState.Convert(),
                };
                // The indexer overwrites any earlier entry for the same id, so later presence
                // updates use the latest lookup.
                _officeUsers[user.Id] = officeUser;
                return officeUser;
            });
        }

        public override async Task UnsubscribeOfficeUserAsync(string userId)
        {
            // A null or empty id is ignored without calling the presence service.
            if (string.IsNullOrEmpty(userId))
            {
                return;
            }
            try
            {
                await _oneHubPresenceService.UnsubscribeUserPresenceStatesAsync([userId]);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the caller's unsubscribe always completes.
                _logger.Error(ex);
            }
        }

        private void OnPresenceStateChanged(OneHubUserPresenceState presenceState)
        {
            // The presence state carries only the id and state fields: name, e-mail, jabber id and
            // internal phone stay those of the user found for Office, which the contact replaces.
            _officeUsers.TryGetValue(presenceState.Id, out var foundUser);
            var officeUser = new UcOfficeUser()
            {
                Id = presenceState.Id,
                JabberId = foundUser?.JabberId,
                Name = foundUser?.Name,
                Email = foundUser?.Email,
                InternalPhone = foundUser?.InternalPhone,
                ChatPresenceMessage = presenceState.ChatStateMessage,
                MobilePhone = string.Empty,
                Phone = string.Empty,
                Phone2 = string.Empty,
                HomePhone = string.Empty,
                DoNotDisturb = presenceState.DoNotDisturb,
                TelephonyAvailability = presenceState.TelephonyState.Convert(),
                ChatAvailability = presenceState.ChatState.Convert(),
            };
            // Office receives a complete replacement contact on each presence change, not a
            // partial update.
            UpdateUcOfficeContact(officeUser);
        }

        async Task IImProviderService.UpdateConnectionStateAsync(bool isConnected, bool isInstantMessagingEnabled, string loginId, string xmppDomain)
        {
            // Explicit interface members route to the base class, which does the actual work.
            await base.UpdateConnectionStateAsync(isConnected, isInstantMessagingEnabled, loginId, xmppDomain);
        }

        void IImProviderService.UpdateUcOfficeContact(IUcOfficeUser ucOfficeUser)
        {
            base.UpdateUcOfficeContact(ucOfficeUser);
        }
    }
}
