#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Presence
{
    /// <summary>Holder for reflection information generated from proxy/presence_proxy.proto.</summary>
    public static class PresenceProxyReflection
    {
        #region Generated static fields and initializer
        /// <summary>
        /// Backing store for Descriptor, written only once, inside the static constructor. The
        /// runtime runs that constructor before any static member of this class is first used, so
        /// normal reads through the property see the built descriptor rather than the field's
        /// default. The field is not readonly, but no code in this class writes it again after
        /// construction. Anyone changing this should keep that single assignment, because message
        /// descriptors resolved from this file are expected to be stable for the life of the
        /// process.
        /// </summary>
        static pbr::FileDescriptor descriptor;
        /// <summary>File descriptor for proxy/presence_proxy.proto.</summary>
        public static pbr::FileDescriptor Descriptor
        {
            // Returns the cached descriptor without rebuilding it, so repeated reads cost only a
            // field load and always yield the same object. Because this getter touches a static
            // member, the first call anywhere triggers the static constructor, which decodes the
            // payload and links the dependencies. Any failure there surfaces as a
            // TypeInitializationException at that first access. After such a failure the class
            // stays unusable for the rest of the process.
            get { return descriptor; }
        }
        /// <summary>
        /// Runs once per process before the first static access. The dependency array reads the
        /// Descriptor property of each imported schema's holder class, which runs their static
        /// constructors first. Those descriptors therefore already exist when this file is linked
        /// against them. The order of that array and of the type-info lists below is not free:
        /// FromGeneratedCode pairs the CLR enums and message infos with the schema's declared enums
        /// and messages by position. Reordering the enum list or moving one message entry would
        /// therefore bind a descriptor to the wrong class or parser.
        /// </summary>
        static PresenceProxyReflection()
        {
            // Arguments are the descriptor bytes, the six dependency descriptors, and one
            // GeneratedClrTypeInfo for the file. The file-level info lists the enum types
            // TelephonyState, ChatState and PresenceDetailType, passes null for extensions, and
            // ends with one entry per message. Each message entry gives its CLR type and static
            // Parser, its property names in field order, and its oneof names or null, followed by
            // nulls for nested enums, extensions and nested types. For example,
            // SubscribePresenceStatesRequest names three properties and the oneof PresenceIds,
            // while ChatStateChangedEvent passes null because it has no oneof. TelephonyDetails
            // uses the property name TelephonyDetails_, since C# forbids a member named like its
            // enclosing type.
            descriptor = pbr::FileDescriptor.FromGeneratedCode(
                global::System.Convert.FromBase64String(
                    string.Concat("Chpwcm94eS9wcmVzZW5jZV9wcm94eS5wcm90bxIcZ2FtbWEub25laHViLmFw",
                        "aS52MS5wcmVzZW5jZRobZ29vZ2xlL3Byb3RvYnVmL2VtcHR5LnByb3RvGh5n",
                        "b29nbGUvcHJvdG9idWYvZHVyYXRpb24ucHJvdG8aFnR5cGVkZWZzL3VzZXJf",
                        "aWQucHJvdG8aF3R5cGVkZWZzL2dyb3VwX2lkLnByb3RvGhd0eXBlZGVmcy9y",
                        "ZWRpcmVjdC5wcm90bxoZdHlwZWRlZnMvY2FsbF9zdGF0ZS5wcm90byLWAQoe",
                        "U3Vic2NyaWJlUHJlc2VuY2VTdGF0ZXNSZXF1ZXN0EkAKDHVzZXJfaWRfbGlz",
                        "dBgBIAEoCzIoLmdhbW1hLm9uZWh1Yi5hcGkudjEucHJlc2VuY2UuVXNlcklk",
                        "TGlzdEgAEkIKDWdyb3VwX2lkX2xpc3QYAiABKAsyKS5nYW1tYS5vbmVodWIu",
                        "YXBpLnYxLnByZXNlbmNlLkdyb3VwSWRMaXN0SAASHgoWcmV0dXJuX3ByZXNl",
                        "bmNlX3N0YXRlcxgDIAEoCEIOCgxwcmVzZW5jZV9pZHMiuAEKIFVuc3Vic2Ny",
                        "aWJlUHJlc2VuY2VTdGF0ZXNSZXF1ZXN0EkAKDHVzZXJfaWRfbGlzdBgBIAEo",
                        "CzIoLmdhbW1hLm9uZWh1Yi5hcGkudjEucHJlc2VuY2UuVXNlcklkTGlzdEgA",
                        "EkIKDWdyb3VwX2lkX2xpc3QYAiABKAsyKS5nYW1tYS5vbmVodWIuYXBpLnYx",
                        "LnByZXNlbmNlLkdyb3VwSWRMaXN0SABCDgoMcHJlc2VuY2VfaWRzIuMBChlH",
                        "ZXRQcmVzZW5jZURldGFpbHNSZXF1ZXN0EjQKB3VzZXJfaWQYASABKAsyIS5n",
                        "YW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLlVzZXJJZEgAEjYKCGdyb3VwX2lk",
                        "GAIgASgLMiIuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Hcm91cElkSAAS",
                        "TgoUcHJlc2VuY2VfZGV0YWlsX3R5cGUYAyABKA4yMC5nYW1tYS5vbmVodWIu",
                        "YXBpLnYxLnByZXNlbmNlLlByZXNlbmNlRGV0YWlsVHlwZUIICgZ0YXJnZXQi",
                        "ZwofU3Vic2NyaWJlUHJlc2VuY2VTdGF0ZXNSZXNwb25zZRJECg9wcmVzZW5j",
                        "ZV9zdGF0ZXMYASADKAsyKy5nYW1tYS5vbmVodWIuYXBpLnYxLnByZXNlbmNl",
                        "LlByZXNlbmNlU3RhdGUixwEKGkdldFByZXNlbmNlRGV0YWlsc1Jlc3BvbnNl",
                        "EksKEXRlbGVwaG9ueV9kZXRhaWxzGAEgASgLMi4uZ2FtbWEub25laHViLmFw",
                        "aS52MS5wcmVzZW5jZS5UZWxlcGhvbnlEZXRhaWxzSAASSQoQcmVkaXJlY3Rf",
                        "ZGV0YWlscxgCIAEoCzItLmdhbW1hLm9uZWh1Yi5hcGkudjEucHJlc2VuY2Uu",
                        "UmVkaXJlY3REZXRhaWxzSABCEQoPcHJlc2VuY2VfZGV0YWlsIsUFChVQcmVz",
                        "ZW5jZUV2ZW50UmVzcG9uc2USXwoZcHJlc2VuY2Vfc3RhdGVfc3Vic2NyaWJl",
                        "ZBgCIAEoCzI6LmdhbW1hLm9uZWh1Yi5hcGkudjEucHJlc2VuY2UuUHJlc2Vu",
                        "Y2VTdGF0ZVN1YnNjcmliZWRFdmVudEgAElsKF3RlbGVwaG9ueV9zdGF0ZV9j",
                        "aGFuZ2VkGAMgASgLMjguZ2FtbWEub25laHViLmFwaS52MS5wcmVzZW5jZS5U",
                        "ZWxlcGhvbnlTdGF0ZUNoYW5nZWRFdmVudEgAElEKEmNoYXRfc3RhdGVfY2hh",
                        "bmdlZBgEIAEoCzIzLmdhbW1hLm9uZWh1Yi5hcGkudjEucHJlc2VuY2UuQ2hh",
                        "dFN0YXRlQ2hhbmdlZEV2ZW50SAASYAoaY2hhdF9zdGF0ZV9tZXNzYWdlX2No",
                        "YW5nZWQYBSABKAsyOi5nYW1tYS5vbmVodWIuYXBpLnYxLnByZXNlbmNlLkNo",
                        "YXRTdGF0ZU1lc3NhZ2VDaGFuZ2VkRXZlbnRIABJlCh1kb19ub3RfZGlzdHVy",
                        "Yl9zdGF0dXNfY2hhbmdlZBgGIAEoCzI8LmdhbW1hLm9uZWh1Yi5hcGkudjEu",
                        "cHJlc2VuY2UuRG9Ob3REaXN0dXJiU3RhdHVzQ2hhbmdlZEV2ZW50SAASWwoX",
                        "cmVkaXJlY3Rfc3RhdHVzX2NoYW5nZWQYByABKAsyOC5nYW1tYS5vbmVodWIu",
                        "YXBpLnYxLnByZXNlbmNlLlJlZGlyZWN0U3RhdHVzQ2hhbmdlZEV2ZW50SAAS",
                        "YwobcHJlc2VuY2Vfc3RhdGVfdW5zdWJzY3JpYmVkGAggASgLMjwuZ2FtbWEu",
                        "b25laHViLmFwaS52MS5wcmVzZW5jZS5QcmVzZW5jZVN0YXRlVW5zdWJzY3Jp",
                        "YmVkRXZlbnRIAEIQCg5wcmVzZW5jZV9ldmVudCJjChxQcmVzZW5jZVN0YXRl",
                        "U3Vic2NyaWJlZEV2ZW50EkMKDnByZXNlbmNlX3N0YXRlGAEgASgLMisuZ2Ft",
                        "bWEub25laHViLmFwaS52MS5wcmVzZW5jZS5QcmVzZW5jZVN0YXRlItsBChpU",
                        "ZWxlcGhvbnlTdGF0ZUNoYW5nZWRFdmVudBI0Cgd1c2VyX2lkGAEgASgLMiEu",
                        "Z2FtbWEub25laHViLmFwaS52MS50eXBlcy5Vc2VySWRIABI2Cghncm91cF9p",
                        "ZBgCIAEoCzIiLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuR3JvdXBJZEgA",
                        "EkUKD3RlbGVwaG9ueV9zdGF0ZRgDIAEoDjIsLmdhbW1hLm9uZWh1Yi5hcGku",
                        "djEucHJlc2VuY2UuVGVsZXBob255U3RhdGVCCAoGdGFyZ2V0IogBChVDaGF0",
                        "U3RhdGVDaGFuZ2VkRXZlbnQSMgoHdXNlcl9pZBgBIAEoCzIhLmdhbW1hLm9u",
                        "ZWh1Yi5hcGkudjEudHlwZXMuVXNlcklkEjsKCmNoYXRfc3RhdGUYAiABKA4y",
                        "Jy5nYW1tYS5vbmVodWIuYXBpLnYxLnByZXNlbmNlLkNoYXRTdGF0ZSJuChxD",
                        "aGF0U3RhdGVNZXNzYWdlQ2hhbmdlZEV2ZW50EjIKB3VzZXJfaWQYASABKAsy",
                        "IS5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLlVzZXJJZBIaChJjaGF0X3N0",
                        "YXRlX21lc3NhZ2UYAiABKAkiaQoeRG9Ob3REaXN0dXJiU3RhdHVzQ2hhbmdl",
                        "ZEV2ZW50EjIKB3VzZXJfaWQYASABKAsyIS5nYW1tYS5vbmVodWIuYXBpLnYx",
                        "LnR5cGVzLlVzZXJJZBITCgtkbmRfZW5hYmxlZBgCIAEoCCKuAQoaUmVkaXJl",
                        "Y3RTdGF0dXNDaGFuZ2VkRXZlbnQSNAoHdXNlcl9pZBgBIAEoCzIhLmdhbW1h",
                        "Lm9uZWh1Yi5hcGkudjEudHlwZXMuVXNlcklkSAASNgoIZ3JvdXBfaWQYAiAB",
                        "KAsyIi5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLkdyb3VwSWRIABIYChBy",
                        "ZWRpcmVjdF9lbmFibGVkGAMgASgIQggKBnRhcmdldCKYAQoeUHJlc2VuY2VT",
                        "dGF0ZVVuc3Vic2NyaWJlZEV2ZW50EjQKB3VzZXJfaWQYASABKAsyIS5nYW1t",
                        "YS5vbmVodWIuYXBpLnYxLnR5cGVzLlVzZXJJZEgAEjYKCGdyb3VwX2lkGAIg",
                        "ASgLMiIuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Hcm91cElkSABCCAoG",
                        "dGFyZ2V0IsMBCg1QcmVzZW5jZVN0YXRlEk4KE3VzZXJfcHJlc2VuY2Vfc3Rh",
                        "dGUYASABKAsyLy5nYW1tYS5vbmVodWIuYXBpLnYxLnByZXNlbmNlLlVzZXJQ",
                        "cmVzZW5jZVN0YXRlSAASUAoUZ3JvdXBfcHJlc2VuY2Vfc3RhdGUYAiABKAsy",
                        "MC5nYW1tYS5vbmVodWIuYXBpLnYxLnByZXNlbmNlLkdyb3VwUHJlc2VuY2VT",
                        "dGF0ZUgAQhAKDnByZXNlbmNlX3N0YXRlIpYCChFVc2VyUHJlc2VuY2VTdGF0",
                        "ZRIyCgd1c2VyX2lkGAEgASgLMiEuZ2FtbWEub25laHViLmFwaS52MS50eXBl",
                        "cy5Vc2VySWQSRQoPdGVsZXBob255X3N0YXRlGAIgASgOMiwuZ2FtbWEub25l",
                        "aHViLmFwaS52MS5wcmVzZW5jZS5UZWxlcGhvbnlTdGF0ZRI7CgpjaGF0X3N0",
                        "YXRlGAMgASgOMicuZ2FtbWEub25laHViLmFwaS52MS5wcmVzZW5jZS5DaGF0",
                        "U3RhdGUSGgoSY2hhdF9zdGF0ZV9tZXNzYWdlGAQgASgJEhMKC2RuZF9lbmFi",
                        "bGVkGAUgASgIEhgKEHJlZGlyZWN0X2VuYWJsZWQYBiABKAgiqwEKEkdyb3Vw",
                        "UHJlc2VuY2VTdGF0ZRI0Cghncm91cF9pZBgBIAEoCzIiLmdhbW1hLm9uZWh1",
                        "Yi5hcGkudjEudHlwZXMuR3JvdXBJZBJFCg90ZWxlcGhvbnlfc3RhdGUYAiAB",
                        "KA4yLC5nYW1tYS5vbmVodWIuYXBpLnYxLnByZXNlbmNlLlRlbGVwaG9ueVN0",
                        "YXRlEhgKEHJlZGlyZWN0X2VuYWJsZWQYAyABKAgiXAoQVGVsZXBob255RGV0",
                        "YWlscxJIChF0ZWxlcGhvbnlfZGV0YWlscxgBIAMoCzItLmdhbW1hLm9uZWh1",
                        "Yi5hcGkudjEucHJlc2VuY2UuVGVsZXBob255RGV0YWlsIp0BCg9UZWxlcGhv",
                        "bnlEZXRhaWwSEwoLZGVzY3JpcHRpb24YASABKAkSDgoGbnVtYmVyGAIgASgJ",
                        "EjgKCmNhbGxfc3RhdGUYAyABKA4yJC5nYW1tYS5vbmVodWIuYXBpLnYxLnR5",
                        "cGVzLkNhbGxTdGF0ZRIrCghkdXJhdGlvbhgEIAEoCzIZLmdvb2dsZS5wcm90",
                        "b2J1Zi5EdXJhdGlvbiJJCg9SZWRpcmVjdERldGFpbHMSNgoJcmVkaXJlY3Rz",
                        "GAEgAygLMiMuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5SZWRpcmVjdCJB",
                        "CgpVc2VySWRMaXN0EjMKCHVzZXJfaWRzGAEgAygLMiEuZ2FtbWEub25laHVi",
                        "LmFwaS52MS50eXBlcy5Vc2VySWQiRAoLR3JvdXBJZExpc3QSNQoJZ3JvdXBf",
                        "aWRzGAEgAygLMiIuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Hcm91cElk",
                        "KssBCg5UZWxlcGhvbnlTdGF0ZRIfChtURUxFUEhPTllfU1RBVEVfVU5TUEVD",
                        "SUZJRUQQABIfChtURUxFUEhPTllfU1RBVEVfVU5BVkFJTEFCTEUQARIdChlU",
                        "RUxFUEhPTllfU1RBVEVfQVZBSUxBQkxFEAISGwoXVEVMRVBIT05ZX1NUQVRF",
                        "X1JJTkdJTkcQAxIaChZURUxFUEhPTllfU1RBVEVfQUNUSVZFEAQSHwobVEVM",
                        "RVBIT05ZX1NUQVRFX1FVRVVFX1BBVVNFEAUqzQEKCUNoYXRTdGF0ZRIaChZD",
                        "SEFUX1NUQVRFX1VOU1BFQ0lGSUVEEAASGgoWQ0hBVF9TVEFURV9VTkFWQUlM",
                        "QUJMRRABEhgKFENIQVRfU1RBVEVfQVZBSUxBQkxFEAISHAoYQ0hBVF9TVEFU",
                        "RV9GUkVFX0ZPUl9DSEFUEAMSEwoPQ0hBVF9TVEFURV9BV0FZEAQSHAoYQ0hB",
                        "VF9TVEFURV9FWFRFTkRFRF9BV0FZEAUSHQoZQ0hBVF9TVEFURV9ET19OT1Rf",
                        "RElTVFVSQhAGKoEBChJQcmVzZW5jZURldGFpbFR5cGUSJAogUFJFU0VOQ0Vf",
                        "REVUQUlMX1RZUEVfVU5TUEVDSUZJRUQQABIiCh5QUkVTRU5DRV9ERVRBSUxf",
                        "VFlQRV9URUxFUEhPTlkQARIhCh1QUkVTRU5DRV9ERVRBSUxfVFlQRV9SRURJ",
                        "UkVDVBACMpMECg9QcmVzZW5jZVNlcnZpY2USlgEKF1N1YnNjcmliZVByZXNl",
                        "bmNlU3RhdGVzEjwuZ2FtbWEub25laHViLmFwaS52MS5wcmVzZW5jZS5TdWJz",
                        "Y3JpYmVQcmVzZW5jZVN0YXRlc1JlcXVlc3QaPS5nYW1tYS5vbmVodWIuYXBp",
                        "LnYxLnByZXNlbmNlLlN1YnNjcmliZVByZXNlbmNlU3RhdGVzUmVzcG9uc2US",
                        "cwoZVW5zdWJzY3JpYmVQcmVzZW5jZVN0YXRlcxI+LmdhbW1hLm9uZWh1Yi5h",
                        "cGkudjEucHJlc2VuY2UuVW5zdWJzY3JpYmVQcmVzZW5jZVN0YXRlc1JlcXVl",
                        "c3QaFi5nb29nbGUucHJvdG9idWYuRW1wdHkShwEKEkdldFByZXNlbmNlRGV0",
                        "YWlscxI3LmdhbW1hLm9uZWh1Yi5hcGkudjEucHJlc2VuY2UuR2V0UHJlc2Vu",
                        "Y2VEZXRhaWxzUmVxdWVzdBo4LmdhbW1hLm9uZWh1Yi5hcGkudjEucHJlc2Vu",
                        "Y2UuR2V0UHJlc2VuY2VEZXRhaWxzUmVzcG9uc2USaAoXU3Vic2NyaWJlUHJl",
                        "c2VuY2VFdmVudHMSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaMy5nYW1tYS5v",
                        "bmVodWIuYXBpLnYxLnByZXNlbmNlLlByZXNlbmNlRXZlbnRSZXNwb25zZTAB",
                        "YgZwcm90bzM="))
                , new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.DurationReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.UserIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.GroupIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.RedirectReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.CallStateReflection.Descriptor, },
            new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Jalvotro.Onehub.Api.V1.Presence.TelephonyState), typeof(global::Jalvotro.Onehub.Api.V1.Presence.ChatState), typeof(global::Jalvotro.Onehub.Api.V1.Presence.PresenceDetailType), }, null, new pbr::GeneratedClrTypeInfo[] {
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.SubscribePresenceStatesRequest), global::Jalvotro.Onehub.Api.V1.Presence.SubscribePresenceStatesRequest.Parser, new[]{ "UserIdList", "GroupIdList", "ReturnPresenceStates" }, new[]{ "PresenceIds" }, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.UnsubscribePresenceStatesRequest), global::Jalvotro.Onehub.Api.V1.Presence.UnsubscribePresenceStatesRequest.Parser, new[]{ "UserIdList", "GroupIdList" }, new[]{ "PresenceIds" }, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.GetPresenceDetailsRequest), global::Jalvotro.Onehub.Api.V1.Presence.GetPresenceDetailsRequest.Parser, new[]{ "UserId", "GroupId", "PresenceDetailType" }, new[]{ "Target" }, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.SubscribePresenceStatesResponse), global::Jalvotro.Onehub.Api.V1.Presence.SubscribePresenceStatesResponse.Parser, new[]{ "PresenceStates" }, null, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.GetPresenceDetailsResponse), global::Jalvotro.Onehub.Api.V1.Presence.GetPresenceDetailsResponse.Parser, new[]{ "TelephonyDetails", "RedirectDetails" }, new[]{ "PresenceDetail" }, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.PresenceEventResponse), global::Jalvotro.Onehub.Api.V1.Presence.PresenceEventResponse.Parser, new[]{ "PresenceStateSubscribed", "TelephonyStateChanged", "ChatStateChanged", "ChatStateMessageChanged", "DoNotDisturbStatusChanged", "RedirectStatusChanged", "PresenceStateUnsubscribed" }, new[]{ "PresenceEvent" }, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.PresenceStateSubscribedEvent), global::Jalvotro.Onehub.Api.V1.Presence.PresenceStateSubscribedEvent.Parser, new[]{ "PresenceState" }, null, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.TelephonyStateChangedEvent), global::Jalvotro.Onehub.Api.V1.Presence.TelephonyStateChangedEvent.Parser, new[]{ "UserId", "GroupId", "TelephonyState" }, new[]{ "Target" }, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.ChatStateChangedEvent), global::Jalvotro.Onehub.Api.V1.Presence.ChatStateChangedEvent.Parser, new[]{ "UserId", "ChatState" }, null, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.ChatStateMessageChangedEvent), global::Jalvotro.Onehub.Api.V1.Presence.ChatStateMessageChangedEvent.Parser, new[]{ "UserId", "ChatStateMessage" }, null, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.DoNotDisturbStatusChangedEvent), global::Jalvotro.Onehub.Api.V1.Presence.DoNotDisturbStatusChangedEvent.Parser, new[]{ "UserId", "DndEnabled" }, null, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.RedirectStatusChangedEvent), global::Jalvotro.Onehub.Api.V1.Presence.RedirectStatusChangedEvent.Parser, new[]{ "UserId", "GroupId", "RedirectEnabled" }, new[]{ "Target" }, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.PresenceStateUnsubscribedEvent), global::Jalvotro.Onehub.Api.V1.Presence.PresenceStateUnsubscribedEvent.Parser, new[]{ "UserId", "GroupId" }, new[]{ "Target" }, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.PresenceState), global::Jalvotro.Onehub.Api.V1.Presence.PresenceState.Parser, new[]{ "UserPresenceState", "GroupPresenceState" }, new[]{ "PresenceState" }, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.UserPresenceState), global::Jalvotro.Onehub.Api.V1.Presence.UserPresenceState.Parser, new[]{ "UserId", "TelephonyState", "ChatState", "ChatStateMessage", "DndEnabled", "RedirectEnabled" }, null, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.GroupPresenceState), global::Jalvotro.Onehub.Api.V1.Presence.GroupPresenceState.Parser, new[]{ "GroupId", "TelephonyState", "RedirectEnabled" }, null, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.TelephonyDetails), global::Jalvotro.Onehub.Api.V1.Presence.TelephonyDetails.Parser, new[]{ "TelephonyDetails_" }, null, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.TelephonyDetail), global::Jalvotro.Onehub.Api.V1.Presence.TelephonyDetail.Parser, new[]{ "Description", "Number", "CallState", "Duration" }, null, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.RedirectDetails), global::Jalvotro.Onehub.Api.V1.Presence.RedirectDetails.Parser, new[]{ "Redirects" }, null, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.UserIdList), global::Jalvotro.Onehub.Api.V1.Presence.UserIdList.Parser, new[]{ "UserIds" }, null, null, null, null),
                new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Presence.GroupIdList), global::Jalvotro.Onehub.Api.V1.Presence.GroupIdList.Parser, new[]{ "GroupIds" }, null, null, null, null)
            }));
        }
        #endregion
    }
}
#endregion Designer generated code
