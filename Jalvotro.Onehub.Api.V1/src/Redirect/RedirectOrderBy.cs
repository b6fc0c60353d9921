/*
 * Lists the keys a redirect listing can be sorted by; each member's number is what binary protobuf
 * messages carry, and its OriginalName string is the spelling used in JSON.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Redirect {

#region Enums

/// <summary>
/// A field of this type that is left unset reads back as Unspecified, the 0 member.
/// </summary>
public enum RedirectOrderBy {
  [pbr::OriginalName("REDIRECT_ORDER_BY_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("REDIRECT_ORDER_BY_TYPE")] Type = 1,
  [pbr::OriginalName("REDIRECT_ORDER_BY_CALLED_NUMBER")] CalledNumber = 2,
  [pbr::OriginalName("REDIRECT_ORDER_BY_GROUP_ID")] GroupId = 3,
  [pbr::OriginalName("REDIRECT_ORDER_BY_ENABLED")] Enabled = 4,
  [pbr::OriginalName("REDIRECT_ORDER_BY_DESTINATION_TYPE")] DestinationType = 5,
}

#endregion

}

#endregion Designer generated code
