#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Journal {

  /// <summary>Holder for reflection information generated from proxy/journal_proxy.proto</summary>
  public static class JournalProxyReflection {

    #region Descriptor
    /// <summary>File descriptor for proxy/journal_proxy.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The runtime runs the static constructor before this getter first executes, so the field is
      // already assigned when it is read. The runtime runs that constructor at most once, and
      // threads that touch the class while it runs wait for it to finish. If the constructor
      // throws, for example on bad base64 or a dependency mismatch, this access and every later
      // access in the process throw TypeInitializationException. A null is never returned in that
      // case.
      get { return descriptor; }
    }
    /// <summary>
    /// The static constructor below is the only place in the shown code that writes this field, and
    /// it writes it exactly once. Descriptor exposes the field, so outside code cannot replace the
    /// built schema. Leaving it unassigned would make every schema lookup through this class return
    /// null.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The steps must run in this order. First the text is decoded into bytes. Then each
    /// dependency's Descriptor is read while the argument array is built, which runs that
    /// dependency's own static constructor first, recursively. Only after all of them exist is the
    /// file built from the bytes. The outcome is all-or-nothing: if any step throws, the field
    /// stays unassigned and the type is marked as failed, as described on the getter.
    /// </summary>
    static JournalProxyReflection() {
      // The fragments are joined with string.Concat before decoding, so where one fragment ends
      // and the next begins has no effect on the decoded bytes. Only the full joined text has to
      // be valid base64; malformed input makes FromBase64String throw FormatException, which then
      // surfaces as a type initialization failure. The resulting bytes hold the serialized schema
      // that FromGeneratedCode parses below. Editing the text by hand breaks the match with the
      // type table passed alongside it.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Chlwcm94eS9qb3VybmFsX3Byb3h5LnByb3RvEhtnYW1tYS5vbmVodWIuYXBp",
            "LnYxLmpvdXJuYWwaHmdvb2dsZS9wcm90b2J1Zi9kdXJhdGlvbi5wcm90bxob",
            "Z29vZ2xlL3Byb3RvYnVmL2VtcHR5LnByb3RvGh9nb29nbGUvcHJvdG9idWYv",
            "dGltZXN0YW1wLnByb3RvGh10eXBlZGVmcy9jYWxsX2RpcmVjdGlvbi5wcm90",
            "bxoWdHlwZWRlZnMvY2FsbF9pZC5wcm90bxoXdHlwZWRlZnMvZ3JvdXBfaWQu",
            "cHJvdG8aIHR5cGVkZWZzL2xvY2FsX3BhcnRpY2lwYW50LnByb3RvGh50eXBl",
            "ZGVmcy9vcmRlcl9kaXJlY3Rpb24ucHJvdG8aF3R5cGVkZWZzL3Bob25lX2lk",
            "LnByb3RvGiF0eXBlZGVmcy9yZW1vdGVfcGFydGljaXBhbnQucHJvdG8aG3R5",
            "cGVkZWZzL3ZvaWNlbWFpbF9pZC5wcm90bxocdHlwZWRlZnMvYWlfc2Vzc2lv",
            "bl9pZC5wcm90byKMAgoRR2V0Sm91cm5hbFJlcXVlc3QSQgoOam91cm5hbF9m",
            "aWx0ZXIYASABKAsyKi5nYW1tYS5vbmVodWIuYXBpLnYxLmpvdXJuYWwuSm91",
            "cm5hbEZpbHRlchJQChZqb3VybmFsX2VudHJ5X29yZGVyX2J5GAIgASgOMjAu",
            "Z2FtbWEub25laHViLmFwaS52MS5qb3VybmFsLkpvdXJuYWxFbnRyeU9yZGVy",
            "QnkSQgoPb3JkZXJfZGlyZWN0aW9uGAMgASgOMikuZ2FtbWEub25laHViLmFw",
            "aS52MS50eXBlcy5PcmRlckRpcmVjdGlvbhINCgVsaW1pdBgEIAEoBRIOCgZv",
            "ZmZzZXQYBSABKAUilQIKGEdldEpvdXJuYWxVcGRhdGVzUmVxdWVzdBJCCg5q",
            "b3VybmFsX2ZpbHRlchgBIAEoCzIqLmdhbW1hLm9uZWh1Yi5hcGkudjEuam91",
            "cm5hbC5Kb3VybmFsRmlsdGVyElIKGGpvdXJuYWxfdXBkYXRlc19vcmRlcl9i",
            "eRgCIAEoDjIwLmdhbW1hLm9uZWh1Yi5hcGkudjEuam91cm5hbC5Kb3VybmFs",
            "RW50cnlPcmRlckJ5EkIKD29yZGVyX2RpcmVjdGlvbhgDIAEoDjIpLmdhbW1h",
            "Lm9uZWh1Yi5hcGkudjEudHlwZXMuT3JkZXJEaXJlY3Rpb24SDQoFbGltaXQY",
            "BCABKAUSDgoGb2Zmc2V0GAUgASgFImsKEVNldENvbW1lbnRSZXF1ZXN0EkUK",
            "EGpvdXJuYWxfZW50cnlfaWQYASABKAsyKy5nYW1tYS5vbmVodWIuYXBpLnYx",
            "LmpvdXJuYWwuSm91cm5hbEVudHJ5SWQSDwoHY29tbWVudBgCIAEoCSJcChND",
            "bGVhckNvbW1lbnRSZXF1ZXN0EkUKEGpvdXJuYWxfZW50cnlfaWQYASABKAsy",
            "Ky5nYW1tYS5vbmVodWIuYXBpLnYxLmpvdXJuYWwuSm91cm5hbEVudHJ5SWQi",
            "YgoZRGVsZXRlSm91cm5hbEVudHJ5UmVxdWVzdBJFChBqb3VybmFsX2VudHJ5",
            "X2lkGAEgASgLMisuZ2FtbWEub25laHViLmFwaS52MS5qb3VybmFsLkpvdXJu",
            "YWxFbnRyeUlkIsIBCg9DYWxsQmFja1JlcXVlc3QSRQoQam91cm5hbF9lbnRy",
            "eV9pZBgBIAEoCzIrLmdhbW1hLm9uZWh1Yi5hcGkudjEuam91cm5hbC5Kb3Vy",
            "bmFsRW50cnlJZBI0CghwaG9uZV9pZBgCIAEoCzIiLmdhbW1hLm9uZWh1Yi5h",
            "cGkudjEudHlwZXMuUGhvbmVJZBIyCgdjYWxsX2lkGAMgASgLMiEuZ2FtbWEu",
            "b25laHViLmFwaS52MS50eXBlcy5DYWxsSWQicgoUU2V0Q2FsbGVkQmFja1Jl",
            "cXVlc3QSRQoQam91cm5hbF9lbnRyeV9pZBgBIAEoCzIrLmdhbW1hLm9uZWh1",
            "Yi5hcGkudjEuam91cm5hbC5Kb3VybmFsRW50cnlJZBITCgtjYWxsZWRfYmFj",
            "axgCIAEoCCJtChJHZXRKb3VybmFsUmVzcG9uc2USQgoPam91cm5hbF9lbnRy",
            "aWVzGAEgAygLMikuZ2FtbWEub25laHViLmFwaS52MS5qb3VybmFsLkpvdXJu",
            "YWxFbnRyeRITCgt0b3RhbF9jb3VudBgCIAEoDSJ1ChlHZXRKb3VybmFsVXBk",
            "YXRlc1Jlc3BvbnNlEkMKD2pvdXJuYWxfdXBkYXRlcxgBIAMoCzIqLmdhbW1h",
            "Lm9uZWh1Yi5hcGkudjEuam91cm5hbC5Kb3VybmFsVXBkYXRlEhMKC3RvdGFs",
            "X2NvdW50GAIgASgNItQCCg1Kb3VybmFsVXBkYXRlEkYKEW5ld19qb3VybmFs",
            "X2VudHJ5GAEgASgLMikuZ2FtbWEub25laHViLmFwaS52MS5qb3VybmFsLkpv",
            "dXJuYWxFbnRyeUgAEk8KGGRlbGV0ZWRfam91cm5hbF9lbnRyeV9pZBgCIAEo",
            "CzIrLmdhbW1hLm9uZWh1Yi5hcGkudjEuam91cm5hbC5Kb3VybmFsRW50cnlJ",
            "ZEgAEkoKB2NvbW1lbnQYAyABKAsyNy5nYW1tYS5vbmVodWIuYXBpLnYxLmpv",
            "dXJuYWwuSm91cm5hbEVudHJ5Q29tbWVudENoYW5nZWRIABJPCgljYWxsX2Jh",
            "Y2sYBCABKAsyOi5nYW1tYS5vbmVodWIuYXBpLnYxLmpvdXJuYWwuSm91cm5h",
            "bEVudHJ5Q2FsbGVkQmFja0NoYW5nZWRIAEINCgt1cGRhdGVfdHlwZSKuAQoa",
            "Sm91cm5hbEVudHJ5Q29tbWVudENoYW5nZWQSRQoQam91cm5hbF9lbnRyeV9p",
            "ZBgBIAEoCzIrLmdhbW1hLm9uZWh1Yi5hcGkudjEuam91cm5hbC5Kb3VybmFs",
            "RW50cnlJZBJJCg91cGRhdGVkX2NvbW1lbnQYAiABKAsyMC5nYW1tYS5vbmVo",
            "dWIuYXBpLnYxLmpvdXJuYWwuSm91cm5hbEVudHJ5Q29tbWVudCK2AQodSm91",
            "cm5hbEVudHJ5Q2FsbGVkQmFja0NoYW5nZWQSRQoQam91cm5hbF9lbnRyeV9p",
            "ZBgBIAEoCzIrLmdhbW1hLm9uZWh1Yi5hcGkudjEuam91cm5hbC5Kb3VybmFs",
            "RW50cnlJZBJOChF1cGRhdGVkX2NhbGxfYmFjaxgCIAEoCzIzLmdhbW1hLm9u",
            "ZWh1Yi5hcGkudjEuam91cm5hbC5Kb3VybmFsRW50cnlDYWxsZWRCYWNrIkYK",
            "EENhbGxCYWNrUmVzcG9uc2USMgoHY2FsbF9pZBgBIAEoCzIhLmdhbW1hLm9u",
            "ZWh1Yi5hcGkudjEudHlwZXMuQ2FsbElkIqwDChRKb3VybmFsRXZlbnRSZXNw",
            "b25zZRJWChVqb3VybmFsX2VudHJ5X2NyZWF0ZWQYASABKAsyNS5nYW1tYS5v",
            "bmVodWIuYXBpLnYxLmpvdXJuYWwuSm91cm5hbEVudHJ5Q3JlYXRlZEV2ZW50",
            "SAASZQodam91cm5hbF9lbnRyeV9jb21tZW50X3VwZGF0ZWQYAiABKAsyPC5n",
            "YW1tYS5vbmVodWIuYXBpLnYxLmpvdXJuYWwuSm91cm5hbEVudHJ5Q29tbWVu",
            "dFVwZGF0ZWRFdmVudEgAEmwKIWpvdXJuYWxfZW50cnlfY2FsbGVkX2JhY2tf",
            "Y2hhbmdlZBgDIAEoCzI/LmdhbW1hLm9uZWh1Yi5hcGkudjEuam91cm5hbC5K",
            "b3VybmFsRW50cnlDYWxsZWRCYWNrQ2hhbmdlZEV2ZW50SAASVgoVam91cm5h",
            "bF9lbnRyeV9kZWxldGVkGAQgASgLMjUuZ2FtbWEub25laHViLmFwaS52MS5q",
            "b3VybmFsLkpvdXJuYWxFbnRyeURlbGV0ZWRFdmVudEgAQg8KDWpvdXJuYWxf",
            "ZXZlbnQiyQUKDEpvdXJuYWxFbnRyeRJFChBqb3VybmFsX2VudHJ5X2lkGAEg",
            "ASgLMisuZ2FtbWEub25laHViLmFwaS52MS5qb3VybmFsLkpvdXJuYWxFbnRy",
            "eUlkEkgKEnJlbW90ZV9wYXJ0aWNpcGFudBgCIAEoCzIsLmdhbW1hLm9uZWh1",
            "Yi5hcGkudjEudHlwZXMuUmVtb3RlUGFydGljaXBhbnQSRgoRbG9jYWxfcGFy",
            "dGljaXBhbnQYAyABKAsyKy5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLkxv",
            "Y2FsUGFydGljaXBhbnQSLgoKc3RhcnRfdGltZRgFIAEoCzIaLmdvb2dsZS5w",
            "cm90b2J1Zi5UaW1lc3RhbXASLAoIZW5kX3RpbWUYBiABKAsyGi5nb29nbGUu",
            "cHJvdG9idWYuVGltZXN0YW1wEisKCGR1cmF0aW9uGAcgASgLMhkuZ29vZ2xl",
            "LnByb3RvYnVmLkR1cmF0aW9uEkAKDmNhbGxfZGlyZWN0aW9uGAggASgOMigu",
            "Z2FtbWEub25laHViLmFwaS52MS50eXBlcy5DYWxsRGlyZWN0aW9uEjwKC2Fu",
            "c3dlcl90eXBlGAkgASgOMicuZ2FtbWEub25laHViLmFwaS52MS5qb3VybmFs",
            "LkFuc3dlclR5cGUSPAoMdm9pY2VtYWlsX2lkGAogASgLMiYuZ2FtbWEub25l",
            "aHViLmFwaS52MS50eXBlcy5Wb2ljZW1haWxJZBJPCg9ncm91cF9jYWxsX2lu",
            "Zm8YCyABKAsyNi5nYW1tYS5vbmVodWIuYXBpLnYxLmpvdXJuYWwuSm91cm5h",
            "bEVudHJ5R3JvdXBDYWxsSW5mbxJGCgpleHRlbnNpb25zGAwgAygLMjIuZ2Ft",
            "bWEub25laHViLmFwaS52MS5qb3VybmFsLkpvdXJuYWxFbnRyeUV4dGVuc2lv",
            "biKEAgoVSm91cm5hbEVudHJ5RXh0ZW5zaW9uEkMKB2NvbW1lbnQYASABKAsy",
            "MC5nYW1tYS5vbmVodWIuYXBpLnYxLmpvdXJuYWwuSm91cm5hbEVudHJ5Q29t",
            "bWVudEgAEkgKCWNhbGxfYmFjaxgCIAEoCzIzLmdhbW1hLm9uZWh1Yi5hcGku",
            "djEuam91cm5hbC5Kb3VybmFsRW50cnlDYWxsZWRCYWNrSAASTwoNdHJhbnNj",
            "cmlwdGlvbhgDIAEoCzI2LmdhbW1hLm9uZWh1Yi5hcGkudjEuam91cm5hbC5K",
            "b3VybmFsRW50cnlUcmFuc2NyaXB0aW9uSABCCwoJZXh0ZW5zaW9uIhwKDkpv",
            "dXJuYWxFbnRyeUlkEgoKAmlkGAEgASgJItoDCg1Kb3VybmFsRmlsdGVyEi8K",
            "C2ZpbHRlcl9mcm9tGAEgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFt",
            "cBIwCgxmaWx0ZXJfdW50aWwYAiABKAsyGi5nb29nbGUucHJvdG9idWYuVGlt",
            "ZXN0YW1wEkcKFWNhbGxfZGlyZWN0aW9uX2ZpbHRlchgDIAEoDjIoLmdhbW1h",
            "Lm9uZWh1Yi5hcGkudjEudHlwZXMuQ2FsbERpcmVjdGlvbhITCgtzZWFyY2hf",
            "dGVybRgEIAEoCRJDChJhbnN3ZXJfdHlwZV9maWx0ZXIYBSABKA4yJy5nYW1t",
            "YS5vbmVodWIuYXBpLnYxLmpvdXJuYWwuQW5zd2VyVHlwZRJCCg5jb21tZW50",
            "X2ZpbHRlchgGIAEoDjIqLmdhbW1hLm9uZWh1Yi5hcGkudjEuam91cm5hbC5D",
            "b21tZW50RmlsdGVyEkkKEmNhbGxlZF9iYWNrX2ZpbHRlchgHIAEoDjItLmdh",
            "bW1hLm9uZWh1Yi5hcGkudjEuam91cm5hbC5DYWxsZWRCYWNrRmlsdGVyEjQK",
            "CGdyb3VwX2lkGAggASgLMiIuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5H",
            "cm91cElkIoUBChlKb3VybmFsRW50cnlHcm91cENhbGxJbmZvEjQKCGdyb3Vw",
            "X2lkGAEgASgLMiIuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Hcm91cElk",
            "EhIKCmdyb3VwX25hbWUYAiABKAkSHgoWZ3JvdXBfY2FsbF9hbnN3ZXJlZF9i",
            "eRgDIAEoCSJ0ChNKb3VybmFsRW50cnlDb21tZW50Eg8KB2NvbW1lbnQYASAB",
            "KAkSFgoOY29tbWVudF9hdXRob3IYAiABKAkSNAoQY29tbWVudF9tb2RpZmll",
            "ZBgDIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXAifwoWSm91cm5h",
            "bEVudHJ5Q2FsbGVkQmFjaxITCgtjYWxsZWRfYmFjaxgBIAEoCBIWCg5jYWxs",
            "ZWRfYmFja19ieRgCIAEoCRI4ChRjYWxsZWRfYmFja19tb2RpZmllZBgDIAEo",
            "CzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXAiVwoZSm91cm5hbEVudHJ5",
            "VHJhbnNjcmlwdGlvbhI6CgpzZXNzaW9uX2lkGAEgASgLMiYuZ2FtbWEub25l",
            "aHViLmFwaS52MS50eXBlcy5BaVNlc3Npb25JZCJcChhKb3VybmFsRW50cnlD",
            "cmVhdGVkRXZlbnQSQAoNam91cm5hbF9lbnRyeRgBIAEoCzIpLmdhbW1hLm9u",
            "ZWh1Yi5hcGkudjEuam91cm5hbC5Kb3VybmFsRW50cnkiqwEKH0pvdXJuYWxF",
            "bnRyeUNvbW1lbnRVcGRhdGVkRXZlbnQSRQoQam91cm5hbF9lbnRyeV9pZBgB",
            "IAEoCzIrLmdhbW1hLm9uZWh1Yi5hcGkudjEuam91cm5hbC5Kb3VybmFsRW50",
            "cnlJZBJBCgdjb21tZW50GAIgASgLMjAuZ2FtbWEub25laHViLmFwaS52MS5q",
            "b3VybmFsLkpvdXJuYWxFbnRyeUNvbW1lbnQitQEKIkpvdXJuYWxFbnRyeUNh",
            "bGxlZEJhY2tDaGFuZ2VkRXZlbnQSRQoQam91cm5hbF9lbnRyeV9pZBgBIAEo",
            "CzIrLmdhbW1hLm9uZWh1Yi5hcGkudjEuam91cm5hbC5Kb3VybmFsRW50cnlJ",
            "ZBJICgtjYWxsZWRfYmFjaxgCIAEoCzIzLmdhbW1hLm9uZWh1Yi5hcGkudjEu",
            "am91cm5hbC5Kb3VybmFsRW50cnlDYWxsZWRCYWNrImEKGEpvdXJuYWxFbnRy",
            "eURlbGV0ZWRFdmVudBJFChBqb3VybmFsX2VudHJ5X2lkGAEgASgLMisuZ2Ft",
            "bWEub25laHViLmFwaS52MS5qb3VybmFsLkpvdXJuYWxFbnRyeUlkKqgBChNK",
            "b3VybmFsRW50cnlPcmRlckJ5EiYKIkpPVVJOQUxfRU5UUllfT1JERVJfQllf",
            "VU5TUEVDSUZJRUQQABIdChlKT1VSTkFMX0VOVFJZX09SREVSX0JZX0lEEAES",
            "JQohSk9VUk5BTF9FTlRSWV9PUkRFUl9CWV9TVEFSVF9USU1FEAMSIwofSk9V",
            "Uk5BTF9FTlRSWV9PUkRFUl9CWV9EVVJBVElPThAEKlsKCkFuc3dlclR5cGUS",
            "GwoXQU5TV0VSX1RZUEVfVU5TUEVDSUZJRUQQABIYChRBTlNXRVJfVFlQRV9B",
            "TlNXRVJFRBABEhYKEkFOU1dFUl9UWVBFX01JU1NFRBACKnQKDUNvbW1lbnRG",
            "aWx0ZXISHgoaQ09NTUVOVF9GSUxURVJfVU5TUEVDSUZJRUQQABIfChtDT01N",
            "RU5UX0ZJTFRFUl9XSVRIX0NPTU1FTlQQARIiCh5DT01NRU5UX0ZJTFRFUl9X",
            "SVRIT1VUX0NPTU1FTlQQAiqCAQoQQ2FsbGVkQmFja0ZpbHRlchIiCh5DQUxM",
            "RURfQkFDS19GSUxURVJfVU5TUEVDSUZJRUQQABIiCh5DQUxMRURfQkFDS19G",
            "SUxURVJfQ0FMTEVEX0JBQ0sQARImCiJDQUxMRURfQkFDS19GSUxURVJfTk9U",
            "X0NBTExFRF9CQUNLEAIy6gYKDkpvdXJuYWxTZXJ2aWNlEm0KCkdldEpvdXJu",
            "YWwSLi5nYW1tYS5vbmVodWIuYXBpLnYxLmpvdXJuYWwuR2V0Sm91cm5hbFJl",
            "cXVlc3QaLy5nYW1tYS5vbmVodWIuYXBpLnYxLmpvdXJuYWwuR2V0Sm91cm5h",
            "bFJlc3BvbnNlEoIBChFHZXRKb3VybmFsVXBkYXRlcxI1LmdhbW1hLm9uZWh1",
            "Yi5hcGkudjEuam91cm5hbC5HZXRKb3VybmFsVXBkYXRlc1JlcXVlc3QaNi5n",
            "YW1tYS5vbmVodWIuYXBpLnYxLmpvdXJuYWwuR2V0Sm91cm5hbFVwZGF0ZXNS",
            "ZXNwb25zZRJgChZTZXRKb3VybmFsRW50cnlDb21tZW50Ei4uZ2FtbWEub25l",
            "aHViLmFwaS52MS5qb3VybmFsLlNldENvbW1lbnRSZXF1ZXN0GhYuZ29vZ2xl",
            "LnByb3RvYnVmLkVtcHR5EmQKGENsZWFySm91cm5hbEVudHJ5Q29tbWVudBIw",
            "LmdhbW1hLm9uZWh1Yi5hcGkudjEuam91cm5hbC5DbGVhckNvbW1lbnRSZXF1",
            "ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5EmQKEkRlbGV0ZUpvdXJuYWxF",
            "bnRyeRI2LmdhbW1hLm9uZWh1Yi5hcGkudjEuam91cm5hbC5EZWxldGVKb3Vy",
            "bmFsRW50cnlSZXF1ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5EmcKCENh",
            "bGxCYWNrEiwuZ2FtbWEub25laHViLmFwaS52MS5qb3VybmFsLkNhbGxCYWNr",
            "UmVxdWVzdBotLmdhbW1hLm9uZWh1Yi5hcGkudjEuam91cm5hbC5DYWxsQmFj",
            "a1Jlc3BvbnNlEmYKGVNldEpvdXJuYWxFbnRyeUNhbGxlZEJhY2sSMS5nYW1t",
            "YS5vbmVodWIuYXBpLnYxLmpvdXJuYWwuU2V0Q2FsbGVkQmFja1JlcXVlc3Qa",
            "Fi5nb29nbGUucHJvdG9idWYuRW1wdHkSZQoWU3Vic2NyaWJlSm91cm5hbEV2",
            "ZW50cxIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRoxLmdhbW1hLm9uZWh1Yi5h",
            "cGkudjEuam91cm5hbC5Kb3VybmFsRXZlbnRSZXNwb25zZTABYgZwcm90bzM="));
      // The dependency array must list the imported files in the same order and number as the
      // imports recorded in the bytes; otherwise building the descriptor fails with a validation
      // error. In the type info, the first array binds the file's four top-level enums by
      // position. The null means the file declares no extensions. Each nested entry pairs a
      // message with its class, static Parser and property names, matched to the descriptor's
      // messages and fields by position. For example, GetJournalUpdatesRequest's second field maps
      // to JournalUpdatesOrderBy, not JournalEntryOrderBy. JournalUpdate, JournalEventResponse and
      // JournalEntryExtension each name one oneof: UpdateType, JournalEvent and Extension. No
      // message declares nested enums, extensions or nested types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.DurationReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.CallDirectionReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.CallIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.GroupIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.LocalParticipantReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.OrderDirectionReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.PhoneIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.RemoteParticipantReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.VoicemailIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.AiSessionIdReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryOrderBy), typeof(global::Jalvotro.Onehub.Api.V1.Journal.AnswerType), typeof(global::Jalvotro.Onehub.Api.V1.Journal.CommentFilter), typeof(global::Jalvotro.Onehub.Api.V1.Journal.CalledBackFilter), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.GetJournalRequest), global::Jalvotro.Onehub.Api.V1.Journal.GetJournalRequest.Parser, new[]{ "JournalFilter", "JournalEntryOrderBy", "OrderDirection", "Limit", "Offset" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.GetJournalUpdatesRequest), global::Jalvotro.Onehub.Api.V1.Journal.GetJournalUpdatesRequest.Parser, new[]{ "JournalFilter", "JournalUpdatesOrderBy", "OrderDirection", "Limit", "Offset" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.SetCommentRequest), global::Jalvotro.Onehub.Api.V1.Journal.SetCommentRequest.Parser, new[]{ "JournalEntryId", "Comment" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.ClearCommentRequest), global::Jalvotro.Onehub.Api.V1.Journal.ClearCommentRequest.Parser, new[]{ "JournalEntryId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.DeleteJournalEntryRequest), global::Jalvotro.Onehub.Api.V1.Journal.DeleteJournalEntryRequest.Parser, new[]{ "JournalEntryId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.CallBackRequest), global::Jalvotro.Onehub.Api.V1.Journal.CallBackRequest.Parser, new[]{ "JournalEntryId", "PhoneId", "CallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.SetCalledBackRequest), global::Jalvotro.Onehub.Api.V1.Journal.SetCalledBackRequest.Parser, new[]{ "JournalEntryId", "CalledBack" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.GetJournalResponse), global::Jalvotro.Onehub.Api.V1.Journal.GetJournalResponse.Parser, new[]{ "JournalEntries", "TotalCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.GetJournalUpdatesResponse), global::Jalvotro.Onehub.Api.V1.Journal.GetJournalUpdatesResponse.Parser, new[]{ "JournalUpdates", "TotalCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalUpdate), global::Jalvotro.Onehub.Api.V1.Journal.JournalUpdate.Parser, new[]{ "NewJournalEntry", "DeletedJournalEntryId", "Comment", "CallBack" }, new[]{ "UpdateType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryCommentChanged), global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryCommentChanged.Parser, new[]{ "JournalEntryId", "UpdatedComment" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryCalledBackChanged), global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryCalledBackChanged.Parser, new[]{ "JournalEntryId", "UpdatedCallBack" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.CallBackResponse), global::Jalvotro.Onehub.Api.V1.Journal.CallBackResponse.Parser, new[]{ "CallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalEventResponse), global::Jalvotro.Onehub.Api.V1.Journal.JournalEventResponse.Parser, new[]{ "JournalEntryCreated", "JournalEntryCommentUpdated", "JournalEntryCalledBackChanged", "JournalEntryDeleted" }, new[]{ "JournalEvent" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalEntry), global::Jalvotro.Onehub.Api.V1.Journal.JournalEntry.Parser, new[]{ "JournalEntryId", "RemoteParticipant", "LocalParticipant", "StartTime", "EndTime", "Duration", "CallDirection", "AnswerType", "VoicemailId", "GroupCallInfo", "Extensions" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryExtension), global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryExtension.Parser, new[]{ "Comment", "CallBack", "Transcription" }, new[]{ "Extension" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryId), global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryId.Parser, new[]{ "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalFilter), global::Jalvotro.Onehub.Api.V1.Journal.JournalFilter.Parser, new[]{ "FilterFrom", "FilterUntil", "CallDirectionFilter", "SearchTerm", "AnswerTypeFilter", "CommentFilter", "CalledBackFilter", "GroupId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryGroupCallInfo), global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryGroupCallInfo.Parser, new[]{ "GroupId", "GroupName", "GroupCallAnsweredBy" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryComment), global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryComment.Parser, new[]{ "Comment", "CommentAuthor", "CommentModified" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryCalledBack), global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryCalledBack.Parser, new[]{ "CalledBack", "CalledBackBy", "CalledBackModified" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryTranscription), global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryTranscription.Parser, new[]{ "SessionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryCreatedEvent), global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryCreatedEvent.Parser, new[]{ "JournalEntry" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryCommentUpdatedEvent), global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryCommentUpdatedEvent.Parser, new[]{ "JournalEntryId", "Comment" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryCalledBackChangedEvent), global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryCalledBackChangedEvent.Parser, new[]{ "JournalEntryId", "CalledBack" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryDeletedEvent), global::Jalvotro.Onehub.Api.V1.Journal.JournalEntryDeletedEvent.Parser, new[]{ "JournalEntryId" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
