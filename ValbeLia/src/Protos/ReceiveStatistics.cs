/*
 * Holds one set of eight receive counters (seven unsigned 64-bit values and a double) and encodes
 * them in the protobuf binary wire format through the Google.Protobuf runtime. Writing goes
 * WriteTo → WriteRawMessage → InternalWriteTo, and CalculateSize follows the same field-by-field
 * rules, so the two stay in step. Reading goes through Parser or MergeFrom(CodedInputStream) into
 * InternalMergeFrom, which picks a field by its tag. Fields with unrecognised tags are kept in
 * _unknownFields and written back after the known ones, so a decode-then-encode round trip keeps
 * them.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {
#region Messages
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed partial class ReceiveStatistics : pb::IMessage<ReceiveStatistics>
    , pb::IBufferMessage
{
    /// <summary>
    /// Stays null until parsing or merging meets an unrecognised tag; every null check below treats
    /// null as "no unknown fields".
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    public static pb::MessageParser<ReceiveStatistics> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Found by position in the shared file descriptor's message list, so the result depends on
      // this message sitting at index 9 there.
      get { return global::ValbeLia.Protos.SharedReflection.Descriptor.MessageTypes[9]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public ReceiveStatistics() {
    }

    /// <summary>
    /// Every known field is a value type, so plain assignment makes an independent copy; only the
    /// unknown-field set needs an explicit clone.
    /// </summary>
    public ReceiveStatistics(ReceiveStatistics other) : this() {
      packetsReceived_ = other.packetsReceived_;
      packetsLost_ = other.packetsLost_;
      packetsLate_ = other.packetsLate_;
      packetsEarly_ = other.packetsEarly_;
      packetsDuplicated_ = other.packetsDuplicated_;
      packetsReordered_ = other.packetsReordered_;
      resyncs_ = other.resyncs_;
      maxLateMs_ = other.maxLateMs_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public ReceiveStatistics Clone()  {
      return new ReceiveStatistics(this);
    }

    public const int PacketsReceivedFieldNumber = 1;
    private ulong packetsReceived_;
    public ulong PacketsReceived {
      get { return packetsReceived_; }
      set {
        packetsReceived_ = value;
      }
    }

    public const int PacketsLostFieldNumber = 2;
    private ulong packetsLost_;
    public ulong PacketsLost {
      get { return packetsLost_; }
      set {
        packetsLost_ = value;
      }
    }

    public const int PacketsLateFieldNumber = 3;
    private ulong packetsLate_;
    public ulong PacketsLate {
      get { return packetsLate_; }
      set {
        packetsLate_ = value;
      }
    }

    public const int PacketsEarlyFieldNumber = 4;
    private ulong packetsEarly_;
    public ulong PacketsEarly {
      get { return packetsEarly_; }
      set {
        packetsEarly_ = value;
      }
    }

    public const int PacketsDuplicatedFieldNumber = 5;
    private ulong packetsDuplicated_;
    public ulong PacketsDuplicated {
      get { return packetsDuplicated_; }
      set {
        packetsDuplicated_ = value;
      }
    }

    public const int PacketsReorderedFieldNumber = 6;
    private ulong packetsReordered_;
    public ulong PacketsReordered {
      get { return packetsReordered_; }
      set {
        packetsReordered_ = value;
      }
    }

    public const int ResyncsFieldNumber = 7;
    private ulong resyncs_;
    public ulong Resyncs {
      get { return resyncs_; }
      set {
        resyncs_ = value;
      }
    }

    public const int MaxLateMsFieldNumber = 8;
    private double maxLateMs_;
    public double MaxLateMs {
      get { return maxLateMs_; }
      set {
        maxLateMs_ = value;
      }
    }

    public override bool Equals(object other) {
      return Equals(other as ReceiveStatistics);
    }

    public bool Equals(ReceiveStatistics other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (PacketsReceived != other.PacketsReceived) return false;
      if (PacketsLost != other.PacketsLost) return false;
      if (PacketsLate != other.PacketsLate) return false;
      if (PacketsEarly != other.PacketsEarly) return false;
      if (PacketsDuplicated != other.PacketsDuplicated) return false;
      if (PacketsReordered != other.PacketsReordered) return false;
      if (Resyncs != other.Resyncs) return false;
      // Compares the raw bits of the doubles, so two NaN values with the same bits count as equal,
      // while 0.0 and -0.0 count as different.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(MaxLateMs, other.MaxLateMs)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      // Fields equal to zero are skipped, and the rest are folded in with XOR, so messages that
      // compare equal also hash equal.
      int hash = 1;
      if (PacketsReceived != 0UL) hash ^= PacketsReceived.GetHashCode();
      if (PacketsLost != 0UL) hash ^= PacketsLost.GetHashCode();
      if (PacketsLate != 0UL) hash ^= PacketsLate.GetHashCode();
      if (PacketsEarly != 0UL) hash ^= PacketsEarly.GetHashCode();
      if (PacketsDuplicated != 0UL) hash ^= PacketsDuplicated.GetHashCode();
      if (PacketsReordered != 0UL) hash ^= PacketsReordered.GetHashCode();
      if (Resyncs != 0UL) hash ^= Resyncs.GetHashCode();
      if (MaxLateMs != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(MaxLateMs);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each raw tag is (field number << 3) | wire type: field 1 as a varint gives 1<<3|0 = 8, and
      // field 8 as a fixed 64-bit value gives 8<<3|1 = 65. A field equal to zero is left out
      // entirely, and a reader restores it as zero.
      if (PacketsReceived != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(PacketsReceived);
      }
      if (PacketsLost != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(PacketsLost);
      }
      if (PacketsLate != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(PacketsLate);
      }
      if (PacketsEarly != 0UL) {
        output.WriteRawTag(32);
        output.WriteUInt64(PacketsEarly);
      }
      if (PacketsDuplicated != 0UL) {
        output.WriteRawTag(40);
        output.WriteUInt64(PacketsDuplicated);
      }
      if (PacketsReordered != 0UL) {
        output.WriteRawTag(48);
        output.WriteUInt64(PacketsReordered);
      }
      if (Resyncs != 0UL) {
        output.WriteRawTag(56);
        output.WriteUInt64(Resyncs);
      }
      // -0.0 compares equal to 0D, so it is not written and reads back as +0.0; NaN fails the
      // comparison, so it is written.
      if (MaxLateMs != 0D) {
        output.WriteRawTag(65);
        output.WriteDouble(MaxLateMs);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Every field number here is below 16, so each tag takes one byte. A varint value of 300 needs
    /// 2 bytes (3 with its tag), and the double always needs 8 bytes plus its tag, giving 9.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (PacketsReceived != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(PacketsReceived);
      }
      if (PacketsLost != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(PacketsLost);
      }
      if (PacketsLate != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(PacketsLate);
      }
      if (PacketsEarly != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(PacketsEarly);
      }
      if (PacketsDuplicated != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(PacketsDuplicated);
      }
      if (PacketsReordered != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(PacketsReordered);
      }
      if (Resyncs != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(Resyncs);
      }
      if (MaxLateMs != 0D) {
        size += 1 + 8;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Ignores a null source. A field is copied only where the source value is non-zero, so a zero
    /// in other never clears a value here: with PacketsLost = 5 here and 0 in other, it stays 5.
    /// </summary>
    public void MergeFrom(ReceiveStatistics other) {
      if (other == null) {
        return;
      }
      if (other.PacketsReceived != 0UL) {
        PacketsReceived = other.PacketsReceived;
      }
      if (other.PacketsLost != 0UL) {
        PacketsLost = other.PacketsLost;
      }
      if (other.PacketsLate != 0UL) {
        PacketsLate = other.PacketsLate;
      }
      if (other.PacketsEarly != 0UL) {
        PacketsEarly = other.PacketsEarly;
      }
      if (other.PacketsDuplicated != 0UL) {
        PacketsDuplicated = other.PacketsDuplicated;
      }
      if (other.PacketsReordered != 0UL) {
        PacketsReordered = other.PacketsReordered;
      }
      if (other.Resyncs != 0UL) {
        Resyncs = other.Resyncs;
      }
      if (other.MaxLateMs != 0D) {
        MaxLateMs = other.MaxLateMs;
      }
      // Merges the two unknown-field sets, so fields unrecognised on either side survive into this
      // message.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 once the input is used up, which ends the loop normally.
      while ((tag = input.ReadTag()) != 0) {
      // A message read as a group stops at its end-group marker and leaves the rest of the stream
      // to the caller.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          // Anything that does not match exactly falls through here. That includes a known field
          // number sent with another wire type: field 1 length-delimited has tag 10, not 8, so it
          // is stored as unknown. If a known tag appears twice, the later value overwrites the
          // earlier one.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            PacketsReceived = input.ReadUInt64();
            break;
          }
          case 16: {
            PacketsLost = input.ReadUInt64();
            break;
          }
          case 24: {
            PacketsLate = input.ReadUInt64();
            break;
          }
          case 32: {
            PacketsEarly = input.ReadUInt64();
            break;
          }
          case 40: {
            PacketsDuplicated = input.ReadUInt64();
            break;
          }
          case 48: {
            PacketsReordered = input.ReadUInt64();
            break;
          }
          case 56: {
            Resyncs = input.ReadUInt64();
            break;
          }
          case 65: {
            // Field 8 uses wire type 1, so ReadDouble takes exactly 8 little-endian bytes rather
            // than a varint.
            MaxLateMs = input.ReadDouble();
            break;
          }
        }
      }
    }

    /// <summary>
    /// The factory gives each parse a fresh empty instance, so a parse never sees values left over
    /// from another message.
    /// </summary>
    private static readonly pb::MessageParser<ReceiveStatistics> _parser = new pb::MessageParser<ReceiveStatistics>(() => new ReceiveStatistics());
}
#endregion
}

#endregion
