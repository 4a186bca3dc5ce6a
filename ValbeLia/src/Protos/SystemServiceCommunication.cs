/*
 * Defines two protocol buffer message types for the Google.Protobuf runtime, one holding a name
 * with unsigned traffic counters and two rates, the other holding process figures. Each type can
 * copy, compare, hash, size, write and parse itself. Writing runs from WriteTo through the
 * runtime's WriteRawMessage into InternalWriteTo, and reading runs from Parser or
 * MergeFrom(CodedInputStream) through ReadRawMessage into InternalMergeFrom. Any field left at
 * zero, or the empty string, is skipped when writing, sizing, hashing and merging, and
 * CalculateSize must count exactly the bytes InternalWriteTo emits. Tags with no matching field
 * are kept in _unknownFields and written back out.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  #region Messages
  /// <summary>
  /// Holds a name string, nine unsigned 64-bit counters (fields 2 to 10) and two double rates
  /// (fields 11 and 12); the debugger display shows the same JSON text that ToString returns.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class NetworkInterfaceUsage : pb::IMessage<NetworkInterfaceUsage>
      , pb::IBufferMessage
      {
    /// <summary>
    /// Shared by every caller of Parser; each parse calls the factory for a fresh, empty instance
    /// and merges the input into it, so fields missing from the input keep their zero defaults.
    /// </summary>
    private static readonly pb::MessageParser<NetworkInterfaceUsage> _parser = new pb::MessageParser<NetworkInterfaceUsage>(() => new NetworkInterfaceUsage());
    /// <summary>
    /// Stays null until a tag with no matching case is read or another message's unknown fields are
    /// merged in; each use below either checks for null or passes it to an UnknownFieldSet helper
    /// that accepts null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<NetworkInterfaceUsage> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Finds this type's descriptor by its position in SystemReflection's list of message types;
      // ToString's JSON output depends on it, so the index has to match this message's place in
      // that list.
      get { return global::ValbeLia.Protos.SystemReflection.Descriptor.MessageTypes[57]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NetworkInterfaceUsage() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NetworkInterfaceUsage(NetworkInterfaceUsage other) : this() {
      // Copies each field directly; strings are immutable, so sharing the name is harmless, and
      // the unknown fields go through UnknownFieldSet.Clone so the copy does not hold the source's
      // set reference.
      interfaceName_ = other.interfaceName_;
      linkSpeedBps_ = other.linkSpeedBps_;
      rxBytes_ = other.rxBytes_;
      txBytes_ = other.txBytes_;
      rxPackets_ = other.rxPackets_;
      txPackets_ = other.txPackets_;
      rxErrors_ = other.rxErrors_;
      txErrors_ = other.txErrors_;
      rxDropped_ = other.rxDropped_;
      txDropped_ = other.txDropped_;
      rxBytesPerSecond_ = other.rxBytesPerSecond_;
      txBytesPerSecond_ = other.txBytesPerSecond_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NetworkInterfaceUsage Clone() {
      // Clone is only the copy constructor, so any field added to the class must also be copied
      // there or clones will silently lose it.
      return new NetworkInterfaceUsage(this);
    }

    /// <summary>Field number for the "interface_name" field.</summary>
    public const int InterfaceNameFieldNumber = 1;
    /// <summary>
    /// Starts as the empty string rather than null, so the Length checks in hashing, writing,
    /// sizing and merging never meet a null reference.
    /// </summary>
    private string interfaceName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string InterfaceName {
      get { return interfaceName_; }
      set {
        // Throws ArgumentNullException for null, which keeps the field non-null; assign the empty
        // string to clear it, and note that an empty name counts as absent and is never written.
        interfaceName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "link_speed_bps" field.</summary>
    public const int LinkSpeedBpsFieldNumber = 2;
    /// <summary>
    /// Like every ulong field here, zero means unset: it is not written, sized, hashed or merged,
    /// so a real reading of 0 and a field missing from the input read back the same.
    /// </summary>
    private ulong linkSpeedBps_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong LinkSpeedBps {
      get { return linkSpeedBps_; }
      set {
        linkSpeedBps_ = value;
      }
    }

    /// <summary>Field number for the "rx_bytes" field.</summary>
    public const int RxBytesFieldNumber = 3;
    private ulong rxBytes_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong RxBytes {
      get { return rxBytes_; }
      set {
        rxBytes_ = value;
      }
    }

    /// <summary>Field number for the "tx_bytes" field.</summary>
    public const int TxBytesFieldNumber = 4;
    private ulong txBytes_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong TxBytes {
      get { return txBytes_; }
      set {
        txBytes_ = value;
      }
    }

    /// <summary>Field number for the "rx_packets" field.</summary>
    public const int RxPacketsFieldNumber = 5;
    private ulong rxPackets_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong RxPackets {
      get { return rxPackets_; }
      set {
        rxPackets_ = value;
      }
    }

    /// <summary>Field number for the "tx_packets" field.</summary>
    public const int TxPacketsFieldNumber = 6;
    private ulong txPackets_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong TxPackets {
      get { return txPackets_; }
      set {
        txPackets_ = value;
      }
    }

    /// <summary>Field number for the "rx_errors" field.</summary>
    public const int RxErrorsFieldNumber = 7;
    private ulong rxErrors_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong RxErrors {
      get { return rxErrors_; }
      set {
        rxErrors_ = value;
      }
    }

    /// <summary>Field number for the "tx_errors" field.</summary>
    public const int TxErrorsFieldNumber = 8;
    private ulong txErrors_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong TxErrors {
      get { return txErrors_; }
      set {
        txErrors_ = value;
      }
    }

    /// <summary>Field number for the "rx_dropped" field.</summary>
    public const int RxDroppedFieldNumber = 9;
    private ulong rxDropped_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong RxDropped {
      get { return rxDropped_; }
      set {
        rxDropped_ = value;
      }
    }

    /// <summary>Field number for the "tx_dropped" field.</summary>
    public const int TxDroppedFieldNumber = 10;
    private ulong txDropped_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong TxDropped {
      get { return txDropped_; }
      set {
        txDropped_ = value;
      }
    }

    /// <summary>Field number for the "rx_bytes_per_second" field.</summary>
    public const int RxBytesPerSecondFieldNumber = 11;
    /// <summary>
    /// Both rates are doubles sent as fixed 8-byte values; Equals compares them through the bitwise
    /// comparer, so a NaN equals a NaN with identical bits, while 0.0 and -0.0 are not equal.
    /// </summary>
    private double rxBytesPerSecond_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double RxBytesPerSecond {
      get { return rxBytesPerSecond_; }
      set {
        rxBytesPerSecond_ = value;
      }
    }

    /// <summary>Field number for the "tx_bytes_per_second" field.</summary>
    public const int TxBytesPerSecondFieldNumber = 12;
    private double txBytesPerSecond_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double TxBytesPerSecond {
      get { return txBytesPerSecond_; }
      set {
        txBytesPerSecond_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // A null or an object of another type becomes null through the as cast, and the typed
      // overload then returns false.
      return Equals(other as NetworkInterfaceUsage);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(NetworkInterfaceUsage other) {
      // Null is never equal; the reference check after it skips the field-by-field walk when both
      // sides are the same instance.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Uses C# string inequality, which is ordinal and case-sensitive, so names that differ only
      // in case make the messages unequal.
      if (InterfaceName != other.InterfaceName) return false;
      if (LinkSpeedBps != other.LinkSpeedBps) return false;
      if (RxBytes != other.RxBytes) return false;
      if (TxBytes != other.TxBytes) return false;
      if (RxPackets != other.RxPackets) return false;
      if (TxPackets != other.TxPackets) return false;
      if (RxErrors != other.RxErrors) return false;
      if (TxErrors != other.TxErrors) return false;
      if (RxDropped != other.RxDropped) return false;
      if (TxDropped != other.TxDropped) return false;
      // Bitwise comparison rather than ==, so two messages that both hold the same NaN rate can
      // still be equal, which == alone would never allow.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(RxBytesPerSecond, other.RxBytesPerSecond)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(TxBytesPerSecond, other.TxBytesPerSecond)) return false;
      // Static object.Equals treats two null sets as equal, so messages with the same known fields
      // but different leftover tags from parsing compare unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each field that differs from its default, skipping
      // defaults just as serialization does; doubles use the bitwise comparer's hash to stay
      // consistent with Equals.
      int hash = 1;
      if (InterfaceName.Length != 0) hash ^= InterfaceName.GetHashCode();
      if (LinkSpeedBps != 0UL) hash ^= LinkSpeedBps.GetHashCode();
      if (RxBytes != 0UL) hash ^= RxBytes.GetHashCode();
      if (TxBytes != 0UL) hash ^= TxBytes.GetHashCode();
      if (RxPackets != 0UL) hash ^= RxPackets.GetHashCode();
      if (TxPackets != 0UL) hash ^= TxPackets.GetHashCode();
      if (RxErrors != 0UL) hash ^= RxErrors.GetHashCode();
      if (TxErrors != 0UL) hash ^= TxErrors.GetHashCode();
      if (RxDropped != 0UL) hash ^= RxDropped.GetHashCode();
      if (TxDropped != 0UL) hash ^= TxDropped.GetHashCode();
      if (RxBytesPerSecond != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(RxBytesPerSecond);
      if (TxBytesPerSecond != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(TxBytesPerSecond);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Renders JSON through the descriptor; under the protobuf JSON mapping, the 64-bit counters
      // appear as quoted strings.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands off to the runtime, which then calls InternalWriteTo below with a write context over
      // the stream's buffer.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag is the field number shifted left three bits, ORed with the wire type: 10 is field
      // 1 with type 2 (length-delimited), so the name goes out as a length prefix and then its
      // UTF-8 bytes. Fields are written in field-number order, and only when non-default.
      if (InterfaceName.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(InterfaceName);
      }
      if (LinkSpeedBps != 0UL) {
        // 16 is field 2 shifted left (16) with wire type 0, a varint; the counters up to field 10
        // follow the same pattern, with tags 24 to 80 in steps of 8.
        output.WriteRawTag(16);
        output.WriteUInt64(LinkSpeedBps);
      }
      if (RxBytes != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(RxBytes);
      }
      if (TxBytes != 0UL) {
        output.WriteRawTag(32);
        output.WriteUInt64(TxBytes);
      }
      if (RxPackets != 0UL) {
        output.WriteRawTag(40);
        output.WriteUInt64(RxPackets);
      }
      if (TxPackets != 0UL) {
        output.WriteRawTag(48);
        output.WriteUInt64(TxPackets);
      }
      if (RxErrors != 0UL) {
        output.WriteRawTag(56);
        output.WriteUInt64(RxErrors);
      }
      if (TxErrors != 0UL) {
        output.WriteRawTag(64);
        output.WriteUInt64(TxErrors);
      }
      if (RxDropped != 0UL) {
        output.WriteRawTag(72);
        output.WriteUInt64(RxDropped);
      }
      if (TxDropped != 0UL) {
        output.WriteRawTag(80);
        output.WriteUInt64(TxDropped);
      }
      if (RxBytesPerSecond != 0D) {
        // 89 is field 11 shifted left (88) plus wire type 1, a fixed 64-bit value, which is how
        // the double is stored; 97 below encodes field 12 the same way.
        output.WriteRawTag(89);
        output.WriteDouble(RxBytesPerSecond);
      }
      if (TxBytesPerSecond != 0D) {
        output.WriteRawTag(97);
        output.WriteDouble(TxBytesPerSecond);
      }
      if (_unknownFields != null) {
        // Tags kept from parsing are written after all known fields, so they survive a parse and
        // rewrite round trip.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must total exactly the bytes InternalWriteTo emits, since the runtime uses this figure,
      // for example as the length prefix when the message is nested. Every tag costs 1 byte
      // because field numbers up to 15 give tags below 128; for the name "eth0" that is 1 tag + 1
      // length + 4 = 6 bytes.
      int size = 0;
      if (InterfaceName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(InterfaceName);
      }
      if (LinkSpeedBps != 0UL) {
        // A varint carries 7 bits per byte, so an RxBytes of 300 needs 2 bytes and the field costs
        // 1 + 2 = 3 bytes, while a value of 100 costs 2.
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(LinkSpeedBps);
      }
      if (RxBytes != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(RxBytes);
      }
      if (TxBytes != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(TxBytes);
      }
      if (RxPackets != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(RxPackets);
      }
      if (TxPackets != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(TxPackets);
      }
      if (RxErrors != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(RxErrors);
      }
      if (TxErrors != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(TxErrors);
      }
      if (RxDropped != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(RxDropped);
      }
      if (TxDropped != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(TxDropped);
      }
      if (RxBytesPerSecond != 0D) {
        // A double always takes a fixed 8 bytes plus its 1-byte tag, whatever its value.
        size += 1 + 8;
      }
      if (TxBytesPerSecond != 0D) {
        size += 1 + 8;
      }
      if (_unknownFields != null) {
        // Adds the retained unknown tags, matching their write at the end of InternalWriteTo.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(NetworkInterfaceUsage other) {
      if (other == null) {
        return;
      }
      if (other.InterfaceName.Length != 0) {
        InterfaceName = other.InterfaceName;
      }
      if (other.LinkSpeedBps != 0UL) {
        LinkSpeedBps = other.LinkSpeedBps;
      }
      if (other.RxBytes != 0UL) {
        RxBytes = other.RxBytes;
      }
      if (other.TxBytes != 0UL) {
        TxBytes = other.TxBytes;
      }
      if (other.RxPackets != 0UL) {
        RxPackets = other.RxPackets;
      }
      if (other.TxPackets != 0UL) {
        TxPackets = other.TxPackets;
      }
      if (other.RxErrors != 0UL) {
        RxErrors = other.RxErrors;
      }
      if (other.TxErrors != 0UL) {
        TxErrors = other.TxErrors;
      }
      if (other.RxDropped != 0UL) {
        RxDropped = other.RxDropped;
      }
      if (other.TxDropped != 0UL) {
        TxDropped = other.TxDropped;
      }
      if (other.RxBytesPerSecond != 0D) {
        RxBytesPerSecond = other.RxBytesPerSecond;
      }
      if (other.TxBytesPerSecond != 0D) {
        TxBytesPerSecond = other.TxBytesPerSecond;
      }
      // Combines both unknown-field sets; the helper handles null on either side, so a message
      // that had none gains a set only when other carries one.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Parses into this existing instance, so fields the input does not mention keep their
      // current values; the runtime does the work through InternalMergeFrom.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, or at the end of this message's bytes when it
      // is nested, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      // tag & 7 is the wire type carried in the low three bits, and wire type 4 marks the end of a
      // group.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          // Any tag without a case lands here, including a known field number sent with an
          // unexpected wire type. Field 2 sent as length-delimited arrives as tag 18, not 16, and
          // is kept as an unknown field rather than rejected.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If a field appears more than once in the input, each later value overwrites the
            // earlier one.
            InterfaceName = input.ReadString();
            break;
          }
          case 16: {
            LinkSpeedBps = input.ReadUInt64();
            break;
          }
          case 24: {
            RxBytes = input.ReadUInt64();
            break;
          }
          case 32: {
            TxBytes = input.ReadUInt64();
            break;
          }
          case 40: {
            RxPackets = input.ReadUInt64();
            break;
          }
          case 48: {
            TxPackets = input.ReadUInt64();
            break;
          }
          case 56: {
            RxErrors = input.ReadUInt64();
            break;
          }
          case 64: {
            TxErrors = input.ReadUInt64();
            break;
          }
          case 72: {
            RxDropped = input.ReadUInt64();
            break;
          }
          case 80: {
            TxDropped = input.ReadUInt64();
            break;
          }
          case 89: {
            // Tag 89 carries 8 raw bytes read as a little-endian double; tag 97 below does the
            // same for the send rate.
            RxBytesPerSecond = input.ReadDouble();
            break;
          }
          case 97: {
            TxBytesPerSecond = input.ReadDouble();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Holds a double CPU percentage, an unsigned 64-bit memory figure, an unsigned 32-bit thread
  /// count and a signed 64-bit uptime, with the same copy, compare, size, write and merge logic as
  /// the message above.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ProcessResourceInfo : pb::IMessage<ProcessResourceInfo>
      , pb::IBufferMessage
      {
    private static readonly pb::MessageParser<ProcessResourceInfo> _parser = new pb::MessageParser<ProcessResourceInfo>(() => new ProcessResourceInfo());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ProcessResourceInfo> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Next position in the same message list; the index has to track this message's place in
      // SystemReflection's descriptor.
      get { return global::ValbeLia.Protos.SystemReflection.Descriptor.MessageTypes[58]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ProcessResourceInfo() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ProcessResourceInfo(ProcessResourceInfo other) : this() {
      // Copies the four values and gives the copy its own unknown-field set from
      // UnknownFieldSet.Clone; any new field needs a line here too.
      cpuUsagePercent_ = other.cpuUsagePercent_;
      residentMemoryBytes_ = other.residentMemoryBytes_;
      threadCount_ = other.threadCount_;
      uptimeSeconds_ = other.uptimeSeconds_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ProcessResourceInfo Clone() {
      return new ProcessResourceInfo(this);
    }

    /// <summary>Field number for the "cpu_usage_percent" field.</summary>
    public const int CpuUsagePercentFieldNumber = 1;
    /// <summary>
    /// Field 1 is a double, so unlike the varint fields it always takes 8 bytes on the wire, and
    /// Equals compares it bitwise.
    /// </summary>
    private double cpuUsagePercent_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double CpuUsagePercent {
      get { return cpuUsagePercent_; }
      set {
        cpuUsagePercent_ = value;
      }
    }

    /// <summary>Field number for the "resident_memory_bytes" field.</summary>
    public const int ResidentMemoryBytesFieldNumber = 2;
    private ulong residentMemoryBytes_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong ResidentMemoryBytes {
      get { return residentMemoryBytes_; }
      set {
        residentMemoryBytes_ = value;
      }
    }

    /// <summary>Field number for the "thread_count" field.</summary>
    public const int ThreadCountFieldNumber = 3;
    /// <summary>
    /// Encoded as an unsigned 32-bit varint, so a count of 8 costs 1 tag byte plus 1 value byte.
    /// </summary>
    private uint threadCount_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint ThreadCount {
      get { return threadCount_; }
      set {
        threadCount_ = value;
      }
    }

    /// <summary>Field number for the "uptime_seconds" field.</summary>
    public const int UptimeSecondsFieldNumber = 4;
    /// <summary>
    /// Signed and encoded as a plain int64 varint, not zigzag, so any negative value takes 10
    /// bytes: an uptime of -1 costs 1 + 10 = 11 bytes, while 3600 costs 1 + 2 = 3.
    /// </summary>
    private long uptimeSeconds_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long UptimeSeconds {
      get { return uptimeSeconds_; }
      set {
        uptimeSeconds_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ProcessResourceInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ProcessResourceInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(CpuUsagePercent, other.CpuUsagePercent)) return false;
      if (ResidentMemoryBytes != other.ResidentMemoryBytes) return false;
      if (ThreadCount != other.ThreadCount) return false;
      if (UptimeSeconds != other.UptimeSeconds) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Each non-default field is XORed in, and a value of 0 adds nothing, matching how zero is
      // skipped when written.
      if (CpuUsagePercent != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(CpuUsagePercent);
      if (ResidentMemoryBytes != 0UL) hash ^= ResidentMemoryBytes.GetHashCode();
      if (ThreadCount != 0) hash ^= ThreadCount.GetHashCode();
      if (UptimeSeconds != 0L) hash ^= UptimeSeconds.GetHashCode();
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
      if (CpuUsagePercent != 0D) {
        // 9 is field 1 shifted left three bits (8) plus wire type 1, fixed 64-bit, the encoding
        // used for a double.
        output.WriteRawTag(9);
        output.WriteDouble(CpuUsagePercent);
      }
      if (ResidentMemoryBytes != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(ResidentMemoryBytes);
      }
      if (ThreadCount != 0) {
        output.WriteRawTag(24);
        // 24 is field 3 with wire type 0; WriteUInt32 emits the count as a varint.
        output.WriteUInt32(ThreadCount);
      }
      if (UptimeSeconds != 0L) {
        output.WriteRawTag(32);
        // 32 is field 4 with wire type 0; WriteInt64 sign-extends negative values to ten varint
        // bytes, which CalculateSize must match.
        output.WriteInt64(UptimeSeconds);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (CpuUsagePercent != 0D) {
        size += 1 + 8;
      }
      if (ResidentMemoryBytes != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ResidentMemoryBytes);
      }
      if (ThreadCount != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ThreadCount);
      }
      if (UptimeSeconds != 0L) {
        // ComputeInt64Size returns 10 for any negative uptime, mirroring WriteInt64.
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(UptimeSeconds);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ProcessResourceInfo other) {
      if (other == null) {
        return;
      }
      if (other.CpuUsagePercent != 0D) {
        CpuUsagePercent = other.CpuUsagePercent;
      }
      if (other.ResidentMemoryBytes != 0UL) {
        ResidentMemoryBytes = other.ResidentMemoryBytes;
      }
      if (other.ThreadCount != 0) {
        ThreadCount = other.ThreadCount;
      }
      if (other.UptimeSeconds != 0L) {
        UptimeSeconds = other.UptimeSeconds;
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
            // Unmatched tags are kept as unknown fields, for example field 1 sent as a varint (tag
            // 8 instead of 9).
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 9: {
            CpuUsagePercent = input.ReadDouble();
            break;
          }
          case 16: {
            ResidentMemoryBytes = input.ReadUInt64();
            break;
          }
          case 24: {
            // If the thread count appears more than once in the input, the last value read is the
            // one kept.
            ThreadCount = input.ReadUInt32();
            break;
          }
          case 32: {
            // Read as a two's-complement int64 varint, the counterpart of WriteInt64 above.
            UptimeSeconds = input.ReadInt64();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
