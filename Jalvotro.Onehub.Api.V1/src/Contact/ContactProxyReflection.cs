#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;
using pbr = global::Google.Protobuf.Reflection;

namespace Jalvotro.Onehub.Api.V1.Contact {
  /// <summary>
  /// Holds no instance state. The single descriptor it builds is shared by every thread and every
  /// caller in the app domain, so each read of Descriptor returns the same object instance.
  /// </summary>
  public static class ContactProxyReflection {
    /// <summary>
    /// Assigned only in the static constructor and never changed afterwards. If that constructor
    /// throws, the type fails to initialize, and every later access to Descriptor throws
    /// TypeInitializationException instead of returning null.
    /// </summary>
    private static Google.Protobuf.Reflection.FileDescriptor descriptor;
    /// <summary>
    /// A plain getter with no lazy logic of its own. The first read triggers the static
    /// constructor, so the value is fully built by the time it is returned. There is no setter, so
    /// outside code cannot replace the shared descriptor.
    /// </summary>
    public static Google.Protobuf.Reflection.FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Runs at most once. The runtime makes other threads that touch this class wait until it
    /// finishes, so concurrent first reads all see the same finished descriptor. Each dependency's
    /// Descriptor is read inside the argument list. That forces those classes to initialize first,
    /// so their descriptors exist before this file is resolved against them.
    /// </summary>
    static ContactProxyReflection() {
      // FromGeneratedCode parses the bytes, resolves the file against the dependency array, then
      // attaches the CLR type info. Both lists are matched by position. Dependencies must follow
      // the import order stored in the bytes, and the enum and message entries must follow the
      // order in which the bytes declare those types. Otherwise the build throws or pairs a class
      // with the wrong type. For example, GetContactsRequest names six properties, SearchTerm
      // through Offset, one per field in field order. Its four trailing nulls mean no oneofs,
      // nested enums, extensions or nested classes. ContactAttribute instead ends with an array
      // holding one null: a nested message that has no class of its own.
      descriptor =
          Google.Protobuf.Reflection.FileDescriptor.FromGeneratedCode(
              global::System.Convert.FromBase64String(
                  string.Concat(
                    "Chlwcm94eS9jb250YWN0X3Byb3h5LnByb3RvEhtnYW1tYS5vbmVodWIuYXBp",
                    "LnYxLmNvbnRhY3QaG2dvb2dsZS9wcm90b2J1Zi9lbXB0eS5wcm90bxoWdHlw",
                    "ZWRlZnMvY29udGFjdC5wcm90bxoZdHlwZWRlZnMvY29udGFjdF9pZC5wcm90",
                    "bxoedHlwZWRlZnMvb3JkZXJfZGlyZWN0aW9uLnByb3RvGhZ0eXBlZGVmcy91",
                    "c2VyX2lkLnByb3RvIoMCChJHZXRDb250YWN0c1JlcXVlc3QSEwoLc2VhcmNo",
                    "X3Rlcm0YASABKAkSOAoJZm9sZGVyX2lkGAIgASgLMiUuZ2FtbWEub25laHVi",
                    "LmFwaS52MS5jb250YWN0LkZvbGRlcklkEjsKCG9yZGVyX2J5GAMgASgOMiku",
                    "Z2FtbWEub25laHViLmFwaS52MS50eXBlcy5Db250YWN0T3JkZXJCeRJCCg9v",
                    "cmRlcl9kaXJlY3Rpb24YBCABKA4yKS5nYW1tYS5vbmVodWIuYXBpLnYxLnR5",
                    "cGVzLk9yZGVyRGlyZWN0aW9uEg0KBWxpbWl0GAUgASgFEg4KBm9mZnNldBgG",
                    "IAEoBSJNChFHZXRDb250YWN0UmVxdWVzdBI4Cgpjb250YWN0X2lkGAEgASgL",
                    "MiQuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Db250YWN0SWQiiwEKFENy",
                    "ZWF0ZUNvbnRhY3RSZXF1ZXN0EjkKBmJsb2NrcxgBIAMoCzIpLmdhbW1hLm9u",
                    "ZWh1Yi5hcGkudjEuY29udGFjdC5Db250YWN0QmxvY2sSOAoJZm9sZGVyX2lk",
                    "GAIgASgLMiUuZ2FtbWEub25laHViLmFwaS52MS5jb250YWN0LkZvbGRlcklk",
                    "Ik0KFFVwZGF0ZUNvbnRhY3RSZXF1ZXN0EjUKB2NvbnRhY3QYASABKAsyJC5n",
                    "YW1tYS5vbmVodWIuYXBpLnYxLmNvbnRhY3QuQ29udGFjdCJQChREZWxldGVD",
                    "b250YWN0UmVxdWVzdBI4Cgpjb250YWN0X2lkGAEgASgLMiQuZ2FtbWEub25l",
                    "aHViLmFwaS52MS50eXBlcy5Db250YWN0SWQiYgoTR2V0Q29udGFjdHNSZXNw",
                    "b25zZRI2Cghjb250YWN0cxgBIAMoCzIkLmdhbW1hLm9uZWh1Yi5hcGkudjEu",
                    "Y29udGFjdC5Db250YWN0EhMKC3RvdGFsX2NvdW50GAIgASgFIksKEkdldENv",
                    "bnRhY3RSZXNwb25zZRI1Cgdjb250YWN0GAEgASgLMiQuZ2FtbWEub25laHVi",
                    "LmFwaS52MS5jb250YWN0LkNvbnRhY3Qi3wEKEUdldFNjaGVtZVJlc3BvbnNl",
                    "EkAKDXN1bW1hcnlfYmxvY2sYASABKAsyKS5nYW1tYS5vbmVodWIuYXBpLnYx",
                    "LmNvbnRhY3QuQ29udGFjdEJsb2NrEkYKE3Bob25lX251bWJlcnNfYmxvY2sY",
                    "AiABKAsyKS5nYW1tYS5vbmVodWIuYXBpLnYxLmNvbnRhY3QuQ29udGFjdEJs",
                    "b2NrEkAKDWRldGFpbF9ibG9ja3MYAyADKAsyKS5nYW1tYS5vbmVodWIuYXBp",
                    "LnYxLmNvbnRhY3QuQ29udGFjdEJsb2NrIlEKEkdldEZvbGRlcnNSZXNwb25z",
                    "ZRI7Cgdmb2xkZXJzGAEgAygLMiouZ2FtbWEub25laHViLmFwaS52MS5jb250",
                    "YWN0LkNvbnRhY3RGb2xkZXIi+AIKB0NvbnRhY3QSOAoKY29udGFjdF9pZBgB",
                    "IAEoCzIkLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuQ29udGFjdElkEhcK",
                    "D2ludGVybmFsX251bWJlchgCIAEoCRIXCg9leHRlcm5hbF9udW1iZXIYAyAB",
                    "KAkSEwoLYXZhdGFyX2hhc2gYBCABKAkSMgoHdXNlcl9pZBgFIAEoCzIhLmdh",
                    "bW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuVXNlcklkEjkKBmJsb2NrcxgGIAMo",
                    "CzIpLmdhbW1hLm9uZWh1Yi5hcGkudjEuY29udGFjdC5Db250YWN0QmxvY2sS",
                    "OgoGZm9sZGVyGAcgASgLMiouZ2FtbWEub25laHViLmFwaS52MS5jb250YWN0",
                    "LkNvbnRhY3RGb2xkZXISEwoLaXNfZWRpdGFibGUYCCABKAgSFAoMaXNfZGVs",
                    "ZXRhYmxlGAkgASgIEhYKDmVkZ2Vfbm9kZV9uYW1lGAogASgJInUKDENvbnRh",
                    "Y3RCbG9jaxIMCgRuYW1lGAEgASgJEkEKCmF0dHJpYnV0ZXMYAiADKAsyLS5n",
                    "YW1tYS5vbmVodWIuYXBpLnYxLmNvbnRhY3QuQ29udGFjdEF0dHJpYnV0ZRIU",
                    "CgxyZXNvdXJjZV9rZXkYAyABKAkiqAIKEENvbnRhY3RBdHRyaWJ1dGUSQwoL",
                    "ZGlzcGxheV9rZXkYASABKA4yLi5nYW1tYS5vbmVodWIuYXBpLnYxLmNvbnRh",
                    "Y3QuQ29udGFjdERpc3BsYXlLZXkSDAoEbmFtZRgCIAEoCRINCgV2YWx1ZRgD",
                    "IAEoCRIZChFpMThuX2Rpc3BsYXlfbmFtZRgEIAEoCRJeChFhZGRpdGlvbmFs",
                    "X3ZhbHVlcxgFIAMoCzJDLmdhbW1hLm9uZWh1Yi5hcGkudjEuY29udGFjdC5D",
                    "b250YWN0QXR0cmlidXRlLkFkZGl0aW9uYWxWYWx1ZXNFbnRyeRo3ChVBZGRp",
                    "dGlvbmFsVmFsdWVzRW50cnkSCwoDa2V5GAEgASgJEg0KBXZhbHVlGAIgASgJ",
                    "OgI4ASKxAQoNQ29udGFjdEZvbGRlchI4Cglmb2xkZXJfaWQYASABKAsyJS5n",
                    "YW1tYS5vbmVodWIuYXBpLnYxLmNvbnRhY3QuRm9sZGVySWQSEwoLZm9sZGVy",
                    "X25hbWUYAiABKAkSPAoLZm9sZGVyX3R5cGUYAyABKA4yJy5nYW1tYS5vbmVo",
                    "dWIuYXBpLnYxLmNvbnRhY3QuRm9sZGVyVHlwZRITCgtpc193cml0YWJsZRgE",
                    "IAEoCCIWCghGb2xkZXJJZBIKCgJpZBgBIAEoCSrdBgoRQ29udGFjdERpc3Bs",
                    "YXlLZXkSIwofQ09OVEFDVF9ESVNQTEFZX0tFWV9VTlNQRUNJRklFRBAAEhwK",
                    "GENPTlRBQ1RfRElTUExBWV9LRVlfTkFNRRABEh8KG0NPTlRBQ1RfRElTUExB",
                    "WV9LRVlfU1VSTkFNRRACEiIKHkNPTlRBQ1RfRElTUExBWV9LRVlfU0FMVVRB",
                    "VElPThADEh0KGUNPTlRBQ1RfRElTUExBWV9LRVlfVElUTEUQBBIdChlDT05U",
                    "QUNUX0RJU1BMQVlfS0VZX0VNQUlMEAUSHwobQ09OVEFDVF9ESVNQTEFZX0tF",
                    "WV9DT1VOVFJZEAYSHAoYQ09OVEFDVF9ESVNQTEFZX0tFWV9DSVRZEAcSHQoZ",
                    "Q09OVEFDVF9ESVNQTEFZX0tFWV9TVEFURRAIEiMKH0NPTlRBQ1RfRElTUExB",
                    "WV9LRVlfUE9TVEFMX0NPREUQCRIeChpDT05UQUNUX0RJU1BMQVlfS0VZX1NU",
                    "UkVFVBAKEhsKF0NPTlRBQ1RfRElTUExBWV9LRVlfVVJMEAsSHwobQ09OVEFD",
                    "VF9ESVNQTEFZX0tFWV9DT01QQU5ZEAwSIQodQ09OVEFDVF9ESVNQTEFZX0tF",
                    "WV9NRVNTRU5HRVIQDRIgChxDT05UQUNUX0RJU1BMQVlfS0VZX0JJUlRIREFZ",
                    "EA4SHAoYQ09OVEFDVF9ESVNQTEFZX0tFWV9OT1RFEA8SIQodQ09OVEFDVF9E",
                    "SVNQTEFZX0tFWV9KT0JfVElUTEUQEBIkCiBDT05UQUNUX0RJU1BMQVlfS0VZ",
                    "X1BIT05FX05VTUJFUhAREiwKKENPTlRBQ1RfRElTUExBWV9LRVlfUFJJVkFU",
                    "RV9QSE9ORV9OVU1CRVIQEhIrCidDT05UQUNUX0RJU1BMQVlfS0VZX09GRklD",
                    "RV9QSE9ORV9OVU1CRVIQExIrCidDT05UQUNUX0RJU1BMQVlfS0VZX01PQklM",
                    "RV9QSE9ORV9OVU1CRVIQFBIiCh5DT05UQUNUX0RJU1BMQVlfS0VZX0ZBWF9O",
                    "VU1CRVIQFRIjCh9DT05UQUNUX0RJU1BMQVlfS0VZX0RFU0NSSVBUSU9OEBYS",
                    "JAogQ09OVEFDVF9ESVNQTEFZX0tFWV9VU0VSX0RFRklORUQQFyqhAQoKRm9s",
                    "ZGVyVHlwZRIbChdGT0xERVJfVFlQRV9VTlNQRUNJRklFRBAAEhYKEkZPTERF",
                    "Ul9UWVBFX1BVQkxJQxABEhcKE0ZPTERFUl9UWVBFX1BSSVZBVEUQAhIVChFG",
                    "T0xERVJfVFlQRV9VU0VSUxADEhYKEkZPTERFUl9UWVBFX05VTUJFUhAEEhYK",
                    "EkZPTERFUl9UWVBFX0NVU1RPTRAFMrEFCg5Db250YWN0U2VydmljZRJwCgtH",
                    "ZXRDb250YWN0cxIvLmdhbW1hLm9uZWh1Yi5hcGkudjEuY29udGFjdC5HZXRD",
                    "b250YWN0c1JlcXVlc3QaMC5nYW1tYS5vbmVodWIuYXBpLnYxLmNvbnRhY3Qu",
                    "R2V0Q29udGFjdHNSZXNwb25zZRJtCgpHZXRDb250YWN0Ei4uZ2FtbWEub25l",
                    "aHViLmFwaS52MS5jb250YWN0LkdldENvbnRhY3RSZXF1ZXN0Gi8uZ2FtbWEu",
                    "b25laHViLmFwaS52MS5jb250YWN0LkdldENvbnRhY3RSZXNwb25zZRJaCg1D",
                    "cmVhdGVDb250YWN0EjEuZ2FtbWEub25laHViLmFwaS52MS5jb250YWN0LkNy",
                    "ZWF0ZUNvbnRhY3RSZXF1ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5EloK",
                    "DVVwZGF0ZUNvbnRhY3QSMS5nYW1tYS5vbmVodWIuYXBpLnYxLmNvbnRhY3Qu",
                    "VXBkYXRlQ29udGFjdFJlcXVlc3QaFi5nb29nbGUucHJvdG9idWYuRW1wdHkS",
                    "WgoNRGVsZXRlQ29udGFjdBIxLmdhbW1hLm9uZWh1Yi5hcGkudjEuY29udGFj",
                    "dC5EZWxldGVDb250YWN0UmVxdWVzdBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0",
                    "eRJTCglHZXRTY2hlbWUSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaLi5nYW1t",
                    "YS5vbmVodWIuYXBpLnYxLmNvbnRhY3QuR2V0U2NoZW1lUmVzcG9uc2USVQoK",
                    "R2V0Rm9sZGVycxIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRovLmdhbW1hLm9u",
                    "ZWh1Yi5hcGkudjEuY29udGFjdC5HZXRGb2xkZXJzUmVzcG9uc2ViBnByb3Rv",
                    "Mw==")),
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.ContactReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.ContactIdReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.OrderDirectionReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.UserIdReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Jalvotro.Onehub.Api.V1.Contact.ContactDisplayKey), typeof(global::Jalvotro.Onehub.Api.V1.Contact.FolderType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Contact.GetContactsRequest), global::Jalvotro.Onehub.Api.V1.Contact.GetContactsRequest.Parser, new[]{ "SearchTerm", "FolderId", "OrderBy", "OrderDirection", "Limit", "Offset" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Contact.GetContactRequest), global::Jalvotro.Onehub.Api.V1.Contact.GetContactRequest.Parser, new[]{ "ContactId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Contact.CreateContactRequest), global::Jalvotro.Onehub.Api.V1.Contact.CreateContactRequest.Parser, new[]{ "Blocks", "FolderId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Contact.UpdateContactRequest), global::Jalvotro.Onehub.Api.V1.Contact.UpdateContactRequest.Parser, new[]{ "Contact" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Contact.DeleteContactRequest), global::Jalvotro.Onehub.Api.V1.Contact.DeleteContactRequest.Parser, new[]{ "ContactId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Contact.GetContactsResponse), global::Jalvotro.Onehub.Api.V1.Contact.GetContactsResponse.Parser, new[]{ "Contacts", "TotalCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Contact.GetContactResponse), global::Jalvotro.Onehub.Api.V1.Contact.GetContactResponse.Parser, new[]{ "Contact" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Contact.GetSchemeResponse), global::Jalvotro.Onehub.Api.V1.Contact.GetSchemeResponse.Parser, new[]{ "SummaryBlock", "PhoneNumbersBlock", "DetailBlocks" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Contact.GetFoldersResponse), global::Jalvotro.Onehub.Api.V1.Contact.GetFoldersResponse.Parser, new[]{ "Folders" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Contact.Contact), global::Jalvotro.Onehub.Api.V1.Contact.Contact.Parser, new[]{ "ContactId", "InternalNumber", "ExternalNumber", "AvatarHash", "UserId", "Blocks", "Folder", "IsEditable", "IsDeletable", "EdgeNodeName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Contact.ContactBlock), global::Jalvotro.Onehub.Api.V1.Contact.ContactBlock.Parser, new[]{ "Name", "Attributes", "ResourceKey" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Contact.ContactAttribute), global::Jalvotro.Onehub.Api.V1.Contact.ContactAttribute.Parser, new[]{ "DisplayKey", "Name", "Value", "I18NDisplayName", "AdditionalValues" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Contact.ContactFolder), global::Jalvotro.Onehub.Api.V1.Contact.ContactFolder.Parser, new[]{ "FolderId", "FolderName", "FolderType", "IsWritable" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Contact.FolderId), global::Jalvotro.Onehub.Api.V1.Contact.FolderId.Parser, new[]{ "Id" }, null, null, null, null)
          }));
    }
  }
}

#endregion Designer generated code
