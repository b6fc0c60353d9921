/*
 * Carries a CallId and a MailboxId, both optional sub-messages, and converts them to and from the
 * protocol buffer wire format. Input arrives through Parser or MergeFrom(CodedInputStream), and
 * InternalMergeFrom sends tag 10 to CallId, tag 18 to MailboxId and any other tag to
 * _unknownFields. Output runs from WriteTo into InternalWriteTo in the order CallId, MailboxId,
 * unknown fields, and CalculateSize counts the same parts under the same null checks. The copy
 * constructor, Clone and MergeFrom(TransferCallToVoicemailBoxRequest) build new instances or
 * combine existing ones without sharing sub-message objects with the source.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#pragma warning disable 1591, 0612, 3021, 8981
namespace Jalvotro.Onehub.Api.V1.Voicemail {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class TransferCallToVoicemailBoxRequest : pb::IMessage<TransferCallToVoicemailBoxRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// A single static parser whose factory gives each parse a new empty request, so parsed
    /// messages don't share fields.
    /// </summary>
    private static readonly pb::MessageParser<TransferCallToVoicemailBoxRequest> _parser = new pb::MessageParser<TransferCallToVoicemailBoxRequest>(() => new TransferCallToVoicemailBoxRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<TransferCallToVoicemailBoxRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Picks this message's descriptor by its position in the voicemail proxy descriptor's
      // message list, so the index has to match the declaration order there.
      get { return global::Jalvotro.Onehub.Api.V1.Voicemail.VoicemailProxyReflection.Descriptor.MessageTypes[13]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TransferCallToVoicemailBoxRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TransferCallToVoicemailBoxRequest(TransferCallToVoicemailBoxRequest other) : this() {
      // Deep-copies both sub-messages through Clone, so changing the copy's CallId or MailboxId
      // leaves the source untouched.
      callId_ = other.callId_ != null ? other.callId_.Clone() : null;
      mailboxId_ = other.mailboxId_ != null ? other.mailboxId_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TransferCallToVoicemailBoxRequest Clone() {
      return new TransferCallToVoicemailBoxRequest(this);
    }

    /// <summary>Field number for the "call_id" field.</summary>
    public const int CallIdFieldNumber = 1;
    private global::Jalvotro.Onehub.Api.V1.Types.CallId callId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Jalvotro.Onehub.Api.V1.Types.CallId CallId {
      get { return callId_; }
      set {
        callId_ = value;
      }
    }

    /// <summary>Field number for the "mailbox_id" field.</summary>
    public const int MailboxIdFieldNumber = 2;
    private global::Jalvotro.Onehub.Api.V1.Types.MailboxId mailboxId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Jalvotro.Onehub.Api.V1.Types.MailboxId MailboxId {
      get { return mailboxId_; }
      set {
        // Stores the assigned reference directly; null marks the mailbox as absent, and then it is
        // neither written nor counted in the size.
        mailboxId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as TransferCallToVoicemailBoxRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(TransferCallToVoicemailBoxRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // CallId is compared first and MailboxId second, each by value; a null on one side only
      // counts as a difference.
      if (!object.Equals(CallId, other.CallId)) return false;
      if (!object.Equals(MailboxId, other.MailboxId)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // The hash starts at 1 and takes an XOR from each present part; two requests that are equal
      // by Equals get the same hash, since both use the same parts.
      int hash = 1;
      if (callId_ != null) hash ^= CallId.GetHashCode();
      if (mailboxId_ != null) hash ^= MailboxId.GetHashCode();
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
        // Tag 10 = (1 << 3) | 2, field 1 with the length-delimited wire type, followed by the
        // length and the CallId bytes.
        output.WriteRawTag(10);
        output.WriteMessage(CallId);
      }
      if (mailboxId_ != null) {
        // Tag 18 = (2 << 3) | 2, field 2 with the length-delimited wire type, written after
        // CallId.
        output.WriteRawTag(18);
        output.WriteMessage(MailboxId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (callId_ != null) {
        // Each present field costs one tag byte plus its length prefix and body; a 3-byte CallId
        // and a 4-byte MailboxId give (1 + 1 + 3) + (1 + 1 + 4) = 11, and an empty request gives
        // 0.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(CallId);
      }
      if (mailboxId_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(MailboxId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(TransferCallToVoicemailBoxRequest other) {
      // A null source is ignored, so merging null leaves this request unchanged.
      if (other == null) {
        return;
      }
      if (other.callId_ != null) {
        // Creates an empty CallId before merging, so fields set in other are added to, and not
        // swapped for, any CallId already here.
        if (callId_ == null) {
          CallId = new global::Jalvotro.Onehub.Api.V1.Types.CallId();
        }
        CallId.MergeFrom(other.CallId);
      }
      if (other.mailboxId_ != null) {
        if (mailboxId_ == null) {
          MailboxId = new global::Jalvotro.Onehub.Api.V1.Types.MailboxId();
        }
        MailboxId.MergeFrom(other.MailboxId);
      }
      // The unknown fields of both requests are combined so that none are lost.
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
      // Wire type 4 ends a group; returning here lets the reader that opened the group resume.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Tags other than 10 and 18 are kept and written back out after MailboxId.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // A repeated field 1 merges into the CallId already read instead of starting a new
            // one.
            if (callId_ == null) {
              CallId = new global::Jalvotro.Onehub.Api.V1.Types.CallId();
            }
            input.ReadMessage(CallId);
            break;
          }
          case 18: {
            // A repeated field 2 likewise merges into the existing MailboxId.
            if (mailboxId_ == null) {
              MailboxId = new global::Jalvotro.Onehub.Api.V1.Types.MailboxId();
            }
            input.ReadMessage(MailboxId);
            break;
          }
        }
      }
    }
  }

}

#endregion
