/*
 * Defines four Protocol Buffers message classes for a multipart upload exchange: a chunk request
 * holding an upload ID, a part number and an optional byte count; a response holding one URL
 * string; and two requests holding an upload ID, the last one also an enum reason. Each class
 * reads and writes the binary wire format through IBufferMessage: WriteTo hands off to
 * InternalWriteTo, MergeFrom(CodedInputStream) hands off to InternalMergeFrom, and CalculateSize
 * must agree byte for byte with what InternalWriteTo emits. A field at its default value (empty
 * string or zero) is left off the wire, except UploadedBytes, whose presence is tracked by a bit
 * in _hasBits0. Unrecognized fields are kept in _unknownFields, so they survive a parse, a clone
 * and a rewrite. Descriptor links each class to its entry in the shared
 * FileExchangeEdgeNodeReflection descriptor.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages
namespace Jalvotro.Dorsator.Api.V1.Data.Exchange.Edgenode {
  /// <summary>
  /// Carries the upload ID as field 1, the part number as field 2 and an optional byte count as
  /// field 4. Only the byte count tracks presence separately from its value.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class NextChunkRequest : pb::IMessage<NextChunkRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One parser is shared by all callers, but its factory builds a fresh empty instance for each
    /// parse, so parsed messages never share field state.
    /// </summary>
    private static readonly pb::MessageParser<NextChunkRequest> _parser = new pb::MessageParser<NextChunkRequest>(() => new NextChunkRequest());
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Only bit 0 (mask 1) is used, and it records whether UploadedBytes was assigned. The copy
    /// constructor copies it, so a clone keeps that presence.
    /// </summary>
    private int _hasBits0;
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<NextChunkRequest> Parser { get { return _parser; } }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 selects this type's entry in the file descriptor's message list. The four classes
      // here use indices 0 to 3, one each.
      get { return global::Jalvotro.Dorsator.Api.V1.Data.Exchange.Edgenode.FileExchangeEdgeNodeReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NextChunkRequest() {
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NextChunkRequest(NextChunkRequest other) : this() {
      // Strings are immutable, so copying the references is enough. Unknown fields are cloned so
      // that later merges into the copy leave the original untouched.
      _hasBits0 = other._hasBits0;
      uploadId_ = other.uploadId_;
      partNumber_ = other.partNumber_;
      uploadedBytes_ = other.uploadedBytes_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NextChunkRequest Clone() {
      return new NextChunkRequest(this);
    }

    private string uploadId_ = "";
    public const int UploadIdFieldNumber = 1;

    public const int PartNumberFieldNumber = 2;
    private int partNumber_;
    public const int UploadedBytesFieldNumber = 4;
    /// <summary>
    /// Returned by the getter whenever bit 0 is clear, so an unset field reads as 0.
    /// </summary>
    private static readonly int UploadedBytesDefaultValue = 0;

    private int uploadedBytes_;
    public int UploadedBytes {
      // When the bit is clear the getter ignores uploadedBytes_, which may still hold a value from
      // before ClearUploadedBytes.
      get { if ((_hasBits0 & 1) != 0) { return uploadedBytes_; } else { return UploadedBytesDefaultValue; } }
      set {
        // Assigning 0 still sets the bit, so an explicit zero is serialized as tag 32 followed by
        // a one-byte 0, two bytes in all.
        _hasBits0 |= 1;
        uploadedBytes_ = value;
      }
    }
    /// <summary>Gets whether the "uploaded_bytes" field is set</summary>
    public bool HasUploadedBytes {
      get { return (_hasBits0 & 1) != 0; }
    }
    /// <summary>Clears the value of the "uploaded_bytes" field</summary>
    public void ClearUploadedBytes() {
      // Only the presence bit is cleared. The old number stays in uploadedBytes_, but the getter,
      // the writer and CalculateSize all skip it from then on.
      _hasBits0 &= ~1;
    }

    /// <summary>
    ///  The upload ID of the multipart upload
    /// </summary>
    public string UploadId {
      get { return uploadId_; }
      set {
        // Null is rejected with ArgumentNullException, so the field is never null. An empty string
        // stands for "not set" and is not written.
        uploadId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>
    ///  The 1:n part number of the chunk to upload
    /// </summary>
    public int PartNumber {
      get { return partNumber_; }
      set {
        // No range check is made. A value of 0 counts as unset and is not serialized, and a
        // negative value is accepted but costs 10 bytes on the wire as a sign-extended varint.
        partNumber_ = value;
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as NextChunkRequest);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(NextChunkRequest other) {
      // A null argument, including a failed cast from Equals(object), is never equal to this
      // message.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (UploadId != other.UploadId) return false;
      if (PartNumber != other.PartNumber) return false;
      // The comparison goes through the getters, so an unset UploadedBytes and one explicitly set
      // to 0 compare equal, even though only the second writes field 4.
      if (UploadedBytes != other.UploadedBytes) return false;
      // Unknown fields count toward equality, so two messages parsed from inputs with different
      // extra fields are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // The hash starts at 1, and each non-default field is XORed in. A message with no fields set
      // therefore hashes to 1.
      int hash = 1;
      if (UploadId.Length != 0) hash ^= UploadId.GetHashCode();
      if (PartNumber != 0) hash ^= PartNumber.GetHashCode();
      // When UploadedBytes is present with value 0, XOR with 0.GetHashCode() leaves the hash
      // unchanged. This keeps it consistent with Equals, which treats that case like an unset
      // field.
      if (HasUploadedBytes) hash ^= UploadedBytes.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Writes through the span-based path, which ends up in InternalWriteTo below.
      output.WriteRawMessage(this);
    }
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in ascending field-number order, and each is guarded by the same
      // condition CalculateSize uses, so the two stay in step.
      if (UploadId.Length != 0) {
        // Tag 10 is (1 << 3) | 2: field 1 with the length-delimited wire type.
        output.WriteRawTag(10);
        output.WriteString(UploadId);
      }
      if (PartNumber != 0) {
        // Tag 16 is (2 << 3) | 0: field 2 with the varint wire type.
        output.WriteRawTag(16);
        output.WriteInt32(PartNumber);
      }
      if (HasUploadedBytes) {
        // Tag 32 is (4 << 3) | 0: field 4 as a varint. It is written whenever the presence bit is
        // set, even for 0.
        output.WriteRawTag(32);
        output.WriteInt32(UploadedBytes);
      }
      if (_unknownFields != null) {
        // Preserved unknown fields go after the known ones, so a parse and rewrite round trip
        // keeps them.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (UploadId.Length != 0) {
        // Each term is one tag byte plus the encoded value. For UploadId "abc" that is 1 + (1
        // length byte + 3 UTF-8 bytes) = 5.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(UploadId);
      }
      if (PartNumber != 0) {
        // For PartNumber 300, ComputeInt32Size gives 2 because 300 needs two varint bytes, so this
        // adds 3. Together with "abc" the total is 8.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PartNumber);
      }
      if (HasUploadedBytes) {
        // A present UploadedBytes of 0 adds 1 + 1 = 2 bytes, matching the two bytes
        // InternalWriteTo emits.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(UploadedBytes);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(NextChunkRequest other) {
      // Merging null is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // A default value in other (an empty string or 0) never overwrites a value already set here,
      // so merging cannot clear a field.
      if (other.UploadId.Length != 0) {
        UploadId = other.UploadId;
      }
      if (other.PartNumber != 0) {
        PartNumber = other.PartNumber;
      }
      // Presence is copied even when the value is 0. After the merge, HasUploadedBytes is true
      // here whenever it was true in other.
      if (other.HasUploadedBytes) {
        UploadedBytes = other.UploadedBytes;
      }
      // Unknown fields from both messages are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      // Reads through the span-based path, which ends up in InternalMergeFrom below. The fields
      // read are merged into the current values rather than replacing the whole message.
      input.ReadRawMessage(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length limit, which ends the
      // loop.
      while ((tag = input.ReadTag()) != 0) {
      // The low three bits of a tag hold the wire type, and 4 marks the end of a group. Returning
      // here hands control back to the enclosing reader.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Any tag not matched below is kept, including a known field number sent with an
            // unexpected wire type. For example, field 2 as length-delimited arrives as tag 18 and
            // lands here.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If field 1 appears more than once, each read overwrites the last, so the final
            // occurrence wins.
            UploadId = input.ReadString();
            break;
          }
          case 16: {
            PartNumber = input.ReadInt32();
            break;
          }
          case 32: {
            // This goes through the setter, so the presence bit is set even when the value read is
            // 0.
            UploadedBytes = input.ReadInt32();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Carries a single string, the URL, as field 1, with no presence tracking. An empty string is
  /// not serialized.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class NextChunkResponse : pb::IMessage<NextChunkResponse>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<NextChunkResponse> _parser = new pb::MessageParser<NextChunkResponse>(() => new NextChunkResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<NextChunkResponse> Parser { get { return _parser; } }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 selects this type's entry in the shared file descriptor.
      get { return global::Jalvotro.Dorsator.Api.V1.Data.Exchange.Edgenode.FileExchangeEdgeNodeReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NextChunkResponse() {
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NextChunkResponse(NextChunkResponse other) : this() {
      // Copying the immutable string reference is enough. Unknown fields get their own copy.
      url_ = other.url_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NextChunkResponse Clone() {
      return new NextChunkResponse(this);
    }

    private string url_ = "";
    public const int UrlFieldNumber = 1;
    /// <summary>
    ///  the next URL where the client will upload the chunk
    /// </summary>
    public string Url {
      get { return url_; }
      set {
        // Null throws ArgumentNullException. Clearing the field means assigning the empty string.
        url_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as NextChunkResponse);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(NextChunkResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Uses ordinal string equality, then compares the preserved unknown fields.
      if (Url != other.Url) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // An empty Url contributes nothing, so a message with no fields set hashes to 1.
      if (Url.Length != 0) hash ^= Url.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Url.Length != 0) {
        // Tag 10 marks field 1 as length-delimited: a length varint, then the UTF-8 bytes.
        output.WriteRawTag(10);
        output.WriteString(Url);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (Url.Length != 0) {
        // For a 200-character ASCII URL, the length needs a two-byte varint, so the field costs 1
        // + 2 + 200 = 203 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Url);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(NextChunkResponse other) {
      if (other == null) {
        return;
      }
      // An empty Url in other leaves this message's Url unchanged.
      if (other.Url.Length != 0) {
        Url = other.Url;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 in the low three bits ends a group, so parsing of this message stops there.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // A repeated field 1 overwrites the earlier value, so the last occurrence wins.
            // ReadString decodes the bytes as UTF-8.
            Url = input.ReadString();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  ///  complete the upload
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class UploadDoneRequest : pb::IMessage<UploadDoneRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Holds only the upload ID as field 1, encoded exactly like Url in the response above. An
    /// empty string is not written.
    /// </summary>
    private static readonly pb::MessageParser<UploadDoneRequest> _parser = new pb::MessageParser<UploadDoneRequest>(() => new UploadDoneRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<UploadDoneRequest> Parser { get { return _parser; } }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 2 selects this type's entry in the shared file descriptor.
      get { return global::Jalvotro.Dorsator.Api.V1.Data.Exchange.Edgenode.FileExchangeEdgeNodeReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UploadDoneRequest() {
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UploadDoneRequest(UploadDoneRequest other) : this() {
      // Copying the string reference shares nothing that can change. Unknown fields are cloned so
      // each copy can diverge.
      uploadId_ = other.uploadId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UploadDoneRequest Clone() {
      return new UploadDoneRequest(this);
    }

    private string uploadId_ = "";
    public const int UploadIdFieldNumber = 1;
    /// <summary>
    ///  The upload ID of the multipart upload
    /// </summary>
    public string UploadId {
      get { return uploadId_; }
      set {
        // Null is rejected, so UploadId is never null. The empty string is the "not set" state.
        uploadId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as UploadDoneRequest);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(UploadDoneRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Two requests with the same UploadId but different preserved unknown fields are not equal.
      if (UploadId != other.UploadId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // An empty UploadId adds nothing to the hash, which stays 1 when no unknown fields are
      // present.
      if (UploadId.Length != 0) hash ^= UploadId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (UploadId.Length != 0) {
        // Tag 10 is field 1 with the length-delimited wire type. The string is written as a length
        // followed by its UTF-8 bytes.
        output.WriteRawTag(10);
        output.WriteString(UploadId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (UploadId.Length != 0) {
        // An ID of 36 ASCII characters costs 1 tag byte + 1 length byte + 36 = 38 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(UploadId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(UploadDoneRequest other) {
      if (other == null) {
        return;
      }
      // An empty UploadId in other is treated as unset and does not clear the current one.
      if (other.UploadId.Length != 0) {
        UploadId = other.UploadId;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      // An end-group wire type (4) stops parsing of this message.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If field 1 appears more than once, the last occurrence is kept.
            UploadId = input.ReadString();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  ///  abort the upload
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class AbortUploadRequest : pb::IMessage<AbortUploadRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Carries the upload ID as field 1 and an AbortUploadReason enum as field 2. Each parse starts
    /// from a fresh instance.
    /// </summary>
    private static readonly pb::MessageParser<AbortUploadRequest> _parser = new pb::MessageParser<AbortUploadRequest>(() => new AbortUploadRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<AbortUploadRequest> Parser { get { return _parser; } }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 3 selects this type's entry in the shared file descriptor.
      get { return global::Jalvotro.Dorsator.Api.V1.Data.Exchange.Edgenode.FileExchangeEdgeNodeReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AbortUploadRequest() {
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AbortUploadRequest(AbortUploadRequest other) : this() {
      uploadId_ = other.uploadId_;
      // The enum is a value type, so assignment copies it outright.
      abortUploadReason_ = other.abortUploadReason_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AbortUploadRequest Clone() {
      return new AbortUploadRequest(this);
    }

    private string uploadId_ = "";
    public const int UploadIdFieldNumber = 1;
    /// <summary>
    ///  The upload ID of the multipart upload
    /// </summary>
    public string UploadId {
      get { return uploadId_; }
      set {
        uploadId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    public const int AbortUploadReasonFieldNumber = 2;
    /// <summary>
    /// Starts at the enum value 0, which counts as unset and is never written.
    /// </summary>
    private AbortUploadReason abortUploadReason_;
    /// <summary>
    ///  The reason for aborting the upload
    /// </summary>
    public AbortUploadReason AbortUploadReason {
      get { return abortUploadReason_; }
      set {
        // No range check is made. C# enums hold any int, so values outside the declared members
        // are kept as is.
        abortUploadReason_ = value;
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as AbortUploadRequest);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(AbortUploadRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (UploadId != other.UploadId) return false;
      // Enum values are compared as their underlying numbers, so undeclared numeric values compare
      // correctly too.
      if (AbortUploadReason != other.AbortUploadReason) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (UploadId.Length != 0) hash ^= UploadId.GetHashCode();
      // The literal 0 converts to the enum type implicitly, so the value numbered 0 adds nothing
      // to the hash.
      if (AbortUploadReason != 0) hash ^= AbortUploadReason.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (UploadId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(UploadId);
      }
      // A reason of 0 is skipped on the wire, so a reader cannot tell "unset" from the enum member
      // numbered 0.
      if (AbortUploadReason != 0) {
        output.WriteRawTag(16);
        // Tag 16 is field 2 as a varint. The enum is written as its int value, and a negative
        // value costs 10 bytes.
        output.WriteEnum((int) AbortUploadReason);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (UploadId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(UploadId);
      }
      if (AbortUploadReason != 0) {
        // For a reason numbered 3, ComputeEnumSize gives 1, so this field adds 2 bytes.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) AbortUploadReason);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(AbortUploadRequest other) {
      if (other == null) {
        return;
      }
      if (other.UploadId.Length != 0) {
        UploadId = other.UploadId;
      }
      // A reason of 0 in other does not overwrite a non-zero reason already set here.
      if (other.AbortUploadReason != 0) {
        AbortUploadReason = other.AbortUploadReason;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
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
          case 10: {
            UploadId = input.ReadString();
            break;
          }
          case 16: {
            // ReadEnum returns the raw int, and the cast keeps numbers that have no named member,
            // so they survive a later rewrite unchanged.
            AbortUploadReason = (global::Jalvotro.Dorsator.Api.V1.Data.Exchange.Edgenode.AbortUploadReason) input.ReadEnum();
            break;
          }
        }
      }
    }
  }
#endregion
}

#endregion Designer generated code
