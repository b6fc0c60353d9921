#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Voicemail {

  /// <summary>Holder for reflection information generated from proxy/voicemail_proxy.proto</summary>
  public static partial class VoicemailProxyReflection {

    #region Descriptor
    /// <summary>File descriptor for proxy/voicemail_proxy.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field that the static constructor fills in. The runtime runs that constructor
      // before any static member of the class is first used, so this getter never sees the field
      // before it is assigned. If the constructor throws, every later access to this property
      // raises a TypeInitializationException instead of returning null. Message types and service
      // code read their field, enum and method metadata from the descriptor returned here, so they
      // all depend on the constructor below completing successfully.
      get { return descriptor; }
    }
    /// <summary>
    /// Backing store for Descriptor. It is written once, inside the static constructor, and has no
    /// setter, so code outside this class can only read it. The constructor creates the instance a
    /// single time, and every caller shares that same object. Keeping the field private ensures the
    /// descriptor cannot be swapped after other code has cached references to its message or field
    /// descriptors.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs at most once per application domain, and the runtime makes that run thread-safe, so no
    /// extra locking is needed around the field assignment. The order of steps inside matters. The
    /// text must be decoded before it can be parsed. Each dependency descriptor is read through
    /// another reflection class's Descriptor property, which triggers that class's own static
    /// constructor first. As a result, every file this descriptor imports is fully built before
    /// this one is assembled from it.
    /// </summary>
    static VoicemailProxyReflection() {
      // string.Concat joins the quoted fragments into one base64 text, and
      // Convert.FromBase64String turns it into a byte array. That array is the serialized file
      // descriptor that FromGeneratedCode expects. If any fragment were edited so that the text
      // became invalid base64, the decoding call would throw a FormatException. Because this
      // happens inside a static constructor, that exception would surface as a
      // TypeInitializationException, and the Descriptor property would then be unusable for the
      // rest of the process.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Chtwcm94eS92b2ljZW1haWxfcHJveHkucHJvdG8SHWdhbW1hLm9uZWh1Yi5h",
            "cGkudjEudm9pY2VtYWlsGhtnb29nbGUvcHJvdG9idWYvZW1wdHkucHJvdG8a",
            "H2dvb2dsZS9wcm90b2J1Zi90aW1lc3RhbXAucHJvdG8aFnR5cGVkZWZzL2Nh",
            "bGxfaWQucHJvdG8aF3R5cGVkZWZzL3Bob25lX2lkLnByb3RvGhl0eXBlZGVm",
            "cy9tYWlsYm94X2lkLnByb3RvGhl0eXBlZGVmcy9maWxlX2NodW5rLnByb3Rv",
            "Gh50eXBlZGVmcy9vcmRlcl9kaXJlY3Rpb24ucHJvdG8aFnR5cGVkZWZzL21h",
            "aWxib3gucHJvdG8aGHR5cGVkZWZzL3ZvaWNlbWFpbC5wcm90bxobdHlwZWRl",
            "ZnMvdm9pY2VtYWlsX2lkLnByb3RvIlgKGERvd25sb2FkVm9pY2VtYWlsUmVx",
            "dWVzdBI8Cgx2b2ljZW1haWxfaWQYASABKAsyJi5nYW1tYS5vbmVodWIuYXBp",
            "LnYxLnR5cGVzLlZvaWNlbWFpbElkIp8DChRHZXRWb2ljZW1haWxzUmVxdWVz",
            "dBIvCgtmaWx0ZXJfZnJvbRgBIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1l",
            "c3RhbXASMAoMZmlsdGVyX3VudGlsGAIgASgLMhouZ29vZ2xlLnByb3RvYnVm",
            "LlRpbWVzdGFtcBI4CgptYWlsYm94X2lkGAMgASgLMiQuZ2FtbWEub25laHVi",
            "LmFwaS52MS50eXBlcy5NYWlsYm94SWQSRAoQdm9pY2VtYWlsX2ZvbGRlchgE",
            "IAEoDjIqLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuVm9pY2VtYWlsRm9s",
            "ZGVyEkEKCG9yZGVyX2J5GAUgASgOMi8uZ2FtbWEub25laHViLmFwaS52MS52",
            "b2ljZW1haWwuVm9pY2VtYWlsT3JkZXJCeRJCCg9vcmRlcl9kaXJlY3Rpb24Y",
            "BiABKA4yKS5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLk9yZGVyRGlyZWN0",
            "aW9uEg0KBWxpbWl0GAcgASgFEg4KBm9mZnNldBgIIAEoBSJTChNHZXRWb2lj",
            "ZW1haWxSZXF1ZXN0EjwKDHZvaWNlbWFpbF9pZBgBIAEoCzImLmdhbW1hLm9u",
            "ZWh1Yi5hcGkudjEudHlwZXMuVm9pY2VtYWlsSWQiVgoWRGVsZXRlVm9pY2Vt",
            "YWlsUmVxdWVzdBI8Cgx2b2ljZW1haWxfaWQYASABKAsyJi5nYW1tYS5vbmVo",
            "dWIuYXBpLnYxLnR5cGVzLlZvaWNlbWFpbElkIlgKF0RlbGV0ZVZvaWNlbWFp",
            "bHNSZXF1ZXN0Ej0KDXZvaWNlbWFpbF9pZHMYASADKAsyJi5nYW1tYS5vbmVo",
            "dWIuYXBpLnYxLnR5cGVzLlZvaWNlbWFpbElkIpwBChRNb3ZlVm9pY2VtYWls",
            "UmVxdWVzdBI8Cgx2b2ljZW1haWxfaWQYASABKAsyJi5nYW1tYS5vbmVodWIu",
            "YXBpLnYxLnR5cGVzLlZvaWNlbWFpbElkEkYKEmRlc3RpbmF0aW9uX2ZvbGRl",
            "chgCIAEoDjIqLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuVm9pY2VtYWls",
            "Rm9sZGVyIp4BChVNb3ZlVm9pY2VtYWlsc1JlcXVlc3QSPQoNdm9pY2VtYWls",
            "X2lkcxgBIAMoCzImLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuVm9pY2Vt",
            "YWlsSWQSRgoSZGVzdGluYXRpb25fZm9sZGVyGAIgASgOMiouZ2FtbWEub25l",
            "aHViLmFwaS52MS50eXBlcy5Wb2ljZW1haWxGb2xkZXIibQobQ2FsbE1haWxi",
            "b3hWaWFOdW1iZXJSZXF1ZXN0EjgKCm1haWxib3hfaWQYASABKAsyJC5nYW1t",
            "YS5vbmVodWIuYXBpLnYxLnR5cGVzLk1haWxib3hJZBIUCgxwaG9uZV9udW1i",
            "ZXIYAiABKAkijAEKGkNhbGxNYWlsYm94VmlhUGhvbmVSZXF1ZXN0EjgKCm1h",
            "aWxib3hfaWQYASABKAsyJC5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLk1h",
            "aWxib3hJZBI0CghwaG9uZV9pZBgCIAEoCzIiLmdhbW1hLm9uZWh1Yi5hcGku",
            "djEudHlwZXMuUGhvbmVJZCJzCh1DYWxsVm9pY2VtYWlsVmlhTnVtYmVyUmVx",
            "dWVzdBI8Cgx2b2ljZW1haWxfaWQYASABKAsyJi5nYW1tYS5vbmVodWIuYXBp",
            "LnYxLnR5cGVzLlZvaWNlbWFpbElkEhQKDHBob25lX251bWJlchgCIAEoCSKS",
            "AQocQ2FsbFZvaWNlbWFpbFZpYVBob25lUmVxdWVzdBI8Cgx2b2ljZW1haWxf",
            "aWQYASABKAsyJi5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLlZvaWNlbWFp",
            "bElkEjQKCHBob25lX2lkGAIgASgLMiIuZ2FtbWEub25laHViLmFwaS52MS50",
            "eXBlcy5QaG9uZUlkImYKFUdldFZvaWNlbWFpbHNSZXNwb25zZRITCgt0b3Rh",
            "bF9jb3VudBgBIAEoBRI4Cgp2b2ljZW1haWxzGAIgAygLMiQuZ2FtbWEub25l",
            "aHViLmFwaS52MS50eXBlcy5Wb2ljZW1haWwihwEKG0dyYWJWb2ljZW1haWxC",
            "b3hDYWxsUmVxdWVzdBIyCgdjYWxsX2lkGAEgASgLMiEuZ2FtbWEub25laHVi",
            "LmFwaS52MS50eXBlcy5DYWxsSWQSNAoIcGhvbmVfaWQYAiABKAsyIi5nYW1t",
            "YS5vbmVodWIuYXBpLnYxLnR5cGVzLlBob25lSWQikQEKIVRyYW5zZmVyQ2Fs",
            "bFRvVm9pY2VtYWlsQm94UmVxdWVzdBIyCgdjYWxsX2lkGAEgASgLMiEuZ2Ft",
            "bWEub25laHViLmFwaS52MS50eXBlcy5DYWxsSWQSOAoKbWFpbGJveF9pZBgC",
            "IAEoCzIkLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuTWFpbGJveElkIk8K",
            "FEdldFZvaWNlbWFpbFJlc3BvbnNlEjcKCXZvaWNlbWFpbBgBIAEoCzIkLmdh",
            "bW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuVm9pY2VtYWlsIkoKEU1haWxib3hl",
            "c1Jlc3BvbnNlEjUKCW1haWxib3hlcxgBIAMoCzIiLmdhbW1hLm9uZWh1Yi5h",
            "cGkudjEudHlwZXMuTWFpbGJveCKgAgoWVm9pY2VtYWlsRXZlbnRSZXNwb25z",
            "ZRJRChF2b2ljZW1haWxfY3JlYXRlZBgBIAEoCzI0LmdhbW1hLm9uZWh1Yi5h",
            "cGkudjEudm9pY2VtYWlsLlZvaWNlbWFpbENyZWF0ZWRFdmVudEgAElEKEXZv",
            "aWNlbWFpbF9kZWxldGVkGAIgASgLMjQuZ2FtbWEub25laHViLmFwaS52MS52",
            "b2ljZW1haWwuVm9pY2VtYWlsRGVsZXRlZEV2ZW50SAASTQoPdm9pY2VtYWls",
            "X21vdmVkGAMgASgLMjIuZ2FtbWEub25laHViLmFwaS52MS52b2ljZW1haWwu",
            "Vm9pY2VtYWlsTW92ZWRFdmVudEgAQhEKD3ZvaWNlbWFpbF9ldmVudCJQChVW",
            "b2ljZW1haWxDcmVhdGVkRXZlbnQSNwoJdm9pY2VtYWlsGAEgASgLMiQuZ2Ft",
            "bWEub25laHViLmFwaS52MS50eXBlcy5Wb2ljZW1haWwiVQoVVm9pY2VtYWls",
            "RGVsZXRlZEV2ZW50EjwKDHZvaWNlbWFpbF9pZBgBIAEoCzImLmdhbW1hLm9u",
            "ZWh1Yi5hcGkudjEudHlwZXMuVm9pY2VtYWlsSWQikwEKE1ZvaWNlbWFpbE1v",
            "dmVkRXZlbnQSPAoMdm9pY2VtYWlsX2lkGAEgASgLMiYuZ2FtbWEub25laHVi",
            "LmFwaS52MS50eXBlcy5Wb2ljZW1haWxJZBI+CgpuZXdfZm9sZGVyGAIgASgO",
            "MiouZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Wb2ljZW1haWxGb2xkZXIq",
            "xQEKEFZvaWNlbWFpbE9yZGVyQnkSIgoeVk9JQ0VNQUlMX09SREVSX0JZX1VO",
            "U1BFQ0lGSUVEEAASGQoVVk9JQ0VNQUlMX09SREVSX0JZX0lEEAESLgoqVk9J",
            "Q0VNQUlMX09SREVSX0JZX1JFTU9URV9QQVJUSUNJUEFOVF9OQU1FEAQSIQod",
            "Vk9JQ0VNQUlMX09SREVSX0JZX1NUQVJUX1RJTUUQBRIfChtWT0lDRU1BSUxf",
            "T1JERVJfQllfRFVSQVRJT04QBjLtDAoQVm9pY2VNYWlsU2VydmljZRKAAQoV",
            "RG93bmxvYWRWb2ljZW1haWxGaWxlEjcuZ2FtbWEub25laHViLmFwaS52MS52",
            "b2ljZW1haWwuRG93bmxvYWRWb2ljZW1haWxSZXF1ZXN0GiwuZ2FtbWEub25l",
            "aHViLmFwaS52MS50eXBlcy5GaWxlQ2h1bmtSZXNwb25zZTABEnoKDUdldFZv",
            "aWNlbWFpbHMSMy5nYW1tYS5vbmVodWIuYXBpLnYxLnZvaWNlbWFpbC5HZXRW",
            "b2ljZW1haWxzUmVxdWVzdBo0LmdhbW1hLm9uZWh1Yi5hcGkudjEudm9pY2Vt",
            "YWlsLkdldFZvaWNlbWFpbHNSZXNwb25zZRJ3CgxHZXRWb2ljZW1haWwSMi5n",
            "YW1tYS5vbmVodWIuYXBpLnYxLnZvaWNlbWFpbC5HZXRWb2ljZW1haWxSZXF1",
            "ZXN0GjMuZ2FtbWEub25laHViLmFwaS52MS52b2ljZW1haWwuR2V0Vm9pY2Vt",
            "YWlsUmVzcG9uc2USWAoMR2V0TWFpbGJveGVzEhYuZ29vZ2xlLnByb3RvYnVm",
            "LkVtcHR5GjAuZ2FtbWEub25laHViLmFwaS52MS52b2ljZW1haWwuTWFpbGJv",
            "eGVzUmVzcG9uc2USYAoPRGVsZXRlVm9pY2VtYWlsEjUuZ2FtbWEub25laHVi",
            "LmFwaS52MS52b2ljZW1haWwuRGVsZXRlVm9pY2VtYWlsUmVxdWVzdBoWLmdv",
            "b2dsZS5wcm90b2J1Zi5FbXB0eRJiChBEZWxldGVWb2ljZW1haWxzEjYuZ2Ft",
            "bWEub25laHViLmFwaS52MS52b2ljZW1haWwuRGVsZXRlVm9pY2VtYWlsc1Jl",
            "cXVlc3QaFi5nb29nbGUucHJvdG9idWYuRW1wdHkSXAoNTW92ZVZvaWNlbWFp",
            "bBIzLmdhbW1hLm9uZWh1Yi5hcGkudjEudm9pY2VtYWlsLk1vdmVWb2ljZW1h",
            "aWxSZXF1ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5El4KDk1vdmVWb2lj",
            "ZW1haWxzEjQuZ2FtbWEub25laHViLmFwaS52MS52b2ljZW1haWwuTW92ZVZv",
            "aWNlbWFpbHNSZXF1ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5EmoKFENh",
            "bGxNYWlsYm94VmlhTnVtYmVyEjouZ2FtbWEub25laHViLmFwaS52MS52b2lj",
            "ZW1haWwuQ2FsbE1haWxib3hWaWFOdW1iZXJSZXF1ZXN0GhYuZ29vZ2xlLnBy",
            "b3RvYnVmLkVtcHR5EmgKE0NhbGxNYWlsYm94VmlhUGhvbmUSOS5nYW1tYS5v",
            "bmVodWIuYXBpLnYxLnZvaWNlbWFpbC5DYWxsTWFpbGJveFZpYVBob25lUmVx",
            "dWVzdBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJuChZDYWxsVm9pY2VtYWls",
            "VmlhTnVtYmVyEjwuZ2FtbWEub25laHViLmFwaS52MS52b2ljZW1haWwuQ2Fs",
            "bFZvaWNlbWFpbFZpYU51bWJlclJlcXVlc3QaFi5nb29nbGUucHJvdG9idWYu",
            "RW1wdHkSbAoVQ2FsbFZvaWNlbWFpbFZpYVBob25lEjsuZ2FtbWEub25laHVi",
            "LmFwaS52MS52b2ljZW1haWwuQ2FsbFZvaWNlbWFpbFZpYVBob25lUmVxdWVz",
            "dBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJqChRHcmFiVm9pY2VtYWlsQm94",
            "Q2FsbBI6LmdhbW1hLm9uZWh1Yi5hcGkudjEudm9pY2VtYWlsLkdyYWJWb2lj",
            "ZW1haWxCb3hDYWxsUmVxdWVzdBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJ2",
            "ChpUcmFuc2ZlckNhbGxUb1ZvaWNlbWFpbEJveBJALmdhbW1hLm9uZWh1Yi5h",
            "cGkudjEudm9pY2VtYWlsLlRyYW5zZmVyQ2FsbFRvVm9pY2VtYWlsQm94UmVx",
            "dWVzdBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJrChhTdWJzY3JpYmVWb2lj",
            "ZW1haWxFdmVudHMSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaNS5nYW1tYS5v",
            "bmVodWIuYXBpLnYxLnZvaWNlbWFpbC5Wb2ljZW1haWxFdmVudFJlc3BvbnNl",
            "MAFiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes and resolves each imported type name against the
      // dependency array. It then binds the C# types described by the GeneratedClrTypeInfo tree.
      // The first argument of that tree lists VoicemailOrderBy as the file's only top-level enum,
      // and the null after it means the file has no extensions. The library matches the message
      // entries by position, so their order must follow the order of the messages in the
      // descriptor. Within each entry, the property names map to fields in the same way. For
      // example, GetVoicemailsRequest's eight names bind its fields in order from FilterFrom
      // through Offset. VoicemailEventResponse alone also names a oneof, VoicemailEvent, which
      // groups its three event fields.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.CallIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.PhoneIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.MailboxIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.FileChunkReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.OrderDirectionReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.MailboxReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.VoicemailReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.VoicemailIdReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailOrderBy), }, null, new pbr::GeneratedClrTypeInfo[] {
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.DownloadVoicemailRequest), global::Jalvotro.Onehub.Api.V1.Voicemail.DownloadVoicemailRequest.Parser, new[]{ "VoicemailId" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.GetVoicemailsRequest), global::Jalvotro.Onehub.Api.V1.Voicemail.GetVoicemailsRequest.Parser, new[]{ "FilterFrom", "FilterUntil", "MailboxId", "VoicemailFolder", "OrderBy", "OrderDirection", "Limit", "Offset" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.GetVoicemailRequest), global::Jalvotro.Onehub.Api.V1.Voicemail.GetVoicemailRequest.Parser, new[]{ "VoicemailId" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.DeleteVoicemailRequest), global::Jalvotro.Onehub.Api.V1.Voicemail.DeleteVoicemailRequest.Parser, new[]{ "VoicemailId" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.DeleteVoicemailsRequest), global::Jalvotro.Onehub.Api.V1.Voicemail.DeleteVoicemailsRequest.Parser, new[]{ "VoicemailIds" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.MoveVoicemailRequest), global::Jalvotro.Onehub.Api.V1.Voicemail.MoveVoicemailRequest.Parser, new[]{ "VoicemailId", "DestinationFolder" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.MoveVoicemailsRequest), global::Jalvotro.Onehub.Api.V1.Voicemail.MoveVoicemailsRequest.Parser, new[]{ "VoicemailIds", "DestinationFolder" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.CallMailboxViaNumberRequest), global::Jalvotro.Onehub.Api.V1.Voicemail.CallMailboxViaNumberRequest.Parser, new[]{ "MailboxId", "PhoneNumber" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.CallMailboxViaPhoneRequest), global::Jalvotro.Onehub.Api.V1.Voicemail.CallMailboxViaPhoneRequest.Parser, new[]{ "MailboxId", "PhoneId" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.CallVoicemailViaNumberRequest), global::Jalvotro.Onehub.Api.V1.Voicemail.CallVoicemailViaNumberRequest.Parser, new[]{ "VoicemailId", "PhoneNumber" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.CallVoicemailViaPhoneRequest), global::Jalvotro.Onehub.Api.V1.Voicemail.CallVoicemailViaPhoneRequest.Parser, new[]{ "VoicemailId", "PhoneId" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.GetVoicemailsResponse), global::Jalvotro.Onehub.Api.V1.Voicemail.GetVoicemailsResponse.Parser, new[]{ "TotalCount", "Voicemails" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.GrabVoicemailBoxCallRequest), global::Jalvotro.Onehub.Api.V1.Voicemail.GrabVoicemailBoxCallRequest.Parser, new[]{ "CallId", "PhoneId" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.TransferCallToVoicemailBoxRequest), global::Jalvotro.Onehub.Api.V1.Voicemail.TransferCallToVoicemailBoxRequest.Parser, new[]{ "CallId", "MailboxId" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.GetVoicemailResponse), global::Jalvotro.Onehub.Api.V1.Voicemail.GetVoicemailResponse.Parser, new[]{ "Voicemail" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.MailboxesResponse), global::Jalvotro.Onehub.Api.V1.Voicemail.MailboxesResponse.Parser, new[]{ "Mailboxes" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailEventResponse), global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailEventResponse.Parser, new[]{ "VoicemailCreated", "VoicemailDeleted", "VoicemailMoved" }, new[]{ "VoicemailEvent" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailCreatedEvent), global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailCreatedEvent.Parser, new[]{ "Voicemail" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailDeletedEvent), global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailDeletedEvent.Parser, new[]{ "VoicemailId" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailMovedEvent), global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailMovedEvent.Parser, new[]{ "VoicemailId", "NewFolder" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
