#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Types {

  /// <summary>Holder for reflection information generated from typedefs/user.proto</summary>
  public static partial class UserReflection {

    #region Descriptor
    /// <summary>File descriptor for typedefs/user.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the cached instance without locking. The static constructor has already assigned
      // it before any member of the class is reached, so this getter does not see null.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only by the static constructor and read only through Descriptor, so every caller
    /// shares the one instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;
    /// <summary>
    /// The CLR runs this once, thread-safely, on first use of the class. If decoding or building
    /// throws, the error surfaces as a TypeInitializationException, and the class stays unusable
    /// for the rest of the process.
    /// </summary>
    static UserReflection() {
      // The serialized descriptor is split into string chunks and joined back before decoding.
      // These characters must stay exactly as they are, because any change alters the descriptor
      // or makes FromBase64String throw a FormatException.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChN0eXBlZGVmcy91c2VyLnByb3RvEhlnYW1tYS5vbmVodWIuYXBpLnYxLnR5",
            "cGVzGhl0eXBlZGVmcy9maWxlX2NodW5rLnByb3RvGh50eXBlZGVmcy9vcmRl",
            "cl9kaXJlY3Rpb24ucHJvdG8aG3R5cGVkZWZzL3Bob25lX251bWJlci5wcm90",
            "bxoedHlwZWRlZnMvcGhvbmVfbnVtYmVyX2lkLnByb3RvGhZ0eXBlZGVmcy91",
            "c2VyX2lkLnByb3RvItgDCgRVc2VyEjIKB3VzZXJfaWQYASABKAsyIS5nYW1t",
            "YS5vbmVodWIuYXBpLnYxLnR5cGVzLlVzZXJJZBISCgpmaXJzdF9uYW1lGAIg",
            "ASgJEhEKCWxhc3RfbmFtZRgDIAEoCRINCgVlbWFpbBgEIAEoCRITCgthdmF0",
            "YXJfaGFzaBgFIAEoCRJXCiBwcmltYXJ5X2ludGVybmFsX3Bob25lX251bWJl",
            "cl9pZBgGIAEoCzIoLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuUGhvbmVO",
            "dW1iZXJJZEgAiAEBElcKIHByaW1hcnlfZXh0ZXJuYWxfcGhvbmVfbnVtYmVy",
            "X2lkGAcgASgLMiguZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5QaG9uZU51",
            "bWJlcklkSAGIAQESPQoNcGhvbmVfbnVtYmVycxgIIAMoCzImLmdhbW1hLm9u",
            "ZWh1Yi5hcGkudjEudHlwZXMuUGhvbmVOdW1iZXISFgoOZWRnZV9ub2RlX25h",
            "bWUYCSABKAlCIwohX3ByaW1hcnlfaW50ZXJuYWxfcGhvbmVfbnVtYmVyX2lk",
            "QiMKIV9wcmltYXJ5X2V4dGVybmFsX3Bob25lX251bWJlcl9pZCJACg9HZXRV",
            "c2VyUmVzcG9uc2USLQoEdXNlchgBIAEoCzIfLmdhbW1hLm9uZWh1Yi5hcGku",
            "djEudHlwZXMuVXNlciJECg5HZXRVc2VyUmVxdWVzdBIyCgd1c2VyX2lkGAEg",
            "ASgLMiEuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Vc2VySWQirgEKD0dl",
            "dFVzZXJzUmVxdWVzdBINCgVsaW1pdBgBIAEoBRIOCgZvZmZzZXQYAiABKAUS",
            "OAoIb3JkZXJfYnkYAyABKA4yJi5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVz",
            "LlVzZXJPcmRlckJ5EkIKD29yZGVyX2RpcmVjdGlvbhgEIAEoDjIpLmdhbW1h",
            "Lm9uZWh1Yi5hcGkudjEudHlwZXMuT3JkZXJEaXJlY3Rpb24ibwoSU2VhcmNo",
            "VXNlcnNSZXF1ZXN0EhMKC3NlYXJjaF90ZXJtGAEgASgJEkQKEXVzZXJfc2Vh",
            "cmNoX3R5cGVzGAIgAygOMikuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5V",
            "c2VyU2VhcmNoVHlwZSJGChBHZXRBdmF0YXJSZXF1ZXN0EjIKB3VzZXJfaWQY",
            "ASABKAsyIS5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLlVzZXJJZCJCChBH",
            "ZXRVc2Vyc1Jlc3BvbnNlEi4KBXVzZXJzGAEgAygLMh8uZ2FtbWEub25laHVi",
            "LmFwaS52MS50eXBlcy5Vc2VyIkUKE1NlYXJjaFVzZXJzUmVzcG9uc2USLgoF",
            "dXNlcnMYASADKAsyHy5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLlVzZXIi",
            "TwoRR2V0QXZhdGFyUmVzcG9uc2USOgoMYXZhdGFyX2NodW5rGAEgASgLMiQu",
            "Z2FtbWEub25laHViLmFwaS52MS50eXBlcy5GaWxlQ2h1bmsimwMKEVVzZXJF",
            "dmVudFJlc3BvbnNlEkMKDHVzZXJfY3JlYXRlZBgBIAEoCzIrLmdhbW1hLm9u",
            "ZWh1Yi5hcGkudjEudHlwZXMuVXNlckNyZWF0ZWRFdmVudEgAEkwKEXVzZXJf",
            "bmFtZV9jaGFuZ2VkGAIgASgLMi8uZ2FtbWEub25laHViLmFwaS52MS50eXBl",
            "cy5Vc2VyTmFtZUNoYW5nZWRFdmVudEgAEk4KEnVzZXJfZW1haWxfY2hhbmdl",
            "ZBgDIAEoCzIwLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuVXNlckVtYWls",
            "Q2hhbmdlZEV2ZW50SAASUAoTdXNlcl9hdmF0YXJfY2hhbmdlZBgEIAEoCzIx",
            "LmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuVXNlckF2YXRhckNoYW5nZWRF",
            "dmVudEgAEkMKDHVzZXJfZGVsZXRlZBgFIAEoCzIrLmdhbW1hLm9uZWh1Yi5h",
            "cGkudjEudHlwZXMuVXNlckRlbGV0ZWRFdmVudEgAQgwKCnVzZXJfZXZlbnQi",
            "QQoQVXNlckNyZWF0ZWRFdmVudBItCgR1c2VyGAEgASgLMh8uZ2FtbWEub25l",
            "aHViLmFwaS52MS50eXBlcy5Vc2VyInEKFFVzZXJOYW1lQ2hhbmdlZEV2ZW50",
            "EjIKB3VzZXJfaWQYASABKAsyIS5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVz",
            "LlVzZXJJZBISCgpmaXJzdF9uYW1lGAIgASgJEhEKCWxhc3RfbmFtZRgDIAEo",
            "CSJaChVVc2VyRW1haWxDaGFuZ2VkRXZlbnQSMgoHdXNlcl9pZBgBIAEoCzIh",
            "LmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuVXNlcklkEg0KBWVtYWlsGAIg",
            "ASgJImEKFlVzZXJBdmF0YXJDaGFuZ2VkRXZlbnQSMgoHdXNlcl9pZBgBIAEo",
            "CzIhLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuVXNlcklkEhMKC2F2YXRh",
            "cl9oYXNoGAIgASgJIkYKEFVzZXJEZWxldGVkRXZlbnQSMgoHdXNlcl9pZBgB",
            "IAEoCzIhLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuVXNlcklkKmcKC1Vz",
            "ZXJPcmRlckJ5Eh0KGVVTRVJfT1JERVJfQllfVU5TUEVDSUZJRUQQABIcChhV",
            "U0VSX09SREVSX0JZX0ZJUlNUX05BTUUQARIbChdVU0VSX09SREVSX0JZX0xB",
            "U1RfTkFNRRACKsgBCg5Vc2VyU2VhcmNoVHlwZRIgChxVU0VSX1NFQVJDSF9U",
            "WVBFX1VOU1BFQ0lGSUVEEAASGQoVVVNFUl9TRUFSQ0hfVFlQRV9OQU1FEAES",
            "GgoWVVNFUl9TRUFSQ0hfVFlQRV9FTUFJTBACEiEKHVVTRVJfU0VBUkNIX1RZ",
            "UEVfUEhPTkVfTlVNQkVSEAMSHAoYVVNFUl9TRUFSQ0hfVFlQRV9DSEFUX0lE",
            "EAQSHAoYVVNFUl9TRUFSQ0hfVFlQRV9VU0VSX0lEEAViBnByb3RvMw=="));
      // Reading each dependency's Descriptor first runs that class's static constructor, so those
      // descriptors exist before this one is built against them. The type info lists the enums
      // UserOrderBy and UserSearchType, then no extensions, then fifteen message types. The
      // library pairs these by position with the definitions in the bytes, so their order must
      // match. Each name array maps fields to C# properties, for example User's ninth entry to
      // EdgeNodeName. The fourth argument names oneofs: User has two, named after its primary
      // phone number id properties. UserEventResponse has UserEvent, which holds at most one of
      // its five event fields.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Jalvotro.Onehub.Api.V1.Types.FileChunkReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.OrderDirectionReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.PhoneNumberReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.PhoneNumberIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.UserIdReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Jalvotro.Onehub.Api.V1.Types.UserOrderBy), typeof(global::Jalvotro.Onehub.Api.V1.Types.UserSearchType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Types.User), global::Jalvotro.Onehub.Api.V1.Types.User.Parser, new[]{ "UserId", "FirstName", "LastName", "Email", "AvatarHash", "PrimaryInternalPhoneNumberId", "PrimaryExternalPhoneNumberId", "PhoneNumbers", "EdgeNodeName" }, new[]{ "PrimaryInternalPhoneNumberId", "PrimaryExternalPhoneNumberId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Types.GetUserResponse), global::Jalvotro.Onehub.Api.V1.Types.GetUserResponse.Parser, new[]{ "User" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Types.GetUserRequest), global::Jalvotro.Onehub.Api.V1.Types.GetUserRequest.Parser, new[]{ "UserId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Types.GetUsersRequest), global::Jalvotro.Onehub.Api.V1.Types.GetUsersRequest.Parser, new[]{ "Limit", "Offset", "OrderBy", "OrderDirection" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Types.SearchUsersRequest), global::Jalvotro.Onehub.Api.V1.Types.SearchUsersRequest.Parser, new[]{ "SearchTerm", "UserSearchTypes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Types.GetAvatarRequest), global::Jalvotro.Onehub.Api.V1.Types.GetAvatarRequest.Parser, new[]{ "UserId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Types.GetUsersResponse), global::Jalvotro.Onehub.Api.V1.Types.GetUsersResponse.Parser, new[]{ "Users" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Types.SearchUsersResponse), global::Jalvotro.Onehub.Api.V1.Types.SearchUsersResponse.Parser, new[]{ "Users" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Types.GetAvatarResponse), global::Jalvotro.Onehub.Api.V1.Types.GetAvatarResponse.Parser, new[]{ "AvatarChunk" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Types.UserEventResponse), global::Jalvotro.Onehub.Api.V1.Types.UserEventResponse.Parser, new[]{ "UserCreated", "UserNameChanged", "UserEmailChanged", "UserAvatarChanged", "UserDeleted" }, new[]{ "UserEvent" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Types.UserCreatedEvent), global::Jalvotro.Onehub.Api.V1.Types.UserCreatedEvent.Parser, new[]{ "User" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Types.UserNameChangedEvent), global::Jalvotro.Onehub.Api.V1.Types.UserNameChangedEvent.Parser, new[]{ "UserId", "FirstName", "LastName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Types.UserEmailChangedEvent), global::Jalvotro.Onehub.Api.V1.Types.UserEmailChangedEvent.Parser, new[]{ "UserId", "Email" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Types.UserAvatarChangedEvent), global::Jalvotro.Onehub.Api.V1.Types.UserAvatarChangedEvent.Parser, new[]{ "UserId", "AvatarHash" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Types.UserDeletedEvent), global::Jalvotro.Onehub.Api.V1.Types.UserDeletedEvent.Parser, new[]{ "UserId" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
