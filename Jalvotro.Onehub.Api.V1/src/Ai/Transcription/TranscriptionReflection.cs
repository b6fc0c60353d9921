/*
 * Builds, once per process, the protobuf file descriptor for the transcription API and exposes it
 * through Descriptor, so reflection-based code can look up the messages, enums and services of
 * this schema by name. The static constructor decodes an embedded serialized descriptor, links it
 * to the descriptors of the ten files it imports, and binds each enum and message to its C# type,
 * parser and property names. No other code in this class touches the descriptor field, and the
 * runtime runs the static constructor before Descriptor is first read, so callers never need to
 * initialize anything themselves. The warnings turned off on this line are the usual ones for this
 * kind of code: missing XML docs (1591), use of obsolete members (0612), a CLS attribute that has
 * no effect (3021) and all-lowercase type names (8981).
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Ai.Transcription {

  /// <summary>Holder for reflection information generated from client-gateway/transcription.proto</summary>
  public static class TranscriptionReflection {

    #region Descriptor
    /// <summary>
    /// Set only by the static constructor and never reassigned. If that constructor throws, for
    /// example on a bad Base64 chunk or a dependency mismatch, the runtime wraps the failure in a
    /// TypeInitializationException, and every later access to this class throws again instead of
    /// seeing null.
    /// </summary>
    private static pbr::FileDescriptor descriptor;
    /// <summary>
    /// Entry point for reflection over this schema: message types, fields, oneofs, enums and
    /// service methods can all be found from the returned FileDescriptor. Because the class has an
    /// explicit static constructor, the first read of this property is the moment the whole
    /// descriptor is built.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the cached instance, so repeated reads are cheap and all callers share one
      // descriptor object rather than each getting a new one.
      get { return descriptor; }
    }
    /// <summary>
    /// The runtime runs this constructor exactly once, before the first static member access, and
    /// makes concurrent first readers wait for it to finish. Each dependency's Descriptor is read
    /// inside it, which triggers that file's own static constructor first, so imported files are
    /// always built before this one.
    /// </summary>
    static TranscriptionReflection() {
      // The serialized descriptor is stored as Base64 text, split into many literal pieces that
      // string.Concat joins back into one string before decoding. Only the order of the pieces
      // matters, not where the line breaks fall. Dropping or reordering a piece corrupts the
      // bytes, and FromBase64String throws a FormatException if the joined length or characters
      // are not valid Base64. The Base64 data and the type arrays below describe the same schema
      // and must change together.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiJjbGllbnQtZ2F0ZXdheS90cmFuc2NyaXB0aW9uLnByb3RvEiRnYW1tYS5v",
            "bmVodWIuYXBpLnYxLmFpLnRyYW5zY3JpcHRpb24aG2dvb2dsZS9wcm90b2J1",
            "Zi9lbXB0eS5wcm90bxofZ29vZ2xlL3Byb3RvYnVmL3RpbWVzdGFtcC5wcm90",
            "bxoadHlwZWRlZnMvY2FsbGVyX2luZm8ucHJvdG8aHHR5cGVkZWZzL2FpX3Nl",
            "c3Npb25faWQucHJvdG8aFnR5cGVkZWZzL2NhbGxfaWQucHJvdG8aHnR5cGVk",
            "ZWZzL29yZ2FuaXphdGlvbl9pZC5wcm90bxobdHlwZWRlZnMvZWRnZV9ub2Rl",
            "X2lkLnByb3RvGht0eXBlZGVmcy9haV9zdHJlYW1faWQucHJvdG8aFnR5cGVk",
            "ZWZzL3VzZXJfaWQucHJvdG8aH3R5cGVkZWZzL3RyYW5zY3JpcHRpb25faWQu",
            "cHJvdG8ifgoSR3JvdXBCeVVzZXJSZXF1ZXN0EhEKCXBhZ2Vfc2l6ZRgBIAEo",
            "BRISCgpwYWdlX3Rva2VuGAIgASgJEkEKBHNvcnQYAyABKA4yMy5nYW1tYS5v",
            "bmVodWIuYXBpLnYxLmFpLnRyYW5zY3JpcHRpb24uU29ydERpcmVjdGlvbiKD",
            "AQoTR3JvdXBCeVVzZXJSZXNwb25zZRJHCgRpdGVtGAEgASgLMjcuZ2FtbWEu",
            "b25laHViLmFwaS52MS5haS50cmFuc2NyaXB0aW9uLkxhc3RUcmFuc2NyaXB0",
            "aW9uSAASGQoPbmV4dF9wYWdlX3Rva2VuGAIgASgJSABCCAoGcmVzdWx0ItoC",
            "ChFMYXN0VHJhbnNjcmlwdGlvbhIXCg9wYXJ0aWNpcGFudF9rZXkYASABKAkS",
            "DQoFdGl0bGUYAiABKAkSLgoKY3JlYXRlZF9hdBgDIAEoCzIaLmdvb2dsZS5w",
            "cm90b2J1Zi5UaW1lc3RhbXASPwoLY2FsbGVyX2luZm8YBCABKAsyJS5nYW1t",
            "YS5vbmVodWIuYXBpLnYxLnR5cGVzLkNhbGxlckluZm9IAIgBARI3Cgd1c2Vy",
            "X2lkGAUgASgLMiEuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Vc2VySWRI",
            "AYgBARJICgp0YXNrX2NvdW50GAYgASgLMi8uZ2FtbWEub25laHViLmFwaS52",
            "MS5haS50cmFuc2NyaXB0aW9uLlRhc2tDb3VudEgCiAEBQg4KDF9jYWxsZXJf",
            "aW5mb0IKCghfdXNlcl9pZEINCgtfdGFza19jb3VudCIrCglUYXNrQ291bnQS",
            "CwoDYWxsGAEgASgFEhEKCWNvbXBsZXRlZBgCIAEoBSLNAgobU3RyZWFtVHJh",
            "bnNjcmlwdGlvbnNSZXF1ZXN0EhEKCXBhZ2Vfc2l6ZRgBIAEoBRISCgpwYWdl",
            "X3Rva2VuGAIgASgJEhcKD3BhcnRpY2lwYW50X2tleRgDIAEoCRJBCgRzb3J0",
            "GAQgASgOMjMuZ2FtbWEub25laHViLmFwaS52MS5haS50cmFuc2NyaXB0aW9u",
            "LlNvcnREaXJlY3Rpb24SSgoEdHlwZRgFIAEoDjI3LmdhbW1hLm9uZWh1Yi5h",
            "cGkudjEuYWkudHJhbnNjcmlwdGlvbi5UcmFuc2NyaXB0aW9uVHlwZUgAiAEB",
            "EkwKBXN0YXRlGAYgASgOMjguZ2FtbWEub25laHViLmFwaS52MS5haS50cmFu",
            "c2NyaXB0aW9uLlRyYW5zY3JpcHRpb25TdGF0ZUgBiAEBQgcKBV90eXBlQggK",
            "Bl9zdGF0ZSKIAQocU3RyZWFtVHJhbnNjcmlwdGlvbnNSZXNwb25zZRJDCgRp",
            "dGVtGAEgASgLMjMuZ2FtbWEub25laHViLmFwaS52MS5haS50cmFuc2NyaXB0",
            "aW9uLlRyYW5zY3JpcHRpb25IABIZCg9uZXh0X3BhZ2VfdG9rZW4YAiABKAlI",
            "AEIICgZyZXN1bHQiwQIKFFVwZGF0ZVN1bW1hcnlSZXF1ZXN0EkMKCnNlc3Np",
            "b25faWQYASABKAsyJi5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLkFpU2Vz",
            "c2lvbklkQgIYAUgAiAEBEhIKBXRpdGxlGAIgASgJSAGIAQESEQoEdGV4dBgD",
            "IAEoCUgCiAEBEkgKCGtleXdvcmRzGAQgASgLMjEuZ2FtbWEub25laHViLmFw",
            "aS52MS5haS50cmFuc2NyaXB0aW9uLktleXdvcmRMaXN0SAOIAQESRAoQdHJh",
            "bnNjcmlwdGlvbl9pZBgFIAEoCzIqLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlw",
            "ZXMuVHJhbnNjcmlwdGlvbklkQg0KC19zZXNzaW9uX2lkQggKBl90aXRsZUIH",
            "CgVfdGV4dEILCglfa2V5d29yZHMiHAoLS2V5d29yZExpc3QSDQoFaXRlbXMY",
            "ASADKAkiRQoIVGFza0xpc3QSOQoFaXRlbXMYASADKAsyKi5nYW1tYS5vbmVo",
            "dWIuYXBpLnYxLmFpLnRyYW5zY3JpcHRpb24uVGFzayK2AQoaRGVsZXRlVHJh",
            "bnNjcmlwdGlvblJlcXVlc3QSQwoKc2Vzc2lvbl9pZBgBIAEoCzImLmdhbW1h",
            "Lm9uZWh1Yi5hcGkudjEudHlwZXMuQWlTZXNzaW9uSWRCAhgBSACIAQESRAoQ",
            "dHJhbnNjcmlwdGlvbl9pZBgCIAEoCzIqLmdhbW1hLm9uZWh1Yi5hcGkudjEu",
            "dHlwZXMuVHJhbnNjcmlwdGlvbklkQg0KC19zZXNzaW9uX2lkIrMBChdHZXRU",
            "cmFuc2NyaXB0aW9uUmVxdWVzdBJDCgpzZXNzaW9uX2lkGAEgASgLMiYuZ2Ft",
            "bWEub25laHViLmFwaS52MS50eXBlcy5BaVNlc3Npb25JZEICGAFIAIgBARJE",
            "ChB0cmFuc2NyaXB0aW9uX2lkGAIgASgLMiouZ2FtbWEub25laHViLmFwaS52",
            "MS50eXBlcy5UcmFuc2NyaXB0aW9uSWRCDQoLX3Nlc3Npb25faWQivgYKDVRy",
            "YW5zY3JpcHRpb24SQwoKc2Vzc2lvbl9pZBgBIAEoCzImLmdhbW1hLm9uZWh1",
            "Yi5hcGkudjEudHlwZXMuQWlTZXNzaW9uSWRCAhgBSACIAQESMgoHY2FsbF9p",
            "ZBgCIAEoCzIhLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuQ2FsbElkEjsK",
            "DGVkZ2Vfbm9kZV9pZBgDIAEoCzIlLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlw",
            "ZXMuRWRnZU5vZGVJZBJBCglzdHJlYW1lcnMYBCADKAsyLi5nYW1tYS5vbmVo",
            "dWIuYXBpLnYxLmFpLnRyYW5zY3JpcHRpb24uU3RyZWFtZXISNgoHY3JlYXRv",
            "chgFIAEoCzIlLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuQWlTdHJlYW1J",
            "ZBIuCgpjcmVhdGVkX2F0GAYgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVz",
            "dGFtcBJMCghtZXNzYWdlcxgHIAMoCzI6LmdhbW1hLm9uZWh1Yi5hcGkudjEu",
            "YWkudHJhbnNjcmlwdGlvbi5UcmFuc2NyaXB0aW9uU25pcHBldBISCgV0aXRs",
            "ZRgIIAEoCUgBiAEBEkMKB3N1bW1hcnkYCSABKAsyLS5nYW1tYS5vbmVodWIu",
            "YXBpLnYxLmFpLnRyYW5zY3JpcHRpb24uU3VtbWFyeUgCiAEBEkQKEHRyYW5z",
            "Y3JpcHRpb25faWQYCiABKAsyKi5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVz",
            "LlRyYW5zY3JpcHRpb25JZBJKCgR0eXBlGAsgASgOMjcuZ2FtbWEub25laHVi",
            "LmFwaS52MS5haS50cmFuc2NyaXB0aW9uLlRyYW5zY3JpcHRpb25UeXBlSAOI",
            "AQESRwoFc3RhdGUYDCABKA4yOC5nYW1tYS5vbmVodWIuYXBpLnYxLmFpLnRy",
            "YW5zY3JpcHRpb24uVHJhbnNjcmlwdGlvblN0YXRlEhIKBWNhdXNlGA0gASgJ",
            "SASIAQFCDQoLX3Nlc3Npb25faWRCCAoGX3RpdGxlQgoKCF9zdW1tYXJ5QgcK",
            "BV90eXBlQggKBl9jYXVzZSJkCgdTdW1tYXJ5EgwKBHRleHQYASABKAkSEAoI",
            "a2V5d29yZHMYAiADKAkSOQoFdGFza3MYAyADKAsyKi5nYW1tYS5vbmVodWIu",
            "YXBpLnYxLmFpLnRyYW5zY3JpcHRpb24uVGFzayKvAQoEVGFzaxI9Cgd0YXNr",
            "X2lkGAEgASgLMiwuZ2FtbWEub25laHViLmFwaS52MS5haS50cmFuc2NyaXB0",
            "aW9uLlRhc2tJZBITCgtkZXNjcmlwdGlvbhgCIAEoCRIxCghkZWFkbGluZRgD",
            "IAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXBIAIgBARITCgtpc0Nv",
            "bXBsZXRlZBgEIAEoCEILCglfZGVhZGxpbmUikAEKFFRyYW5zY3JpcHRpb25T",
            "bmlwcGV0Ei0KCXRpbWVzdGFtcBgBIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5U",
            "aW1lc3RhbXASDwoHc25pcHBldBgCIAEoCRI4CglzdHJlYW1faWQYAyABKAsy",
            "JS5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLkFpU3RyZWFtSWQitAEKCFN0",
            "cmVhbWVyEjgKCXN0cmVhbV9pZBgBIAEoCzIlLmdhbW1hLm9uZWh1Yi5hcGku",
            "djEudHlwZXMuQWlTdHJlYW1JZBI6CgtjYWxsZXJfaW5mbxgCIAEoCzIlLmdh",
            "bW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuQ2FsbGVySW5mbxIyCgd1c2VyX2lk",
            "GAMgASgLMiEuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Vc2VySWQiygIK",
            "FEVucmljaFN1bW1hcnlSZXF1ZXN0EkMKCnNlc3Npb25faWQYASABKAsyJi5n",
            "YW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLkFpU2Vzc2lvbklkQgIYAUgAiAEB",
            "EkAKBmxlbmd0aBgCIAEoDjIwLmdhbW1hLm9uZWh1Yi5hcGkudjEuYWkudHJh",
            "bnNjcmlwdGlvbi5UZXh0TGVuZ3RoEg8KB2tleXdvcmQYAyABKAkSRQoLdGV4",
            "dF9mb3JtYXQYBCABKA4yMC5nYW1tYS5vbmVodWIuYXBpLnYxLmFpLnRyYW5z",
            "Y3JpcHRpb24uVGV4dEZvcm1hdBJEChB0cmFuc2NyaXB0aW9uX2lkGAUgASgL",
            "MiouZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5UcmFuc2NyaXB0aW9uSWRC",
            "DQoLX3Nlc3Npb25faWQinAEKFVVwZGF0ZVRhc2tMaXN0UmVxdWVzdBJEChB0",
            "cmFuc2NyaXB0aW9uX2lkGAEgASgLMiouZ2FtbWEub25laHViLmFwaS52MS50",
            "eXBlcy5UcmFuc2NyaXB0aW9uSWQSPQoFdGFza3MYAiABKAsyLi5nYW1tYS5v",
            "bmVodWIuYXBpLnYxLmFpLnRyYW5zY3JpcHRpb24uVGFza0xpc3QixwEKFlVw",
            "ZGF0ZVRhc2tTdGF0ZVJlcXVlc3QSPQoHdGFza19pZBgBIAEoCzIsLmdhbW1h",
            "Lm9uZWh1Yi5hcGkudjEuYWkudHJhbnNjcmlwdGlvbi5UYXNrSWQSRAoQdHJh",
            "bnNjcmlwdGlvbl9pZBgCIAEoCzIqLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlw",
            "ZXMuVHJhbnNjcmlwdGlvbklkEhgKC2lzQ29tcGxldGVkGAMgASgISACIAQFC",
            "DgoMX2lzQ29tcGxldGVkImIKGkxpc3RCeVRyYW5zY3JpcHRpb25SZXF1ZXN0",
            "EkQKEHRyYW5zY3JpcHRpb25faWQYASABKAsyKi5nYW1tYS5vbmVodWIuYXBp",
            "LnYxLnR5cGVzLlRyYW5zY3JpcHRpb25JZCIzChhMaXN0QnlQYXJ0aWNpcGFu",
            "dFJlcXVlc3QSFwoPcGFydGljaXBhbnRfa2V5GAEgASgJIk0KEExpc3RUYXNr",
            "UmVzcG9uc2USOQoFaXRlbXMYASADKAsyKi5nYW1tYS5vbmVodWIuYXBpLnYx",
            "LmFpLnRyYW5zY3JpcHRpb24uVGFzayIUCgZUYXNrSWQSCgoCaWQYASABKAkq",
            "bAoNU29ydERpcmVjdGlvbhIeChpTT1JUX0RJUkVDVElPTl9VTlNQRUNJRklF",
            "RBAAEhwKGFNPUlRfRElSRUNUSU9OX0FTQ0VORElORxABEh0KGVNPUlRfRElS",
            "RUNUSU9OX0RFU0NFTkRJTkcQAiosChFUcmFuc2NyaXB0aW9uVHlwZRIICgRD",
            "QUxMEAASDQoJVk9JQ0VNQUlMEAEqmAEKElRyYW5zY3JpcHRpb25TdGF0ZRIj",
            "Ch9UUkFOU0NSSVBUSU9OX1NUQVRFX1VOU1BFQ0lGSUVEEAASHwobVFJBTlND",
            "UklQVElPTl9TVEFURV9QRU5ESU5HEAESHQoZVFJBTlNDUklQVElPTl9TVEFU",
            "RV9SRUFEWRACEh0KGVRSQU5TQ1JJUFRJT05fU1RBVEVfRVJST1IQAyouCgpU",
            "ZXh0TGVuZ3RoEgkKBVNIT1JUEAASCgoGTUVESVVNEAESCQoFTEFSR0UQAio2",
            "CgpUZXh0Rm9ybWF0Eg0KCUJPRFlfVEVYVBAAEg8KC0VOVU1FUkFUSU9OEAES",
            "CAoEQk9USBACMr8GChRUcmFuc2NyaXB0aW9uU2VydmljZRJvChNEZWxldGVU",
            "cmFuc2NyaXB0aW9uEkAuZ2FtbWEub25laHViLmFwaS52MS5haS50cmFuc2Ny",
            "aXB0aW9uLkRlbGV0ZVRyYW5zY3JpcHRpb25SZXF1ZXN0GhYuZ29vZ2xlLnBy",
            "b3RvYnVmLkVtcHR5EoYBChBHZXRUcmFuc2NyaXB0aW9uEj0uZ2FtbWEub25l",
            "aHViLmFwaS52MS5haS50cmFuc2NyaXB0aW9uLkdldFRyYW5zY3JpcHRpb25S",
            "ZXF1ZXN0GjMuZ2FtbWEub25laHViLmFwaS52MS5haS50cmFuc2NyaXB0aW9u",
            "LlRyYW5zY3JpcHRpb24SnwEKFFN0cmVhbVRyYW5zY3JpcHRpb25zEkEuZ2Ft",
            "bWEub25laHViLmFwaS52MS5haS50cmFuc2NyaXB0aW9uLlN0cmVhbVRyYW5z",
            "Y3JpcHRpb25zUmVxdWVzdBpCLmdhbW1hLm9uZWh1Yi5hcGkudjEuYWkudHJh",
            "bnNjcmlwdGlvbi5TdHJlYW1UcmFuc2NyaXB0aW9uc1Jlc3BvbnNlMAEShAEK",
            "C0dyb3VwQnlVc2VyEjguZ2FtbWEub25laHViLmFwaS52MS5haS50cmFuc2Ny",
            "aXB0aW9uLkdyb3VwQnlVc2VyUmVxdWVzdBo5LmdhbW1hLm9uZWh1Yi5hcGku",
            "djEuYWkudHJhbnNjcmlwdGlvbi5Hcm91cEJ5VXNlclJlc3BvbnNlMAESgAEK",
            "DVVwZGF0ZVN1bW1hcnkSOi5nYW1tYS5vbmVodWIuYXBpLnYxLmFpLnRyYW5z",
            "Y3JpcHRpb24uVXBkYXRlU3VtbWFyeVJlcXVlc3QaMy5nYW1tYS5vbmVodWIu",
            "YXBpLnYxLmFpLnRyYW5zY3JpcHRpb24uVHJhbnNjcmlwdGlvbhKAAQoNRW5y",
            "aWNoU3VtbWFyeRI6LmdhbW1hLm9uZWh1Yi5hcGkudjEuYWkudHJhbnNjcmlw",
            "dGlvbi5FbnJpY2hTdW1tYXJ5UmVxdWVzdBozLmdhbW1hLm9uZWh1Yi5hcGku",
            "djEuYWkudHJhbnNjcmlwdGlvbi5UcmFuc2NyaXB0aW9uMrEEChJTdW1tYXJ5",
            "VGFza1NlcnZpY2USgQEKClVwZGF0ZUxpc3QSOy5nYW1tYS5vbmVodWIuYXBp",
            "LnYxLmFpLnRyYW5zY3JpcHRpb24uVXBkYXRlVGFza0xpc3RSZXF1ZXN0GjYu",
            "Z2FtbWEub25laHViLmFwaS52MS5haS50cmFuc2NyaXB0aW9uLkxpc3RUYXNr",
            "UmVzcG9uc2USdwoLVXBkYXRlU3RhdGUSPC5nYW1tYS5vbmVodWIuYXBpLnYx",
            "LmFpLnRyYW5zY3JpcHRpb24uVXBkYXRlVGFza1N0YXRlUmVxdWVzdBoqLmdh",
            "bW1hLm9uZWh1Yi5hcGkudjEuYWkudHJhbnNjcmlwdGlvbi5UYXNrEosBChFM",
            "aXN0QnlQYXJ0aWNpcGFudBI+LmdhbW1hLm9uZWh1Yi5hcGkudjEuYWkudHJh",
            "bnNjcmlwdGlvbi5MaXN0QnlQYXJ0aWNpcGFudFJlcXVlc3QaNi5nYW1tYS5v",
            "bmVodWIuYXBpLnYxLmFpLnRyYW5zY3JpcHRpb24uTGlzdFRhc2tSZXNwb25z",
            "ZRKPAQoTTGlzdEJ5VHJhbnNjcmlwdGlvbhJALmdhbW1hLm9uZWh1Yi5hcGku",
            "djEuYWkudHJhbnNjcmlwdGlvbi5MaXN0QnlUcmFuc2NyaXB0aW9uUmVxdWVz",
            "dBo2LmdhbW1hLm9uZWh1Yi5hcGkudjEuYWkudHJhbnNjcmlwdGlvbi5MaXN0",
            "VGFza1Jlc3BvbnNlYgZwcm90bzM="));
      // The dependency array lists ten files: Empty, Timestamp, and eight identifier or
      // caller-info type files. The library checks these against the imports recorded in the
      // serialized data by count and by name in order, so adding, removing or reordering an entry
      // without a matching change to the data makes building fail. The GeneratedClrTypeInfo
      // argument first names the five top-level enum types and passes null for extensions. It then
      // gives one entry per message, 23 in all, each paired with its message in the data by
      // position. Within an entry come the CLR type and its Parser, then property names matched to
      // fields by index, then oneof names. The three trailing nulls mean the message has no nested
      // extensions, enums or types. For example, Transcription maps 13 fields to properties and
      // declares five oneofs, while GroupByUserResponse and StreamTranscriptionsResponse each
      // declare a single oneof named Result next to their Item and NextPageToken properties.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.CallerInfoReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.AiSessionIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.CallIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.OrganizationIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.EdgeNodeIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.AiStreamIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.UserIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.TranscriptionIdReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.SortDirection), typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.TranscriptionType), typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.TranscriptionState), typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.TextLength), typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.TextFormat), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.GroupByUserRequest), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.GroupByUserRequest.Parser, new[]{ "PageSize", "PageToken", "Sort" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.GroupByUserResponse), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.GroupByUserResponse.Parser, new[]{ "Item", "NextPageToken" }, new[]{ "Result" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.LastTranscription), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.LastTranscription.Parser, new[]{ "ParticipantKey", "Title", "CreatedAt", "CallerInfo", "UserId", "TaskCount" }, new[]{ "CallerInfo", "UserId", "TaskCount" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.TaskCount), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.TaskCount.Parser, new[]{ "All", "Completed" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.StreamTranscriptionsRequest), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.StreamTranscriptionsRequest.Parser, new[]{ "PageSize", "PageToken", "ParticipantKey", "Sort", "Type", "State" }, new[]{ "Type", "State" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.StreamTranscriptionsResponse), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.StreamTranscriptionsResponse.Parser, new[]{ "Item", "NextPageToken" }, new[]{ "Result" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.UpdateSummaryRequest), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.UpdateSummaryRequest.Parser, new[]{ "SessionId", "Title", "Text", "Keywords", "TranscriptionId" }, new[]{ "SessionId", "Title", "Text", "Keywords" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.KeywordList), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.KeywordList.Parser, new[]{ "Items" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.TaskList), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.TaskList.Parser, new[]{ "Items" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.DeleteTranscriptionRequest), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.DeleteTranscriptionRequest.Parser, new[]{ "SessionId", "TranscriptionId" }, new[]{ "SessionId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.GetTranscriptionRequest), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.GetTranscriptionRequest.Parser, new[]{ "SessionId", "TranscriptionId" }, new[]{ "SessionId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.Transcription), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.Transcription.Parser, new[]{ "SessionId", "CallId", "EdgeNodeId", "Streamers", "Creator", "CreatedAt", "Messages", "Title", "Summary", "TranscriptionId", "Type", "State", "Cause" }, new[]{ "SessionId", "Title", "Summary", "Type", "Cause" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.Summary), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.Summary.Parser, new[]{ "Text", "Keywords", "Tasks" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.Task), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.Task.Parser, new[]{ "TaskId", "Description", "Deadline", "IsCompleted" }, new[]{ "Deadline" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.TranscriptionSnippet), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.TranscriptionSnippet.Parser, new[]{ "Timestamp", "Snippet", "StreamId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.Streamer), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.Streamer.Parser, new[]{ "StreamId", "CallerInfo", "UserId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.EnrichSummaryRequest), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.EnrichSummaryRequest.Parser, new[]{ "SessionId", "Length", "Keyword", "TextFormat", "TranscriptionId" }, new[]{ "SessionId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.UpdateTaskListRequest), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.UpdateTaskListRequest.Parser, new[]{ "TranscriptionId", "Tasks" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.UpdateTaskStateRequest), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.UpdateTaskStateRequest.Parser, new[]{ "TaskId", "TranscriptionId", "IsCompleted" }, new[]{ "IsCompleted" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.ListByTranscriptionRequest), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.ListByTranscriptionRequest.Parser, new[]{ "TranscriptionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.ListByParticipantRequest), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.ListByParticipantRequest.Parser, new[]{ "ParticipantKey" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.ListTaskResponse), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.ListTaskResponse.Parser, new[]{ "Items" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Ai.Transcription.TaskId), global::Jalvotro.Onehub.Api.V1.Ai.Transcription.TaskId.Parser, new[]{ "Id" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
