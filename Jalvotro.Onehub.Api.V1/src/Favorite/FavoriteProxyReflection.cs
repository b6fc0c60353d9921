#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Favorite {

  /// <summary>Holder for reflection information of the favorite proxy protocol</summary>
  public static class FavoriteProxyReflection {

    #region Descriptor
    /// <summary>File descriptor for the favorite proxy protocol</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field the static constructor filled. The first read triggers that constructor.
      // If the constructor threw, every read here raises a TypeInitializationException instead of
      // returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only by the static constructor below. After that it holds the fully linked
    /// descriptor for the whole favorites file, shared by every caller.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this at most once per application domain and blocks other threads until it
    /// finishes, so the descriptor is built a single time without extra locking. Any exception
    /// thrown here leaves the whole class unusable for the rest of the process.
    /// </summary>
    static FavoriteProxyReflection() {
      // The concatenated fragments form one base64 string, and its decoded bytes are a serialized
      // protobuf file descriptor. The split into short pieces does not change the result, but
      // every character must stay intact. A single altered or dropped character makes
      // FromBase64String throw a FormatException, or yields bytes that the descriptor parser
      // rejects.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Chpwcm94eS9mYXZvcml0ZV9wcm94eS5wcm90bxIcZ2FtbWEub25laHViLmFw",
            "aS52MS5mYXZvcml0ZRobZ29vZ2xlL3Byb3RvYnVmL2VtcHR5LnByb3RvGhR0",
            "eXBlZGVmcy9ncm91cC5wcm90bxoXdHlwZWRlZnMvZ3JvdXBfaWQucHJvdG8a",
            "E3R5cGVkZWZzL3VzZXIucHJvdG8aFnR5cGVkZWZzL3VzZXJfaWQucHJvdG8i",
            "ogEKFUNyZWF0ZUZhdm9yaXRlUmVxdWVzdBJIChFmYXZvcml0ZV9ncm91cF9p",
            "ZBgBIAEoCzItLmdhbW1hLm9uZWh1Yi5hcGkudjEuZmF2b3JpdGUuRmF2b3Jp",
            "dGVHcm91cElkEj8KDG5ld19mYXZvcml0ZRgCIAEoCzIpLmdhbW1hLm9uZWh1",
            "Yi5hcGkudjEuZmF2b3JpdGUuTmV3RmF2b3JpdGUiegoaQ3JlYXRlRmF2b3Jp",
            "dGVHcm91cFJlcXVlc3QSDAoEbmFtZRgBIAEoCRIQCghwb3NpdGlvbhgCIAEo",
            "BRI8CglmYXZvcml0ZXMYAyADKAsyKS5nYW1tYS5vbmVodWIuYXBpLnYxLmZh",
            "dm9yaXRlLk5ld0Zhdm9yaXRlIscBCgtOZXdGYXZvcml0ZRIMCgRuYW1lGAEg",
            "ASgJEhAKCHBvc2l0aW9uGAIgASgFEjQKB3VzZXJfaWQYAyABKAsyIS5nYW1t",
            "YS5vbmVodWIuYXBpLnYxLnR5cGVzLlVzZXJJZEgAEiIKGGRpcmVjdF9jYWxs",
            "X3Bob25lX251bWJlchgEIAEoCUgAEjYKCGdyb3VwX2lkGAUgASgLMiIuZ2Ft",
            "bWEub25laHViLmFwaS52MS50eXBlcy5Hcm91cElkSABCBgoEdHlwZSJkChVS",
            "ZW5hbWVGYXZvcml0ZVJlcXVlc3QSPQoLZmF2b3JpdGVfaWQYASABKAsyKC5n",
            "YW1tYS5vbmVodWIuYXBpLnYxLmZhdm9yaXRlLkZhdm9yaXRlSWQSDAoEbmFt",
            "ZRgCIAEoCSJ0ChpSZW5hbWVGYXZvcml0ZUdyb3VwUmVxdWVzdBJIChFmYXZv",
            "cml0ZV9ncm91cF9pZBgBIAEoCzItLmdhbW1hLm9uZWh1Yi5hcGkudjEuZmF2",
            "b3JpdGUuRmF2b3JpdGVHcm91cElkEgwKBG5hbWUYAiABKAkiwgEKE01vdmVG",
            "YXZvcml0ZVJlcXVlc3QSPQoLZmF2b3JpdGVfaWQYASABKAsyKC5nYW1tYS5v",
            "bmVodWIuYXBpLnYxLmZhdm9yaXRlLkZhdm9yaXRlSWQSSAoOZ3JvdXBfcG9z",
            "aXRpb24YAiABKAsyLi5nYW1tYS5vbmVodWIuYXBpLnYxLmZhdm9yaXRlLk5l",
            "d0dyb3VwUG9zaXRpb25IABISCghwb3NpdGlvbhgDIAEoBUgAQg4KDG5ld19w",
            "b3NpdGlvbiJuChBOZXdHcm91cFBvc2l0aW9uEkgKEWZhdm9yaXRlX2dyb3Vw",
            "X2lkGAEgASgLMi0uZ2FtbWEub25laHViLmFwaS52MS5mYXZvcml0ZS5GYXZv",
            "cml0ZUdyb3VwSWQSEAoIcG9zaXRpb24YAiABKAUidgoYTW92ZUZhdm9yaXRl",
            "R3JvdXBSZXF1ZXN0EkgKEWZhdm9yaXRlX2dyb3VwX2lkGAEgASgLMi0uZ2Ft",
            "bWEub25laHViLmFwaS52MS5mYXZvcml0ZS5GYXZvcml0ZUdyb3VwSWQSEAoI",
            "cG9zaXRpb24YAiABKAUiVgoVRGVsZXRlRmF2b3JpdGVSZXF1ZXN0Ej0KC2Zh",
            "dm9yaXRlX2lkGAEgASgLMiguZ2FtbWEub25laHViLmFwaS52MS5mYXZvcml0",
            "ZS5GYXZvcml0ZUlkImYKGkRlbGV0ZUZhdm9yaXRlR3JvdXBSZXF1ZXN0EkgK",
            "EWZhdm9yaXRlX2dyb3VwX2lkGAEgASgLMi0uZ2FtbWEub25laHViLmFwaS52",
            "MS5mYXZvcml0ZS5GYXZvcml0ZUdyb3VwSWQiXAoUR2V0RmF2b3JpdGVzUmVz",
            "cG9uc2USRAoPZmF2b3JpdGVfZ3JvdXBzGAEgAygLMisuZ2FtbWEub25laHVi",
            "LmFwaS52MS5mYXZvcml0ZS5GYXZvcml0ZUdyb3VwIt0GChVGYXZvcml0ZUV2",
            "ZW50UmVzcG9uc2USTgoQZmF2b3JpdGVfY3JlYXRlZBgBIAEoCzIyLmdhbW1h",
            "Lm9uZWh1Yi5hcGkudjEuZmF2b3JpdGUuRmF2b3JpdGVDcmVhdGVkRXZlbnRI",
            "ABJZChZmYXZvcml0ZV9ncm91cF9jcmVhdGVkGAIgASgLMjcuZ2FtbWEub25l",
            "aHViLmFwaS52MS5mYXZvcml0ZS5GYXZvcml0ZUdyb3VwQ3JlYXRlZEV2ZW50",
            "SAASVwoVZmF2b3JpdGVfbmFtZV9jaGFuZ2VkGAMgASgLMjYuZ2FtbWEub25l",
            "aHViLmFwaS52MS5mYXZvcml0ZS5GYXZvcml0ZU5hbWVDaGFuZ2VkRXZlbnRI",
            "ABJiChtmYXZvcml0ZV9ncm91cF9uYW1lX2NoYW5nZWQYBCABKAsyOy5nYW1t",
            "YS5vbmVodWIuYXBpLnYxLmZhdm9yaXRlLkZhdm9yaXRlR3JvdXBOYW1lQ2hh",
            "bmdlZEV2ZW50SAASXwoZZmF2b3JpdGVfcG9zaXRpb25fY2hhbmdlZBgFIAEo",
            "CzI6LmdhbW1hLm9uZWh1Yi5hcGkudjEuZmF2b3JpdGUuRmF2b3JpdGVQb3Np",
            "dGlvbkNoYW5nZWRFdmVudEgAEmoKH2Zhdm9yaXRlX2dyb3VwX3Bvc2l0aW9u",
            "X2NoYW5nZWQYBiABKAsyPy5nYW1tYS5vbmVodWIuYXBpLnYxLmZhdm9yaXRl",
            "LkZhdm9yaXRlR3JvdXBQb3NpdGlvbkNoYW5nZWRFdmVudEgAEk4KEGZhdm9y",
            "aXRlX2RlbGV0ZWQYByABKAsyMi5nYW1tYS5vbmVodWIuYXBpLnYxLmZhdm9y",
            "aXRlLkZhdm9yaXRlRGVsZXRlZEV2ZW50SAASWQoWZmF2b3JpdGVfZ3JvdXBf",
            "ZGVsZXRlZBgIIAEoCzI3LmdhbW1hLm9uZWh1Yi5hcGkudjEuZmF2b3JpdGUu",
            "RmF2b3JpdGVHcm91cERlbGV0ZWRFdmVudEgAElIKEmZhdm9yaXRlc19yZXBs",
            "YWNlZBgJIAEoCzI0LmdhbW1hLm9uZWh1Yi5hcGkudjEuZmF2b3JpdGUuRmF2",
            "b3JpdGVzUmVwbGFjZWRFdmVudEgAQhAKDmZhdm9yaXRlX2V2ZW50IrQBCg1G",
            "YXZvcml0ZUdyb3VwEkgKEWZhdm9yaXRlX2dyb3VwX2lkGAEgASgLMi0uZ2Ft",
            "bWEub25laHViLmFwaS52MS5mYXZvcml0ZS5GYXZvcml0ZUdyb3VwSWQSDAoE",
            "bmFtZRgCIAEoCRIQCghwb3NpdGlvbhgDIAEoBRI5CglmYXZvcml0ZXMYBCAD",
            "KAsyJi5nYW1tYS5vbmVodWIuYXBpLnYxLmZhdm9yaXRlLkZhdm9yaXRlIrIB",
            "CghGYXZvcml0ZRI9CgtmYXZvcml0ZV9pZBgBIAEoCzIoLmdhbW1hLm9uZWh1",
            "Yi5hcGkudjEuZmF2b3JpdGUuRmF2b3JpdGVJZBIMCgRuYW1lGAIgASgJEhAK",
            "CHBvc2l0aW9uGAMgASgFEkcKEGZhdm9yaXRlX2NvbnRlbnQYBCABKAsyLS5n",
            "YW1tYS5vbmVodWIuYXBpLnYxLmZhdm9yaXRlLkZhdm9yaXRlQ29udGVudCKq",
            "AQoPRmF2b3JpdGVDb250ZW50Ei8KBHVzZXIYASABKAsyHy5nYW1tYS5vbmVo",
            "dWIuYXBpLnYxLnR5cGVzLlVzZXJIABIiChhkaXJlY3RfY2FsbF9waG9uZV9u",
            "dW1iZXIYAiABKAlIABIxCgVncm91cBgDIAEoCzIgLmdhbW1hLm9uZWh1Yi5h",
            "cGkudjEudHlwZXMuR3JvdXBIAEIPCg1mYXZvcml0ZV90eXBlIhgKCkZhdm9y",
            "aXRlSWQSCgoCaWQYASABKAkiHQoPRmF2b3JpdGVHcm91cElkEgoKAmlkGAEg",
            "ASgJIpoBChRGYXZvcml0ZUNyZWF0ZWRFdmVudBI4CghmYXZvcml0ZRgBIAEo",
            "CzImLmdhbW1hLm9uZWh1Yi5hcGkudjEuZmF2b3JpdGUuRmF2b3JpdGUSSAoR",
            "ZmF2b3JpdGVfZ3JvdXBfaWQYAiABKAsyLS5nYW1tYS5vbmVodWIuYXBpLnYx",
            "LmZhdm9yaXRlLkZhdm9yaXRlR3JvdXBJZCJhChlGYXZvcml0ZUdyb3VwQ3Jl",
            "YXRlZEV2ZW50EkQKD2Zhdm9yaXRlX2dyb3VwcxgBIAMoCzIrLmdhbW1hLm9u",
            "ZWh1Yi5hcGkudjEuZmF2b3JpdGUuRmF2b3JpdGVHcm91cCJnChhGYXZvcml0",
            "ZU5hbWVDaGFuZ2VkRXZlbnQSPQoLZmF2b3JpdGVfaWQYASABKAsyKC5nYW1t",
            "YS5vbmVodWIuYXBpLnYxLmZhdm9yaXRlLkZhdm9yaXRlSWQSDAoEbmFtZRgC",
            "IAEoCSJ3Ch1GYXZvcml0ZUdyb3VwTmFtZUNoYW5nZWRFdmVudBJIChFmYXZv",
            "cml0ZV9ncm91cF9pZBgBIAEoCzItLmdhbW1hLm9uZWh1Yi5hcGkudjEuZmF2",
            "b3JpdGUuRmF2b3JpdGVHcm91cElkEgwKBG5hbWUYAiABKAkiuQEKHEZhdm9y",
            "aXRlUG9zaXRpb25DaGFuZ2VkRXZlbnQSPQoLZmF2b3JpdGVfaWQYASABKAsy",
            "KC5nYW1tYS5vbmVodWIuYXBpLnYxLmZhdm9yaXRlLkZhdm9yaXRlSWQSSAoR",
            "ZmF2b3JpdGVfZ3JvdXBfaWQYAiABKAsyLS5nYW1tYS5vbmVodWIuYXBpLnYx",
            "LmZhdm9yaXRlLkZhdm9yaXRlR3JvdXBJZBIQCghwb3NpdGlvbhgDIAEoBSJ/",
            "CiFGYXZvcml0ZUdyb3VwUG9zaXRpb25DaGFuZ2VkRXZlbnQSSAoRZmF2b3Jp",
            "dGVfZ3JvdXBfaWQYASABKAsyLS5nYW1tYS5vbmVodWIuYXBpLnYxLmZhdm9y",
            "aXRlLkZhdm9yaXRlR3JvdXBJZBIQCghwb3NpdGlvbhgCIAEoBSJVChRGYXZv",
            "cml0ZURlbGV0ZWRFdmVudBI9CgtmYXZvcml0ZV9pZBgBIAEoCzIoLmdhbW1h",
            "Lm9uZWh1Yi5hcGkudjEuZmF2b3JpdGUuRmF2b3JpdGVJZCJlChlGYXZvcml0",
            "ZUdyb3VwRGVsZXRlZEV2ZW50EkgKEWZhdm9yaXRlX2dyb3VwX2lkGAEgASgL",
            "Mi0uZ2FtbWEub25laHViLmFwaS52MS5mYXZvcml0ZS5GYXZvcml0ZUdyb3Vw",
            "SWQiXgoWRmF2b3JpdGVzUmVwbGFjZWRFdmVudBJECg9mYXZvcml0ZV9ncm91",
            "cHMYASADKAsyKy5nYW1tYS5vbmVodWIuYXBpLnYxLmZhdm9yaXRlLkZhdm9y",
            "aXRlR3JvdXAy8AcKD0Zhdm9yaXRlU2VydmljZRJaCgxHZXRGYXZvcml0ZXMS",
            "Fi5nb29nbGUucHJvdG9idWYuRW1wdHkaMi5nYW1tYS5vbmVodWIuYXBpLnYx",
            "LmZhdm9yaXRlLkdldEZhdm9yaXRlc1Jlc3BvbnNlEl0KDkNyZWF0ZUZhdm9y",
            "aXRlEjMuZ2FtbWEub25laHViLmFwaS52MS5mYXZvcml0ZS5DcmVhdGVGYXZv",
            "cml0ZVJlcXVlc3QaFi5nb29nbGUucHJvdG9idWYuRW1wdHkSZwoTQ3JlYXRl",
            "RmF2b3JpdGVHcm91cBI4LmdhbW1hLm9uZWh1Yi5hcGkudjEuZmF2b3JpdGUu",
            "Q3JlYXRlRmF2b3JpdGVHcm91cFJlcXVlc3QaFi5nb29nbGUucHJvdG9idWYu",
            "RW1wdHkSXQoOUmVuYW1lRmF2b3JpdGUSMy5nYW1tYS5vbmVodWIuYXBpLnYx",
            "LmZhdm9yaXRlLlJlbmFtZUZhdm9yaXRlUmVxdWVzdBoWLmdvb2dsZS5wcm90",
            "b2J1Zi5FbXB0eRJnChNSZW5hbWVGYXZvcml0ZUdyb3VwEjguZ2FtbWEub25l",
            "aHViLmFwaS52MS5mYXZvcml0ZS5SZW5hbWVGYXZvcml0ZUdyb3VwUmVxdWVz",
            "dBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJZCgxNb3ZlRmF2b3JpdGUSMS5n",
            "YW1tYS5vbmVodWIuYXBpLnYxLmZhdm9yaXRlLk1vdmVGYXZvcml0ZVJlcXVl",
            "c3QaFi5nb29nbGUucHJvdG9idWYuRW1wdHkSYwoRTW92ZUZhdm9yaXRlR3Jv",
            "dXASNi5nYW1tYS5vbmVodWIuYXBpLnYxLmZhdm9yaXRlLk1vdmVGYXZvcml0",
            "ZUdyb3VwUmVxdWVzdBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJdCg5EZWxl",
            "dGVGYXZvcml0ZRIzLmdhbW1hLm9uZWh1Yi5hcGkudjEuZmF2b3JpdGUuRGVs",
            "ZXRlRmF2b3JpdGVSZXF1ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5EmcK",
            "E0RlbGV0ZUZhdm9yaXRlR3JvdXASOC5nYW1tYS5vbmVodWIuYXBpLnYxLmZh",
            "dm9yaXRlLkRlbGV0ZUZhdm9yaXRlR3JvdXBSZXF1ZXN0GhYuZ29vZ2xlLnBy",
            "b3RvYnVmLkVtcHR5EmkKGFN1YnNjcmliZUZhdm9yaXRlc0V2ZW50cxIWLmdv",
            "b2dsZS5wcm90b2J1Zi5FbXB0eRozLmdhbW1hLm9uZWh1Yi5hcGkudjEuZmF2",
            "b3JpdGUuRmF2b3JpdGVFdmVudFJlc3BvbnNlMAFiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes and resolves cross-file type references against the
      // dependency array, which lists the Empty, Group, GroupId, User and UserId descriptors.
      // Reading those Descriptor properties first forces their own static constructors to run. The
      // outer GeneratedClrTypeInfo passes null for file-level enums and extensions, then 26
      // message entries, which are matched to the message declarations in the bytes by position.
      // Each entry gives the class, its static Parser, property names in field order, and oneof
      // names. NewFavorite groups UserId, DirectCallPhoneNumber and GroupId under the oneof Type.
      // MoveFavoriteRequest groups GroupPosition and Position under NewPosition. Reordering any
      // array breaks the mapping.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.GroupReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.GroupIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.UserReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.UserIdReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.CreateFavoriteRequest), global::Jalvotro.Onehub.Api.V1.Favorite.CreateFavoriteRequest.Parser, new[]{ "FavoriteGroupId", "NewFavorite" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.CreateFavoriteGroupRequest), global::Jalvotro.Onehub.Api.V1.Favorite.CreateFavoriteGroupRequest.Parser, new[]{ "Name", "Position", "Favorites" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.NewFavorite), global::Jalvotro.Onehub.Api.V1.Favorite.NewFavorite.Parser, new[]{ "Name", "Position", "UserId", "DirectCallPhoneNumber", "GroupId" }, new[]{ "Type" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.RenameFavoriteRequest), global::Jalvotro.Onehub.Api.V1.Favorite.RenameFavoriteRequest.Parser, new[]{ "FavoriteId", "Name" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.RenameFavoriteGroupRequest), global::Jalvotro.Onehub.Api.V1.Favorite.RenameFavoriteGroupRequest.Parser, new[]{ "FavoriteGroupId", "Name" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.MoveFavoriteRequest), global::Jalvotro.Onehub.Api.V1.Favorite.MoveFavoriteRequest.Parser, new[]{ "FavoriteId", "GroupPosition", "Position" }, new[]{ "NewPosition" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.NewGroupPosition), global::Jalvotro.Onehub.Api.V1.Favorite.NewGroupPosition.Parser, new[]{ "FavoriteGroupId", "Position" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.MoveFavoriteGroupRequest), global::Jalvotro.Onehub.Api.V1.Favorite.MoveFavoriteGroupRequest.Parser, new[]{ "FavoriteGroupId", "Position" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.DeleteFavoriteRequest), global::Jalvotro.Onehub.Api.V1.Favorite.DeleteFavoriteRequest.Parser, new[]{ "FavoriteId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.DeleteFavoriteGroupRequest), global::Jalvotro.Onehub.Api.V1.Favorite.DeleteFavoriteGroupRequest.Parser, new[]{ "FavoriteGroupId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.GetFavoritesResponse), global::Jalvotro.Onehub.Api.V1.Favorite.GetFavoritesResponse.Parser, new[]{ "FavoriteGroups" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteEventResponse), global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteEventResponse.Parser, new[]{ "FavoriteCreated", "FavoriteGroupCreated", "FavoriteNameChanged", "FavoriteGroupNameChanged", "FavoritePositionChanged", "FavoriteGroupPositionChanged", "FavoriteDeleted", "FavoriteGroupDeleted", "FavoritesReplaced" }, new[]{ "FavoriteEvent" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteGroup), global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteGroup.Parser, new[]{ "FavoriteGroupId", "Name", "Position", "Favorites" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.Favorite), global::Jalvotro.Onehub.Api.V1.Favorite.Favorite.Parser, new[]{ "FavoriteId", "Name", "Position", "FavoriteContent" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteContent), global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteContent.Parser, new[]{ "User", "DirectCallPhoneNumber", "Group" }, new[]{ "FavoriteType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteId), global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteId.Parser, new[]{ "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteGroupId), global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteGroupId.Parser, new[]{ "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteCreatedEvent), global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteCreatedEvent.Parser, new[]{ "Favorite", "FavoriteGroupId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteGroupCreatedEvent), global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteGroupCreatedEvent.Parser, new[]{ "FavoriteGroups" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteNameChangedEvent), global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteNameChangedEvent.Parser, new[]{ "FavoriteId", "Name" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteGroupNameChangedEvent), global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteGroupNameChangedEvent.Parser, new[]{ "FavoriteGroupId", "Name" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.FavoritePositionChangedEvent), global::Jalvotro.Onehub.Api.V1.Favorite.FavoritePositionChangedEvent.Parser, new[]{ "FavoriteId", "FavoriteGroupId", "Position" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteGroupPositionChangedEvent), global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteGroupPositionChangedEvent.Parser, new[]{ "FavoriteGroupId", "Position" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteDeletedEvent), global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteDeletedEvent.Parser, new[]{ "FavoriteId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteGroupDeletedEvent), global::Jalvotro.Onehub.Api.V1.Favorite.FavoriteGroupDeletedEvent.Parser, new[]{ "FavoriteGroupId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Favorite.FavoritesReplacedEvent), global::Jalvotro.Onehub.Api.V1.Favorite.FavoritesReplacedEvent.Parser, new[]{ "FavoriteGroups" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
