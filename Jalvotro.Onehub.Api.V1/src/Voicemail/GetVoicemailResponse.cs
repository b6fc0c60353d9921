/*
 * Holds one optional Voicemail sub-message and converts it to and from the protocol buffer wire
 * format. Reads come in through Parser or MergeFrom(CodedInputStream), which pass control to
 * InternalMergeFrom. Writes go through WriteTo into InternalWriteTo, and CalculateSize gives the
 * matching byte count. An absent voicemail is kept as null and is skipped when writing, sizing and
 * hashing. Tags the parser does not know are kept in _unknownFields and written back after the
 * known field, so they survive a read-then-write round trip.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#pragma warning disable 1591, 0612, 3021, 8981
namespace Jalvotro.Onehub.Api.V1.Voicemail {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class GetVoicemailResponse : pb::IMessage<GetVoicemailResponse>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One parser is shared by every caller, and its factory builds a fresh empty instance for each
    /// parse, so parsed messages never share state.
    /// </summary>
    private static readonly pb::MessageParser<GetVoicemailResponse> _parser = new pb::MessageParser<GetVoicemailResponse>(() => new GetVoicemailResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<GetVoicemailResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Looks the message up by its position in the voicemail proxy descriptor's message list; the
      // index has to match where this message is declared there.
      get { return global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailProxyReflection.Descriptor.MessageTypes[14]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetVoicemailResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetVoicemailResponse(GetVoicemailResponse other) : this() {
      // Clones the sub-message so that edits to the copy never reach the source; a null voicemail
      // stays null.
      voicemail_ = other.voicemail_ != null ? other.voicemail_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetVoicemailResponse Clone() {
      return new GetVoicemailResponse(this);
    }

    /// <summary>Field number for the "voicemail" field.</summary>
    public const int VoicemailFieldNumber = 1;
    private global::Jalvotro.Onehub.Api.V1.Types.Voicemail voicemail_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Jalvotro.Onehub.Api.V1.Types.Voicemail Voicemail {
      get { return voicemail_; }
      set {
        // Keeps the reference as given, with no copy, so the caller and this message share the
        // instance; assigning null clears the field.
        voicemail_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GetVoicemailResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(GetVoicemailResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals compares the sub-messages by value and treats two nulls as equal, so two
      // empty responses are equal.
      if (!object.Equals(Voicemail, other.Voicemail)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each present part; with no voicemail and no unknown fields the
      // hash stays 1.
      int hash = 1;
      if (voicemail_ != null) hash ^= Voicemail.GetHashCode();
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
      if (voicemail_ != null) {
        // Tag 10 is field 1 with the length-delimited wire type: (1 << 3) | 2 = 10.
        output.WriteRawTag(10);
        output.WriteMessage(Voicemail);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (voicemail_ != null) {
        // Adds one byte for tag 10, then the length prefix and the body; a voicemail whose body is
        // 5 bytes adds 1 + 1 + 5 = 7.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Voicemail);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(GetVoicemailResponse other) {
      if (other == null) {
        return;
      }
      if (other.voicemail_ != null) {
        // Merges into the existing voicemail field by field instead of replacing it, and creates
        // an empty one first when there is none.
        if (voicemail_ == null) {
          Voicemail = new global::Jalvotro.Onehub.Api.V1.Types.Voicemail();
        }
        Voicemail.MergeFrom(other.Voicemail);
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
      // Wire type 4 closes a group, so returning here hands control back to the reader that opened
      // it.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Unknown tags are stored rather than dropped, so InternalWriteTo writes them out
            // again.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // A repeated field 1 merges into the voicemail already read instead of replacing it,
            // which is the protobuf rule for sub-messages.
            if (voicemail_ == null) {
              Voicemail = new global::Jalvotro.Onehub.Api.V1.Types.Voicemail();
            }
            input.ReadMessage(Voicemail);
            break;
          }
        }
      }
    }
  }

}

#endregion
