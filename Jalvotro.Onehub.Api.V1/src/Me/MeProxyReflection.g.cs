#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Me {

  /// <summary>Holder for reflection information generated from proxy/me_proxy.proto</summary>
  public static partial class MeProxyReflection {

    #region Descriptor
    /// <summary>File descriptor for proxy/me_proxy.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static MeProxyReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChRwcm94eS9tZV9wcm94eS5wcm90bxIWZ2FtbWEub25laHViLmFwaS52MS5t",
            "ZRobZ29vZ2xlL3Byb3RvYnVmL2VtcHR5LnByb3RvGhN0eXBlZGVmcy91c2Vy",
            "LnByb3RvGhl0eXBlZGVmcy9maWxlX2NodW5rLnByb3RvGhd0eXBlZGVmcy9n",
            "cm91cF9pZC5wcm90bxoXdHlwZWRlZnMvcGhvbmVfaWQucHJvdG8aFHR5cGVk",
            "ZWZzL3Bob25lLnByb3RvGht0eXBlZGVmcy9waG9uZV9udW1iZXIucHJvdG8a",
            "HnR5cGVkZWZzL3Bob25lX251bWJlcl9pZC5wcm90byJOChZTZXRQcmltYXJ5",
            "UGhvbmVSZXF1ZXN0EjQKCHBob25lX2lkGAEgASgLMiIuZ2FtbWEub25laHVi",
            "LmFwaS52MS50eXBlcy5QaG9uZUlkImMKHlNldFNpZ25hbGluZ1Bob25lTnVt",
            "YmVyUmVxdWVzdBJBCg9waG9uZV9udW1iZXJfaWQYASABKAsyKC5nYW1tYS5v",
            "bmVodWIuYXBpLnYxLnR5cGVzLlBob25lTnVtYmVySWQiUQoTVXBkYXRlQXZh",
            "dGFyUmVxdWVzdBI6CgxhdmF0YXJfY2h1bmsYASABKAsyJC5nYW1tYS5vbmVo",
            "dWIuYXBpLnYxLnR5cGVzLkZpbGVDaHVuayIpChZTZXREb05vdERpc3R1cmJS",
            "ZXF1ZXN0Eg8KB2VuYWJsZWQYASABKAgiMAodU2V0Q2hhdFByZXNlbmNlTWVz",
            "c2FnZVJlcXVlc3QSDwoHbWVzc2FnZRgBIAEoCSIyCh9TZXRDYWxsV2FpdGlu",
            "Z0luZGljYXRpb25SZXF1ZXN0Eg8KB2VuYWJsZWQYASABKAgiLgoYUmVxdWVz",
            "dFBlcm1pc3Npb25SZXF1ZXN0EhIKCnBlcm1pc3Npb24YASABKAkiRQoRR2V0",
            "UGhvbmVzUmVzcG9uc2USMAoGcGhvbmVzGAEgAygLMiAuZ2FtbWEub25laHVi",
            "LmFwaS52MS50eXBlcy5QaG9uZSJKChdHZXRQcmltYXJ5UGhvbmVSZXNwb25z",
            "ZRIvCgVwaG9uZRgBIAEoCzIgLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMu",
            "UGhvbmUicQogR2V0U2lnbmFsaW5nUGhvbmVOdW1iZXJzUmVzcG9uc2USTQoX",
            "c2lnbmFsaW5nX3Bob25lX251bWJlcnMYASADKAsyLC5nYW1tYS5vbmVodWIu",
            "YXBpLnYxLm1lLlNpZ25hbGluZ1Bob25lTnVtYmVyIq4BChRTaWduYWxpbmdQ",
            "aG9uZU51bWJlchI8CgxwaG9uZV9udW1iZXIYASABKAsyJi5nYW1tYS5vbmVo",
            "dWIuYXBpLnYxLnR5cGVzLlBob25lTnVtYmVyEjQKCGdyb3VwX2lkGAIgASgL",
            "MiIuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Hcm91cElkEg8KB3Zpc2li",
            "bGUYAyABKAgSEQoJcmVhZF9vbmx5GAQgASgIIvsBCh1HZXRQaG9uZU51bWJl",
            "cnNDb25maWdSZXNwb25zZRJFChVpbnRlcm5hbF9waG9uZV9udW1iZXIYASAB",
            "KAsyJi5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLlBob25lTnVtYmVyEkUK",
            "FWV4dGVybmFsX3Bob25lX251bWJlchgCIAEoCzImLmdhbW1hLm9uZWh1Yi5h",
            "cGkudjEudHlwZXMuUGhvbmVOdW1iZXISTAoWc2lnbmFsaW5nX3Bob25lX251",
            "bWJlchgDIAEoCzIsLmdhbW1hLm9uZWh1Yi5hcGkudjEubWUuU2lnbmFsaW5n",
            "UGhvbmVOdW1iZXIiNgocQ2hlY2tMb2dpblBlcm1pc3Npb25SZXNwb25zZRIW",
            "Cg5oYXNfcGVybWlzc2lvbhgBIAEoCCItChZHZXRQZXJtaXNzaW9uc1Jlc3Bv",
            "bnNlEhMKC3Blcm1pc3Npb25zGAEgAygJIjMKIEdldENhbGxXYWl0aW5nSW5k",
            "aWNhdGlvblJlc3BvbnNlEg8KB2VuYWJsZWQYASABKAgi5gQKD01lRXZlbnRS",
            "ZXNwb25zZRJECg5hdmF0YXJfY2hhbmdlZBgBIAEoCzIqLmdhbW1hLm9uZWh1",
            "Yi5hcGkudjEubWUuQXZhdGFyQ2hhbmdlZEV2ZW50SAASTAoScGVybWlzc2lv",
            "bl9jaGFuZ2VkGAIgASgLMi4uZ2FtbWEub25laHViLmFwaS52MS5tZS5QZXJt",
            "aXNzaW9uQ2hhbmdlZEV2ZW50SAASPgoLcGhvbmVfYWRkZWQYAyABKAsyJy5n",
            "YW1tYS5vbmVodWIuYXBpLnYxLm1lLlBob25lQWRkZWRFdmVudEgAEkIKDXBo",
            "b25lX3JlbW92ZWQYBCABKAsyKS5nYW1tYS5vbmVodWIuYXBpLnYxLm1lLlBo",
            "b25lUmVtb3ZlZEV2ZW50SAASUQoVcHJpbWFyeV9waG9uZV9jaGFuZ2VkGAUg",
            "ASgLMjAuZ2FtbWEub25laHViLmFwaS52MS5tZS5QcmltYXJ5UGhvbmVDaGFu",
            "Z2VkRXZlbnRIABJiCh5zaWduYWxpbmdfcGhvbmVfbnVtYmVyX2NoYW5nZWQY",
            "BiABKAsyOC5nYW1tYS5vbmVodWIuYXBpLnYxLm1lLlNpZ25hbGluZ1Bob25l",
            "TnVtYmVyQ2hhbmdlZEV2ZW50SAASdwopc2lnbmFsaW5nX3Bob25lX251bWJl",
            "cl92aXNpYmlsaXR5X2NoYW5nZWQYByABKAsyQi5nYW1tYS5vbmVodWIuYXBp",
            "LnYxLm1lLlNpZ25hbGluZ1Bob25lTnVtYmVyVmlzaWJpbGl0eUNoYW5nZWRF",
            "dmVudEgAQgsKCW1lX2V2ZW50cyIpChJBdmF0YXJDaGFuZ2VkRXZlbnQSEwoL",
            "YXZhdGFyX2hhc2gYASABKAkiPQoWUGVybWlzc2lvbkNoYW5nZWRFdmVudBIS",
            "CgpwZXJtaXNzaW9uGAEgASgJEg8KB2dyYW50ZWQYAiABKAgiQgoPUGhvbmVB",
            "ZGRlZEV2ZW50Ei8KBXBob25lGAEgASgLMiAuZ2FtbWEub25laHViLmFwaS52",
            "MS50eXBlcy5QaG9uZSJJChFQaG9uZVJlbW92ZWRFdmVudBI0CghwaG9uZV9p",
            "ZBgBIAEoCzIiLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuUGhvbmVJZCJL",
            "ChhQcmltYXJ5UGhvbmVDaGFuZ2VkRXZlbnQSLwoFcGhvbmUYASABKAsyIC5n",
            "YW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLlBob25lImUKIFNpZ25hbGluZ1Bo",
            "b25lTnVtYmVyQ2hhbmdlZEV2ZW50EkEKD3Bob25lX251bWJlcl9pZBgBIAEo",
            "CzIoLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuUGhvbmVOdW1iZXJJZCKZ",
            "AQoqU2lnbmFsaW5nUGhvbmVOdW1iZXJWaXNpYmlsaXR5Q2hhbmdlZEV2ZW50",
            "EkEKD3Bob25lX251bWJlcl9pZBgBIAEoCzIoLmdhbW1hLm9uZWh1Yi5hcGku",
            "djEudHlwZXMuUGhvbmVOdW1iZXJJZBISCgppc192aXNpYmxlGAIgASgIEhQK",
            "DGlzX3JlYWRfb25seRgDIAEoCDLPDAoJTWVTZXJ2aWNlEk0KB0dldFVzZXIS",
            "Fi5nb29nbGUucHJvdG9idWYuRW1wdHkaKi5nYW1tYS5vbmVodWIuYXBpLnYx",
            "LnR5cGVzLkdldFVzZXJSZXNwb25zZRJOCglHZXRQaG9uZXMSFi5nb29nbGUu",
            "cHJvdG9idWYuRW1wdHkaKS5nYW1tYS5vbmVodWIuYXBpLnYxLm1lLkdldFBo",
            "b25lc1Jlc3BvbnNlEloKD0dldFByaW1hcnlQaG9uZRIWLmdvb2dsZS5wcm90",
            "b2J1Zi5FbXB0eRovLmdhbW1hLm9uZWh1Yi5hcGkudjEubWUuR2V0UHJpbWFy",
            "eVBob25lUmVzcG9uc2USbAoYR2V0U2lnbmFsaW5nUGhvbmVOdW1iZXJzEhYu",
            "Z29vZ2xlLnByb3RvYnVmLkVtcHR5GjguZ2FtbWEub25laHViLmFwaS52MS5t",
            "ZS5HZXRTaWduYWxpbmdQaG9uZU51bWJlcnNSZXNwb25zZRJmChVHZXRQaG9u",
            "ZU51bWJlcnNDb25maWcSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaNS5nYW1t",
            "YS5vbmVodWIuYXBpLnYxLm1lLkdldFBob25lTnVtYmVyc0NvbmZpZ1Jlc3Bv",
            "bnNlEmQKFENoZWNrTG9naW5QZXJtaXNzaW9uEhYuZ29vZ2xlLnByb3RvYnVm",
            "LkVtcHR5GjQuZ2FtbWEub25laHViLmFwaS52MS5tZS5DaGVja0xvZ2luUGVy",
            "bWlzc2lvblJlc3BvbnNlElgKDkdldFBlcm1pc3Npb25zEhYuZ29vZ2xlLnBy",
            "b3RvYnVmLkVtcHR5Gi4uZ2FtbWEub25laHViLmFwaS52MS5tZS5HZXRQZXJt",
            "aXNzaW9uc1Jlc3BvbnNlEl0KEVJlcXVlc3RQZXJtaXNzaW9uEjAuZ2FtbWEu",
            "b25laHViLmFwaS52MS5tZS5SZXF1ZXN0UGVybWlzc2lvblJlcXVlc3QaFi5n",
            "b29nbGUucHJvdG9idWYuRW1wdHkSWQoPU2V0UHJpbWFyeVBob25lEi4uZ2Ft",
            "bWEub25laHViLmFwaS52MS5tZS5TZXRQcmltYXJ5UGhvbmVSZXF1ZXN0GhYu",
            "Z29vZ2xlLnByb3RvYnVmLkVtcHR5EmkKF1NldFNpZ25hbGluZ1Bob25lTnVt",
            "YmVyEjYuZ2FtbWEub25laHViLmFwaS52MS5tZS5TZXRTaWduYWxpbmdQaG9u",
            "ZU51bWJlclJlcXVlc3QaFi5nb29nbGUucHJvdG9idWYuRW1wdHkSVQoMVXBk",
            "YXRlQXZhdGFyEisuZ2FtbWEub25laHViLmFwaS52MS5tZS5VcGRhdGVBdmF0",
            "YXJSZXF1ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5KAESPgoMRGVsZXRl",
            "QXZhdGFyEhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5GhYuZ29vZ2xlLnByb3Rv",
            "YnVmLkVtcHR5ElkKD1NldERvTm90RGlzdHVyYhIuLmdhbW1hLm9uZWh1Yi5h",
            "cGkudjEubWUuU2V0RG9Ob3REaXN0dXJiUmVxdWVzdBoWLmdvb2dsZS5wcm90",
            "b2J1Zi5FbXB0eRJnChZTZXRDaGF0UHJlc2VuY2VNZXNzYWdlEjUuZ2FtbWEu",
            "b25laHViLmFwaS52MS5tZS5TZXRDaGF0UHJlc2VuY2VNZXNzYWdlUmVxdWVz",
            "dBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJsChhHZXRDYWxsV2FpdGluZ0lu",
            "ZGljYXRpb24SFi5nb29nbGUucHJvdG9idWYuRW1wdHkaOC5nYW1tYS5vbmVo",
            "dWIuYXBpLnYxLm1lLkdldENhbGxXYWl0aW5nSW5kaWNhdGlvblJlc3BvbnNl",
            "EmsKGFNldENhbGxXYWl0aW5nSW5kaWNhdGlvbhI3LmdhbW1hLm9uZWh1Yi5h",
            "cGkudjEubWUuU2V0Q2FsbFdhaXRpbmdJbmRpY2F0aW9uUmVxdWVzdBoWLmdv",
            "b2dsZS5wcm90b2J1Zi5FbXB0eRJWChFTdWJzY3JpYmVNZUV2ZW50cxIWLmdv",
            "b2dsZS5wcm90b2J1Zi5FbXB0eRonLmdhbW1hLm9uZWh1Yi5hcGkudjEubWUu",
            "TWVFdmVudFJlc3BvbnNlMAFiBnByb3RvMw=="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.UserReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.FileChunkReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.GroupIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.PhoneIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.PhoneReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.PhoneNumberReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.PhoneNumberIdReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.SetPrimaryPhoneRequest), global::Jalvotro.Onehub.Api.V1.Me.SetPrimaryPhoneRequest.Parser, new[]{ "PhoneId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.SetSignalingPhoneNumberRequest), global::Jalvotro.Onehub.Api.V1.Me.SetSignalingPhoneNumberRequest.Parser, new[]{ "PhoneNumberId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.UpdateAvatarRequest), global::Jalvotro.Onehub.Api.V1.Me.UpdateAvatarRequest.Parser, new[]{ "AvatarChunk" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.SetDoNotDisturbRequest), global::Jalvotro.Onehub.Api.V1.Me.SetDoNotDisturbRequest.Parser, new[]{ "Enabled" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.SetChatPresenceMessageRequest), global::Jalvotro.Onehub.Api.V1.Me.SetChatPresenceMessageRequest.Parser, new[]{ "Message" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.SetCallWaitingIndicationRequest), global::Jalvotro.Onehub.Api.V1.Me.SetCallWaitingIndicationRequest.Parser, new[]{ "Enabled" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.RequestPermissionRequest), global::Jalvotro.Onehub.Api.V1.Me.RequestPermissionRequest.Parser, new[]{ "Permission" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.GetPhonesResponse), global::Jalvotro.Onehub.Api.V1.Me.GetPhonesResponse.Parser, new[]{ "Phones" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.GetPrimaryPhoneResponse), global::Jalvotro.Onehub.Api.V1.Me.GetPrimaryPhoneResponse.Parser, new[]{ "Phone" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.GetSignalingPhoneNumbersResponse), global::Jalvotro.Onehub.Api.V1.Me.GetSignalingPhoneNumbersResponse.Parser, new[]{ "SignalingPhoneNumbers" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.SignalingPhoneNumber), global::Jalvotro.Onehub.Api.V1.Me.SignalingPhoneNumber.Parser, new[]{ "PhoneNumber", "GroupId", "Visible", "ReadOnly" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.GetPhoneNumbersConfigResponse), global::Jalvotro.Onehub.Api.V1.Me.GetPhoneNumbersConfigResponse.Parser, new[]{ "InternalPhoneNumber", "ExternalPhoneNumber", "SignalingPhoneNumber" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.CheckLoginPermissionResponse), global::Jalvotro.Onehub.Api.V1.Me.CheckLoginPermissionResponse.Parser, new[]{ "HasPermission" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.GetPermissionsResponse), global::Jalvotro.Onehub.Api.V1.Me.GetPermissionsResponse.Parser, new[]{ "Permissions" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.GetCallWaitingIndicationResponse), global::Jalvotro.Onehub.Api.V1.Me.GetCallWaitingIndicationResponse.Parser, new[]{ "Enabled" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.MeEventResponse), global::Jalvotro.Onehub.Api.V1.Me.MeEventResponse.Parser, new[]{ "AvatarChanged", "PermissionChanged", "PhoneAdded", "PhoneRemoved", "PrimaryPhoneChanged", "SignalingPhoneNumberChanged", "SignalingPhoneNumberVisibilityChanged" }, new[]{ "MeEvents" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.AvatarChangedEvent), global::Jalvotro.Onehub.Api.V1.Me.AvatarChangedEvent.Parser, new[]{ "AvatarHash" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.PermissionChangedEvent), global::Jalvotro.Onehub.Api.V1.Me.PermissionChangedEvent.Parser, new[]{ "Permission", "Granted" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.PhoneAddedEvent), global::Jalvotro.Onehub.Api.V1.Me.PhoneAddedEvent.Parser, new[]{ "Phone" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.PhoneRemovedEvent), global::Jalvotro.Onehub.Api.V1.Me.PhoneRemovedEvent.Parser, new[]{ "PhoneId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.PrimaryPhoneChangedEvent), global::Jalvotro.Onehub.Api.V1.Me.PrimaryPhoneChangedEvent.Parser, new[]{ "Phone" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.SignalingPhoneNumberChangedEvent), global::Jalvotro.Onehub.Api.V1.Me.SignalingPhoneNumberChangedEvent.Parser, new[]{ "PhoneNumberId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Me.SignalingPhoneNumberVisibilityChangedEvent), global::Jalvotro.Onehub.Api.V1.Me.SignalingPhoneNumberVisibilityChangedEvent.Parser, new[]{ "PhoneNumberId", "IsVisible", "IsReadOnly" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
