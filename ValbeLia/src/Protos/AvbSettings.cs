/*
 * Defines two protocol buffer messages and how they move to and from the wire. AvbSettings holds
 * stream, VLAN, class, interface, timing and reservation values, and AvbLiveStatus holds a
 * reservation state, failure details and four frame counters. Each message keeps one private field
 * per proto field. InternalWriteTo writes those fields in field-number order, CalculateSize
 * predicts the byte count with the same skip rules, and InternalMergeFrom reads them back by
 * switching on the raw tag. A field at its default value (zero, false, empty, ClassA or
 * NotRequested) is never written, hashed or merged, so all of these methods must keep identical
 * default checks. Tags the reader does not recognise go into an unknown-field set so they survive
 * a round trip.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>
  /// Settings message with nine fields; the debugger display calls ToString, so inspecting an
  /// instance in the debugger shows its JSON form.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class AvbSettings : pb::IMessage<AvbSettings>
      , pb::IBufferMessage
  {
    /// <summary>
    /// A single parser is shared by all callers; its factory builds an empty instance, and parsing
    /// then fills it through MergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<AvbSettings> _parser = new pb::MessageParser<AvbSettings>(() => new AvbSettings());
    /// <summary>
    /// Holds fields read from the wire whose tags this type does not handle; it stays null until
    /// such a field arrives or is merged in, which is why every user checks it for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<AvbSettings> Parser { get { return _parser; } }

    /// <summary>
    /// Looks the descriptor up at position 5 in the shared reflection class's message list, so this
    /// index must keep matching the message's place in that list; AvbLiveStatus uses the next slot,
    /// 6.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::ValbeLia.Protos.SharedReflection.Descriptor.MessageTypes[5]; }
    }

    /// <summary>
    /// Explicit IMessage form, so reflection through the interface returns the same static
    /// descriptor.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AvbSettings() {
    }

    /// <summary>
    /// Used by Clone. Value fields are copied directly, while the ByteString and string fields
    /// share their references, which is harmless because both types are immutable. Only the
    /// unknown-field set is cloned, so a later merge into either copy does not show up in the
    /// other.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AvbSettings(AvbSettings other) : this() {
      streamId_ = other.streamId_;
      destinationMac_ = other.destinationMac_;
      vlanId_ = other.vlanId_;
      vlanPcp_ = other.vlanPcp_;
      srClass_ = other.srClass_;
      interfaceName_ = other.interfaceName_;
      maxTransitTimeUs_ = other.maxTransitTimeUs_;
      reservationEnabled_ = other.reservationEnabled_;
      containerBits_ = other.containerBits_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AvbSettings Clone() {
      return new AvbSettings(this);
    }

    /// <summary>Field number for the "stream_id" field.</summary>
    public const int StreamIdFieldNumber = 1;
    /// <summary>
    /// Field 1 is a varint under tag 8, which is (1 &lt;&lt; 3) | 0; zero counts as unset and is
    /// not written.
    /// </summary>
    private ulong streamId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong StreamId {
      get { return streamId_; }
      set {
        streamId_ = value;
      }
    }

    /// <summary>Field number for the "destination_mac" field.</summary>
    public const int DestinationMacFieldNumber = 2;
    /// <summary>
    /// Field 2 is length-delimited bytes under tag 18, which is (2 &lt;&lt; 3) | 2. It starts as
    /// ByteString.Empty rather than null, so the Length checks elsewhere need no null test.
    /// </summary>
    private pb::ByteString destinationMac_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString DestinationMac {
      get { return destinationMac_; }
      set {
        // A null value throws ArgumentNullException; assign ByteString.Empty to clear the field.
        destinationMac_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "vlan_id" field.</summary>
    public const int VlanIdFieldNumber = 3;
    /// <summary>
    /// Field 3 is a varint under tag 24; any uint is accepted and no range is checked here.
    /// </summary>
    private uint vlanId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint VlanId {
      get { return vlanId_; }
      set {
        vlanId_ = value;
      }
    }

    /// <summary>Field number for the "vlan_pcp" field.</summary>
    public const int VlanPcpFieldNumber = 4;
    /// <summary>
    /// Field 4 is a varint under tag 32, likewise with no range check.
    /// </summary>
    private uint vlanPcp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint VlanPcp {
      get { return vlanPcp_; }
      set {
        vlanPcp_ = value;
      }
    }

    /// <summary>Field number for the "sr_class" field.</summary>
    public const int SrClassFieldNumber = 5;
    /// <summary>
    /// Field 5 is an enum under tag 40. ClassA is the value treated as default, so a message
    /// holding ClassA writes nothing for this field and decodes back to ClassA.
    /// </summary>
    private global::ValbeLia.Protos.AvbSrClass srClass_ = global::ValbeLia.Protos.AvbSrClass.ClassA;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.AvbSrClass SrClass {
      get { return srClass_; }
      set {
        srClass_ = value;
      }
    }

    /// <summary>Field number for the "interface_name" field.</summary>
    public const int InterfaceNameFieldNumber = 6;
    /// <summary>
    /// Field 6 is a UTF-8 string under tag 50, which is (6 &lt;&lt; 3) | 2; the empty string counts
    /// as unset.
    /// </summary>
    private string interfaceName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string InterfaceName {
      get { return interfaceName_; }
      set {
        // A null value throws; assign "" to clear the field.
        interfaceName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "max_transit_time_us" field.</summary>
    public const int MaxTransitTimeUsFieldNumber = 7;
    /// <summary>
    /// Field 7 is a varint under tag 56.
    /// </summary>
    private uint maxTransitTimeUs_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint MaxTransitTimeUs {
      get { return maxTransitTimeUs_; }
      set {
        maxTransitTimeUs_ = value;
      }
    }

    /// <summary>Field number for the "reservation_enabled" field.</summary>
    public const int ReservationEnabledFieldNumber = 8;
    /// <summary>
    /// Field 8 sits under tag 64; only true is ever written.
    /// </summary>
    private bool reservationEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool ReservationEnabled {
      get { return reservationEnabled_; }
      set {
        reservationEnabled_ = value;
      }
    }

    /// <summary>Field number for the "container_bits" field.</summary>
    public const int ContainerBitsFieldNumber = 9;
    /// <summary>
    /// Field 9 is a varint under tag 72.
    /// </summary>
    private uint containerBits_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint ContainerBits {
      get { return containerBits_; }
      set {
        containerBits_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as AvbSettings);
    }

    /// <summary>
    /// Compares every field by value, with ByteString and string compared by content, and then
    /// compares the unknown-field sets. The static object.Equals call treats two null sets as
    /// equal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(AvbSettings other) {
      // Null is never equal, and the same reference is equal without checking any field.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (StreamId != other.StreamId) return false;
      if (DestinationMac != other.DestinationMac) return false;
      if (VlanId != other.VlanId) return false;
      if (VlanPcp != other.VlanPcp) return false;
      if (SrClass != other.SrClass) return false;
      if (InterfaceName != other.InterfaceName) return false;
      if (MaxTransitTimeUs != other.MaxTransitTimeUs) return false;
      if (ReservationEnabled != other.ReservationEnabled) return false;
      if (ContainerBits != other.ContainerBits) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Starts at 1 and XORs in the hash of each field that differs from its default, so instances
    /// that Equals reports as equal also hash alike. For example, with only VlanId = 5 set, the
    /// result is 1 ^ 5 = 4, since a uint hashes to its own value.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (StreamId != 0UL) hash ^= StreamId.GetHashCode();
      if (DestinationMac.Length != 0) hash ^= DestinationMac.GetHashCode();
      if (VlanId != 0) hash ^= VlanId.GetHashCode();
      if (VlanPcp != 0) hash ^= VlanPcp.GetHashCode();
      if (SrClass != global::ValbeLia.Protos.AvbSrClass.ClassA) hash ^= SrClass.GetHashCode();
      if (InterfaceName.Length != 0) hash ^= InterfaceName.GetHashCode();
      if (MaxTransitTimeUs != 0) hash ^= MaxTransitTimeUs.GetHashCode();
      if (ReservationEnabled != false) hash ^= ReservationEnabled.GetHashCode();
      if (ContainerBits != 0) hash ^= ContainerBits.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    /// <summary>
    /// Formats the message with JsonFormatter's diagnostic output for logs and the debugger.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Passes the stream to the library, which calls InternalWriteTo below.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    /// <summary>
    /// Writes each non-default field as a one-byte tag followed by its value, in field-number
    /// order, and then adds any unknown fields. Each tag is (field number &lt;&lt; 3) | wire type,
    /// which fits in one byte for fields 1 to 15.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (StreamId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(StreamId);
      }
      if (DestinationMac.Length != 0) {
        // Wire type 2 makes WriteBytes write a varint length before the raw bytes, for example 6
        // raw bytes become 1 length byte plus 6.
        output.WriteRawTag(18);
        output.WriteBytes(DestinationMac);
      }
      if (VlanId != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(VlanId);
      }
      if (VlanPcp != 0) {
        output.WriteRawTag(32);
        output.WriteUInt32(VlanPcp);
      }
      if (SrClass != global::ValbeLia.Protos.AvbSrClass.ClassA) {
        output.WriteRawTag(40);
        // The enum is written as its integer, so numbers with no named member still round-trip.
        output.WriteEnum((int) SrClass);
      }
      if (InterfaceName.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(InterfaceName);
      }
      if (MaxTransitTimeUs != 0) {
        output.WriteRawTag(56);
        output.WriteUInt32(MaxTransitTimeUs);
      }
      if (ReservationEnabled != false) {
        output.WriteRawTag(64);
        output.WriteBool(ReservationEnabled);
      }
      if (ContainerBits != 0) {
        output.WriteRawTag(72);
        output.WriteUInt32(ContainerBits);
      }
      if (_unknownFields != null) {
        // Unknown fields are written after all known ones, so a reader meets them as trailing
        // tags.
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Returns the byte count InternalWriteTo will produce, using the same default checks; each
    /// present field costs one tag byte plus its encoded value. Example: StreamId = 300 takes a
    /// 2-byte varint, so 3 bytes, and InterfaceName = "eth0" takes 1 tag byte, 1 length byte and 4
    /// bytes, so 6; together the message is 9 bytes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (StreamId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(StreamId);
      }
      if (DestinationMac.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(DestinationMac);
      }
      if (VlanId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(VlanId);
      }
      if (VlanPcp != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(VlanPcp);
      }
      if (SrClass != global::ValbeLia.Protos.AvbSrClass.ClassA) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) SrClass);
      }
      if (InterfaceName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(InterfaceName);
      }
      if (MaxTransitTimeUs != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(MaxTransitTimeUs);
      }
      if (ReservationEnabled != false) {
        // A bool is always a one-byte varint, so tag plus value is a fixed 2 bytes.
        size += 1 + 1;
      }
      if (ContainerBits != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ContainerBits);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Copies only the fields that are non-default in other, so a merge can set a field but never
    /// clear one. For example, a source with ReservationEnabled false leaves a true target
    /// unchanged. A null source is ignored, and the unknown fields of both messages are combined.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(AvbSettings other) {
      if (other == null) {
        return;
      }
      if (other.StreamId != 0UL) {
        StreamId = other.StreamId;
      }
      if (other.DestinationMac.Length != 0) {
        DestinationMac = other.DestinationMac;
      }
      if (other.VlanId != 0) {
        VlanId = other.VlanId;
      }
      if (other.VlanPcp != 0) {
        VlanPcp = other.VlanPcp;
      }
      if (other.SrClass != global::ValbeLia.Protos.AvbSrClass.ClassA) {
        SrClass = other.SrClass;
      }
      if (other.InterfaceName.Length != 0) {
        InterfaceName = other.InterfaceName;
      }
      if (other.MaxTransitTimeUs != 0) {
        MaxTransitTimeUs = other.MaxTransitTimeUs;
      }
      if (other.ReservationEnabled != false) {
        ReservationEnabled = other.ReservationEnabled;
      }
      if (other.ContainerBits != 0) {
        ContainerBits = other.ContainerBits;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Bytes are routed to InternalMergeFrom below and merged onto the current values rather than
    /// replacing the whole message.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    /// <summary>
    /// Reads tags until ReadTag returns 0 at the end of input. Each matching tag overwrites its
    /// field, so when a field number repeats the last value wins. Any other tag goes to the
    /// unknown-field set, including a known field number arriving with a different wire type.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
    {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 marks the end of a group; returning here gives control back to whichever
        // parser opened that group.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Reads this field's value off the input and stores it, creating the set on first use.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            StreamId = input.ReadUInt64();
            break;
          }
          case 18: {
            // A repeated tag 18 replaces the bytes rather than joining them.
            DestinationMac = input.ReadBytes();
            break;
          }
          case 24: {
            VlanId = input.ReadUInt32();
            break;
          }
          case 32: {
            VlanPcp = input.ReadUInt32();
            break;
          }
          case 40: {
            // ReadEnum returns a raw int, and the cast keeps numbers with no named member, so an
            // unrecognised class value is stored as is rather than rejected.
            SrClass = (global::ValbeLia.Protos.AvbSrClass) input.ReadEnum();
            break;
          }
          case 50: {
            InterfaceName = input.ReadString();
            break;
          }
          case 56: {
            MaxTransitTimeUs = input.ReadUInt32();
            break;
          }
          case 64: {
            ReservationEnabled = input.ReadBool();
            break;
          }
          case 72: {
            ContainerBits = input.ReadUInt32();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Status message with a reservation state, a failure code and bridge id, and four 64-bit
  /// counters; its write, size, merge and hash steps follow the same pattern as AvbSettings.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class AvbLiveStatus : pb::IMessage<AvbLiveStatus>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One shared parser whose factory creates the empty instance that parsing fills.
    /// </summary>
    private static readonly pb::MessageParser<AvbLiveStatus> _parser = new pb::MessageParser<AvbLiveStatus>(() => new AvbLiveStatus());
    /// <summary>
    /// Stays null until an unrecognised tag is read or merged in.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<AvbLiveStatus> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Slot 6 in the shared message list, directly after AvbSettings; it must keep matching that
      // list.
      get { return global::ValbeLia.Protos.SharedReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AvbLiveStatus() {
    }

    /// <summary>
    /// Counters and codes are copied by value, the bridge id's immutable ByteString is shared, and
    /// only the unknown-field set is cloned.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AvbLiveStatus(AvbLiveStatus other) : this() {
      reservationState_ = other.reservationState_;
      failureCode_ = other.failureCode_;
      failureBridgeId_ = other.failureBridgeId_;
      framesSent_ = other.framesSent_;
      framesReceived_ = other.framesReceived_;
      framesLate_ = other.framesLate_;
      sequenceErrors_ = other.sequenceErrors_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AvbLiveStatus Clone() {
      return new AvbLiveStatus(this);
    }

    /// <summary>Field number for the "reservation_state" field.</summary>
    public const int ReservationStateFieldNumber = 1;
    /// <summary>
    /// Field 1 is an enum under tag 8; NotRequested is the value treated as default and is never
    /// written.
    /// </summary>
    private global::ValbeLia.Protos.AvbReservationState reservationState_ = global::ValbeLia.Protos.AvbReservationState.NotRequested;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.AvbReservationState ReservationState {
      get { return reservationState_; }
      set {
        reservationState_ = value;
      }
    }

    /// <summary>Field number for the "failure_code" field.</summary>
    public const int FailureCodeFieldNumber = 2;
    /// <summary>
    /// Field 2 is a varint under tag 16, which is (2 &lt;&lt; 3) | 0.
    /// </summary>
    private uint failureCode_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint FailureCode {
      get { return failureCode_; }
      set {
        failureCode_ = value;
      }
    }

    /// <summary>Field number for the "failure_bridge_id" field.</summary>
    public const int FailureBridgeIdFieldNumber = 3;
    /// <summary>
    /// Field 3 is bytes under tag 26, which is (3 &lt;&lt; 3) | 2; it starts empty rather than
    /// null, and the setter rejects null.
    /// </summary>
    private pb::ByteString failureBridgeId_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString FailureBridgeId {
      get { return failureBridgeId_; }
      set {
        failureBridgeId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "frames_sent" field.</summary>
    public const int FramesSentFieldNumber = 4;
    /// <summary>
    /// Fields 4 to 7, under tags 32, 40, 48 and 56, are 64-bit varints. A counter at zero costs no
    /// bytes, while one near ulong.MaxValue costs ten bytes plus its tag.
    /// </summary>
    private ulong framesSent_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong FramesSent {
      get { return framesSent_; }
      set {
        framesSent_ = value;
      }
    }

    /// <summary>Field number for the "frames_received" field.</summary>
    public const int FramesReceivedFieldNumber = 5;
    private ulong framesReceived_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong FramesReceived {
      get { return framesReceived_; }
      set {
        framesReceived_ = value;
      }
    }

    /// <summary>Field number for the "frames_late" field.</summary>
    public const int FramesLateFieldNumber = 6;
    private ulong framesLate_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong FramesLate {
      get { return framesLate_; }
      set {
        framesLate_ = value;
      }
    }

    /// <summary>Field number for the "sequence_errors" field.</summary>
    public const int SequenceErrorsFieldNumber = 7;
    private ulong sequenceErrors_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong SequenceErrors {
      get { return sequenceErrors_; }
      set {
        sequenceErrors_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as AvbLiveStatus);
    }

    /// <summary>
    /// Compares the state, code, bridge id content and all four counters, then the unknown-field
    /// sets.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(AvbLiveStatus other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ReservationState != other.ReservationState) return false;
      if (FailureCode != other.FailureCode) return false;
      if (FailureBridgeId != other.FailureBridgeId) return false;
      if (FramesSent != other.FramesSent) return false;
      if (FramesReceived != other.FramesReceived) return false;
      if (FramesLate != other.FramesLate) return false;
      if (SequenceErrors != other.SequenceErrors) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Same scheme as AvbSettings: start at 1 and XOR in only the non-default fields, so equal
    /// messages hash alike.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ReservationState != global::ValbeLia.Protos.AvbReservationState.NotRequested) hash ^= ReservationState.GetHashCode();
      if (FailureCode != 0) hash ^= FailureCode.GetHashCode();
      if (FailureBridgeId.Length != 0) hash ^= FailureBridgeId.GetHashCode();
      if (FramesSent != 0UL) hash ^= FramesSent.GetHashCode();
      if (FramesReceived != 0UL) hash ^= FramesReceived.GetHashCode();
      if (FramesLate != 0UL) hash ^= FramesLate.GetHashCode();
      if (SequenceErrors != 0UL) hash ^= SequenceErrors.GetHashCode();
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
    /// <summary>
    /// Same layout rules as the settings writer: tag byte, then value, only for non-default fields,
    /// with unknown fields last.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ReservationState != global::ValbeLia.Protos.AvbReservationState.NotRequested) {
        output.WriteRawTag(8);
        // The state is written as its integer value, so unnamed numbers also round-trip.
        output.WriteEnum((int) ReservationState);
      }
      if (FailureCode != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(FailureCode);
      }
      if (FailureBridgeId.Length != 0) {
        output.WriteRawTag(26);
        output.WriteBytes(FailureBridgeId);
      }
      if (FramesSent != 0UL) {
        output.WriteRawTag(32);
        output.WriteUInt64(FramesSent);
      }
      if (FramesReceived != 0UL) {
        output.WriteRawTag(40);
        output.WriteUInt64(FramesReceived);
      }
      if (FramesLate != 0UL) {
        output.WriteRawTag(48);
        output.WriteUInt64(FramesLate);
      }
      if (SequenceErrors != 0UL) {
        output.WriteRawTag(56);
        output.WriteUInt64(SequenceErrors);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Must stay in step with InternalWriteTo. For example, FramesSent = 1000 is a 2-byte varint,
    /// so it adds 1 + 2 = 3 bytes, while a message with NotRequested and every other field at zero
    /// has size 0.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ReservationState != global::ValbeLia.Protos.AvbReservationState.NotRequested) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) ReservationState);
      }
      if (FailureCode != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(FailureCode);
      }
      if (FailureBridgeId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(FailureBridgeId);
      }
      if (FramesSent != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(FramesSent);
      }
      if (FramesReceived != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(FramesReceived);
      }
      if (FramesLate != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(FramesLate);
      }
      if (SequenceErrors != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(SequenceErrors);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Counters merge by overwrite, not by addition: a non-zero FramesSent in other replaces the
    /// current count, and a zero one leaves it as it is.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(AvbLiveStatus other) {
      if (other == null) {
        return;
      }
      if (other.ReservationState != global::ValbeLia.Protos.AvbReservationState.NotRequested) {
        ReservationState = other.ReservationState;
      }
      if (other.FailureCode != 0) {
        FailureCode = other.FailureCode;
      }
      if (other.FailureBridgeId.Length != 0) {
        FailureBridgeId = other.FailureBridgeId;
      }
      if (other.FramesSent != 0UL) {
        FramesSent = other.FramesSent;
      }
      if (other.FramesReceived != 0UL) {
        FramesReceived = other.FramesReceived;
      }
      if (other.FramesLate != 0UL) {
        FramesLate = other.FramesLate;
      }
      if (other.SequenceErrors != 0UL) {
        SequenceErrors = other.SequenceErrors;
      }
      // Unknown fields of both messages are combined, not replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    /// <summary>
    /// Same loop as in AvbSettings: known tags overwrite their field with the last value winning,
    /// and every other tag is kept as an unknown field.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
    {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        // Returning on wire type 4 lets the parser of an enclosing group consume its end marker.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // The cast keeps state numbers that have no named member instead of rejecting them.
            ReservationState = (global::ValbeLia.Protos.AvbReservationState) input.ReadEnum();
            break;
          }
          case 16: {
            FailureCode = input.ReadUInt32();
            break;
          }
          case 26: {
            FailureBridgeId = input.ReadBytes();
            break;
          }
          case 32: {
            FramesSent = input.ReadUInt64();
            break;
          }
          case 40: {
            FramesReceived = input.ReadUInt64();
            break;
          }
          case 48: {
            FramesLate = input.ReadUInt64();
            break;
          }
          case 56: {
            SequenceErrors = input.ReadUInt64();
            break;
          }
        }
      }
    }

  }

}

#endregion
