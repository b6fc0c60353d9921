#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Jalvotro.Onehub.Api.V1.Voicemail {
  #region Messages
  /// <summary>
  ///request message for DownloadVoicemail call
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class DownloadVoicemailRequest : pb::IMessage<DownloadVoicemailRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One parser is shared per type, and its factory lambda makes a new empty
    /// DownloadVoicemailRequest for each parse, which InternalMergeFrom then fills, so each parse
    /// starts from an empty instance.
    /// </summary>
    private static readonly pb::MessageParser<DownloadVoicemailRequest> _parser = new pb::MessageParser<DownloadVoicemailRequest>(() => new DownloadVoicemailRequest());
    /// <summary>
    /// Holds fields read from the wire whose tags this type does not know. It stays null until one
    /// is seen, and every null check below treats null as having no unknown fields.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<DownloadVoicemailRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 picks this message from the reflection descriptor's list of message types, so the
      // index must follow the order the messages are declared there: 0 here, 1 for
      // GetVoicemailsRequest and 2 for GetVoicemailRequest.
      get { return global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailProxyReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DownloadVoicemailRequest() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DownloadVoicemailRequest(DownloadVoicemailRequest other) : this() {
      // The nested VoicemailId is cloned rather than shared, so changing the copy's identifier
      // later leaves the source unchanged; null stays null, meaning the field is absent.
      voicemailId_ = other.voicemailId_ != null ? other.voicemailId_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DownloadVoicemailRequest Clone() {
      return new DownloadVoicemailRequest(this);
    }

    /// <summary>Field number for the "voicemail_id" field.</summary>
    public const int VoicemailIdFieldNumber = 1;
    /// <summary>
    /// Backing field for field 1, where null means the field is not set. The setter stores any
    /// value, null included, without checks.
    /// </summary>
    private global::Jalvotro.Onehub.Api.V1.Types.VoicemailId voicemailId_;
    /// <summary>
    /// required: unique identifier of voicemail to download
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Jalvotro.Onehub.Api.V1.Types.VoicemailId VoicemailId {
      get { return voicemailId_; }
      set {
        voicemailId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // An object of any other type becomes null through the as cast, and the typed overload then
      // returns false.
      return Equals(other as DownloadVoicemailRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(DownloadVoicemailRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(VoicemailId, other.VoicemailId)) return false;
      // Two requests with the same identifier still differ if one carries unknown fields that the
      // other lacks.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each set part, so an instance with no identifier and no unknown
      // fields hashes to 1. Equal instances give equal hashes because Equals compares the same
      // parts.
      int hash = 1;
      if (voicemailId_ != null) hash ^= VoicemailId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Renders the message as JSON text, used by the debugger display attribute on the class and
      // handy for logs; fields at their default value are left out of that text.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Delegates to the span-based writer, which ends up in InternalWriteTo below.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (voicemailId_ != null) {
        // Tag 10 is field number 1 shifted left three bits (8) plus wire type 2 for a
        // length-delimited nested message; WriteMessage then writes the length prefix and the
        // identifier's bytes.
        output.WriteRawTag(10);
        output.WriteMessage(VoicemailId);
      }
      if (_unknownFields != null) {
        // Unknown fields go out after the known ones, so bytes that were read in but not
        // understood are written back unchanged.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (voicemailId_ != null) {
        // The 1 is the single tag byte, since a field number up to 15 encodes its tag in one byte,
        // and ComputeMessageSize adds the length prefix and the nested message's size. This total
        // must match what InternalWriteTo emits.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(VoicemailId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(DownloadVoicemailRequest other) {
      // Merging from null is a no-op rather than an error.
      if (other == null) {
        return;
      }
      if (other.voicemailId_ != null) {
        // An existing identifier is merged into field by field instead of being replaced, so a new
        // instance is created only when this side has none.
        if (voicemailId_ == null) {
          VoicemailId = new global::Jalvotro.Onehub.Api.V1.Types.VoicemailId();
        }
        VoicemailId.MergeFrom(other.VoicemailId);
      }
      // Unknown fields from both sides are combined. The helper returns the set to keep, which may
      // be a new one when this side had none.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Wraps the stream in a parse context and hands off to InternalMergeFrom; values already set
      // are kept unless the input overrides them.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, or of the current nested message's length,
      // which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      // The low three bits of a tag are its wire type, and 4 marks the end of a group. Reaching
      // one means this message was read inside a group, so control returns to the code reading
      // that group.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Any tag other than 10 is stored as an unknown field instead of failing, including
            // field 1 sent with the wrong wire type (for example tag 8).
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If field 1 appears more than once in the input, later occurrences merge into the
            // instance built by the first instead of replacing it.
            if (voicemailId_ == null) {
              VoicemailId = new global::Jalvotro.Onehub.Api.V1.Types.VoicemailId();
            }
            input.ReadMessage(VoicemailId);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  ///request message for GetVoicemails call
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class GetVoicemailsRequest : pb::IMessage<GetVoicemailsRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory gives each parse a new empty GetVoicemailsRequest to fill.
    /// </summary>
    private static readonly pb::MessageParser<GetVoicemailsRequest> _parser = new pb::MessageParser<GetVoicemailsRequest>(() => new GetVoicemailsRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<GetVoicemailsRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 is the second message type in the reflection descriptor, matching this type's
      // position among the three.
      get { return global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailProxyReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetVoicemailsRequest() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetVoicemailsRequest(GetVoicemailsRequest other) : this() {
      // The two Timestamps and the MailboxId are cloned so the copy owns its own nested messages;
      // the enums and ints below copy by value.
      filterFrom_ = other.filterFrom_ != null ? other.filterFrom_.Clone() : null;
      filterUntil_ = other.filterUntil_ != null ? other.filterUntil_.Clone() : null;
      mailboxId_ = other.mailboxId_ != null ? other.mailboxId_.Clone() : null;
      voicemailFolder_ = other.voicemailFolder_;
      orderBy_ = other.orderBy_;
      orderDirection_ = other.orderDirection_;
      limit_ = other.limit_;
      offset_ = other.offset_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetVoicemailsRequest Clone() {
      return new GetVoicemailsRequest(this);
    }

    /// <summary>Field number for the "filter_from" field.</summary>
    public const int FilterFromFieldNumber = 1;
    /// <summary>
    /// Null means no lower time bound is sent. The nested Timestamp holds seconds and nanos as
    /// defined by the well-known Timestamp type.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp filterFrom_;
    /// <summary>
    /// optional filter: return voicemails that has been left after this value
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp FilterFrom {
      get { return filterFrom_; }
      set {
        filterFrom_ = value;
      }
    }

    /// <summary>Field number for the "filter_until" field.</summary>
    public const int FilterUntilFieldNumber = 2;
    private global::Google.Protobuf.WellKnownTypes.Timestamp filterUntil_;
    /// <summary>
    /// optional filter: return voicemails that has been left before this value
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp FilterUntil {
      get { return filterUntil_; }
      set {
        filterUntil_ = value;
      }
    }

    /// <summary>Field number for the "mailbox_id" field.</summary>
    public const int MailboxIdFieldNumber = 3;
    private global::Jalvotro.Onehub.Api.V1.Types.MailboxId mailboxId_;
    /// <summary>
    /// required: id of mailbox to list voicemails from
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Jalvotro.Onehub.Api.V1.Types.MailboxId MailboxId {
      get { return mailboxId_; }
      set {
        mailboxId_ = value;
      }
    }

    /// <summary>Field number for the "voicemail_folder" field.</summary>
    public const int VoicemailFolderFieldNumber = 4;
    /// <summary>
    /// Starts at Undefined, the enum's zero value. Undefined is treated as unset everywhere below,
    /// so it is never written, never hashed and never overrides a value in MergeFrom.
    /// </summary>
    private global::Jalvotro.Onehub.Api.V1.Types.VoicemailFolder voicemailFolder_ = global::Jalvotro.Onehub.Api.V1.Types.VoicemailFolder.Undefined;
    /// <summary>
    /// optional filter: voicemail folder filter for voicemails
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Jalvotro.Onehub.Api.V1.Types.VoicemailFolder VoicemailFolder {
      get { return voicemailFolder_; }
      set {
        voicemailFolder_ = value;
      }
    }

    /// <summary>Field number for the "order_by" field.</summary>
    public const int OrderByFieldNumber = 5;
    /// <summary>
    /// Also starts at Undefined and, like the folder, is skipped on write, so a request that leaves
    /// it there carries no field 5 at all.
    /// </summary>
    private global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailOrderBy orderBy_ = global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailOrderBy.Undefined;
    /// <summary>
    /// required: Value of attribute to order result by
    /// (otherwise an unordered list is returned)
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailOrderBy OrderBy {
      get { return orderBy_; }
      set {
        orderBy_ = value;
      }
    }

    /// <summary>Field number for the "order_direction" field.</summary>
    public const int OrderDirectionFieldNumber = 6;
    private global::Jalvotro.Onehub.Api.V1.Types.OrderDirection orderDirection_ = global::Jalvotro.Onehub.Api.V1.Types.OrderDirection.Undefined;
    /// <summary>
    /// optional: Direction / Order of voicemails
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Jalvotro.Onehub.Api.V1.Types.OrderDirection OrderDirection {
      get { return orderDirection_; }
      set {
        orderDirection_ = value;
      }
    }

    /// <summary>Field number for the "limit" field.</summary>
    public const int LimitFieldNumber = 7;
    /// <summary>
    /// Zero is the unset value, so a Limit of 0 is never written and a reader cannot tell an
    /// explicit 0 from an absent field 7.
    /// </summary>
    private int limit_;
    /// <summary>
    /// optional: Limit number of returned voicemails (default: 10)
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Limit {
      get { return limit_; }
      set {
        limit_ = value;
      }
    }

    /// <summary>Field number for the "offset" field.</summary>
    public const int OffsetFieldNumber = 8;
    /// <summary>
    /// Follows the same zero-means-unset rule as Limit. Negative values are stored and sent as
    /// given, with no range check here.
    /// </summary>
    private int offset_;
    /// <summary>
    /// optional: Start fetching voicemails found at given offset (default: 0)
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Offset {
      get { return offset_; }
      set {
        offset_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GetVoicemailsRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(GetVoicemailsRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Nested messages compare by value through object.Equals, which treats two nulls as equal
      // and a single null as unequal.
      if (!object.Equals(FilterFrom, other.FilterFrom)) return false;
      if (!object.Equals(FilterUntil, other.FilterUntil)) return false;
      if (!object.Equals(MailboxId, other.MailboxId)) return false;
      // Enum and int fields compare by plain value, and the first mismatch returns false without
      // checking the rest.
      if (VoicemailFolder != other.VoicemailFolder) return false;
      if (OrderBy != other.OrderBy) return false;
      if (OrderDirection != other.OrderDirection) return false;
      if (Limit != other.Limit) return false;
      if (Offset != other.Offset) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Each part is XORed in only when set, matching the write rules. For example, a request with
      // only Limit = 3 hashes to 1 ^ 3 = 2, since an int's hash is its own value.
      int hash = 1;
      if (filterFrom_ != null) hash ^= FilterFrom.GetHashCode();
      if (filterUntil_ != null) hash ^= FilterUntil.GetHashCode();
      if (mailboxId_ != null) hash ^= MailboxId.GetHashCode();
      if (VoicemailFolder != global::Jalvotro.Onehub.Api.V1.Types.VoicemailFolder.Undefined) hash ^= VoicemailFolder.GetHashCode();
      if (OrderBy != global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailOrderBy.Undefined) hash ^= OrderBy.GetHashCode();
      if (OrderDirection != global::Jalvotro.Onehub.Api.V1.Types.OrderDirection.Undefined) hash ^= OrderDirection.GetHashCode();
      if (Limit != 0) hash ^= Limit.GetHashCode();
      if (Offset != 0) hash ^= Offset.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields go out in ascending field-number order, each only when set: nested messages when
      // non-null, enums when not Undefined and ints when not 0.
      if (filterFrom_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(FilterFrom);
      }
      if (filterUntil_ != null) {
        // Tag 18 is field 2 << 3 (16) plus wire type 2, for a length-delimited Timestamp.
        output.WriteRawTag(18);
        output.WriteMessage(FilterUntil);
      }
      if (mailboxId_ != null) {
        // Tag 26 is field 3 << 3 (24) plus wire type 2.
        output.WriteRawTag(26);
        output.WriteMessage(MailboxId);
      }
      if (VoicemailFolder != global::Jalvotro.Onehub.Api.V1.Types.VoicemailFolder.Undefined) {
        // Tag 32 is field 4 << 3 with wire type 0, a varint, and the enum travels as its int
        // value.
        output.WriteRawTag(32);
        output.WriteEnum((int) VoicemailFolder);
      }
      if (OrderBy != global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailOrderBy.Undefined) {
        output.WriteRawTag(40);
        output.WriteEnum((int) OrderBy);
      }
      if (OrderDirection != global::Jalvotro.Onehub.Api.V1.Types.OrderDirection.Undefined) {
        output.WriteRawTag(48);
        output.WriteEnum((int) OrderDirection);
      }
      if (Limit != 0) {
        // Tag 56 is field 7 << 3 plus wire type 0, followed by Limit as a varint.
        output.WriteRawTag(56);
        output.WriteInt32(Limit);
      }
      if (Offset != 0) {
        // Tag 64 is field 8 << 3, a varint. A negative Offset is written as a ten-byte varint,
        // since Int32 values are sign-extended to 64 bits on the wire.
        output.WriteRawTag(64);
        output.WriteInt32(Offset);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Adds one tag byte plus the value's size for each field that InternalWriteTo would write,
      // under the same conditions, so the result equals the byte count written.
      int size = 0;
      if (filterFrom_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(FilterFrom);
      }
      if (filterUntil_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(FilterUntil);
      }
      if (mailboxId_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(MailboxId);
      }
      if (VoicemailFolder != global::Jalvotro.Onehub.Api.V1.Types.VoicemailFolder.Undefined) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) VoicemailFolder);
      }
      if (OrderBy != global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailOrderBy.Undefined) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) OrderBy);
      }
      if (OrderDirection != global::Jalvotro.Onehub.Api.V1.Types.OrderDirection.Undefined) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) OrderDirection);
      }
      if (Limit != 0) {
        // Worked cases: Limit = 10 costs 1 + 1 = 2 bytes, Limit = 300 costs 1 + 2 = 3 bytes, and
        // Limit = -1 costs 1 + 10 = 11 bytes.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Limit);
      }
      if (Offset != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Offset);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(GetVoicemailsRequest other) {
      if (other == null) {
        return;
      }
      // Nested messages merge into this side's instance rather than replacing it. With the usual
      // proto3 merge of Timestamp, an incoming FilterFrom with zero nanos keeps this side's nanos
      // while taking its seconds.
      if (other.filterFrom_ != null) {
        if (filterFrom_ == null) {
          FilterFrom = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        FilterFrom.MergeFrom(other.FilterFrom);
      }
      if (other.filterUntil_ != null) {
        if (filterUntil_ == null) {
          FilterUntil = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        FilterUntil.MergeFrom(other.FilterUntil);
      }
      if (other.mailboxId_ != null) {
        if (mailboxId_ == null) {
          MailboxId = new global::Jalvotro.Onehub.Api.V1.Types.MailboxId();
        }
        MailboxId.MergeFrom(other.MailboxId);
      }
      // Scalars and enums overwrite only when the other side holds a non-default value, so merging
      // a request whose folder is Undefined leaves this side's folder as it was.
      if (other.VoicemailFolder != global::Jalvotro.Onehub.Api.V1.Types.VoicemailFolder.Undefined) {
        VoicemailFolder = other.VoicemailFolder;
      }
      if (other.OrderBy != global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailOrderBy.Undefined) {
        OrderBy = other.OrderBy;
      }
      if (other.OrderDirection != global::Jalvotro.Onehub.Api.V1.Types.OrderDirection.Undefined) {
        OrderDirection = other.OrderDirection;
      }
      // Because 0 counts as unset, MergeFrom can never reset Limit or Offset to 0; merging a Limit
      // of 0 into a Limit of 25 leaves 25.
      if (other.Limit != 0) {
        Limit = other.Limit;
      }
      if (other.Offset != 0) {
        Offset = other.Offset;
      }
      // Unknown fields from both requests are kept together after the merge.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Reads tags until ReadTag returns 0 at the end of this message's bytes, and the cases use
      // the same tag values that InternalWriteTo writes.
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Unrecognised tags, including known field numbers with an unexpected wire type, are
            // kept as unknown fields so they are written back later.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (filterFrom_ == null) {
              FilterFrom = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            // A repeated field 1 merges into the Timestamp already read instead of replacing it.
            input.ReadMessage(FilterFrom);
            break;
          }
          case 18: {
            if (filterUntil_ == null) {
              FilterUntil = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(FilterUntil);
            break;
          }
          case 26: {
            if (mailboxId_ == null) {
              MailboxId = new global::Jalvotro.Onehub.Api.V1.Types.MailboxId();
            }
            input.ReadMessage(MailboxId);
            break;
          }
          case 32: {
            // The varint is cast straight to the enum, so a number with no named member is still
            // stored and round-trips unchanged, even though it matches no named value.
            VoicemailFolder = (global::Jalvotro.Onehub.Api.V1.Types.VoicemailFolder) input.ReadEnum();
            break;
          }
          case 40: {
            OrderBy = (global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailOrderBy) input.ReadEnum();
            break;
          }
          case 48: {
            OrderDirection = (global::Jalvotro.Onehub.Api.V1.Types.OrderDirection) input.ReadEnum();
            break;
          }
          case 56: {
            // For ints the last occurrence in the input wins, overwriting earlier values of field
            // 7.
            Limit = input.ReadInt32();
            break;
          }
          case 64: {
            Offset = input.ReadInt32();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  ///request message for GetVoicemail call
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class GetVoicemailRequest : pb::IMessage<GetVoicemailRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser for GetVoicemailRequest, and each parse starts from a new empty instance.
    /// </summary>
    private static readonly pb::MessageParser<GetVoicemailRequest> _parser = new pb::MessageParser<GetVoicemailRequest>(() => new GetVoicemailRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<GetVoicemailRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 2 is the third message type in the reflection descriptor.
      get { return global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailProxyReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetVoicemailRequest() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetVoicemailRequest(GetVoicemailRequest other) : this() {
      // The identifier is cloned, so a copy and its source never share a VoicemailId instance.
      voicemailId_ = other.voicemailId_ != null ? other.voicemailId_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetVoicemailRequest Clone() {
      return new GetVoicemailRequest(this);
    }

    /// <summary>Field number for the "voicemail_id" field.</summary>
    public const int VoicemailIdFieldNumber = 1;
    private global::Jalvotro.Onehub.Api.V1.Types.VoicemailId voicemailId_;
    /// <summary>
    /// required: unique identifier of voicemail to get info on
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Jalvotro.Onehub.Api.V1.Types.VoicemailId VoicemailId {
      get { return voicemailId_; }
      set {
        voicemailId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // Although this type has the same shape as DownloadVoicemailRequest, an instance of one
      // never equals an instance of the other, because the as cast yields null.
      return Equals(other as GetVoicemailRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(GetVoicemailRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(VoicemailId, other.VoicemailId)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // An empty request hashes to 1; otherwise the result is 1 XOR the identifier's hash, further
      // XORed with the unknown fields' hash if there are any.
      if (voicemailId_ != null) hash ^= VoicemailId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (voicemailId_ != null) {
        // Tag 10 marks field 1 as a length-delimited message, the same bytes
        // DownloadVoicemailRequest writes for its identifier, so either request's bytes parse as
        // the other.
        output.WriteRawTag(10);
        output.WriteMessage(VoicemailId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (voicemailId_ != null) {
        // One tag byte plus the length-prefixed identifier, so a request with no identifier and no
        // unknown fields sizes to 0 bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(VoicemailId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(GetVoicemailRequest other) {
      if (other == null) {
        return;
      }
      // The identifier merges into this side's instance, which is created on demand; a null other
      // has already returned above.
      if (other.voicemailId_ != null) {
        if (voicemailId_ == null) {
          VoicemailId = new global::Jalvotro.Onehub.Api.V1.Types.VoicemailId();
        }
        VoicemailId.MergeFrom(other.VoicemailId);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Field 1 arrives as a length-delimited message, and repeats merge into the identifier
          // read first.
          case 10: {
            if (voicemailId_ == null) {
              VoicemailId = new global::Jalvotro.Onehub.Api.V1.Types.VoicemailId();
            }
            input.ReadMessage(VoicemailId);
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code
