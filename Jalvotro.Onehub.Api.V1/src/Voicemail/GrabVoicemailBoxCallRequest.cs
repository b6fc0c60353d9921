/*
 * Carries a CallId and a PhoneId, both optional sub-messages, and converts them to and from the
 * protocol buffer wire format. Parsing enters through Parser or MergeFrom(CodedInputStream) and
 * reaches InternalMergeFrom, which sends tag 10 to CallId, tag 18 to PhoneId and every other tag
 * to _unknownFields. Writing goes through WriteTo into InternalWriteTo, which emits CallId, then
 * PhoneId, then the kept unknown fields. CalculateSize follows the same order and the same null
 * checks, so the size it reports matches the bytes written.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#pragma warning disable 1591, 0612, 3021, 8981
namespace Jalvotro.Onehub.Api.V1.Voicemail {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class GrabVoicemailBoxCallRequest : pb::IMessage<GrabVoicemailBoxCallRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Static and shared; each parse starts from a new empty instance made by the factory, so no
    /// state leaks between parsed messages.
    /// </summary>
    private static readonly pb::MessageParser<GrabVoicemailBoxCallRequest> _parser = new pb::MessageParser<GrabVoicemailBoxCallRequest>(() => new GrabVoicemailBoxCallRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<GrabVoicemailBoxCallRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Indexes the voicemail proxy descriptor's message list by position; the index has to match
      // the declaration order there.
      get { return global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailProxyReflection.Descriptor.MessageTypes[12]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GrabVoicemailBoxCallRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GrabVoicemailBoxCallRequest(GrabVoicemailBoxCallRequest other) : this() {
      // Each sub-message is cloned on its own, so the copy owns separate CallId and PhoneId
      // objects and a null field stays null.
      callId_ = other.callId_ != null ? other.callId_.Clone() : null;
      phoneId_ = other.phoneId_ != null ? other.phoneId_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GrabVoicemailBoxCallRequest Clone() {
      return new GrabVoicemailBoxCallRequest(this);
    }

    /// <summary>Field number for the "call_id" field.</summary>
    public const int CallIdFieldNumber = 1;
    private global::Jalvotro.Onehub.Api.V1.Types.CallId callId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Jalvotro.Onehub.Api.V1.Types.CallId CallId {
      get { return callId_; }
      set {
        // Assignment stores the reference itself, not a copy, so later changes to the assigned
        // object show up in this request.
        callId_ = value;
      }
    }

    /// <summary>Field number for the "phone_id" field.</summary>
    public const int PhoneIdFieldNumber = 2;
    private global::Jalvotro.Onehub.Api.V1.Types.PhoneId phoneId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Jalvotro.Onehub.Api.V1.Types.PhoneId PhoneId {
      get { return phoneId_; }
      set {
        phoneId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GrabVoicemailBoxCallRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(GrabVoicemailBoxCallRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared by value in order, and the first mismatch returns false; two requests
      // with both fields null and no unknown fields are equal.
      if (!object.Equals(CallId, other.CallId)) return false;
      if (!object.Equals(PhoneId, other.PhoneId)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // XORs the hash of each present part into a start of 1; a missing field adds nothing, so the
      // order of the parts doesn't change the result.
      int hash = 1;
      if (callId_ != null) hash ^= CallId.GetHashCode();
      if (phoneId_ != null) hash ^= PhoneId.GetHashCode();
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
      if (callId_ != null) {
        // Tag 10 marks field 1 as length-delimited: (1 << 3) | 2.
        output.WriteRawTag(10);
        output.WriteMessage(CallId);
      }
      if (phoneId_ != null) {
        // Tag 18 marks field 2 as length-delimited: (2 << 3) | 2.
        output.WriteRawTag(18);
        output.WriteMessage(PhoneId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (callId_ != null) {
        // One tag byte plus the length prefix and body; a CallId with a 4-byte body and a PhoneId
        // with a 6-byte body give (1 + 1 + 4) + (1 + 1 + 6) = 14.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(CallId);
      }
      if (phoneId_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PhoneId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(GrabVoicemailBoxCallRequest other) {
      if (other == null) {
        return;
      }
      if (other.callId_ != null) {
        // A present field in other is merged into this one, not copied over it; an empty target is
        // created first so the merge has somewhere to land.
        if (callId_ == null) {
          CallId = new global::Jalvotro.Onehub.Api.V1.Types.CallId();
        }
        CallId.MergeFrom(other.CallId);
      }
      if (other.phoneId_ != null) {
        if (phoneId_ == null) {
          PhoneId = new global::Jalvotro.Onehub.Api.V1.Types.PhoneId();
        }
        PhoneId.MergeFrom(other.PhoneId);
      }
      // Unknown fields from both messages are combined, so neither side's unrecognised data is
      // lost.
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
      // Wire type 4 is an end-group marker; stopping here returns control to the reader that
      // opened the group.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Any tag other than 10 or 18 is kept in _unknownFields and written back out after
            // PhoneId.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If field 1 appears more than once, later data merges into the CallId already read
            // instead of replacing it.
            if (callId_ == null) {
              CallId = new global::Jalvotro.Onehub.Api.V1.Types.CallId();
            }
            input.ReadMessage(CallId);
            break;
          }
          case 18: {
            // The same merge rule applies to PhoneId: a repeated field 2 adds to the instance
            // already built.
            if (phoneId_ == null) {
              PhoneId = new global::Jalvotro.Onehub.Api.V1.Types.PhoneId();
            }
            input.ReadMessage(PhoneId);
            break;
          }
        }
      }
    }
  }

}

#endregion
