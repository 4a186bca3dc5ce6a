/*
 * Holds a snapshot of the listener's authentication settings, caller details and counters as a
 * protocol buffers message, and converts it to and from the binary wire format. Scalar and string
 * fields count as unset when they hold their default (zero, false, empty, None). Unset fields are
 * skipped when writing, sizing, hashing and merging, while the two nested messages are tracked by
 * null and the two lists are always present. Writing goes from WriteTo into InternalWriteTo, and
 * CalculateSize must report the same byte count that InternalWriteTo produces. Reading goes from
 * MergeFrom(CodedInputStream) into InternalMergeFrom, which dispatches on each tag and keeps
 * unrecognised ones in _unknownFields so they survive a round trip.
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
///   Snapshot of the listener's authentication configuration. Safe for
///   non-admin operators to read; never includes secrets.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
public sealed class AuthStatus : pb::IMessage<AuthStatus>
    , pb::IBufferMessage
{
  /// <summary>
  /// Shared parser whose factory hands each parse a fresh empty AuthStatus, exposed through Parser.
  /// </summary>
  private static readonly pb::MessageParser<AuthStatus> _parser = new pb::MessageParser<AuthStatus>(() => new AuthStatus());
  /// <summary>
  /// Holds fields read under tags this class does not recognise; it stays null until one is met,
  /// and is then written back, sized, hashed and compared along with the known fields.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<AuthStatus> Parser { get { return _parser; } }

  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 3 selects this message from the descriptor list of AuthReflection, so it must match
    // this message's position in that list.
    get { return global::ValbeLia.Protos.AuthReflection.Descriptor.MessageTypes[3]; }
  }

  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AuthStatus() {
  }

  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AuthStatus(AuthStatus other) : this() {
    mode_ = other.mode_;
    coreId_ = other.coreId_;
    tls_ = other.tls_;
    localSocketPath_ = other.localSocketPath_;
    activeApiKeys_ = other.activeApiKeys_;
    // The null check keeps an absent Caller absent instead of creating an empty one, because
    // presence alone decides whether field 6 is written.
    caller_ = other.caller_ != null ? other.caller_.Clone() : null;
    tokenLifetimeSeconds_ = other.tokenLifetimeSeconds_;
    clientCertificateLifetimeSeconds_ = other.clientCertificateLifetimeSeconds_;
    wouldRefuseCount_ = other.wouldRefuseCount_;
    badCredentialCount_ = other.badCredentialCount_;
    clientCertificates_ = other.clientCertificates_;
    coreUri_ = other.coreUri_;
    // The repeated lists are readonly and initialised at construction, so they can be cloned here
    // without a null check.
    callerPermissions_ = other.callerPermissions_.Clone();
    controller_ = other.controller_ != null ? other.controller_.Clone() : null;
    trustedCas_ = other.trustedCas_.Clone();
    // Unknown fields are copied as well, so the clone serialises to the same bytes as the
    // original.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AuthStatus Clone() {
    return new AuthStatus(this);
  }

  /// <summary>Field number for the "mode" field.</summary>
  public const int ModeFieldNumber = 1;
  /// <summary>
  /// None is both the default and the value treated as unset, so it is never written and never
  /// overwrites a value in MergeFrom.
  /// </summary>
  private global::ValbeLia.Protos.GrpcAuthMode mode_ = global::ValbeLia.Protos.GrpcAuthMode.None;
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::ValbeLia.Protos.GrpcAuthMode Mode {
    get { return mode_; }
    set {
      mode_ = value;
    }
  }

  /// <summary>Field number for the "core_id" field.</summary>
  public const int CoreIdFieldNumber = 2;
  /// <summary>
  /// Defaults to the empty string, and the setter rejects null, so the Length checks elsewhere
  /// never see null; an empty value counts as unset.
  /// </summary>
  private string coreId_ = "";
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string CoreId {
    get { return coreId_; }
    set {
      // CheckNotNull throws ArgumentNullException for null, so a string field can be cleared only
      // by assigning the empty string.
      coreId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "tls" field.</summary>
  public const int TlsFieldNumber = 3;
  /// <summary>
  /// False is the unset value; a true value costs two bytes on the wire, one tag byte and one
  /// varint byte.
  /// </summary>
  private bool tls_;
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Tls {
    get { return tls_; }
    set {
      tls_ = value;
    }
  }

  /// <summary>Field number for the "local_socket_path" field.</summary>
  public const int LocalSocketPathFieldNumber = 4;
  private string localSocketPath_ = "";
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string LocalSocketPath {
    get { return localSocketPath_; }
    set {
      localSocketPath_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "active_api_keys" field.</summary>
  public const int ActiveApiKeysFieldNumber = 5;
  /// <summary>
  /// Signed 32-bit count written as a plain varint; zero is treated as unset and omitted.
  /// </summary>
  private int activeApiKeys_;
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int ActiveApiKeys {
    get { return activeApiKeys_; }
    set {
      activeApiKeys_ = value;
    }
  }

  /// <summary>Field number for the "caller" field.</summary>
  public const int CallerFieldNumber = 6;
  /// <summary>
  /// Null means absent. Unlike the scalar fields, presence is tracked here, so even an empty
  /// principal is written once it has been set.
  /// </summary>
  private global::ValbeLia.Protos.AuthPrincipal caller_;
  /// <summary>
  ///   Populated only for authenticated callers. Composite callers
  ///   include the underlying user name plus upstream core metadata.
  /// </summary>
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::ValbeLia.Protos.AuthPrincipal Caller {
    get { return caller_; }
    set {
      caller_ = value;
    }
  }

  /// <summary>Field number for the "token_lifetime_seconds" field.</summary>
  public const int TokenLifetimeSecondsFieldNumber = 7;
  /// <summary>
  /// Zero is treated as unset, so a lifetime of zero seconds cannot be told apart from one that was
  /// never set.
  /// </summary>
  private long tokenLifetimeSeconds_;
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long TokenLifetimeSeconds {
    get { return tokenLifetimeSeconds_; }
    set {
      tokenLifetimeSeconds_ = value;
    }
  }

  /// <summary>Field number for the "client_certificate_lifetime_seconds" field.</summary>
  public const int ClientCertificateLifetimeSecondsFieldNumber = 8;
  private long clientCertificateLifetimeSeconds_;
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long ClientCertificateLifetimeSeconds {
    get { return clientCertificateLifetimeSeconds_; }
    set {
      clientCertificateLifetimeSeconds_ = value;
    }
  }

  /// <summary>Field number for the "would_refuse_count" field.</summary>
  public const int WouldRefuseCountFieldNumber = 9;
  /// <summary>
  /// Unsigned 64-bit counter written as an unsigned varint; zero is omitted on the wire.
  /// </summary>
  private ulong wouldRefuseCount_;
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ulong WouldRefuseCount {
    get { return wouldRefuseCount_; }
    set {
      wouldRefuseCount_ = value;
    }
  }

  /// <summary>Field number for the "bad_credential_count" field.</summary>
  public const int BadCredentialCountFieldNumber = 10;
  private ulong badCredentialCount_;
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ulong BadCredentialCount {
    get { return badCredentialCount_; }
    set {
      badCredentialCount_ = value;
    }
  }

  /// <summary>Field number for the "client_certificates" field.</summary>
  public const int ClientCertificatesFieldNumber = 11;
  private bool clientCertificates_;
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool ClientCertificates {
    get { return clientCertificates_; }
    set {
      clientCertificates_ = value;
    }
  }

  /// <summary>Field number for the "core_uri" field.</summary>
  public const int CoreUriFieldNumber = 12;
  /// <summary>
  /// Follows the same rules as CoreId: it is never null, and an empty value is unset and not
  /// written.
  /// </summary>
  private string coreUri_ = "";
  /// <summary>
  ///   URL the listener advertises to peers that want to couple with us.
  ///   Includes scheme + host:port, e.g. http://10.0.0.34:50051.
  /// </summary>
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string CoreUri {
    get { return coreUri_; }
    set {
      coreUri_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "caller_permissions" field.</summary>
  public const int CallerPermissionsFieldNumber = 13;
  /// <summary>
  /// Tag 106 is field 13 with wire type 2, so the list is written packed as one length-delimited
  /// block of enum varints. The int casts in both directions do no range check, so numeric values
  /// outside Permission's members are kept as they are.
  /// </summary>
  private static readonly pb::FieldCodec<global::ValbeLia.Protos.Permission> _repeated_callerPermissions_codec
      = pb::FieldCodec.ForEnum(106, x => (int) x, x => (global::ValbeLia.Protos.Permission) x);
  /// <summary>
  /// Readonly and never null; callers change the contents through CallerPermissions, which has no
  /// setter.
  /// </summary>
  private readonly pbc::RepeatedField<global::ValbeLia.Protos.Permission> callerPermissions_ = new pbc::RepeatedField<global::ValbeLia.Protos.Permission>();
  /// <summary>
  ///   Resolved effective permissions for the caller. Empty for anonymous
  ///   callers; populated with every catalog value for full-admin /
  ///   system-admin / api-key callers; populated with the matching subset
  ///   for third-party composite callers whose upstream includes specific
  ///   permissions. Set-membership for the UI's capability gate.
  /// </summary>
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<global::ValbeLia.Protos.Permission> CallerPermissions {
    // Returns the live list, so adding to or clearing it changes this message directly.
    get { return callerPermissions_; }
  }

  /// <summary>Field number for the "controller" field.</summary>
  public const int ControllerFieldNumber = 14;
  /// <summary>
  /// Null means absent; it is created on demand when parsing or merging meets field 14.
  /// </summary>
  private global::ValbeLia.Protos.ControllerInfo controller_;
  /// <summary>
  ///   Populated only when this Core is coupled to another Core as a
  ///   browse-only controller. Absent otherwise.
  /// </summary>
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::ValbeLia.Protos.ControllerInfo Controller {
    get { return controller_; }
    set {
      controller_ = value;
    }
  }

  /// <summary>Field number for the "trusted_cas" field.</summary>
  public const int TrustedCasFieldNumber = 15;
  /// <summary>
  /// Tag 122 is field 15 with wire type 2. Each TrustedCa is written as its own length-delimited
  /// record, and each one is parsed with TrustedCa.Parser.
  /// </summary>
  private static readonly pb::FieldCodec<global::ValbeLia.Protos.TrustedCa> _repeated_trustedCas_codec
      = pb::FieldCodec.ForMessage(122, global::ValbeLia.Protos.TrustedCa.Parser);
  /// <summary>
  /// Readonly and never null; it is filled by parsing, merging, or callers adding through
  /// TrustedCas.
  /// </summary>
  private readonly pbc::RepeatedField<global::ValbeLia.Protos.TrustedCa> trustedCas_ = new pbc::RepeatedField<global::ValbeLia.Protos.TrustedCa>();
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<global::ValbeLia.Protos.TrustedCa> TrustedCas {
    get { return trustedCas_; }
  }

  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    // The as cast yields null for any other type, and the typed overload returns false for null.
    return Equals(other as AuthStatus);
  }

  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(AuthStatus other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Compares field values in declaration order and returns at the first difference.
    if (Mode != other.Mode) return false;
    if (CoreId != other.CoreId) return false;
    if (Tls != other.Tls) return false;
    if (LocalSocketPath != other.LocalSocketPath) return false;
    if (ActiveApiKeys != other.ActiveApiKeys) return false;
    // object.Equals treats two nulls as equal and null against a non-null message as unequal.
    if (!object.Equals(Caller, other.Caller)) return false;
    if (TokenLifetimeSeconds != other.TokenLifetimeSeconds) return false;
    if (ClientCertificateLifetimeSeconds != other.ClientCertificateLifetimeSeconds) return false;
    if (WouldRefuseCount != other.WouldRefuseCount) return false;
    if (BadCredentialCount != other.BadCredentialCount) return false;
    if (ClientCertificates != other.ClientCertificates) return false;
    if (CoreUri != other.CoreUri) return false;
    // RepeatedField equality checks the count and then each element in order, so the same
    // permissions in a different order make the messages unequal.
    if(!callerPermissions_.Equals(other.callerPermissions_)) return false;
    if (!object.Equals(Controller, other.Controller)) return false;
    if(!trustedCas_.Equals(other.trustedCas_)) return false;
    // Unknown fields also take part, so two messages that differ only in unrecognised data are
    // unequal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Starts at 1 and XORs in each field that is set. Skipping defaults keeps the hash consistent
    // with Equals, where a default value and an unset field are the same thing.
    int hash = 1;
    if (Mode != global::ValbeLia.Protos.GrpcAuthMode.None) hash ^= Mode.GetHashCode();
    if (CoreId.Length != 0) hash ^= CoreId.GetHashCode();
    if (Tls != false) hash ^= Tls.GetHashCode();
    if (LocalSocketPath.Length != 0) hash ^= LocalSocketPath.GetHashCode();
    if (ActiveApiKeys != 0) hash ^= ActiveApiKeys.GetHashCode();
    if (caller_ != null) hash ^= Caller.GetHashCode();
    if (TokenLifetimeSeconds != 0L) hash ^= TokenLifetimeSeconds.GetHashCode();
    if (ClientCertificateLifetimeSeconds != 0L) hash ^= ClientCertificateLifetimeSeconds.GetHashCode();
    if (WouldRefuseCount != 0UL) hash ^= WouldRefuseCount.GetHashCode();
    if (BadCredentialCount != 0UL) hash ^= BadCredentialCount.GetHashCode();
    if (ClientCertificates != false) hash ^= ClientCertificates.GetHashCode();
    if (CoreUri.Length != 0) hash ^= CoreUri.GetHashCode();
    // Both lists are always folded in, including when they are empty.
    hash ^= callerPermissions_.GetHashCode();
    if (controller_ != null) hash ^= Controller.GetHashCode();
    hash ^= trustedCas_.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    // Produces a JSON-style text for debugging, which is also what the DebuggerDisplay attribute
    // shows.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // WriteRawMessage routes into InternalWriteTo through the IBufferMessage interface.
    output.WriteRawMessage(this);
  }
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Fields are written in ascending field-number order, and each is guarded by its default
    // check, so a message holding only defaults writes no known-field bytes. Tag 8 is field 1 with
    // wire type 0 (varint).
    if (Mode != global::ValbeLia.Protos.GrpcAuthMode.None) {
      output.WriteRawTag(8);
      output.WriteEnum((int) Mode);
    }
    if (CoreId.Length != 0) {
      // Tag 18 is field 2 with wire type 2: a length prefix followed by UTF-8 bytes.
      output.WriteRawTag(18);
      output.WriteString(CoreId);
    }
    if (Tls != false) {
      output.WriteRawTag(24);
      output.WriteBool(Tls);
    }
    if (LocalSocketPath.Length != 0) {
      output.WriteRawTag(34);
      output.WriteString(LocalSocketPath);
    }
    if (ActiveApiKeys != 0) {
      output.WriteRawTag(40);
      output.WriteInt32(ActiveApiKeys);
    }
    if (caller_ != null) {
      // Tag 50 is field 6 with wire type 2. WriteMessage writes the nested message's length and
      // then its bytes.
      output.WriteRawTag(50);
      output.WriteMessage(Caller);
    }
    if (TokenLifetimeSeconds != 0L) {
      output.WriteRawTag(56);
      output.WriteInt64(TokenLifetimeSeconds);
    }
    if (ClientCertificateLifetimeSeconds != 0L) {
      output.WriteRawTag(64);
      output.WriteInt64(ClientCertificateLifetimeSeconds);
    }
    if (WouldRefuseCount != 0UL) {
      output.WriteRawTag(72);
      output.WriteUInt64(WouldRefuseCount);
    }
    if (BadCredentialCount != 0UL) {
      output.WriteRawTag(80);
      output.WriteUInt64(BadCredentialCount);
    }
    if (ClientCertificates != false) {
      output.WriteRawTag(88);
      output.WriteBool(ClientCertificates);
    }
    if (CoreUri.Length != 0) {
      output.WriteRawTag(98);
      output.WriteString(CoreUri);
    }
    // Writes nothing for an empty list; otherwise it writes one tag 106, the byte length of the
    // block, and then each value.
    callerPermissions_.WriteTo(ref output, _repeated_callerPermissions_codec);
    if (controller_ != null) {
      output.WriteRawTag(114);
      output.WriteMessage(Controller);
    }
    // Writes one tag-122 record for each element in the list, and nothing when the list is empty.
    trustedCas_.WriteTo(ref output, _repeated_trustedCas_codec);
    if (_unknownFields != null) {
      // Unknown fields are appended after all known fields, so their bytes are preserved as read.
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // Every field number here is at most 15, so each tag fits in one varint byte, which is where
    // the leading 1 comes from. For example, a CoreId of "abc" adds 1 tag byte, 1 length byte and
    // 3 content bytes, giving 5.
    int size = 0;
    if (Mode != global::ValbeLia.Protos.GrpcAuthMode.None) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Mode);
    }
    if (CoreId.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(CoreId);
    }
    if (Tls != false) {
      // One tag byte plus one byte for the bool value.
      size += 1 + 1;
    }
    if (LocalSocketPath.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(LocalSocketPath);
    }
    if (ActiveApiKeys != 0) {
      // ComputeInt32Size sign-extends negative values, so they take 10 bytes. A value of 300 takes
      // a 2-byte varint, for 3 bytes in total.
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(ActiveApiKeys);
    }
    if (caller_ != null) {
      // ComputeMessageSize includes the nested message's length prefix as well as its body.
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Caller);
    }
    if (TokenLifetimeSeconds != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(TokenLifetimeSeconds);
    }
    if (ClientCertificateLifetimeSeconds != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(ClientCertificateLifetimeSeconds);
    }
    if (WouldRefuseCount != 0UL) {
      size += 1 + pb::CodedOutputStream.ComputeUInt64Size(WouldRefuseCount);
    }
    if (BadCredentialCount != 0UL) {
      size += 1 + pb::CodedOutputStream.ComputeUInt64Size(BadCredentialCount);
    }
    if (ClientCertificates != false) {
      size += 1 + 1;
    }
    if (CoreUri.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(CoreUri);
    }
    // Covers the tag, the length prefix and all packed values, or contributes 0 for an empty list.
    size += callerPermissions_.CalculateSize(_repeated_callerPermissions_codec);
    if (controller_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Controller);
    }
    // Adds the tag, length prefix and body for each TrustedCa element.
    size += trustedCas_.CalculateSize(_repeated_trustedCas_codec);
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(AuthStatus other) {
    // Merging from null changes nothing.
    if (other == null) {
      return;
    }
    // Only non-default values overwrite, so a default in other can never clear a value here. For
    // example, if this message has Tls set to true and other has false, Tls stays true.
    if (other.Mode != global::ValbeLia.Protos.GrpcAuthMode.None) {
      Mode = other.Mode;
    }
    if (other.CoreId.Length != 0) {
      CoreId = other.CoreId;
    }
    if (other.Tls != false) {
      Tls = other.Tls;
    }
    if (other.LocalSocketPath.Length != 0) {
      LocalSocketPath = other.LocalSocketPath;
    }
    if (other.ActiveApiKeys != 0) {
      ActiveApiKeys = other.ActiveApiKeys;
    }
    // Nested messages are merged field by field rather than replaced; the target is created first
    // when absent, so other's instance is never shared.
    if (other.caller_ != null) {
      if (caller_ == null) {
        Caller = new global::ValbeLia.Protos.AuthPrincipal();
      }
      Caller.MergeFrom(other.Caller);
    }
    if (other.TokenLifetimeSeconds != 0L) {
      TokenLifetimeSeconds = other.TokenLifetimeSeconds;
    }
    if (other.ClientCertificateLifetimeSeconds != 0L) {
      ClientCertificateLifetimeSeconds = other.ClientCertificateLifetimeSeconds;
    }
    if (other.WouldRefuseCount != 0UL) {
      WouldRefuseCount = other.WouldRefuseCount;
    }
    if (other.BadCredentialCount != 0UL) {
      BadCredentialCount = other.BadCredentialCount;
    }
    if (other.ClientCertificates != false) {
      ClientCertificates = other.ClientCertificates;
    }
    if (other.CoreUri.Length != 0) {
      CoreUri = other.CoreUri;
    }
    // Lists are appended rather than replaced, so merging the same message twice duplicates its
    // permissions.
    callerPermissions_.Add(other.callerPermissions_);
    if (other.controller_ != null) {
      if (controller_ == null) {
        Controller = new global::ValbeLia.Protos.ControllerInfo();
      }
      Controller.MergeFrom(other.Controller);
    }
    // Appends other's TrustedCa elements; these are the same object instances, not clones.
    trustedCas_.Add(other.trustedCas_);
    // Combines both sets of unknown fields, so neither side's unrecognised data is lost.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    // Parsing merges into the current contents: scalars follow last-wins and lists append, so
    // parsing into a non-empty instance keeps its earlier list entries.
    input.ReadRawMessage(this);
  }
  [global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop.
    while ((tag = input.ReadTag()) != 0) {
    // The low three bits of a tag hold the wire type, and 4 marks the end of a group.
    if ((tag & 7) == 4) {
      // Abort on any end group tag.
      return;
    }
    // Switches on the whole tag, both field number and wire type, so a known field arriving with
    // an unexpected wire type falls to default and is stored as unknown.
    switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 8: {
          // The read int is cast without a check, so values that GrpcAuthMode does not define are
          // still stored.
          Mode = (global::ValbeLia.Protos.GrpcAuthMode) input.ReadEnum();
          break;
        }
        case 18: {
          // A repeated occurrence of this field overwrites the earlier value, so the last one
          // wins.
          CoreId = input.ReadString();
          break;
        }
        case 24: {
          Tls = input.ReadBool();
          break;
        }
        case 34: {
          LocalSocketPath = input.ReadString();
          break;
        }
        case 40: {
          ActiveApiKeys = input.ReadInt32();
          break;
        }
        case 50: {
          // A second occurrence of field 6 merges into the existing Caller instead of replacing
          // it.
          if (caller_ == null) {
            Caller = new global::ValbeLia.Protos.AuthPrincipal();
          }
          input.ReadMessage(Caller);
          break;
        }
        case 56: {
          TokenLifetimeSeconds = input.ReadInt64();
          break;
        }
        case 64: {
          ClientCertificateLifetimeSeconds = input.ReadInt64();
          break;
        }
        case 72: {
          WouldRefuseCount = input.ReadUInt64();
          break;
        }
        case 80: {
          BadCredentialCount = input.ReadUInt64();
          break;
        }
        case 88: {
          ClientCertificates = input.ReadBool();
          break;
        }
        case 98: {
          CoreUri = input.ReadString();
          break;
        }
        // Tag 106 is the packed form and 104 is field 13 with wire type 0, a single unpacked
        // value. Both are accepted, and AddEntriesFrom reads whichever form the tag indicates.
        case 106:
        case 104: {
          callerPermissions_.AddEntriesFrom(ref input, _repeated_callerPermissions_codec);
          break;
        }
        case 114: {
          // As with Caller, repeated occurrences of field 14 merge into one ControllerInfo.
          if (controller_ == null) {
            Controller = new global::ValbeLia.Protos.ControllerInfo();
          }
          input.ReadMessage(Controller);
          break;
        }
        case 122: {
          // Each tag-122 record parses one TrustedCa and appends it to the list.
          trustedCas_.AddEntriesFrom(ref input, _repeated_trustedCas_codec);
          break;
        }
      }
    }
  }
}

#endregion

}

#endregion
