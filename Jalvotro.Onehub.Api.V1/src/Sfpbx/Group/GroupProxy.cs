/*
 * Defines two protobuf request messages: GetGroupRequest, which carries one nested GroupId
 * message, and SearchGroupsRequest, which carries a search string and a repeated GroupSearchType
 * list. Each class finds its schema by index in GroupProxyReflection.Descriptor.MessageTypes.
 * WriteTo hands off to InternalWriteTo, which emits only non-default fields, and CalculateSize
 * repeats the same checks so size and output agree. MergeFrom(CodedInputStream) hands off to
 * InternalMergeFrom, a tag loop that keeps unrecognized fields in _unknownFields so that writing
 * the message out again carries them through. Equals and GetHashCode cover both the known fields
 * and the preserved unknown ones.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages
namespace Jalvotro.Onehub.Api.V1.Sfpbx.Group {
  /// <summary>
  /// The debugger shows the result of ToString, which is the diagnostic JSON built at ToString
  /// below.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class GetGroupRequest : pb::IMessage<GetGroupRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// This one shared parser builds an empty instance and then merges the input into it;
    /// GroupProxyReflection registers it for this type.
    /// </summary>
    private static readonly pb::MessageParser<GetGroupRequest> _parser = new pb::MessageParser<GetGroupRequest>(() => new GetGroupRequest());
    /// <summary>
    /// Stays null until a tag that this class does not handle is read; all the null checks below
    /// treat null as having no unknown fields.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<GetGroupRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 holds only while GetGroupRequest is the first message entry in the type table in
      // GroupProxyReflection.
      get { return global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupProxyReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetGroupRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetGroupRequest(GetGroupRequest other) : this() {
      // The nested GroupId is cloned rather than shared, so changing the copy leaves the source
      // untouched; a null field stays null.
      groupId_ = other.groupId_ != null ? other.groupId_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetGroupRequest Clone() {
      return new GetGroupRequest(this);
    }

    public const int GroupIdFieldNumber = 1;
    /// <summary>
    /// Null means the field is absent, and serialization, sizing and hashing all skip it.
    /// </summary>
    private global::Jalvotro.Onehub.Api.V1.Types.GroupId groupId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Jalvotro.Onehub.Api.V1.Types.GroupId GroupId {
      get { return groupId_; }
      set {
        // There is no null check, so assigning null clears the field.
        groupId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // `as` yields null for any other type, and the typed overload then returns false.
      return Equals(other as GetGroupRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(GetGroupRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals counts two nulls as equal and otherwise defers to GroupId.Equals.
      if (!object.Equals(GroupId, other.GroupId)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // The hash starts at 1 and XORs in each present part, so an absent GroupId leaves it
      // unchanged.
      if (groupId_ != null) hash ^= GroupId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage routes through IBufferMessage.InternalWriteTo below.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (groupId_ != null) {
        // Tag 10 is field 1 shifted left by 3 plus wire type 2, the length-delimited type: 1*8+2 =
        // 10.
        output.WriteRawTag(10);
        // Writes a length prefix followed by the nested message body.
        output.WriteMessage(GroupId);
      }
      if (_unknownFields != null) {
        // Unknown fields are appended after the known ones, whatever order they arrived in.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (groupId_ != null) {
        // The tag 10 fits in one varint byte; ComputeMessageSize already includes the length
        // prefix.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(GroupId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(GetGroupRequest other) {
      // Merging from null changes nothing.
      if (other == null) {
        return;
      }
      // The nested message is merged field by field rather than replaced, and an absent value in
      // other leaves this one as it was.
      if (other.groupId_ != null) {
        if (groupId_ == null) {
          GroupId = new global::Jalvotro.Onehub.Api.V1.Types.GroupId();
        }
        GroupId.MergeFrom(other.GroupId);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input for this message, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Wire type 4 marks the end of a group, so parsing stops here and returns control to
            // the enclosing reader.
            if ((tag & 7) == 4) {
              return;
            }
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Each time field 1 appears, it merges into the same GroupId instance, so split
          // occurrences combine instead of the last one winning.
          case 10: {
            if (groupId_ == null) {
              GroupId = new global::Jalvotro.Onehub.Api.V1.Types.GroupId();
            }
            input.ReadMessage(GroupId);
            break;
          }
        }
      }
    }
  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class SearchGroupsRequest : pb::IMessage<SearchGroupsRequest>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<SearchGroupsRequest> _parser = new pb::MessageParser<SearchGroupsRequest>(() => new SearchGroupsRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<SearchGroupsRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupProxyReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SearchGroupsRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SearchGroupsRequest(SearchGroupsRequest other) : this() {
      searchTerm_ = other.searchTerm_;
      // RepeatedField.Clone makes a new list, so appending to the copy does not change the
      // original; the string on the line above is shared because .NET strings are immutable.
      groupSearchTypes_ = other.groupSearchTypes_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SearchGroupsRequest Clone() {
      return new SearchGroupsRequest(this);
    }

    /// <summary>Field number for the "search_term" field.</summary>
    public const int SearchTermFieldNumber = 1;
    /// <summary>
    /// Starts as the empty string and can never become null, because the setter rejects null; that
    /// is why the Length checks below need no null test.
    /// </summary>
    private string searchTerm_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SearchTerm {
      get { return searchTerm_; }
      set {
        // CheckNotNull throws ArgumentNullException when given null.
        searchTerm_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "group_search_types" field.</summary>
    public const int GroupSearchTypesFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2 with wire type 2 (2*8+2), the packed form; the casts map enum values to
    /// and from ints, and a C# cast keeps ints that match no named member.
    /// </summary>
    private static readonly pb::FieldCodec<global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupSearchType> _repeated_groupSearchTypes_codec
        = pb::FieldCodec.ForEnum(18, x => (int) x, x => (global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupSearchType) x);
    /// <summary>
    /// The field is read-only and has no setter, so callers change the list in place through
    /// GroupSearchTypes.
    /// </summary>
    private readonly pbc::RepeatedField<global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupSearchType> groupSearchTypes_ = new pbc::RepeatedField<global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupSearchType>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::Jalvotro.Onehub.Api.V1.Sfpbx.Group.GroupSearchType> GroupSearchTypes {
      get { return groupSearchTypes_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as SearchGroupsRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SearchGroupsRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (SearchTerm != other.SearchTerm) return false;
      // RepeatedField.Equals compares the elements pairwise and in order.
      if(!groupSearchTypes_.Equals(other.groupSearchTypes_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // An empty term adds nothing to the hash, matching serialization, which skips it.
      if (SearchTerm.Length != 0) hash ^= SearchTerm.GetHashCode();
      hash ^= groupSearchTypes_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (SearchTerm.Length != 0) {
        // Tag 10 is field 1 with the length-delimited wire type (1*8+2).
        output.WriteRawTag(10);
        output.WriteString(SearchTerm);
      }
      // With the packed codec, the list is written as one tag 18, a length, and then the varints;
      // an empty list writes nothing.
      groupSearchTypes_.WriteTo(ref output, _repeated_groupSearchTypes_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (SearchTerm.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SearchTerm);
      }
      // Uses the same codec as the write path so the sizes match.
      size += groupSearchTypes_.CalculateSize(_repeated_groupSearchTypes_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SearchGroupsRequest other) {
      if (other == null) {
        return;
      }
      // An empty term in other does not overwrite this one, since proto3 cannot tell empty from
      // unset.
      if (other.SearchTerm.Length != 0) {
        SearchTerm = other.SearchTerm;
      }
      // Repeated fields are appended, not replaced: merging a two-entry list into a one-entry list
      // leaves three entries, in that order.
      groupSearchTypes_.Add(other.groupSearchTypes_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            if ((tag & 7) == 4) {
              return;
            }
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If field 1 appears more than once, the last value read wins.
            SearchTerm = input.ReadString();
            break;
          }
          // Both tag 18 (packed, 2*8+2) and tag 16 (one unpacked varint, 2*8+0) are accepted;
          // AddEntriesFrom chooses the decoding from the tag.
          case 18:
          case 16: {
            groupSearchTypes_.AddEntriesFrom(ref input, _repeated_groupSearchTypes_codec);
            break;
          }
        }
      }
    }
  }
  #endregion
}

#endregion Designer generated code
