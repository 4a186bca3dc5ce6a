/*
 * Three protobuf message classes carry channel changes for an outbound audio stream. Each carries
 * an int32 in field 1 and a repeated list in field 2. In the two requests the list holds channel
 * association submessages; in the response it holds status enum values. Writing goes from WriteTo
 * through WriteRawMessage into InternalWriteTo, and CalculateSize must count exactly the bytes
 * that path emits. Parsing goes from Parser or MergeFrom into InternalMergeFrom, which dispatches
 * on each tag and keeps tags it doesn't know in a per-instance unknown-field set, so they are
 * written back out unchanged.
 */
#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {
  #region Messages

  /// <summary>
  /// Request message with UserData as field 1 (int32) and field 2 as a repeated list of
  /// AudioStreamChannelAssociation. The Obsolete attribute makes each use of this type raise a
  /// warning where it is used.
  /// </summary>
  [global::System.Obsolete]
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class AddInboundChannelsToOutboundAudioStreamRequest : pb::IMessage<AddInboundChannelsToOutboundAudioStreamRequest>
      , pb::IBufferMessage
      
  {
    /// <summary>
    /// One parser shared by all callers. Its factory gives a fresh, empty instance for each parse,
    /// and InternalMergeFrom then fills it, so parsed messages never share state.
    /// </summary>
    private static readonly pb::MessageParser<AddInboundChannelsToOutboundAudioStreamRequest> _parser = new pb::MessageParser<AddInboundChannelsToOutboundAudioStreamRequest>(() => new AddInboundChannelsToOutboundAudioStreamRequest());
    /// <summary>
    /// Stays null until a tag this class doesn't handle is read. It is then written after the known
    /// fields, so a read-then-write round trip keeps data from fields this class doesn't know.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<AddInboundChannelsToOutboundAudioStreamRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 8 picks this type from the reflection file's message list. The index must match that
      // list's order, or reflection and diagnostic JSON would describe a different message.
      get { return global::ValbeLia.Protos.OutboundStreamReflection.Descriptor.MessageTypes[8]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public AddInboundChannelsToOutboundAudioStreamRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public AddInboundChannelsToOutboundAudioStreamRequest(AddInboundChannelsToOutboundAudioStreamRequest other) : this() {
      userData_ = other.userData_;
      outboundChannelAssociations_ = other.outboundChannelAssociations_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public AddInboundChannelsToOutboundAudioStreamRequest Clone() {
      return new AddInboundChannelsToOutboundAudioStreamRequest(this);
    }

    /// <summary>Field number for the "UserData" field.</summary>
    public const int UserDataFieldNumber = 1;
    /// <summary>
    /// Zero is the proto3 default and also means "not set". A zero value is not serialized, not
    /// mixed into the hash and not copied by MergeFrom.
    /// </summary>
    private int userData_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int UserData {
      get { return userData_; }
      set {
        userData_ = value;
      }
    }

    /// <summary>Field number for the "OutboundChannelAssociations" field.</summary>
    public const int OutboundChannelAssociationsFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2 shifted left by three, or'd with wire type 2 (length-delimited). Each
    /// association goes out as its own tag, length prefix and submessage bytes.
    /// </summary>
    private static readonly pb::FieldCodec<global::ValbeLia.Protos.AudioStreamChannelAssociation> _repeated_outboundChannelAssociations_codec
        = pb::FieldCodec.ForMessage(18, global::ValbeLia.Protos.AudioStreamChannelAssociation.Parser);
    /// <summary>
    /// The field is readonly and the property has no setter, so callers change the list in place
    /// with Add, Remove or Clear. It is never null and starts empty.
    /// </summary>
    private readonly pbc::RepeatedField<global::ValbeLia.Protos.AudioStreamChannelAssociation> outboundChannelAssociations_ = new pbc::RepeatedField<global::ValbeLia.Protos.AudioStreamChannelAssociation>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::ValbeLia.Protos.AudioStreamChannelAssociation> OutboundChannelAssociations {
      get { return outboundChannelAssociations_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as AddInboundChannelsToOutboundAudioStreamRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(AddInboundChannelsToOutboundAudioStreamRequest other) {
      // A null argument returns false and the same instance returns true. Otherwise UserData, the
      // association lists (same count, equal elements, same order) and the unknown-field sets must
      // all match.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (UserData != other.UserData) return false;
      if(!outboundChannelAssociations_.Equals(other.outboundChannelAssociations_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each part. A zero UserData is skipped, which is the same as XOR
      // with 0's hash, so equal messages still hash equally. Example: UserData 5, empty list, no
      // unknown fields gives 1 ^ 5 ^ the list's hash.
      int hash = 1;
      if (UserData != 0) hash ^= UserData.GetHashCode();
      hash ^= outboundChannelAssociations_.GetHashCode();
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
      // WriteRawMessage calls back into InternalWriteTo below, so both write paths produce the
      // same bytes.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Tag 8 is field 1 with wire type 0 (varint). With UserData 0, an empty list and no unknown
      // fields, the whole message is zero bytes long.
      if (UserData != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(UserData);
      }
      // An empty list writes nothing. Fields go out in ascending field number, followed by any
      // unknown fields.
      outboundChannelAssociations_.WriteTo(ref output, _repeated_outboundChannelAssociations_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (UserData != 0) {
        // One byte for tag 8 plus the varint length of the value. For example, 300 needs 2 varint
        // bytes, so it adds 3. Negative int32 values are sign-extended to 10 bytes, so -1 adds 11.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(UserData);
      }
      size += outboundChannelAssociations_.CalculateSize(_repeated_outboundChannelAssociations_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(AddInboundChannelsToOutboundAudioStreamRequest other) {
      if (other == null) {
        return;
      }
      // A nonzero incoming UserData overwrites the current one; zero leaves it alone. The list
      // below is appended, not replaced, so merging the same request twice doubles its
      // associations.
      if (other.UserData != 0) {
        UserData = other.UserData;
      }
      outboundChannelAssociations_.Add(other.outboundChannelAssociations_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of input, or at the end of the current length limit when this
      // message is nested, and that ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      // The low three bits of a tag are its wire type. Wire type 4 ends a group, and returning
      // here hands control back to whatever was parsing that group.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // This catches any unhandled tag, including field 1 or 2 arriving with another wire
            // type. Such a field is stored, not dropped or rejected.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // A repeated tag 8 overwrites the earlier value, so the last one read wins.
            UserData = input.ReadInt32();
            break;
          }
          case 18: {
            // Each tag 18 holds one length-prefixed association. It is parsed with that type's
            // Parser and appended in arrival order.
            outboundChannelAssociations_.AddEntriesFrom(ref input, _repeated_outboundChannelAssociations_codec);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Response message with UserData as field 1 (int32) and field 2 as a repeated list of
  /// AudioActionStatus enum values. Like the request, it is marked Obsolete.
  /// </summary>
  [global::System.Obsolete]
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class AddInboundChannelsToOutboundAudioStreamResponse : pb::IMessage<AddInboundChannelsToOutboundAudioStreamResponse>
      , pb::IBufferMessage
      
  {
    private static readonly pb::MessageParser<AddInboundChannelsToOutboundAudioStreamResponse> _parser = new pb::MessageParser<AddInboundChannelsToOutboundAudioStreamResponse>(() => new AddInboundChannelsToOutboundAudioStreamResponse());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<AddInboundChannelsToOutboundAudioStreamResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 9 must match this type's position in the reflection file's message list.
      get { return global::ValbeLia.Protos.OutboundStreamReflection.Descriptor.MessageTypes[9]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public AddInboundChannelsToOutboundAudioStreamResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public AddInboundChannelsToOutboundAudioStreamResponse(AddInboundChannelsToOutboundAudioStreamResponse other) : this() {
      userData_ = other.userData_;
      // The enum list is cloned, so adding statuses to the copy doesn't change this instance.
      status_ = other.status_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public AddInboundChannelsToOutboundAudioStreamResponse Clone() {
      return new AddInboundChannelsToOutboundAudioStreamResponse(this);
    }

    /// <summary>Field number for the "UserData" field.</summary>
    public const int UserDataFieldNumber = 1;
    private int userData_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int UserData {
      get { return userData_; }
      set {
        userData_ = value;
      }
    }

    /// <summary>Field number for the "Status" field.</summary>
    public const int StatusFieldNumber = 2;
    /// <summary>
    /// Tag 18 gives field 2 wire type 2, so the enum list is written packed: one tag, one length,
    /// then every value as a varint. Example: values 1 and 3 are written as tag 18, length 2, then
    /// 1 and 3.
    /// </summary>
    private static readonly pb::FieldCodec<global::ValbeLia.Protos.AudioActionStatus> _repeated_status_codec
        = pb::FieldCodec.ForEnum(18, x => (int) x, x => (global::ValbeLia.Protos.AudioActionStatus) x);
    private readonly pbc::RepeatedField<global::ValbeLia.Protos.AudioActionStatus> status_ = new pbc::RepeatedField<global::ValbeLia.Protos.AudioActionStatus>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::ValbeLia.Protos.AudioActionStatus> Status {
      get { return status_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as AddInboundChannelsToOutboundAudioStreamResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(AddInboundChannelsToOutboundAudioStreamResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (UserData != other.UserData) return false;
      if(!status_.Equals(other.status_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (UserData != 0) hash ^= UserData.GetHashCode();
      // The list's hash depends on its elements in order, so the same statuses in a different
      // order normally hash differently.
      hash ^= status_.GetHashCode();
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

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (UserData != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(UserData);
      }
      // A packed empty list writes nothing at all: no tag and no zero length.
      status_.WriteTo(ref output, _repeated_status_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (UserData != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(UserData);
      }
      // The packed size is the tag byte plus the varint length prefix plus each value's varint
      // size. Example: values 1 and 3 give 1 + 1 + 2 = 4 bytes.
      size += status_.CalculateSize(_repeated_status_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(AddInboundChannelsToOutboundAudioStreamResponse other) {
      if (other == null) {
        return;
      }
      if (other.UserData != 0) {
        UserData = other.UserData;
      }
      // Statuses from the other response are appended after the current ones, and duplicates are
      // kept.
      status_.Add(other.status_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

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
            UserData = input.ReadInt32();
            break;
          }
          // Tag 18 (a packed block) and tag 16 (field 2 as a single varint) are both accepted.
          // Either encoding from a sender gives the same list, and the two can be mixed in one
          // message.
          case 18:
          case 16: {
            status_.AddEntriesFrom(ref input, _repeated_status_codec);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Request message with the same layout as the add request: int32 field 1 and associations under
  /// tag 18 in field 2. It is also marked Obsolete.
  /// </summary>
  [global::System.Obsolete]
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class RemoveInboundChannelsFromOutboundAudioStreamRequest : pb::IMessage<RemoveInboundChannelsFromOutboundAudioStreamRequest>
      , pb::IBufferMessage
      
  {
    private static readonly pb::MessageParser<RemoveInboundChannelsFromOutboundAudioStreamRequest> _parser = new pb::MessageParser<RemoveInboundChannelsFromOutboundAudioStreamRequest>(() => new RemoveInboundChannelsFromOutboundAudioStreamRequest());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<RemoveInboundChannelsFromOutboundAudioStreamRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 10 must match this type's position in the reflection file's message list.
      get { return global::ValbeLia.Protos.OutboundStreamReflection.Descriptor.MessageTypes[10]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public RemoveInboundChannelsFromOutboundAudioStreamRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public RemoveInboundChannelsFromOutboundAudioStreamRequest(RemoveInboundChannelsFromOutboundAudioStreamRequest other) : this() {
      userData_ = other.userData_;
      // The association list is cloned along with its message elements, and the unknown fields are
      // cloned too.
      outboundChannelAssociations_ = other.outboundChannelAssociations_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public RemoveInboundChannelsFromOutboundAudioStreamRequest Clone() {
      return new RemoveInboundChannelsFromOutboundAudioStreamRequest(this);
    }

    /// <summary>Field number for the "UserData" field.</summary>
    public const int UserDataFieldNumber = 1;
    private int userData_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int UserData {
      get { return userData_; }
      set {
        userData_ = value;
      }
    }

    /// <summary>Field number for the "OutboundChannelAssociations" field.</summary>
    public const int OutboundChannelAssociationsFieldNumber = 2;
    /// <summary>
    /// The field numbers and tags match the add request's. Bytes written by either request type
    /// therefore parse into the other without loss.
    /// </summary>
    private static readonly pb::FieldCodec<global::ValbeLia.Protos.AudioStreamChannelAssociation> _repeated_outboundChannelAssociations_codec
        = pb::FieldCodec.ForMessage(18, global::ValbeLia.Protos.AudioStreamChannelAssociation.Parser);
    private readonly pbc::RepeatedField<global::ValbeLia.Protos.AudioStreamChannelAssociation> outboundChannelAssociations_ = new pbc::RepeatedField<global::ValbeLia.Protos.AudioStreamChannelAssociation>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::ValbeLia.Protos.AudioStreamChannelAssociation> OutboundChannelAssociations {
      get { return outboundChannelAssociations_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RemoveInboundChannelsFromOutboundAudioStreamRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(RemoveInboundChannelsFromOutboundAudioStreamRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // UserData is compared first and the list second, and any mismatch stops the check.
      if (UserData != other.UserData) return false;
      if(!outboundChannelAssociations_.Equals(other.outboundChannelAssociations_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // A zero UserData is left out of the hash, just as it is left out of the serialized bytes.
      if (UserData != 0) hash ^= UserData.GetHashCode();
      hash ^= outboundChannelAssociations_.GetHashCode();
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

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (UserData != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(UserData);
      }
      // Each association is written with its own tag 18. An empty list adds no bytes.
      outboundChannelAssociations_.WriteTo(ref output, _repeated_outboundChannelAssociations_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (UserData != 0) {
        // One tag byte plus the varint size of the value. For example, UserData 1 adds 2 bytes.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(UserData);
      }
      size += outboundChannelAssociations_.CalculateSize(_repeated_outboundChannelAssociations_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(RemoveInboundChannelsFromOutboundAudioStreamRequest other) {
      if (other == null) {
        return;
      }
      // Zero never overwrites here, so a merge can't clear UserData back to zero.
      if (other.UserData != 0) {
        UserData = other.UserData;
      }
      outboundChannelAssociations_.Add(other.outboundChannelAssociations_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      // The end-group wire type stops parsing of this message and returns to the enclosing parse.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Fields this type doesn't handle are stored so the next write emits them again.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            UserData = input.ReadInt32();
            break;
          }
          case 18: {
            // Each tag 18 appends one parsed association. Repeated entries are kept, not
            // deduplicated.
            outboundChannelAssociations_.AddEntriesFrom(ref input, _repeated_outboundChannelAssociations_codec);
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code
