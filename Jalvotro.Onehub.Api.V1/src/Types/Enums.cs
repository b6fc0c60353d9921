/*
 * Holds shared enums for call and conference states and capabilities, sort keys and directions,
 * search types, scheduling values and service identifiers. Each member carries a number, which
 * binary protobuf messages store, and an OriginalName string, which JSON and text formats write
 * and read. Most enums put Unspecified at 0 so an unset field means no choice; BotConfigStatus
 * does not. Changing a number changes what stored or sent messages decode to, and changing an
 * OriginalName changes the JSON spelling.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Types {

#region Enums

/// <summary>
/// These OriginalName strings carry no type prefix, so JSON shows bare words such as "RUNNING" or
/// "ERROR" instead of a prefixed name.
/// </summary>
public enum AiTranscriptionState {
  [pbr::OriginalName("UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("RUNNING")] Running = 1,
  [pbr::OriginalName("PAUSED")] Paused = 2,
  [pbr::OriginalName("STREAMING_FINISHED")] StreamingFinished = 3,
  [pbr::OriginalName("POSTPROCESSING")] Postprocessing = 4,
  [pbr::OriginalName("TRANSCRIPTION_READY")] TranscriptionReady = 5,
  /// <summary>
  /// Error has the highest number, so a test such as state &gt;= TranscriptionReady also matches
  /// Error; check for specific members instead of comparing numbers.
  /// </summary>
  [pbr::OriginalName("ERROR")] Error = 6,
}

/// <summary>
/// Draft is 0, so an unset or defaulted status field reads as Draft; there is no member that means
/// the status was not given.
/// </summary>
public enum BotConfigStatus {
  [pbr::OriginalName("DRAFT")] Draft = 0,
  [pbr::OriginalName("INACTIVE")] Inactive = 1,
  [pbr::OriginalName("ACTIVE")] Active = 2,
}

/// <summary>
/// Members keep the CALL_CAPABILITY prefix in C#, as in CallCapabilityType.CallCapabilityGetCalls.
/// The values run 1 to 15 in a row and are not bit flags: GetCalls (1) OR PlaceCall (2) gives 3,
/// which is HangupCall, so a set of capabilities has to be held as a list of members.
/// </summary>
public enum CallCapabilityType {
  [pbr::OriginalName("CALL_CAPABILITY_UNSPECIFIED")] CallCapabilityUnspecified = 0,
  [pbr::OriginalName("CALL_CAPABILITY_GET_CALLS")] CallCapabilityGetCalls = 1,
  [pbr::OriginalName("CALL_CAPABILITY_PLACE_CALL")] CallCapabilityPlaceCall = 2,
  [pbr::OriginalName("CALL_CAPABILITY_HANGUP_CALL")] CallCapabilityHangupCall = 3,
  [pbr::OriginalName("CALL_CAPABILITY_HOLD_CALL")] CallCapabilityHoldCall = 4,
  [pbr::OriginalName("CALL_CAPABILITY_RESUME_CALL")] CallCapabilityResumeCall = 5,
  [pbr::OriginalName("CALL_CAPABILITY_FORWARD_CALL")] CallCapabilityForwardCall = 6,
  [pbr::OriginalName("CALL_CAPABILITY_TRANSFER_CALL")] CallCapabilityTransferCall = 7,
  [pbr::OriginalName("CALL_CAPABILITY_PLACE_CONSULTATION_CALL")] CallCapabilityPlaceConsultationCall = 8,
  [pbr::OriginalName("CALL_CAPABILITY_TRANSFER_CONSULTATION_CALL")] CallCapabilityTransferConsultationCall = 9,
  [pbr::OriginalName("CALL_CAPABILITY_ACCEPT_CALL_ELSEWHERE")] CallCapabilityAcceptCallElsewhere = 10,
  [pbr::OriginalName("CALL_CAPABILITY_RECORD_CALL")] CallCapabilityRecordCall = 11,
  [pbr::OriginalName("CALL_CAPABILITY_SWITCH_PHONE")] CallCapabilitySwitchPhone = 12,
  [pbr::OriginalName("CALL_CAPABILITY_PARK_AND_ORBIT")] CallCapabilityParkAndOrbit = 13,
  [pbr::OriginalName("CALL_CAPABILITY_SEND_DTMF")] CallCapabilitySendDtmf = 14,
  [pbr::OriginalName("CALL_CAPABILITY_SET_CALL_DATA")] CallCapabilitySetCallData = 15,
}

/// <summary>
/// Inbound (1) and Outbound (2) are the two named directions; 0 means the field was not set.
/// </summary>
public enum CallDirection {
  [pbr::OriginalName("CALL_DIRECTION_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("CALL_DIRECTION_INBOUND")] Inbound = 1,
  [pbr::OriginalName("CALL_DIRECTION_OUTBOUND")] Outbound = 2,
}

/// <summary>
/// Number 2 has no member: Provisional is 1 and Ringing is 3. A message carrying 2 still parses,
/// and the field then holds (CallState)2, which matches no case in a switch over the named members,
/// so such a switch needs a default branch.
/// </summary>
public enum CallState {
  [pbr::OriginalName("CALL_STATE_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("CALL_STATE_PROVISIONAL")] Provisional = 1,
  [pbr::OriginalName("CALL_STATE_RINGING")] Ringing = 3,
  [pbr::OriginalName("CALL_STATE_RING_BACK")] RingBack = 4,
  [pbr::OriginalName("CALL_STATE_CONNECTED")] Connected = 5,
  [pbr::OriginalName("CALL_STATE_PARKED")] Parked = 6,
  [pbr::OriginalName("CALL_STATE_CONSULT")] Consult = 7,
  /// <summary>
  /// ConferenceActive, ConferenceInactive and ConferenceConsult are states of their own, not a flag
  /// added to Connected or Consult, so a test for Connected alone does not match a call in a
  /// conference.
  /// </summary>
  [pbr::OriginalName("CALL_STATE_CONFERENCE_ACTIVE")] ConferenceActive = 8,
  [pbr::OriginalName("CALL_STATE_CONFERENCE_INACTIVE")] ConferenceInactive = 9,
  [pbr::OriginalName("CALL_STATE_CONFERENCE_CONSULT")] ConferenceConsult = 10,
  [pbr::OriginalName("CALL_STATE_VOICEMAIL_LINKED")] VoicemailLinked = 11,
  [pbr::OriginalName("CALL_STATE_VOICEMAIL_MAIN")] VoicemailMain = 12,
  [pbr::OriginalName("CALL_STATE_CALL_BACK_ON_BUSY")] CallBackOnBusy = 13,
  [pbr::OriginalName("CALL_STATE_LOGIN_LOGOUT")] LoginLogout = 14,
  [pbr::OriginalName("CALL_STATE_MUSIC_ON_HOLD_TEST")] MusicOnHoldTest = 15,
}

/// <summary>
/// As with CallCapabilityType, members keep their prefix and are consecutive numbers from 1 to 16,
/// not combinable bit flags.
/// </summary>
public enum ConferenceCallCapabilityType {
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_UNSPECIFIED")] ConferenceCallCapabilityUnspecified = 0,
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_GET_CONFERENCE_CALLS")] ConferenceCallCapabilityGetConferenceCalls = 1,
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_JOIN_TO_CONFERENCE")] ConferenceCallCapabilityJoinToConference = 2,
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_REQUEST_TO_SPEAK")] ConferenceCallCapabilityRequestToSpeak = 3,
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_LEAVE_CONFERENCE")] ConferenceCallCapabilityLeaveConference = 4,
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_QUIT_CONFERENCE")] ConferenceCallCapabilityQuitConference = 5,
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_MUTE")] ConferenceCallCapabilityMute = 6,
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_UNMUTE")] ConferenceCallCapabilityUnmute = 7,
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_ENABLE_LISTENING")] ConferenceCallCapabilityEnableListening = 8,
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_DISABLE_LISTENING")] ConferenceCallCapabilityDisableListening = 9,
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_ENABLE_LISTENING_ALL")] ConferenceCallCapabilityEnableListeningAll = 10,
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_ENABLE_SPEAKING_ALL")] ConferenceCallCapabilityEnableSpeakingAll = 11,
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_DISABLE_SPEAKING_ALL_EXCEPT_MODERATOR")] ConferenceCallCapabilityDisableSpeakingAllExceptModerator = 12,
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_TRANSFER_TO_CONFERENCE")] ConferenceCallCapabilityTransferToConference = 13,
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_CALL_NUMBER_TO_CONFERENCE")] ConferenceCallCapabilityCallNumberToConference = 14,
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_TRANSFER_TO_CONFERENCE_CONSULTATION_CALL")] ConferenceCallCapabilityTransferToConferenceConsultationCall = 15,
  [pbr::OriginalName("CONFERENCE_CALL_CAPABILITY_INITIATE_CONFERENCE")] ConferenceCallCapabilityInitiateConference = 16,
}

public enum ConferenceState {
  [pbr::OriginalName("CONFERENCE_STATE_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("CONFERENCE_STATE_PLANNED")] Planned = 1,
  [pbr::OriginalName("CONFERENCE_STATE_ACTIVE")] Active = 2,
  [pbr::OriginalName("CONFERENCE_STATE_CONCLUDED")] Concluded = 3,
}

public enum ContactOrderBy {
  [pbr::OriginalName("CONTACT_ORDER_BY_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("CONTACT_ORDER_BY_FIRST_NAME")] FirstName = 1,
  [pbr::OriginalName("CONTACT_ORDER_BY_LAST_NAME")] LastName = 2,
  [pbr::OriginalName("CONTACT_ORDER_BY_COMPANY")] Company = 3,
}

/// <summary>
/// Members keep the ME_CAPABILITY prefix and run from 1 to 14 without gaps; each value is a single
/// capability, not a flag to OR with others.
/// </summary>
public enum MeCapabilityType {
  [pbr::OriginalName("ME_CAPABILITY_UNSPECIFIED")] MeCapabilityUnspecified = 0,
  [pbr::OriginalName("ME_CAPABILITY_GET_USER")] MeCapabilityGetUser = 1,
  [pbr::OriginalName("ME_CAPABILITY_GET_PHONES")] MeCapabilityGetPhones = 2,
  [pbr::OriginalName("ME_CAPABILITY_GET_PRIMARY_PHONE")] MeCapabilityGetPrimaryPhone = 3,
  [pbr::OriginalName("ME_CAPABILITY_GET_SIGNALING_PHONE_NUMBERS")] MeCapabilityGetSignalingPhoneNumbers = 4,
  [pbr::OriginalName("ME_CAPABILITY_GET_PHONE_NUMBERS_CONFIG")] MeCapabilityGetPhoneNumbersConfig = 5,
  [pbr::OriginalName("ME_CAPABILITY_GET_PERMISSIONS")] MeCapabilityGetPermissions = 6,
  [pbr::OriginalName("ME_CAPABILITY_REQUEST_PERMISSION")] MeCapabilityRequestPermission = 7,
  [pbr::OriginalName("ME_CAPABILITY_SET_PRIMARY_PHONE")] MeCapabilitySetPrimaryPhone = 8,
  [pbr::OriginalName("ME_CAPABILITY_SET_SIGNALING_PHONE_NUMBER")] MeCapabilitySetSignalingPhoneNumber = 9,
  [pbr::OriginalName("ME_CAPABILITY_UPDATE_AVATAR")] MeCapabilityUpdateAvatar = 10,
  [pbr::OriginalName("ME_CAPABILITY_DELETE_AVATAR")] MeCapabilityDeleteAvatar = 11,
  [pbr::OriginalName("ME_CAPABILITY_SET_DO_NOT_DISTURB")] MeCapabilitySetDoNotDisturb = 12,
  [pbr::OriginalName("ME_CAPABILITY_SET_CHAT_PRESENCE_MESSAGE")] MeCapabilitySetChatPresenceMessage = 13,
  [pbr::OriginalName("ME_CAPABILITY_SET_CALL_WAITING_INDICATION")] MeCapabilitySetCallWaitingIndication = 14,
}

/// <summary>
/// Unspecified (0) is apart from Ascending (1), so a request that omits the direction sends 0 and
/// names neither order.
/// </summary>
public enum OrderDirection {
  [pbr::OriginalName("ORDER_DIRECTION_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("ORDER_DIRECTION_ASCENDING")] Ascending = 1,
  [pbr::OriginalName("ORDER_DIRECTION_DESCENDING")] Descending = 2,
}

/// <summary>
/// Once (1) is its own member, distinct from Unspecified (0), so a one-off schedule is stated
/// outright instead of by leaving the field unset.
/// </summary>
public enum Recurrence {
  [pbr::OriginalName("RECURRENCE_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("RECURRENCE_ONCE")] Once = 1,
  [pbr::OriginalName("RECURRENCE_DAILY")] Daily = 2,
  [pbr::OriginalName("RECURRENCE_WEEKLY")] Weekly = 3,
  [pbr::OriginalName("RECURRENCE_MONTHLY")] Monthly = 4,
}

/// <summary>
/// Always, Busy and Timeout are exclusive, so a field of this type holds one of them or 0.
/// </summary>
public enum RedirectType {
  [pbr::OriginalName("REDIRECT_TYPE_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("REDIRECT_TYPE_ALWAYS")] Always = 1,
  [pbr::OriginalName("REDIRECT_TYPE_BUSY")] Busy = 2,
  [pbr::OriginalName("REDIRECT_TYPE_TIMEOUT")] Timeout = 3,
}

/// <summary>
/// From Call (3) to Voicemail (25) the members follow the alphabetical order of their names, but
/// messages store only the number, so a new member needs an unused number rather than a slot in
/// that order.
/// </summary>
public enum ServiceType {
  [pbr::OriginalName("SERVICE_TYPE_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("SERVICE_TYPE_TRANSCRIPTION")] Transcription = 1,
  [pbr::OriginalName("SERVICE_TYPE_AUDIO_RECORD")] AudioRecord = 2,
  [pbr::OriginalName("SERVICE_TYPE_CALL")] Call = 3,
  [pbr::OriginalName("SERVICE_TYPE_CALL_BACK_ON_BUSY")] CallBackOnBusy = 4,
  [pbr::OriginalName("SERVICE_TYPE_CHAT")] Chat = 5,
  [pbr::OriginalName("SERVICE_TYPE_CONFERENCE")] Conference = 6,
  [pbr::OriginalName("SERVICE_TYPE_CONFERENCE_CALL")] ConferenceCall = 7,
  [pbr::OriginalName("SERVICE_TYPE_CONTACT")] Contact = 8,
  [pbr::OriginalName("SERVICE_TYPE_FAVORITE")] Favorite = 9,
  [pbr::OriginalName("SERVICE_TYPE_FAX")] Fax = 10,
  [pbr::OriginalName("SERVICE_TYPE_FMC_PHONE")] FmcPhone = 11,
  [pbr::OriginalName("SERVICE_TYPE_GROUP")] Group = 12,
  [pbr::OriginalName("SERVICE_TYPE_JOURNAL")] Journal = 13,
  [pbr::OriginalName("SERVICE_TYPE_ME")] Me = 14,
  [pbr::OriginalName("SERVICE_TYPE_MODULE")] Module = 15,
  [pbr::OriginalName("SERVICE_TYPE_NEON")] Neon = 16,
  [pbr::OriginalName("SERVICE_TYPE_PRESENCE")] Presence = 17,
  [pbr::OriginalName("SERVICE_TYPE_PUSH_NOTIFICATION")] PushNotification = 18,
  [pbr::OriginalName("SERVICE_TYPE_QUEUE")] Queue = 19,
  [pbr::OriginalName("SERVICE_TYPE_REDIRECT")] Redirect = 20,
  [pbr::OriginalName("SERVICE_TYPE_SIMPLE_CONTACT")] SimpleContact = 21,
  [pbr::OriginalName("SERVICE_TYPE_SIP_DEVICE")] SipDevice = 22,
  /// <summary>
  /// The member is named System inside the namespace Jalvotro.Onehub.Api.V1, which also contains a
  /// namespace called System. Code that refers to the System namespace from here may need the
  /// global:: prefix.
  /// </summary>
  [pbr::OriginalName("SERVICE_TYPE_SYSTEM")] System = 23,
  [pbr::OriginalName("SERVICE_TYPE_USER")] User = 24,
  [pbr::OriginalName("SERVICE_TYPE_VOICEMAIL")] Voicemail = 25,
}

/// <summary>
/// FirstName and LastName share the numbers 1 and 2 with ContactOrderBy, but the two are separate
/// types, so a value passes from one to the other only through a cast.
/// </summary>
public enum UserOrderBy {
  [pbr::OriginalName("USER_ORDER_BY_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("USER_ORDER_BY_FIRST_NAME")] FirstName = 1,
  [pbr::OriginalName("USER_ORDER_BY_LAST_NAME")] LastName = 2,
}

/// <summary>
/// Each value names one kind of identifier to match. PhoneNumber is 3 here but 2 in
/// GroupSearchType, where Name is 1, so a number cast from one enum to the other selects a
/// different kind; map members by name instead.
/// </summary>
public enum UserSearchType {
  [pbr::OriginalName("USER_SEARCH_TYPE_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("USER_SEARCH_TYPE_NAME")] Name = 1,
  [pbr::OriginalName("USER_SEARCH_TYPE_EMAIL")] Email = 2,
  [pbr::OriginalName("USER_SEARCH_TYPE_PHONE_NUMBER")] PhoneNumber = 3,
  [pbr::OriginalName("USER_SEARCH_TYPE_CHAT_ID")] ChatId = 4,
  [pbr::OriginalName("USER_SEARCH_TYPE_USER_ID")] UserId = 5,
}

/// <summary>
/// Unspecified (0) is distinct from Inbox (1), so leaving the field unset does not select the
/// inbox.
/// </summary>
public enum VoicemailFolder {
  [pbr::OriginalName("VOICEMAIL_FOLDER_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("VOICEMAIL_FOLDER_INBOX")] Inbox = 1,
  [pbr::OriginalName("VOICEMAIL_FOLDER_PRIVATE")] Private = 2,
  [pbr::OriginalName("VOICEMAIL_FOLDER_OLD")] Old = 3,
}

/// <summary>
/// Monday is 1 through Sunday 7, with 0 as Unspecified. System.DayOfWeek numbers Sunday 0 and
/// Monday 1, so a plain cast works for Monday to Saturday but turns Sunday into 7, which is no
/// DayOfWeek member, and DayOfWeek.Sunday cast the other way gives Unspecified; Sunday needs its
/// own mapping in both directions.
/// </summary>
public enum Weekday {
  [pbr::OriginalName("WEEKDAY_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("WEEKDAY_MONDAY")] Monday = 1,
  [pbr::OriginalName("WEEKDAY_TUESDAY")] Tuesday = 2,
  [pbr::OriginalName("WEEKDAY_WEDNESDAY")] Wednesday = 3,
  [pbr::OriginalName("WEEKDAY_THURSDAY")] Thursday = 4,
  [pbr::OriginalName("WEEKDAY_FRIDAY")] Friday = 5,
  [pbr::OriginalName("WEEKDAY_SATURDAY")] Saturday = 6,
  [pbr::OriginalName("WEEKDAY_SUNDAY")] Sunday = 7,
}

#endregion

}

#endregion Designer generated code
