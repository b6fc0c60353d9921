/*
 * Defines two Protocol Buffers message types for call events, each holding its fields in private
 * members and converting to and from the protobuf binary wire format. The first event carries
 * three nested identity/participant messages, a group id and three optional strings whose presence
 * is tracked by null; the second carries a call id, a call state enum and a connection timestamp.
 * Parsing enters through the static Parser or MergeFrom(CodedInputStream), which hands control to
 * InternalMergeFrom to dispatch on each wire tag. Writing goes from WriteTo to InternalWriteTo,
 * and CalculateSize must account for exactly the same fields in the same way. Fields that neither
 * class recognizes are kept in _unknownFields and written back out, so data survives a read-write
 * round trip.
 */
using pb = global::Google.Protobuf;

namespace Jalvotro.Onehub.Api.V1.Call;

/// <summary>
/// Message for a provisional change on a call: a call id, local and remote participants, an avatar
/// hash, a group id, and two door-line strings. Every field is optional; nested messages are absent
/// when null, and the three strings are absent when their backing field is null.
/// </summary>
[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class CallProvisionalChangedEvent : global::Google.Protobuf.IMessage<global::Jalvotro.Onehub.Api.V1.Call.CallProvisionalChangedEvent>, global::Google.Protobuf.IMessage, global::System.IEquatable<global::Jalvotro.Onehub.Api.V1.Call.CallProvisionalChangedEvent>, global::Google.Protobuf.IDeepCloneable<global::Jalvotro.Onehub.Api.V1.Call.CallProvisionalChangedEvent>, global::Google.Protobuf.IBufferMessage
{
	/// <summary>
	/// Shared parser that builds instances through the _parser factory and fills them with
	/// MergeFrom.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public static global::Google.Protobuf.MessageParser<global::Jalvotro.Onehub.Api.V1.Call.CallProvisionalChangedEvent> Parser
	{
		get
		{
			return _parser;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public static global::Google.Protobuf.Reflection.MessageDescriptor Descriptor
	{
		get
		{
			// The descriptor is fetched by position from the reflection file's message list, so
			// the index must stay in step with the order of messages in that schema.
			return global::Jalvotro.Onehub.Api.V1.Call.CallProxyReflection.Descriptor.MessageTypes[22];
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	global::Google.Protobuf.Reflection.MessageDescriptor global::Google.Protobuf.IMessage.Descriptor
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		get
		{
			return Descriptor;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public CallProvisionalChangedEvent()
	{
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public CallProvisionalChangedEvent(global::Jalvotro.Onehub.Api.V1.Call.CallProvisionalChangedEvent other)
		: this()
	{
		// Nested messages are cloned so the copy shares no mutable state with the source; a null
		// source field stays null.
		callId_ = other.callId_ != null ? other.callId_.Clone() : null;
		localParticipant_ = other.localParticipant_ != null ? other.localParticipant_.Clone() : null;
		remoteParticipant_ = other.remoteParticipant_ != null ? other.remoteParticipant_.Clone() : null;
		// Strings are immutable and are assigned directly; copying the raw field rather than the
		// getter keeps a null, so HasAvatarHash on the copy matches the source.
		avatarHash_ = other.avatarHash_;
		groupId_ = other.groupId_ != null ? other.groupId_.Clone() : null;
		doorLineCamUrl_ = other.doorLineCamUrl_;
		doorLineDtmfCode_ = other.doorLineDtmfCode_;
		// Unknown fields are cloned too, so a copy re-serializes to the same bytes as the
		// original.
		_unknownFields = global::Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public global::Jalvotro.Onehub.Api.V1.Call.CallProvisionalChangedEvent Clone()
	{
		return new global::Jalvotro.Onehub.Api.V1.Call.CallProvisionalChangedEvent(this);
	}

	/// <summary>Field number for the "call_id" field.</summary>
	public const int CallIdFieldNumber = 1;

	/// <summary>
	/// Null means the call_id field is absent: it is then skipped when writing, sizing and hashing.
	/// </summary>
	private global::Jalvotro.Onehub.Api.V1.Types.CallId callId_;

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public global::Jalvotro.Onehub.Api.V1.Types.CallId CallId
	{
		get
		{
			return callId_;
		}
		set
		{
			callId_ = value;
		}
	}

	/// <summary>Field number for the "local_participant" field.</summary>
	public const int LocalParticipantFieldNumber = 2;

	private global::Jalvotro.Onehub.Api.V1.Types.LocalParticipant localParticipant_;

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public global::Jalvotro.Onehub.Api.V1.Types.LocalParticipant LocalParticipant
	{
		get
		{
			return localParticipant_;
		}
		set
		{
			localParticipant_ = value;
		}
	}

	/// <summary>Field number for the "remote_participant" field.</summary>
	public const int RemoteParticipantFieldNumber = 3;

	private global::Jalvotro.Onehub.Api.V1.Types.RemoteParticipant remoteParticipant_;

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public global::Jalvotro.Onehub.Api.V1.Types.RemoteParticipant RemoteParticipant
	{
		get
		{
			return remoteParticipant_;
		}
		set
		{
			remoteParticipant_ = value;
		}
	}

	/// <summary>Field number for the "avatar_hash" field.</summary>
	public const int AvatarHashFieldNumber = 4;

	/// <summary>
	/// Returned by the getter while the field is unset, so readers never see null.
	/// </summary>
	private static readonly string AvatarHashDefaultValue = "";

	private string avatarHash_;

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public string AvatarHash
	{
		get
		{
			// Because an unset field reads as an empty string, only HasAvatarHash tells "not set"
			// apart from "set to empty".
			return avatarHash_ ?? AvatarHashDefaultValue;
		}
		set
		{
			// CheckNotNull rejects null with an ArgumentNullException; to unset the field call
			// ClearAvatarHash instead.
			avatarHash_ = global::Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
		}
	}

	/// <summary>Gets whether the "avatar_hash" field is set</summary>
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public bool HasAvatarHash
	{
		// Presence is the non-null state of the backing field, not a non-empty value: after
		// setting "" this still returns true and the field is written.
		get { return avatarHash_ != null; }
	}

	/// <summary>Clears the value of the "avatar_hash" field</summary>
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void ClearAvatarHash()
	{
		// Resetting to null makes the field absent again, so it is no longer written and the
		// getter falls back to the default.
		avatarHash_ = null;
	}

	/// <summary>Field number for the "group_id" field.</summary>
	public const int GroupIdFieldNumber = 5;

	private global::Jalvotro.Onehub.Api.V1.Types.GroupId groupId_;

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public global::Jalvotro.Onehub.Api.V1.Types.GroupId GroupId
	{
		get
		{
			return groupId_;
		}
		set
		{
			groupId_ = value;
		}
	}

	/// <summary>Field number for the "door_line_cam_url" field.</summary>
	public const int DoorLineCamUrlFieldNumber = 6;

	private static readonly string DoorLineCamUrlDefaultValue = "";

	private string doorLineCamUrl_;

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public string DoorLineCamUrl
	{
		get
		{
			return doorLineCamUrl_ ?? DoorLineCamUrlDefaultValue;
		}
		set
		{
			// Same null rule as AvatarHash: null throws, and ClearDoorLineCamUrl is the way to
			// remove the value.
			doorLineCamUrl_ = global::Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
		}
	}

	/// <summary>Gets whether the "door_line_cam_url" field is set</summary>
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public bool HasDoorLineCamUrl
	{
		get { return doorLineCamUrl_ != null; }
	}

	/// <summary>Clears the value of the "door_line_cam_url" field</summary>
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void ClearDoorLineCamUrl()
	{
		doorLineCamUrl_ = null;
	}

	/// <summary>Field number for the "door_line_dtmf_code" field.</summary>
	public const int DoorLineDtmfCodeFieldNumber = 7;

	private static readonly string DoorLineDtmfCodeDefaultValue = "";

	private string doorLineDtmfCode_;

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public string DoorLineDtmfCode
	{
		get
		{
			return doorLineDtmfCode_ ?? DoorLineDtmfCodeDefaultValue;
		}
		set
		{
			// Same null rule as the other strings: null throws, and ClearDoorLineDtmfCode unsets
			// the field.
			doorLineDtmfCode_ = global::Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
		}
	}

	/// <summary>Gets whether the "door_line_dtmf_code" field is set</summary>
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public bool HasDoorLineDtmfCode
	{
		get { return doorLineDtmfCode_ != null; }
	}

	/// <summary>Clears the value of the "door_line_dtmf_code" field</summary>
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void ClearDoorLineDtmfCode()
	{
		doorLineDtmfCode_ = null;
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public override bool Equals(object other)
	{
		// The as cast turns a value of another type into null, which the typed overload treats as
		// unequal.
		return Equals(other as global::Jalvotro.Onehub.Api.V1.Call.CallProvisionalChangedEvent);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public bool Equals(global::Jalvotro.Onehub.Api.V1.Call.CallProvisionalChangedEvent other)
	{
		if (ReferenceEquals(other, null))
		{
			return false;
		}
		if (ReferenceEquals(other, this))
		{
			return true;
		}
		// object.Equals treats two nulls as equal and null against non-null as unequal, then
		// defers to the nested message's own Equals.
		if (!object.Equals(CallId, other.CallId)) return false;
		if (!object.Equals(LocalParticipant, other.LocalParticipant)) return false;
		if (!object.Equals(RemoteParticipant, other.RemoteParticipant)) return false;
		// Strings are compared by value through their getters.
		if (AvatarHash != other.AvatarHash) return false;
		if (!object.Equals(GroupId, other.GroupId)) return false;
		if (DoorLineCamUrl != other.DoorLineCamUrl) return false;
		if (DoorLineDtmfCode != other.DoorLineDtmfCode) return false;
		// Unknown fields take part in equality, so two messages that differ only in fields this
		// class does not know are not equal.
		return Equals(_unknownFields, other._unknownFields);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public override int GetHashCode()
	{
		// The hash starts at 1 and XORs in the hash of each present field; XOR makes the result
		// independent of the order fields are folded in, and absent fields contribute nothing.
		int hash = 1;
		if (callId_ != null) hash ^= CallId.GetHashCode();
		if (localParticipant_ != null) hash ^= LocalParticipant.GetHashCode();
		if (remoteParticipant_ != null) hash ^= RemoteParticipant.GetHashCode();
		if (HasAvatarHash) hash ^= AvatarHash.GetHashCode();
		if (groupId_ != null) hash ^= GroupId.GetHashCode();
		if (HasDoorLineCamUrl) hash ^= DoorLineCamUrl.GetHashCode();
		if (HasDoorLineDtmfCode) hash ^= DoorLineDtmfCode.GetHashCode();
		if (_unknownFields != null)
		{
			hash ^= _unknownFields.GetHashCode();
		}
		return hash;
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public override string ToString()
	{
		// Produces a JSON rendering meant for diagnostics and for the DebuggerDisplay attribute on
		// the class.
		return global::Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void WriteTo(global::Google.Protobuf.CodedOutputStream output)
	{
		// WriteRawMessage routes back to InternalWriteTo through the IBufferMessage interface.
		output.WriteRawMessage(this);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	void global::Google.Protobuf.IBufferMessage.InternalWriteTo(ref global::Google.Protobuf.WriteContext output)
	{
		if (callId_ != null)
		{
			// Each tag packs the field number and wire type as (field << 3) | type; for call_id,
			// field 1 with length-delimited type 2 gives 8 + 2 = 10. Fields go out in ascending
			// field number.
			output.WriteRawTag(10);
			output.WriteMessage(CallId);
		}
		if (localParticipant_ != null)
		{
			output.WriteRawTag(18);
			output.WriteMessage(LocalParticipant);
		}
		if (remoteParticipant_ != null)
		{
			output.WriteRawTag(26);
			output.WriteMessage(RemoteParticipant);
		}
		if (HasAvatarHash)
		{
			output.WriteRawTag(34);
			// Tag 34 is field 4 with wire type 2 ((4 << 3) | 2); the string is written as a length
			// prefix followed by its UTF-8 bytes.
			output.WriteString(AvatarHash);
		}
		if (groupId_ != null)
		{
			output.WriteRawTag(42);
			output.WriteMessage(GroupId);
		}
		if (HasDoorLineCamUrl)
		{
			output.WriteRawTag(50);
			output.WriteString(DoorLineCamUrl);
		}
		if (HasDoorLineDtmfCode)
		{
			output.WriteRawTag(58);
			// Tag 58 is field 7, length-delimited: (7 << 3) | 2 = 58.
			output.WriteString(DoorLineDtmfCode);
		}
		if (_unknownFields != null)
		{
			// Unrecognized fields read earlier are written last, after all known fields.
			_unknownFields.WriteTo(ref output);
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public int CalculateSize()
	{
		// Sizes must mirror InternalWriteTo field by field, since callers rely on this value to
		// size the output before writing.
		int size = 0;
		if (callId_ != null)
		{
			// The leading 1 is the tag byte: every field number here is at most 15, so its tag
			// fits in a single varint byte. ComputeMessageSize already includes the nested
			// message's length prefix.
			size += 1 + pb::CodedOutputStream.ComputeMessageSize(CallId);
		}
		if (localParticipant_ != null)
		{
			size += 1 + pb::CodedOutputStream.ComputeMessageSize(LocalParticipant);
		}
		if (remoteParticipant_ != null)
		{
			size += 1 + pb::CodedOutputStream.ComputeMessageSize(RemoteParticipant);
		}
		if (HasAvatarHash)
		{
			size += 1 + pb::CodedOutputStream.ComputeStringSize(AvatarHash);
		}
		if (groupId_ != null)
		{
			size += 1 + pb::CodedOutputStream.ComputeMessageSize(GroupId);
		}
		if (HasDoorLineCamUrl)
		{
			size += 1 + pb::CodedOutputStream.ComputeStringSize(DoorLineCamUrl);
		}
		if (HasDoorLineDtmfCode)
		{
			size += 1 + pb::CodedOutputStream.ComputeStringSize(DoorLineDtmfCode);
		}
		if (_unknownFields != null)
		{
			size += _unknownFields.CalculateSize();
		}
		return size;
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void MergeFrom(global::Jalvotro.Onehub.Api.V1.Call.CallProvisionalChangedEvent other)
	{
		// Merging from null leaves this message unchanged instead of throwing.
		if (other == null)
		{
			return;
		}
		// A present nested message is merged into the existing one rather than replacing it; an
		// empty instance is created first when this side has none, so fields set only on this side
		// survive.
		if (other.callId_ != null)
		{
			if (callId_ == null)
			{
				CallId = new global::Jalvotro.Onehub.Api.V1.Types.CallId();
			}
			CallId.MergeFrom(other.CallId);
		}
		if (other.localParticipant_ != null)
		{
			if (localParticipant_ == null)
			{
				LocalParticipant = new global::Jalvotro.Onehub.Api.V1.Types.LocalParticipant();
			}
			LocalParticipant.MergeFrom(other.LocalParticipant);
		}
		if (other.remoteParticipant_ != null)
		{
			if (remoteParticipant_ == null)
			{
				RemoteParticipant = new global::Jalvotro.Onehub.Api.V1.Types.RemoteParticipant();
			}
			RemoteParticipant.MergeFrom(other.RemoteParticipant);
		}
		if (other.HasAvatarHash)
		{
			// Strings have no parts to merge: a present value in other overwrites this one, and an
			// absent value leaves this one untouched.
			AvatarHash = other.AvatarHash;
		}
		if (other.groupId_ != null)
		{
			if (groupId_ == null)
			{
				GroupId = new global::Jalvotro.Onehub.Api.V1.Types.GroupId();
			}
			GroupId.MergeFrom(other.GroupId);
		}
		if (other.HasDoorLineCamUrl)
		{
			DoorLineCamUrl = other.DoorLineCamUrl;
		}
		if (other.HasDoorLineDtmfCode)
		{
			DoorLineDtmfCode = other.DoorLineDtmfCode;
		}
		// Unknown fields from both messages are combined; the result is reassigned because either
		// side may have been null.
		this._unknownFields = global::Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void MergeFrom(global::Google.Protobuf.CodedInputStream input)
	{
		// ReadRawMessage drives InternalMergeFrom over the stream, so reading into a message that
		// already holds data merges rather than resets.
		input.ReadRawMessage(this);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	void global::Google.Protobuf.IBufferMessage.InternalMergeFrom(ref global::Google.Protobuf.ParseContext input)
	{
		uint tag;
		// ReadTag returns 0 at the end of the input, which ends the loop.
		while ((tag = input.ReadTag()) != 0)
		{
			// Wire type 4 marks the end of a group; returning here hands control back to the
			// enclosing parser, which is reading this message as a group.
			if ((tag & 7) == 4)
			{
				return;
			}
			switch (tag)
			{
				default:
					// Tags not listed below, including fields added to the schema later, are
					// stored rather than dropped so they can be written out again.
					_unknownFields = global::Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
					break;
				case 10: {
					// If call_id appears more than once in the input, later occurrences merge into
					// the same instance instead of replacing it.
					if (callId_ == null)
					{
						CallId = new global::Jalvotro.Onehub.Api.V1.Types.CallId();
					}
					input.ReadMessage(CallId);
					break;
				}
				case 18: {
					if (localParticipant_ == null)
					{
						LocalParticipant = new global::Jalvotro.Onehub.Api.V1.Types.LocalParticipant();
					}
					input.ReadMessage(LocalParticipant);
					break;
				}
				case 26: {
					if (remoteParticipant_ == null)
					{
						RemoteParticipant = new global::Jalvotro.Onehub.Api.V1.Types.RemoteParticipant();
					}
					input.ReadMessage(RemoteParticipant);
					break;
				}
				case 34: {
					// A repeated string field keeps only the value read last.
					AvatarHash = input.ReadString();
					break;
				}
				case 42: {
					if (groupId_ == null)
					{
						GroupId = new global::Jalvotro.Onehub.Api.V1.Types.GroupId();
					}
					input.ReadMessage(GroupId);
					break;
				}
				case 50: {
					DoorLineCamUrl = input.ReadString();
					break;
				}
				case 58: {
					DoorLineDtmfCode = input.ReadString();
					break;
				}
			}
		}
	}

	/// <summary>
	/// The factory gives the parser a fresh empty message to fill for each parse.
	/// </summary>
	private static readonly pb::MessageParser<global::Jalvotro.Onehub.Api.V1.Call.CallProvisionalChangedEvent> _parser = new pb::MessageParser<global::Jalvotro.Onehub.Api.V1.Call.CallProvisionalChangedEvent>(() => new global::Jalvotro.Onehub.Api.V1.Call.CallProvisionalChangedEvent());
	/// <summary>
	/// Stays null until an unrecognized field is read or merged in.
	/// </summary>
	private global::Google.Protobuf.UnknownFieldSet _unknownFields;
}

/// <summary>
/// Message reporting a call's state: which call, its current state, and a timestamp for when it
/// connected. The call id and timestamp are absent when null; the state has no separate presence
/// and counts as unset when it equals UnknownCallState.
/// </summary>
[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class CallStateChangedEvent : global::Google.Protobuf.IMessage<global::Jalvotro.Onehub.Api.V1.Call.CallStateChangedEvent>, global::Google.Protobuf.IMessage, global::System.IEquatable<global::Jalvotro.Onehub.Api.V1.Call.CallStateChangedEvent>, global::Google.Protobuf.IDeepCloneable<global::Jalvotro.Onehub.Api.V1.Call.CallStateChangedEvent>, global::Google.Protobuf.IBufferMessage
{
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public static global::Google.Protobuf.MessageParser<global::Jalvotro.Onehub.Api.V1.Call.CallStateChangedEvent> Parser
	{
		get
		{
			return _parser;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public static global::Google.Protobuf.Reflection.MessageDescriptor Descriptor
	{
		get
		{
			// Looked up by position in the same reflection file as the other event, so it must
			// match that schema's message order.
			return global::Jalvotro.Onehub.Api.V1.Call.CallProxyReflection.Descriptor.MessageTypes[23];
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	global::Google.Protobuf.Reflection.MessageDescriptor global::Google.Protobuf.IMessage.Descriptor
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		get
		{
			return Descriptor;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public CallStateChangedEvent()
	{
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public CallStateChangedEvent(global::Jalvotro.Onehub.Api.V1.Call.CallStateChangedEvent other)
		: this()
	{
		callId_ = other.callId_ != null ? other.callId_.Clone() : null;
		// The enum is a value type and is copied directly; the timestamp is a mutable message and
		// is cloned.
		callState_ = other.callState_;
		connectedTimestamp_ = other.connectedTimestamp_ != null ? other.connectedTimestamp_.Clone() : null;
		_unknownFields = global::Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public global::Jalvotro.Onehub.Api.V1.Call.CallStateChangedEvent Clone()
	{
		return new global::Jalvotro.Onehub.Api.V1.Call.CallStateChangedEvent(this);
	}

	/// <summary>Field number for the "call_id" field.</summary>
	public const int CallIdFieldNumber = 1;

	private global::Jalvotro.Onehub.Api.V1.Types.CallId callId_;

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public global::Jalvotro.Onehub.Api.V1.Types.CallId CallId
	{
		get
		{
			return callId_;
		}
		set
		{
			callId_ = value;
		}
	}

	/// <summary>Field number for the "call_state" field.</summary>
	public const int CallStateFieldNumber = 2;

	/// <summary>
	/// Starts at UnknownCallState, which serves as the default: that value is never written, hashed
	/// or merged, so it cannot be told apart from "not sent".
	/// </summary>
	private global::Jalvotro.Onehub.Api.V1.Types.CallState callState_ = global::Jalvotro.Onehub.Api.V1.Types.CallState.UnknownCallState;

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public global::Jalvotro.Onehub.Api.V1.Types.CallState CallState
	{
		get
		{
			return callState_;
		}
		set
		{
			callState_ = value;
		}
	}

	/// <summary>Field number for the "connected_timestamp" field.</summary>
	public const int ConnectedTimestampFieldNumber = 3;

	private global::Google.Protobuf.WellKnownTypes.Timestamp connectedTimestamp_;

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public global::Google.Protobuf.WellKnownTypes.Timestamp ConnectedTimestamp
	{
		get
		{
			return connectedTimestamp_;
		}
		set
		{
			connectedTimestamp_ = value;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public override bool Equals(object other)
	{
		return Equals(other as global::Jalvotro.Onehub.Api.V1.Call.CallStateChangedEvent);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public bool Equals(global::Jalvotro.Onehub.Api.V1.Call.CallStateChangedEvent other)
	{
		if (ReferenceEquals(other, null))
		{
			return false;
		}
		if (ReferenceEquals(other, this))
		{
			return true;
		}
		if (!object.Equals(CallId, other.CallId)) return false;
		// Enum values are compared directly.
		if (CallState != other.CallState) return false;
		if (!object.Equals(ConnectedTimestamp, other.ConnectedTimestamp)) return false;
		return Equals(_unknownFields, other._unknownFields);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public override int GetHashCode()
	{
		int hash = 1;
		if (callId_ != null) hash ^= CallId.GetHashCode();
		// The default state is left out of the hash, matching how it is left out of the wire
		// format.
		if (CallState != global::Jalvotro.Onehub.Api.V1.Types.CallState.UnknownCallState) hash ^= CallState.GetHashCode();
		if (connectedTimestamp_ != null) hash ^= ConnectedTimestamp.GetHashCode();
		if (_unknownFields != null)
		{
			hash ^= _unknownFields.GetHashCode();
		}
		return hash;
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public override string ToString()
	{
		return global::Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void WriteTo(global::Google.Protobuf.CodedOutputStream output)
	{
		output.WriteRawMessage(this);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	void global::Google.Protobuf.IBufferMessage.InternalWriteTo(ref global::Google.Protobuf.WriteContext output)
	{
		if (callId_ != null)
		{
			output.WriteRawTag(10);
			output.WriteMessage(CallId);
		}
		if (CallState != global::Jalvotro.Onehub.Api.V1.Types.CallState.UnknownCallState)
		{
			output.WriteRawTag(16);
			// Tag 16 is field 2 with varint wire type 0: (2 << 3) | 0 = 16. The enum goes out as
			// its integer value.
			output.WriteEnum((int) CallState);
		}
		if (connectedTimestamp_ != null)
		{
			// Tag 26 is field 3, length-delimited: (3 << 3) | 2 = 26.
			output.WriteRawTag(26);
			output.WriteMessage(ConnectedTimestamp);
		}
		if (_unknownFields != null)
		{
			_unknownFields.WriteTo(ref output);
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public int CalculateSize()
	{
		int size = 0;
		if (callId_ != null)
		{
			size += 1 + pb::CodedOutputStream.ComputeMessageSize(CallId);
		}
		if (CallState != global::Jalvotro.Onehub.Api.V1.Types.CallState.UnknownCallState)
		{
			// ComputeEnumSize gives the varint length of the enum's integer value; the 1 is the
			// tag byte.
			size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) CallState);
		}
		if (connectedTimestamp_ != null)
		{
			size += 1 + pb::CodedOutputStream.ComputeMessageSize(ConnectedTimestamp);
		}
		if (_unknownFields != null)
		{
			size += _unknownFields.CalculateSize();
		}
		return size;
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void MergeFrom(global::Jalvotro.Onehub.Api.V1.Call.CallStateChangedEvent other)
	{
		if (other == null)
		{
			return;
		}
		if (other.callId_ != null)
		{
			if (callId_ == null)
			{
				CallId = new global::Jalvotro.Onehub.Api.V1.Types.CallId();
			}
			CallId.MergeFrom(other.CallId);
		}
		// A default state in other does not overwrite a real state here, so merging cannot reset
		// the state to UnknownCallState.
		if (other.CallState != global::Jalvotro.Onehub.Api.V1.Types.CallState.UnknownCallState)
		{
			CallState = other.CallState;
		}
		if (other.connectedTimestamp_ != null)
		{
			if (connectedTimestamp_ == null)
			{
				ConnectedTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
			}
			// The timestamp is merged into an existing instance rather than replaced, the same as
			// the call id.
			ConnectedTimestamp.MergeFrom(other.ConnectedTimestamp);
		}
		this._unknownFields = global::Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void MergeFrom(global::Google.Protobuf.CodedInputStream input)
	{
		input.ReadRawMessage(this);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	void global::Google.Protobuf.IBufferMessage.InternalMergeFrom(ref global::Google.Protobuf.ParseContext input)
	{
		uint tag;
		while ((tag = input.ReadTag()) != 0)
		{
			if ((tag & 7) == 4)
			{
				return;
			}
			switch (tag)
			{
				default:
					_unknownFields = global::Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
					break;
				case 10: {
					if (callId_ == null)
					{
						CallId = new global::Jalvotro.Onehub.Api.V1.Types.CallId();
					}
					input.ReadMessage(CallId);
					break;
				}
				case 16: {
					// The integer read from the stream is cast directly to the enum, so a number
					// with no named member is still stored and written back as read.
					CallState = (global::Jalvotro.Onehub.Api.V1.Types.CallState) input.ReadEnum();
					break;
				}
				case 26: {
					if (connectedTimestamp_ == null)
					{
						ConnectedTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
					}
					// Repeated timestamp entries merge into one instance, so the fields of a later
					// entry take precedence.
					input.ReadMessage(ConnectedTimestamp);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Factory for the static Parser, which supplies an empty CallStateChangedEvent for each parse.
	/// </summary>
	private static readonly pb::MessageParser<global::Jalvotro.Onehub.Api.V1.Call.CallStateChangedEvent> _parser = new pb::MessageParser<global::Jalvotro.Onehub.Api.V1.Call.CallStateChangedEvent>(() => new global::Jalvotro.Onehub.Api.V1.Call.CallStateChangedEvent());
	private global::Google.Protobuf.UnknownFieldSet _unknownFields;
}
