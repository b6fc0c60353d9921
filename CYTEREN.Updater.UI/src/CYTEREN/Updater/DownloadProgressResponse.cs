/*
 * Holds one download progress report as a protobuf message with five scalar fields: an int
 * progress value, bytes received, total bytes, and finished and error flags. Writing goes from
 * WriteTo into InternalWriteTo, and reading goes from MergeFrom(CodedInputStream) into
 * InternalMergeFrom. CalculateSize must predict exactly the bytes that InternalWriteTo emits.
 * Fields left at zero or false are never written, so on the wire an unset field and a default
 * field look the same. Tags the reader does not recognise are kept in _unknownFields and written
 * back out, so they survive a read-and-rewrite round trip.
 */
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace CYTEREN.Updater
{

[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class DownloadProgressResponse : pb::IMessage<DownloadProgressResponse>
    , pb::IBufferMessage
{
  /// <summary>
  /// A single shared parser; its factory builds an empty instance for each parse, which is then
  /// filled through MergeFrom.
  /// </summary>
  private static readonly pb::MessageParser<DownloadProgressResponse> _parser = new pb::MessageParser<DownloadProgressResponse>(() => new DownloadProgressResponse());
  /// <summary>
  /// Collects input fields whose tag matches none of the five known cases; it stays null until the
  /// first such field arrives.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pb::MessageParser<DownloadProgressResponse> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Takes this message's descriptor as entry 6 of the message types listed by UpdateReflection's
    // file descriptor.
    get { return UpdateReflection.Descriptor.MessageTypes[6]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public DownloadProgressResponse() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public DownloadProgressResponse(DownloadProgressResponse other) : this() {
    // All five fields are value types, so plain assignment gives an independent copy; only the
    // unknown field set needs its own clone.
    progress_ = other.progress_;
    bytesReceived_ = other.bytesReceived_;
    totalBytes_ = other.totalBytes_;
    isDownloadFinished_ = other.isDownloadFinished_;
    errorOccurred_ = other.errorOccurred_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public DownloadProgressResponse Clone() {
    // Returns a deep copy through the copy constructor, so later changes to the copy do not reach
    // this instance.
    return new DownloadProgressResponse(this);
  }

  /// <summary>Field number for the "progress" field.</summary>
  public const int ProgressFieldNumber = 1;
  /// <summary>
  /// Setters store any int without checks; a stored 0 means the field is left out when the message
  /// is written.
  /// </summary>
  private int progress_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public int Progress {
    get { return progress_; }
    set {
      progress_ = value;
    }
  }

  /// <summary>Field number for the "bytesReceived" field.</summary>
  public const int BytesReceivedFieldNumber = 2;
  /// <summary>
  /// A value of 0 counts as unset and is skipped by writing, sizing, hashing and merging alike.
  /// </summary>
  private long bytesReceived_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public long BytesReceived {
    get { return bytesReceived_; }
    set {
      bytesReceived_ = value;
    }
  }

  /// <summary>Field number for the "totalBytes" field.</summary>
  public const int TotalBytesFieldNumber = 3;
  private long totalBytes_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public long TotalBytes {
    get { return totalBytes_; }
    set {
      totalBytes_ = value;
    }
  }

  /// <summary>Field number for the "isDownloadFinished" field.</summary>
  public const int IsDownloadFinishedFieldNumber = 4;
  /// <summary>
  /// Only true is ever written, as one tag byte plus one value byte; false is the unwritten
  /// default.
  /// </summary>
  private bool isDownloadFinished_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool IsDownloadFinished {
    get { return isDownloadFinished_; }
    set {
      isDownloadFinished_ = value;
    }
  }

  /// <summary>Field number for the "errorOccurred" field.</summary>
  public const int ErrorOccurredFieldNumber = 5;
  private bool errorOccurred_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool ErrorOccurred {
    get { return errorOccurred_; }
    set {
      errorOccurred_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override bool Equals(object other) {
    // Null and objects of other types both become null through the as cast, so they compare
    // unequal.
    return Equals(other as DownloadProgressResponse);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool Equals(DownloadProgressResponse other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (Progress != other.Progress) return false;
    if (BytesReceived != other.BytesReceived) return false;
    if (TotalBytes != other.TotalBytes) return false;
    if (IsDownloadFinished != other.IsDownloadFinished) return false;
    if (ErrorOccurred != other.ErrorOccurred) return false;
    // Unknown fields are compared too, so two messages that differ only in unrecognised tags are
    // not equal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override int GetHashCode() {
    // Starts at 1 and XORs in only non-default fields, so an all-default message with no unknown
    // fields hashes to 1. Equal messages have the same non-default fields, so their hashes match.
    int hash = 1;
    if (Progress != 0) hash ^= Progress.GetHashCode();
    if (BytesReceived != 0L) hash ^= BytesReceived.GetHashCode();
    if (TotalBytes != 0L) hash ^= TotalBytes.GetHashCode();
    if (IsDownloadFinished != false) hash ^= IsDownloadFinished.GetHashCode();
    if (ErrorOccurred != false) hash ^= ErrorOccurred.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    // WriteRawMessage routes the write through InternalWriteTo below.
    output.WriteRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (Progress != 0) {
      // Each tag is the field number shifted left by 3 with wire type 0 (varint): 1<<3 gives 8,
      // and fields 2 to 5 give 16, 24, 32 and 40.
      output.WriteRawTag(8);
      output.WriteInt32(Progress);
    }
    if (BytesReceived != 0L) {
      output.WriteRawTag(16);
      output.WriteInt64(BytesReceived);
    }
    if (TotalBytes != 0L) {
      output.WriteRawTag(24);
      output.WriteInt64(TotalBytes);
    }
    if (IsDownloadFinished != false) {
      output.WriteRawTag(32);
      output.WriteBool(IsDownloadFinished);
    }
    if (ErrorOccurred != false) {
      output.WriteRawTag(40);
      output.WriteBool(ErrorOccurred);
    }
    if (_unknownFields != null) {
      // Unknown fields go out after the known ones, so data read earlier is passed on unchanged.
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public int CalculateSize() {
    int size = 0;
    if (Progress != 0) {
      // Every known tag is below 128 and so takes one byte, hence the 1. A negative Int32 still
      // costs 10 varint bytes because it is sign-extended to 64 bits.
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(Progress);
    }
    if (BytesReceived != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(BytesReceived);
    }
    if (TotalBytes != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(TotalBytes);
    }
    if (IsDownloadFinished != false) {
      // One tag byte plus one byte for the encoded true.
      size += 1 + 1;
    }
    if (ErrorOccurred != false) {
      size += 1 + 1;
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(DownloadProgressResponse other) {
    if (other == null) {
      // A null source is ignored rather than raising an error.
      return;
    }
    // Only non-default source values overwrite, so a merge can set a field but never reset it to 0
    // or false. For example, merging {Progress = 0, BytesReceived = 5} into {Progress = 40} leaves
    // Progress at 40 and sets BytesReceived to 5.
    if (other.Progress != 0) {
      Progress = other.Progress;
    }
    if (other.BytesReceived != 0L) {
      BytesReceived = other.BytesReceived;
    }
    if (other.TotalBytes != 0L) {
      TotalBytes = other.TotalBytes;
    }
    if (other.IsDownloadFinished != false) {
      IsDownloadFinished = other.IsDownloadFinished;
    }
    if (other.ErrorOccurred != false) {
      ErrorOccurred = other.ErrorOccurred;
    }
    // Unknown fields from both messages are combined, not replaced.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of input, which ends the loop. If a field appears more than
    // once, the last value read wins.
    while ((tag = input.ReadTag()) != 0) {
      // The low three bits hold the wire type, and 4 marks an end-group tag; reading stops there
      // and control goes back to the caller.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
          // Any tag not matched below is kept as an unknown field rather than dropped. This
          // includes a known field number with the wrong wire type: field 1 as wire type 2 gives
          // tag 10 and lands here.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
          case 8: {
            Progress = input.ReadInt32();
            break;
          }
          case 16: {
            BytesReceived = input.ReadInt64();
            break;
          }
          case 24: {
            TotalBytes = input.ReadInt64();
            break;
          }
          case 32: {
            IsDownloadFinished = input.ReadBool();
            break;
          }
          case 40: {
            ErrorOccurred = input.ReadBool();
            break;
          }
      }
    }
  }
}

}
#endregion
