/*
 * Builds and exposes the protobuf FileDescriptor for the group proxy schema. The static
 * constructor decodes an embedded Base64 serialized descriptor. It then links that descriptor to
 * the descriptors it depends on and to a table that maps each enum and message to its CLR type,
 * parser and property names. Message classes such as GetGroupRequest and SearchGroupsRequest look
 * up their own descriptor by position in Descriptor.MessageTypes, so the order of that table has
 * to match the order of the schema. All of this runs once, the first time the class is used, and
 * descriptor is assigned nowhere else.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Sfpbx.Group {

  /// <summary>Holder for reflection information generated from proxy/group_proxy.proto</summary>
  public static class GroupProxyReflection {

    #region Descriptor
    /// <summary>File descriptor for proxy/group_proxy.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // C# runs the static constructor before this getter can execute, so callers never see the
      // unset field.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only by the static constructor; it is null only while that constructor is running.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this at most once per type. If it throws, for example because the
    /// descriptor bytes fail to parse, every later access to the class throws
    /// TypeInitializationException.
    /// </summary>
    static GroupProxyReflection() {
      // string.Concat joins the chunks into one Base64 string, and FromBase64String throws
      // FormatException if that text is not valid Base64.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Chdwcm94eS9ncm91cF9wcm94eS5wcm90bxIfZ2FtbWEub25laHViLmFwaS52",
            "MS5zZnBieC5ncm91cBobZ29vZ2xlL3Byb3RvYnVmL2VtcHR5LnByb3RvGhR0",
            "eXBlZGVmcy9ncm91cC5wcm90bxoXdHlwZWRlZnMvZ3JvdXBfaWQucHJvdG8i",
            "RwoPR2V0R3JvdXBSZXF1ZXN0EjQKCGdyb3VwX2lkGAEgASgLMiIuZ2FtbWEu",
            "b25laHViLmFwaS52MS50eXBlcy5Hcm91cElkIngKE1NlYXJjaEdyb3Vwc1Jl",
            "cXVlc3QSEwoLc2VhcmNoX3Rlcm0YASABKAkSTAoSZ3JvdXBfc2VhcmNoX3R5",
            "cGVzGAIgAygOMjAuZ2FtbWEub25laHViLmFwaS52MS5zZnBieC5ncm91cC5H",
            "cm91cFNlYXJjaFR5cGUiSwoTTG9nT25Ub0dyb3VwUmVxdWVzdBI0Cghncm91",
            "cF9pZBgBIAEoCzIiLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMuR3JvdXBJ",
            "ZCJOChZMb2dPZmZGcm9tR3JvdXBSZXF1ZXN0EjQKCGdyb3VwX2lkGAEgASgL",
            "MiIuZ2FtbWEub25laHViLmFwaS52MS50eXBlcy5Hcm91cElkImcKGEdyb3Vw",
            "TWVtYmVyc2hpcHNSZXNwb25zZRJLChFncm91cF9tZW1iZXJzaGlwcxgBIAMo",
            "CzIwLmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYnguZ3JvdXAuR3JvdXBNZW1i",
            "ZXJzaGlwIkAKDUdyb3VwUmVzcG9uc2USLwoFZ3JvdXAYASABKAsyIC5nYW1t",
            "YS5vbmVodWIuYXBpLnYxLnR5cGVzLkdyb3VwIkgKFFNlYXJjaEdyb3Vwc1Jl",
            "c3BvbnNlEjAKBmdyb3VwcxgBIAMoCzIgLmdhbW1hLm9uZWh1Yi5hcGkudjEu",
            "dHlwZXMuR3JvdXAihgQKEkdyb3VwRXZlbnRSZXNwb25zZRJMCg5hZGRlZF90",
            "b19ncm91cBgBIAEoCzIyLmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYnguZ3Jv",
            "dXAuQWRkZWRUb0dyb3VwRXZlbnRIABJUChJyZW1vdmVkX2Zyb21fZ3JvdXAY",
            "AiABKAsyNi5nYW1tYS5vbmVodWIuYXBpLnYxLnNmcGJ4Lmdyb3VwLlJlbW92",
            "ZWRGcm9tR3JvdXBFdmVudEgAElQKEmdyb3VwX25hbWVfY2hhbmdlZBgDIAEo",
            "CzI2LmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYnguZ3JvdXAuR3JvdXBOYW1l",
            "Q2hhbmdlZEV2ZW50SAASQwoJbG9nZ2VkX29uGAQgASgLMi4uZ2FtbWEub25l",
            "aHViLmFwaS52MS5zZnBieC5ncm91cC5Mb2dnZWRPbkV2ZW50SAASRQoKbG9n",
            "Z2VkX29mZhgFIAEoCzIvLmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYnguZ3Jv",
            "dXAuTG9nZ2VkT2ZmRXZlbnRIABJaChJ2aXNpYmlsaXR5X2NoYW5nZWQYBiAB",
            "KAsyPC5nYW1tYS5vbmVodWIuYXBpLnYxLnNmcGJ4Lmdyb3VwLkdyb3VwVmlz",
            "aWJpbGl0eUNoYW5nZWRFdmVudEgAQg4KDGdyb3VwX2V2ZW50cyKLAQoPR3Jv",
            "dXBNZW1iZXJzaGlwEjQKCGdyb3VwX2lkGAEgASgLMiIuZ2FtbWEub25laHVi",
            "LmFwaS52MS50eXBlcy5Hcm91cElkEgwKBG5hbWUYAiABKAkSEAoIbG9nZ2Vk",
            "T24YAyABKAgSDwoHdmlzaWJsZRgEIAEoCBIRCglyZWFkX29ubHkYBSABKAgi",
            "YAoRQWRkZWRUb0dyb3VwRXZlbnQSSwoRZ3JvdXBfbWVtYmVyc2hpcHMYASAD",
            "KAsyMC5nYW1tYS5vbmVodWIuYXBpLnYxLnNmcGJ4Lmdyb3VwLkdyb3VwTWVt",
            "YmVyc2hpcCJNChVSZW1vdmVkRnJvbUdyb3VwRXZlbnQSNAoIZ3JvdXBfaWQY",
            "ASABKAsyIi5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLkdyb3VwSWQiWwoV",
            "R3JvdXBOYW1lQ2hhbmdlZEV2ZW50EjQKCGdyb3VwX2lkGAEgASgLMiIuZ2Ft",
            "bWEub25laHViLmFwaS52MS50eXBlcy5Hcm91cElkEgwKBG5hbWUYAiABKAki",
            "RQoNTG9nZ2VkT25FdmVudBI0Cghncm91cF9pZBgBIAEoCzIiLmdhbW1hLm9u",
            "ZWh1Yi5hcGkudjEudHlwZXMuR3JvdXBJZCJGCg5Mb2dnZWRPZmZFdmVudBI0",
            "Cghncm91cF9pZBgBIAEoCzIiLmdhbW1hLm9uZWh1Yi5hcGkudjEudHlwZXMu",
            "R3JvdXBJZCJ9ChtHcm91cFZpc2liaWxpdHlDaGFuZ2VkRXZlbnQSNAoIZ3Jv",
            "dXBfaWQYASABKAsyIi5nYW1tYS5vbmVodWIuYXBpLnYxLnR5cGVzLkdyb3Vw",
            "SWQSEgoKaXNfdmlzaWJsZRgCIAEoCBIUCgxpc19yZWFkX29ubHkYAyABKAgq",
            "dAoPR3JvdXBTZWFyY2hUeXBlEiEKHUdST1VQX1NFQVJDSF9UWVBFX1VOU1BF",
            "Q0lGSUVEEAASGgoWR1JPVVBfU0VBUkNIX1RZUEVfTkFNRRABEiIKHkdST1VQ",
            "X1NFQVJDSF9UWVBFX1BIT05FX05VTUJFUhACMowFCgxHcm91cFNlcnZpY2US",
            "aAoTR2V0R3JvdXBNZW1iZXJzaGlwcxIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0",
            "eRo5LmdhbW1hLm9uZWh1Yi5hcGkudjEuc2ZwYnguZ3JvdXAuR3JvdXBNZW1i",
            "ZXJzaGlwc1Jlc3BvbnNlEmwKCEdldEdyb3VwEjAuZ2FtbWEub25laHViLmFw",
            "aS52MS5zZnBieC5ncm91cC5HZXRHcm91cFJlcXVlc3QaLi5nYW1tYS5vbmVo",
            "dWIuYXBpLnYxLnNmcGJ4Lmdyb3VwLkdyb3VwUmVzcG9uc2USewoMU2VhcmNo",
            "R3JvdXBzEjQuZ2FtbWEub25laHViLmFwaS52MS5zZnBieC5ncm91cC5TZWFy",
            "Y2hHcm91cHNSZXF1ZXN0GjUuZ2FtbWEub25laHViLmFwaS52MS5zZnBieC5n",
            "cm91cC5TZWFyY2hHcm91cHNSZXNwb25zZRJcCgxMb2dPblRvR3JvdXASNC5n",
            "YW1tYS5vbmVodWIuYXBpLnYxLnNmcGJ4Lmdyb3VwLkxvZ09uVG9Hcm91cFJl",
            "cXVlc3QaFi5nb29nbGUucHJvdG9idWYuRW1wdHkSYgoPTG9nT2ZmRnJvbUdy",
            "b3VwEjcuZ2FtbWEub25laHViLmFwaS52MS5zZnBieC5ncm91cC5Mb2dPZmZG",
            "cm9tR3JvdXBSZXF1ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5EmUKFFN1",
            "YnNjcmliZUdyb3VwRXZlbnRzEhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5GjMu",
            "Z2FtbWEub25laHViLmFwaS52MS5zZnBieC5ncm91cC5Hcm91cEV2ZW50UmVz",
            "cG9uc2UwAWIGcHJvdG8z"));
      // FromGeneratedCode parses the bytes and resolves type references against the three
      // dependency descriptors listed; reading their Descriptor properties initializes those
      // classes first. The type-info tree names the single enum, GroupSearchType, and then fifteen
      // messages in schema order, each with its CLR type, parser and property names for
      // reflection-based tools. GroupEventResponse also declares the oneof GroupEvents, which
      // spans its six event properties. A new message needs an entry at the position that matches
      // the schema, or the index-based Descriptor lookups in the message classes resolve to the
      // wrong type.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.GroupReflection.Descriptor, global::Jalvotro.Onehub.Api.V1.Types.GroupIdReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupSearchType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GetGroupRequest), global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GetGroupRequest.Parser, new[]{ "GroupId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.SearchGroupsRequest), global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.SearchGroupsRequest.Parser, new[]{ "SearchTerm", "GroupSearchTypes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.LogOnToGroupRequest), global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.LogOnToGroupRequest.Parser, new[]{ "GroupId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.LogOffFromGroupRequest), global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.LogOffFromGroupRequest.Parser, new[]{ "GroupId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupMembershipsResponse), global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupMembershipsResponse.Parser, new[]{ "GroupMemberships" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupResponse), global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupResponse.Parser, new[]{ "Group" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.SearchGroupsResponse), global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.SearchGroupsResponse.Parser, new[]{ "Groups" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupEventResponse), global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupEventResponse.Parser, new[]{ "AddedToGroup", "RemovedFromGroup", "GroupNameChanged", "LoggedOn", "LoggedOff", "VisibilityChanged" }, new[]{ "GroupEvents" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupMembership), global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupMembership.Parser, new[]{ "GroupId", "Name", "LoggedOn", "Visible", "ReadOnly" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.AddedToGroupEvent), global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.AddedToGroupEvent.Parser, new[]{ "GroupMemberships" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.RemovedFromGroupEvent), global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.RemovedFromGroupEvent.Parser, new[]{ "GroupId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupNameChangedEvent), global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupNameChangedEvent.Parser, new[]{ "GroupId", "Name" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.LoggedOnEvent), global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.LoggedOnEvent.Parser, new[]{ "GroupId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.LoggedOffEvent), global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.LoggedOffEvent.Parser, new[]{ "GroupId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupVisibilityChangedEvent), global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupVisibilityChangedEvent.Parser, new[]{ "GroupId", "IsVisible", "IsReadOnly" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
