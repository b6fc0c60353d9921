/*
 * Adapts an IUcOfficeUser record into a COM-visible Office UC Contact. The constructor and Update
 * store the current user. A refresh also rebuilds the instant-messaging address list and the phone
 * endpoints, and stamps UnSubscriptionTimestamp. Each Update then raises
 * OnContactInformationChanged. Callers read data through GetContactInformation or
 * BatchGetContactInformation, which map each ContactInformationType to a value from the stored
 * user, to a fixed value, or to null. A separate subscription counter, changed atomically, tracks
 * how many subscribers are interested in this contact.
 */
using Microsoft.Office.Uc;
using NLog;
using SolvaRia.IMProvider.Dictionaries;
using SolvaRia.IMProvider.EventData;
using SolvaRia.IMProvider.Interfaces;
using SolvaRia.IMProvider.Models;
using SolvaRia.Utils.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace SolvaRia.IMProvider
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(_IContactEvents))]
    public class UcOfficeContact : Contact
    {
        private readonly UcOfficeIntegration _ucOfficeIntegration;
        private readonly Logger _logger;
        private readonly List<UcOfficeContactEndpoint> _contactEndpoints;
        /// <summary>
        /// The same event-data instance is passed to every OnContactInformationChanged handler on
        /// every raise.
        /// </summary>
        private readonly UcContactInformationChangedEventData _changedData;
        private IUcOfficeUser _ucOfficeUser;
        /// <summary>
        /// Written only by a refreshing Update, as a one-entry list holding the user's JabberId.
        /// </summary>
        private List<string> _instantMessagingAddresses;
        /// <summary>
        /// Active subscription count. It is changed only through Interlocked operations, so
        /// concurrent AddSubscription and RemoveSubscription calls don't lose updates. IsSubscribed
        /// treats any value above zero as subscribed.
        /// </summary>
        private int _subscriptionCounter;

        public event _IContactEvents_OnContactInformationChangedEventHandler OnContactInformationChanged;
        public event _IContactEvents_OnSettingChangedEventHandler OnSettingChanged;
        public event _IContactEvents_OnUriChangedEventHandler OnUriChanged;

        public ContactSettingDictionary Settings { get; } = new UcOfficeContactSettingDictionary();

        public ContactManager ContactManager => null;

        public GroupCollection CustomGroups => null;

        public UnifiedCommunicationType UnifiedCommunicationType => UnifiedCommunicationType.ucUnifiedCommunicationEnabled;

        public string Id => _ucOfficeUser?.Id;

        public string Email => _ucOfficeUser?.Email;

        public string JabberId => _ucOfficeUser?.JabberId;

        public string Name => _ucOfficeUser?.Name;

        /// <summary>
        /// Example: JabberId "x" gives "sip:x". A null or empty JabberId, including when no user is
        /// stored, gives an empty string rather than null.
        /// </summary>
        public string Uri => string.IsNullOrEmpty(JabberId) ? string.Empty : "sip:" + JabberId;

        internal bool IsSubscribed => _subscriptionCounter > 0;

        /// <summary>
        /// Returns the first non-empty number in this order: internal, phone, phone2, mobile, home.
        /// For example, with empty internal, phone and phone2 and a set mobile, it returns the
        /// mobile number. This order differs from the endpoint order built by SetContactEndpoints.
        /// </summary>
        internal string PrimaryPhoneNumber
        {
            get
            {
                if (_ucOfficeUser == null)
                    return string.Empty;

                if (!string.IsNullOrEmpty(_ucOfficeUser.InternalPhone))
                    return _ucOfficeUser.InternalPhone;

                if (!string.IsNullOrEmpty(_ucOfficeUser.Phone))
                    return _ucOfficeUser.Phone;

                if (!string.IsNullOrEmpty(_ucOfficeUser.Phone2))
                    return _ucOfficeUser.Phone2;

                if (!string.IsNullOrEmpty(_ucOfficeUser.MobilePhone))
                    return _ucOfficeUser.MobilePhone;

                if (!string.IsNullOrEmpty(_ucOfficeUser.HomePhone))
                    return _ucOfficeUser.HomePhone;

                return string.Empty;
            }
        }

        /// <summary>
        /// Local time, set by every refreshing Update and by every successful decrement in
        /// RemoveSubscription.
        /// </summary>
        internal DateTime UnSubscriptionTimestamp { get; private set; }

        /// <summary>
        /// The fields are created before Update because the refresh fills _contactEndpoints. No
        /// handler can be attached yet, so the event raised here reaches no one. ucOfficeUser must
        /// be non-null, since the refresh reads its members directly.
        /// </summary>
        internal UcOfficeContact(IUcOfficeUser ucOfficeUser, UcOfficeIntegration ucOfficeIntegration)
        {
            _logger = NLogConfigurator.GetLogger4CurrentClass();
            _ucOfficeIntegration = ucOfficeIntegration;
            _contactEndpoints = new List<UcOfficeContactEndpoint>();
            _changedData = new UcContactInformationChangedEventData();
            Update(ucOfficeUser, true);
        }

        /// <summary>
        /// Each requested type goes through GetContactInformation. A type whose lookup or AddValue
        /// call throws is left out of the result instead of failing the whole batch.
        /// </summary>
        public ContactInformationDictionary BatchGetContactInformation(ContactInformationType[] contactInformationTypes)
        {
            var contactInformationDictionary = new UcOfficeContactInformationDictionary();

            foreach (ContactInformationType contactInformationType in contactInformationTypes)
            {
                try
                {
                    dynamic contactInformationValue = GetContactInformation(contactInformationType);
                    contactInformationDictionary.AddValue(contactInformationType, contactInformationValue);
                }
                catch (Exception)
                { }
            }

            return contactInformationDictionary;
        }

        /// <summary>
        /// Any type not listed in the switch falls through to null.
        /// </summary>
        public object GetContactInformation(ContactInformationType contactInformationType)
        {
            switch (contactInformationType)
            {
                case ContactInformationType.ucPresenceAvailability:
                    return GetPresenceAvailability();
                case ContactInformationType.ucPresenceActivity:
                case ContactInformationType.ucPresenceActivityId:
                    return GetPresenceActivity();
                case ContactInformationType.ucPresenceDisplayName:
                    return GetPresenceDisplayName();
                case ContactInformationType.ucPresenceInstantMessageAddresses:
                case ContactInformationType.ucPresenceLegacyInstantMessageAddresses:
                    // Null when the list is empty. Otherwise the result is a new array copy. After
                    // construction the list always holds one entry, so this yields a one-element
                    // array.
                    return (_instantMessagingAddresses?.Count == 0) ? null : _instantMessagingAddresses?.ToArray<string>();
                case ContactInformationType.ucPresenceEmailAddresses:
                case ContactInformationType.ucPresencePrimaryEmailAddress:
                    return _ucOfficeUser?.Email;
                case ContactInformationType.ucPresencePhoto:
                    return GetPresencePhoto();
                case ContactInformationType.ucPresenceDefaultNoteType:
                    return DefaultNoteType.ucNoteTypeUnknown;
                case ContactInformationType.ucPresenceTimeZoneBias:
                case ContactInformationType.ucPresenceSourceNetwork:
                case ContactInformationType.ucPresenceCurrentCalendarState:
                case ContactInformationType.ucPresenceCurrentLegacyCalendarState:
                    return 0;
                case ContactInformationType.ucPresenceContactEndpoints:
                    // ToArray returns a new array, so a later refresh that clears and refills the
                    // list doesn't change what an earlier caller received.
                    return _contactEndpoints.ToArray();
                case ContactInformationType.ucPresenceNextCalendarState:
                case ContactInformationType.ucPresenceNextLegacyCalendarState:
                    return 6;
                case ContactInformationType.ucPresenceCapabilities:
                    return GetPresenceCapabilities();
                case ContactInformationType.ucPresenceContactType:
                    return ContactType.ucContactPresentityPerson;
                case ContactInformationType.ucPresenceWorkPhoneNumber:
                    return _ucOfficeUser?.InternalPhone;
                case ContactInformationType.ucPresenceHomePhoneNumber:
                    return _ucOfficeUser?.HomePhone;
                case ContactInformationType.ucPresenceCellPhoneNumber:
                    return _ucOfficeUser?.MobilePhone;
                case ContactInformationType.ucPresenceOtherPhoneNumber:
                    return _ucOfficeUser?.Phone;
                case ContactInformationType.ucPresenceAttributionString:
                    return _ucOfficeUser?.ChatPresenceMessage;
            }

            return null;
        }

        /// <summary>
        /// Instant messaging follows a static flag on UcOfficeContactManager, and audio/video is
        /// always allowed. The switch matches exact values only, so any other value falls to false,
        /// including a combination of both flags.
        /// </summary>
        public bool CanStart(ModalityTypes modalityTypes) => modalityTypes switch
        {
            ModalityTypes.ucModalityInstantMessage => UcOfficeContactManager.IsInstantMessagingEnabled,
            ModalityTypes.ucModalityAudioVideo => true,
            _ => false,
        };

        public bool CanMoveToGroup(Group targetGroup, Group sourceGroup) => false;

        /// <summary>
        /// Without isRefresh, only the user reference is swapped. The IM addresses, endpoints and
        /// timestamp keep their values from the last refresh, while properties that read
        /// _ucOfficeUser change at once.
        /// </summary>
        internal void Update(IUcOfficeUser ucOfficeUser, bool isRefresh)
        {
            _ucOfficeUser = ucOfficeUser;

            if (isRefresh)
            {
                _instantMessagingAddresses = new List<string> { ucOfficeUser.JabberId };
                UnSubscriptionTimestamp = DateTime.Now;
                SetContactEndpoints(
                    ucOfficeUser.InternalPhone,
                    ucOfficeUser.MobilePhone,
                    ucOfficeUser.Phone,
                    ucOfficeUser.Phone2,
                    ucOfficeUser.HomePhone);
            }

            InvokeOnContactInformationChanged();
        }

        /// <summary>
        /// An atomic increment, so it is safe alongside the compare-and-exchange loop in
        /// RemoveSubscription.
        /// </summary>
        internal void AddSubscription() => Interlocked.Increment(ref _subscriptionCounter);

        /// <summary>
        /// The decrement is retried through compare-and-exchange, so concurrent callers never take
        /// the counter below zero.
        /// </summary>
        internal void RemoveSubscription()
        {
            // A fast exit when nothing is subscribed. The loop below checks again, because another
            // thread may reach zero between this check and the read.
            if (!IsSubscribed)
                return;

            int current, subscriptionCounter;
            do
            {
                current = Volatile.Read(ref _subscriptionCounter);
                if (current <= 0)
                    return;
                subscriptionCounter = current - 1;
            }
            while (Interlocked.CompareExchange(ref _subscriptionCounter, subscriptionCounter, current) != current);
            // Reached only after this call has actually decremented the counter.
            UnSubscriptionTimestamp = DateTime.Now;
            // Example: going from 1 to 0 logs the unsubscription, while going from 2 to 1 does
            // not.
            if (subscriptionCounter == 0)
                _logger.Trace("Unsubscribed: " + _ucOfficeUser?.Name);
        }

        /// <summary>
        /// Rebuilds the list from scratch, skipping null or empty numbers, in this order: internal,
        /// mobile, phone, phone2, home. Internal and phone both become WorkPhone endpoints, so the
        /// list can hold two work endpoints.
        /// </summary>
        private void SetContactEndpoints(
            string internalPhone,
            string mobilePhone,
            string phone,
            string phone2,
            string homePhone)
        {
            _contactEndpoints.Clear();

            if (!string.IsNullOrEmpty(internalPhone))
                _contactEndpoints.Add(new UcOfficeContactEndpoint(internalPhone, ContactEndpointType.ucContactEndpointTypeWorkPhone));

            if (!string.IsNullOrEmpty(mobilePhone))
                _contactEndpoints.Add(new UcOfficeContactEndpoint(mobilePhone, ContactEndpointType.ucContactEndpointTypeMobilePhone));

            if (!string.IsNullOrEmpty(phone))
                _contactEndpoints.Add(new UcOfficeContactEndpoint(phone, ContactEndpointType.ucContactEndpointTypeWorkPhone));

            if (!string.IsNullOrEmpty(phone2))
                _contactEndpoints.Add(new UcOfficeContactEndpoint(phone2, ContactEndpointType.ucContactEndpointTypeOtherPhone));

            if (!string.IsNullOrEmpty(homePhone))
                _contactEndpoints.Add(new UcOfficeContactEndpoint(homePhone, ContactEndpointType.ucContactEndpointTypeHomePhone));
        }

        /// <summary>
        /// Walks the invocation list by hand so that each handler runs in its own try. One throwing
        /// handler doesn't stop the later ones or reach the caller of Update.
        /// </summary>
        private void InvokeOnContactInformationChanged()
        {
            if (OnContactInformationChanged == null)
                return;

            try
            {
                foreach (Delegate cb in OnContactInformationChanged.GetInvocationList())
                {
                    try
                    {
                        // Entries that aren't the expected delegate type are skipped.
                        if (cb is not _IContactEvents_OnContactInformationChangedEventHandler invoker)
                            continue;

                        invoker.Invoke(this, _changedData);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// With no user stored, availability is None, and no trace is written.
        /// </summary>
        private ContactAvailability GetPresenceAvailability()
        {
            if (_ucOfficeUser == null)
                return ContactAvailability.ucAvailabilityNone;

            ContactAvailability availability = GetContactAvailability(_ucOfficeUser);
            _logger.Trace($"Availability: {_ucOfficeUser.Name} -> {availability}");
            return availability;
        }

        private string GetPresenceActivity()
        {
            if (_ucOfficeUser == null)
                return null;

            string presenceType = GetPresenceTypeToken(_ucOfficeUser);
            _logger.Trace("Presence: " + _ucOfficeUser.Name + " -> " + presenceType);
            return presenceType;
        }

        private string GetPresenceDisplayName()
        {
            if (_ucOfficeUser == null)
                return null;

            _logger.Trace(_ucOfficeUser.Name + " -> Display name");
            return _ucOfficeUser.Name;
        }

        private UcOfficeBitmap GetPresencePhoto()
            => null;

        /// <summary>
        /// Wraps the avatar object. If the UcOfficeBitmap constructor throws, the method returns
        /// null instead.
        /// </summary>
        private UcOfficeBitmap CreateOfficeBitmap(object avatar)
        {
            try
            {
                UcOfficeBitmap photo = new UcOfficeBitmap(avatar);
                _logger.Trace(_ucOfficeUser?.Name + " -> Avatar");
                return photo;
            }
            catch (Exception)
            {
            }

            return null;
        }

        private ContactCapabilities GetPresenceCapabilities()
        {
            // Instant messaging both ways; the sharing capabilities meant (application and data sharing as
            // attendee) are what the enum names rendering shared content.
            return ContactCapabilities.ucContactCanRenderAppShare |
                ContactCapabilities.ucContactCanCaptureInstantMessage |
                ContactCapabilities.ucContactCanRenderInstantMessage;
        }

        /// <summary>
        /// DoNotDisturb takes precedence over the telephony state. For example, DoNotDisturb true
        /// with telephony Available still gives DoNotDisturb. Any telephony value other than Busy
        /// or Available maps to Offline.
        /// </summary>
        private ContactAvailability GetContactAvailability(IUcOfficeUser ucOfficeUser)
        {
            if (ucOfficeUser.DoNotDisturb)
                return ContactAvailability.ucAvailabilityDoNotDisturb;

            return ucOfficeUser.TelephonyAvailability switch
            {
                TelephonyAvailability.Busy => ContactAvailability.ucAvailabilityBusy,
                TelephonyAvailability.Available => ContactAvailability.ucAvailabilityFree,
                _ => ContactAvailability.ucAvailabilityOffline,
            };
        }

        /// <summary>
        /// The activity token comes from chat availability, independently of the telephony-based
        /// availability above. A contact can therefore report availability Free while the activity
        /// reads Away. Any chat value other than the three listed gives "Offline".
        /// </summary>
        private string GetPresenceTypeToken(IUcOfficeUser ucOfficeUser)
        {
            return ucOfficeUser.ChatAvailability switch
            {
                ChatAvailability.Available => "Free",
                ChatAvailability.Away => "Away",
                ChatAvailability.DoNotDisturb => "DoNotDisturb",
                _ => "Offline",
            };
        }
    }
}
