/*
 * Protobuf enum of release channels, sent in the self-update and update-metadata requests.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Enums
/// <summary>
///The supported release channels.
/// </summary>
public enum ReleaseChannel {
  /// <summary>
  /// Zero is the protobuf default, so a channel field that was never set reads as Unspecified.
  /// </summary>
  [pbr::OriginalName("RELEASE_CHANNEL_UNSPECIFIED")] Unspecified = 0,
  [pbr::OriginalName("RELEASE_CHANNEL_PUBLIC")] Public = 1,
  [pbr::OriginalName("RELEASE_CHANNEL_BETA")] Beta = 2,
  [pbr::OriginalName("RELEASE_CHANNEL_DEVELOPMENT")] Development = 3,
  [pbr::OriginalName("RELEASE_CHANNEL_INTERNAL")] Internal = 4,
}

#endregion

#endregion Designer generated code
