#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Sfpbx.Neon {

  #region Messages
  /// <summary>
  /// Holder for reflection information generated from proxy/neon.proto
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class NeonReflection {

    #region Descriptor
    /// <summary>
    /// Public entry point to the schema for this file. Through the Google.Protobuf FileDescriptor
    /// API, reflection code can walk MessageTypes, EnumTypes and Services, find a type by full name
    /// with FindTypeByName, and reach the Empty and UserId file descriptors through Dependencies.
    /// C# runs the static constructor before the first access to any static member, so callers
    /// never observe this property before it has been built. If building the descriptor throws, the
    /// class stays uninitialized and this and every later access throw TypeInitializationException
    /// rather than returning null.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the same instance on every call, with no lock or lazy check. Thread safety comes
      // from the runtime's one-time type initialization, which completes before this getter can
      // run on any thread.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once, inside the static constructor, and not written anywhere else in this class.
    /// Every reader therefore gets one shared descriptor object for the life of the application
    /// domain, and reference comparisons against it stay stable.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this constructor at most once and makes other threads that touch the class
    /// wait until it finishes. Concurrent first reads of Descriptor therefore all see the same
    /// finished instance. Reading EmptyReflection.Descriptor and UserIdReflection.Descriptor below
    /// triggers those classes' own initialization first. As a result, the dependency descriptors
    /// already exist when this file's descriptor is linked against them. An exception thrown
    /// anywhere in here is wrapped in TypeInitializationException and makes the class unusable for
    /// the rest of the process.
    /// </summary>
    static NeonReflection() {
      // The serialized descriptor is stored as many short base64 literals joined with
      // string.Concat, then decoded into the raw bytes that FromGeneratedCode parses. The pieces
      // must stay in exactly this order and unaltered, since base64 decodes in groups of four
      // characters. Dropping or editing a piece either throws FormatException, for example when
      // the total length is no longer a multiple of four, or produces different bytes. Those bytes
      // then fail descriptor parsing or silently describe a different schema.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
              "ChBwcm94eS9uZW9uLnByb3RvEh5nYW1tYS5vbmVodWIuYXBpLnYxLnNmcGJ4",
              "Lm5lb24aG2dvb2dsZS9wcm90b2J1Zi9lbXB0eS5wcm90bxoWdHlwZWRlZnMv",
              "dXNlcl9pZC5wcm90byJgChtBY3F1aXJlTWVldGluZ0FjY2Vzc1JlcXVlc3QS",
              "QQoMYWNjZXNzX3Rva2VuGAEgASgLMisuZ2FtbWEub25laHViLmFwaS52MS5z",
              "ZnBieC5uZW9uLkFjY2Vzc1Rva2VuImcKFkdldFBhcnRpY2lwYW50c1JlcXVl",
              "c3QSTQoScGFydGljaXBhbnRfZmlsdGVyGAEgASgOMjEuZ2FtbWEub25laHVi",
              "LmFwaS52MS5zZnBieC5uZW9uLlBhcnRpY2lwYW50RmlsdGVyIksKFUdldFBh",
              "cnRpY2lwYW50UmVxdWVzdBIyCgd1c2VyX2lkGAEgASgLMiEuZ2FtbWEub25l",
              "aHViLmFwaS52MS50eXBlcy5Vc2VySWQinwEKFkludml0ZVRvTWVldGluZ1Jl",
              "cXVlc3QSMgoHdXNlcl9pZBgBIAEoCzIhLmdhbW1hLm9uZWh1Yi5hcGkudjEu",
              "dHlwZXMuVXNlcklkEkIKCm1lZXRpbmdfaWQYAiABKAsyKS5nYW1tYS5vbmVo",
              "dWIuYXBpLnYxLnNmcGJ4Lm5lb24uTWVldGluZ0lkSACIAQFCDQoLX21lZXRp",
              "bmdfaWQiWAoXQ2FuY2VsSW52aXRhdGlvblJlcXVlc3QSPQoKbWVldGluZ19p",
              "ZBgBIAEoCzIpLmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYngubmVvbi5NZWV0",
              "aW5nSWQiWAoXQWNjZXB0SW52aXRhdGlvblJlcXVlc3QSPQoKbWVldGluZ19p",
              "ZBgBIAEoCzIpLmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYngubmVvbi5NZWV0",
              "aW5nSWQiWQoYRGVjbGluZUludml0YXRpb25SZXF1ZXN0Ej0KCm1lZXRpbmdf",
              "aWQYASABKAsyKS5nYW1tYS5vbmVodWIuYXBpLnYxLnNmcGJ4Lm5lb24uTWVl",
              "dGluZ0lkIiUKFEdldE5lb25Ub2tlblJlc3BvbnNlEg0KBXRva2VuGAEgASgJ",
              "IokBCg1Mb2dpblJlc3BvbnNlEkEKDGFjY2Vzc190b2tlbhgBIAEoCzIrLmdh",
              "bW1hLm9uZWh1Yi5hcGkudjEuc2ZwYngubmVvbi5BY2Nlc3NUb2tlbhI1CgZw",
              "YnhfaWQYAiABKAsyJS5nYW1tYS5vbmVodWIuYXBpLnYxLnNmcGJ4Lm5lb24u",
              "UGJ4SWQiXAoXR2V0UGFydGljaXBhbnRzUmVzcG9uc2USQQoMcGFydGljaXBh",
              "bnRzGAEgAygLMisuZ2FtbWEub25laHViLmFwaS52MS5zZnBieC5uZW9uLlBh",
              "cnRpY2lwYW50IloKFkdldFBhcnRpY2lwYW50UmVzcG9uc2USQAoLcGFydGlj",
              "aXBhbnQYASABKAsyKy5nYW1tYS5vbmVodWIuYXBpLnYxLnNmcGJ4Lm5lb24u",
              "UGFydGljaXBhbnQitAMKHk1lZXRpbmdJbnZpdGF0aW9uRXZlbnRSZXNwb25z",
              "ZRI9CgptZWV0aW5nX2lkGAEgASgLMikuZ2FtbWEub25laHViLmFwaS52MS5z",
              "ZnBieC5uZW9uLk1lZXRpbmdJZBJdChdtZWV0aW5nX2ludml0YXRpb25fc2Vu",
              "dBgCIAEoCzI6LmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYngubmVvbi5NZWV0",
              "aW5nSW52aXRhdGlvblNlbnRFdmVudEgAEmUKG21lZXRpbmdfaW52aXRhdGlv",
              "bl9yZWNlaXZlZBgDIAEoCzI+LmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYngu",
              "bmVvbi5NZWV0aW5nSW52aXRhdGlvblJlY2VpdmVkRXZlbnRIABJwCiFtZWV0",
              "aW5nX2ludml0YXRpb25fc3RhdHVzX2NoYW5nZWQYBCABKAsyQy5nYW1tYS5v",
              "bmVodWIuYXBpLnYxLnNmcGJ4Lm5lb24uTWVldGluZ0ludml0YXRpb25TdGF0",
              "dXNDaGFuZ2VkRXZlbnRIAEIbChltZWV0aW5nX2ludml0YXRpb25fZXZlbnRz",
              "IqkBChpNZWV0aW5nSW52aXRhdGlvblNlbnRFdmVudBJBCgxhY2Nlc3NfdG9r",
              "ZW4YASABKAsyKy5nYW1tYS5vbmVodWIuYXBpLnYxLnNmcGJ4Lm5lb24uQWNj",
              "ZXNzVG9rZW4SSAoTaW52aXRlZF9wYXJ0aWNpcGFudBgCIAEoCzIrLmdhbW1h",
              "Lm9uZWh1Yi5hcGkudjEuc2ZwYngubmVvbi5QYXJ0aWNpcGFudCKuAQoeTWVl",
              "dGluZ0ludml0YXRpb25SZWNlaXZlZEV2ZW50EkEKDGFjY2Vzc190b2tlbhgB",
              "IAEoCzIrLmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYngubmVvbi5BY2Nlc3NU",
              "b2tlbhJJChRpbnZpdGluZ19wYXJ0aWNpcGFudBgCIAEoCzIrLmdhbW1hLm9u",
              "ZWh1Yi5hcGkudjEuc2ZwYngubmVvbi5QYXJ0aWNpcGFudCLmAQojTWVldGlu",
              "Z0ludml0YXRpb25TdGF0dXNDaGFuZ2VkRXZlbnQSSwoRaW52aXRhdGlvbl9z",
              "dGF0dXMYASABKA4yMC5nYW1tYS5vbmVodWIuYXBpLnYxLnNmcGJ4Lm5lb24u",
              "SW52aXRhdGlvblN0YXR1cxJZChRpbnZpdGVfZmFpbGVkX3JlYXNvbhgCIAEo",
              "DjI2LmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYngubmVvbi5JbnZpdGF0aW9u",
              "RmFpbGVkUmVhc29uSACIAQFCFwoVX2ludml0ZV9mYWlsZWRfcmVhc29uIs4C",
              "ChhXYWl0aW5nUm9vbUV2ZW50UmVzcG9uc2USPQoKbWVldGluZ19pZBgBIAEo",
              "CzIpLmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYngubmVvbi5NZWV0aW5nSWQS",
              "RAoKZ3Vlc3RfbGVmdBgCIAEoCzIuLmdhbW1hLm9uZWh1Yi5hcGkudjEuc2Zw",
              "YngubmVvbi5HdWVzdExlZnRFdmVudEgAEkgKDGd1ZXN0X2pvaW5lZBgDIAEo",
              "CzIwLmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYngubmVvbi5HdWVzdEpvaW5l",
              "ZEV2ZW50SAASTAoOY29uZmlnX3VwZGF0ZWQYBCABKAsyMi5nYW1tYS5vbmVo",
              "dWIuYXBpLnYxLnNmcGJ4Lm5lb24uQ29uZmlnVXBkYXRlZEV2ZW50SABCFQoT",
              "d2FpdGluZ19yb29tX2V2ZW50cyJECg5HdWVzdExlZnRFdmVudBIyCgd1c2Vy",
              "X2lkGAEgASgLMiEuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Vc2VySWQi",
              "cgoQR3Vlc3RKb2luZWRFdmVudBIyCgd1c2VyX2lkGAEgASgLMiEuZ2FtbWEu",
              "b25laHViLmFwaS52MS50eXBlcy5Vc2VySWQSDAoEbmFtZRgCIAEoCRIcChRp",
              "c19waG9uZV9wYXJ0aWNpcGFudBgDIAEoCCIlChJDb25maWdVcGRhdGVkRXZl",
              "bnQSDwoHZW5hYmxlZBgBIAEoCCITCgVQYnhJZBIKCgJpZBgBIAEoCSIXCglN",
              "ZWV0aW5nSWQSCgoCaWQYASABKAkiHAoLQWNjZXNzVG9rZW4SDQoFdG9rZW4Y",
              "ASABKAkiswEKC1BhcnRpY2lwYW50EjIKB3VzZXJfaWQYASABKAsyIS5nYW1t",
              "YS5vbmVodWIuYXBpLnYxLnR5cGVzLlVzZXJJZBISCgpmaXJzdF9uYW1lGAIg",
              "ASgJEhEKCWxhc3RfbmFtZRgDIAEoCRINCgVlbWFpbBgEIAEoCRI6CghwcmVz",
              "ZW5jZRgFIAEoDjIoLmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYngubmVvbi5Q",
              "cmVzZW5jZSqSAQoRUGFydGljaXBhbnRGaWx0ZXISIgoeUEFSVElDSVBBTlRf",
              "RklMVEVSX1VOU1BFQ0lGSUVEEAASGgoWUEFSVElDSVBBTlRfRklMVEVSX0FM",
              "TBABEh0KGVBBUlRJQ0lQQU5UX0ZJTFRFUl9PTkxJTkUQAhIeChpQQVJUSUNJ",
              "UEFOVF9GSUxURVJfT0ZGTElORRADKpABCghQcmVzZW5jZRIYChRQUkVTRU5D",
              "RV9VTlNQRUNJRklFRBAAEhMKD1BSRVNFTkNFX09OTElORRABEhQKEFBSRVNF",
              "TkNFX09GRkxJTkUQAhIUChBQUkVTRU5DRV9NRUVUSU5HEAMSEAoMUFJFU0VO",
              "Q0VfRE5EEAQSFwoTUFJFU0VOQ0VfUEhPTkVfQ0FMTBAFKnMKEEludml0YXRp",
              "b25TdGF0dXMSIQodSU5WSVRBVElPTl9TVEFUVVNfVU5TUEVDSUZJRUQQABIe",
              "ChpJTlZJVEFUSU9OX1NUQVRVU19BQ0NFUFRFRBABEhwKGElOVklUQVRJT05f",
              "U1RBVFVTX0ZBSUxFRBACKrkBChZJbnZpdGF0aW9uRmFpbGVkUmVhc29uEigK",
              "JElOVklUQVRJT05fRkFJTEVEX1JFQVNPTl9VTlNQRUNJRklFRBAAEiUKIUlO",
              "VklUQVRJT05fRkFJTEVEX1JFQVNPTl9ERUNMSU5FRBABEiYKIklOVklUQVRJ",
              "T05fRkFJTEVEX1JFQVNPTl9USU1FRF9PVVQQAhImCiJJTlZJVEFUSU9OX0ZB",
              "SUxFRF9SRUFTT05fQ0FOQ0VMTEVEEAMy4ggKC05lb25TZXJ2aWNlElwKDEdl",
              "dE5lb25Ub2tlbhIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRo0LmdhbW1hLm9u",
              "ZWh1Yi5hcGkudjEuc2ZwYngubmVvbi5HZXROZW9uVG9rZW5SZXNwb25zZRJr",
              "ChRBY3F1aXJlTWVldGluZ0FjY2VzcxI7LmdhbW1hLm9uZWh1Yi5hcGkudjEu",
              "c2ZwYngubmVvbi5BY3F1aXJlTWVldGluZ0FjY2Vzc1JlcXVlc3QaFi5nb29n",
              "bGUucHJvdG9idWYuRW1wdHkSggEKD0dldFBhcnRpY2lwYW50cxI2LmdhbW1h",
              "Lm9uZWh1Yi5hcGkudjEuc2ZwYngubmVvbi5HZXRQYXJ0aWNpcGFudHNSZXF1",
              "ZXN0GjcuZ2FtbWEub25laHViLmFwaS52MS5zZnBieC5uZW9uLkdldFBhcnRp",
              "Y2lwYW50c1Jlc3BvbnNlEn8KDkdldFBhcnRpY2lwYW50EjUuZ2FtbWEub25l",
              "aHViLmFwaS52MS5zZnBieC5uZW9uLkdldFBhcnRpY2lwYW50UmVxdWVzdBo2",
              "LmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYngubmVvbi5HZXRQYXJ0aWNpcGFu",
              "dFJlc3BvbnNlEmEKD0ludml0ZVRvTWVldGluZxI2LmdhbW1hLm9uZWh1Yi5h",
              "cGkudjEuc2ZwYngubmVvbi5JbnZpdGVUb01lZXRpbmdSZXF1ZXN0GhYuZ29v",
              "Z2xlLnByb3RvYnVmLkVtcHR5EmMKEENhbmNlbEludml0YXRpb24SNy5nYW1t",
              "YS5vbmVodWIuYXBpLnYxLnNmcGJ4Lm5lb24uQ2FuY2VsSW52aXRhdGlvblJl",
              "cXVlc3QaFi5nb29nbGUucHJvdG9idWYuRW1wdHkSYwoQQWNjZXB0SW52aXRh",
              "dGlvbhI3LmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYngubmVvbi5BY2NlcHRJ",
              "bnZpdGF0aW9uUmVxdWVzdBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJlChFE",
              "ZWNsaW5lSW52aXRhdGlvbhI4LmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYngu",
              "bmVvbi5EZWNsaW5lSW52aXRhdGlvblJlcXVlc3QaFi5nb29nbGUucHJvdG9i",
              "dWYuRW1wdHkSfAogU3Vic2NyaWJlTWVldGluZ0ludml0YXRpb25FdmVudHMS",
              "Fi5nb29nbGUucHJvdG9idWYuRW1wdHkaPi5nYW1tYS5vbmVodWIuYXBpLnYx",
              "LnNmcGJ4Lm5lb24uTWVldGluZ0ludml0YXRpb25FdmVudFJlc3BvbnNlMAES",
              "cAoaU3Vic2NyaWJlV2FpdGluZ1Jvb21FdmVudHMSFi5nb29nbGUucHJvdG9i",
              "dWYuRW1wdHkaOC5nYW1tYS5vbmVodWIuYXBpLnYxLnNmcGJ4Lm5lb24uV2Fp",
              "dGluZ1Jvb21FdmVudFJlc3BvbnNlMAFiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes, checks the supplied dependency descriptors against the
      // imports recorded there, and cross-links field types. The type info is positional: the four
      // enums and twenty-three message entries must follow declaration order in the serialized
      // data. Each entry pairs a class with its parser and lists property names in field order;
      // for Participant, "UserId" binds the first field and "Presence" the fifth. The next array
      // names oneofs. InviteToMeetingRequest and MeetingInvitationStatusChangedEvent list a
      // field's own name there, the form proto3 optional fields with presence take. The trailing
      // nulls register no nested types or extensions.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.UserIdReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.ParticipantFilter), typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.Presence), typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.InvitationStatus), typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.InvitationFailedReason), }, null, new pbr::GeneratedClrTypeInfo[] {
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.AcquireMeetingAccessRequest), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.AcquireMeetingAccessRequest.Parser, new[]{ "AccessToken" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.GetParticipantsRequest), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.GetParticipantsRequest.Parser, new[]{ "ParticipantFilter" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.GetParticipantRequest), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.GetParticipantRequest.Parser, new[]{ "UserId" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.InviteToMeetingRequest), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.InviteToMeetingRequest.Parser, new[]{ "UserId", "MeetingId" }, new[]{ "MeetingId" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.CancelInvitationRequest), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.CancelInvitationRequest.Parser, new[]{ "MeetingId" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.AcceptInvitationRequest), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.AcceptInvitationRequest.Parser, new[]{ "MeetingId" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.DeclineInvitationRequest), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.DeclineInvitationRequest.Parser, new[]{ "MeetingId" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.GetNeonTokenResponse), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.GetNeonTokenResponse.Parser, new[]{ "Token" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.LoginResponse), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.LoginResponse.Parser, new[]{ "AccessToken", "PbxId" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.GetParticipantsResponse), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.GetParticipantsResponse.Parser, new[]{ "Participants" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.GetParticipantResponse), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.GetParticipantResponse.Parser, new[]{ "Participant" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.MeetingInvitationEventResponse), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.MeetingInvitationEventResponse.Parser, new[]{ "MeetingId", "MeetingInvitationSent", "MeetingInvitationReceived", "MeetingInvitationStatusChanged" }, new[]{ "MeetingInvitationEvents" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.MeetingInvitationSentEvent), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.MeetingInvitationSentEvent.Parser, new[]{ "AccessToken", "InvitedParticipant" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.MeetingInvitationReceivedEvent), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.MeetingInvitationReceivedEvent.Parser, new[]{ "AccessToken", "InvitingParticipant" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.MeetingInvitationStatusChangedEvent), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.MeetingInvitationStatusChangedEvent.Parser, new[]{ "InvitationStatus", "InviteFailedReason" }, new[]{ "InviteFailedReason" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.WaitingRoomEventResponse), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.WaitingRoomEventResponse.Parser, new[]{ "MeetingId", "GuestLeft", "GuestJoined", "ConfigUpdated" }, new[]{ "WaitingRoomEvents" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.GuestLeftEvent), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.GuestLeftEvent.Parser, new[]{ "UserId" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.GuestJoinedEvent), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.GuestJoinedEvent.Parser, new[]{ "UserId", "Name", "IsPhoneParticipant" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.ConfigUpdatedEvent), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.ConfigUpdatedEvent.Parser, new[]{ "Enabled" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.PbxId), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.PbxId.Parser, new[]{ "Id" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.MeetingId), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.MeetingId.Parser, new[]{ "Id" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.AccessToken), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.AccessToken.Parser, new[]{ "Token" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.Participant), global::Jalvotro.Onehub.Api.V1.Sfpbx.Neon.Participant.Parser, new[]{ "UserId", "FirstName", "LastName", "Email", "Presence" }, null, null, null, null)
            }));
    }
    #endregion
  }
  #endregion Messages
}
#endregion Designer generated code
