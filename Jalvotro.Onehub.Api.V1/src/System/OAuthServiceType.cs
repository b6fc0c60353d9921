/*
 * Identifies the service an OAuth operation is for, with 0 kept as Unspecified so an unset field
 * selects neither Ucc nor Outlook.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.System {

#region Enums

public enum OAuthServiceType {
  [pbr::OriginalName("OAUTH_SERVICE_TYPE_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("OAUTH_SERVICE_TYPE_UCC")] Ucc = 1,
  [pbr::OriginalName("OAUTH_SERVICE_TYPE_OUTLOOK")] Outlook = 2,
}

#endregion

}

#endregion Designer generated code
