/*
 * Holds one network interface's details and a list of its addresses, and converts both to and from
 * the Protocol Buffers wire format. Parsing goes through Parser, then MergeFrom(CodedInputStream),
 * then ReadRawMessage, which lands in InternalMergeFrom; that method dispatches on each wire tag
 * and sets the matching field. Writing goes through WriteTo, then WriteRawMessage, which lands in
 * InternalWriteTo, and CalculateSize must count exactly the bytes that method writes. Each address
 * entry is a NetworkInterfaceAddress read and written through its own Parser and codec.
 * Unrecognized tags are kept in _unknownFields, so they are written back out again.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  #region Messages
  ///<summary>NetworkInterface defines a specific network interface</summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class NetworkInterface : pb::IMessage<NetworkInterface>
      , pb::IBufferMessage
  {
    /// <summary>
    /// The parser is shared and static, and its factory lambda builds a fresh empty instance for
    /// each parse.
    /// </summary>
    private static readonly pb::MessageParser<NetworkInterface> _parser = new pb::MessageParser<NetworkInterface>(() => new NetworkInterface());
    /// <summary>
    /// Stays null until an unrecognized tag is parsed or merged in; the null checks in writing,
    /// sizing and hashing rely on this.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Only bit 0 (mask 1) is used in this type, and it records whether MulticastCapable has been
    /// assigned.
    /// </summary>
    private int _hasBits0;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<NetworkInterface> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Position 51 in the message list of SystemReflection.Descriptor, which must match where
      // this message sits in that descriptor; NetworkInterfaceAddress uses the next position, 52.
      get { return global::ValbeLia.Protos.SystemReflection.Descriptor.MessageTypes[51]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NetworkInterface() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NetworkInterface(NetworkInterface other) : this() {
      // The presence bits are copied along with the values, so an explicitly set MulticastCapable
      // is still reported as set, and still serialized, in the copy.
      _hasBits0 = other._hasBits0;
      interfaceName_ = other.interfaceName_;
      ipAddress_ = other.ipAddress_;
      rxBytes_ = other.rxBytes_;
      txBytes_ = other.txBytes_;
      rxPackets_ = other.rxPackets_;
      txPackets_ = other.txPackets_;
      rxErrors_ = other.rxErrors_;
      txErrors_ = other.txErrors_;
      rxDropped_ = other.rxDropped_;
      txDropped_ = other.txDropped_;
      statsSampleTimeUnixNs_ = other.statsSampleTimeUnixNs_;
      prefixLength_ = other.prefixLength_;
      gateway_ = other.gateway_;
      // The copy gets its own list through Clone, so adding to or removing from the copy's
      // Addresses leaves this instance's list unchanged.
      addresses_ = other.addresses_.Clone();
      gatewayV6_ = other.gatewayV6_;
      multicastCapable_ = other.multicastCapable_;
      // Unknown fields are carried into the copy, so re-serializing the copy reproduces them.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NetworkInterface Clone() {
      return new NetworkInterface(this);
    }

    /// <summary>Field number for the "interface_name" field.</summary>
    public const int InterfaceNameFieldNumber = 1;
    private string interfaceName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string InterfaceName {
      get { return interfaceName_; }
      set {
        // CheckNotNull throws ArgumentNullException for null, so string fields are never null; the
        // unguarded .Length checks in the serialization methods depend on this, and an empty
        // string stands for "not set".
        interfaceName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ip_address" field.</summary>
    public const int IpAddressFieldNumber = 2;
    private string ipAddress_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string IpAddress {
      get { return ipAddress_; }
      set {
        ipAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "rx_byte" field.</summary>
    public const int RxBytesFieldNumber = 3;
    /// <summary>
    /// The counters have no presence tracking, so 0 cannot be told apart from "not sent": it is
    /// skipped when writing, and MergeFrom will not copy it.
    /// </summary>
    private ulong rxBytes_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong RxBytes {
      get { return rxBytes_; }
      set {
        rxBytes_ = value;
      }
    }

    /// <summary>Field number for the "tx_byte" field.</summary>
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

    /// <summary>Field number for the "stats_sample_time_unix_ns" field.</summary>
    public const int StatsSampleTimeUnixNsFieldNumber = 11;
    private ulong statsSampleTimeUnixNs_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong StatsSampleTimeUnixNs {
      get { return statsSampleTimeUnixNs_; }
      set {
        statsSampleTimeUnixNs_ = value;
      }
    }

    /// <summary>Field number for the "prefix_length" field.</summary>
    public const int PrefixLengthFieldNumber = 12;
    /// <summary>
    /// Any uint is accepted; nothing here checks the value against a range.
    /// </summary>
    private uint prefixLength_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint PrefixLength {
      get { return prefixLength_; }
      set {
        prefixLength_ = value;
      }
    }

    /// <summary>Field number for the "gateway" field.</summary>
    public const int GatewayFieldNumber = 13;
    private string gateway_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Gateway {
      get { return gateway_; }
      set {
        gateway_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "addresses" field.</summary>
    public const int AddressesFieldNumber = 14;
    /// <summary>
    /// Tag 114 is (14 &lt;&lt; 3) | 2: field 14 with the length-delimited wire type. Each element
    /// is parsed with NetworkInterfaceAddress.Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::ValbeLia.Protos.NetworkInterfaceAddress> _repeated_addresses_codec
        = pb::FieldCodec.ForMessage(114, global::ValbeLia.Protos.NetworkInterfaceAddress.Parser);
    /// <summary>
    /// Readonly and with no setter, the list is never null; callers change it in place, for example
    /// with Add or Clear.
    /// </summary>
    private readonly pbc::RepeatedField<global::ValbeLia.Protos.NetworkInterfaceAddress> addresses_ = new pbc::RepeatedField<global::ValbeLia.Protos.NetworkInterfaceAddress>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::ValbeLia.Protos.NetworkInterfaceAddress> Addresses {
      get { return addresses_; }
    }

    /// <summary>Field number for the "gateway_v6" field.</summary>
    public const int GatewayV6FieldNumber = 15;
    private string gatewayV6_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string GatewayV6 {
      get { return gatewayV6_; }
      set {
        gatewayV6_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "multicast_capable" field.</summary>
    public const int MulticastCapableFieldNumber = 16;
    private static readonly bool MulticastCapableDefaultValue = false;

    private bool multicastCapable_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool MulticastCapable {
      // When bit 0 is clear the getter returns the default, false. After ClearMulticastCapable, an
      // earlier stored true is therefore hidden rather than erased.
      get { return HasMulticastCapable ? multicastCapable_ : MulticastCapableDefaultValue; }
      set {
        // Assigning any value, false included, sets the presence bit, so an explicit false is
        // written to the wire, unlike a zero in the other fields.
        _hasBits0 |= 1;
        multicastCapable_ = value;
      }
    }
    /// <summary>Gets whether the "multicast_capable" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasMulticastCapable {
      get { return (_hasBits0 & 1) != 0; }
    }
    /// <summary>Clears the value of the "multicast_capable" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearMulticastCapable() {
      // Only the presence bit is cleared; multicastCapable_ keeps its old value, but the getter no
      // longer returns it.
      _hasBits0 &= ~1;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The "as" cast turns any object that is not a NetworkInterface into null, which the typed
      // overload answers with false.
      return Equals(other as NetworkInterface);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(NetworkInterface other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Values are compared through the properties, so an unset MulticastCapable and one
      // explicitly set to false compare equal, even though only the second is serialized.
      if (InterfaceName != other.InterfaceName) return false;
      if (IpAddress != other.IpAddress) return false;
      if (RxBytes != other.RxBytes) return false;
      if (TxBytes != other.TxBytes) return false;
      if (RxPackets != other.RxPackets) return false;
      if (TxPackets != other.TxPackets) return false;
      if (RxErrors != other.RxErrors) return false;
      if (TxErrors != other.TxErrors) return false;
      if (RxDropped != other.RxDropped) return false;
      if (TxDropped != other.TxDropped) return false;
      if (StatsSampleTimeUnixNs != other.StatsSampleTimeUnixNs) return false;
      if (PrefixLength != other.PrefixLength) return false;
      if (Gateway != other.Gateway) return false;
      // RepeatedField equality compares element by element in order, so the same addresses in a
      // different order make the messages unequal.
      if(!addresses_.Equals(other.addresses_)) return false;
      if (GatewayV6 != other.GatewayV6) return false;
      if (MulticastCapable != other.MulticastCapable) return false;
      // The static Equals handles null on either side. Two messages with the same known fields but
      // different unknown data are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each field that differs from its default. Skipping
      // defaults keeps the result consistent with Equals, where an absent field and a default
      // field look the same.
      int hash = 1;
      if (InterfaceName.Length != 0) hash ^= InterfaceName.GetHashCode();
      if (IpAddress.Length != 0) hash ^= IpAddress.GetHashCode();
      if (RxBytes != 0UL) hash ^= RxBytes.GetHashCode();
      if (TxBytes != 0UL) hash ^= TxBytes.GetHashCode();
      if (RxPackets != 0UL) hash ^= RxPackets.GetHashCode();
      if (TxPackets != 0UL) hash ^= TxPackets.GetHashCode();
      if (RxErrors != 0UL) hash ^= RxErrors.GetHashCode();
      if (TxErrors != 0UL) hash ^= TxErrors.GetHashCode();
      if (RxDropped != 0UL) hash ^= RxDropped.GetHashCode();
      if (TxDropped != 0UL) hash ^= TxDropped.GetHashCode();
      if (StatsSampleTimeUnixNs != 0UL) hash ^= StatsSampleTimeUnixNs.GetHashCode();
      if (PrefixLength != 0) hash ^= PrefixLength.GetHashCode();
      if (Gateway.Length != 0) hash ^= Gateway.GetHashCode();
      hash ^= addresses_.GetHashCode();
      if (GatewayV6.Length != 0) hash ^= GatewayV6.GetHashCode();
      // false.GetHashCode() is 0, so "set to false" and "unset" give the same hash, matching
      // Equals.
      if (HasMulticastCapable) hash ^= MulticastCapable.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces the JSON diagnostic form, which is also what the DebuggerDisplay attribute shows.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo below.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in ascending field-number order, and defaults are skipped. Tag 10 is (1
      // << 3) | 2: field 1, length-delimited, followed by the string's length and its UTF-8 bytes.
      if (InterfaceName.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(InterfaceName);
      }
      if (IpAddress.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(IpAddress);
      }
      if (RxBytes != 0UL) {
        // Tag 24 is (3 << 3) | 0: field 3 with the varint wire type. The same pattern yields 32,
        // 40, up to 96 for fields 4 to 12.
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
      if (StatsSampleTimeUnixNs != 0UL) {
        output.WriteRawTag(88);
        output.WriteUInt64(StatsSampleTimeUnixNs);
      }
      if (PrefixLength != 0) {
        output.WriteRawTag(96);
        output.WriteUInt32(PrefixLength);
      }
      if (Gateway.Length != 0) {
        output.WriteRawTag(106);
        output.WriteString(Gateway);
      }
      // Each address becomes its own tag-114 record holding that element's bytes; an empty list
      // writes nothing.
      addresses_.WriteTo(ref output, _repeated_addresses_codec);
      if (GatewayV6.Length != 0) {
        output.WriteRawTag(122);
        output.WriteString(GatewayV6);
      }
      if (HasMulticastCapable) {
        // Field 16 gives the tag 16 << 3 = 128, which does not fit in one varint byte. It is
        // encoded as 0x80 followed by 0x01, hence the two bytes 128, 1.
        output.WriteRawTag(128, 1);
        output.WriteBool(MulticastCapable);
      }
      if (_unknownFields != null) {
        // Unknown fields are appended after all known ones, so data this type does not recognize
        // survives a parse followed by a write.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Every condition here mirrors InternalWriteTo; if the two differ, the size used to frame
      // this message as a nested address list element or for buffer allocation will not match the
      // bytes written. The "1 +" is the one-byte tag that fields 1 to 15 use.
      int size = 0;
      if (InterfaceName.Length != 0) {
        // ComputeStringSize includes the length prefix. For "abcd" it gives 1 + 4 = 5, so the
        // field costs 6 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(InterfaceName);
      }
      if (IpAddress.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(IpAddress);
      }
      if (RxBytes != 0UL) {
        // A varint takes 1 to 10 bytes: for example, 300 needs 2, so RxBytes = 300 adds 3 bytes
        // with its tag.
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
      if (StatsSampleTimeUnixNs != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(StatsSampleTimeUnixNs);
      }
      if (PrefixLength != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(PrefixLength);
      }
      if (Gateway.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Gateway);
      }
      size += addresses_.CalculateSize(_repeated_addresses_codec);
      if (GatewayV6.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(GatewayV6);
      }
      if (HasMulticastCapable) {
        // Two tag bytes (128, 1) plus one byte for the bool, counted whenever the presence bit is
        // set, even for false.
        size += 2 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(NetworkInterface other) {
      // Merging null is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // Only non-default values overwrite. If this.RxBytes is 5 and other.RxBytes is 0, this stays
      // 5, so a merge can never reset a field to zero or empty.
      if (other.InterfaceName.Length != 0) {
        InterfaceName = other.InterfaceName;
      }
      if (other.IpAddress.Length != 0) {
        IpAddress = other.IpAddress;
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
      if (other.StatsSampleTimeUnixNs != 0UL) {
        StatsSampleTimeUnixNs = other.StatsSampleTimeUnixNs;
      }
      if (other.PrefixLength != 0) {
        PrefixLength = other.PrefixLength;
      }
      if (other.Gateway.Length != 0) {
        Gateway = other.Gateway;
      }
      // Addresses are appended, not replaced; merging the same source twice leaves its entries in
      // the list twice.
      addresses_.Add(other.addresses_);
      if (other.GatewayV6.Length != 0) {
        GatewayV6 = other.GatewayV6;
      }
      // Because this checks presence rather than value, an explicit false in other does overwrite
      // a true here.
      if (other.HasMulticastCapable) {
        MulticastCapable = other.MulticastCapable;
      }
      // Unknown fields from both sides are combined, so neither side's unrecognized data is
      // dropped.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Parsing into an existing instance merges into it rather than resetting it first: scalars
      // are overwritten and addresses accumulate.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 when the input or current length limit runs out, which ends the loop
      // normally.
      while ((tag = input.ReadTag()) != 0) {
        // The low three bits of a tag are the wire type, and 4 means end-group; returning leaves
        // that tag for the enclosing reader to handle.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Besides new field numbers, this also catches a known field sent with another wire
            // type, for example field 3 as length-delimited (tag 26). That field is kept as
            // unknown data rather than failing the parse.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If the same field appears more than once, each read overwrites the last, so the
            // final occurrence wins.
            InterfaceName = input.ReadString();
            break;
          }
          case 18: {
            IpAddress = input.ReadString();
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
          case 88: {
            StatsSampleTimeUnixNs = input.ReadUInt64();
            break;
          }
          case 96: {
            // ReadUInt32 takes the varint as sent; any uint value passes through without a range
            // check.
            PrefixLength = input.ReadUInt32();
            break;
          }
          case 106: {
            Gateway = input.ReadString();
            break;
          }
          case 114: {
            // Each tag-114 record parses one NetworkInterfaceAddress and appends it after any
            // entries already present.
            addresses_.AddEntriesFrom(ref input, _repeated_addresses_codec);
            break;
          }
          case 122: {
            GatewayV6 = input.ReadString();
            break;
          }
          case 128: {
            // 128 is the decoded tag value for field 16 with the varint wire type. Going through
            // the setter marks the field as present even when false is read.
            MulticastCapable = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// A two-field message, a string and a uint, that NetworkInterface keeps as the elements of its
  /// address list. Neither field tracks presence, so an empty string or 0 counts as absent
  /// everywhere below.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class NetworkInterfaceAddress : pb::IMessage<NetworkInterfaceAddress>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Also used by NetworkInterface's address codec to build each list element while parsing.
    /// </summary>
    private static readonly pb::MessageParser<NetworkInterfaceAddress> _parser = new pb::MessageParser<NetworkInterfaceAddress>(() => new NetworkInterfaceAddress());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<NetworkInterfaceAddress> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Position 52 in SystemReflection's message list, directly after NetworkInterface at 51.
      get { return global::ValbeLia.Protos.SystemReflection.Descriptor.MessageTypes[52]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NetworkInterfaceAddress() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NetworkInterfaceAddress(NetworkInterfaceAddress other) : this() {
      // Both fields are a string and a uint, so copying them gives the copy its own values; the
      // unknown fields are cloned too.
      address_ = other.address_;
      prefixLength_ = other.prefixLength_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NetworkInterfaceAddress Clone() {
      return new NetworkInterfaceAddress(this);
    }

    /// <summary>Field number for the "address" field.</summary>
    public const int AddressFieldNumber = 1;
    private string address_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Address {
      get { return address_; }
      set {
        // The null check keeps Address non-null, so the .Length tests in writing, sizing, hashing
        // and merging cannot fail.
        address_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "prefix_length" field.</summary>
    public const int PrefixLengthFieldNumber = 2;
    private uint prefixLength_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint PrefixLength {
      get { return prefixLength_; }
      set {
        prefixLength_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as NetworkInterfaceAddress);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(NetworkInterfaceAddress other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Address != other.Address) return false;
      if (PrefixLength != other.PrefixLength) return false;
      // Unknown data counts toward equality, so two entries with the same address and prefix can
      // still be unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Same scheme as NetworkInterface: start at 1 and XOR in only the non-default fields, in
      // line with Equals.
      int hash = 1;
      if (Address.Length != 0) hash ^= Address.GetHashCode();
      if (PrefixLength != 0) hash ^= PrefixLength.GetHashCode();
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
      // Tag 10 is field 1, length-delimited, and tag 16 is (2 << 3) | 0, field 2 as a varint.
      if (Address.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Address);
      }
      if (PrefixLength != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(PrefixLength);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // This must match InternalWriteTo exactly. For example, Address "" and PrefixLength 24 give
      // 0 + (1 + 1) = 2 bytes.
      int size = 0;
      if (Address.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Address);
      }
      if (PrefixLength != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(PrefixLength);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(NetworkInterfaceAddress other) {
      // Merging null does nothing.
      if (other == null) {
        return;
      }
      // Empty or zero values in other leave this instance's fields untouched.
      if (other.Address.Length != 0) {
        Address = other.Address;
      }
      if (other.PrefixLength != 0) {
        PrefixLength = other.PrefixLength;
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
      // The loop ends when ReadTag returns 0 at the end of the input or of this entry's
      // length-delimited bytes.
      while ((tag = input.ReadTag()) != 0) {
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Unrecognized tags, including known field numbers sent with an unexpected wire type,
            // are stored here and written back out later.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            Address = input.ReadString();
            break;
          }
          case 16: {
            // Repeated occurrences overwrite earlier ones; no range is enforced on the value.
            PrefixLength = input.ReadUInt32();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
