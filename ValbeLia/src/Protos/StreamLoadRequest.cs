/*
 * Defines two protocol-buffer messages: StreamLoadRequest, which holds one unsigned interval in
 * milliseconds, and LoadSample, which holds a timestamp, CPU and memory percentages and limits, a
 * LoadSource value, a client connection count and an accepting-new-users flag. Both classes follow
 * the same path. Parser creates an empty instance, and InternalMergeFrom fills it tag by tag from
 * the input. WriteTo goes through InternalWriteTo, which emits only fields that differ from their
 * zero defaults, and CalculateSize applies the same skip tests to predict the byte count. Fields
 * the parser does not recognise are kept in _unknownFields, and they are written, cloned, merged,
 * compared and hashed along with the known fields.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  #region Messages
  /// <summary>
  /// Message with a single uint32 field, interval_ms (field 1); the debugger display shows the JSON
  /// text produced by ToString without surrounding quotes.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class StreamLoadRequest : pb::IMessage<StreamLoadRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One parser per type, shared by all callers; its factory returns a blank message that parsing
    /// then merges into, so every field a parsed message lacks stays at its zero default.
    /// </summary>
    private static readonly pb::MessageParser<StreamLoadRequest> _parser = new pb::MessageParser<StreamLoadRequest>(() => new StreamLoadRequest());
    /// <summary>
    /// Stays null until parsing or merging meets an unrecognised field, which is why every method
    /// that touches it checks for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<StreamLoadRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Looks up this message's descriptor by position 59 in the SystemReflection descriptor's
      // message list; reflection-based code such as the JSON formatter behind ToString depends on
      // it to find field names.
      get { return global::ValbeLia.Protos.SystemReflection.Descriptor.MessageTypes[59]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public StreamLoadRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public StreamLoadRequest(StreamLoadRequest other) : this() {
      // The copy holds the same interval, and its unknown fields go through UnknownFieldSet.Clone
      // instead of sharing the other message's set, so changing one message does not alter the
      // other.
      intervalMs_ = other.intervalMs_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public StreamLoadRequest Clone() {
      // Gives callers a separate instance to change without touching this one, built through the
      // copy constructor.
      return new StreamLoadRequest(this);
    }

    /// <summary>Field number for the "interval_ms" field.</summary>
    public const int IntervalMsFieldNumber = 1;
    /// <summary>
    /// Zero doubles as "not present": InternalWriteTo never emits it, so a reader cannot tell an
    /// explicit 0 from an absent field.
    /// </summary>
    private uint intervalMs_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint IntervalMs {
      get { return intervalMs_; }
      set {
        // No range check: any uint, including 0, is accepted as it is.
        intervalMs_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The "as" cast yields null for any other type, and the typed overload then returns false.
      return Equals(other as StreamLoadRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(StreamLoadRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (IntervalMs != other.IntervalMs) return false;
      // The static object.Equals treats two null sets as equal, so two messages with no unknown
      // fields compare equal when IntervalMs matches.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each non-default part: with no unknown fields, IntervalMs 0 hashes
      // to 1 and IntervalMs 5 hashes to 1 ^ 5 = 4.
      int hash = 1;
      if (IntervalMs != 0) hash ^= IntervalMs.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Renders the message as JSON for debugging and logging, and it also feeds the debugger
      // display.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage hands the stream's buffer to InternalWriteTo, which does the actual
      // encoding.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (IntervalMs != 0) {
        // Tag 8 is field 1 shifted left three bits with wire type 0 (varint), written before the
        // value.
        output.WriteRawTag(8);
        output.WriteUInt32(IntervalMs);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Mirrors InternalWriteTo byte for byte: IntervalMs 300 costs 1 tag byte plus a 2-byte
      // varint, 3 in all, while IntervalMs 0 adds nothing.
      int size = 0;
      if (IntervalMs != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(IntervalMs);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(StreamLoadRequest other) {
      // Merging null is a no-op, not an error.
      if (other == null) {
        return;
      }
      // A zero in the source never overwrites: if this holds 500 and other holds 0, this keeps
      // 500, so MergeFrom cannot reset the field to zero.
      if (other.IntervalMs != 0) {
        IntervalMs = other.IntervalMs;
      }
      // Unknown fields from both messages are combined, not replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage drives InternalMergeFrom over the stream's buffer, so both entry points
      // parse the same way.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag yields 0 once the input is exhausted, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 marks the end of a group; returning here hands control back to the reader of
        // the enclosing group.
        if ((tag & 7) == 4) {
          return;
        }
        switch(tag) {
          default:
            // Any tag other than 8, including field 1 sent with a different wire type, is kept
            // verbatim as an unknown field and not dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // Fields repeated on the wire overwrite one another, so the last value read wins.
            IntervalMs = input.ReadUInt32();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Message with nine scalar fields describing one load reading; every field uses the same
  /// zero-means-absent rule as StreamLoadRequest.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class LoadSample : pb::IMessage<LoadSample>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory supplies the blank LoadSample that parsing fills.
    /// </summary>
    private static readonly pb::MessageParser<LoadSample> _parser = new pb::MessageParser<LoadSample>(() => new LoadSample());
    /// <summary>
    /// Null until unrecognised fields arrive through parsing or merging.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<LoadSample> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Descriptor taken from position 60 in the same SystemReflection message list used by
      // StreamLoadRequest.
      get { return global::ValbeLia.Protos.SystemReflection.Descriptor.MessageTypes[60]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public LoadSample() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public LoadSample(LoadSample other) : this() {
      // All nine fields are value types and are copied directly; only the unknown-field set needs
      // UnknownFieldSet.Clone.
      timestampUnixMs_ = other.timestampUnixMs_;
      cpuPercent_ = other.cpuPercent_;
      memoryPercent_ = other.memoryPercent_;
      cpuLimitMillicores_ = other.cpuLimitMillicores_;
      memoryLimitBytes_ = other.memoryLimitBytes_;
      memoryUsedBytes_ = other.memoryUsedBytes_;
      source_ = other.source_;
      clientConnections_ = other.clientConnections_;
      acceptingNewUsers_ = other.acceptingNewUsers_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public LoadSample Clone() {
      return new LoadSample(this);
    }

    /// <summary>Field number for the "timestamp_unix_ms" field.</summary>
    public const int TimestampUnixMsFieldNumber = 1;
    /// <summary>
    /// Encoded as a plain int64 varint, not zigzag, so any negative timestamp takes 10 bytes on the
    /// wire.
    /// </summary>
    private long timestampUnixMs_;

    /// <summary>Field number for the "cpu_percent" field.</summary>
    public const int CpuPercentFieldNumber = 2;
    /// <summary>
    /// Doubles are written as fixed 8-byte values, whatever their magnitude.
    /// </summary>
    private double cpuPercent_;

    /// <summary>Field number for the "memory_percent" field.</summary>
    public const int MemoryPercentFieldNumber = 3;
    private double memoryPercent_;

    /// <summary>Field number for the "cpu_limit_millicores" field.</summary>
    public const int CpuLimitMillicoresFieldNumber = 4;
    private uint cpuLimitMillicores_;

    /// <summary>Field number for the "memory_limit_bytes" field.</summary>
    public const int MemoryLimitBytesFieldNumber = 5;
    /// <summary>
    /// Limit and used bytes are uint64 varints, so small values stay short on the wire.
    /// </summary>
    private ulong memoryLimitBytes_;

    /// <summary>Field number for the "memory_used_bytes" field.</summary>
    public const int MemoryUsedBytesFieldNumber = 6;
    private ulong memoryUsedBytes_;

    /// <summary>Field number for the "source" field.</summary>
    public const int SourceFieldNumber = 7;
    /// <summary>
    /// default(LoadSource) is the enum's zero value, which is treated as "not present" and never
    /// written.
    /// </summary>
    private global::ValbeLia.Protos.LoadSource source_;

    /// <summary>Field number for the "client_connections" field.</summary>
    public const int ClientConnectionsFieldNumber = 8;
    private uint clientConnections_;

    /// <summary>Field number for the "accepting_new_users" field.</summary>
    public const int AcceptingNewUsersFieldNumber = 9;
    /// <summary>
    /// Only true is written; false is the absent default.
    /// </summary>
    private bool acceptingNewUsers_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long TimestampUnixMs {
      get { return timestampUnixMs_; }
      set {
        timestampUnixMs_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double CpuPercent {
      get { return cpuPercent_; }
      set {
        cpuPercent_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double MemoryPercent {
      get { return memoryPercent_; }
      set {
        memoryPercent_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint CpuLimitMillicores {
      get { return cpuLimitMillicores_; }
      set {
        cpuLimitMillicores_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong MemoryLimitBytes {
      get { return memoryLimitBytes_; }
      set {
        memoryLimitBytes_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong MemoryUsedBytes {
      get { return memoryUsedBytes_; }
      set {
        memoryUsedBytes_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.LoadSource Source {
      get { return source_; }
      set {
        source_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint ClientConnections {
      get { return clientConnections_; }
      set {
        clientConnections_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool AcceptingNewUsers {
      get { return acceptingNewUsers_; }
      set {
        acceptingNewUsers_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as LoadSample);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(LoadSample other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (TimestampUnixMs != other.TimestampUnixMs) return false;
      // Both percentages are compared bit for bit: two identical NaN values count as equal, while
      // 0.0 and -0.0 do not.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(CpuPercent, other.CpuPercent)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(MemoryPercent, other.MemoryPercent)) return false;
      if (CpuLimitMillicores != other.CpuLimitMillicores) return false;
      if (MemoryLimitBytes != other.MemoryLimitBytes) return false;
      if (MemoryUsedBytes != other.MemoryUsedBytes) return false;
      if (Source != other.Source) return false;
      if (ClientConnections != other.ClientConnections) return false;
      if (AcceptingNewUsers != other.AcceptingNewUsers) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // XOR of the non-default fields' hashes, seeded with 1; a -0.0 percentage fails the != 0D
      // test and is skipped, so it hashes like 0.0.
      int hash = 1;
      if (TimestampUnixMs != 0L) hash ^= TimestampUnixMs.GetHashCode();
      if (CpuPercent != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(CpuPercent);
      if (MemoryPercent != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(MemoryPercent);
      if (CpuLimitMillicores != 0) hash ^= CpuLimitMillicores.GetHashCode();
      if (MemoryLimitBytes != 0UL) hash ^= MemoryLimitBytes.GetHashCode();
      if (MemoryUsedBytes != 0UL) hash ^= MemoryUsedBytes.GetHashCode();
      if (Source != default(global::ValbeLia.Protos.LoadSource)) hash ^= Source.GetHashCode();
      if (ClientConnections != 0) hash ^= ClientConnections.GetHashCode();
      if (AcceptingNewUsers != false) hash ^= AcceptingNewUsers.GetHashCode();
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
      // Fields are emitted in ascending field-number order, each only when it is non-zero; a -0.0
      // percentage is skipped and reads back as 0.0, while NaN is written.
      if (TimestampUnixMs != 0L) {
        output.WriteRawTag(8);
        output.WriteInt64(TimestampUnixMs);
      }
      if (CpuPercent != 0D) {
        // Tag 17 is field 2 with wire type 1, the fixed 64-bit encoding used for doubles; tag 25
        // below is field 3 with the same wire type.
        output.WriteRawTag(17);
        output.WriteDouble(CpuPercent);
      }
      if (MemoryPercent != 0D) {
        output.WriteRawTag(25);
        output.WriteDouble(MemoryPercent);
      }
      if (CpuLimitMillicores != 0) {
        // Tags 32, 40, 48 and 64 are fields 4, 5, 6 and 8 with wire type 0 (varint).
        output.WriteRawTag(32);
        output.WriteUInt32(CpuLimitMillicores);
      }
      if (MemoryLimitBytes != 0UL) {
        output.WriteRawTag(40);
        output.WriteUInt64(MemoryLimitBytes);
      }
      if (MemoryUsedBytes != 0UL) {
        output.WriteRawTag(48);
        output.WriteUInt64(MemoryUsedBytes);
      }
      if (Source != default(global::ValbeLia.Protos.LoadSource)) {
        output.WriteRawTag(56);
        // The enum is written as its int value in varint form, so a value outside the declared
        // names still round-trips.
        output.WriteEnum((int) Source);
      }
      if (ClientConnections != 0) {
        output.WriteRawTag(64);
        output.WriteUInt32(ClientConnections);
      }
      if (AcceptingNewUsers != false) {
        // Tag 72 is field 9 as a varint, and true encodes as the single byte 1.
        output.WriteRawTag(72);
        output.WriteBool(AcceptingNewUsers);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Example: TimestampUnixMs 1 costs 2 bytes, CpuPercent 12.5 costs 9 and AcceptingNewUsers
      // true costs 2; with every other field zero the total is 13.
      int size = 0;
      if (TimestampUnixMs != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(TimestampUnixMs);
      }
      if (CpuPercent != 0D) {
        // A double always takes 1 tag byte and 8 value bytes, so no size call is needed.
        size += 1 + 8;
      }
      if (MemoryPercent != 0D) {
        size += 1 + 8;
      }
      if (CpuLimitMillicores != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(CpuLimitMillicores);
      }
      if (MemoryLimitBytes != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(MemoryLimitBytes);
      }
      if (MemoryUsedBytes != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(MemoryUsedBytes);
      }
      if (Source != default(global::ValbeLia.Protos.LoadSource)) {
        // Sized from the enum's int value, the same number InternalWriteTo writes.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Source);
      }
      if (ClientConnections != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ClientConnections);
      }
      if (AcceptingNewUsers != false) {
        // A true bool is 1 tag byte plus 1 value byte.
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(LoadSample other) {
      if (other == null) {
        return;
      }
      // Each field is copied only when non-zero in the source, so merging can set values but never
      // clear one back to zero or false.
      if (other.TimestampUnixMs != 0L) {
        TimestampUnixMs = other.TimestampUnixMs;
      }
      if (other.CpuPercent != 0D) {
        CpuPercent = other.CpuPercent;
      }
      if (other.MemoryPercent != 0D) {
        MemoryPercent = other.MemoryPercent;
      }
      if (other.CpuLimitMillicores != 0) {
        CpuLimitMillicores = other.CpuLimitMillicores;
      }
      if (other.MemoryLimitBytes != 0UL) {
        MemoryLimitBytes = other.MemoryLimitBytes;
      }
      if (other.MemoryUsedBytes != 0UL) {
        MemoryUsedBytes = other.MemoryUsedBytes;
      }
      if (other.Source != default(global::ValbeLia.Protos.LoadSource)) {
        Source = other.Source;
      }
      if (other.ClientConnections != 0) {
        ClientConnections = other.ClientConnections;
      }
      if (other.AcceptingNewUsers != false) {
        AcceptingNewUsers = other.AcceptingNewUsers;
      }
      // Unknown fields from both sides are combined after the known fields are merged.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Reads tags until the input ends (tag 0) or an end-group tag is seen.
      while ((tag = input.ReadTag()) != 0) {
        // End-group wire type: stop so an enclosing group reader can continue.
        if ((tag & 7) == 4) {
          return;
        }
        switch(tag) {
          default:
            // Unmatched tags, including known fields sent with an unexpected wire type, are kept
            // in the unknown-field set.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            TimestampUnixMs = input.ReadInt64();
            break;
          }
          // Tags 17 and 25 match only the fixed 64-bit encoding of fields 2 and 3.
          case 17: {
            CpuPercent = input.ReadDouble();
            break;
          }
          case 25: {
            MemoryPercent = input.ReadDouble();
            break;
          }
          case 32: {
            CpuLimitMillicores = input.ReadUInt32();
            break;
          }
          case 40: {
            MemoryLimitBytes = input.ReadUInt64();
            break;
          }
          case 48: {
            MemoryUsedBytes = input.ReadUInt64();
            break;
          }
          case 56: {
            // Casting the raw int keeps numbers the enum does not name, so they survive reading
            // and writing.
            Source = (global::ValbeLia.Protos.LoadSource) input.ReadEnum();
            break;
          }
          case 64: {
            ClientConnections = input.ReadUInt32();
            break;
          }
          // Tag 72 is field 9, read as a varint bool; later occurrences of any field overwrite
          // earlier ones.
          case 72: {
            AcceptingNewUsers = input.ReadBool();
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion

#pragma warning restore 1591, 0612, 3021
