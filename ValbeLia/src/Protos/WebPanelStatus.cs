/*
 * Holds one web panel status snapshot as a protocol buffers message and converts it to and from
 * the protobuf wire format. Each field sits in a backing value behind a property: strings reject
 * null, the certificate is a nested message that may be null, and restart_required is a list of
 * strings. InternalWriteTo and CalculateSize walk the fields in the same order and skip the same
 * default values, so the computed size matches the bytes written. InternalMergeFrom reverses this
 * by dispatching on each wire tag. Equals, GetHashCode, the copy constructor and MergeFrom all
 * cover the same fields plus any unknown fields kept from parsing.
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
public sealed partial class WebPanelStatus : pb::IMessage<WebPanelStatus>
    , pb::IBufferMessage
{
    /// <summary>
    /// Collects fields read from input whose tags InternalMergeFrom does not handle, and stays null
    /// until one arrives. These fields are written back, compared, hashed and cloned with the
    /// message, so data from a wider schema survives a parse and re-serialize round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

  /// <summary><c>int32 user_data</c></summary>
  public const int UserDataFieldNumber = 1;
  /// <summary>
  /// Negative values are sign-extended when encoded, so for example -1 costs a ten-byte varint,
  /// while values from 1 to 127 take one byte.
  /// </summary>
  private int userData_;

  /// <summary><c>.WebPanelState state</c></summary>
  public const int StateFieldNumber = 2;
  /// <summary>
  /// The default is enum value 0, which is never written and never copied by MergeFrom, so a zero
  /// state cannot be told apart from an unset one.
  /// </summary>
  private global::ValbeLia.Protos.WebPanelState state_ = default;

  /// <summary><c>string error</c></summary>
  public const int ErrorFieldNumber = 3;

  /// <summary><c>bool enabled</c></summary>
  public const int EnabledFieldNumber = 4;
  private bool enabled_;

  /// <summary><c>bool tls</c></summary>
  public const int TlsFieldNumber = 5;
  private bool tls_;

  /// <summary><c>string bind_address</c></summary>
  public const int BindAddressFieldNumber = 6;

  /// <summary><c>int64 web_port</c></summary>
  public const int WebPortFieldNumber = 7;
  private long webPort_;

  /// <summary><c>int64 webrtc_udp_port</c></summary>
  public const int WebrtcUdpPortFieldNumber = 8;
  private long webrtcUdpPort_;

  /// <summary><c>int64 started_at_unix_ms</c></summary>
  public const int StartedAtUnixMsFieldNumber = 9;
  private long startedAtUnixMs_;

  /// <summary><c>.WebPanelCertificateStatus certificate</c></summary>
  public const int CertificateFieldNumber = 10;
  /// <summary>
  /// Presence is tracked by null here instead of by a default value, so an empty but non-null
  /// certificate is still written as its tag plus a zero length.
  /// </summary>
  private global::ValbeLia.Protos.WebPanelCertificateStatus? certificate_;

  /// <summary><c>uint32 browser_connections</c></summary>
  public const int BrowserConnectionsFieldNumber = 11;
  /// <summary>
  /// The connection and count fields are unsigned varints: 0 is omitted, values under 128 take one
  /// byte, and 300 takes two.
  /// </summary>
  private uint browserConnections_;

  /// <summary><c>uint32 authenticated_connections</c></summary>
  public const int AuthenticatedConnectionsFieldNumber = 12;
  private uint authenticatedConnections_;

  /// <summary><c>uint32 unlicensed_connections</c></summary>
  public const int UnlicensedConnectionsFieldNumber = 13;
  private uint unlicensedConnections_;

  /// <summary><c>uint32 monitor_connections</c></summary>
  public const int MonitorConnectionsFieldNumber = 14;
  private uint monitorConnections_;

  /// <summary><c>uint32 pending_connections</c></summary>
  public const int PendingConnectionsFieldNumber = 15;
  private uint pendingConnections_;

  /// <summary><c>uint32 sessions</c></summary>
  public const int SessionsFieldNumber = 16;
  private uint sessions_;

  /// <summary><c>uint32 users</c></summary>
  public const int UsersFieldNumber = 17;
  private uint users_;

  /// <summary><c>uint32 roles</c></summary>
  public const int RolesFieldNumber = 18;
  private uint roles_;

  /// <summary><c>repeated string restart_required</c></summary>
  public const int RestartRequiredFieldNumber = 19;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<WebPanelStatus> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Looks up this message's descriptor by its position in the file descriptor held by
    // SystemReflection, so the index has to match where this message sits in that file's message
    // list.
    get { return global::ValbeLia.Protos.SystemReflection.Descriptor.MessageTypes[27]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }
  /// <summary>
  /// Both strings start empty and their setters reject null, so the Length checks in hashing,
  /// writing and merging never meet a null.
  /// </summary>
  private string error_ = "";
  private string bindAddress_ = "";
  /// <summary>
  /// This field is readonly and its property has no setter, so callers change the list in place;
  /// only the copy constructor replaces it with a clone.
  /// </summary>
  private readonly pbc::RepeatedField<string> restartRequired_ = new pbc::RepeatedField<string>();

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public WebPanelStatus() {
  }

  /// <summary>
  /// Makes a deep copy. Scalars and immutable strings are copied directly, while the certificate
  /// and the list are cloned, so later changes to the copy's nested message or list do not reach
  /// the original.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public WebPanelStatus(WebPanelStatus other) : this() {
    userData_ = other.userData_;
    state_ = other.state_;
    error_ = other.error_;
    enabled_ = other.enabled_;
    tls_ = other.tls_;
    bindAddress_ = other.bindAddress_;
    webPort_ = other.webPort_;
    webrtcUdpPort_ = other.webrtcUdpPort_;
    startedAtUnixMs_ = other.startedAtUnixMs_;
    // Null stays null, so an absent certificate remains absent in the copy.
    certificate_ = other.certificate_ != null ? other.certificate_.Clone() : null;
    browserConnections_ = other.browserConnections_;
    authenticatedConnections_ = other.authenticatedConnections_;
    unlicensedConnections_ = other.unlicensedConnections_;
    monitorConnections_ = other.monitorConnections_;
    pendingConnections_ = other.pendingConnections_;
    sessions_ = other.sessions_;
    users_ = other.users_;
    roles_ = other.roles_;
    restartRequired_ = other.restartRequired_.Clone();
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public WebPanelStatus Clone() {
    return new WebPanelStatus(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int UserData {
    get { return userData_; }
    set {
      userData_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::ValbeLia.Protos.WebPanelState State {
    get { return state_; }
    set {
      state_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Error {
    get { return error_; }
    set {
      // A null value throws ArgumentNullException, so assign "" to clear the field. An empty
      // string is also what gets omitted on the wire.
      error_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Enabled {
    get { return enabled_; }
    set {
      enabled_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Tls {
    get { return tls_; }
    set {
      tls_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string BindAddress {
    get { return bindAddress_; }
    set {
      bindAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long WebPort {
    get { return webPort_; }
    set {
      webPort_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long WebrtcUdpPort {
    get { return webrtcUdpPort_; }
    set {
      webrtcUdpPort_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long StartedAtUnixMs {
    get { return startedAtUnixMs_; }
    set {
      startedAtUnixMs_ = value;
    }
  }

  /// <summary>
  /// Assigning null clears the field, so it is left out when writing and treated as absent by
  /// Equals and GetHashCode.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::ValbeLia.Protos.WebPanelCertificateStatus Certificate {
    get { return certificate_; }
    set {
      certificate_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint BrowserConnections {
    get { return browserConnections_; }
    set {
      browserConnections_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint AuthenticatedConnections {
    get { return authenticatedConnections_; }
    set {
      authenticatedConnections_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint UnlicensedConnections {
    get { return unlicensedConnections_; }
    set {
      unlicensedConnections_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint MonitorConnections {
    get { return monitorConnections_; }
    set {
      monitorConnections_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint PendingConnections {
    get { return pendingConnections_; }
    set {
      pendingConnections_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint Sessions {
    get { return sessions_; }
    set {
      sessions_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint Users {
    get { return users_; }
    set {
      users_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint Roles {
    get { return roles_; }
    set {
      roles_ = value;
    }
  }

  /// <summary>
  /// To change the contents, call Add, Clear or Remove on the returned list, since it cannot be
  /// reassigned.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<string> RestartRequired {
    get { return restartRequired_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object? other) {
    return Equals(other as WebPanelStatus);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(WebPanelStatus? other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Compares fields one by one and returns at the first difference. Strings are compared by
    // ordinal value through the string != operator.
    if (UserData != other.UserData) return false;
    if (State != other.State) return false;
    if (Error != other.Error) return false;
    if (Enabled != other.Enabled) return false;
    if (Tls != other.Tls) return false;
    if (BindAddress != other.BindAddress) return false;
    if (WebPort != other.WebPort) return false;
    if (WebrtcUdpPort != other.WebrtcUdpPort) return false;
    if (StartedAtUnixMs != other.StartedAtUnixMs) return false;
    // object.Equals treats two nulls as equal but null and an empty certificate as different,
    // which matches the null-based presence used on the wire.
    if (!object.Equals(Certificate, other.Certificate)) return false;
    if (BrowserConnections != other.BrowserConnections) return false;
    if (AuthenticatedConnections != other.AuthenticatedConnections) return false;
    if (UnlicensedConnections != other.UnlicensedConnections) return false;
    if (MonitorConnections != other.MonitorConnections) return false;
    if (PendingConnections != other.PendingConnections) return false;
    if (Sessions != other.Sessions) return false;
    if (Users != other.Users) return false;
    if (Roles != other.Roles) return false;
    // Lists match only when they have the same count and equal strings in the same order.
    if(!restartRequired_.Equals(other.restartRequired_)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // XORs the hashes of the non-default fields into a seed of 1, so a message with every field at
    // its default hashes to 1. Because XOR ignores which field a value came from, Users=3,Roles=5
    // and Users=5,Roles=3 give the same hash while still being unequal.
    int hash = 1;
    if (UserData != 0) hash ^= UserData.GetHashCode();
    if (State != 0) hash ^= State.GetHashCode();
    if (Error.Length != 0) hash ^= Error.GetHashCode();
    if (Enabled != false) hash ^= Enabled.GetHashCode();
    if (Tls != false) hash ^= Tls.GetHashCode();
    if (BindAddress.Length != 0) hash ^= BindAddress.GetHashCode();
    if (WebPort != 0L) hash ^= WebPort.GetHashCode();
    if (WebrtcUdpPort != 0L) hash ^= WebrtcUdpPort.GetHashCode();
    if (StartedAtUnixMs != 0L) hash ^= StartedAtUnixMs.GetHashCode();
    if (certificate_ != null) hash ^= Certificate.GetHashCode();
    if (BrowserConnections != 0) hash ^= BrowserConnections.GetHashCode();
    if (AuthenticatedConnections != 0) hash ^= AuthenticatedConnections.GetHashCode();
    if (UnlicensedConnections != 0) hash ^= UnlicensedConnections.GetHashCode();
    if (MonitorConnections != 0) hash ^= MonitorConnections.GetHashCode();
    if (PendingConnections != 0) hash ^= PendingConnections.GetHashCode();
    if (Sessions != 0) hash ^= Sessions.GetHashCode();
    if (Users != 0) hash ^= Users.GetHashCode();
    if (Roles != 0) hash ^= Roles.GetHashCode();
    // The list's hash is always mixed in, even when the list is empty.
    hash ^= restartRequired_.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // WriteRawMessage routes to InternalWriteTo through the IBufferMessage interface.
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Each field is written only when it is not its default (0, false or empty). Each tag byte is
    // the field number shifted left by three plus the wire type: 8 is field 1 as a varint
    // (1<<3|0), and 26 is field 3 as length-delimited (3<<3|2).
    if (UserData != 0) {
      output.WriteRawTag(8);
      output.WriteInt32(UserData);
    }
    if (State != 0) {
      output.WriteRawTag(16);
      output.WriteEnum((int) State);
    }
    if (Error.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(Error);
    }
    if (Enabled != false) {
      output.WriteRawTag(32);
      output.WriteBool(Enabled);
    }
    if (Tls != false) {
      output.WriteRawTag(40);
      output.WriteBool(Tls);
    }
    if (BindAddress.Length != 0) {
      output.WriteRawTag(50);
      output.WriteString(BindAddress);
    }
    if (WebPort != 0L) {
      output.WriteRawTag(56);
      output.WriteInt64(WebPort);
    }
    if (WebrtcUdpPort != 0L) {
      output.WriteRawTag(64);
      output.WriteInt64(WebrtcUdpPort);
    }
    if (StartedAtUnixMs != 0L) {
      output.WriteRawTag(72);
      output.WriteInt64(StartedAtUnixMs);
    }
    // The nested message is written as tag 82 (10<<3|2), then its length, then its bytes.
    if (certificate_ != null) {
      output.WriteRawTag(82);
      output.WriteMessage(Certificate);
    }
    if (BrowserConnections != 0) {
      output.WriteRawTag(88);
      output.WriteUInt32(BrowserConnections);
    }
    if (AuthenticatedConnections != 0) {
      output.WriteRawTag(96);
      output.WriteUInt32(AuthenticatedConnections);
    }
    if (UnlicensedConnections != 0) {
      output.WriteRawTag(104);
      output.WriteUInt32(UnlicensedConnections);
    }
    if (MonitorConnections != 0) {
      output.WriteRawTag(112);
      output.WriteUInt32(MonitorConnections);
    }
    if (PendingConnections != 0) {
      output.WriteRawTag(120);
      output.WriteUInt32(PendingConnections);
    }
    if (Sessions != 0) {
      // Fields 16 and above need two-byte tags. For field 16, 16<<3 gives 128, which does not fit
      // in one varint byte, so it encodes as 128 followed by 1. Fields 17 and 18 likewise become
      // 136,1 and 144,1.
      output.WriteRawTag(128, 1);
      output.WriteUInt32(Sessions);
    }
    if (Users != 0) {
      output.WriteRawTag(136, 1);
      output.WriteUInt32(Users);
    }
    if (Roles != 0) {
      output.WriteRawTag(144, 1);
      output.WriteUInt32(Roles);
    }
    // Each string is written under its own tag 154 through the shared codec, and an empty list
    // writes nothing.
    restartRequired_.WriteTo(ref output, _repeated_restartRequired_codec);
    if (_unknownFields != null) {
      // Unknown fields are appended after all known fields.
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // Mirrors InternalWriteTo condition by condition. Each field adds its tag size (one byte for
    // fields 1 to 15) plus its value size, so UserData=300 adds 1 + 2 = 3 bytes.
    int size = 0;
    if (UserData != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(UserData);
    }
    if (State != 0) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) State);
    }
    if (Error.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Error);
    }
    if (Enabled != false) {
      // A bool takes a one-byte tag plus a one-byte varint, so the size is fixed and needs no
      // compute call.
      size += 1 + 1;
    }
    if (Tls != false) {
      size += 1 + 1;
    }
    if (BindAddress.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(BindAddress);
    }
    if (WebPort != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(WebPort);
    }
    if (WebrtcUdpPort != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(WebrtcUdpPort);
    }
    if (StartedAtUnixMs != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(StartedAtUnixMs);
    }
    if (certificate_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Certificate);
    }
    if (BrowserConnections != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(BrowserConnections);
    }
    if (AuthenticatedConnections != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(AuthenticatedConnections);
    }
    if (UnlicensedConnections != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(UnlicensedConnections);
    }
    if (MonitorConnections != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(MonitorConnections);
    }
    if (PendingConnections != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(PendingConnections);
    }
    if (Sessions != 0) {
      // The 2 here is the two-byte tag that fields 16 to 18 need.
      size += 2 + pb::CodedOutputStream.ComputeUInt32Size(Sessions);
    }
    if (Users != 0) {
      size += 2 + pb::CodedOutputStream.ComputeUInt32Size(Users);
    }
    if (Roles != 0) {
      size += 2 + pb::CodedOutputStream.ComputeUInt32Size(Roles);
    }
    // Adds the tag, length prefix and UTF-8 bytes for every string in the list.
    size += restartRequired_.CalculateSize(_repeated_restartRequired_codec);
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  /// <summary>
  /// Scalars and strings overwrite only when the other message holds a non-default value, so a
  /// merge can never reset a field. If this WebPort is 8080 and the other's is 0, the result stays
  /// 8080. A null argument leaves this message unchanged.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(WebPanelStatus? other) {
    if (other == null) {
      return;
    }
    if (other.UserData != 0) {
      UserData = other.UserData;
    }
    if (other.State != 0) {
      State = other.State;
    }
    if (other.Error.Length != 0) {
      Error = other.Error;
    }
    if (other.Enabled != false) {
      Enabled = other.Enabled;
    }
    if (other.Tls != false) {
      Tls = other.Tls;
    }
    if (other.BindAddress.Length != 0) {
      BindAddress = other.BindAddress;
    }
    if (other.WebPort != 0L) {
      WebPort = other.WebPort;
    }
    if (other.WebrtcUdpPort != 0L) {
      WebrtcUdpPort = other.WebrtcUdpPort;
    }
    if (other.StartedAtUnixMs != 0L) {
      StartedAtUnixMs = other.StartedAtUnixMs;
    }
    // The certificate is merged field by field instead of being replaced, and an empty one is
    // created first if this message has none.
    if (other.certificate_ != null) {
      if (certificate_ == null) {
        Certificate = new global::ValbeLia.Protos.WebPanelCertificateStatus();
      }
      Certificate.MergeFrom(other.Certificate);
    }
    if (other.BrowserConnections != 0) {
      BrowserConnections = other.BrowserConnections;
    }
    if (other.AuthenticatedConnections != 0) {
      AuthenticatedConnections = other.AuthenticatedConnections;
    }
    if (other.UnlicensedConnections != 0) {
      UnlicensedConnections = other.UnlicensedConnections;
    }
    if (other.MonitorConnections != 0) {
      MonitorConnections = other.MonitorConnections;
    }
    if (other.PendingConnections != 0) {
      PendingConnections = other.PendingConnections;
    }
    if (other.Sessions != 0) {
      Sessions = other.Sessions;
    }
    if (other.Users != 0) {
      Users = other.Users;
    }
    if (other.Roles != 0) {
      Roles = other.Roles;
    }
    // The other list is appended, not substituted, and duplicates are kept, so ["a"] merged with
    // ["a"] gives ["a","a"].
    restartRequired_.Add(other.restartRequired_);
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    // ReadRawMessage routes to InternalMergeFrom, so parsing into an existing instance merges: a
    // scalar that appears more than once ends with its last value.
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of the input or the current length limit, which ends the loop.
    while ((tag = input.ReadTag()) != 0)
    if ((tag & 7) == 4) {
      // Abort on any end group tag.
      return;
    } else
    switch(tag) {
      default:
        // Any tag not matched below goes to the unknown fields instead of failing the parse. This
        // includes a known field number sent with another wire type, such as field 1 arriving as
        // tag 10.
        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
        break;
      case 8: {
        UserData = input.ReadInt32();
        break;
      }
      case 16: {
        // The cast keeps numbers that have no named WebPanelState member, so State can hold values
        // outside the declared ones.
        State = (global::ValbeLia.Protos.WebPanelState) input.ReadEnum();
        break;
      }
      case 26: {
        Error = input.ReadString();
        break;
      }
      case 32: {
        Enabled = input.ReadBool();
        break;
      }
      case 40: {
        Tls = input.ReadBool();
        break;
      }
      case 50: {
        BindAddress = input.ReadString();
        break;
      }
      case 56: {
        WebPort = input.ReadInt64();
        break;
      }
      case 64: {
        WebrtcUdpPort = input.ReadInt64();
        break;
      }
      case 72: {
        StartedAtUnixMs = input.ReadInt64();
        break;
      }
      case 82: {
        // Repeated occurrences of field 10 merge into the same certificate instead of replacing
        // it.
        if (certificate_ == null) {
          Certificate = new global::ValbeLia.Protos.WebPanelCertificateStatus();
        }
        input.ReadMessage(Certificate);
        break;
      }
      case 88: {
        BrowserConnections = input.ReadUInt32();
        break;
      }
      case 96: {
        AuthenticatedConnections = input.ReadUInt32();
        break;
      }
      case 104: {
        UnlicensedConnections = input.ReadUInt32();
        break;
      }
      case 112: {
        MonitorConnections = input.ReadUInt32();
        break;
      }
      case 120: {
        PendingConnections = input.ReadUInt32();
        break;
      }
      case 128: {
        // The tag was read as a whole varint, so the two bytes 128,1 arrive here as the single
        // value 128.
        Sessions = input.ReadUInt32();
        break;
      }
      case 136: {
        Users = input.ReadUInt32();
        break;
      }
      case 144: {
        Roles = input.ReadUInt32();
        break;
      }
      case 154: {
        // Each occurrence appends one string, so the list grows across repeated tags and across
        // successive merges.
        restartRequired_.AddEntriesFrom(ref input, _repeated_restartRequired_codec);
        break;
      }
    }
  }

  /// <summary>
  /// The factory creates a fresh empty instance for each parse, so Parser results never share
  /// state.
  /// </summary>
  private static readonly pb::MessageParser<WebPanelStatus> _parser = new pb::MessageParser<WebPanelStatus>(() => new WebPanelStatus());

  /// <summary>
  /// 154 is field 19 as length-delimited (19&lt;&lt;3|2), and it must match the case 154 in
  /// InternalMergeFrom for lists to round-trip.
  /// </summary>
  private static readonly pb::FieldCodec<string> _repeated_restartRequired_codec
      = pb::FieldCodec.ForString(154);
}

#endregion

}

#endregion Designer generated code
