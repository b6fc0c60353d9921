/*
 * Declares enums for invitation outcomes, participant filtering and presence. Each member pairs a
 * wire number with its protobuf name through OriginalName, and every enum here keeps 0 as
 * Unspecified, so an unset field differs from a real choice.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Sfpbx.Neon {

#region Enums

public enum InvitationFailedReason {
  [pbr::OriginalName("INVITATION_FAILED_REASON_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("INVITATION_FAILED_REASON_DECLINED")] Declined = 1,
  [pbr::OriginalName("INVITATION_FAILED_REASON_TIMED_OUT")] TimedOut = 2,
  [pbr::OriginalName("INVITATION_FAILED_REASON_CANCELLED")] Cancelled = 3,
}

public enum InvitationStatus {
  [pbr::OriginalName("INVITATION_STATUS_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("INVITATION_STATUS_ACCEPTED")] Accepted = 1,
  [pbr::OriginalName("INVITATION_STATUS_FAILED")] Failed = 2,
}

/// <summary>
/// All (1) is a member of its own, apart from Unspecified (0), so a filter left unset is not the
/// same value as one that asks for all participants.
/// </summary>
public enum ParticipantFilter {
  [pbr::OriginalName("PARTICIPANT_FILTER_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("PARTICIPANT_FILTER_ALL")] All = 1,
  [pbr::OriginalName("PARTICIPANT_FILTER_ONLINE")] Online = 2,
  [pbr::OriginalName("PARTICIPANT_FILTER_OFFLINE")] Offline = 3,
}

/// <summary>
/// Reachability (Online, Offline) and activities such as Meeting, Dnd and PhoneCall share one plain
/// enum, so a presence holds exactly one of them at a time, not a combination.
/// </summary>
public enum Presence {
  [pbr::OriginalName("PRESENCE_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("PRESENCE_ONLINE")] Online = 1,
  [pbr::OriginalName("PRESENCE_OFFLINE")] Offline = 2,
  [pbr::OriginalName("PRESENCE_MEETING")] Meeting = 3,
  [pbr::OriginalName("PRESENCE_DND")] Dnd = 4,
  [pbr::OriginalName("PRESENCE_PHONE_CALL")] PhoneCall = 5,
}

#endregion

}

#endregion Designer generated code
