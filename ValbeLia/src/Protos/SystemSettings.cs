/*
 * Holds one settings record of 59 optional number, bool and string fields and converts it to and
 * from the protobuf binary wire format. Every field has explicit presence: a string counts as set
 * when its backing field is non-null, and each other field is tracked by one bit of _hasBits0 or
 * _hasBits1. The getters, Has properties, Clear methods, hashing, serialization and merging all
 * consult those flags. Parsing enters through Parser or MergeFrom(CodedInputStream), which hand
 * off to InternalMergeFrom, and writing goes through WriteTo into InternalWriteTo, with
 * CalculateSize reporting the encoded length. Clone copies both presence words and every backing
 * field, and tags the parser does not know are kept and written back out.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace ValbeLia.Protos;

#pragma warning disable 1591, 0612, 3021, 8981
#region Messages

[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed partial class SystemSettings : pb::IMessage<SystemSettings>
    , pb::IBufferMessage
{
  /// <summary>
  /// Shared parser instance. Its factory lambda creates an empty SystemSettings for each parse, so
  /// each parse fills an object whose presence bits all start at zero and whose string fields all
  /// start at null.
  /// </summary>
  private static readonly pb::MessageParser<SystemSettings> _parser = new pb::MessageParser<SystemSettings>(() => new SystemSettings());
  /// <summary>
  /// Collects fields whose tags InternalMergeFrom does not recognize. It stays null until the first
  /// such tag arrives, and hashing, sizing and writing skip it while it is null.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  /// <summary>
  /// Presence word for the first 32 non-string fields. Bit 0 (value 1) marks multicast_ttl, and bit
  /// 31 (value -2147483648, the sign bit) marks webrtc_advertise_local_addresses. A set bit makes
  /// the getter return the backing field, and a clear bit makes it return the field's default.
  /// </summary>
  private int _hasBits0;
  /// <summary>
  /// Second presence word, used because the first one is full after 32 flags. Bits 0 to 7 (values 1
  /// through 128) cover turn_tls_port through early_window_ms, and the upper 24 bits are not used
  /// by any field.
  /// </summary>
  private int _hasBits1;

  /// <summary>
  /// Exposes the shared parser. Callers use it to build a SystemSettings from bytes or streams, and
  /// each such parse runs through InternalMergeFrom below.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<SystemSettings> Parser { get { return _parser; } }

  /// <summary>
  /// Looks up this message's reflection descriptor by position: entry 30 of the message types in
  /// SystemReflection's file descriptor. The lookup depends on that list's ordering, not on the
  /// message's name.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    get { return global::ValbeLia.Protos.SystemReflection.Descriptor.MessageTypes[30]; }
  }

  /// <summary>
  /// Explicit interface implementation so code that holds the message as IMessage gets the same
  /// static descriptor.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  /// <summary>
  /// Parameterless constructor. All presence bits start at zero and all string backing fields at
  /// null, so every Has property reports false until a setter or the parser assigns a value.
  /// OnConstruction is a partial hook, and the compiler removes the call when no other part of the
  /// class gives it a body.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public SystemSettings() {
    OnConstruction();
  }

  partial void OnConstruction();

  /// <summary>
  /// Copy constructor behind Clone. It chains to the parameterless constructor first, then copies
  /// both presence words and every backing field directly rather than through the setters. A
  /// cleared numeric field's leftover backing value is therefore copied as well, but it stays
  /// hidden behind its clear bit.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public SystemSettings(SystemSettings other) : this() {
    // Copying the presence words carries over exactly which numeric and bool fields count as set,
    // without touching any setter.
    _hasBits0 = other._hasBits0;
    _hasBits1 = other._hasBits1;
    // Strings are immutable in .NET, so sharing the reference gives the copy an independent value.
    // A null source field stays null and so stays unset in the copy.
    ptpInterfaceAddress_ = other.ptpInterfaceAddress_;
    audioInterfaceAddress_ = other.audioInterfaceAddress_;
    // Numeric and bool fields are value types, so plain assignment separates the copy from the
    // source.
    multicastTtl_ = other.multicastTtl_;
    domain_ = other.domain_;
    syncInterval_ = other.syncInterval_;
    ignoreMasterClock_ = other.ignoreMasterClock_;
    rpcPort_ = other.rpcPort_;
    logFile_ = other.logFile_;
    logLevel_ = other.logLevel_;
    audioProvider_ = other.audioProvider_;
    audioDriftPackets_ = other.audioDriftPackets_;
    inboundJitterMs_ = other.inboundJitterMs_;
    outboundJitterMs_ = other.outboundJitterMs_;
    sdpAddress_ = other.sdpAddress_;
    sdpPort_ = other.sdpPort_;
    ptpThrottler_ = other.ptpThrottler_;
    listenForSdp_ = other.listenForSdp_;
    mdnsEnabled_ = other.mdnsEnabled_;
    mdnsTtl_ = other.mdnsTtl_;
    mdnsServiceName_ = other.mdnsServiceName_;
    mdnsHostName_ = other.mdnsHostName_;
    certificateFile_ = other.certificateFile_;
    privateKeyFile_ = other.privateKeyFile_;
    caCertFile_ = other.caCertFile_;
    turnServerAddress_ = other.turnServerAddress_;
    turnServerPort_ = other.turnServerPort_;
    turnUsername_ = other.turnUsername_;
    turnPassword_ = other.turnPassword_;
    turnAllocationLifetimeSec_ = other.turnAllocationLifetimeSec_;
    wsPort_ = other.wsPort_;
    httpPort_ = other.httpPort_;
    webrtcUdpPort_ = other.webrtcUdpPort_;
    raftPort_ = other.raftPort_;
    nmosEnabled_ = other.nmosEnabled_;
    nmosPort_ = other.nmosPort_;
    nmosEventsPort_ = other.nmosEventsPort_;
    nmosUseTls_ = other.nmosUseTls_;
    nmosAuthRequired_ = other.nmosAuthRequired_;
    nmosAuthSecret_ = other.nmosAuthSecret_;
    nmosNodeId_ = other.nmosNodeId_;
    nmosDeviceId_ = other.nmosDeviceId_;
    nmosControllerEnabled_ = other.nmosControllerEnabled_;
    nmosControllerFacadePort_ = other.nmosControllerFacadePort_;
    playoutDelayMs_ = other.playoutDelayMs_;
    resyncThresholdMs_ = other.resyncThresholdMs_;
    forwardingLeadMs_ = other.forwardingLeadMs_;
    playoutDelayAuto_ = other.playoutDelayAuto_;
    webrtcAdvertisedAddresses_ = other.webrtcAdvertisedAddresses_;
    webrtcAdvertiseLocalAddresses_ = other.webrtcAdvertiseLocalAddresses_;
    webrtcStunServers_ = other.webrtcStunServers_;
    turnTlsPort_ = other.turnTlsPort_;
    turnAuthSecret_ = other.turnAuthSecret_;
    persistConfiguration_ = other.persistConfiguration_;
    webPort_ = other.webPort_;
    sipPort_ = other.sipPort_;
    webrtcAdvertiseConnectedAddress_ = other.webrtcAdvertiseConnectedAddress_;
    schedulerPortRangeStart_ = other.schedulerPortRangeStart_;
    schedulerPortRangeEnd_ = other.schedulerPortRangeEnd_;
    earlyWindowMs_ = other.earlyWindowMs_;
    // The unknown-field set is cloned rather than referenced, so later merges into either
    // message's unknown fields do not appear in the other one.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  /// <summary>
  /// Returns a new instance built by the copy constructor. The result equals this one under Equals,
  /// and later setter, Clear or merge calls on either object leave the other unchanged.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public SystemSettings Clone() {
    return new SystemSettings(this);
  }

  /// <summary>Field number for the "ptp_interface_address" field.</summary>
  public const int PtpInterfaceAddressFieldNumber = 1;
  /// <summary>
  /// Returned by the getter while ptp_interface_address is unset. Has stays false in that case, so
  /// a caller who must tell an explicit empty string from an absent one has to check
  /// HasPtpInterfaceAddress.
  /// </summary>
  private readonly static string PtpInterfaceAddressDefaultValue = "";

  /// <summary>
  /// Backing field whose null state is the presence marker for field 1. String fields need no
  /// has-bit because null already means unset.
  /// </summary>
  private string ptpInterfaceAddress_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string PtpInterfaceAddress {
    // Null-coalescing read: an unset field yields the empty default rather than null, so this
    // getter never returns null.
    get { return ptpInterfaceAddress_ ?? PtpInterfaceAddressDefaultValue; }
    set {
      // CheckNotNull throws ArgumentNullException on null, which keeps null reserved to mean
      // unset. Calling ClearPtpInterfaceAddress is the way to unset the field.
      ptpInterfaceAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the ptp_interface_address field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasPtpInterfaceAddress {
    get { return ptpInterfaceAddress_ != null; }
  }
  /// <summary>Clears the value of the ptp_interface_address field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearPtpInterfaceAddress() {
    // Resetting to null both hides the value and makes HasPtpInterfaceAddress false.
    // InternalWriteTo, CalculateSize, GetHashCode and MergeFrom then all skip the field.
    ptpInterfaceAddress_ = null;
  }

  /// <summary>Field number for the "audio_interface_address" field.</summary>
  public const int AudioInterfaceAddressFieldNumber = 2;
  /// <summary>
  /// Same empty default as field 1. Because the getter falls back to it, AudioInterfaceAddress
  /// alone cannot reveal whether the field was sent.
  /// </summary>
  private readonly static string AudioInterfaceAddressDefaultValue = "";

  /// <summary>
  /// Uses the same null-as-unset scheme as field 1. It is written with tag 18, which is field 2
  /// shifted left three bits plus wire type 2 for length-delimited data: (2 &lt;&lt; 3) | 2 = 18.
  /// </summary>
  private string audioInterfaceAddress_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string AudioInterfaceAddress {
    get { return audioInterfaceAddress_ ?? AudioInterfaceAddressDefaultValue; }
    set {
      // Rejecting null here means the only way back to the unset state is
      // ClearAudioInterfaceAddress.
      audioInterfaceAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the audio_interface_address field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasAudioInterfaceAddress {
    get { return audioInterfaceAddress_ != null; }
  }
  /// <summary>Clears the value of the audio_interface_address field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearAudioInterfaceAddress() {
    audioInterfaceAddress_ = null;
  }

  /// <summary>Field number for the "multicast_ttl" field.</summary>
  public const int MulticastTtlFieldNumber = 3;
  /// <summary>
  /// Returned while bit value 1 of _hasBits0 is clear. Since the default is 0, reading MulticastTtl
  /// alone cannot tell an unset field from an explicit zero.
  /// </summary>
  private readonly static long MulticastTtlDefaultValue = 0L;

  /// <summary>
  /// Backing storage. Its content only matters while bit value 1 of _hasBits0 is set.
  /// </summary>
  private long multicastTtl_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long MulticastTtl {
    // Tests bit value 1. With _hasBits0 = 5 (binary 101) the bit is set and the stored value comes
    // back; with _hasBits0 = 4 (binary 100) the default 0 is returned, whatever multicastTtl_
    // holds.
    get { if ((_hasBits0 & 1) != 0) { return multicastTtl_; } else { return MulticastTtlDefaultValue; } }
    set {
      // Any assignment, even of 0, marks the field present, so InternalWriteTo still serializes an
      // explicit zero.
      _hasBits0 |= 1;
      multicastTtl_ = value;
    }
  }
  /// <summary>Gets whether the "multicast_ttl" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasMulticastTtl {
    get { return (_hasBits0 & 1) != 0; }
  }
  /// <summary>Clears the value of the "multicast_ttl" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearMulticastTtl() {
    // Clears only the presence bit: ~1 is all ones except bit 0, so the AND leaves the other 31
    // flags untouched. The old number stays in multicastTtl_, but the getter no longer returns it.
    _hasBits0 &= ~1;
  }

  /// <summary>Field number for the "domain" field.</summary>
  public const int DomainFieldNumber = 4;
  private readonly static long DomainDefaultValue = 0L;

  /// <summary>
  /// Backing storage for field 4, guarded by bit value 2.
  /// </summary>
  private long domain_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long Domain {
    // Bit value 2 (bit 1) guards this field. With both MulticastTtl and Domain set, _hasBits0
    // holds 1 | 2 = 3.
    get { if ((_hasBits0 & 2) != 0) { return domain_; } else { return DomainDefaultValue; } }
    set {
      _hasBits0 |= 2;
      domain_ = value;
    }
  }
  /// <summary>Gets whether the "domain" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasDomain {
    get { return (_hasBits0 & 2) != 0; }
  }
  /// <summary>Clears the value of the "domain" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearDomain() {
    // ~2 keeps every flag except bit 1, so clearing Domain leaves MulticastTtl's presence intact.
    _hasBits0 &= ~2;
  }

  /// <summary>Field number for the "sync_interval" field.</summary>
  public const int SyncIntervalFieldNumber = 5;
  private readonly static long SyncIntervalDefaultValue = 0L;

  private long syncInterval_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long SyncInterval {
    // Bit value 4. The field is written with tag 40, since (5 << 3) | 0 = 40 and wire type 0 marks
    // a varint-encoded int64.
    get { if ((_hasBits0 & 4) != 0) { return syncInterval_; } else { return SyncIntervalDefaultValue; } }
    set {
      _hasBits0 |= 4;
      syncInterval_ = value;
    }
  }
  /// <summary>Gets whether the "sync_interval" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasSyncInterval {
    get { return (_hasBits0 & 4) != 0; }
  }
  /// <summary>Clears the value of the "sync_interval" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearSyncInterval() {
    // Only the flag is cleared, so SyncInterval reads 0 again and the field is left out of the
    // output.
    _hasBits0 &= ~4;
  }

  /// <summary>Field number for the "ignore_master_clock" field.</summary>
  public const int IgnoreMasterClockFieldNumber = 6;
  private readonly static bool IgnoreMasterClockDefaultValue = false;

  /// <summary>
  /// Backing storage for field 6, guarded by bit value 8.
  /// </summary>
  private bool ignoreMasterClock_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool IgnoreMasterClock {
    // Bit value 8. The default is false, so HasIgnoreMasterClock is the only way to tell an
    // explicit false from an absent setting.
    get { if ((_hasBits0 & 8) != 0) { return ignoreMasterClock_; } else { return IgnoreMasterClockDefaultValue; } }
    set {
      _hasBits0 |= 8;
      ignoreMasterClock_ = value;
    }
  }
  /// <summary>Gets whether the "ignore_master_clock" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasIgnoreMasterClock {
    get { return (_hasBits0 & 8) != 0; }
  }
  /// <summary>Clears the value of the "ignore_master_clock" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearIgnoreMasterClock() {
    _hasBits0 &= ~8;
  }

  /// <summary>Field number for the "rpc_port" field.</summary>
  public const int RpcPortFieldNumber = 7;
  private readonly static long RpcPortDefaultValue = 0L;

  private long rpcPort_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public long RpcPort {
    // Bit value 16. The field is still parsed from tag 56 and written back when set, so marking it
    // obsolete does not drop it from the wire.
    get { if ((_hasBits0 & 16) != 0) { return rpcPort_; } else { return RpcPortDefaultValue; } }
    set {
      _hasBits0 |= 16;
      rpcPort_ = value;
    }
  }
  /// <summary>Gets whether the "rpc_port" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public bool HasRpcPort {
    get { return (_hasBits0 & 16) != 0; }
  }
  /// <summary>Clears the value of the "rpc_port" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public void ClearRpcPort() {
    // Clears bit value 16 only; the other presence flags keep their state.
    _hasBits0 &= ~16;
  }

  /// <summary>Field number for the "log_file" field.</summary>
  public const int LogFileFieldNumber = 8;
  /// <summary>
  /// Empty default returned while log_file is unset.
  /// </summary>
  private readonly static string LogFileDefaultValue = "";

  private string logFile_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string LogFile {
    get { return logFile_ ?? LogFileDefaultValue; }
    set {
      // Null is rejected here, so HasLogFile can rely on null alone to mean unset.
      logFile_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the log_file field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasLogFile {
    get { return logFile_ != null; }
  }
  /// <summary>Clears the value of the log_file field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearLogFile() {
    logFile_ = null;
  }

  /// <summary>Field number for the "log_level" field.</summary>
  public const int LogLevelFieldNumber = 9;
  /// <summary>
  /// Default for the only 32-bit integer field in the message. It is read with ReadInt32, written
  /// with WriteInt32 and sized with ComputeInt32Size, while every other integer field here uses the
  /// 64-bit methods.
  /// </summary>
  private readonly static int LogLevelDefaultValue = 0;

  private int logLevel_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int LogLevel {
    // Bit value 32 in _hasBits0.
    get { if ((_hasBits0 & 32) != 0) { return logLevel_; } else { return LogLevelDefaultValue; } }
    set {
      _hasBits0 |= 32;
      logLevel_ = value;
    }
  }
  /// <summary>Gets whether the "log_level" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasLogLevel {
    get { return (_hasBits0 & 32) != 0; }
  }
  /// <summary>Clears the value of the "log_level" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearLogLevel() {
    _hasBits0 &= ~32;
  }

  /// <summary>Field number for the "audio_provider" field.</summary>
  public const int AudioProviderFieldNumber = 10;
  private readonly static string AudioProviderDefaultValue = "";

  /// <summary>
  /// Backing field for field 10, tag (10 &lt;&lt; 3) | 2 = 82. Null means unset.
  /// </summary>
  private string audioProvider_;
  /// <summary>
  /// Audio
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string AudioProvider {
    get { return audioProvider_ ?? AudioProviderDefaultValue; }
    set {
      audioProvider_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the audio_provider field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasAudioProvider {
    get { return audioProvider_ != null; }
  }
  /// <summary>Clears the value of the audio_provider field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearAudioProvider() {
    audioProvider_ = null;
  }

  /// <summary>Field number for the "audio_drift_packets" field.</summary>
  public const int AudioDriftPacketsFieldNumber = 11;
  private readonly static long AudioDriftPacketsDefaultValue = 0L;

  private long audioDriftPackets_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long AudioDriftPackets {
    // Bit value 64 guards this field.
    get { if ((_hasBits0 & 64) != 0) { return audioDriftPackets_; } else { return AudioDriftPacketsDefaultValue; } }
    set {
      _hasBits0 |= 64;
      audioDriftPackets_ = value;
    }
  }
  /// <summary>Gets whether the "audio_drift_packets" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasAudioDriftPackets {
    get { return (_hasBits0 & 64) != 0; }
  }
  /// <summary>Clears the value of the "audio_drift_packets" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearAudioDriftPackets() {
    _hasBits0 &= ~64;
  }

  /// <summary>Field number for the "inbound_jitter_ms" field.</summary>
  public const int InboundJitterMsFieldNumber = 12;
  private readonly static long InboundJitterMsDefaultValue = 0L;

  private long inboundJitterMs_;
  /// <summary>
  /// Obsolete like rpc_port: callers get a warning, but the field keeps its place in parsing,
  /// equality, hashing and output.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public long InboundJitterMs {
    // Bit value 128 guards this field, and tag 96 = (12 << 3) | 0 carries it on the wire.
    get { if ((_hasBits0 & 128) != 0) { return inboundJitterMs_; } else { return InboundJitterMsDefaultValue; } }
    set {
      _hasBits0 |= 128;
      inboundJitterMs_ = value;
    }
  }
  /// <summary>Gets whether the "inbound_jitter_ms" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public bool HasInboundJitterMs {
    get { return (_hasBits0 & 128) != 0; }
  }
  /// <summary>Clears the value of the "inbound_jitter_ms" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public void ClearInboundJitterMs() {
    _hasBits0 &= ~128;
  }

  /// <summary>Field number for the "outbound_jitter_ms" field.</summary>
  public const int OutboundJitterMsFieldNumber = 13;
  private readonly static long OutboundJitterMsDefaultValue = 0L;

  private long outboundJitterMs_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public long OutboundJitterMs {
    // Bit value 256 guards this field, and tag 104 = (13 << 3) | 0 carries it.
    get { if ((_hasBits0 & 256) != 0) { return outboundJitterMs_; } else { return OutboundJitterMsDefaultValue; } }
    set {
      _hasBits0 |= 256;
      outboundJitterMs_ = value;
    }
  }
  /// <summary>Gets whether the "outbound_jitter_ms" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public bool HasOutboundJitterMs {
    get { return (_hasBits0 & 256) != 0; }
  }
  /// <summary>Clears the value of the "outbound_jitter_ms" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public void ClearOutboundJitterMs() {
    _hasBits0 &= ~256;
  }

  /// <summary>Field number for the "sdp_address" field.</summary>
  public const int SdpAddressFieldNumber = 14;
  private readonly static string SdpAddressDefaultValue = "";

  /// <summary>
  /// Backing field for field 14. Tag (14 &lt;&lt; 3) | 2 = 114 carries it as a length-delimited
  /// string.
  /// </summary>
  private string sdpAddress_;
  /// <summary>
  /// AES67/SDP
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string SdpAddress {
    get { return sdpAddress_ ?? SdpAddressDefaultValue; }
    set {
      // Null is rejected, so SdpAddress set to the empty string is still reported as present by
      // HasSdpAddress.
      sdpAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the sdp_address field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasSdpAddress {
    get { return sdpAddress_ != null; }
  }
  /// <summary>Clears the value of the sdp_address field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearSdpAddress() {
    sdpAddress_ = null;
  }

  /// <summary>Field number for the "sdp_port" field.</summary>
  public const int SdpPortFieldNumber = 15;
  private readonly static long SdpPortDefaultValue = 0L;

  private long sdpPort_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long SdpPort {
    // Bit value 512. Tag 120 = (15 << 3) | 0 is the last tag that fits in a single byte.
    get { if ((_hasBits0 & 512) != 0) { return sdpPort_; } else { return SdpPortDefaultValue; } }
    set {
      _hasBits0 |= 512;
      sdpPort_ = value;
    }
  }
  /// <summary>Gets whether the "sdp_port" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasSdpPort {
    get { return (_hasBits0 & 512) != 0; }
  }
  /// <summary>Clears the value of the "sdp_port" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearSdpPort() {
    _hasBits0 &= ~512;
  }

  /// <summary>Field number for the "ptp_throttler" field.</summary>
  public const int PtpThrottlerFieldNumber = 16;
  /// <summary>
  /// The default is positive zero. A value explicitly set to -0.0 is still reported as present, and
  /// Equals treats it as different from 0.0.
  /// </summary>
  private readonly static double PtpThrottlerDefaultValue = 0D;

  /// <summary>
  /// Backing storage for the only floating-point field in the message.
  /// </summary>
  private double ptpThrottler_;
  /// <summary>
  /// PTP tuning
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public double PtpThrottler {
    // Bit value 1024 (bit 10) guards this field.
    get { if ((_hasBits0 & 1024) != 0) { return ptpThrottler_; } else { return PtpThrottlerDefaultValue; } }
    set {
      _hasBits0 |= 1024;
      ptpThrottler_ = value;
    }
  }
  /// <summary>Gets whether the "ptp_throttler" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasPtpThrottler {
    get { return (_hasBits0 & 1024) != 0; }
  }
  /// <summary>Clears the value of the "ptp_throttler" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearPtpThrottler() {
    _hasBits0 &= ~1024;
  }

  /// <summary>Field number for the "listen_for_sdp" field.</summary>
  public const int ListenForSdpFieldNumber = 17;
  private readonly static bool ListenForSdpDefaultValue = false;

  private bool listenForSdp_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool ListenForSdp {
    // Bit value 2048. This is the first bool with a two-byte tag, because field 17 is above 15.
    get { if ((_hasBits0 & 2048) != 0) { return listenForSdp_; } else { return ListenForSdpDefaultValue; } }
    set {
      _hasBits0 |= 2048;
      listenForSdp_ = value;
    }
  }
  /// <summary>Gets whether the "listen_for_sdp" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasListenForSdp {
    get { return (_hasBits0 & 2048) != 0; }
  }
  /// <summary>Clears the value of the "listen_for_sdp" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearListenForSdp() {
    _hasBits0 &= ~2048;
  }

  /// <summary>Field number for the "mdns_enabled" field.</summary>
  public const int MdnsEnabledFieldNumber = 18;
  private readonly static bool MdnsEnabledDefaultValue = false;

  private bool mdnsEnabled_;
  /// <summary>
  /// mDNS
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool MdnsEnabled {
    // Bit value 4096 (bit 12) guards this field.
    get { if ((_hasBits0 & 4096) != 0) { return mdnsEnabled_; } else { return MdnsEnabledDefaultValue; } }
    set {
      _hasBits0 |= 4096;
      mdnsEnabled_ = value;
    }
  }
  /// <summary>Gets whether the "mdns_enabled" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasMdnsEnabled {
    get { return (_hasBits0 & 4096) != 0; }
  }
  /// <summary>Clears the value of the "mdns_enabled" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearMdnsEnabled() {
    _hasBits0 &= ~4096;
  }

  /// <summary>Field number for the "mdns_ttl" field.</summary>
  public const int MdnsTtlFieldNumber = 19;
  private readonly static long MdnsTtlDefaultValue = 0L;

  private long mdnsTtl_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long MdnsTtl {
    // Bit value 8192 (bit 13) guards this field.
    get { if ((_hasBits0 & 8192) != 0) { return mdnsTtl_; } else { return MdnsTtlDefaultValue; } }
    set {
      _hasBits0 |= 8192;
      mdnsTtl_ = value;
    }
  }
  /// <summary>Gets whether the "mdns_ttl" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasMdnsTtl {
    get { return (_hasBits0 & 8192) != 0; }
  }
  /// <summary>Clears the value of the "mdns_ttl" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearMdnsTtl() {
    _hasBits0 &= ~8192;
  }

  /// <summary>Field number for the "mdns_service_name" field.</summary>
  public const int MdnsServiceNameFieldNumber = 20;
  private readonly static string MdnsServiceNameDefaultValue = "";

  /// <summary>
  /// Backing field for field 20. Null means unset, and the getter substitutes the empty default.
  /// </summary>
  private string mdnsServiceName_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string MdnsServiceName {
    get { return mdnsServiceName_ ?? MdnsServiceNameDefaultValue; }
    set {
      mdnsServiceName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the mdns_service_name field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasMdnsServiceName {
    get { return mdnsServiceName_ != null; }
  }
  /// <summary>Clears the value of the mdns_service_name field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearMdnsServiceName() {
    mdnsServiceName_ = null;
  }

  /// <summary>Field number for the "mdns_host_name" field.</summary>
  public const int MdnsHostNameFieldNumber = 21;
  private readonly static string MdnsHostNameDefaultValue = "";

  /// <summary>
  /// Backing field for field 21, using the same null-as-unset scheme.
  /// </summary>
  private string mdnsHostName_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string MdnsHostName {
    get { return mdnsHostName_ ?? MdnsHostNameDefaultValue; }
    set {
      mdnsHostName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the mdns_host_name field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasMdnsHostName {
    get { return mdnsHostName_ != null; }
  }
  /// <summary>Clears the value of the mdns_host_name field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearMdnsHostName() {
    mdnsHostName_ = null;
  }

  /// <summary>Field number for the "certificate_file" field.</summary>
  public const int CertificateFileFieldNumber = 22;
  private readonly static string CertificateFileDefaultValue = "";

  /// <summary>
  /// Backing field for field 22. The class stores the text as given and does not read, open or
  /// check any file.
  /// </summary>
  private string certificateFile_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string CertificateFile {
    get { return certificateFile_ ?? CertificateFileDefaultValue; }
    set {
      certificateFile_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the certificate_file field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasCertificateFile {
    get { return certificateFile_ != null; }
  }
  /// <summary>Clears the value of the certificate_file field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearCertificateFile() {
    certificateFile_ = null;
  }

  /// <summary>Field number for the "private_key_file" field.</summary>
  public const int PrivateKeyFileFieldNumber = 23;
  private readonly static string PrivateKeyFileDefaultValue = "";

  /// <summary>
  /// Backing field for field 23, using the same null-as-unset scheme as the other strings.
  /// </summary>
  private string privateKeyFile_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string PrivateKeyFile {
    get { return privateKeyFile_ ?? PrivateKeyFileDefaultValue; }
    set {
      privateKeyFile_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the private_key_file field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasPrivateKeyFile {
    get { return privateKeyFile_ != null; }
  }
  /// <summary>Clears the value of the private_key_file field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearPrivateKeyFile() {
    privateKeyFile_ = null;
  }

  /// <summary>Field number for the "ca_cert_file" field.</summary>
  public const int CaCertFileFieldNumber = 24;
  private readonly static string CaCertFileDefaultValue = "";

  /// <summary>
  /// Backing field for field 24. Null means unset.
  /// </summary>
  private string caCertFile_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string CaCertFile {
    get { return caCertFile_ ?? CaCertFileDefaultValue; }
    set {
      caCertFile_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the ca_cert_file field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasCaCertFile {
    get { return caCertFile_ != null; }
  }
  /// <summary>Clears the value of the ca_cert_file field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearCaCertFile() {
    caCertFile_ = null;
  }

  /// <summary>Field number for the "turn_server_address" field.</summary>
  public const int TurnServerAddressFieldNumber = 25;
  private readonly static string TurnServerAddressDefaultValue = "";

  /// <summary>
  /// Backing field for field 25, carried on the wire with tag (25 &lt;&lt; 3) | 2 = 202.
  /// </summary>
  private string turnServerAddress_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string TurnServerAddress {
    get { return turnServerAddress_ ?? TurnServerAddressDefaultValue; }
    set {
      turnServerAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the turn_server_address field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasTurnServerAddress {
    get { return turnServerAddress_ != null; }
  }
  /// <summary>Clears the value of the turn_server_address field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearTurnServerAddress() {
    turnServerAddress_ = null;
  }

  /// <summary>Field number for the "turn_server_port" field.</summary>
  public const int TurnServerPortFieldNumber = 26;
  private readonly static long TurnServerPortDefaultValue = 0L;

  private long turnServerPort_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long TurnServerPort {
    // Bit value 16384 (bit 14) guards this field.
    get { if ((_hasBits0 & 16384) != 0) { return turnServerPort_; } else { return TurnServerPortDefaultValue; } }
    set {
      _hasBits0 |= 16384;
      turnServerPort_ = value;
    }
  }
  /// <summary>Gets whether the "turn_server_port" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasTurnServerPort {
    get { return (_hasBits0 & 16384) != 0; }
  }
  /// <summary>Clears the value of the "turn_server_port" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearTurnServerPort() {
    _hasBits0 &= ~16384;
  }

  /// <summary>Field number for the "turn_username" field.</summary>
  public const int TurnUsernameFieldNumber = 27;
  private readonly static string TurnUsernameDefaultValue = "";

  /// <summary>
  /// Backing field for field 27. Null means unset.
  /// </summary>
  private string turnUsername_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string TurnUsername {
    get { return turnUsername_ ?? TurnUsernameDefaultValue; }
    set {
      turnUsername_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the turn_username field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasTurnUsername {
    get { return turnUsername_ != null; }
  }
  /// <summary>Clears the value of the turn_username field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearTurnUsername() {
    turnUsername_ = null;
  }

  /// <summary>Field number for the "turn_password" field.</summary>
  public const int TurnPasswordFieldNumber = 28;
  private readonly static string TurnPasswordDefaultValue = "";

  /// <summary>
  /// Backing field for field 28. Like every string here it is carried as plain length-delimited
  /// text with tag (28 &lt;&lt; 3) | 2 = 226.
  /// </summary>
  private string turnPassword_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string TurnPassword {
    get { return turnPassword_ ?? TurnPasswordDefaultValue; }
    set {
      turnPassword_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the turn_password field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasTurnPassword {
    get { return turnPassword_ != null; }
  }
  /// <summary>Clears the value of the turn_password field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearTurnPassword() {
    turnPassword_ = null;
  }

  /// <summary>Field number for the "turn_allocation_lifetime_sec" field.</summary>
  public const int TurnAllocationLifetimeSecFieldNumber = 29;
  private readonly static long TurnAllocationLifetimeSecDefaultValue = 0L;

  private long turnAllocationLifetimeSec_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long TurnAllocationLifetimeSec {
    // Bit value 32768 (bit 15) guards this field.
    get { if ((_hasBits0 & 32768) != 0) { return turnAllocationLifetimeSec_; } else { return TurnAllocationLifetimeSecDefaultValue; } }
    set {
      _hasBits0 |= 32768;
      turnAllocationLifetimeSec_ = value;
    }
  }
  /// <summary>Gets whether the "turn_allocation_lifetime_sec" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasTurnAllocationLifetimeSec {
    get { return (_hasBits0 & 32768) != 0; }
  }
  /// <summary>Clears the value of the "turn_allocation_lifetime_sec" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearTurnAllocationLifetimeSec() {
    _hasBits0 &= ~32768;
  }

  /// <summary>Field number for the "ws_port" field.</summary>
  public const int WsPortFieldNumber = 30;
  private readonly static long WsPortDefaultValue = 0L;

  private long wsPort_;
  /// <summary>
  /// Obsolete, but still parsed from tag 240 and written back when set.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public long WsPort {
    // Bit value 65536 (bit 16) guards this field.
    get { if ((_hasBits0 & 65536) != 0) { return wsPort_; } else { return WsPortDefaultValue; } }
    set {
      _hasBits0 |= 65536;
      wsPort_ = value;
    }
  }
  /// <summary>Gets whether the "ws_port" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public bool HasWsPort {
    get { return (_hasBits0 & 65536) != 0; }
  }
  /// <summary>Clears the value of the "ws_port" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public void ClearWsPort() {
    _hasBits0 &= ~65536;
  }

  /// <summary>Field number for the "http_port" field.</summary>
  public const int HttpPortFieldNumber = 31;
  private readonly static long HttpPortDefaultValue = 0L;

  private long httpPort_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public long HttpPort {
    // Bit value 131072 (bit 17) guards this obsolete field.
    get { if ((_hasBits0 & 131072) != 0) { return httpPort_; } else { return HttpPortDefaultValue; } }
    set {
      _hasBits0 |= 131072;
      httpPort_ = value;
    }
  }
  /// <summary>Gets whether the "http_port" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public bool HasHttpPort {
    get { return (_hasBits0 & 131072) != 0; }
  }
  /// <summary>Clears the value of the "http_port" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public void ClearHttpPort() {
    _hasBits0 &= ~131072;
  }

  /// <summary>Field number for the "webrtc_udp_port" field.</summary>
  public const int WebrtcUdpPortFieldNumber = 32;
  private readonly static long WebrtcUdpPortDefaultValue = 0L;

  private long webrtcUdpPort_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long WebrtcUdpPort {
    // Bit value 262144 (bit 18). Its tag (32 << 3) | 0 = 256 is the first one that needs a second
    // byte value above 1.
    get { if ((_hasBits0 & 262144) != 0) { return webrtcUdpPort_; } else { return WebrtcUdpPortDefaultValue; } }
    set {
      _hasBits0 |= 262144;
      webrtcUdpPort_ = value;
    }
  }
  /// <summary>Gets whether the "webrtc_udp_port" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasWebrtcUdpPort {
    get { return (_hasBits0 & 262144) != 0; }
  }
  /// <summary>Clears the value of the "webrtc_udp_port" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearWebrtcUdpPort() {
    _hasBits0 &= ~262144;
  }

  /// <summary>Field number for the "raft_port" field.</summary>
  public const int RaftPortFieldNumber = 33;
  private readonly static long RaftPortDefaultValue = 0L;

  private long raftPort_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public long RaftPort {
    // Bit value 524288 (bit 19) guards this obsolete field.
    get { if ((_hasBits0 & 524288) != 0) { return raftPort_; } else { return RaftPortDefaultValue; } }
    set {
      _hasBits0 |= 524288;
      raftPort_ = value;
    }
  }
  /// <summary>Gets whether the "raft_port" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public bool HasRaftPort {
    get { return (_hasBits0 & 524288) != 0; }
  }
  /// <summary>Clears the value of the "raft_port" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Obsolete]
  public void ClearRaftPort() {
    _hasBits0 &= ~524288;
  }

  /// <summary>Field number for the "nmos_enabled" field.</summary>
  public const int NmosEnabledFieldNumber = 34;
  private readonly static bool NmosEnabledDefaultValue = false;

  private bool nmosEnabled_;
  /// <summary>
  /// NMOS
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool NmosEnabled {
    // Bit value 1048576 (1 << 20) guards this field.
    get { if ((_hasBits0 & 1048576) != 0) { return nmosEnabled_; } else { return NmosEnabledDefaultValue; } }
    set {
      _hasBits0 |= 1048576;
      nmosEnabled_ = value;
    }
  }
  /// <summary>Gets whether the "nmos_enabled" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasNmosEnabled {
    get { return (_hasBits0 & 1048576) != 0; }
  }
  /// <summary>Clears the value of the "nmos_enabled" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearNmosEnabled() {
    _hasBits0 &= ~1048576;
  }

  /// <summary>Field number for the "nmos_port" field.</summary>
  public const int NmosPortFieldNumber = 35;
  private readonly static long NmosPortDefaultValue = 0L;

  private long nmosPort_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long NmosPort {
    // Bit value 2097152 (1 << 21) guards this field.
    get { if ((_hasBits0 & 2097152) != 0) { return nmosPort_; } else { return NmosPortDefaultValue; } }
    set {
      _hasBits0 |= 2097152;
      nmosPort_ = value;
    }
  }
  /// <summary>Gets whether the "nmos_port" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasNmosPort {
    get { return (_hasBits0 & 2097152) != 0; }
  }
  /// <summary>Clears the value of the "nmos_port" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearNmosPort() {
    _hasBits0 &= ~2097152;
  }

  /// <summary>Field number for the "nmos_events_port" field.</summary>
  public const int NmosEventsPortFieldNumber = 36;
  private readonly static long NmosEventsPortDefaultValue = 0L;

  private long nmosEventsPort_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long NmosEventsPort {
    // Bit value 4194304 (1 << 22) guards this field.
    get { if ((_hasBits0 & 4194304) != 0) { return nmosEventsPort_; } else { return NmosEventsPortDefaultValue; } }
    set {
      _hasBits0 |= 4194304;
      nmosEventsPort_ = value;
    }
  }
  /// <summary>Gets whether the "nmos_events_port" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasNmosEventsPort {
    get { return (_hasBits0 & 4194304) != 0; }
  }
  /// <summary>Clears the value of the "nmos_events_port" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearNmosEventsPort() {
    _hasBits0 &= ~4194304;
  }

  /// <summary>Field number for the "nmos_use_tls" field.</summary>
  public const int NmosUseTlsFieldNumber = 37;
  private readonly static bool NmosUseTlsDefaultValue = false;

  private bool nmosUseTls_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool NmosUseTls {
    // Bit value 8388608 (1 << 23) guards this field.
    get { if ((_hasBits0 & 8388608) != 0) { return nmosUseTls_; } else { return NmosUseTlsDefaultValue; } }
    set {
      _hasBits0 |= 8388608;
      nmosUseTls_ = value;
    }
  }
  /// <summary>Gets whether the "nmos_use_tls" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasNmosUseTls {
    get { return (_hasBits0 & 8388608) != 0; }
  }
  /// <summary>Clears the value of the "nmos_use_tls" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearNmosUseTls() {
    _hasBits0 &= ~8388608;
  }

  /// <summary>Field number for the "nmos_auth_required" field.</summary>
  public const int NmosAuthRequiredFieldNumber = 38;
  private readonly static bool NmosAuthRequiredDefaultValue = false;

  private bool nmosAuthRequired_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool NmosAuthRequired {
    // Bit value 16777216 (1 << 24) guards this field.
    get { if ((_hasBits0 & 16777216) != 0) { return nmosAuthRequired_; } else { return NmosAuthRequiredDefaultValue; } }
    set {
      _hasBits0 |= 16777216;
      nmosAuthRequired_ = value;
    }
  }
  /// <summary>Gets whether the "nmos_auth_required" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasNmosAuthRequired {
    get { return (_hasBits0 & 16777216) != 0; }
  }
  /// <summary>Clears the value of the "nmos_auth_required" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearNmosAuthRequired() {
    _hasBits0 &= ~16777216;
  }

  /// <summary>Field number for the "nmos_auth_secret" field.</summary>
  public const int NmosAuthSecretFieldNumber = 39;
  private readonly static string NmosAuthSecretDefaultValue = "";

  /// <summary>
  /// Backing field for field 39. Null means unset, and the value is stored and serialized as given.
  /// </summary>
  private string nmosAuthSecret_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string NmosAuthSecret {
    get { return nmosAuthSecret_ ?? NmosAuthSecretDefaultValue; }
    set {
      nmosAuthSecret_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the nmos_auth_secret field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasNmosAuthSecret {
    get { return nmosAuthSecret_ != null; }
  }
  /// <summary>Clears the value of the nmos_auth_secret field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearNmosAuthSecret() {
    nmosAuthSecret_ = null;
  }

  /// <summary>Field number for the "nmos_node_id" field.</summary>
  public const int NmosNodeIdFieldNumber = 40;
  private readonly static string NmosNodeIdDefaultValue = "";

  /// <summary>
  /// Backing field for field 40. No format is imposed on the text here.
  /// </summary>
  private string nmosNodeId_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string NmosNodeId {
    get { return nmosNodeId_ ?? NmosNodeIdDefaultValue; }
    set {
      nmosNodeId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the nmos_node_id field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasNmosNodeId {
    get { return nmosNodeId_ != null; }
  }
  /// <summary>Clears the value of the nmos_node_id field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearNmosNodeId() {
    nmosNodeId_ = null;
  }

  /// <summary>Field number for the "nmos_device_id" field.</summary>
  public const int NmosDeviceIdFieldNumber = 41;
  private readonly static string NmosDeviceIdDefaultValue = "";

  /// <summary>
  /// Backing field for field 41. No format is imposed on the text here.
  /// </summary>
  private string nmosDeviceId_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string NmosDeviceId {
    get { return nmosDeviceId_ ?? NmosDeviceIdDefaultValue; }
    set {
      nmosDeviceId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the nmos_device_id field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasNmosDeviceId {
    get { return nmosDeviceId_ != null; }
  }
  /// <summary>Clears the value of the nmos_device_id field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearNmosDeviceId() {
    nmosDeviceId_ = null;
  }

  /// <summary>Field number for the "nmos_controller_enabled" field.</summary>
  public const int NmosControllerEnabledFieldNumber = 42;
  private readonly static bool NmosControllerEnabledDefaultValue = false;

  private bool nmosControllerEnabled_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool NmosControllerEnabled {
    // Bit value 33554432 (1 << 25) guards this field.
    get { if ((_hasBits0 & 33554432) != 0) { return nmosControllerEnabled_; } else { return NmosControllerEnabledDefaultValue; } }
    set {
      _hasBits0 |= 33554432;
      nmosControllerEnabled_ = value;
    }
  }
  /// <summary>Gets whether the "nmos_controller_enabled" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasNmosControllerEnabled {
    get { return (_hasBits0 & 33554432) != 0; }
  }
  /// <summary>Clears the value of the "nmos_controller_enabled" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearNmosControllerEnabled() {
    _hasBits0 &= ~33554432;
  }

  /// <summary>Field number for the "nmos_controller_facade_port" field.</summary>
  public const int NmosControllerFacadePortFieldNumber = 43;
  private readonly static long NmosControllerFacadePortDefaultValue = 0L;

  private long nmosControllerFacadePort_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long NmosControllerFacadePort {
    // Bit value 67108864 (1 << 26) guards this field.
    get { if ((_hasBits0 & 67108864) != 0) { return nmosControllerFacadePort_; } else { return NmosControllerFacadePortDefaultValue; } }
    set {
      _hasBits0 |= 67108864;
      nmosControllerFacadePort_ = value;
    }
  }
  /// <summary>Gets whether the "nmos_controller_facade_port" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasNmosControllerFacadePort {
    get { return (_hasBits0 & 67108864) != 0; }
  }
  /// <summary>Clears the value of the "nmos_controller_facade_port" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearNmosControllerFacadePort() {
    _hasBits0 &= ~67108864;
  }

  /// <summary>Field number for the "playout_delay_ms" field.</summary>
  public const int PlayoutDelayMsFieldNumber = 44;
  private readonly static long PlayoutDelayMsDefaultValue = 0L;

  private long playoutDelayMs_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long PlayoutDelayMs {
    // Bit value 134217728 (1 << 27) guards this field.
    get { if ((_hasBits0 & 134217728) != 0) { return playoutDelayMs_; } else { return PlayoutDelayMsDefaultValue; } }
    set {
      _hasBits0 |= 134217728;
      playoutDelayMs_ = value;
    }
  }
  /// <summary>Gets whether the "playout_delay_ms" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasPlayoutDelayMs {
    get { return (_hasBits0 & 134217728) != 0; }
  }
  /// <summary>Clears the value of the "playout_delay_ms" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearPlayoutDelayMs() {
    _hasBits0 &= ~134217728;
  }

  /// <summary>Field number for the "resync_threshold_ms" field.</summary>
  public const int ResyncThresholdMsFieldNumber = 45;
  private readonly static long ResyncThresholdMsDefaultValue = 0L;

  private long resyncThresholdMs_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long ResyncThresholdMs {
    // Bit value 268435456 (1 << 28) guards this field.
    get { if ((_hasBits0 & 268435456) != 0) { return resyncThresholdMs_; } else { return ResyncThresholdMsDefaultValue; } }
    set {
      _hasBits0 |= 268435456;
      resyncThresholdMs_ = value;
    }
  }
  /// <summary>Gets whether the "resync_threshold_ms" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasResyncThresholdMs {
    get { return (_hasBits0 & 268435456) != 0; }
  }
  /// <summary>Clears the value of the "resync_threshold_ms" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearResyncThresholdMs() {
    _hasBits0 &= ~268435456;
  }

  /// <summary>Field number for the "forwarding_lead_ms" field.</summary>
  public const int ForwardingLeadMsFieldNumber = 46;
  private readonly static long ForwardingLeadMsDefaultValue = 0L;

  private long forwardingLeadMs_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long ForwardingLeadMs {
    // Bit value 536870912 (1 << 29) guards this field.
    get { if ((_hasBits0 & 536870912) != 0) { return forwardingLeadMs_; } else { return ForwardingLeadMsDefaultValue; } }
    set {
      _hasBits0 |= 536870912;
      forwardingLeadMs_ = value;
    }
  }
  /// <summary>Gets whether the "forwarding_lead_ms" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasForwardingLeadMs {
    get { return (_hasBits0 & 536870912) != 0; }
  }
  /// <summary>Clears the value of the "forwarding_lead_ms" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearForwardingLeadMs() {
    _hasBits0 &= ~536870912;
  }

  /// <summary>Field number for the "playout_delay_auto" field.</summary>
  public const int PlayoutDelayAutoFieldNumber = 47;
  private readonly static bool PlayoutDelayAutoDefaultValue = false;

  private bool playoutDelayAuto_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool PlayoutDelayAuto {
    // Bit value 1073741824 (1 << 30), the highest positive bit of a 32-bit int.
    get { if ((_hasBits0 & 1073741824) != 0) { return playoutDelayAuto_; } else { return PlayoutDelayAutoDefaultValue; } }
    set {
      _hasBits0 |= 1073741824;
      playoutDelayAuto_ = value;
    }
  }
  /// <summary>Gets whether the "playout_delay_auto" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasPlayoutDelayAuto {
    get { return (_hasBits0 & 1073741824) != 0; }
  }
  /// <summary>Clears the value of the "playout_delay_auto" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearPlayoutDelayAuto() {
    _hasBits0 &= ~1073741824;
  }

  /// <summary>Field number for the "webrtc_advertised_addresses" field.</summary>
  public const int WebrtcAdvertisedAddressesFieldNumber = 48;
  private readonly static string WebrtcAdvertisedAddressesDefaultValue = "";

  /// <summary>
  /// Backing field for field 48. It holds one string, and any splitting into separate addresses
  /// happens outside this class.
  /// </summary>
  private string webrtcAdvertisedAddresses_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string WebrtcAdvertisedAddresses {
    get { return webrtcAdvertisedAddresses_ ?? WebrtcAdvertisedAddressesDefaultValue; }
    set {
      webrtcAdvertisedAddresses_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the webrtc_advertised_addresses field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasWebrtcAdvertisedAddresses {
    get { return webrtcAdvertisedAddresses_ != null; }
  }
  /// <summary>Clears the value of the webrtc_advertised_addresses field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearWebrtcAdvertisedAddresses() {
    webrtcAdvertisedAddresses_ = null;
  }

  /// <summary>Field number for the "webrtc_advertise_local_addresses" field.</summary>
  public const int WebrtcAdvertiseLocalAddressesFieldNumber = 49;
  private readonly static bool WebrtcAdvertiseLocalAddressesDefaultValue = false;

  private bool webrtcAdvertiseLocalAddresses_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool WebrtcAdvertiseLocalAddresses {
    // The last flag in _hasBits0 is bit 31, whose int value is -2147483648 (int.MinValue). Setting
    // it makes _hasBits0 negative, but the != 0 test still detects it correctly.
    get { if ((_hasBits0 & -2147483648) != 0) { return webrtcAdvertiseLocalAddresses_; } else { return WebrtcAdvertiseLocalAddressesDefaultValue; } }
    set {
      _hasBits0 |= -2147483648;
      webrtcAdvertiseLocalAddresses_ = value;
    }
  }
  /// <summary>Gets whether the "webrtc_advertise_local_addresses" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasWebrtcAdvertiseLocalAddresses {
    get { return (_hasBits0 & -2147483648) != 0; }
  }
  /// <summary>Clears the value of the "webrtc_advertise_local_addresses" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearWebrtcAdvertiseLocalAddresses() {
    // ~-2147483648 equals 2147483647, which has bits 0 to 30 set, so the AND clears only the sign
    // bit and keeps the other 31 flags.
    _hasBits0 &= ~-2147483648;
  }

  /// <summary>Field number for the "webrtc_stun_servers" field.</summary>
  public const int WebrtcStunServersFieldNumber = 50;
  private readonly static string WebrtcStunServersDefaultValue = "";

  /// <summary>
  /// Backing field for field 50. It is a single string rather than a repeated field.
  /// </summary>
  private string webrtcStunServers_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string WebrtcStunServers {
    get { return webrtcStunServers_ ?? WebrtcStunServersDefaultValue; }
    set {
      webrtcStunServers_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the webrtc_stun_servers field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasWebrtcStunServers {
    get { return webrtcStunServers_ != null; }
  }
  /// <summary>Clears the value of the webrtc_stun_servers field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearWebrtcStunServers() {
    webrtcStunServers_ = null;
  }

  /// <summary>Field number for the "turn_tls_port" field.</summary>
  public const int TurnTlsPortFieldNumber = 51;
  private readonly static long TurnTlsPortDefaultValue = 0L;

  private long turnTlsPort_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long TurnTlsPort {
    // First field in _hasBits1, at bit value 1, because all 32 bits of _hasBits0 are taken.
    get { if ((_hasBits1 & 1) != 0) { return turnTlsPort_; } else { return TurnTlsPortDefaultValue; } }
    set {
      _hasBits1 |= 1;
      turnTlsPort_ = value;
    }
  }
  /// <summary>Gets whether the "turn_tls_port" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasTurnTlsPort {
    get { return (_hasBits1 & 1) != 0; }
  }
  /// <summary>Clears the value of the "turn_tls_port" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearTurnTlsPort() {
    // Only _hasBits1 changes here; _hasBits0 is never touched by the fields tracked in the second
    // word.
    _hasBits1 &= ~1;
  }

  /// <summary>Field number for the "turn_auth_secret" field.</summary>
  public const int TurnAuthSecretFieldNumber = 52;
  private readonly static string TurnAuthSecretDefaultValue = "";

  /// <summary>
  /// Backing field for field 52. Null means unset.
  /// </summary>
  private string turnAuthSecret_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string TurnAuthSecret {
    get { return turnAuthSecret_ ?? TurnAuthSecretDefaultValue; }
    set {
      turnAuthSecret_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the turn_auth_secret field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasTurnAuthSecret {
    get { return turnAuthSecret_ != null; }
  }
  /// <summary>Clears the value of the turn_auth_secret field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearTurnAuthSecret() {
    turnAuthSecret_ = null;
  }

  /// <summary>Field number for the "persist_configuration" field.</summary>
  public const int PersistConfigurationFieldNumber = 53;
  private readonly static bool PersistConfigurationDefaultValue = false;

  private bool persistConfiguration_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool PersistConfiguration {
    // Bit value 2 in _hasBits1 guards this field.
    get { if ((_hasBits1 & 2) != 0) { return persistConfiguration_; } else { return PersistConfigurationDefaultValue; } }
    set {
      _hasBits1 |= 2;
      persistConfiguration_ = value;
    }
  }
  /// <summary>Gets whether the "persist_configuration" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasPersistConfiguration {
    get { return (_hasBits1 & 2) != 0; }
  }
  /// <summary>Clears the value of the "persist_configuration" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearPersistConfiguration() {
    _hasBits1 &= ~2;
  }

  /// <summary>Field number for the "web_port" field.</summary>
  public const int WebPortFieldNumber = 54;
  private readonly static long WebPortDefaultValue = 0L;

  private long webPort_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long WebPort {
    // Bit value 4 in _hasBits1 guards this field.
    get { if ((_hasBits1 & 4) != 0) { return webPort_; } else { return WebPortDefaultValue; } }
    set {
      _hasBits1 |= 4;
      webPort_ = value;
    }
  }
  /// <summary>Gets whether the "web_port" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasWebPort {
    get { return (_hasBits1 & 4) != 0; }
  }
  /// <summary>Clears the value of the "web_port" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearWebPort() {
    _hasBits1 &= ~4;
  }

  /// <summary>Field number for the "sip_port" field.</summary>
  public const int SipPortFieldNumber = 55;
  private readonly static long SipPortDefaultValue = 0L;

  private long sipPort_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long SipPort {
    // Bit value 8 in _hasBits1 guards this field.
    get { if ((_hasBits1 & 8) != 0) { return sipPort_; } else { return SipPortDefaultValue; } }
    set {
      _hasBits1 |= 8;
      sipPort_ = value;
    }
  }
  /// <summary>Gets whether the "sip_port" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasSipPort {
    get { return (_hasBits1 & 8) != 0; }
  }
  /// <summary>Clears the value of the "sip_port" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearSipPort() {
    _hasBits1 &= ~8;
  }

  /// <summary>Field number for the "webrtc_advertise_connected_address" field.</summary>
  public const int WebrtcAdvertiseConnectedAddressFieldNumber = 56;
  private readonly static bool WebrtcAdvertiseConnectedAddressDefaultValue = false;

  private bool webrtcAdvertiseConnectedAddress_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool WebrtcAdvertiseConnectedAddress {
    // Bit value 16 in _hasBits1 guards this field.
    get { if ((_hasBits1 & 16) != 0) { return webrtcAdvertiseConnectedAddress_; } else { return WebrtcAdvertiseConnectedAddressDefaultValue; } }
    set {
      _hasBits1 |= 16;
      webrtcAdvertiseConnectedAddress_ = value;
    }
  }
  /// <summary>Gets whether the "webrtc_advertise_connected_address" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasWebrtcAdvertiseConnectedAddress {
    get { return (_hasBits1 & 16) != 0; }
  }
  /// <summary>Clears the value of the "webrtc_advertise_connected_address" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearWebrtcAdvertiseConnectedAddress() {
    _hasBits1 &= ~16;
  }

  /// <summary>Field number for the "scheduler_port_range_start" field.</summary>
  public const int SchedulerPortRangeStartFieldNumber = 57;
  private readonly static long SchedulerPortRangeStartDefaultValue = 0L;

  private long schedulerPortRangeStart_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long SchedulerPortRangeStart {
    // Bit value 32 in _hasBits1. Start and end are stored independently, and this class imposes no
    // ordering between them.
    get { if ((_hasBits1 & 32) != 0) { return schedulerPortRangeStart_; } else { return SchedulerPortRangeStartDefaultValue; } }
    set {
      _hasBits1 |= 32;
      schedulerPortRangeStart_ = value;
    }
  }
  /// <summary>Gets whether the "scheduler_port_range_start" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasSchedulerPortRangeStart {
    get { return (_hasBits1 & 32) != 0; }
  }
  /// <summary>Clears the value of the "scheduler_port_range_start" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearSchedulerPortRangeStart() {
    _hasBits1 &= ~32;
  }

  /// <summary>Field number for the "scheduler_port_range_end" field.</summary>
  public const int SchedulerPortRangeEndFieldNumber = 58;
  private readonly static long SchedulerPortRangeEndDefaultValue = 0L;

  private long schedulerPortRangeEnd_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long SchedulerPortRangeEnd {
    // Bit value 64 in _hasBits1 guards this field.
    get { if ((_hasBits1 & 64) != 0) { return schedulerPortRangeEnd_; } else { return SchedulerPortRangeEndDefaultValue; } }
    set {
      _hasBits1 |= 64;
      schedulerPortRangeEnd_ = value;
    }
  }
  /// <summary>Gets whether the "scheduler_port_range_end" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasSchedulerPortRangeEnd {
    get { return (_hasBits1 & 64) != 0; }
  }
  /// <summary>Clears the value of the "scheduler_port_range_end" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearSchedulerPortRangeEnd() {
    _hasBits1 &= ~64;
  }

  /// <summary>Field number for the "early_window_ms" field.</summary>
  public const int EarlyWindowMsFieldNumber = 59;
  private readonly static long EarlyWindowMsDefaultValue = 0L;

  private long earlyWindowMs_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long EarlyWindowMs {
    // Bit value 128 in _hasBits1, the last presence flag in use. With all eight second-word fields
    // set, _hasBits1 equals 255.
    get { if ((_hasBits1 & 128) != 0) { return earlyWindowMs_; } else { return EarlyWindowMsDefaultValue; } }
    set {
      _hasBits1 |= 128;
      earlyWindowMs_ = value;
    }
  }
  /// <summary>Gets whether the "early_window_ms" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasEarlyWindowMs {
    get { return (_hasBits1 & 128) != 0; }
  }
  /// <summary>Clears the value of the "early_window_ms" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearEarlyWindowMs() {
    _hasBits1 &= ~128;
  }

  /// <summary>
  /// Object overload: the as cast turns any argument that is not a SystemSettings, including null,
  /// into null, which the typed overload then rejects.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as SystemSettings);
  }

  /// <summary>
  /// Compares field by field through the public getters, so an unset field compares as its default.
  /// An unset MulticastTtl equals one explicitly set to 0, and an unset string equals one set to an
  /// empty string; the presence bits themselves are not compared.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(SystemSettings other) {
    // The null check comes first so that the field comparisons below never dereference a null
    // other.
    if (ReferenceEquals(other, null)) {
      return false;
    }
    // Same-instance shortcut that skips all 59 field comparisons.
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // String != is an ordinal value comparison in C#, not a reference comparison.
    if (PtpInterfaceAddress != other.PtpInterfaceAddress) return false;
    if (AudioInterfaceAddress != other.AudioInterfaceAddress) return false;
    if (MulticastTtl != other.MulticastTtl) return false;
    if (Domain != other.Domain) return false;
    if (SyncInterval != other.SyncInterval) return false;
    if (IgnoreMasterClock != other.IgnoreMasterClock) return false;
    // Obsolete fields still take part in equality, so two settings that differ only in rpc_port
    // are unequal.
    if (RpcPort != other.RpcPort) return false;
    if (LogFile != other.LogFile) return false;
    if (LogLevel != other.LogLevel) return false;
    if (AudioProvider != other.AudioProvider) return false;
    if (AudioDriftPackets != other.AudioDriftPackets) return false;
    if (InboundJitterMs != other.InboundJitterMs) return false;
    if (OutboundJitterMs != other.OutboundJitterMs) return false;
    if (SdpAddress != other.SdpAddress) return false;
    if (SdpPort != other.SdpPort) return false;
    // Doubles go through the bitwise comparer: NaN equals NaN when the bit patterns match, while
    // 0.0 and -0.0 are unequal because their sign bits differ.
    if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(PtpThrottler, other.PtpThrottler)) return false;
    if (ListenForSdp != other.ListenForSdp) return false;
    if (MdnsEnabled != other.MdnsEnabled) return false;
    if (MdnsTtl != other.MdnsTtl) return false;
    if (MdnsServiceName != other.MdnsServiceName) return false;
    if (MdnsHostName != other.MdnsHostName) return false;
    if (CertificateFile != other.CertificateFile) return false;
    if (PrivateKeyFile != other.PrivateKeyFile) return false;
    if (CaCertFile != other.CaCertFile) return false;
    if (TurnServerAddress != other.TurnServerAddress) return false;
    if (TurnServerPort != other.TurnServerPort) return false;
    if (TurnUsername != other.TurnUsername) return false;
    if (TurnPassword != other.TurnPassword) return false;
    if (TurnAllocationLifetimeSec != other.TurnAllocationLifetimeSec) return false;
    if (WsPort != other.WsPort) return false;
    if (HttpPort != other.HttpPort) return false;
    if (WebrtcUdpPort != other.WebrtcUdpPort) return false;
    if (RaftPort != other.RaftPort) return false;
    if (NmosEnabled != other.NmosEnabled) return false;
    if (NmosPort != other.NmosPort) return false;
    if (NmosEventsPort != other.NmosEventsPort) return false;
    if (NmosUseTls != other.NmosUseTls) return false;
    if (NmosAuthRequired != other.NmosAuthRequired) return false;
    if (NmosAuthSecret != other.NmosAuthSecret) return false;
    if (NmosNodeId != other.NmosNodeId) return false;
    if (NmosDeviceId != other.NmosDeviceId) return false;
    if (NmosControllerEnabled != other.NmosControllerEnabled) return false;
    if (NmosControllerFacadePort != other.NmosControllerFacadePort) return false;
    if (PlayoutDelayMs != other.PlayoutDelayMs) return false;
    if (ResyncThresholdMs != other.ResyncThresholdMs) return false;
    if (ForwardingLeadMs != other.ForwardingLeadMs) return false;
    if (PlayoutDelayAuto != other.PlayoutDelayAuto) return false;
    if (WebrtcAdvertisedAddresses != other.WebrtcAdvertisedAddresses) return false;
    if (WebrtcAdvertiseLocalAddresses != other.WebrtcAdvertiseLocalAddresses) return false;
    if (WebrtcStunServers != other.WebrtcStunServers) return false;
    if (TurnTlsPort != other.TurnTlsPort) return false;
    if (TurnAuthSecret != other.TurnAuthSecret) return false;
    if (PersistConfiguration != other.PersistConfiguration) return false;
    if (WebPort != other.WebPort) return false;
    if (SipPort != other.SipPort) return false;
    if (WebrtcAdvertiseConnectedAddress != other.WebrtcAdvertiseConnectedAddress) return false;
    if (SchedulerPortRangeStart != other.SchedulerPortRangeStart) return false;
    if (SchedulerPortRangeEnd != other.SchedulerPortRangeEnd) return false;
    if (EarlyWindowMs != other.EarlyWindowMs) return false;
    // Static object.Equals covers the null cases: two null sets match, one null and one non-null
    // do not, and otherwise UnknownFieldSet's own Equals decides.
    return Equals(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Starts at 1 and XORs in the hash of each field whose presence flag is set, so unset fields add
  /// nothing. XOR is order-independent, so the result does not depend on which field is folded in
  /// first.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Example: with only Domain present and set to 7, the result is 1 ^ 7L.GetHashCode(). A small
    // non-negative long hashes to itself, so the result is 1 ^ 7 = 6.
    int hash = 1;
    if (HasPtpInterfaceAddress) hash ^= PtpInterfaceAddress.GetHashCode();
    if (HasAudioInterfaceAddress) hash ^= AudioInterfaceAddress.GetHashCode();
    if (HasMulticastTtl) hash ^= MulticastTtl.GetHashCode();
    if (HasDomain) hash ^= Domain.GetHashCode();
    if (HasSyncInterval) hash ^= SyncInterval.GetHashCode();
    if (HasIgnoreMasterClock) hash ^= IgnoreMasterClock.GetHashCode();
    if (HasRpcPort) hash ^= RpcPort.GetHashCode();
    if (HasLogFile) hash ^= LogFile.GetHashCode();
    if (HasLogLevel) hash ^= LogLevel.GetHashCode();
    if (HasAudioProvider) hash ^= AudioProvider.GetHashCode();
    if (HasAudioDriftPackets) hash ^= AudioDriftPackets.GetHashCode();
    if (HasInboundJitterMs) hash ^= InboundJitterMs.GetHashCode();
    if (HasOutboundJitterMs) hash ^= OutboundJitterMs.GetHashCode();
    if (HasSdpAddress) hash ^= SdpAddress.GetHashCode();
    if (HasSdpPort) hash ^= SdpPort.GetHashCode();
    // Uses the bitwise comparer's hash for the double, matching the bit-level comparison that
    // Equals uses for it.
    if (HasPtpThrottler) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(PtpThrottler);
    if (HasListenForSdp) hash ^= ListenForSdp.GetHashCode();
    if (HasMdnsEnabled) hash ^= MdnsEnabled.GetHashCode();
    if (HasMdnsTtl) hash ^= MdnsTtl.GetHashCode();
    if (HasMdnsServiceName) hash ^= MdnsServiceName.GetHashCode();
    if (HasMdnsHostName) hash ^= MdnsHostName.GetHashCode();
    if (HasCertificateFile) hash ^= CertificateFile.GetHashCode();
    if (HasPrivateKeyFile) hash ^= PrivateKeyFile.GetHashCode();
    if (HasCaCertFile) hash ^= CaCertFile.GetHashCode();
    if (HasTurnServerAddress) hash ^= TurnServerAddress.GetHashCode();
    if (HasTurnServerPort) hash ^= TurnServerPort.GetHashCode();
    if (HasTurnUsername) hash ^= TurnUsername.GetHashCode();
    if (HasTurnPassword) hash ^= TurnPassword.GetHashCode();
    if (HasTurnAllocationLifetimeSec) hash ^= TurnAllocationLifetimeSec.GetHashCode();
    if (HasWsPort) hash ^= WsPort.GetHashCode();
    if (HasHttpPort) hash ^= HttpPort.GetHashCode();
    if (HasWebrtcUdpPort) hash ^= WebrtcUdpPort.GetHashCode();
    if (HasRaftPort) hash ^= RaftPort.GetHashCode();
    if (HasNmosEnabled) hash ^= NmosEnabled.GetHashCode();
    if (HasNmosPort) hash ^= NmosPort.GetHashCode();
    if (HasNmosEventsPort) hash ^= NmosEventsPort.GetHashCode();
    if (HasNmosUseTls) hash ^= NmosUseTls.GetHashCode();
    if (HasNmosAuthRequired) hash ^= NmosAuthRequired.GetHashCode();
    if (HasNmosAuthSecret) hash ^= NmosAuthSecret.GetHashCode();
    if (HasNmosNodeId) hash ^= NmosNodeId.GetHashCode();
    if (HasNmosDeviceId) hash ^= NmosDeviceId.GetHashCode();
    if (HasNmosControllerEnabled) hash ^= NmosControllerEnabled.GetHashCode();
    if (HasNmosControllerFacadePort) hash ^= NmosControllerFacadePort.GetHashCode();
    if (HasPlayoutDelayMs) hash ^= PlayoutDelayMs.GetHashCode();
    if (HasResyncThresholdMs) hash ^= ResyncThresholdMs.GetHashCode();
    if (HasForwardingLeadMs) hash ^= ForwardingLeadMs.GetHashCode();
    if (HasPlayoutDelayAuto) hash ^= PlayoutDelayAuto.GetHashCode();
    if (HasWebrtcAdvertisedAddresses) hash ^= WebrtcAdvertisedAddresses.GetHashCode();
    if (HasWebrtcAdvertiseLocalAddresses) hash ^= WebrtcAdvertiseLocalAddresses.GetHashCode();
    if (HasWebrtcStunServers) hash ^= WebrtcStunServers.GetHashCode();
    if (HasTurnTlsPort) hash ^= TurnTlsPort.GetHashCode();
    if (HasTurnAuthSecret) hash ^= TurnAuthSecret.GetHashCode();
    if (HasPersistConfiguration) hash ^= PersistConfiguration.GetHashCode();
    if (HasWebPort) hash ^= WebPort.GetHashCode();
    if (HasSipPort) hash ^= SipPort.GetHashCode();
    if (HasWebrtcAdvertiseConnectedAddress) hash ^= WebrtcAdvertiseConnectedAddress.GetHashCode();
    if (HasSchedulerPortRangeStart) hash ^= SchedulerPortRangeStart.GetHashCode();
    if (HasSchedulerPortRangeEnd) hash ^= SchedulerPortRangeEnd.GetHashCode();
    if (HasEarlyWindowMs) hash ^= EarlyWindowMs.GetHashCode();
    // Unknown fields only count once at least one unrecognized tag has been read or merged in.
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  /// <summary>
  /// Renders the message as JSON text through the library's diagnostic formatter. The
  /// DebuggerDisplay attribute on the class shows this same text.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  /// <summary>
  /// Public entry point for stream output. WriteRawMessage routes back into InternalWriteTo below
  /// through the IBufferMessage interface.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }

  /// <summary>
  /// Emits each present field in ascending field-number order as a tag followed by its value, then
  /// appends any preserved unknown fields. A field whose Has flag is false is skipped, so an unset
  /// field costs no bytes, while an explicitly set 0 or false is still written.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (HasPtpInterfaceAddress) {
      // Tag 10 = (1 << 3) | 2, wire type 2 being length-delimited. WriteString then writes the
      // UTF-8 byte count followed by the bytes.
      output.WriteRawTag(10);
      output.WriteString(PtpInterfaceAddress);
    }
    if (HasAudioInterfaceAddress) {
      output.WriteRawTag(18);
      output.WriteString(AudioInterfaceAddress);
    }
    if (HasMulticastTtl) {
      // Tag 24 = (3 << 3) | 0. int64 is not zigzag-encoded, so a negative value takes ten bytes as
      // a varint.
      output.WriteRawTag(24);
      output.WriteInt64(MulticastTtl);
    }
    if (HasDomain) {
      output.WriteRawTag(32);
      output.WriteInt64(Domain);
    }
    if (HasSyncInterval) {
      output.WriteRawTag(40);
      output.WriteInt64(SyncInterval);
    }
    if (HasIgnoreMasterClock) {
      // Tag 48 = (6 << 3) | 0. A bool is a single varint byte, 0 or 1.
      output.WriteRawTag(48);
      output.WriteBool(IgnoreMasterClock);
    }
    if (HasRpcPort) {
      // Obsolete fields are still written when present, so they round-trip through a parse and a
      // write.
      output.WriteRawTag(56);
      output.WriteInt64(RpcPort);
    }
    if (HasLogFile) {
      output.WriteRawTag(66);
      output.WriteString(LogFile);
    }
    if (HasLogLevel) {
      // Tag 72 = (9 << 3) | 0. WriteInt32 sign-extends negative values, so a negative LogLevel
      // also takes ten bytes.
      output.WriteRawTag(72);
      output.WriteInt32(LogLevel);
    }
    if (HasAudioProvider) {
      output.WriteRawTag(82);
      output.WriteString(AudioProvider);
    }
    if (HasAudioDriftPackets) {
      output.WriteRawTag(88);
      output.WriteInt64(AudioDriftPackets);
    }
    if (HasInboundJitterMs) {
      output.WriteRawTag(96);
      output.WriteInt64(InboundJitterMs);
    }
    if (HasOutboundJitterMs) {
      output.WriteRawTag(104);
      output.WriteInt64(OutboundJitterMs);
    }
    if (HasSdpAddress) {
      output.WriteRawTag(114);
      output.WriteString(SdpAddress);
    }
    if (HasSdpPort) {
      // Tag 120 = (15 << 3) | 0 is the last one that fits in a single byte; from field 16 on,
      // every tag needs two varint bytes.
      output.WriteRawTag(120);
      output.WriteInt64(SdpPort);
    }
    if (HasPtpThrottler) {
      // Field 16 with wire type 1 (fixed 64-bit) gives (16 << 3) | 1 = 129. As a varint that is
      // first (129 & 127) | 128 = 129, then 129 >> 7 = 1. WriteDouble then writes eight
      // little-endian bytes.
      output.WriteRawTag(129, 1);
      output.WriteDouble(PtpThrottler);
    }
    if (HasListenForSdp) {
      // (17 << 3) | 0 = 136 is encoded as (136 & 127) | 128 = 136, followed by 136 >> 7 = 1.
      output.WriteRawTag(136, 1);
      output.WriteBool(ListenForSdp);
    }
    if (HasMdnsEnabled) {
      output.WriteRawTag(144, 1);
      output.WriteBool(MdnsEnabled);
    }
    if (HasMdnsTtl) {
      output.WriteRawTag(152, 1);
      output.WriteInt64(MdnsTtl);
    }
    if (HasMdnsServiceName) {
      output.WriteRawTag(162, 1);
      output.WriteString(MdnsServiceName);
    }
    if (HasMdnsHostName) {
      output.WriteRawTag(170, 1);
      output.WriteString(MdnsHostName);
    }
    if (HasCertificateFile) {
      output.WriteRawTag(178, 1);
      output.WriteString(CertificateFile);
    }
    if (HasPrivateKeyFile) {
      output.WriteRawTag(186, 1);
      output.WriteString(PrivateKeyFile);
    }
    if (HasCaCertFile) {
      output.WriteRawTag(194, 1);
      output.WriteString(CaCertFile);
    }
    if (HasTurnServerAddress) {
      output.WriteRawTag(202, 1);
      output.WriteString(TurnServerAddress);
    }
    if (HasTurnServerPort) {
      output.WriteRawTag(208, 1);
      output.WriteInt64(TurnServerPort);
    }
    if (HasTurnUsername) {
      output.WriteRawTag(218, 1);
      output.WriteString(TurnUsername);
    }
    if (HasTurnPassword) {
      output.WriteRawTag(226, 1);
      output.WriteString(TurnPassword);
    }
    if (HasTurnAllocationLifetimeSec) {
      output.WriteRawTag(232, 1);
      output.WriteInt64(TurnAllocationLifetimeSec);
    }
    if (HasWsPort) {
      output.WriteRawTag(240, 1);
      output.WriteInt64(WsPort);
    }
    if (HasHttpPort) {
      output.WriteRawTag(248, 1);
      output.WriteInt64(HttpPort);
    }
    if (HasWebrtcUdpPort) {
      // (32 << 3) | 0 = 256 is encoded as (256 & 127) | 128 = 128, followed by 256 >> 7 = 2.
      output.WriteRawTag(128, 2);
      output.WriteInt64(WebrtcUdpPort);
    }
    if (HasRaftPort) {
      output.WriteRawTag(136, 2);
      output.WriteInt64(RaftPort);
    }
    if (HasNmosEnabled) {
      output.WriteRawTag(144, 2);
      output.WriteBool(NmosEnabled);
    }
    if (HasNmosPort) {
      output.WriteRawTag(152, 2);
      output.WriteInt64(NmosPort);
    }
    if (HasNmosEventsPort) {
      output.WriteRawTag(160, 2);
      output.WriteInt64(NmosEventsPort);
    }
    if (HasNmosUseTls) {
      output.WriteRawTag(168, 2);
      output.WriteBool(NmosUseTls);
    }
    if (HasNmosAuthRequired) {
      output.WriteRawTag(176, 2);
      output.WriteBool(NmosAuthRequired);
    }
    if (HasNmosAuthSecret) {
      output.WriteRawTag(186, 2);
      output.WriteString(NmosAuthSecret);
    }
    if (HasNmosNodeId) {
      output.WriteRawTag(194, 2);
      output.WriteString(NmosNodeId);
    }
    if (HasNmosDeviceId) {
      output.WriteRawTag(202, 2);
      output.WriteString(NmosDeviceId);
    }
    if (HasNmosControllerEnabled) {
      output.WriteRawTag(208, 2);
      output.WriteBool(NmosControllerEnabled);
    }
    if (HasNmosControllerFacadePort) {
      output.WriteRawTag(216, 2);
      output.WriteInt64(NmosControllerFacadePort);
    }
    if (HasPlayoutDelayMs) {
      output.WriteRawTag(224, 2);
      output.WriteInt64(PlayoutDelayMs);
    }
    if (HasResyncThresholdMs) {
      output.WriteRawTag(232, 2);
      output.WriteInt64(ResyncThresholdMs);
    }
    if (HasForwardingLeadMs) {
      output.WriteRawTag(240, 2);
      output.WriteInt64(ForwardingLeadMs);
    }
    if (HasPlayoutDelayAuto) {
      output.WriteRawTag(248, 2);
      output.WriteBool(PlayoutDelayAuto);
    }
    if (HasWebrtcAdvertisedAddresses) {
      // (48 << 3) | 2 = 386 is encoded as (386 & 127) | 128 = 130, followed by 386 >> 7 = 3.
      output.WriteRawTag(130, 3);
      output.WriteString(WebrtcAdvertisedAddresses);
    }
    if (HasWebrtcAdvertiseLocalAddresses) {
      output.WriteRawTag(136, 3);
      output.WriteBool(WebrtcAdvertiseLocalAddresses);
    }
    if (HasWebrtcStunServers) {
      output.WriteRawTag(146, 3);
      output.WriteString(WebrtcStunServers);
    }
    if (HasTurnTlsPort) {
      // TurnTlsPort's presence comes from _hasBits1, but the output order still follows the field
      // number, 51, not the presence word.
      output.WriteRawTag(152, 3);
      output.WriteInt64(TurnTlsPort);
    }
    if (HasTurnAuthSecret) {
      output.WriteRawTag(162, 3);
      output.WriteString(TurnAuthSecret);
    }
    if (HasPersistConfiguration) {
      output.WriteRawTag(168, 3);
      output.WriteBool(PersistConfiguration);
    }
    if (HasWebPort) {
      output.WriteRawTag(176, 3);
      output.WriteInt64(WebPort);
    }
    if (HasSipPort) {
      output.WriteRawTag(184, 3);
      output.WriteInt64(SipPort);
    }
    if (HasWebrtcAdvertiseConnectedAddress) {
      output.WriteRawTag(192, 3);
      output.WriteBool(WebrtcAdvertiseConnectedAddress);
    }
    if (HasSchedulerPortRangeStart) {
      output.WriteRawTag(200, 3);
      output.WriteInt64(SchedulerPortRangeStart);
    }
    if (HasSchedulerPortRangeEnd) {
      output.WriteRawTag(208, 3);
      output.WriteInt64(SchedulerPortRangeEnd);
    }
    if (HasEarlyWindowMs) {
      // (59 << 3) | 0 = 472 is encoded as (472 & 127) | 128 = 216, followed by 472 >> 7 = 3. This
      // is the highest known field.
      output.WriteRawTag(216, 3);
      output.WriteInt64(EarlyWindowMs);
    }
    // Unknown fields are written last, after every known field. A parsed and re-serialized message
    // keeps the tags it did not understand, though their position relative to known fields may
    // change.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  /// <summary>
  /// For each present field, adds the tag length plus the encoded value length, matching
  /// InternalWriteTo branch for branch. Any field added to one method needs the same condition and
  /// encoding in the other, or length prefixes computed from this size will not match the bytes
  /// written.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (HasPtpInterfaceAddress) {
      // One byte for tag 10 plus ComputeStringSize, which counts the length prefix and the UTF-8
      // bytes. A 9-character ASCII string costs 1 + (1 + 9) = 11 bytes.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(PtpInterfaceAddress);
    }
    if (HasAudioInterfaceAddress) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(AudioInterfaceAddress);
    }
    if (HasMulticastTtl) {
      // For MulticastTtl = 300, the varint takes two bytes because 300 needs nine bits at seven
      // bits per byte, giving 1 + 2 = 3 bytes.
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(MulticastTtl);
    }
    if (HasDomain) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(Domain);
    }
    if (HasSyncInterval) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(SyncInterval);
    }
    if (HasIgnoreMasterClock) {
      // A bool has a fixed size: one tag byte plus one value byte.
      size += 1 + 1;
    }
    if (HasRpcPort) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(RpcPort);
    }
    if (HasLogFile) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(LogFile);
    }
    if (HasLogLevel) {
      // ComputeInt32Size gives 10 for negative values, matching the sign-extended encoding that
      // WriteInt32 emits.
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(LogLevel);
    }
    if (HasAudioProvider) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(AudioProvider);
    }
    if (HasAudioDriftPackets) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(AudioDriftPackets);
    }
    if (HasInboundJitterMs) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(InboundJitterMs);
    }
    if (HasOutboundJitterMs) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(OutboundJitterMs);
    }
    if (HasSdpAddress) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(SdpAddress);
    }
    if (HasSdpPort) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(SdpPort);
    }
    if (HasPtpThrottler) {
      // Two tag bytes (129, 1) plus eight bytes for the fixed 64-bit double, whatever its value.
      size += 2 + 8;
    }
    if (HasListenForSdp) {
      // A two-byte tag plus a one-byte bool: 3 bytes whenever the field is present, whether true
      // or false.
      size += 2 + 1;
    }
    if (HasMdnsEnabled) {
      size += 2 + 1;
    }
    if (HasMdnsTtl) {
      // From field 16 on the tag costs 2 bytes. The largest tag here, (59 << 3) | 2 = 474, is
      // below 16384, so two bytes always suffice.
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(MdnsTtl);
    }
    if (HasMdnsServiceName) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(MdnsServiceName);
    }
    if (HasMdnsHostName) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(MdnsHostName);
    }
    if (HasCertificateFile) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(CertificateFile);
    }
    if (HasPrivateKeyFile) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(PrivateKeyFile);
    }
    if (HasCaCertFile) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(CaCertFile);
    }
    if (HasTurnServerAddress) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(TurnServerAddress);
    }
    if (HasTurnServerPort) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(TurnServerPort);
    }
    if (HasTurnUsername) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(TurnUsername);
    }
    if (HasTurnPassword) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(TurnPassword);
    }
    if (HasTurnAllocationLifetimeSec) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(TurnAllocationLifetimeSec);
    }
    if (HasWsPort) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(WsPort);
    }
    if (HasHttpPort) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(HttpPort);
    }
    if (HasWebrtcUdpPort) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(WebrtcUdpPort);
    }
    if (HasRaftPort) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(RaftPort);
    }
    if (HasNmosEnabled) {
      size += 2 + 1;
    }
    if (HasNmosPort) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(NmosPort);
    }
    if (HasNmosEventsPort) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(NmosEventsPort);
    }
    if (HasNmosUseTls) {
      size += 2 + 1;
    }
    if (HasNmosAuthRequired) {
      size += 2 + 1;
    }
    if (HasNmosAuthSecret) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(NmosAuthSecret);
    }
    if (HasNmosNodeId) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(NmosNodeId);
    }
    if (HasNmosDeviceId) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(NmosDeviceId);
    }
    if (HasNmosControllerEnabled) {
      size += 2 + 1;
    }
    if (HasNmosControllerFacadePort) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(NmosControllerFacadePort);
    }
    if (HasPlayoutDelayMs) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(PlayoutDelayMs);
    }
    if (HasResyncThresholdMs) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(ResyncThresholdMs);
    }
    if (HasForwardingLeadMs) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(ForwardingLeadMs);
    }
    if (HasPlayoutDelayAuto) {
      size += 2 + 1;
    }
    if (HasWebrtcAdvertisedAddresses) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(WebrtcAdvertisedAddresses);
    }
    if (HasWebrtcAdvertiseLocalAddresses) {
      size += 2 + 1;
    }
    if (HasWebrtcStunServers) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(WebrtcStunServers);
    }
    if (HasTurnTlsPort) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(TurnTlsPort);
    }
    if (HasTurnAuthSecret) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(TurnAuthSecret);
    }
    if (HasPersistConfiguration) {
      size += 2 + 1;
    }
    if (HasWebPort) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(WebPort);
    }
    if (HasSipPort) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(SipPort);
    }
    if (HasWebrtcAdvertiseConnectedAddress) {
      size += 2 + 1;
    }
    if (HasSchedulerPortRangeStart) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(SchedulerPortRangeStart);
    }
    if (HasSchedulerPortRangeEnd) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(SchedulerPortRangeEnd);
    }
    if (HasEarlyWindowMs) {
      size += 2 + pb::CodedOutputStream.ComputeInt64Size(EarlyWindowMs);
    }
    if (_unknownFields != null) {
      // Unknown fields report their own encoded size, tags included.
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  /// <summary>
  /// Overlays another message onto this one. Each field present in other replaces this message's
  /// value and marks it present here, while fields that other leaves unset keep their current
  /// value. Example: merging an other holding only Domain = 9 into a message with Domain = 4 and
  /// SdpPort = 5 leaves Domain = 9 and SdpPort = 5.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(SystemSettings other) {
    // A null source is a no-op rather than an error.
    if (other == null) {
      return;
    }
    if (other.HasPtpInterfaceAddress) {
      // Assigning through the property rather than the backing field is what marks the field
      // present here: a non-null string, or a set bit for the other types.
      PtpInterfaceAddress = other.PtpInterfaceAddress;
    }
    if (other.HasAudioInterfaceAddress) {
      AudioInterfaceAddress = other.AudioInterfaceAddress;
    }
    if (other.HasMulticastTtl) {
      MulticastTtl = other.MulticastTtl;
    }
    if (other.HasDomain) {
      Domain = other.Domain;
    }
    if (other.HasSyncInterval) {
      SyncInterval = other.SyncInterval;
    }
    if (other.HasIgnoreMasterClock) {
      IgnoreMasterClock = other.IgnoreMasterClock;
    }
    if (other.HasRpcPort) {
      // Obsolete fields merge like any other field.
      RpcPort = other.RpcPort;
    }
    if (other.HasLogFile) {
      LogFile = other.LogFile;
    }
    if (other.HasLogLevel) {
      LogLevel = other.LogLevel;
    }
    if (other.HasAudioProvider) {
      AudioProvider = other.AudioProvider;
    }
    if (other.HasAudioDriftPackets) {
      AudioDriftPackets = other.AudioDriftPackets;
    }
    if (other.HasInboundJitterMs) {
      InboundJitterMs = other.InboundJitterMs;
    }
    if (other.HasOutboundJitterMs) {
      OutboundJitterMs = other.OutboundJitterMs;
    }
    if (other.HasSdpAddress) {
      SdpAddress = other.SdpAddress;
    }
    if (other.HasSdpPort) {
      SdpPort = other.SdpPort;
    }
    if (other.HasPtpThrottler) {
      // The double is copied unchanged, including NaN or negative zero.
      PtpThrottler = other.PtpThrottler;
    }
    if (other.HasListenForSdp) {
      ListenForSdp = other.ListenForSdp;
    }
    if (other.HasMdnsEnabled) {
      MdnsEnabled = other.MdnsEnabled;
    }
    if (other.HasMdnsTtl) {
      MdnsTtl = other.MdnsTtl;
    }
    if (other.HasMdnsServiceName) {
      MdnsServiceName = other.MdnsServiceName;
    }
    if (other.HasMdnsHostName) {
      MdnsHostName = other.MdnsHostName;
    }
    if (other.HasCertificateFile) {
      CertificateFile = other.CertificateFile;
    }
    if (other.HasPrivateKeyFile) {
      PrivateKeyFile = other.PrivateKeyFile;
    }
    if (other.HasCaCertFile) {
      CaCertFile = other.CaCertFile;
    }
    if (other.HasTurnServerAddress) {
      TurnServerAddress = other.TurnServerAddress;
    }
    if (other.HasTurnServerPort) {
      TurnServerPort = other.TurnServerPort;
    }
    if (other.HasTurnUsername) {
      TurnUsername = other.TurnUsername;
    }
    if (other.HasTurnPassword) {
      TurnPassword = other.TurnPassword;
    }
    if (other.HasTurnAllocationLifetimeSec) {
      TurnAllocationLifetimeSec = other.TurnAllocationLifetimeSec;
    }
    if (other.HasWsPort) {
      WsPort = other.WsPort;
    }
    if (other.HasHttpPort) {
      HttpPort = other.HttpPort;
    }
    if (other.HasWebrtcUdpPort) {
      WebrtcUdpPort = other.WebrtcUdpPort;
    }
    if (other.HasRaftPort) {
      RaftPort = other.RaftPort;
    }
    if (other.HasNmosEnabled) {
      NmosEnabled = other.NmosEnabled;
    }
    if (other.HasNmosPort) {
      NmosPort = other.NmosPort;
    }
    if (other.HasNmosEventsPort) {
      NmosEventsPort = other.NmosEventsPort;
    }
    if (other.HasNmosUseTls) {
      NmosUseTls = other.NmosUseTls;
    }
    if (other.HasNmosAuthRequired) {
      NmosAuthRequired = other.NmosAuthRequired;
    }
    if (other.HasNmosAuthSecret) {
      NmosAuthSecret = other.NmosAuthSecret;
    }
    if (other.HasNmosNodeId) {
      NmosNodeId = other.NmosNodeId;
    }
    if (other.HasNmosDeviceId) {
      NmosDeviceId = other.NmosDeviceId;
    }
    if (other.HasNmosControllerEnabled) {
      NmosControllerEnabled = other.NmosControllerEnabled;
    }
    if (other.HasNmosControllerFacadePort) {
      NmosControllerFacadePort = other.NmosControllerFacadePort;
    }
    if (other.HasPlayoutDelayMs) {
      PlayoutDelayMs = other.PlayoutDelayMs;
    }
    if (other.HasResyncThresholdMs) {
      ResyncThresholdMs = other.ResyncThresholdMs;
    }
    if (other.HasForwardingLeadMs) {
      ForwardingLeadMs = other.ForwardingLeadMs;
    }
    if (other.HasPlayoutDelayAuto) {
      PlayoutDelayAuto = other.PlayoutDelayAuto;
    }
    if (other.HasWebrtcAdvertisedAddresses) {
      WebrtcAdvertisedAddresses = other.WebrtcAdvertisedAddresses;
    }
    if (other.HasWebrtcAdvertiseLocalAddresses) {
      WebrtcAdvertiseLocalAddresses = other.WebrtcAdvertiseLocalAddresses;
    }
    if (other.HasWebrtcStunServers) {
      WebrtcStunServers = other.WebrtcStunServers;
    }
    if (other.HasTurnTlsPort) {
      // The setter flags bit value 1 in this message's _hasBits1, which corresponds to the flag
      // tested by other.HasTurnTlsPort.
      TurnTlsPort = other.TurnTlsPort;
    }
    if (other.HasTurnAuthSecret) {
      TurnAuthSecret = other.TurnAuthSecret;
    }
    if (other.HasPersistConfiguration) {
      PersistConfiguration = other.PersistConfiguration;
    }
    if (other.HasWebPort) {
      WebPort = other.WebPort;
    }
    if (other.HasSipPort) {
      SipPort = other.SipPort;
    }
    if (other.HasWebrtcAdvertiseConnectedAddress) {
      WebrtcAdvertiseConnectedAddress = other.WebrtcAdvertiseConnectedAddress;
    }
    if (other.HasSchedulerPortRangeStart) {
      SchedulerPortRangeStart = other.SchedulerPortRangeStart;
    }
    if (other.HasSchedulerPortRangeEnd) {
      SchedulerPortRangeEnd = other.SchedulerPortRangeEnd;
    }
    if (other.HasEarlyWindowMs) {
      EarlyWindowMs = other.EarlyWindowMs;
    }
    // Unknown fields from both sides are combined rather than replaced, so tags unrecognized by
    // either message survive the merge.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Stream entry point. ReadRawMessage hands the parse context to InternalMergeFrom below, so
  /// fields already set on this instance are kept unless the input carries the same field.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }

  /// <summary>
  /// Reads tag after tag until ReadTag returns 0 at the end of the input, dispatching on the full
  /// tag value, which combines field number and wire type. A known field is assigned through its
  /// setter, which marks it present, and when a field number appears more than once the last
  /// occurrence wins.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // 0 is never a valid tag, because field numbers start at 1, so the library returns 0 to signal
    // the end of the data.
    while ((tag = input.ReadTag()) != 0) {
    // (tag & 7) takes the wire type from the low three bits. Returning on type 4 stops at the end
    // of a group and leaves the stream positioned for whatever encloses this message.
    if ((tag & 7) == 4) {
      // Abort on any end group tag.
      return;
    }
    // The switch keys on the whole tag, so a known field number arriving with an unexpected wire
    // type matches no case. For example, field 1 sent as a varint has tag 8 and is stored as an
    // unknown field rather than read as a string.
    switch(tag) {
        default:
          // Unrecognized tags, such as fields this schema does not define, are kept in
          // _unknownFields so that InternalWriteTo writes them back out.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 10: {
          // Tag 10: field 1, length-delimited.
          PtpInterfaceAddress = input.ReadString();
          break;
        }
        case 18: {
          AudioInterfaceAddress = input.ReadString();
          break;
        }
        case 24: {
          MulticastTtl = input.ReadInt64();
          break;
        }
        case 32: {
          Domain = input.ReadInt64();
          break;
        }
        case 40: {
          SyncInterval = input.ReadInt64();
          break;
        }
        case 48: {
          // ReadBool treats any nonzero varint as true.
          IgnoreMasterClock = input.ReadBool();
          break;
        }
        case 56: {
          RpcPort = input.ReadInt64();
          break;
        }
        case 66: {
          LogFile = input.ReadString();
          break;
        }
        case 72: {
          // The only field read with ReadInt32, matching the int backing type.
          LogLevel = input.ReadInt32();
          break;
        }
        case 82: {
          AudioProvider = input.ReadString();
          break;
        }
        case 88: {
          AudioDriftPackets = input.ReadInt64();
          break;
        }
        case 96: {
          InboundJitterMs = input.ReadInt64();
          break;
        }
        case 104: {
          OutboundJitterMs = input.ReadInt64();
          break;
        }
        case 114: {
          SdpAddress = input.ReadString();
          break;
        }
        case 120: {
          SdpPort = input.ReadInt64();
          break;
        }
        case 129: {
          // Case 129 is the decoded tag for field 16 with wire type 1. The switch sees the integer
          // after varint decoding, not the two raw bytes 129 and 1 that InternalWriteTo emits.
          PtpThrottler = input.ReadDouble();
          break;
        }
        case 136: {
          ListenForSdp = input.ReadBool();
          break;
        }
        case 144: {
          MdnsEnabled = input.ReadBool();
          break;
        }
        case 152: {
          MdnsTtl = input.ReadInt64();
          break;
        }
        case 162: {
          MdnsServiceName = input.ReadString();
          break;
        }
        case 170: {
          MdnsHostName = input.ReadString();
          break;
        }
        case 178: {
          CertificateFile = input.ReadString();
          break;
        }
        case 186: {
          PrivateKeyFile = input.ReadString();
          break;
        }
        case 194: {
          CaCertFile = input.ReadString();
          break;
        }
        case 202: {
          TurnServerAddress = input.ReadString();
          break;
        }
        case 208: {
          TurnServerPort = input.ReadInt64();
          break;
        }
        case 218: {
          TurnUsername = input.ReadString();
          break;
        }
        case 226: {
          TurnPassword = input.ReadString();
          break;
        }
        case 232: {
          TurnAllocationLifetimeSec = input.ReadInt64();
          break;
        }
        case 240: {
          WsPort = input.ReadInt64();
          break;
        }
        case 248: {
          HttpPort = input.ReadInt64();
          break;
        }
        case 256: {
          // Case 256 is (32 << 3) | 0, the decoded form of the bytes 128 and 2.
          WebrtcUdpPort = input.ReadInt64();
          break;
        }
        case 264: {
          // Obsolete fields are still parsed, so their values stay available to code that reads
          // them.
          RaftPort = input.ReadInt64();
          break;
        }
        case 272: {
          NmosEnabled = input.ReadBool();
          break;
        }
        case 280: {
          NmosPort = input.ReadInt64();
          break;
        }
        case 288: {
          NmosEventsPort = input.ReadInt64();
          break;
        }
        case 296: {
          NmosUseTls = input.ReadBool();
          break;
        }
        case 304: {
          NmosAuthRequired = input.ReadBool();
          break;
        }
        case 314: {
          NmosAuthSecret = input.ReadString();
          break;
        }
        case 322: {
          NmosNodeId = input.ReadString();
          break;
        }
        case 330: {
          NmosDeviceId = input.ReadString();
          break;
        }
        case 336: {
          NmosControllerEnabled = input.ReadBool();
          break;
        }
        case 344: {
          NmosControllerFacadePort = input.ReadInt64();
          break;
        }
        case 352: {
          PlayoutDelayMs = input.ReadInt64();
          break;
        }
        case 360: {
          ResyncThresholdMs = input.ReadInt64();
          break;
        }
        case 368: {
          ForwardingLeadMs = input.ReadInt64();
          break;
        }
        case 376: {
          PlayoutDelayAuto = input.ReadBool();
          break;
        }
        case 386: {
          // Case 386 is (48 << 3) | 2, field 48 as a length-delimited string.
          WebrtcAdvertisedAddresses = input.ReadString();
          break;
        }
        case 392: {
          WebrtcAdvertiseLocalAddresses = input.ReadBool();
          break;
        }
        case 402: {
          WebrtcStunServers = input.ReadString();
          break;
        }
        case 408: {
          // Assigning TurnTlsPort sets bit value 1 in _hasBits1, the first flag in the second
          // presence word.
          TurnTlsPort = input.ReadInt64();
          break;
        }
        case 418: {
          TurnAuthSecret = input.ReadString();
          break;
        }
        case 424: {
          PersistConfiguration = input.ReadBool();
          break;
        }
        case 432: {
          WebPort = input.ReadInt64();
          break;
        }
        case 440: {
          SipPort = input.ReadInt64();
          break;
        }
        case 448: {
          WebrtcAdvertiseConnectedAddress = input.ReadBool();
          break;
        }
        case 456: {
          SchedulerPortRangeStart = input.ReadInt64();
          break;
        }
        case 464: {
          SchedulerPortRangeEnd = input.ReadInt64();
          break;
        }
        case 472: {
          // Case 472 is (59 << 3) | 0, the highest known tag. Any tag not listed in a case falls
          // to the default branch.
          EarlyWindowMs = input.ReadInt64();
          break;
        }
      }
    }
  }

}

#endregion
