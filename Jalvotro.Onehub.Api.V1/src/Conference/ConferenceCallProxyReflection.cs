#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Conference {

  /// <summary>Holder for reflection information of the conference call proxy messages and service.</summary>
  public static partial class ConferenceCallProxyReflection {

    #region Descriptor
    /// <summary>File descriptor for the conference call proxy messages and service.</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field set by the static constructor. The runtime runs that constructor before
      // the first access to any static member of the class, so callers do not see null here. If
      // construction threw, each later access raises a TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor and read only through Descriptor. It is not
    /// readonly, but nothing else in the class writes it, so it holds one shared descriptor for
    /// every message type listed below.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime's type-initialization lock means this body runs once, and concurrent first
    /// readers of Descriptor wait for the same build. The byte array must be decoded before
    /// FromGeneratedCode can parse it, which fixes the order of the two steps. Reading the imported
    /// files' Descriptor properties inside also runs their own static constructors first, so a
    /// failure there surfaces as a failure of this type's initialization.
    /// </summary>
    static ConferenceCallProxyReflection() {
      // The Base64 text is split into literal pieces that String.Concat joins back into one string
      // before decoding, and the individual pieces carry no meaning of their own. The decoded
      // bytes are a serialized protobuf file description. FromGeneratedCode pairs its message
      // definitions with the type table below by position, so any change here must be matched
      // there. Invalid Base64 makes FromBase64String throw a FormatException, which fails the
      // whole type initializer.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiFwcm94eS9jb25mZXJlbmNlX2NhbGxfcHJveHkucHJvdG8SHmdhbW1hLm9u",
            "ZWh1Yi5hcGkudjEuY29uZmVyZW5jZRobZ29vZ2xlL3Byb3RvYnVmL2VtcHR5",
            "LnByb3RvGhZ0eXBlZGVmcy9jYWxsX2lkLnByb3RvGiZ0eXBlZGVmcy9jb25m",
            "ZXJlbmNlX2NhbGxfcm9vbV9pZC5wcm90bxoqdHlwZWRlZnMvY29uZmVyZW5j",
            "ZV9jYWxsX3BhcnRpY2lwYW50LnByb3RvGhd0eXBlZGVmcy9waG9uZV9pZC5w",
            "cm90bxoZdHlwZWRlZnMvY2FsbF9zdGF0ZS5wcm90byKzAQoXSm9pblRvQ29u",
            "ZmVyZW5jZVJlcXVlc3QSUAoXY29uZmVyZW5jZV9jYWxsX3Jvb21faWQYASAB",
            "KAsyLy5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLkNvbmZlcmVuY2VDYWxs",
            "Um9vbUlkEjkKCHBob25lX2lkGAIgASgLMiIuZ2FtbWEub25laHViLmFwaS52",
            "MS50eXBlcy5QaG9uZUlkSACIAQFCCwoJX3Bob25lX2lkIlcKFVJlcXVlc3RU",
            "b1NwZWFrUmVxdWVzdBI+ChNwYXJ0aWNpcGFudF9jYWxsX2lkGAEgASgLMiEu",
            "Z2FtbWEub25laHViLmFwaS52MS50eXBlcy5DYWxsSWQiagoWTGVhdmVDb25m",
            "ZXJlbmNlUmVxdWVzdBJQChdjb25mZXJlbmNlX2NhbGxfcm9vbV9pZBgBIAEo",
            "CzIvLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuQ29uZmVyZW5jZUNhbGxS",
            "b29tSWQiaQoVUXVpdENvbmZlcmVuY2VSZXF1ZXN0ElAKF2NvbmZlcmVuY2Vf",
            "Y2FsbF9yb29tX2lkGAEgASgLMi8uZ2FtbWEub25laHViLmFwaS52MS50eXBl",
            "cy5Db25mZXJlbmNlQ2FsbFJvb21JZCJNCgtNdXRlUmVxdWVzdBI+ChNwYXJ0",
            "aWNpcGFudF9jYWxsX2lkGAEgASgLMiEuZ2FtbWEub25laHViLmFwaS52MS50",
            "eXBlcy5DYWxsSWQiTwoNVW5tdXRlUmVxdWVzdBI+ChNwYXJ0aWNpcGFudF9j",
            "YWxsX2lkGAEgASgLMiEuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5DYWxs",
            "SWQiWAoWRW5hYmxlTGlzdGVuaW5nUmVxdWVzdBI+ChNwYXJ0aWNpcGFudF9j",
            "YWxsX2lkGAEgASgLMiEuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5DYWxs",
            "SWQiWQoXRGlzYWJsZUxpc3RlbmluZ1JlcXVlc3QSPgoTcGFydGljaXBhbnRf",
            "Y2FsbF9pZBgBIAEoCzIhLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuQ2Fs",
            "bElkIm0KGUVuYWJsZUxpc3RlbmluZ0FsbFJlcXVlc3QSUAoXY29uZmVyZW5j",
            "ZV9jYWxsX3Jvb21faWQYASABKAsyLy5nYW1tYS5vbmVodWIuYXBpLnYxLnR5",
            "cGVzLkNvbmZlcmVuY2VDYWxsUm9vbUlkImwKGEVuYWJsZVNwZWFraW5nQWxs",
            "UmVxdWVzdBJQChdjb25mZXJlbmNlX2NhbGxfcm9vbV9pZBgBIAEoCzIvLmdh",
            "bW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuQ29uZmVyZW5jZUNhbGxSb29tSWQi",
            "agooRGlzYWJsZVNwZWFraW5nQWxsRXhjZXB0TW9kZXJhdG9yUmVxdWVzdBI+",
            "ChNwYXJ0aWNpcGFudF9jYWxsX2lkGAEgASgLMiEuZ2FtbWEub25laHViLmFw",
            "aS52MS50eXBlcy5DYWxsSWQiZgoaR2V0Q29uZmVyZW5jZUNhbGxzUmVzcG9u",
            "c2USSAoQY29uZmVyZW5jZV9jYWxscxgBIAMoCzIuLmdhbW1hLm9uZWh1Yi5h",
            "cGkudjEuY29uZmVyZW5jZS5Db25mZXJlbmNlQ2FsbCLbCwobQ29uZmVyZW5j",
            "ZUNhbGxFdmVudFJlc3BvbnNlEngKJWNvbmZlcmVuY2VfY2FsbF9wYXJ0aWNp",
            "cGFudF9jb25uZWN0ZWQYASABKAsyRy5nYW1tYS5vbmVodWIuYXBpLnYxLmNv",
            "bmZlcmVuY2UuQ29uZmVyZW5jZUNhbGxQYXJ0aWNpcGFudENvbm5lY3RlZEV2",
            "ZW50SAASiAEKLmNvbmZlcmVuY2VfY2FsbF9wYXJ0aWNpcGFudF9jYWxsX3N0",
            "YXRlX2NoYW5nZWQYAiABKAsyTi5nYW1tYS5vbmVodWIuYXBpLnYxLmNvbmZl",
            "cmVuY2UuQ29uZmVyZW5jZUNhbGxQYXJ0aWNpcGFudENhbGxTdGF0ZUNoYW5n",
            "ZWRFdmVudEgAEoEBCipjb25mZXJlbmNlX2NhbGxfcGFydGljaXBhbnRfc3Rh",
            "cnRzX3RhbGtpbmcYAyABKAsySy5nYW1tYS5vbmVodWIuYXBpLnYxLmNvbmZl",
            "cmVuY2UuQ29uZmVyZW5jZUNhbGxQYXJ0aWNpcGFudFN0YXJ0c1RhbGtpbmdF",
            "dmVudEgAEn8KKWNvbmZlcmVuY2VfY2FsbF9wYXJ0aWNpcGFudF9zdG9wc190",
            "YWxraW5nGAQgASgLMkouZ2FtbWEub25laHViLmFwaS52MS5jb25mZXJlbmNl",
            "LkNvbmZlcmVuY2VDYWxsUGFydGljaXBhbnRTdG9wc1RhbGtpbmdFdmVudEgA",
            "EnAKIWNvbmZlcmVuY2VfY2FsbF9wYXJ0aWNpcGFudF9tdXRlZBgFIAEoCzJD",
            "LmdhbW1hLm9uZWh1Yi5hcGkudjEuY29uZmVyZW5jZS5Db25mZXJlbmNlQ2Fs",
            "bFBhcnRpY2lwYW50TXV0ZWRFdmVudEgAEnQKI2NvbmZlcmVuY2VfY2FsbF9w",
            "YXJ0aWNpcGFudF91bm11dGVkGAYgASgLMkUuZ2FtbWEub25laHViLmFwaS52",
            "MS5jb25mZXJlbmNlLkNvbmZlcmVuY2VDYWxsUGFydGljaXBhbnRVbm11dGVk",
            "RXZlbnRIABKHAQotY29uZmVyZW5jZV9jYWxsX3BhcnRpY2lwYW50X2xpc3Rl",
            "bmluZ19lbmFibGVkGAcgASgLMk4uZ2FtbWEub25laHViLmFwaS52MS5jb25m",
            "ZXJlbmNlLkNvbmZlcmVuY2VDYWxsUGFydGljaXBhbnRMaXN0ZW5pbmdFbmFi",
            "bGVkRXZlbnRIABKJAQouY29uZmVyZW5jZV9jYWxsX3BhcnRpY2lwYW50X2xp",
            "c3RlbmluZ19kaXNhYmxlZBgIIAEoCzJPLmdhbW1hLm9uZWh1Yi5hcGkudjEu",
            "Y29uZmVyZW5jZS5Db25mZXJlbmNlQ2FsbFBhcnRpY2lwYW50TGlzdGVuaW5n",
            "RGlzYWJsZWRFdmVudEgAEokBCi5jb25mZXJlbmNlX2NhbGxfcGFydGljaXBh",
            "bnRfcmVxdWVzdGVkX3NwZWFraW5nGAkgASgLMk8uZ2FtbWEub25laHViLmFw",
            "aS52MS5jb25mZXJlbmNlLkNvbmZlcmVuY2VDYWxsUGFydGljaXBhbnRSZXF1",
            "ZXN0ZWRTcGVha2luZ0V2ZW50SAASjgEKMWNvbmZlcmVuY2VfY2FsbF9wYXJ0",
            "aWNpcGFudF9zcGVha19yZXF1ZXN0X3JlbW92ZWQYCiABKAsyUS5nYW1tYS5v",
            "bmVodWIuYXBpLnYxLmNvbmZlcmVuY2UuQ29uZmVyZW5jZUNhbGxQYXJ0aWNp",
            "cGFudFNwZWFrUmVxdWVzdFJlbW92ZWRFdmVudEgAEn4KKGNvbmZlcmVuY2Vf",
            "Y2FsbF9wYXJ0aWNpcGFudF9kaXNjb25uZWN0ZWQYCyABKAsySi5nYW1tYS5v",
            "bmVodWIuYXBpLnYxLmNvbmZlcmVuY2UuQ29uZmVyZW5jZUNhbGxQYXJ0aWNp",
            "cGFudERpc2Nvbm5lY3RlZEV2ZW50SABCFwoVY29uZmVyZW5jZV9jYWxsX2V2",
            "ZW50ItcBCidDb25mZXJlbmNlQ2FsbFBhcnRpY2lwYW50Q29ubmVjdGVkRXZl",
            "bnQSUAoXY29uZmVyZW5jZV9jYWxsX3Jvb21faWQYASABKAsyLy5nYW1tYS5v",
            "bmVodWIuYXBpLnYxLnR5cGVzLkNvbmZlcmVuY2VDYWxsUm9vbUlkEloKHGNv",
            "bmZlcmVuY2VfY2FsbF9wYXJ0aWNpcGFudHMYAiADKAsyNC5nYW1tYS5vbmVo",
            "dWIuYXBpLnYxLnR5cGVzLkNvbmZlcmVuY2VDYWxsUGFydGljaXBhbnQiqAIK",
            "LkNvbmZlcmVuY2VDYWxsUGFydGljaXBhbnRDYWxsU3RhdGVDaGFuZ2VkRXZl",
            "bnQSUAoXY29uZmVyZW5jZV9jYWxsX3Jvb21faWQYASABKAsyLy5nYW1tYS5v",
            "bmVodWIuYXBpLnYxLnR5cGVzLkNvbmZlcmVuY2VDYWxsUm9vbUlkEk4KI2Nv",
            "bmZlcmVuY2VfY2FsbF9wYXJ0aWNpcGFudF9jYWxsX2lkGAIgASgLMiEuZ2Ft",
            "bWEub25laHViLmFwaS52MS50eXBlcy5DYWxsSWQSVAomY29uZmVyZW5jZV9j",
            "YWxsX3BhcnRpY2lwYW50X2NhbGxfc3RhdGUYAyABKA4yJC5nYW1tYS5vbmVo",
            "dWIuYXBpLnYxLnR5cGVzLkNhbGxTdGF0ZSLPAQorQ29uZmVyZW5jZUNhbGxQ",
            "YXJ0aWNpcGFudFN0YXJ0c1RhbGtpbmdFdmVudBJQChdjb25mZXJlbmNlX2Nh",
            "bGxfcm9vbV9pZBgBIAEoCzIvLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMu",
            "Q29uZmVyZW5jZUNhbGxSb29tSWQSTgojY29uZmVyZW5jZV9jYWxsX3BhcnRp",
            "Y2lwYW50X2NhbGxfaWQYAiABKAsyIS5nYW1tYS5vbmVodWIuYXBpLnYxLnR5",
            "cGVzLkNhbGxJZCLOAQoqQ29uZmVyZW5jZUNhbGxQYXJ0aWNpcGFudFN0b3Bz",
            "VGFsa2luZ0V2ZW50ElAKF2NvbmZlcmVuY2VfY2FsbF9yb29tX2lkGAEgASgL",
            "Mi8uZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Db25mZXJlbmNlQ2FsbFJv",
            "b21JZBJOCiNjb25mZXJlbmNlX2NhbGxfcGFydGljaXBhbnRfY2FsbF9pZBgC",
            "IAEoCzIhLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuQ2FsbElkIscBCiND",
            "b25mZXJlbmNlQ2FsbFBhcnRpY2lwYW50TXV0ZWRFdmVudBJQChdjb25mZXJl",
            "bmNlX2NhbGxfcm9vbV9pZBgBIAEoCzIvLmdhbW1hLm9uZWh1Yi5hcGkudjEu",
            "dHlwZXMuQ29uZmVyZW5jZUNhbGxSb29tSWQSTgojY29uZmVyZW5jZV9jYWxs",
            "X3BhcnRpY2lwYW50X2NhbGxfaWQYAiABKAsyIS5nYW1tYS5vbmVodWIuYXBp",
            "LnYxLnR5cGVzLkNhbGxJZCLJAQolQ29uZmVyZW5jZUNhbGxQYXJ0aWNpcGFu",
            "dFVubXV0ZWRFdmVudBJQChdjb25mZXJlbmNlX2NhbGxfcm9vbV9pZBgBIAEo",
            "CzIvLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuQ29uZmVyZW5jZUNhbGxS",
            "b29tSWQSTgojY29uZmVyZW5jZV9jYWxsX3BhcnRpY2lwYW50X2NhbGxfaWQY",
            "AiABKAsyIS5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLkNhbGxJZCLSAQou",
            "Q29uZmVyZW5jZUNhbGxQYXJ0aWNpcGFudExpc3RlbmluZ0VuYWJsZWRFdmVu",
            "dBJQChdjb25mZXJlbmNlX2NhbGxfcm9vbV9pZBgBIAEoCzIvLmdhbW1hLm9u",
            "ZWh1Yi5hcGkudjEudHlwZXMuQ29uZmVyZW5jZUNhbGxSb29tSWQSTgojY29u",
            "ZmVyZW5jZV9jYWxsX3BhcnRpY2lwYW50X2NhbGxfaWQYAiABKAsyIS5nYW1t",
            "YS5vbmVodWIuYXBpLnYxLnR5cGVzLkNhbGxJZCLTAQovQ29uZmVyZW5jZUNh",
            "bGxQYXJ0aWNpcGFudExpc3RlbmluZ0Rpc2FibGVkRXZlbnQSUAoXY29uZmVy",
            "ZW5jZV9jYWxsX3Jvb21faWQYASABKAsyLy5nYW1tYS5vbmVodWIuYXBpLnYx",
            "LnR5cGVzLkNvbmZlcmVuY2VDYWxsUm9vbUlkEk4KI2NvbmZlcmVuY2VfY2Fs",
            "bF9wYXJ0aWNpcGFudF9jYWxsX2lkGAIgASgLMiEuZ2FtbWEub25laHViLmFw",
            "aS52MS50eXBlcy5DYWxsSWQi0wEKL0NvbmZlcmVuY2VDYWxsUGFydGljaXBh",
            "bnRSZXF1ZXN0ZWRTcGVha2luZ0V2ZW50ElAKF2NvbmZlcmVuY2VfY2FsbF9y",
            "b29tX2lkGAEgASgLMi8uZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Db25m",
            "ZXJlbmNlQ2FsbFJvb21JZBJOCiNjb25mZXJlbmNlX2NhbGxfcGFydGljaXBh",
            "bnRfY2FsbF9pZBgCIAEoCzIhLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMu",
            "Q2FsbElkItUBCjFDb25mZXJlbmNlQ2FsbFBhcnRpY2lwYW50U3BlYWtSZXF1",
            "ZXN0UmVtb3ZlZEV2ZW50ElAKF2NvbmZlcmVuY2VfY2FsbF9yb29tX2lkGAEg",
            "ASgLMi8uZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Db25mZXJlbmNlQ2Fs",
            "bFJvb21JZBJOCiNjb25mZXJlbmNlX2NhbGxfcGFydGljaXBhbnRfY2FsbF9p",
            "ZBgCIAEoCzIhLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuQ2FsbElkIq8B",
            "ChtUcmFuc2ZlclRvQ29uZmVyZW5jZVJlcXVlc3QSUAoXY29uZmVyZW5jZV9j",
            "YWxsX3Jvb21faWQYASABKAsyLy5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVz",
            "LkNvbmZlcmVuY2VDYWxsUm9vbUlkEj4KE2NhbGxfaWRfdG9fdHJhbnNmZXIY",
            "AiABKAsyIS5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLkNhbGxJZCKHAQod",
            "Q2FsbE51bWJlclRvQ29uZmVyZW5jZVJlcXVlc3QSUAoXY29uZmVyZW5jZV9j",
            "YWxsX3Jvb21faWQYASABKAsyLy5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVz",
            "LkNvbmZlcmVuY2VDYWxsUm9vbUlkEhQKDHBob25lX251bWJlchgCIAEoCSJh",
            "CitUcmFuc2ZlclRvQ29uZmVyZW5jZUNvbnN1bHRhdGlvbkNhbGxSZXF1ZXN0",
            "EjIKB2NhbGxfaWQYASABKAsyIS5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVz",
            "LkNhbGxJZCKGAQoZSW5pdGlhdGVDb25mZXJlbmNlUmVxdWVzdBIzCghjYWxs",
            "X2lkcxgBIAMoCzIhLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuQ2FsbElk",
            "EjQKCHBob25lX2lkGAIgASgLMiIuZ2FtbWEub25laHViLmFwaS52MS50eXBl",
            "cy5QaG9uZUlkIs4BCipDb25mZXJlbmNlQ2FsbFBhcnRpY2lwYW50RGlzY29u",
            "bmVjdGVkRXZlbnQSUAoXY29uZmVyZW5jZV9jYWxsX3Jvb21faWQYASABKAsy",
            "Ly5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLkNvbmZlcmVuY2VDYWxsUm9v",
            "bUlkEk4KI2NvbmZlcmVuY2VfY2FsbF9wYXJ0aWNpcGFudF9jYWxsX2lkGAIg",
            "ASgLMiEuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5DYWxsSWQivgEKDkNv",
            "bmZlcmVuY2VDYWxsElAKF2NvbmZlcmVuY2VfY2FsbF9yb29tX2lkGAEgASgL",
            "Mi8uZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Db25mZXJlbmNlQ2FsbFJv",
            "b21JZBJaChxjb25mZXJlbmNlX2NhbGxfcGFydGljaXBhbnRzGAIgAygLMjQu",
            "Z2FtbWEub25laHViLmFwaS52MS50eXBlcy5Db25mZXJlbmNlQ2FsbFBhcnRp",
            "Y2lwYW50MpYOChVDb25mZXJlbmNlQ2FsbFNlcnZpY2USaAoSR2V0Q29uZmVy",
            "ZW5jZUNhbGxzEhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5GjouZ2FtbWEub25l",
            "aHViLmFwaS52MS5jb25mZXJlbmNlLkdldENvbmZlcmVuY2VDYWxsc1Jlc3Bv",
            "bnNlEmMKEEpvaW5Ub0NvbmZlcmVuY2USNy5nYW1tYS5vbmVodWIuYXBpLnYx",
            "LmNvbmZlcmVuY2UuSm9pblRvQ29uZmVyZW5jZVJlcXVlc3QaFi5nb29nbGUu",
            "cHJvdG9idWYuRW1wdHkSXwoOUmVxdWVzdFRvU3BlYWsSNS5nYW1tYS5vbmVo",
            "dWIuYXBpLnYxLmNvbmZlcmVuY2UuUmVxdWVzdFRvU3BlYWtSZXF1ZXN0GhYu",
            "Z29vZ2xlLnByb3RvYnVmLkVtcHR5EmEKD0xlYXZlQ29uZmVyZW5jZRI2Lmdh",
            "bW1hLm9uZWh1Yi5hcGkudjEuY29uZmVyZW5jZS5MZWF2ZUNvbmZlcmVuY2VS",
            "ZXF1ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5El8KDlF1aXRDb25mZXJl",
            "bmNlEjUuZ2FtbWEub25laHViLmFwaS52MS5jb25mZXJlbmNlLlF1aXRDb25m",
            "ZXJlbmNlUmVxdWVzdBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJLCgRNdXRl",
            "EisuZ2FtbWEub25laHViLmFwaS52MS5jb25mZXJlbmNlLk11dGVSZXF1ZXN0",
            "GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5Ek8KBlVubXV0ZRItLmdhbW1hLm9u",
            "ZWh1Yi5hcGkudjEuY29uZmVyZW5jZS5Vbm11dGVSZXF1ZXN0GhYuZ29vZ2xl",
            "LnByb3RvYnVmLkVtcHR5EmEKD0VuYWJsZUxpc3RlbmluZxI2LmdhbW1hLm9u",
            "ZWh1Yi5hcGkudjEuY29uZmVyZW5jZS5FbmFibGVMaXN0ZW5pbmdSZXF1ZXN0",
            "GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5EmMKEERpc2FibGVMaXN0ZW5pbmcS",
            "Ny5nYW1tYS5vbmVodWIuYXBpLnYxLmNvbmZlcmVuY2UuRGlzYWJsZUxpc3Rl",
            "bmluZ1JlcXVlc3QaFi5nb29nbGUucHJvdG9idWYuRW1wdHkSZwoSRW5hYmxl",
            "TGlzdGVuaW5nQWxsEjkuZ2FtbWEub25laHViLmFwaS52MS5jb25mZXJlbmNl",
            "LkVuYWJsZUxpc3RlbmluZ0FsbFJlcXVlc3QaFi5nb29nbGUucHJvdG9idWYu",
            "RW1wdHkSZQoRRW5hYmxlU3BlYWtpbmdBbGwSOC5nYW1tYS5vbmVodWIuYXBp",
            "LnYxLmNvbmZlcmVuY2UuRW5hYmxlU3BlYWtpbmdBbGxSZXF1ZXN0GhYuZ29v",
            "Z2xlLnByb3RvYnVmLkVtcHR5EoUBCiFEaXNhYmxlU3BlYWtpbmdBbGxFeGNl",
            "cHRNb2RlcmF0b3ISSC5nYW1tYS5vbmVodWIuYXBpLnYxLmNvbmZlcmVuY2Uu",
            "RGlzYWJsZVNwZWFraW5nQWxsRXhjZXB0TW9kZXJhdG9yUmVxdWVzdBoWLmdv",
            "b2dsZS5wcm90b2J1Zi5FbXB0eRJrChRUcmFuc2ZlclRvQ29uZmVyZW5jZRI7",
            "LmdhbW1hLm9uZWh1Yi5hcGkudjEuY29uZmVyZW5jZS5UcmFuc2ZlclRvQ29u",
            "ZmVyZW5jZVJlcXVlc3QaFi5nb29nbGUucHJvdG9idWYuRW1wdHkSbwoWQ2Fs",
            "bE51bWJlclRvQ29uZmVyZW5jZRI9LmdhbW1hLm9uZWh1Yi5hcGkudjEuY29u",
            "ZmVyZW5jZS5DYWxsTnVtYmVyVG9Db25mZXJlbmNlUmVxdWVzdBoWLmdvb2ds",
            "ZS5wcm90b2J1Zi5FbXB0eRKLAQokVHJhbnNmZXJUb0NvbmZlcmVuY2VDb25z",
            "dWx0YXRpb25DYWxsEksuZ2FtbWEub25laHViLmFwaS52MS5jb25mZXJlbmNl",
            "LlRyYW5zZmVyVG9Db25mZXJlbmNlQ29uc3VsdGF0aW9uQ2FsbFJlcXVlc3Qa",
            "Fi5nb29nbGUucHJvdG9idWYuRW1wdHkSZwoSSW5pdGlhdGVDb25mZXJlbmNl",
            "EjkuZ2FtbWEub25laHViLmFwaS52MS5jb25mZXJlbmNlLkluaXRpYXRlQ29u",
            "ZmVyZW5jZVJlcXVlc3QaFi5nb29nbGUucHJvdG9idWYuRW1wdHkSdgodU3Vi",
            "c2NyaWJlQ29uZmVyZW5jZUNhbGxFdmVudHMSFi5nb29nbGUucHJvdG9idWYu",
            "RW1wdHkaOy5nYW1tYS5vbmVodWIuYXBpLnYxLmNvbmZlcmVuY2UuQ29uZmVy",
            "ZW5jZUNhbGxFdmVudFJlc3BvbnNlMAFiBnByb3RvMw=="));
      // The dependency array, Empty plus five Types descriptors, is checked against the imports
      // recorded in the decoded bytes, and building throws if their count or order differs. The
      // outer GeneratedClrTypeInfo passes null for file-level enums and extensions, then one entry
      // per message in declaration order. Each entry gives the CLR type, its static Parser,
      // property names in field order, and oneof names. Reflection finds properties by these
      // strings, so renaming a property without updating its string breaks initialization.
      // ConferenceCallEventResponse declares the oneof ConferenceCallEvent beside eleven event
      // properties.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.CallIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.ConferenceCallRoomIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.ConferenceCallParticipantReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.PhoneIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.CallStateReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.JoinToConferenceRequest), global::Jalvotro.Onehub.Api.V1.Conference.JoinToConferenceRequest.Parser, new[]{ "ConferenceCallRoomId", "PhoneId" }, new[]{ "PhoneId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.RequestToSpeakRequest), global::Jalvotro.Onehub.Api.V1.Conference.RequestToSpeakRequest.Parser, new[]{ "ParticipantCallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.LeaveConferenceRequest), global::Jalvotro.Onehub.Api.V1.Conference.LeaveConferenceRequest.Parser, new[]{ "ConferenceCallRoomId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.QuitConferenceRequest), global::Jalvotro.Onehub.Api.V1.Conference.QuitConferenceRequest.Parser, new[]{ "ConferenceCallRoomId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.MuteRequest), global::Jalvotro.Onehub.Api.V1.Conference.MuteRequest.Parser, new[]{ "ParticipantCallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.UnmuteRequest), global::Jalvotro.Onehub.Api.V1.Conference.UnmuteRequest.Parser, new[]{ "ParticipantCallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.EnableListeningRequest), global::Jalvotro.Onehub.Api.V1.Conference.EnableListeningRequest.Parser, new[]{ "ParticipantCallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.DisableListeningRequest), global::Jalvotro.Onehub.Api.V1.Conference.DisableListeningRequest.Parser, new[]{ "ParticipantCallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.EnableListeningAllRequest), global::Jalvotro.Onehub.Api.V1.Conference.EnableListeningAllRequest.Parser, new[]{ "ConferenceCallRoomId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.EnableSpeakingAllRequest), global::Jalvotro.Onehub.Api.V1.Conference.EnableSpeakingAllRequest.Parser, new[]{ "ConferenceCallRoomId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.DisableSpeakingAllExceptModeratorRequest), global::Jalvotro.Onehub.Api.V1.Conference.DisableSpeakingAllExceptModeratorRequest.Parser, new[]{ "ParticipantCallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.GetConferenceCallsResponse), global::Jalvotro.Onehub.Api.V1.Conference.GetConferenceCallsResponse.Parser, new[]{ "ConferenceCalls" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallEventResponse), global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallEventResponse.Parser, new[]{ "ConferenceCallParticipantConnected", "ConferenceCallParticipantCallStateChanged", "ConferenceCallParticipantStartsTalking", "ConferenceCallParticipantStopsTalking", "ConferenceCallParticipantMuted", "ConferenceCallParticipantUnmuted", "ConferenceCallParticipantListeningEnabled", "ConferenceCallParticipantListeningDisabled", "ConferenceCallParticipantRequestedSpeaking", "ConferenceCallParticipantSpeakRequestRemoved", "ConferenceCallParticipantDisconnected" }, new[]{ "ConferenceCallEvent" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantConnectedEvent), global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantConnectedEvent.Parser, new[]{ "ConferenceCallRoomId", "ConferenceCallParticipants" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantCallStateChangedEvent), global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantCallStateChangedEvent.Parser, new[]{ "ConferenceCallRoomId", "ConferenceCallParticipantCallId", "ConferenceCallParticipantCallState" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantStartsTalkingEvent), global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantStartsTalkingEvent.Parser, new[]{ "ConferenceCallRoomId", "ConferenceCallParticipantCallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantStopsTalkingEvent), global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantStopsTalkingEvent.Parser, new[]{ "ConferenceCallRoomId", "ConferenceCallParticipantCallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantMutedEvent), global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantMutedEvent.Parser, new[]{ "ConferenceCallRoomId", "ConferenceCallParticipantCallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantUnmutedEvent), global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantUnmutedEvent.Parser, new[]{ "ConferenceCallRoomId", "ConferenceCallParticipantCallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantListeningEnabledEvent), global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantListeningEnabledEvent.Parser, new[]{ "ConferenceCallRoomId", "ConferenceCallParticipantCallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantListeningDisabledEvent), global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantListeningDisabledEvent.Parser, new[]{ "ConferenceCallRoomId", "ConferenceCallParticipantCallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantRequestedSpeakingEvent), global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantRequestedSpeakingEvent.Parser, new[]{ "ConferenceCallRoomId", "ConferenceCallParticipantCallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantSpeakRequestRemovedEvent), global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantSpeakRequestRemovedEvent.Parser, new[]{ "ConferenceCallRoomId", "ConferenceCallParticipantCallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.TransferToConferenceRequest), global::Jalvotro.Onehub.Api.V1.Conference.TransferToConferenceRequest.Parser, new[]{ "ConferenceCallRoomId", "CallIdToTransfer" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.CallNumberToConferenceRequest), global::Jalvotro.Onehub.Api.V1.Conference.CallNumberToConferenceRequest.Parser, new[]{ "ConferenceCallRoomId", "PhoneNumber" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.TransferToConferenceConsultationCallRequest), global::Jalvotro.Onehub.Api.V1.Conference.TransferToConferenceConsultationCallRequest.Parser, new[]{ "CallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.InitiateConferenceRequest), global::Jalvotro.Onehub.Api.V1.Conference.InitiateConferenceRequest.Parser, new[]{ "CallIds", "PhoneId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantDisconnectedEvent), global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCallParticipantDisconnectedEvent.Parser, new[]{ "ConferenceCallRoomId", "ConferenceCallParticipantCallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCall), global::Jalvotro.Onehub.Api.V1.Conference.ConferenceCall.Parser, new[]{ "ConferenceCallRoomId", "ConferenceCallParticipants" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
#pragma warning restore 1591, 0612, 3021, 8981
