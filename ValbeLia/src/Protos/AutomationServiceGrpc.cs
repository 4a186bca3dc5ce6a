/*
 * Defines three protocol buffer message types. The first holds connection settings: a target
 * string, two flags, a string-to-string metadata map, a profile id and a timeout. The second holds
 * an output line name, a value and a pulse length. The third pairs a nested connection with
 * service and method strings, a list of GrpcFieldBinding messages and raw descriptor bytes.
 * WriteTo and MergeFrom(CodedInputStream) pass control to InternalWriteTo and InternalMergeFrom,
 * which encode or decode each field by its wire tag. Fields at their default value are left off
 * the wire, and unrecognized tags are kept so they are written back out.
 */
using Grpc.Core; using Google.Protobuf; using Google.Protobuf.Collections; using System.Threading; using System.Threading.Tasks; using System.Collections.Generic; using Google.Protobuf.WellKnownTypes;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf.Reflection;
#nullable disable
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace ValbeLia.Protos {

  #region Messages

  /// <summary>
  /// Message with six fields, one of them a map, that GrpcRequestAction embeds as its field 1.
  /// </summary>
  [DebuggerDisplay("{ToString(),nq}")]
  public sealed class GrpcConnection : IMessage<GrpcConnection>
      , IEquatable<GrpcConnection>, IDeepCloneable<GrpcConnection>, IBufferMessage {

    /// <summary>
    /// The parser builds an empty instance with this factory and then merges the input bytes into
    /// it, so every field starts from its proto3 default.
    /// </summary>
    private static readonly MessageParser<GrpcConnection> _parser = new MessageParser<GrpcConnection>(() => new GrpcConnection());
    /// <summary>
    /// Stays null until an unrecognized tag is read or merged in, which is why every use below
    /// checks for null first.
    /// </summary>
    private UnknownFieldSet _unknownFields;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageParser<GrpcConnection> Parser { get { return _parser; } }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor {
      // Position 26 in the reflection descriptor's message list. It must match the order of
      // messages in that descriptor, or reflection and the JSON text from ToString would describe
      // the wrong type.
      get { return AutomationReflection.Descriptor.MessageTypes[26]; }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor {
      get { return Descriptor; }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public GrpcConnection() {
    }

    /// <summary>
    /// The copy constructor copies scalars and strings directly, because strings are immutable. It
    /// clones the map, so later edits to the copy's metadata do not reach the original.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public GrpcConnection(GrpcConnection other) : this() {
      target_ = other.target_;
      useTls_ = other.useTls_;
      skipTlsVerify_ = other.skipTlsVerify_;
      metadata_ = other.metadata_.Clone();
      authProfileId_ = other.authProfileId_;
      timeoutMs_ = other.timeoutMs_;
      _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public GrpcConnection Clone() {
      return new GrpcConnection(this);
    }

    /// <summary>
    /// Each field number combines with a wire type to form the tag that is read and written below:
    /// tag = number &lt;&lt; 3 | wire type.
    /// </summary>
    public const int TargetFieldNumber = 1;
    private string target_ = "";
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string Target {
      get { return target_; }
      // A null value throws ArgumentNullException. The empty string is the unset value, and it is
      // never written to the wire.
      set { target_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    public const int UseTlsFieldNumber = 2;
    private bool useTls_;
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool UseTls {
      get { return useTls_; }
      set { useTls_ = value; }
    }

    public const int SkipTlsVerifyFieldNumber = 3;
    private bool skipTlsVerify_;
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool SkipTlsVerify {
      get { return skipTlsVerify_; }
      set { skipTlsVerify_ = value; }
    }

    public const int MetadataFieldNumber = 4;
    /// <summary>
    /// The entry tag 34 is field 4, length-delimited. Inside each entry, key tag 10 and value tag
    /// 18 are the entry's own fields 1 and 2.
    /// </summary>
    private static readonly MapField<string, string>.Codec _map_metadata_codec
        = new MapField<string, string>.Codec(FieldCodec.ForString(10, ""), FieldCodec.ForString(18, ""), 34);
    /// <summary>
    /// Read-only and with no setter, so callers add and remove entries on this one instance.
    /// </summary>
    private readonly MapField<string, string> metadata_ = new MapField<string, string>();
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public MapField<string, string> Metadata {
      get { return metadata_; }
    }

    public const int AuthProfileIdFieldNumber = 5;
    private string authProfileId_ = "";
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string AuthProfileId {
      get { return authProfileId_; }
      set { authProfileId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    public const int TimeoutMsFieldNumber = 6;
    /// <summary>
    /// A negative timeout is still encoded as a varint, which takes 10 bytes on the wire.
    /// </summary>
    private int timeoutMs_;
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int TimeoutMs {
      get { return timeoutMs_; }
      set { timeoutMs_ = value; }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GrpcConnection);
    }

    /// <summary>
    /// Compares fields one by one and then the unknown fields. The map comparison ignores entry
    /// order, and two null unknown-field sets count as equal.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Equals(GrpcConnection other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Target != other.Target) return false;
      if (UseTls != other.UseTls) return false;
      if (SkipTlsVerify != other.SkipTlsVerify) return false;
      if (!Metadata.Equals(other.Metadata)) return false;
      if (AuthProfileId != other.AuthProfileId) return false;
      if (TimeoutMs != other.TimeoutMs) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // XORs only fields that are not at their default, so two messages that Equals treats as
      // equal produce the same hash.
      int hash = 1;
      if (Target.Length != 0) hash ^= Target.GetHashCode();
      if (UseTls != false) hash ^= UseTls.GetHashCode();
      if (SkipTlsVerify != false) hash ^= SkipTlsVerify.GetHashCode();
      hash ^= Metadata.GetHashCode();
      if (AuthProfileId.Length != 0) hash ^= AuthProfileId.GetHashCode();
      if (TimeoutMs != 0) hash ^= TimeoutMs.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override string ToString() {
      return JsonFormatter.ToDiagnosticString(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    /// <summary>
    /// Writes fields in field-number order and skips defaults. For example, a message with only
    /// UseTls set encodes as the two bytes 16, 1.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output) {
      if (Target.Length != 0) {
        // Tag 10 = (1 << 3) | 2, meaning field 1 is length-delimited. WriteString then writes the
        // UTF-8 byte length followed by the bytes.
        output.WriteRawTag(10);
        output.WriteString(Target);
      }
      if (UseTls != false) {
        output.WriteRawTag(16);
        output.WriteBool(UseTls);
      }
      if (SkipTlsVerify != false) {
        output.WriteRawTag(24);
        output.WriteBool(SkipTlsVerify);
      }
      // Each map entry is written as its own tag-34 record, and an empty map writes nothing.
      metadata_.WriteTo(ref output, _map_metadata_codec);
      if (AuthProfileId.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(AuthProfileId);
      }
      if (TimeoutMs != 0) {
        // Tag 48 = (6 << 3) | 0, meaning field 6 is a varint.
        output.WriteRawTag(48);
        output.WriteInt32(TimeoutMs);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Must agree byte for byte with InternalWriteTo, because the result is used to size the output
    /// buffer.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Target.Length != 0) {
        // One tag byte plus the length prefix and the UTF-8 bytes. For example, Target "abc" adds
        // 1 + 1 + 3 = 5.
        size += 1 + CodedOutputStream.ComputeStringSize(Target);
      }
      if (UseTls != false) {
        // A set bool is always one tag byte and one value byte.
        size += 1 + 1;
      }
      if (SkipTlsVerify != false) {
        size += 1 + 1;
      }
      size += metadata_.CalculateSize(_map_metadata_codec);
      if (AuthProfileId.Length != 0) {
        size += 1 + CodedOutputStream.ComputeStringSize(AuthProfileId);
      }
      if (TimeoutMs != 0) {
        // For example, TimeoutMs 5000 needs a 2-byte varint, so it adds 3. A negative value adds
        // 11.
        size += 1 + CodedOutputStream.ComputeInt32Size(TimeoutMs);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(GrpcConnection other) {
      // Merging from null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Only values that are not defaults overwrite. Merging a message whose Target is "" or whose
      // UseTls is false cannot clear this message's Target or UseTls.
      if (other.Target.Length != 0) {
        Target = other.Target;
      }
      if (other.UseTls != false) {
        UseTls = other.UseTls;
      }
      if (other.SkipTlsVerify != false) {
        SkipTlsVerify = other.SkipTlsVerify;
      }
      // Keys from the other map are added, and a key present in both takes the other message's
      // value.
      metadata_.MergeFrom(other.metadata_);
      if (other.AuthProfileId.Length != 0) {
        AuthProfileId = other.AuthProfileId;
      }
      if (other.TimeoutMs != 0) {
        TimeoutMs = other.TimeoutMs;
      }
      _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads until the input ends and merges into the current state, so fields already set survive
    /// unless the input carries them again.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 marks the end of a group, so parsing stops and leaves that tag to the
        // enclosing reader.
        if ((tag & 7) == 4) {
          return;
        }
        switch (tag) {
          default:
            // Unrecognized tags are stored rather than dropped, so InternalWriteTo emits them
            // again after the known fields.
            _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If the field appears more than once in the input, the last value read wins.
            Target = input.ReadString();
            break;
          }
          case 16: {
            UseTls = input.ReadBool();
            break;
          }
          case 24: {
            SkipTlsVerify = input.ReadBool();
            break;
          }
          case 34: {
            // Each tag-34 record adds one entry, and a key that repeats later in the input
            // replaces the earlier value.
            metadata_.AddEntriesFrom(ref input, _map_metadata_codec);
            break;
          }
          case 42: {
            AuthProfileId = input.ReadString();
            break;
          }
          case 48: {
            TimeoutMs = input.ReadInt32();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Message with three fields: a line name, a value and a pulse length.
  /// </summary>
  [DebuggerDisplay("{ToString(),nq}")]
  public sealed class GpioOutputAction : IMessage<GpioOutputAction>
      , IEquatable<GpioOutputAction>, IDeepCloneable<GpioOutputAction>, IBufferMessage {

    private static readonly MessageParser<GpioOutputAction> _parser = new MessageParser<GpioOutputAction>(() => new GpioOutputAction());
    private UnknownFieldSet _unknownFields;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageParser<GpioOutputAction> Parser { get { return _parser; } }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor {
      // Position 27 in the reflection descriptor's message list, and it must match the order of
      // messages in that descriptor.
      get { return AutomationReflection.Descriptor.MessageTypes[27]; }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor {
      get { return Descriptor; }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public GpioOutputAction() {
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public GpioOutputAction(GpioOutputAction other) : this() {
      line_ = other.line_;
      value_ = other.value_;
      pulseMs_ = other.pulseMs_;
      _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public GpioOutputAction Clone() {
      return new GpioOutputAction(this);
    }

    public const int LineFieldNumber = 1;
    private string line_ = "";
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string Line {
      get { return line_; }
      set { line_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    public const int ValueFieldNumber = 2;
    private bool value_;
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Value {
      get { return value_; }
      set { value_ = value; }
    }

    public const int PulseMsFieldNumber = 3;
    /// <summary>
    /// Zero is the default. A pulse length of 0 is never written and cannot be told apart from an
    /// unset one after parsing.
    /// </summary>
    private uint pulseMs_;
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public uint PulseMs {
      get { return pulseMs_; }
      set { pulseMs_ = value; }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GpioOutputAction);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Equals(GpioOutputAction other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Line != other.Line) return false;
      if (Value != other.Value) return false;
      if (PulseMs != other.PulseMs) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Defaults are skipped so the hash stays consistent with Equals.
      if (Line.Length != 0) hash ^= Line.GetHashCode();
      if (Value != false) hash ^= Value.GetHashCode();
      if (PulseMs != 0) hash ^= PulseMs.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override string ToString() {
      return JsonFormatter.ToDiagnosticString(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output) {
      if (Line.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Line);
      }
      if (Value != false) {
        // Tag 16 = (2 << 3) | 0, a varint. The bool is written as 1, and false is not written at
        // all.
        output.WriteRawTag(16);
        output.WriteBool(Value);
      }
      if (PulseMs != 0) {
        output.WriteRawTag(24);
        // Tag 24 = (3 << 3) | 0, a varint. WriteUInt32 uses 7 bits per byte.
        output.WriteUInt32(PulseMs);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Line.Length != 0) {
        size += 1 + CodedOutputStream.ComputeStringSize(Line);
      }
      if (Value != false) {
        size += 1 + 1;
      }
      if (PulseMs != 0) {
        // For example, PulseMs 300 needs a 2-byte varint (300 > 127), so it adds 1 + 2 = 3.
        size += 1 + CodedOutputStream.ComputeUInt32Size(PulseMs);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(GpioOutputAction other) {
      if (other == null) {
        return;
      }
      if (other.Line.Length != 0) {
        Line = other.Line;
      }
      // A false Value in the other message does not reset a true Value here, because false is the
      // default and is skipped.
      if (other.Value != false) {
        Value = other.Value;
      }
      if (other.PulseMs != 0) {
        PulseMs = other.PulseMs;
      }
      _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        if ((tag & 7) == 4) {
          return;
        }
        switch (tag) {
          default:
            _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            Line = input.ReadString();
            break;
          }
          case 16: {
            Value = input.ReadBool();
            break;
          }
          case 24: {
            // A later occurrence of tag 24 overwrites the earlier value.
            PulseMs = input.ReadUInt32();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Message that embeds a GrpcConnection and repeats GrpcFieldBinding, so its size, write,
  /// equality and merge recurse into those messages.
  /// </summary>
  [DebuggerDisplay("{ToString(),nq}")]
  public sealed class GrpcRequestAction : IMessage<GrpcRequestAction>
      , IEquatable<GrpcRequestAction>, IDeepCloneable<GrpcRequestAction>, IBufferMessage {

    private static readonly MessageParser<GrpcRequestAction> _parser = new MessageParser<GrpcRequestAction>(() => new GrpcRequestAction());
    private UnknownFieldSet _unknownFields;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageParser<GrpcRequestAction> Parser { get { return _parser; } }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor {
      get { return AutomationReflection.Descriptor.MessageTypes[28]; }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor {
      get { return Descriptor; }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public GrpcRequestAction() {
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public GrpcRequestAction(GrpcRequestAction other) : this() {
      // Deep-clones the nested connection and keeps null as null, so an absent connection stays
      // absent in the copy.
      connection_ = other.connection_ != null ? other.connection_.Clone() : null;
      service_ = other.service_;
      method_ = other.method_;
      // RepeatedField.Clone clones each message element, so the bindings in the copy are
      // independent of the original's.
      bindings_ = other.bindings_.Clone();
      // ByteString is immutable, so sharing the same instance is enough.
      descriptorSet_ = other.descriptorSet_;
      _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public GrpcRequestAction Clone() {
      return new GrpcRequestAction(this);
    }

    public const int ConnectionFieldNumber = 1;
    /// <summary>
    /// Null means the field is absent. Unlike the scalar fields, an empty GrpcConnection still
    /// counts as present.
    /// </summary>
    private GrpcConnection connection_;
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public GrpcConnection Connection {
      get { return connection_; }
      // Assigning null clears the field, and no null check is made here.
      set { connection_ = value; }
    }

    public const int ServiceFieldNumber = 2;
    private string service_ = "";
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string Service {
      get { return service_; }
      set { service_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    public const int MethodFieldNumber = 3;
    private string method_ = "";
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string Method {
      get { return method_; }
      set { method_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    public const int BindingsFieldNumber = 4;
    /// <summary>
    /// Tag 34 = (4 &lt;&lt; 3) | 2. Each binding is a separate length-delimited record parsed with
    /// GrpcFieldBinding.Parser.
    /// </summary>
    private static readonly FieldCodec<GrpcFieldBinding> _repeated_bindings_codec
        = FieldCodec.ForMessage(34, GrpcFieldBinding.Parser);
    private readonly RepeatedField<GrpcFieldBinding> bindings_ = new RepeatedField<GrpcFieldBinding>();
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public RepeatedField<GrpcFieldBinding> Bindings {
      get { return bindings_; }
    }

    public const int DescriptorSetFieldNumber = 5;
    private ByteString descriptorSet_ = ByteString.Empty;
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public ByteString DescriptorSet {
      get { return descriptorSet_; }
      set { descriptorSet_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GrpcRequestAction);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Equals(GrpcRequestAction other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The static Equals treats two nulls as equal and a single null as unequal, and otherwise
      // calls GrpcConnection.Equals.
      if (!Equals(Connection, other.Connection)) return false;
      if (Service != other.Service) return false;
      if (Method != other.Method) return false;
      // The comparison depends on order: the same bindings in a different order are unequal.
      if (!bindings_.Equals(other.bindings_)) return false;
      if (DescriptorSet != other.DescriptorSet) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (connection_ != null) hash ^= Connection.GetHashCode();
      if (Service.Length != 0) hash ^= Service.GetHashCode();
      if (Method.Length != 0) hash ^= Method.GetHashCode();
      hash ^= bindings_.GetHashCode();
      if (DescriptorSet.Length != 0) hash ^= DescriptorSet.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override string ToString() {
      return JsonFormatter.ToDiagnosticString(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output) {
      // The connection is written whenever it is non-null, even if all its fields are defaults. In
      // that case it encodes as tag 10 with length 0, which is 2 bytes.
      if (connection_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Connection);
      }
      if (Service.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Service);
      }
      if (Method.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Method);
      }
      // Each binding becomes its own tag-34 record in list order, and an empty list writes
      // nothing.
      bindings_.WriteTo(ref output, _repeated_bindings_codec);
      if (DescriptorSet.Length != 0) {
        output.WriteRawTag(42);
        output.WriteBytes(DescriptorSet);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (connection_ != null) {
        // One tag byte plus the nested length prefix and body. For example, a connection with only
        // Target "abc" is 5 bytes inside, so it adds 1 + 1 + 5 = 7.
        size += 1 + CodedOutputStream.ComputeMessageSize(Connection);
      }
      if (Service.Length != 0) {
        size += 1 + CodedOutputStream.ComputeStringSize(Service);
      }
      if (Method.Length != 0) {
        size += 1 + CodedOutputStream.ComputeStringSize(Method);
      }
      size += bindings_.CalculateSize(_repeated_bindings_codec);
      if (DescriptorSet.Length != 0) {
        size += 1 + CodedOutputStream.ComputeBytesSize(DescriptorSet);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(GrpcRequestAction other) {
      if (other == null) {
        return;
      }
      if (other.connection_ != null) {
        // An absent connection is first created empty and then merged field by field, so merging
        // does not replace the nested message wholesale.
        if (connection_ == null) {
          Connection = new GrpcConnection();
        }
        Connection.MergeFrom(other.Connection);
      }
      if (other.Service.Length != 0) {
        Service = other.Service;
      }
      if (other.Method.Length != 0) {
        Method = other.Method;
      }
      // Appends rather than replaces, and duplicates are kept. For example, 2 bindings merged with
      // 3 leaves 5.
      bindings_.Add(other.bindings_);
      if (other.DescriptorSet.Length != 0) {
        DescriptorSet = other.DescriptorSet;
      }
      _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        if ((tag & 7) == 4) {
          return;
        }
        switch (tag) {
          default:
            _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // Repeated occurrences of field 1 in the input merge into the same connection instead
            // of replacing it.
            if (connection_ == null) {
              Connection = new GrpcConnection();
            }
            input.ReadMessage(Connection);
            break;
          }
          case 18: {
            Service = input.ReadString();
            break;
          }
          case 26: {
            Method = input.ReadString();
            break;
          }
          case 34: {
            // Each record read adds one binding to the end of the list, so the order on the wire
            // is kept.
            bindings_.AddEntriesFrom(ref input, _repeated_bindings_codec);
            break;
          }
          case 42: {
            // A later occurrence of field 5 replaces the earlier bytes entirely.
            DescriptorSet = input.ReadBytes();
            break;
          }
        }
      }
    }
  }

  #endregion
}
#pragma warning restore CS1591, CS0612, CS3021
