#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Fax {

  /// <summary>Holder for reflection information generated from services/v1/fax/proxy/fax_proxy.proto</summary>
  public static partial class FaxProxyReflection {

    #region Descriptor
    /// <summary>File descriptor for services/v1/fax/proxy/fax_proxy.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The first read of this property forces the static constructor to finish, so a caller never
      // sees the field before it is assigned. Later reads return the same cached instance, and the
      // fax service class reads its service descriptor from it.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only by the static constructor, so every reader shares one descriptor instance for
    /// the life of the application.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this constructor exactly once, before the first access to any static
    /// member, and makes other threads wait until it completes, so the descriptor is built lazily
    /// and needs no extra locking. If any step throws, callers get a TypeInitializationException,
    /// and the class stays unusable for the rest of the application. That also breaks the fax
    /// service class's Descriptor, which reads from here. The bytes must be decoded before they are
    /// linked, which is why the two statements run in this order.
    /// </summary>
    static FaxProxyReflection() {
      // Concat joins the fragments in order into one Base64 string, and FromBase64String decodes
      // it into the serialized descriptor that the protobuf runtime reads. Where the fragments are
      // split carries no meaning, but their order and every character do: any edit changes the
      // decoded bytes. Malformed Base64 makes this call throw a FormatException. Bytes that decode
      // but do not form a valid descriptor fail in the linking step that follows.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChVwcm94eS9mYXhfcHJveHkucHJvdG8SF2dhbW1hLm9uZWh1Yi5hcGkudjEu",
            "ZmF4Ghtnb29nbGUvcHJvdG9idWYvZW1wdHkucHJvdG8aH2dvb2dsZS9wcm90",
            "b2J1Zi90aW1lc3RhbXAucHJvdG8aGXR5cGVkZWZzL2ZpbGVfY2h1bmsucHJv",
            "dG8aF3R5cGVkZWZzL2dyb3VwX2lkLnByb3RvGiB0eXBlZGVmcy9sb2NhbF9w",
            "YXJ0aWNpcGFudC5wcm90bxoedHlwZWRlZnMvb3JkZXJfZGlyZWN0aW9uLnBy",
            "b3RvGiF0eXBlZGVmcy9yZW1vdGVfcGFydGljaXBhbnQucHJvdG8iXgoOU2Vu",
            "ZEZheFJlcXVlc3QSEgoKZmF4X251bWJlchgBIAEoCRI4CgpmaWxlX2NodW5r",
            "GAIgASgLMiQuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5GaWxlQ2h1bmsi",
            "gwMKD0dldEZheGVzUmVxdWVzdBIvCgtmaWx0ZXJfZnJvbRgBIAEoCzIaLmdv",
            "b2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASMAoMZmlsdGVyX3VudGlsGAIgASgL",
            "MhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBI5Cg1mb2xkZXJfZmlsdGVy",
            "GAMgASgOMiIuZ2FtbWEub25laHViLmFwaS52MS5mYXguRmF4Rm9sZGVyEjkK",
            "DGZheF9vcmRlcl9ieRgEIAEoDjIjLmdhbW1hLm9uZWh1Yi5hcGkudjEuZmF4",
            "LkZheE9yZGVyQnkSQgoPb3JkZXJfZGlyZWN0aW9uGAUgASgOMikuZ2FtbWEu",
            "b25laHViLmFwaS52MS50eXBlcy5PcmRlckRpcmVjdGlvbhI0Cghncm91cF9p",
            "ZBgGIAEoCzIiLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuR3JvdXBJZBIN",
            "CgVsaW1pdBgHIAEoBRIOCgZvZmZzZXQYCCABKAUiSAoWRG93bmxvYWRGYXhG",
            "aWxlUmVxdWVzdBIuCgZmYXhfaWQYASABKAsyHi5nYW1tYS5vbmVodWIuYXBp",
            "LnYxLmZheC5GYXhJZCJCChBEZWxldGVGYXhSZXF1ZXN0Ei4KBmZheF9pZBgB",
            "IAEoCzIeLmdhbW1hLm9uZWh1Yi5hcGkudjEuZmF4LkZheElkIkUKEkRlbGV0",
            "ZUZheGVzUmVxdWVzdBIvCgdmYXhfaWRzGAEgAygLMh4uZ2FtbWEub25laHVi",
            "LmFwaS52MS5mYXguRmF4SWQieAoOTW92ZUZheFJlcXVlc3QSLgoGZmF4X2lk",
            "GAEgASgLMh4uZ2FtbWEub25laHViLmFwaS52MS5mYXguRmF4SWQSNgoKZmF4",
            "X2ZvbGRlchgCIAEoDjIiLmdhbW1hLm9uZWh1Yi5hcGkudjEuZmF4LkZheEZv",
            "bGRlciJ7ChBNb3ZlRmF4ZXNSZXF1ZXN0Ei8KB2ZheF9pZHMYASADKAsyHi5n",
            "YW1tYS5vbmVodWIuYXBpLnYxLmZheC5GYXhJZBI2CgpmYXhfZm9sZGVyGAIg",
            "ASgOMiIuZ2FtbWEub25laHViLmFwaS52MS5mYXguRmF4Rm9sZGVyIlgKGEdl",
            "dE91dGdvaW5nRmF4ZXNSZXNwb25zZRI8Cg5vdXRnb2luZ19mYXhlcxgBIAMo",
            "CzIkLmdhbW1hLm9uZWh1Yi5hcGkudjEuZmF4Lk91dGdvaW5nRmF4IkEKD1Nl",
            "bmRGYXhSZXNwb25zZRIuCgZmYXhfaWQYASABKAsyHi5nYW1tYS5vbmVodWIu",
            "YXBpLnYxLmZheC5GYXhJZCJUChBHZXRGYXhlc1Jlc3BvbnNlEisKBWZheGVz",
            "GAEgAygLMhwuZ2FtbWEub25laHViLmFwaS52MS5mYXguRmF4EhMKC3RvdGFs",
            "X2NvdW50GAIgASgNIt4BChBGYXhFdmVudFJlc3BvbnNlEj8KC2ZheF9jcmVh",
            "dGVkGAEgASgLMiguZ2FtbWEub25laHViLmFwaS52MS5mYXguRmF4Q3JlYXRl",
            "ZEV2ZW50SAASOwoJZmF4X21vdmVkGAIgASgLMiYuZ2FtbWEub25laHViLmFw",
            "aS52MS5mYXguRmF4TW92ZWRFdmVudEgAEj8KC2ZheF9kZWxldGVkGAMgASgL",
            "MiguZ2FtbWEub25laHViLmFwaS52MS5mYXguRmF4RGVsZXRlZEV2ZW50SABC",
            "CwoJZmF4X2V2ZW50ImoKGE91dGdvaW5nRmF4RXZlbnRSZXNwb25zZRJOChRv",
            "dXRnb2luZ19mYXhfdXBkYXRlZBgBIAEoCzIwLmdhbW1hLm9uZWh1Yi5hcGku",
            "djEuZmF4Lk91dGdvaW5nRmF4VXBkYXRlZEV2ZW50IvoBCgtPdXRnb2luZ0Zh",
            "eBIuCgZmYXhfaWQYASABKAsyHi5nYW1tYS5vbmVodWIuYXBpLnYxLmZheC5G",
            "YXhJZBJFChJvdXRnb2luZ19mYXhfc3RhdGUYAiABKA4yKS5nYW1tYS5vbmVo",
            "dWIuYXBpLnYxLmZheC5PdXRnb2luZ0ZheFN0YXRlEjEKDXN0YXRlX2NoYW5n",
            "ZWQYAyABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEhgKEHJlY2Vp",
            "dmluZ19udW1iZXIYBCABKAkSEgoKc2VudF9wYWdlcxgFIAEoDRITCgt0b3Rh",
            "bF9wYWdlcxgGIAEoDSL5AgoDRmF4Ei4KBmZheF9pZBgBIAEoCzIeLmdhbW1h",
            "Lm9uZWh1Yi5hcGkudjEuZmF4LkZheElkEkYKEWxvY2FsX3BhcnRpY2lwYW50",
            "GAIgASgLMisuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Mb2NhbFBhcnRp",
            "Y2lwYW50EkgKEnJlbW90ZV9wYXJ0aWNpcGFudBgDIAEoCzIsLmdhbW1hLm9u",
            "ZWh1Yi5hcGkudjEudHlwZXMuUmVtb3RlUGFydGljaXBhbnQSMgoGZm9sZGVy",
            "GAQgASgOMiIuZ2FtbWEub25laHViLmFwaS52MS5mYXguRmF4Rm9sZGVyEiwK",
            "CGZheF90aW1lGAUgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIP",
            "CgdwYXJ0aWFsGAYgASgIEj0KDmdyb3VwX2ZheF9pbmZvGAcgASgLMiUuZ2Ft",
            "bWEub25laHViLmFwaS52MS5mYXguR3JvdXBGYXhJbmZvIhMKBUZheElkEgoK",
            "AmlkGAEgASgJIjwKD0ZheENyZWF0ZWRFdmVudBIpCgNmYXgYASABKAsyHC5n",
            "YW1tYS5vbmVodWIuYXBpLnYxLmZheC5GYXgidwoNRmF4TW92ZWRFdmVudBIu",
            "CgZmYXhfaWQYASABKAsyHi5nYW1tYS5vbmVodWIuYXBpLnYxLmZheC5GYXhJ",
            "ZBI2CgpmYXhfZm9sZGVyGAIgASgOMiIuZ2FtbWEub25laHViLmFwaS52MS5m",
            "YXguRmF4Rm9sZGVyIkEKD0ZheERlbGV0ZWRFdmVudBIuCgZmYXhfaWQYASAB",
            "KAsyHi5nYW1tYS5vbmVodWIuYXBpLnYxLmZheC5GYXhJZCLCAQoXT3V0Z29p",
            "bmdGYXhVcGRhdGVkRXZlbnQSNwoPb3V0Z29pbmdfZmF4X2lkGAEgASgLMh4u",
            "Z2FtbWEub25laHViLmFwaS52MS5mYXguRmF4SWQSRQoSb3V0Z29pbmdfZmF4",
            "X3N0YXRlGAIgASgOMikuZ2FtbWEub25laHViLmFwaS52MS5mYXguT3V0Z29p",
            "bmdGYXhTdGF0ZRISCgpzZW50X3BhZ2VzGAMgASgNEhMKC3RvdGFsX3BhZ2Vz",
            "GAQgASgNIlgKDEdyb3VwRmF4SW5mbxI0Cghncm91cF9pZBgBIAEoCzIiLmdh",
            "bW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuR3JvdXBJZBISCgpncm91cF9uYW1l",
            "GAIgASgJKtMCChBPdXRnb2luZ0ZheFN0YXRlEiIKHk9VVEdPSU5HX0ZBWF9T",
            "VEFURV9VTlNQRUNJRklFRBAAEh4KGk9VVEdPSU5HX0ZBWF9TVEFURV9XQUlU",
            "SU5HEAESHgoaT1VUR09JTkdfRkFYX1NUQVRFX05PX0ZJTEUQAhIhCh1PVVRH",
            "T0lOR19GQVhfU1RBVEVfUFJPQ0VFRElORxADEiAKHE9VVEdPSU5HX0ZBWF9T",
            "VEFURV9OT19BTlNXRVIQBBIbChdPVVRHT0lOR19GQVhfU1RBVEVfQlVTWRAF",
            "Eh4KGk9VVEdPSU5HX0ZBWF9TVEFURV9TRU5ESU5HEAYSHQoZT1VUR09JTkdf",
            "RkFYX1NUQVRFX05PX0ZBWBAHEhsKF09VVEdPSU5HX0ZBWF9TVEFURV9TRU5U",
            "EAgSHQoZT1VUR09JTkdfRkFYX1NUQVRFX0ZBSUxFRBAJKnwKCUZheEZvbGRl",
            "chIaChZGQVhfRk9MREVSX1VOU1BFQ0lGSUVEEAASEgoORkFYX0ZPTERFUl9O",
            "RVcQARISCg5GQVhfRk9MREVSX09MRBACEhYKEkZBWF9GT0xERVJfUFJJVkFU",
            "RRADEhMKD0ZBWF9GT0xERVJfU0VOVBAEKnAKCkZheE9yZGVyQnkSHAoYRkFY",
            "X09SREVSX0JZX1VOU1BFQ0lGSUVEEAASEwoPRkFYX09SREVSX0JZX0lEEAES",
            "FQoRRkFYX09SREVSX0JZX1RJTUUQAhIYChRGQVhfT1JERVJfQllfUEFSVElB",
            "TBADMqYHCgpGYXhTZXJ2aWNlEl0KEEdldE91dGdvaW5nRmF4ZXMSFi5nb29n",
            "bGUucHJvdG9idWYuRW1wdHkaMS5nYW1tYS5vbmVodWIuYXBpLnYxLmZheC5H",
            "ZXRPdXRnb2luZ0ZheGVzUmVzcG9uc2USXgoHU2VuZEZheBInLmdhbW1hLm9u",
            "ZWh1Yi5hcGkudjEuZmF4LlNlbmRGYXhSZXF1ZXN0GiguZ2FtbWEub25laHVi",
            "LmFwaS52MS5mYXguU2VuZEZheFJlc3BvbnNlKAESXwoIR2V0RmF4ZXMSKC5n",
            "YW1tYS5vbmVodWIuYXBpLnYxLmZheC5HZXRGYXhlc1JlcXVlc3QaKS5nYW1t",
            "YS5vbmVodWIuYXBpLnYxLmZheC5HZXRGYXhlc1Jlc3BvbnNlEnIKD0Rvd25s",
            "b2FkRmF4RmlsZRIvLmdhbW1hLm9uZWh1Yi5hcGkudjEuZmF4LkRvd25sb2Fk",
            "RmF4RmlsZVJlcXVlc3QaLC5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLkZp",
            "bGVDaHVua1Jlc3BvbnNlMAESTgoJRGVsZXRlRmF4EikuZ2FtbWEub25laHVi",
            "LmFwaS52MS5mYXguRGVsZXRlRmF4UmVxdWVzdBoWLmdvb2dsZS5wcm90b2J1",
            "Zi5FbXB0eRJSCgtEZWxldGVGYXhlcxIrLmdhbW1hLm9uZWh1Yi5hcGkudjEu",
            "ZmF4LkRlbGV0ZUZheGVzUmVxdWVzdBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0",
            "eRJKCgdNb3ZlRmF4EicuZ2FtbWEub25laHViLmFwaS52MS5mYXguTW92ZUZh",
            "eFJlcXVlc3QaFi5nb29nbGUucHJvdG9idWYuRW1wdHkSTgoJTW92ZUZheGVz",
            "EikuZ2FtbWEub25laHViLmFwaS52MS5mYXguTW92ZUZheGVzUmVxdWVzdBoW",
            "Lmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJZChJTdWJzY3JpYmVGYXhFdmVudHMS",
            "Fi5nb29nbGUucHJvdG9idWYuRW1wdHkaKS5nYW1tYS5vbmVodWIuYXBpLnYx",
            "LmZheC5GYXhFdmVudFJlc3BvbnNlMAESaQoaU3Vic2NyaWJlT3V0Z29pbmdG",
            "YXhFdmVudHMSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaMS5nYW1tYS5vbmVo",
            "dWIuYXBpLnYxLmZheC5PdXRnb2luZ0ZheEV2ZW50UmVzcG9uc2UwAWIGcHJv",
            "dG8z"));
      // The dependency array supplies the descriptors of the imported files, including Empty and
      // Timestamp. Reading each Descriptor property runs that class's own initialisation first, so
      // imported types exist before this file's types are linked. The type info lists the three
      // enum types, then null for extensions, then one entry per message class. Each message entry
      // gives the type, its Parser and the property names of its fields in field order.
      // FaxEventResponse is the only entry that also passes a oneof name, FaxEvent. Entries are
      // matched to the descriptor's messages by position, so their order must follow the schema.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.FileChunkReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.GroupIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.LocalParticipantReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.OrderDirectionReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.RemoteParticipantReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Jalvotro.Onehub.Api.V1.Fax.OutgoingFaxState), typeof(global::Jalvotro.Onehub.Api.V1.Fax.FaxFolder), typeof(global::Jalvotro.Onehub.Api.V1.Fax.FaxOrderBy), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.SendFaxRequest), global::Jalvotro.Onehub.Api.V1.Fax.SendFaxRequest.Parser, new[]{ "FaxNumber", "FileChunk" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.GetFaxesRequest), global::Jalvotro.Onehub.Api.V1.Fax.GetFaxesRequest.Parser, new[]{ "FilterFrom", "FilterUntil", "FolderFilter", "FaxOrderBy", "OrderDirection", "GroupId", "Limit", "Offset" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.DownloadFaxFileRequest), global::Jalvotro.Onehub.Api.V1.Fax.DownloadFaxFileRequest.Parser, new[]{ "FaxId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.DeleteFaxRequest), global::Jalvotro.Onehub.Api.V1.Fax.DeleteFaxRequest.Parser, new[]{ "FaxId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.DeleteFaxesRequest), global::Jalvotro.Onehub.Api.V1.Fax.DeleteFaxesRequest.Parser, new[]{ "FaxIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.MoveFaxRequest), global::Jalvotro.Onehub.Api.V1.Fax.MoveFaxRequest.Parser, new[]{ "FaxId", "FaxFolder" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.MoveFaxesRequest), global::Jalvotro.Onehub.Api.V1.Fax.MoveFaxesRequest.Parser, new[]{ "FaxIds", "FaxFolder" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.GetOutgoingFaxesResponse), global::Jalvotro.Onehub.Api.V1.Fax.GetOutgoingFaxesResponse.Parser, new[]{ "OutgoingFaxes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.SendFaxResponse), global::Jalvotro.Onehub.Api.V1.Fax.SendFaxResponse.Parser, new[]{ "FaxId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.GetFaxesResponse), global::Jalvotro.Onehub.Api.V1.Fax.GetFaxesResponse.Parser, new[]{ "Faxes", "TotalCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.FaxEventResponse), global::Jalvotro.Onehub.Api.V1.Fax.FaxEventResponse.Parser, new[]{ "FaxCreated", "FaxMoved", "FaxDeleted" }, new[]{ "FaxEvent" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.OutgoingFaxEventResponse), global::Jalvotro.Onehub.Api.V1.Fax.OutgoingFaxEventResponse.Parser, new[]{ "OutgoingFaxUpdated" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.OutgoingFax), global::Jalvotro.Onehub.Api.V1.Fax.OutgoingFax.Parser, new[]{ "FaxId", "OutgoingFaxState", "StateChanged", "ReceivingNumber", "SentPages", "TotalPages" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.Fax), global::Jalvotro.Onehub.Api.V1.Fax.Fax.Parser, new[]{ "FaxId", "LocalParticipant", "RemoteParticipant", "Folder", "FaxTime", "Partial", "GroupFaxInfo" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.FaxId), global::Jalvotro.Onehub.Api.V1.Fax.FaxId.Parser, new[]{ "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.FaxCreatedEvent), global::Jalvotro.Onehub.Api.V1.Fax.FaxCreatedEvent.Parser, new[]{ "Fax" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.FaxMovedEvent), global::Jalvotro.Onehub.Api.V1.Fax.FaxMovedEvent.Parser, new[]{ "FaxId", "FaxFolder" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.FaxDeletedEvent), global::Jalvotro.Onehub.Api.V1.Fax.FaxDeletedEvent.Parser, new[]{ "FaxId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.OutgoingFaxUpdatedEvent), global::Jalvotro.Onehub.Api.V1.Fax.OutgoingFaxUpdatedEvent.Parser, new[]{ "OutgoingFaxId", "OutgoingFaxState", "SentPages", "TotalPages" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Fax.GroupFaxInfo), global::Jalvotro.Onehub.Api.V1.Fax.GroupFaxInfo.Parser, new[]{ "GroupId", "GroupName" }, null, null, null, null)
          }));
    }
    #endregion

  }
}
#endregion
