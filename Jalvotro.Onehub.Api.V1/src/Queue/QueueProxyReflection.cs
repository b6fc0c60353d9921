/*
 * Builds and exposes the protobuf runtime description of the queue proxy schema, so that
 * reflection-based protobuf features can work with the queue message classes. The static
 * constructor decodes an embedded serialized file descriptor and links it to the descriptors of
 * the files it imports. It then binds the schema's enum and messages to their generated C# types,
 * parsers and property names. The result is stored once in a private static field and handed out
 * by the public property. The CLR runs the static constructor exactly once, before the first
 * access to any static member, so nothing has to be initialized by hand.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Queue {

  /// <summary>Holder for reflection information generated from proxy/queue_proxy.proto</summary>
  public static class QueueProxyReflection {

    #region Descriptor
    /// <summary>File descriptor for proxy/queue_proxy.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this property is enough to trigger the static constructor, so callers never see
      // the field before it is built. If construction threw, for example on a malformed descriptor
      // or a mismatched type table, every access fails with a TypeInitializationException that
      // wraps the original error.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only by the static constructor and read only through the Descriptor property. After
    /// the type initializer finishes, it holds the same instance for the life of the application
    /// domain.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The work is ordered as follows: decode the bytes, then resolve the imported descriptors,
    /// then build this file's descriptor with the CLR type table. Imports must already be available
    /// when this file is built, because its message fields refer to types declared in those files.
    /// Reading each import's Descriptor property first runs that reflection class's own static
    /// constructor, so the imported files are built before this one whenever they have not been
    /// touched yet.
    /// </summary>
    static QueueProxyReflection() {
      // The concatenated chunks form one base64 text of a serialized FileDescriptorProto.
      // Convert.FromBase64String throws a FormatException if a chunk loses or gains a character
      // and the text stops being valid base64. Chunk order matters because only the joined text is
      // meaningful. The bytes must stay in step with the type table passed below, since messages
      // there are matched to the declarations in these bytes by position.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Chdwcm94eS9xdWV1ZV9wcm94eS5wcm90bxIZZ2FtbWEub25laHViLmFwaS52",
            "MS5xdWV1ZRobZ29vZ2xlL3Byb3RvYnVmL2VtcHR5LnByb3RvGh9nb29nbGUv",
            "cHJvdG9idWYvdGltZXN0YW1wLnByb3RvGhZ0eXBlZGVmcy91c2VyX2lkLnBy",
            "b3RvGhZ0eXBlZGVmcy9jYWxsX2lkLnByb3RvGhd0eXBlZGVmcy9waG9uZV9p",
            "ZC5wcm90bxoXdHlwZWRlZnMvcXVldWVfaWQucHJvdG8iRwoPR2V0UXVldWVS",
            "ZXF1ZXN0EjQKCHF1ZXVlX2lkGAEgASgLMiIuZ2FtbWEub25laHViLmFwaS52",
            "MS50eXBlcy5RdWV1ZUlkIkwKFEdldFF1ZXVlQ2FsbHNSZXF1ZXN0EjQKCHF1",
            "ZXVlX2lkGAEgASgLMiIuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5RdWV1",
            "ZUlkIlEKGUdldFF1ZXVlU3RhdGlzdGljc1JlcXVlc3QSNAoIcXVldWVfaWQY",
            "ASABKAsyIi5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLlF1ZXVlSWQitgEK",
            "FEdyYWJRdWV1ZUNhbGxSZXF1ZXN0EjQKCHF1ZXVlX2lkGAEgASgLMiIuZ2Ft",
            "bWEub25laHViLmFwaS52MS50eXBlcy5RdWV1ZUlkEjQKCHBob25lX2lkGAIg",
            "ASgLMiIuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5QaG9uZUlkEjIKB2Nh",
            "bGxfaWQYAyABKAsyIS5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLkNhbGxJ",
            "ZCJDChBHZXRRdWV1ZVJlc3BvbnNlEi8KBXF1ZXVlGAEgASgLMiAuZ2FtbWEu",
            "b25laHViLmFwaS52MS5xdWV1ZS5RdWV1ZSJFChFHZXRRdWV1ZXNSZXNwb25z",
            "ZRIwCgZxdWV1ZXMYASADKAsyIC5nYW1tYS5vbmVodWIuYXBpLnYxLnF1ZXVl",
            "LlF1ZXVlIlIKFUdldFF1ZXVlQ2FsbHNSZXNwb25zZRI5CgtxdWV1ZV9jYWxs",
            "cxgBIAMoCzIkLmdhbW1hLm9uZWh1Yi5hcGkudjEucXVldWUuUXVldWVDYWxs",
            "ImIKGkdldFF1ZXVlU3RhdGlzdGljc1Jlc3BvbnNlEkQKEHF1ZXVlX3N0YXRp",
            "c3RpY3MYASABKAsyKi5nYW1tYS5vbmVodWIuYXBpLnYxLnF1ZXVlLlF1ZXVl",
            "U3RhdGlzdGljcyK/BQoSUXVldWVFdmVudFJlc3BvbnNlEkYKDmFkZGVkX3Rv",
            "X3F1ZXVlGAEgASgLMiwuZ2FtbWEub25laHViLmFwaS52MS5xdWV1ZS5BZGRl",
            "ZFRvUXVldWVFdmVudEgAEk4KEnJlbW92ZWRfZnJvbV9xdWV1ZRgCIAEoCzIw",
            "LmdhbW1hLm9uZWh1Yi5hcGkudjEucXVldWUuUmVtb3ZlZEZyb21RdWV1ZUV2",
            "ZW50SAASTgoScXVldWVfbmFtZV9jaGFuZ2VkGAMgASgLMjAuZ2FtbWEub25l",
            "aHViLmFwaS52MS5xdWV1ZS5RdWV1ZU5hbWVDaGFuZ2VkRXZlbnRIABJMChFx",
            "dWV1ZV9hZ2VudF9hZGRlZBgEIAEoCzIvLmdhbW1hLm9uZWh1Yi5hcGkudjEu",
            "cXVldWUuUXVldWVBZ2VudEFkZGVkRXZlbnRIABJQChNxdWV1ZV9hZ2VudF9y",
            "ZW1vdmVkGAUgASgLMjEuZ2FtbWEub25laHViLmFwaS52MS5xdWV1ZS5RdWV1",
            "ZUFnZW50UmVtb3ZlZEV2ZW50SAASUwoVcXVldWVfYWdlbnRfbG9nZ2VkX29u",
            "GAYgASgLMjIuZ2FtbWEub25laHViLmFwaS52MS5xdWV1ZS5RdWV1ZUFnZW50",
            "TG9nZ2VkT25FdmVudEgAElUKFnF1ZXVlX2FnZW50X2xvZ2dlZF9vZmYYByAB",
            "KAsyMy5nYW1tYS5vbmVodWIuYXBpLnYxLnF1ZXVlLlF1ZXVlQWdlbnRMb2dn",
            "ZWRPZmZFdmVudEgAEmYKH3F1ZXVlX2FnZW50X3BhdXNlX3N0YXRlX2NoYW5n",
            "ZWQYCCABKAsyOy5nYW1tYS5vbmVodWIuYXBpLnYxLnF1ZXVlLlF1ZXVlQWdl",
            "bnRQYXVzZVN0YXRlQ2hhbmdlZEV2ZW50SABCDQoLcXVldWVfZXZlbnQitQQK",
            "FlF1ZXVlQ2FsbEV2ZW50UmVzcG9uc2USSgoQcXVldWVfY2FsbF9hZGRlZBgB",
            "IAEoCzIuLmdhbW1hLm9uZWh1Yi5hcGkudjEucXVldWUuUXVldWVDYWxsQWRk",
            "ZWRFdmVudEgAEk4KEnF1ZXVlX2NhbGxfcmVtb3ZlZBgCIAEoCzIwLmdhbW1h",
            "Lm9uZWh1Yi5hcGkudjEucXVldWUuUXVldWVDYWxsUmVtb3ZlZEV2ZW50SAAS",
            "WQoYcXVldWVfY2FsbF9zdGF0ZV9jaGFuZ2VkGAMgASgLMjUuZ2FtbWEub25l",
            "aHViLmFwaS52MS5xdWV1ZS5RdWV1ZUNhbGxTdGF0ZUNoYW5nZWRFdmVudEgA",
            "ElIKFHF1ZXVlX2NhbGxfY29ubmVjdGVkGAQgASgLMjIuZ2FtbWEub25laHVi",
            "LmFwaS52MS5xdWV1ZS5RdWV1ZUNhbGxDb25uZWN0ZWRFdmVudEgAEl8KG3F1",
            "ZXVlX2NhbGxfcG9zaXRpb25fY2hhbmdlZBgFIAEoCzI4LmdhbW1hLm9uZWh1",
            "Yi5hcGkudjEucXVldWUuUXVldWVDYWxsUG9zaXRpb25DaGFuZ2VkRXZlbnRI",
            "ABJbChlxdWV1ZV9jYWxsX2FnZW50c19jaGFuZ2VkGAYgASgLMjYuZ2FtbWEu",
            "b25laHViLmFwaS52MS5xdWV1ZS5RdWV1ZUNhbGxBZ2VudHNDaGFuZ2VkRXZl",
            "bnRIAEISChBxdWV1ZV9jYWxsX2V2ZW50IpoBChxRdWV1ZVN0YXRpc3RpY3NF",
            "dmVudFJlc3BvbnNlEjQKCHF1ZXVlX2lkGAEgASgLMiIuZ2FtbWEub25laHVi",
            "LmFwaS52MS50eXBlcy5RdWV1ZUlkEkQKEHF1ZXVlX3N0YXRpc3RpY3MYAiAB",
            "KAsyKi5nYW1tYS5vbmVodWIuYXBpLnYxLnF1ZXVlLlF1ZXVlU3RhdGlzdGlj",
            "cyJFChFBZGRlZFRvUXVldWVFdmVudBIwCgZxdWV1ZXMYASADKAsyIC5nYW1t",
            "YS5vbmVodWIuYXBpLnYxLnF1ZXVlLlF1ZXVlIk0KFVJlbW92ZWRGcm9tUXVl",
            "dWVFdmVudBI0CghxdWV1ZV9pZBgBIAEoCzIiLmdhbW1hLm9uZWh1Yi5hcGku",
            "djEudHlwZXMuUXVldWVJZCJbChVRdWV1ZU5hbWVDaGFuZ2VkRXZlbnQSNAoI",
            "cXVldWVfaWQYASABKAsyIi5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLlF1",
            "ZXVlSWQSDAoEbmFtZRgCIAEoCSKIAQoUUXVldWVBZ2VudEFkZGVkRXZlbnQS",
            "NAoIcXVldWVfaWQYASABKAsyIi5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVz",
            "LlF1ZXVlSWQSOgoLcXVldWVfYWdlbnQYAiABKAsyJS5nYW1tYS5vbmVodWIu",
            "YXBpLnYxLnF1ZXVlLlF1ZXVlQWdlbnQiggEKFlF1ZXVlQWdlbnRSZW1vdmVk",
            "RXZlbnQSNAoIcXVldWVfaWQYASABKAsyIi5nYW1tYS5vbmVodWIuYXBpLnYx",
            "LnR5cGVzLlF1ZXVlSWQSMgoHdXNlcl9pZBgCIAEoCzIhLmdhbW1hLm9uZWh1",
            "Yi5hcGkudjEudHlwZXMuVXNlcklkIoMBChdRdWV1ZUFnZW50TG9nZ2VkT25F",
            "dmVudBI0CghxdWV1ZV9pZBgBIAEoCzIiLmdhbW1hLm9uZWh1Yi5hcGkudjEu",
            "dHlwZXMuUXVldWVJZBIyCgd1c2VyX2lkGAIgASgLMiEuZ2FtbWEub25laHVi",
            "LmFwaS52MS50eXBlcy5Vc2VySWQihAEKGFF1ZXVlQWdlbnRMb2dnZWRPZmZF",
            "dmVudBI0CghxdWV1ZV9pZBgBIAEoCzIiLmdhbW1hLm9uZWh1Yi5hcGkudjEu",
            "dHlwZXMuUXVldWVJZBIyCgd1c2VyX2lkGAIgASgLMiEuZ2FtbWEub25laHVi",
            "LmFwaS52MS50eXBlcy5Vc2VySWQibgogUXVldWVBZ2VudFBhdXNlU3RhdGVD",
            "aGFuZ2VkRXZlbnQSMgoHdXNlcl9pZBgBIAEoCzIhLmdhbW1hLm9uZWh1Yi5h",
            "cGkudjEudHlwZXMuVXNlcklkEhYKDmluX3F1ZXVlX3BhdXNlGAIgASgIIoYB",
            "ChNRdWV1ZUNhbGxBZGRlZEV2ZW50EjQKCHF1ZXVlX2lkGAEgASgLMiIuZ2Ft",
            "bWEub25laHViLmFwaS52MS50eXBlcy5RdWV1ZUlkEjkKC3F1ZXVlX2NhbGxz",
            "GAIgAygLMiQuZ2FtbWEub25laHViLmFwaS52MS5xdWV1ZS5RdWV1ZUNhbGwi",
            "gQEKFVF1ZXVlQ2FsbFJlbW92ZWRFdmVudBI0CghxdWV1ZV9pZBgBIAEoCzIi",
            "LmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuUXVldWVJZBIyCgdjYWxsX2lk",
            "GAIgASgLMiEuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5DYWxsSWQiywEK",
            "GlF1ZXVlQ2FsbFN0YXRlQ2hhbmdlZEV2ZW50EjQKCHF1ZXVlX2lkGAEgASgL",
            "MiIuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5RdWV1ZUlkEjIKB2NhbGxf",
            "aWQYAiABKAsyIS5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLkNhbGxJZBJD",
            "ChBxdWV1ZV9jYWxsX3N0YXRlGAMgASgOMikuZ2FtbWEub25laHViLmFwaS52",
            "MS5xdWV1ZS5RdWV1ZUNhbGxTdGF0ZSK3AQoXUXVldWVDYWxsQ29ubmVjdGVk",
            "RXZlbnQSNAoIcXVldWVfaWQYASABKAsyIi5nYW1tYS5vbmVodWIuYXBpLnYx",
            "LnR5cGVzLlF1ZXVlSWQSMgoHY2FsbF9pZBgCIAEoCzIhLmdhbW1hLm9uZWh1",
            "Yi5hcGkudjEudHlwZXMuQ2FsbElkEjIKDmNvbm5lY3RlZF90aW1lGAMgASgL",
            "MhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcCKbAQodUXVldWVDYWxsUG9z",
            "aXRpb25DaGFuZ2VkRXZlbnQSNAoIcXVldWVfaWQYASABKAsyIi5nYW1tYS5v",
            "bmVodWIuYXBpLnYxLnR5cGVzLlF1ZXVlSWQSMgoHY2FsbF9pZBgCIAEoCzIh",
            "LmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuQ2FsbElkEhAKCHBvc2l0aW9u",
            "GAMgASgFIrwBChtRdWV1ZUNhbGxBZ2VudHNDaGFuZ2VkRXZlbnQSNAoIcXVl",
            "dWVfaWQYASABKAsyIi5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLlF1ZXVl",
            "SWQSMgoHY2FsbF9pZBgCIAEoCzIhLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlw",
            "ZXMuQ2FsbElkEjMKCHVzZXJfaWRzGAMgAygLMiEuZ2FtbWEub25laHViLmFw",
            "aS52MS50eXBlcy5Vc2VySWQiiAEKBVF1ZXVlEjQKCHF1ZXVlX2lkGAEgASgL",
            "MiIuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5RdWV1ZUlkEgwKBG5hbWUY",
            "AiABKAkSOwoMcXVldWVfYWdlbnRzGAMgAygLMiUuZ2FtbWEub25laHViLmFw",
            "aS52MS5xdWV1ZS5RdWV1ZUFnZW50InkKClF1ZXVlQWdlbnQSMgoHdXNlcl9p",
            "ZBgBIAEoCzIhLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuVXNlcklkEgwK",
            "BG5hbWUYAiABKAkSEQoJbG9nZ2VkX2luGAMgASgIEhYKDmluX3F1ZXVlX3Bh",
            "dXNlGAQgASgIIusDCglRdWV1ZUNhbGwSMgoHY2FsbF9pZBgBIAEoCzIhLmdh",
            "bW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuQ2FsbElkEhMKC2NhbGxlcl9uYW1l",
            "GAIgASgJEhUKDWNhbGxlcl9udW1iZXIYAyABKAkSEAoIcHJpb3JpdHkYBCAB",
            "KAUSEAoIcG9zaXRpb24YBSABKAUSQwoQcXVldWVfY2FsbF9zdGF0ZRgGIAEo",
            "DjIpLmdhbW1hLm9uZWh1Yi5hcGkudjEucXVldWUuUXVldWVDYWxsU3RhdGUS",
            "MQoNaW5jb21pbmdfdGltZRgHIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1l",
            "c3RhbXASMgoOY29ubmVjdGVkX3RpbWUYCCABKAsyGi5nb29nbGUucHJvdG9i",
            "dWYuVGltZXN0YW1wEjMKCHVzZXJfaWRzGAkgAygLMiEuZ2FtbWEub25laHVi",
            "LmFwaS52MS50eXBlcy5Vc2VySWQSRwoKYm90X291dHB1dBgKIAMoCzIzLmdh",
            "bW1hLm9uZWh1Yi5hcGkudjEucXVldWUuUXVldWVDYWxsLkJvdE91dHB1dEVu",
            "dHJ5GjAKDkJvdE91dHB1dEVudHJ5EgsKA2tleRgBIAEoCRINCgV2YWx1ZRgC",
            "IAEoCToCOAEiowEKD1F1ZXVlU3RhdGlzdGljcxIYChBjYWxsZXJzX2luX3F1",
            "ZXVlGAEgASgFEhMKC2ZyZWVfYWdlbnRzGAIgASgFEhQKDG1pc3NlZF9jYWxs",
            "cxgDIAEoBRIYChB1bmFuc3dlcmVkX2NhbGxzGAQgASgFEhMKC3RvdGFsX2Nh",
            "bGxzGAUgASgFEhwKFGF2ZXJhZ2Vfd2FpdGluZ190aW1lGAYgASgFKo4BCg5R",
            "dWV1ZUNhbGxTdGF0ZRIgChxRVUVVRV9DQUxMX1NUQVRFX1VOU1BFQ0lGSUVE",
            "EAASHAoYUVVFVUVfQ0FMTF9TVEFURV9XQUlUSU5HEAESHAoYUVVFVUVfQ0FM",
            "TF9TVEFURV9SSU5HSU5HEAISHgoaUVVFVUVfQ0FMTF9TVEFURV9DT05ORUNU",
            "RUQQAzLXBgoMUXVldWVTZXJ2aWNlEmMKCEdldFF1ZXVlEiouZ2FtbWEub25l",
            "aHViLmFwaS52MS5xdWV1ZS5HZXRRdWV1ZVJlcXVlc3QaKy5nYW1tYS5vbmVo",
            "dWIuYXBpLnYxLnF1ZXVlLkdldFF1ZXVlUmVzcG9uc2USUQoJR2V0UXVldWVz",
            "EhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5GiwuZ2FtbWEub25laHViLmFwaS52",
            "MS5xdWV1ZS5HZXRRdWV1ZXNSZXNwb25zZRJyCg1HZXRRdWV1ZUNhbGxzEi8u",
            "Z2FtbWEub25laHViLmFwaS52MS5xdWV1ZS5HZXRRdWV1ZUNhbGxzUmVxdWVz",
            "dBowLmdhbW1hLm9uZWh1Yi5hcGkudjEucXVldWUuR2V0UXVldWVDYWxsc1Jl",
            "c3BvbnNlEoEBChJHZXRRdWV1ZVN0YXRpc3RpY3MSNC5nYW1tYS5vbmVodWIu",
            "YXBpLnYxLnF1ZXVlLkdldFF1ZXVlU3RhdGlzdGljc1JlcXVlc3QaNS5nYW1t",
            "YS5vbmVodWIuYXBpLnYxLnF1ZXVlLkdldFF1ZXVlU3RhdGlzdGljc1Jlc3Bv",
            "bnNlElgKDUdyYWJRdWV1ZUNhbGwSLy5nYW1tYS5vbmVodWIuYXBpLnYxLnF1",
            "ZXVlLkdyYWJRdWV1ZUNhbGxSZXF1ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVt",
            "cHR5El8KFFN1YnNjcmliZVF1ZXVlRXZlbnRzEhYuZ29vZ2xlLnByb3RvYnVm",
            "LkVtcHR5Gi0uZ2FtbWEub25laHViLmFwaS52MS5xdWV1ZS5RdWV1ZUV2ZW50",
            "UmVzcG9uc2UwARJnChhTdWJzY3JpYmVRdWV1ZUNhbGxFdmVudHMSFi5nb29n",
            "bGUucHJvdG9idWYuRW1wdHkaMS5nYW1tYS5vbmVodWIuYXBpLnYxLnF1ZXVl",
            "LlF1ZXVlQ2FsbEV2ZW50UmVzcG9uc2UwARJzCh5TdWJzY3JpYmVRdWV1ZVN0",
            "YXRpc3RpY3NFdmVudHMSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaNy5nYW1t",
            "YS5vbmVodWIuYXBpLnYxLnF1ZXVlLlF1ZXVlU3RhdGlzdGljc0V2ZW50UmVz",
            "cG9uc2UwAWIGcHJvdG8z"));
      // FromGeneratedCode pairs the imports array with the file's declared dependencies, then
      // pairs the type table with the file's declarations by index: the single enum slot holds
      // QueueCallState, extensions are null, and the 29 message entries follow in declaration
      // order. Each entry gives the C# type, its static Parser and its property names in field
      // order. Reflection accessors look these properties up by name, so a renamed property breaks
      // binding. QueueEventResponse groups its eight cases under the oneof QueueEvent, and
      // QueueCallEventResponse groups its six cases under QueueCallEvent. QueueCall's single
      // nested slot is null, so that nested message gets no generated class of its own.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] {
            global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor,
            global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor,
            global::Jalvotro.Onehub.Api.V1.Types.UserIdReflection.Descriptor,
            global::Jalvotro.Onehub.Api.V1.Types.CallIdReflection.Descriptor,
            global::Jalvotro.Onehub.Api.V1.Types.PhoneIdReflection.Descriptor,
            global::Jalvotro.Onehub.Api.V1.Types.QueueIdReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] { typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueCallState), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.GetQueueRequest), global::Jalvotro.Onehub.Api.V1.Queue.GetQueueRequest.Parser, new[]{ "QueueId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.GetQueueCallsRequest), global::Jalvotro.Onehub.Api.V1.Queue.GetQueueCallsRequest.Parser, new[]{ "QueueId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.GetQueueStatisticsRequest), global::Jalvotro.Onehub.Api.V1.Queue.GetQueueStatisticsRequest.Parser, new[]{ "QueueId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.GrabQueueCallRequest), global::Jalvotro.Onehub.Api.V1.Queue.GrabQueueCallRequest.Parser, new[]{ "QueueId", "PhoneId", "CallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.GetQueueResponse), global::Jalvotro.Onehub.Api.V1.Queue.GetQueueResponse.Parser, new[]{ "Queue" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.GetQueuesResponse), global::Jalvotro.Onehub.Api.V1.Queue.GetQueuesResponse.Parser, new[]{ "Queues" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.GetQueueCallsResponse), global::Jalvotro.Onehub.Api.V1.Queue.GetQueueCallsResponse.Parser, new[]{ "QueueCalls" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.GetQueueStatisticsResponse), global::Jalvotro.Onehub.Api.V1.Queue.GetQueueStatisticsResponse.Parser, new[]{ "QueueStatistics" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueEventResponse), global::Jalvotro.Onehub.Api.V1.Queue.QueueEventResponse.Parser, new[]{ "AddedToQueue", "RemovedFromQueue", "QueueNameChanged", "QueueAgentAdded", "QueueAgentRemoved", "QueueAgentLoggedOn", "QueueAgentLoggedOff", "QueueAgentPauseStateChanged" }, new[]{ "QueueEvent" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueCallEventResponse), global::Jalvotro.Onehub.Api.V1.Queue.QueueCallEventResponse.Parser, new[]{ "QueueCallAdded", "QueueCallRemoved", "QueueCallStateChanged", "QueueCallConnected", "QueueCallPositionChanged", "QueueCallAgentsChanged" }, new[]{ "QueueCallEvent" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueStatisticsEventResponse), global::Jalvotro.Onehub.Api.V1.Queue.QueueStatisticsEventResponse.Parser, new[]{ "QueueId", "QueueStatistics" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.AddedToQueueEvent), global::Jalvotro.Onehub.Api.V1.Queue.AddedToQueueEvent.Parser, new[]{ "Queues" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.RemovedFromQueueEvent), global::Jalvotro.Onehub.Api.V1.Queue.RemovedFromQueueEvent.Parser, new[]{ "QueueId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueNameChangedEvent), global::Jalvotro.Onehub.Api.V1.Queue.QueueNameChangedEvent.Parser, new[]{ "QueueId", "Name" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueAgentAddedEvent), global::Jalvotro.Onehub.Api.V1.Queue.QueueAgentAddedEvent.Parser, new[]{ "QueueId", "QueueAgent" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueAgentRemovedEvent), global::Jalvotro.Onehub.Api.V1.Queue.QueueAgentRemovedEvent.Parser, new[]{ "QueueId", "UserId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueAgentLoggedOnEvent), global::Jalvotro.Onehub.Api.V1.Queue.QueueAgentLoggedOnEvent.Parser, new[]{ "QueueId", "UserId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueAgentLoggedOffEvent), global::Jalvotro.Onehub.Api.V1.Queue.QueueAgentLoggedOffEvent.Parser, new[]{ "QueueId", "UserId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueAgentPauseStateChangedEvent), global::Jalvotro.Onehub.Api.V1.Queue.QueueAgentPauseStateChangedEvent.Parser, new[]{ "UserId", "InQueuePause" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueCallAddedEvent), global::Jalvotro.Onehub.Api.V1.Queue.QueueCallAddedEvent.Parser, new[]{ "QueueId", "QueueCalls" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueCallRemovedEvent), global::Jalvotro.Onehub.Api.V1.Queue.QueueCallRemovedEvent.Parser, new[]{ "QueueId", "CallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueCallStateChangedEvent), global::Jalvotro.Onehub.Api.V1.Queue.QueueCallStateChangedEvent.Parser, new[]{ "QueueId", "CallId", "QueueCallState" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueCallConnectedEvent), global::Jalvotro.Onehub.Api.V1.Queue.QueueCallConnectedEvent.Parser, new[]{ "QueueId", "CallId", "ConnectedTime" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueCallPositionChangedEvent), global::Jalvotro.Onehub.Api.V1.Queue.QueueCallPositionChangedEvent.Parser, new[]{ "QueueId", "CallId", "Position" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueCallAgentsChangedEvent), global::Jalvotro.Onehub.Api.V1.Queue.QueueCallAgentsChangedEvent.Parser, new[]{ "QueueId", "CallId", "UserIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.Queue), global::Jalvotro.Onehub.Api.V1.Queue.Queue.Parser, new[]{ "QueueId", "Name", "QueueAgents" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueAgent), global::Jalvotro.Onehub.Api.V1.Queue.QueueAgent.Parser, new[]{ "UserId", "Name", "LoggedIn", "InQueuePause" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueCall), global::Jalvotro.Onehub.Api.V1.Queue.QueueCall.Parser, new[]{ "CallId", "CallerName", "CallerNumber", "Priority", "Position", "QueueCallState", "IncomingTime", "ConnectedTime", "UserIds", "BotOutput" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Queue.QueueStatistics), global::Jalvotro.Onehub.Api.V1.Queue.QueueStatistics.Parser, new[]{ "CallersInQueue", "FreeAgents", "MissedCalls", "UnansweredCalls", "TotalCalls", "AverageWaitingTime" }, null, null, null, null)
          }));
    }
    #endregion
  }
}
#endregion
