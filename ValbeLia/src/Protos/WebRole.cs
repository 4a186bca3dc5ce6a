/*
 * Defines two protobuf message classes, WebRoleVideo and WebRole, that hold their fields in memory
 * and convert them to and from the protobuf binary wire format. A WebRole can carry a WebRoleVideo
 * as its field 9, alongside three other nested messages, one enum, and several scalar and repeated
 * fields. Writing starts at WriteTo, which hands the message to the library's writer, and the
 * writer calls InternalWriteTo. Reading starts at Parser or MergeFrom(CodedInputStream), which
 * both end in InternalMergeFrom's tag loop. CalculateSize must give exactly the byte count that
 * InternalWriteTo emits, so the two methods are kept in step field by field.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed partial class WebRoleVideo : pb::IMessage<WebRoleVideo>
    , pb::IBufferMessage
{
	/// <summary>
	/// One shared parser whose factory makes an empty WebRoleVideo, which is then filled by
	/// InternalMergeFrom.
	/// </summary>
	private static readonly pb::MessageParser<WebRoleVideo> _parser = new pb::MessageParser<WebRoleVideo>(() => new WebRoleVideo());
	/// <summary>
	/// Holds fields read from the wire whose tags match no case in InternalMergeFrom, so they can
	/// be written back unchanged; it stays null until such a field arrives.
	/// </summary>
	private pb::UnknownFieldSet _unknownFields;
	/// <summary>
	/// Looks the message up by its position, 8, in the descriptor list of WebUserReflection; the
	/// index must match that list's order or reflection and JSON formatting use the wrong schema.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public static pb::MessageDescriptor Descriptor {
		get { return global::ValbeLia.Protos.WebUserReflection.Descriptor.MessageTypes[8]; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	pbr::MessageDescriptor pb::IMessage.Descriptor {
		get { return Descriptor; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public WebRoleVideo() {
	}

	/// <summary>
	/// Deep copy: the repeated lists get their own instances through Clone, so adding to the copy's
	/// lists leaves the source's lists unchanged, and the unknown fields are copied too.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public WebRoleVideo(WebRoleVideo other) : this() {
		allowCameraShare_ = other.allowCameraShare_;
		sources_ = other.sources_.Clone();
		sourceLabels_ = other.sourceLabels_.Clone();
		maxWindows_ = other.maxWindows_;
		maxKbps_ = other.maxKbps_;
		_unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public WebRoleVideo Clone() {
		return new WebRoleVideo(this);
	}

	/// <summary>
	/// Field numbers from the schema; each wire tag below is the field number shifted left by three
	/// bits plus the wire type, e.g. field 1 as a varint gives 1&lt;&lt;3|0 = 8.
	/// </summary>
	public const int AllowCameraShareFieldNumber = 1;
	private bool allowCameraShare_;
	public const int SourcesFieldNumber = 2;
	/// <summary>
	/// Each VideoSource is written as its own length-delimited record under tag 18 (field 2, wire
	/// type 2), with its byte length in front.
	/// </summary>
	private static readonly pb::FieldCodec<global::ValbeLia.Protos.VideoSource> _repeated_sources_codec
		= pb::FieldCodec.ForMessage(18, global::ValbeLia.Protos.VideoSource.Parser);
	private readonly pbc::RepeatedField<global::ValbeLia.Protos.VideoSource> sources_ = new pbc::RepeatedField<global::ValbeLia.Protos.VideoSource>();
	public const int SourceLabelsFieldNumber = 3;
	/// <summary>
	/// Each label is a separate length-delimited string record under tag 26 (field 3, wire type 2).
	/// </summary>
	private static readonly pb::FieldCodec<string> _repeated_sourceLabels_codec
		= pb::FieldCodec.ForString(26);
	private readonly pbc::RepeatedField<string> sourceLabels_ = new pbc::RepeatedField<string>();
	public const int MaxWindowsFieldNumber = 4;
	/// <summary>
	/// Stored as an unsigned varint under tag 32; zero is the default and is left off the wire.
	/// </summary>
	private uint maxWindows_;

	public const int MaxKbpsFieldNumber = 5;
	private uint maxKbps_;

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public static pb::MessageParser<WebRoleVideo> Parser { get { return _parser; } }
	/// <summary>
	/// Plain bool with no presence tracking: false and "never set" look the same, and neither is
	/// serialized.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public bool AllowCameraShare {
		get { return allowCameraShare_; }
		set {
			allowCameraShare_ = value;
		}
	}

	/// <summary>
	/// Only a getter is exposed; callers add, remove or clear items on the existing list, and the
	/// list is never null.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public pbc::RepeatedField<global::ValbeLia.Protos.VideoSource> Sources {
		get { return sources_; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public pbc::RepeatedField<string> SourceLabels {
		get { return sourceLabels_; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public uint MaxWindows {
		get { return maxWindows_; }
		set {
			maxWindows_ = value;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public uint MaxKbps {
		get { return maxKbps_; }
		set {
			maxKbps_ = value;
		}
	}

	/// <summary>
	/// Any object that is not a WebRoleVideo, and null, falls through to the typed overload as null
	/// and compares unequal.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public override bool Equals(object other) {
		return Equals(other as WebRoleVideo);
	}

	/// <summary>
	/// Value equality: scalars are compared directly, repeated fields element by element in order,
	/// and unknown fields as well, so two messages that differ only in unrecognized data are
	/// unequal.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public bool Equals(WebRoleVideo other) {
		if (ReferenceEquals(other, null)) {
			return false;
		}
		if (ReferenceEquals(other, this)) {
			return true;
		}
		if (AllowCameraShare != other.AllowCameraShare) return false;
		if(!sources_.Equals(other.sources_)) return false;
		if(!sourceLabels_.Equals(other.sourceLabels_)) return false;
		if (MaxWindows != other.MaxWindows) return false;
		if (MaxKbps != other.MaxKbps) return false;
		return Equals(_unknownFields, other._unknownFields);
	}

	/// <summary>
	/// XORs in only non-default scalars; this stays consistent with Equals because equal messages
	/// have the same defaults and so skip the same terms.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public override int GetHashCode() {
		int hash = 1;
		if (AllowCameraShare != false) hash ^= AllowCameraShare.GetHashCode();
		hash ^= sources_.GetHashCode();
		hash ^= sourceLabels_.GetHashCode();
		if (MaxWindows != 0) hash ^= MaxWindows.GetHashCode();
		if (MaxKbps != 0) hash ^= MaxKbps.GetHashCode();
		if (_unknownFields != null) {
			hash ^= _unknownFields.GetHashCode();
		}
		return hash;
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public override string ToString() {
		return pb::JsonFormatter.ToDiagnosticString(this);
	}

	/// <summary>
	/// Delegates to the library, which calls InternalWriteTo below with a buffer-based context.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public void WriteTo(pb::CodedOutputStream output) {
		output.WriteRawMessage(this);
	}
	/// <summary>
	/// Writes fields in ascending field-number order and skips default scalars, then appends any
	/// unknown fields last.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
		if (AllowCameraShare != false) {
			output.WriteRawTag(8);
			output.WriteBool(AllowCameraShare);
		}
		// Empty lists write nothing; otherwise one tag-and-payload record is written per element.
		sources_.WriteTo(ref output, _repeated_sources_codec);
		sourceLabels_.WriteTo(ref output, _repeated_sourceLabels_codec);
		if (MaxWindows != 0) {
			output.WriteRawTag(32);
			output.WriteUInt32(MaxWindows);
		}
		if (MaxKbps != 0) {
			output.WriteRawTag(40);
			output.WriteUInt32(MaxKbps);
		}
		if (_unknownFields != null) {
			_unknownFields.WriteTo(ref output);
		}
	}

	/// <summary>
	/// Counts the bytes InternalWriteTo would produce; any change to one method must be mirrored in
	/// the other, or length prefixes of enclosing messages will not match the written bytes.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public int CalculateSize() {
		int size = 0;
		if (AllowCameraShare != false) {
			// One byte for tag 8 and one for the bool value, which is always a single-byte varint.
			size += 1 + 1;
		}
		size += sources_.CalculateSize(_repeated_sources_codec);
		size += sourceLabels_.CalculateSize(_repeated_sourceLabels_codec);
		if (MaxWindows != 0) {
			// Tag 32 takes one byte; the value is a varint, so e.g. 300 needs 9 bits, which is two
			// 7-bit groups, for 1 + 2 = 3 bytes in all.
			size += 1 + pb::CodedOutputStream.ComputeUInt32Size(MaxWindows);
		}
		if (MaxKbps != 0) {
			size += 1 + pb::CodedOutputStream.ComputeUInt32Size(MaxKbps);
		}
		if (_unknownFields != null) {
			size += _unknownFields.CalculateSize();
		}
		return size;
	}

	/// <summary>
	/// Proto3 merge: a non-default scalar in other overwrites this one, a default one leaves this
	/// unchanged, so merging can never reset a field to false or 0; list items are appended.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public void MergeFrom(WebRoleVideo other) {
		if (other == null) {
			return;
		}
		if (other.AllowCameraShare != false) {
			AllowCameraShare = other.AllowCameraShare;
		}
		// Appends after the existing elements; duplicates are kept, not removed.
		sources_.Add(other.sources_);
		sourceLabels_.Add(other.sourceLabels_);
		if (other.MaxWindows != 0) {
			MaxWindows = other.MaxWindows;
		}
		if (other.MaxKbps != 0) {
			MaxKbps = other.MaxKbps;
		}
		// Combines both unknown-field sets; the result stays null only if both are null.
		_unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public void MergeFrom(pb::CodedInputStream input) {
		input.ReadRawMessage(this);
	}
	/// <summary>
	/// Reads tags until ReadTag returns 0 at the end of the input; a repeated scalar tag overwrites
	/// the earlier value, and repeated-field tags append.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
		uint tag;
		while ((tag = input.ReadTag()) != 0) {
		if ((tag & 7) == 4) {
			// Abort on any end group tag.
			return;
		}
		switch(tag) {
				default:
					// Unrecognized tags, including fields from a newer schema, are kept in
					// _unknownFields rather than dropped.
					_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
					break;
				case 8: {
					AllowCameraShare = input.ReadBool();
					break;
				}
				// Each occurrence of tag 18 parses one VideoSource and adds it to the list.
				case 18: {
					sources_.AddEntriesFrom(ref input, _repeated_sources_codec);
					break;
				}
				case 26: {
					sourceLabels_.AddEntriesFrom(ref input, _repeated_sourceLabels_codec);
					break;
				}
				// If tag 32 occurs more than once, the last value read wins.
				case 32: {
					MaxWindows = input.ReadUInt32();
					break;
				}
				case 40: {
					MaxKbps = input.ReadUInt32();
					break;
				}
			}
		}
	}
}

[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed partial class WebRole : pb::IMessage<WebRole>
    , pb::IBufferMessage
{
	/// <summary>
	/// Second message type, built the same way as WebRoleVideo, but adding a string, a uint list,
	/// an enum and four optional nested messages that are null until set or read.
	/// </summary>
	private static readonly pb::MessageParser<WebRole> _parser = new pb::MessageParser<WebRole>(() => new WebRole());
	private pb::UnknownFieldSet _unknownFields;
	/// <summary>
	/// Index 7 in the WebUserReflection descriptor list, one before WebRoleVideo's.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public static pb::MessageDescriptor Descriptor {
		get { return global::ValbeLia.Protos.WebUserReflection.Descriptor.MessageTypes[7]; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	pbr::MessageDescriptor pb::IMessage.Descriptor {
		get { return Descriptor; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public WebRole() {
	}

	/// <summary>
	/// Nested messages are cloned only when present, so null stays null in the copy; the string
	/// reference is shared, which is harmless because strings are immutable.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public WebRole(WebRole other) : this() {
		roleId_ = other.roleId_;
		name_ = other.name_;
		partyLineIds_ = other.partyLineIds_.Clone();
		allPartyLines_ = other.allPartyLines_;
		pages_ = other.pages_.Clone();
		keys_ = other.keys_.Clone();
		hasKeys_ = other.hasKeys_;
		video_ = other.video_ != null ? other.video_.Clone() : null;
		// The enum is a value type, so plain assignment is a full copy.
		panelEncryption_ = other.panelEncryption_;
		global_ = other.global_;
		rmk_ = other.rmk_ != null ? other.rmk_.Clone() : null;
		audioProfile_ = other.audioProfile_ != null ? other.audioProfile_.Clone() : null;
		videoProfile_ = other.videoProfile_ != null ? other.videoProfile_.Clone() : null;
		_unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public WebRole Clone() {
		return new WebRole(this);
	}

	public const int RoleIdFieldNumber = 1;
	private uint roleId_;
	public const int NameFieldNumber = 2;
	/// <summary>
	/// Starts as the empty string, not null, so Name.Length can be read without a null check.
	/// </summary>
	private string name_ = "";
	public const int PartyLineIdsFieldNumber = 3;
	/// <summary>
	/// Tag 26 means field 3 with wire type 2: the IDs are written packed, all in one
	/// length-prefixed block, rather than one tag per value.
	/// </summary>
	private static readonly pb::FieldCodec<uint> _repeated_partyLineIds_codec
		= pb::FieldCodec.ForUInt32(26);
	private readonly pbc::RepeatedField<uint> partyLineIds_ = new pbc::RepeatedField<uint>();
	public const int AllPartyLinesFieldNumber = 4;
	private bool allPartyLines_;
	/// <summary>
	/// Field numbers skip 5; a field 5 on the wire has no case below and lands in the unknown
	/// fields.
	/// </summary>
	public const int PagesFieldNumber = 6;
	private static readonly pb::FieldCodec<global::ValbeLia.Protos.WebRolePage> _repeated_pages_codec
		= pb::FieldCodec.ForMessage(50, global::ValbeLia.Protos.WebRolePage.Parser);
	private readonly pbc::RepeatedField<global::ValbeLia.Protos.WebRolePage> pages_ = new pbc::RepeatedField<global::ValbeLia.Protos.WebRolePage>();

	public const int KeysFieldNumber = 7;
	private static readonly pb::FieldCodec<global::ValbeLia.Protos.WebRoleKey> _repeated_keys_codec
		= pb::FieldCodec.ForMessage(58, global::ValbeLia.Protos.WebRoleKey.Parser);
	private readonly pbc::RepeatedField<global::ValbeLia.Protos.WebRoleKey> keys_ = new pbc::RepeatedField<global::ValbeLia.Protos.WebRoleKey>();

	public const int HasKeysFieldNumber = 8;
	private bool hasKeys_;

	public const int VideoFieldNumber = 9;
	private global::ValbeLia.Protos.WebRoleVideo video_;

	public const int PanelEncryptionFieldNumber = 10;
	/// <summary>
	/// Zero is the default value and is not serialized.
	/// </summary>
	private global::ValbeLia.Protos.PanelEncryption panelEncryption_;

	public const int GlobalFieldNumber = 11;
	private bool global_;

	public const int RmkFieldNumber = 12;
	private global::ValbeLia.Protos.WebRoleRmk rmk_;

	public const int AudioProfileFieldNumber = 13;
	private global::ValbeLia.Protos.PanelAudioProfile audioProfile_;

	public const int VideoProfileFieldNumber = 14;
	private global::ValbeLia.Protos.PanelVideoProfile videoProfile_;

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public static pb::MessageParser<WebRole> Parser { get { return _parser; } }
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public uint RoleId {
		get { return roleId_; }
		set {
			roleId_ = value;
		}
	}

	/// <summary>
	/// Null is rejected with an exception by CheckNotNull; use "" to clear the name.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public string Name {
		get { return name_; }
		set {
			name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public pbc::RepeatedField<uint> PartyLineIds {
		get { return partyLineIds_; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public bool AllPartyLines {
		get { return allPartyLines_; }
		set {
			allPartyLines_ = value;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public pbc::RepeatedField<global::ValbeLia.Protos.WebRolePage> Pages {
		get { return pages_; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public pbc::RepeatedField<global::ValbeLia.Protos.WebRoleKey> Keys {
		get { return keys_; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public bool HasKeys {
		get { return hasKeys_; }
		set {
			hasKeys_ = value;
		}
	}

	/// <summary>
	/// Setting null clears the nested message, so it is omitted from output; the getter returns
	/// null until something is assigned or parsed.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public global::ValbeLia.Protos.WebRoleVideo Video {
		get { return video_; }
		set {
			video_ = value;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public global::ValbeLia.Protos.PanelEncryption PanelEncryption {
		get { return panelEncryption_; }
		set {
			panelEncryption_ = value;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public bool Global {
		get { return global_; }
		set {
			global_ = value;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public global::ValbeLia.Protos.WebRoleRmk Rmk {
		get { return rmk_; }
		set {
			rmk_ = value;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public global::ValbeLia.Protos.PanelAudioProfile AudioProfile {
		get { return audioProfile_; }
		set {
			audioProfile_ = value;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public global::ValbeLia.Protos.PanelVideoProfile VideoProfile {
		get { return videoProfile_; }
		set {
			videoProfile_ = value;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public override bool Equals(object other) {
		return Equals(other as WebRole);
	}

	/// <summary>
	/// Nested messages are compared through object.Equals, which handles null on either side and
	/// otherwise calls their own value Equals.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public bool Equals(WebRole other) {
		if (ReferenceEquals(other, null)) {
			return false;
		}
		if (ReferenceEquals(other, this)) {
			return true;
		}
		if (RoleId != other.RoleId) return false;
		if (Name != other.Name) return false;
		if(!partyLineIds_.Equals(other.partyLineIds_)) return false;
		if (AllPartyLines != other.AllPartyLines) return false;
		if(!pages_.Equals(other.pages_)) return false;
		if(!keys_.Equals(other.keys_)) return false;
		if (HasKeys != other.HasKeys) return false;
		if (!object.Equals(Video, other.Video)) return false;
		if (PanelEncryption != other.PanelEncryption) return false;
		if (Global != other.Global) return false;
		if (!object.Equals(Rmk, other.Rmk)) return false;
		if (!object.Equals(AudioProfile, other.AudioProfile)) return false;
		if (!object.Equals(VideoProfile, other.VideoProfile)) return false;
		return Equals(_unknownFields, other._unknownFields);
	}

	/// <summary>
	/// Nested messages contribute their own hash only when present; null ones are skipped.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public override int GetHashCode() {
		int hash = 1;
		if (RoleId != 0) hash ^= RoleId.GetHashCode();
		if (Name.Length != 0) hash ^= Name.GetHashCode();
		hash ^= partyLineIds_.GetHashCode();
		if (AllPartyLines != false) hash ^= AllPartyLines.GetHashCode();
		hash ^= pages_.GetHashCode();
		hash ^= keys_.GetHashCode();
		if (HasKeys != false) hash ^= HasKeys.GetHashCode();
		if (video_ != null) hash ^= Video.GetHashCode();
		if (PanelEncryption != 0) hash ^= PanelEncryption.GetHashCode();
		if (Global != false) hash ^= Global.GetHashCode();
		if (rmk_ != null) hash ^= Rmk.GetHashCode();
		if (audioProfile_ != null) hash ^= AudioProfile.GetHashCode();
		if (videoProfile_ != null) hash ^= VideoProfile.GetHashCode();
		if (_unknownFields != null) {
			hash ^= _unknownFields.GetHashCode();
		}
		return hash;
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public override string ToString() {
		return pb::JsonFormatter.ToDiagnosticString(this);
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public void WriteTo(pb::CodedOutputStream output) {
		output.WriteRawMessage(this);
	}
	/// <summary>
	/// Writes present fields in field-number order; nested messages are written as tag, byte
	/// length, then contents, and absent (null) ones are skipped.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
		if (RoleId != 0) {
			output.WriteRawTag(8);
			output.WriteUInt32(RoleId);
		}
		if (Name.Length != 0) {
			output.WriteRawTag(18);
			output.WriteString(Name);
		}
		// Writes a single packed record for the whole list, or nothing when the list is empty.
		partyLineIds_.WriteTo(ref output, _repeated_partyLineIds_codec);
		if (AllPartyLines != false) {
			output.WriteRawTag(32);
			output.WriteBool(AllPartyLines);
		}
		pages_.WriteTo(ref output, _repeated_pages_codec);
		keys_.WriteTo(ref output, _repeated_keys_codec);
		if (HasKeys != false) {
			output.WriteRawTag(64);
			output.WriteBool(HasKeys);
		}
		if (video_ != null) {
			output.WriteRawTag(74);
			output.WriteMessage(Video);
		}
		// Cast to int for the varint encoding; an enum value of 0 is skipped like any other
		// default.
		if (PanelEncryption != 0) {
			output.WriteRawTag(80);
			output.WriteEnum((int) PanelEncryption);
		}
		if (Global != false) {
			output.WriteRawTag(88);
			output.WriteBool(Global);
		}
		if (rmk_ != null) {
			output.WriteRawTag(98);
			output.WriteMessage(Rmk);
		}
		if (audioProfile_ != null) {
			output.WriteRawTag(106);
			output.WriteMessage(AudioProfile);
		}
		if (videoProfile_ != null) {
			output.WriteRawTag(114);
			output.WriteMessage(VideoProfile);
		}
		if (_unknownFields != null) {
			_unknownFields.WriteTo(ref output);
		}
	}

	/// <summary>
	/// Every tag in this message is below 128, so each takes a one-byte varint, which is the 1
	/// added per field.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public int CalculateSize() {
		int size = 0;
		if (RoleId != 0) {
			size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RoleId);
		}
		if (Name.Length != 0) {
			size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
		}
		// Covers the tag, the length prefix and the sum of the varint sizes of all IDs in the
		// packed block.
		size += partyLineIds_.CalculateSize(_repeated_partyLineIds_codec);
		if (AllPartyLines != false) {
			size += 1 + 1;
		}
		size += pages_.CalculateSize(_repeated_pages_codec);
		size += keys_.CalculateSize(_repeated_keys_codec);
		if (HasKeys != false) {
			size += 1 + 1;
		}
		if (video_ != null) {
			// ComputeMessageSize includes the nested message's length prefix as well as its body.
			size += 1 + pb::CodedOutputStream.ComputeMessageSize(Video);
		}
		if (PanelEncryption != 0) {
			size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) PanelEncryption);
		}
		if (Global != false) {
			size += 1 + 1;
		}
		if (rmk_ != null) {
			size += 1 + pb::CodedOutputStream.ComputeMessageSize(Rmk);
		}
		if (audioProfile_ != null) {
			size += 1 + pb::CodedOutputStream.ComputeMessageSize(AudioProfile);
		}
		if (videoProfile_ != null) {
			size += 1 + pb::CodedOutputStream.ComputeMessageSize(VideoProfile);
		}
		if (_unknownFields != null) {
			size += _unknownFields.CalculateSize();
		}
		return size;
	}

	/// <summary>
	/// Nested messages are merged field by field into the existing instance, creating an empty one
	/// first if this side has none, rather than being replaced.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public void MergeFrom(WebRole other) {
		if (other == null) {
			return;
		}
		if (other.RoleId != 0) {
			RoleId = other.RoleId;
		}
		if (other.Name.Length != 0) {
			Name = other.Name;
		}
		partyLineIds_.Add(other.partyLineIds_);
		if (other.AllPartyLines != false) {
			AllPartyLines = other.AllPartyLines;
		}
		pages_.Add(other.pages_);
		keys_.Add(other.keys_);
		if (other.HasKeys != false) {
			HasKeys = other.HasKeys;
		}
		// Merging from other.Video keeps any fields here that other leaves at their default.
		if (other.video_ != null) {
			if (video_ == null) {
				Video = new global::ValbeLia.Protos.WebRoleVideo();
			}
			Video.MergeFrom(other.Video);
		}
		// An enum value of 0 in other is treated as unset and cannot overwrite a non-zero value
		// here.
		if (other.PanelEncryption != 0) {
			PanelEncryption = other.PanelEncryption;
		}
		if (other.Global != false) {
			Global = other.Global;
		}
		if (other.rmk_ != null) {
			if (rmk_ == null) {
				Rmk = new global::ValbeLia.Protos.WebRoleRmk();
			}
			Rmk.MergeFrom(other.Rmk);
		}
		if (other.audioProfile_ != null) {
			if (audioProfile_ == null) {
				AudioProfile = new global::ValbeLia.Protos.PanelAudioProfile();
			}
			AudioProfile.MergeFrom(other.AudioProfile);
		}
		if (other.videoProfile_ != null) {
			if (videoProfile_ == null) {
				VideoProfile = new global::ValbeLia.Protos.PanelVideoProfile();
			}
			VideoProfile.MergeFrom(other.VideoProfile);
		}
		_unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
	public void MergeFrom(pb::CodedInputStream input) {
		input.ReadRawMessage(this);
	}
	/// <summary>
	/// Parses tags in any order until end of input; a nested message that appears more than once is
	/// merged into the same instance.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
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
				case 8: {
					RoleId = input.ReadUInt32();
					break;
				}
				case 18: {
					Name = input.ReadString();
					break;
				}
				// Accepts both packed (26) and unpacked (24, one varint per tag) encodings of
				// field 3, so input from either kind of writer is read into the same list.
				case 26:
				case 24: {
					partyLineIds_.AddEntriesFrom(ref input, _repeated_partyLineIds_codec);
					break;
				}
				case 32: {
					AllPartyLines = input.ReadBool();
					break;
				}
				case 50: {
					pages_.AddEntriesFrom(ref input, _repeated_pages_codec);
					break;
				}
				case 58: {
					keys_.AddEntriesFrom(ref input, _repeated_keys_codec);
					break;
				}
				case 64: {
					HasKeys = input.ReadBool();
					break;
				}
				// Creates the nested message on first sight, then ReadMessage reads its length
				// prefix and parses that many bytes into it.
				case 74: {
					if (video_ == null) {
						Video = new global::ValbeLia.Protos.WebRoleVideo();
					}
					input.ReadMessage(Video);
					break;
				}
				case 80: {
					// A C# cast from int does not check the value, so enum numbers unknown to
					// PanelEncryption are kept as their raw number.
					PanelEncryption = (global::ValbeLia.Protos.PanelEncryption) input.ReadEnum();
					break;
				}
				case 88: {
					Global = input.ReadBool();
					break;
				}
				case 98: {
					if (rmk_ == null) {
						Rmk = new global::ValbeLia.Protos.WebRoleRmk();
					}
					input.ReadMessage(Rmk);
					break;
				}
				case 106: {
					if (audioProfile_ == null) {
						AudioProfile = new global::ValbeLia.Protos.PanelAudioProfile();
					}
					input.ReadMessage(AudioProfile);
					break;
				}
				case 114: {
					if (videoProfile_ == null) {
						VideoProfile = new global::ValbeLia.Protos.PanelVideoProfile();
					}
					input.ReadMessage(VideoProfile);
					break;
				}
			}
		}
	}
}

}

#endregion


#pragma warning restore 1591, 0612, 3021, 8981
