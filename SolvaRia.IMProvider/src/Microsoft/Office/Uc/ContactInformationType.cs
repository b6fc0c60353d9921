using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// Indicates the different types of contact information that Communicator has.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.ContactInformationType")]
public enum ContactInformationType
{
    /// <summary>
    /// Numbers are fixed by the COM interface; new members must take unused numbers and never shift
    /// existing ones.
    /// </summary>
    ucPresenceAvailability = 0, // Callable() The availability of the contact, given as one of the IUcContactAvailability enumeration values
    ucPresenceActivityId = 1, // Callable() The current activity id of the contact
    ucPresenceLocationName = 2, // Callable() Location name. Usually given in a hard coded list. E.g. Conference room
    ucPresenceTimeZone = 3, // Callable() Time zone name
    ucPresenceTimeZoneBias = 4, // Callable() Time zone bias in minutes
    ucPresenceMeetingSubject = 5, // Callable() Subject of the user's meeting/calendar item. This information is limited to people who can view your meeting/calendar item details
    ucPresenceMeetingLocation = 6, // Callable() Location of the user's meeting/calendar item. This information is limited to people who can view your meeting/calendar item details
    ucPresenceActivity = 7, // Callable() Special activity-specific extra information (like people being called) - a string
    ucPresenceCustomActivity = 8, // Callable() The activity that the user fills in on Custom Status in the Options-> Personal Info dialog which begins with "I am "
    /// <summary>
    /// Cannot be present together with the location, time zone, meeting and calendar start items.
    /// </summary>
    ucPresenceIdleStartTime = 9, // Callable() The amount of time, given in seconds, that the contact has been idle. This item is mutually exclusive with the LocationName, TimeZone, TimeZoneBias, MeetingSubject, MeetingLocation and CalendarEntryStartTime items.
    ucPresenceDisplayName = 10, // Callable() Name to be displayed in UI
    ucPresenceLegacyInstantMessageAddresses = 11, // Callable() The name used to identify IM address. These are deprecated and ucPresenceInstantMessageAddresses should be used instead.
    ucPresencePrimaryEmailAddress = 12, // Callable() The primary email address of the contact
    /// <summary>
    /// Set through SetExtendedProperty, not when creating a dynamic contact.
    /// </summary>
    ucPresenceEmailAddresses = 13, // Callable() An array of email addresses. To set this property on the ContactManager interface, use SetExtendedProperty. Do not set this property when calling the CreateDynamicContact method.
    ucPresenceTitle = 14, // Callable() The title of the contact. Activedirectory is the source of this presence attribute.
    ucPresenceCompany = 15, // Callable() The company name of the contact. Activedirectory is the source of this presence attribute.
    ucPresenceDepartment = 16, // Callable() The department of the contact. Activedirectory is the source of this presence attribute.
    ucPresenceOffice = 17, // Callable() The office of the contact. Activedirectory is the source of this presence attribute.
    ucPresenceHomePageUrl = 18, // Callable() The HomepageUrl of the contact. Activedirectory is the source of this presence attribute.
    ucPresencePhoto = 19, // Callable() Returns a binary stream for the user's picture in binary stream. This is legacy photo that is 96 x 96 or less resolution.
    ucPresenceDefaultNote = 20, // Callable() The DefaultNote presence attribute of a contact
    ucPresenceDefaultNoteType = 21, // Callable() The default note type (from the IUCDefaultNote enum). This property is deprecated.
    ucPresencePersonalNote = 22, // Callable() The personal note presence attribute of a contact. This property is deprecated.
    ucPresenceOutOfficeNote = 23, // Callable() The OOF note presence attribute of a contact. This property is deprecated.
    ucPresenceSourceNetwork = 24, // Callable() The endpoint type of the contact. Use GetContactEndpointFromType to retrieve the address of the contact.
    ucPresenceIconUrl = 25, // Callable() Icon URL
    ucPresenceIconStream = 26, // Callable() The icon stream for the custom icon
    ucPresenceContactEndpoints = 27, // Callable() Array of contact endpoints
    ucPresenceCurrentLegacyCalendarState = 28, // Callable() The state of the contact. This property is deprecated.
    /// <summary>
    /// Never filled in; callers should not expect a value.
    /// </summary>
    ucPresenceNextLegacyCalendarState = 29, // Callable() This is not available. Opening the calendar and finding appointments is a time consuming and expensive operation. Hence Unified Communications Managed API does not support it. This number represents any state, Free, Tentative, Busy, Out of Office, etc.
    /// <summary>
    /// Never filled in; callers should not expect a value.
    /// </summary>
    ucPresenceNextCalendarStateStartTime = 30, // Callable() This is not available. Opening the calendar and finding appointments is a time consuming and expensive operation. Hence Unified Communications Managed API does not support it. This is a time_t structure containing time in UTC.
    ucPresenceWorkingHours = 31, // Callable() Returns the work week and working hours information of the contact. This data is stored on the Location Information Service in XML format. It describes the start and end times for each of the seven days of the week for the contact. It also includes information such as Time Zone.
    ucPresenceCapabilityString = 32, // Callable() This is deprecated. Use ucPresenceCapabilities.
    ucPresenceCapabilities = 33, // Callable() Capabilities of a Lync contact. Use this to determine if the contact can send and receive IMs, Audio and Video.
    ucPresenceContactType = 34, // Callable() Returns the type of contact that we are dealing with.
    ucPresenceDescription = 35, // Callable() Contact description
    ucPresenceWorkAddress = 36, // Callable() Work address
    ucPresenceFirstName = 37, // Callable() First name or given name
    ucPresenceLastName = 38, // Callable() Last name or surname of the contact
    ucPresenceVoiceMemo = 39, // Callable() Presence stream where client can store voice data understood by other client applications. Eg. Pronunciation of the contact's name.
    ucPresenceWorkPhoneNumber = 40, // Callable() Work phone number
    ucPresenceHomePhoneNumber = 41, // Callable() Home phone number
    ucPresenceCellPhoneNumber = 42, // Callable() Cellular phone number
    ucPresenceOtherPhoneNumber = 43, // Callable() Other phone number
    /// <summary>
    /// Marks the end of the older set; members above it exist only on newer clients.
    /// </summary>
    ucContactInformationTypeMax_W14 = 44,

    /// <summary>
    /// New for Lync Wave 15
    /// </summary>

    ucPresenceCapabilityDetails = 45, // Callable() Detailed Capabilities of a Lync contact.
    ucPresenceDefaultNotePublishedTime = 46, // Callable() The published date and time for the DefaultNote presence attribute of the contact
    ucPresenceCurrentCalendarState = 47, // Callable() The current state of the contact, based on CalendarFreeBusyInfo of the contact. Values for that are new.
    ucPresenceNextCalendarState = 48, // Callable() The next State of the contact, based on CalendarFreeBusyInfo of the contact. Values for that are new.
    ucPresenceAttributionString = 49, // Callable() PresenceAttributionString
    ucPresenceInstantMessageAddresses = 50, // Callable() List of all possible instant message addresses on different instant message networks of a contact.The value is array with value type string.

    /// <summary>
    /// New for Lync Wave 15 QFE
    /// </summary>
    ucPresenceIsOutOfOffice = 51, // Callable() The OOF flag presence attribute of a contact

    /// <summary>
    /// New for Lync Wave 15 SP1
    /// </summary>
    ucPresencePersonId = 52, // Callable() The personId presence attribute of the contact. This is being mapped to Lync 2013 PromotedHighlander presence attribute.
    /// <summary>
    /// Defaults to INF when left unspecified.
    /// </summary>
    ucPresenceDisableAggregation = 53, // Callable() This property returns a preference that indicates how the contact wishes to be represented in the form of the space separated string. Caller should reference these strings in-order to get the same representation as the other Lync clients . If left unspecified, the default reference string will be INF.
    ucPresencePhotoFromPresence = 54, // Callable() Returns a photo binary that has been published as part of the ucPresencePhoto presence attribute.
    /// <summary>
    /// Not supported, so no value comes back.
    /// </summary>
    ucPresencePhotoFromActiveDirectory = 55, // Callable() Returns a photo binary that has been published in Active Directory. This is not supported yet.
    ucPresenceHiResolutionPhoto = 56, // Callable() Returns a hi-res photo binary that has been published as part of the ucPresencePhotoFromPresence presence attribute.
    /// <summary>
    /// Used as the out-of-range sentinel by the contact information dictionary, so it must stay
    /// above every real member.
    /// </summary>
    ucContactInformationTypeMax = 57
}
