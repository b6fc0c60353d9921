/*
 * Declares the COM interop surface between managed code and the unified-communications type
 * library: callable interfaces, bit-flag and ordinal enums, dispatch-only event source interfaces,
 * their managed event interfaces and the matching handler delegates. The type-identifier
 * attributes give most types an identity taken from the type library, so the runtime treats them
 * as equivalent to same-identity declarations in other assemblies. Calls through IDispatch find
 * their method by DispId, so DispIds and enum values have to stay as declared for either side to
 * reach the right method or read the right bit. Each event interface pairs with a source interface
 * of the same stem, and each event's delegate repeats that source method's parameters.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
#pragma warning disable CS0108 // Member hides inherited member; missing new keyword
#pragma warning disable CS0169 // The field is never used
namespace Microsoft.Office.Uc;
/// <summary>
/// COM looks this interface up by its GUID, not its name. Changing the GUID would make a cast of a
/// returned COM object to ISelf2 fail.
/// </summary>
[ComImport]
[Guid("3C8D7146-35EA-4133-B2F6-C1FC2401A091")]
[TypeIdentifier()]
public interface ISelf2
{
	/// <summary>
	/// The sender identity crosses as a BSTR. The notification type may be a single
	/// NotificationTypes bit or an OR of several, e.g. Audio|Video = 3. The result comes back as a
	/// COM interface pointer of type AlertLevel.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.InternalCall)]
	[DispId(268435457)]
	[return: MarshalAs(UnmanagedType.Interface)]
	AlertLevel GetAlertLevelForNotification([MarshalAs(UnmanagedType.BStr), In] string _senderIdentity, [In] NotificationTypes _notificationTypes, [In] NotificationUrgencyType _notificationUrgency);
}
/// <summary>
/// There is no InterfaceType attribute, so the runtime treats the interface as dual. It can be
/// called through its vtable, in declaration order, or through IDispatch with the DispIds below.
/// </summary>
[ComImport]
[Guid("6A222195-F65E-467F-8F77-EB180BD85288")]
// No TypeIdentifier: Office reaches this interface by its GUID alone, and 004's ImProviderService derives from the
// class that implements it and names it, which an embedded interop type would not let another assembly do.
public interface IUCOfficeIntegration
{
	/// <summary>
	/// Capability is reported as OIFeature bits, one per supported feature. For example,
	/// oiFeaturePictures|oiFeatureQuickContacts is 0x2|0x40 = 0x42 (66).
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.InternalCall)]
	[DispId(1610743808)]
	OIFeature GetSupportedFeatures([MarshalAs(UnmanagedType.BStr), In] string _version);
	/// <summary>
	/// The returned managed string is marshalled back as a BSTR, and a null string crosses as a
	/// null BSTR.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.BStr)]
	[DispId(1610743809)]
	string GetAuthenticationInfo([MarshalAs(UnmanagedType.BStr), In] string _version);
	/// <summary>
	/// An OIInterface value picks the requested interface, and the result is marshalled as
	/// IDispatch, so any returned object must support IDispatch. For the vtable these DispIds run
	/// consecutively in declaration order, and reordering the three members would shift their slots
	/// even though the DispIds move with them.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.InternalCall)]
	[DispId(1610743810)]
	[return: MarshalAs(UnmanagedType.IDispatch)]
	object GetInterface([MarshalAs(UnmanagedType.BStr), In] string _version, [In] OIInterface _interface);
}
/// <summary>
/// Each capability has its own bit, so a set is an OR of members, e.g. Text|Audio|Video = 2+16+32 =
/// 50. Test a single capability with (value &amp; flag) != 0. There is no [Flags] attribute, so
/// ToString on 50 prints the number, not the names.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.LyncClientCapabilityTypes")]
public enum LyncClientCapabilityTypes
{
	ucCapabilityUserActivity = 1,
	ucCapabilityText = 2,
	ucCapabilityGifInk = 4,
	ucCapabilityIsfInk = 8,
	ucCapabilityAudio = 16,
	ucCapabilityVideo = 32,
	ucCapabilityCccp = 64,
	ucCapabilityCalendar = 128,
	ucCapabilityRemoteCallControl = 256,
	ucCapabilityBreakthrough = 512,
	ucCapabilityApplicationSharing = 1024
}
/// <summary>
/// ucModalityNone is 0, so a test (value &amp; ucModalityNone) != 0 is always false. Check for "no
/// modality" with equality instead.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.ModalityTypes")]
public enum ModalityTypes
{
	ucModalityNone = 0,
	ucModalityInstantMessage = 1,
	ucModalityAudioVideo = 2,
	ucModalityApplicationSharing = 4,
	ucModalityContentSharing = 8,
	/// <summary>
	/// This bit (0x10) is distinct from ucModalityApplicationSharing (4), so the two names test
	/// independently and one never implies the other.
	/// </summary>
	ucModalityAppSharing = 0x10,
	ucModalityContent = 0x20
}
/// <summary>
/// These values are single bits from 1 to 0x10 plus -1.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.NotificationTypes")]
public enum NotificationTypes
{
	ucNotificationTypeUnknown = 0,
	ucNotificationTypeAudio = 1,
	ucNotificationTypeVideo = 2,
	ucNotificationTypeInstantMessage = 4,
	ucNotificationTypeSharing = 8,
	ucNotificationTypeFileTransfer = 0x10,
	/// <summary>
	/// As a 32-bit int, -1 has every bit set, so (All &amp; flag) == flag holds for each listed
	/// type.
	/// </summary>
	ucNotificationTypeAll = -1
}
/// <summary>
/// These are ordered levels, not bits: 0x14, 0x32 and 0x50 are 20, 50 and 80. Comparisons such as
/// urgency &gt;= ucNotificationUrgencyNeutral rank them, but an OR gives a value matching none of
/// them, e.g. 0x14|0x32 = 0x36.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.NotificationUrgencyType")]
public enum NotificationUrgencyType
{
	ucNotificationUrgencyLow = 0x14,
	ucNotificationUrgencyNeutral = 0x32,
	ucNotificationUrgencyHigh = 0x50
}
/// <summary>
/// Members 1 through 0x800 fill twelve consecutive bits, and the rest continue upward to 0x10000.
/// That makes seventeen distinct bits, all well inside the int underlying type.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.OIFeature")]
public enum OIFeature
{
	oiFeatureFastSearch = 1,
	oiFeaturePictures = 2,
	oiFeatureNonBuddyPresence = 4,
	oiFeatureContactTagging = 8,
	oiFeatureSinglePartyFileTransfer = 0x10,
	oiFeatureMultipartyFileTransfer = 0x20,
	oiFeatureQuickContacts = 0x40,
	oiFeatureResolveContact = 0x80,
	oiFeatureAddPowerPointToConversation = 0x100,
	oiFeatureAddOneNoteToConversation = 0x200,
	oiFeatureFreeBusyIntegration = 0x400,
	oiFeaturePhoneNormalization = 0x800,
	// Used by UcOfficeIntegration; free bits chosen here, the type library's values are not in the first commit.
	oiLyncClientFeature = 0x1000,
	oiSearchableAddressBookFeature = 0x2000,
	oiIMFeature = 0x4000,
	EndUserMyself = 0x8000,
	/// <summary>
	/// EndUserMyselfTeamMode is bit 16 (0x10000) and EndUserMyself is bit 15 (0x8000). Setting one
	/// leaves a test for the other false.
	/// </summary>
	EndUserMyselfTeamMode = 0x10000
}
/// <summary>
/// These values are selectors, not disjoint flags. 257 is 0x100|1, so a bit test against
/// oiInterfaceILyncClientRaw (0x100) also matches 257. Compare with equality.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.OIInterface")]
public enum OIInterface
{
	oiInterfaceILyncClient = 1,
	oiInterfaceIAutomation = 2,
	oiInterfaceIInteropHelper = 3,
	oiInterfaceILyncClientRaw = 0x100,
	oiInterfaceIAutomationRaw = 257
}
/// <summary>
/// With three bits, every combination from 0 to 7 can be expressed, e.g. Managers|DirectReports =
/// 1|4 = 5.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.OrganizationStructureTypes")]
public enum OrganizationStructureTypes
{
	ucOrganizationInfoManagers = 1,
	ucOrganizationInfoPeers = 2,
	ucOrganizationInfoDirectReports = 4
}
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.PublishableContactInformationType")]
public enum PublishableContactInformationType
{
	ucPresenceUpdateAvailability = 0,
	ucPresenceUpdateActivityId = 1,
	ucPresenceUpdateCustomActivityId = 2,
	ucPresenceUpdateLocationName = 3,
	ucPresenceUpdatePersonalNote = 4,
	ucPresenceUpdateDisplayPhoto = 5,
	ucPresenceUpdatePhotoUrl = 6,
	/// <summary>
	/// Members 0 to 6 are consecutive, and this value, 7, is one past the last. It equals the item
	/// count, so it can serve as an exclusive loop bound or array length.
	/// </summary>
	ucPublishablePresenceItemTypeMax = 7
}
/// <summary>
/// Search fields are single bits from 1 to 0x100 and combine with OR, e.g. FirstName|LastName = 3.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.SearchFields")]
public enum SearchFields
{
	ucSearchFirstName = 1,
	ucSearchLastName = 2,
	ucSearchDisplayName = 4,
	ucSearchCompany = 8,
	ucSearchPrimaryEmailAddress = 0x10,
	ucSearchEmailAddresses = 0x20,
	ucSearchAlias = 0x40,
	ucSearchPhoneNumbers = 0x80,
	ucSearchPhoneExtention = 0x100,
	/// <summary>
	/// -1 sets every bit, so it includes each field above.
	/// </summary>
	ucSearchAllFields = -1
}
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.SearchOptions")]
public enum SearchOptions
{
	/// <summary>
	/// Zero means no option bits are set.
	/// </summary>
	ucSearchDefault = 0,
	ucSearchMatchWholeWord = 1,
	ucSearchContactsOnly = 2,
	ucSearchIncludeContactsWithoutSipOrTelUri = 4,
	/// <summary>
	/// Bit 28 lies far from the low option bits 0 to 2, so it combines with any of them, e.g.
	/// MatchWholeWord|AllowProgressiveCallback = 0x10000001.
	/// </summary>
	ucSearchAllowProgressiveCallback = 0x10000000
}
/// <summary>
/// Codes 0 to 4 describe sync progress or success, and codes from 1000 upward describe failures. A
/// test value &gt;= 1000 separates the failure cases.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.SearchProviderStatusType")]
public enum SearchProviderStatusType
{
	ucProviderStatusSyncNotStarted = 0,
	ucProviderStatusSyncInProgress = 1,
	ucProviderStatusSyncSucceeded = 2,
	ucProviderStatusSyncSucceededForInternalOnly = 3,
	ucProviderStatusSyncSucceededForExternalOnly = 4,
	ucProviderStatusOtherFailure = 1000,
	ucProviderStatusLocalDatabaseFailure = 1001,
	ucProviderStatusFileNotFound = 1002,
	ucProviderStatusFileCorrupted = 1003,
	ucProviderStatusCredentialsNotEntered = 1004,
	ucProviderStatusNotConfigured = 1005,
	ucProviderStatusInitializationFailed = 1006
}
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.SearchProviders")]
public enum SearchProviders
{
	ucSearchProviderDefault = 0,
	ucSearchProviderExchangeService = 1,
	ucSearchProviderGlobalAddressList = 2,
	ucSearchProviderWindowsAddressBook = 4,
	ucSearchProviderOtherContacts = 8,
	/// <summary>
	/// 5 equals ExchangeService|WindowsAddressBook (1|4). A bit test (value &amp; 5) != 0 therefore
	/// also matches either of those alone, so compare with equality when this member alone is
	/// meant.
	/// </summary>
	ucSearchProviderPersonalContacts = 5,
	/// <summary>
	/// 65535 is 0xFFFF and 65534 is 0xFFFE. They differ only in bit 0 and overlap every smaller
	/// provider value, so only equality tells them apart.
	/// </summary>
	ucSearchProviderExpert = 65535,
	ucSearchProviderLync = 65534
}
/// <summary>
/// These are sequential indexes 0 to 7, one per setting item, not combinable flags.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.SettingItemTypeInternal")]
public enum SettingItemTypeInternal
{
	ucPC2PCVideoEnabled = 0,
	ucAVConferencingEnable = 1,
	ucAudioSetting = 2,
	ucAllowedAppSharingLevel = 3,
	ucEnableAppSharing = 4,
	ucPhotoBase64 = 5,
	ucDefaultLCID = 6,
	ucCurrentLocation = 7
}
/// <summary>
/// Apart from ucNone (0) and ucAllFeatures (-1), the twenty-two members are single bits from 0x1 to
/// 0x200000 and combine with OR, e.g. ucAudio|ucVideo = 0xA00.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.SupportedFeatures")]
public enum SupportedFeatures
{
	ucNone = 0,
	ucDelegatorContexts = 1,
	ucInstantMessageGif = 2,
	ucInstantMessageInk = 4,
	ucInstantMessageRtf = 8,
	ucInstantMessageHtml = 0x10,
	ucPhonePairing = 0x20,
	ucApplicationSharing = 0x40,
	ucLegacyApplicationSharing = 0x80,
	ucApplicationInvite = 0x100,
	ucAudio = 0x200,
	ucFileTransfer = 0x400,
	ucVideo = 0x800,
	ucInstantMessage = 0x1000,
	ucBranchOfficeResiliency = 0x2000,
	ucRegistrarClustering = 0x4000,
	ucDhcpServerDiscovery = 0x8000,
	ucPinBasedBootstrapping = 0x10000,
	ucTrustModelPrompt = 0x20000,
	ucDataConferencing = 0x40000,
	ucRecording = 0x80000,
	ucCanShowLobby = 0x100000,
	ucProcessLogonEvents = 0x200000,
	ucAllFeatures = -1
}
/// <summary>
/// ucUnifiedCommunicationUnknown is 0, which is default(UnifiedCommunicationType), so an unassigned
/// field or array slot reads as unknown.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.UnifiedCommunicationType")]
public enum UnifiedCommunicationType
{
	ucUnifiedCommunicationUnknown = 0,
	ucUnifiedCommunicationEnabled = 1,
	ucUnifiedCommunicationNotEnabled = 2
}
/// <summary>Source interface <see cref="T:Microsoft.Office.Uc.ClientSettings" />.</summary>
[ComImport]
[Guid("569E04F2-D286-4903-9642-44D850310956")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface _IClientSettingsEvents
{
	/// <summary>
	/// The interface is dispatch-only, so the event source reaches this sink method by DispId 5150
	/// rather than by vtable position.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.InternalCall)]
	[DispId(5150)]
	void OnSettingChanged([MarshalAs(UnmanagedType.Interface), In] ClientSettings _eventSource, [MarshalAs(UnmanagedType.Interface), In] ClientSettingsChangedEventData _eventData);
}
/// <summary>
/// ComEventInterface links these managed events to the _IClientSettingsEvents source interface.
/// Adding a handler to OnSettingChanged subscribes to that source method on the COM object.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc._IClientSettingsEvents_Event")]
[ComEventInterface(typeof(_IClientSettingsEvents), typeof(_IClientSettingsEvents))]
[ComImport]
[Guid("9C437A9A-A371-43FD-BFDF-1C60A369E71B")] // generated here: the type library's own is not in the first commit
public interface _IClientSettingsEvents_Event
{
	/// <summary>
	/// Handlers use the delegate below, whose parameters mirror the source method of the same name.
	/// </summary>
	event _IClientSettingsEvents_OnSettingChangedEventHandler OnSettingChanged;
}
/// <summary>
/// The parameter types and MarshalAs settings repeat _IClientSettingsEvents.OnSettingChanged, so a
/// handler receives the same two interface pointers the source sent.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc._IClientSettingsEvents_OnSettingChangedEventHandler")]
public delegate void _IClientSettingsEvents_OnSettingChangedEventHandler([MarshalAs(UnmanagedType.Interface), In] ClientSettings _eventSource, [MarshalAs(UnmanagedType.Interface), In] ClientSettingsChangedEventData _eventData);
/// <summary>Source interface <see cref="T:Microsoft.Office.Uc.Contact" />.</summary>
[ComImport]
[Guid("B1C6ECC3-1EA7-495D-9337-02FE4FB723F0")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface _IContactEvents
{
	/// <summary>
	/// The three contact events use DispIds 400, 401 and 402. The source calls them by these ids,
	/// so each id must stay on its method.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.InternalCall)]
	[DispId(400)]
	void OnContactInformationChanged([MarshalAs(UnmanagedType.Interface), In] Contact _eventSource, [MarshalAs(UnmanagedType.Interface), In] ContactInformationChangedEventData _eventData);
	[MethodImplAttribute(MethodImplOptions.InternalCall)]
	[DispId(401)]
	void OnSettingChanged([MarshalAs(UnmanagedType.Interface), In] Contact _eventSource, [MarshalAs(UnmanagedType.Interface), In] ContactSettingChangedEventData _eventData);
	[MethodImplAttribute(MethodImplOptions.InternalCall)]
	[DispId(402)]
	void OnUriChanged([MarshalAs(UnmanagedType.Interface), In] Contact _eventSource, [MarshalAs(UnmanagedType.Interface), In] UriChangedEventData _eventData);
}
/// <summary>
/// Each event here pairs with the same-named method of _IContactEvents.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc._IContactEvents_Event")]
[ComEventInterface(typeof(_IContactEvents), typeof(_IContactEvents))]
[ComImport]
[Guid("14CD1338-0DED-4CE5-9B89-0E81B87DE47B")] // generated here: the type library's own is not in the first commit
public interface _IContactEvents_Event
{
	/// <summary>
	/// The handler receives the changed Contact and a data object describing the information
	/// change.
	/// </summary>
	event _IContactEvents_OnContactInformationChangedEventHandler OnContactInformationChanged;
	event _IContactEvents_OnSettingChangedEventHandler OnSettingChanged;
	event _IContactEvents_OnUriChangedEventHandler OnUriChanged;
}
/// <summary>
/// Its parameters match _IContactEvents.OnContactInformationChanged one for one.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc._IContactEvents_OnContactInformationChangedEventHandler")]
public delegate void _IContactEvents_OnContactInformationChangedEventHandler([MarshalAs(UnmanagedType.Interface), In] Contact _eventSource, [MarshalAs(UnmanagedType.Interface), In] ContactInformationChangedEventData _eventData);
/// <summary>
/// It shares its name stem with the client-settings handler but takes a Contact and
/// ContactSettingChangedEventData, so the two delegates are not interchangeable.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc._IContactEvents_OnSettingChangedEventHandler")]
public delegate void _IContactEvents_OnSettingChangedEventHandler([MarshalAs(UnmanagedType.Interface), In] Contact _eventSource, [MarshalAs(UnmanagedType.Interface), In] ContactSettingChangedEventData _eventData);
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc._IContactEvents_OnUriChangedEventHandler")]
public delegate void _IContactEvents_OnUriChangedEventHandler([MarshalAs(UnmanagedType.Interface), In] Contact _eventSource, [MarshalAs(UnmanagedType.Interface), In] UriChangedEventData _eventData);
/// <summary>Source interface <see cref="T:Microsoft.Office.Uc.ContactManager" />.</summary>
[ComImport]
[Guid("50D86EE2-288F-44F5-8144-69F6E3B24B90")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface _IContactManagerEvents
{
	/// <summary>
	/// The contact-manager events use DispIds 200 to 202. Both group events carry the same
	/// GroupCollectionChangedEventData type.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.InternalCall)]
	[DispId(200)]
	void OnGroupAdded([MarshalAs(UnmanagedType.Interface), In] ContactManager _eventSource, [MarshalAs(UnmanagedType.Interface), In] GroupCollectionChangedEventData _eventData);
	[MethodImplAttribute(MethodImplOptions.InternalCall)]
	[DispId(201)]
	void OnGroupRemoved([MarshalAs(UnmanagedType.Interface), In] ContactManager _eventSource, [MarshalAs(UnmanagedType.Interface), In] GroupCollectionChangedEventData _eventData);
	[MethodImplAttribute(MethodImplOptions.InternalCall)]
	[DispId(202)]
	void OnSearchProviderStateChanged([MarshalAs(UnmanagedType.Interface), In] ContactManager _eventSource, [MarshalAs(UnmanagedType.Interface), In] SearchProviderStateChangedEventData _eventData);
}
/// <summary>
/// Its events match the three methods of _IContactManagerEvents by name and parameters.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc._IContactManagerEvents_Event")]
[ComEventInterface(typeof(_IContactManagerEvents), typeof(_IContactManagerEvents))]
[ComImport]
[Guid("FBDCE429-7C38-4707-91E1-DCBFF56EE091")] // generated here: the type library's own is not in the first commit
public interface _IContactManagerEvents_Event
{
	/// <summary>
	/// The added and removed handler delegates share a signature but are distinct delegate types,
	/// so one cannot be assigned to the other's event.
	/// </summary>
	event _IContactManagerEvents_OnGroupAddedEventHandler OnGroupAdded;
	event _IContactManagerEvents_OnGroupRemovedEventHandler OnGroupRemoved;
	event _IContactManagerEvents_OnSearchProviderStateChangedEventHandler OnSearchProviderStateChanged;
}
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc._IContactManagerEvents_OnGroupAddedEventHandler")]
public delegate void _IContactManagerEvents_OnGroupAddedEventHandler([MarshalAs(UnmanagedType.Interface), In] ContactManager _eventSource, [MarshalAs(UnmanagedType.Interface), In] GroupCollectionChangedEventData _eventData);
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc._IContactManagerEvents_OnGroupRemovedEventHandler")]
public delegate void _IContactManagerEvents_OnGroupRemovedEventHandler([MarshalAs(UnmanagedType.Interface), In] ContactManager _eventSource, [MarshalAs(UnmanagedType.Interface), In] GroupCollectionChangedEventData _eventData);
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc._IContactManagerEvents_OnSearchProviderStateChangedEventHandler")]
public delegate void _IContactManagerEvents_OnSearchProviderStateChangedEventHandler([MarshalAs(UnmanagedType.Interface), In] ContactManager _eventSource, [MarshalAs(UnmanagedType.Interface), In] SearchProviderStateChangedEventData _eventData);
/// <summary>
/// Unlike the source interfaces, this callback has no managed event companion. Its one method hands
/// over a lookup result together with the AsynchronousOperation it belongs to.
/// </summary>
[ComImport]
[Guid("ABF012A2-2068-4B4D-80D7-6D386BA7C8A2")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface _IContactsAndGroupsCallback
{
	/// <summary>
	/// This is not a callable method. A SpecialName method named _VtblGap1_5 tells the runtime to
	/// reserve five vtable slots, so OnLookup keeps its slot position without declaring the members
	/// before it.
	/// </summary>
	[SpecialName]
	void _VtblGap1_5();

	/// <summary>
	/// The lookup result arrives as a bare IDispatch object, so the receiver has to cast it or bind
	/// to it late.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.InternalCall)]
	[DispId(251)]
	void OnLookup([MarshalAs(UnmanagedType.Interface), In] ContactManager _source, [MarshalAs(UnmanagedType.IDispatch), In] object _lookupResult, [MarshalAs(UnmanagedType.Interface), In] AsynchronousOperation _asyncOperation);
}
/// <summary>Source interface <see cref="T:Microsoft.Office.Uc.ConversationManager" />.</summary>
[ComImport]
[Guid("25025B1B-0084-44D1-B383-9FFC9A99ABCD")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface _IConversationManagerEvents
{
	/// <summary>
	/// The conversation-manager events use DispIds 900 to 902. Added and removed share
	/// ConversationManagerEventData, while summarizer changes carry their own data type.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.InternalCall)]
	[DispId(900)]
	void OnConversationAdded([MarshalAs(UnmanagedType.Interface), In] ConversationManager _eventSource, [MarshalAs(UnmanagedType.Interface), In] ConversationManagerEventData _eventData);
	[MethodImplAttribute(MethodImplOptions.InternalCall)]
	[DispId(901)]
	void OnConversationRemoved([MarshalAs(UnmanagedType.Interface), In] ConversationManager _eventSource, [MarshalAs(UnmanagedType.Interface), In] ConversationManagerEventData _eventData);
	[MethodImplAttribute(MethodImplOptions.InternalCall)]
	[DispId(902)]
	void OnSummarizerStatesChanged([MarshalAs(UnmanagedType.Interface), In] ConversationManager _eventSource, [MarshalAs(UnmanagedType.Interface), In] SummarizerStatesChangedEventData _eventData);
}
/// <summary>
/// Its events correspond by name to the three methods of _IConversationManagerEvents.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc._IConversationManagerEvents_Event")]
[ComEventInterface(typeof(_IConversationManagerEvents), typeof(_IConversationManagerEvents))]
[ComImport]
[Guid("12F7FB82-FA65-4E9C-88DF-61B7B31BB4B5")] // generated here: the type library's own is not in the first commit
public interface _IConversationManagerEvents_Event
{
	event _IConversationManagerEvents_OnConversationAddedEventHandler OnConversationAdded;
	event _IConversationManagerEvents_OnConversationRemovedEventHandler OnConversationRemoved;
	event _IConversationManagerEvents_OnSummarizerStatesChangedEventHandler OnSummarizerStatesChanged;
}
/// <summary>
/// This delegate and the removed delegate below have identical parameters but remain separate
/// types, each tied to its own event.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc._IConversationManagerEvents_OnConversationAddedEventHandler")]
public delegate void _IConversationManagerEvents_OnConversationAddedEventHandler([MarshalAs(UnmanagedType.Interface), In] ConversationManager _eventSource, [MarshalAs(UnmanagedType.Interface), In] ConversationManagerEventData _eventData);
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc._IConversationManagerEvents_OnConversationRemovedEventHandler")]
public delegate void _IConversationManagerEvents_OnConversationRemovedEventHandler([MarshalAs(UnmanagedType.Interface), In] ConversationManager _eventSource, [MarshalAs(UnmanagedType.Interface), In] ConversationManagerEventData _eventData);
/// <summary>
/// Its parameters repeat _IConversationManagerEvents.OnSummarizerStatesChanged, so the handler gets
/// the manager and a SummarizerStatesChangedEventData.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc._IConversationManagerEvents_OnSummarizerStatesChangedEventHandler")]
public delegate void _IConversationManagerEvents_OnSummarizerStatesChangedEventHandler([MarshalAs(UnmanagedType.Interface), In] ConversationManager _eventSource, [MarshalAs(UnmanagedType.Interface), In] SummarizerStatesChangedEventData _eventData);
