/*
 * Names the fields a group search can match on, giving each a fixed wire number and, through
 * OriginalName, its protobuf name.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Sfpbx.Group {

#region Enums

/// <summary>
/// Unspecified is 0, the value an unset field holds.
/// </summary>
public enum GroupSearchType {
  [pbr::OriginalName("GROUP_SEARCH_TYPE_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("GROUP_SEARCH_TYPE_NAME")] Name = 1,
  [pbr::OriginalName("GROUP_SEARCH_TYPE_PHONE_NUMBER")] PhoneNumber = 2,
}

#endregion

}

#endregion Designer generated code
