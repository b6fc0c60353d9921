/*
 * Lists the keys a voicemail listing can be sorted by, each tied to its protobuf name through
 * OriginalName.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Voicemail {

#region Enums

public enum VoicemailOrderBy {
  [pbr::OriginalName("VOICEMAIL_ORDER_BY_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("VOICEMAIL_ORDER_BY_ID")] Id = 1,
  /// <summary>
  /// Numbers 2 and 3 have no member: Id is 1 and RemoteParticipantName is 4. A received 2 or 3 is
  /// kept as a bare number that matches no named key.
  /// </summary>
  [pbr::OriginalName("VOICEMAIL_ORDER_BY_REMOTE_PARTICIPANT_NAME")] RemoteParticipantName = 4,
  [pbr::OriginalName("VOICEMAIL_ORDER_BY_START_TIME")] StartTime = 5,
  [pbr::OriginalName("VOICEMAIL_ORDER_BY_DURATION")] Duration = 6,
}

#endregion

}

#endregion Designer generated code
