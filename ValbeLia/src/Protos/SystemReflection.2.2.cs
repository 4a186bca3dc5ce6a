/*
 * Defines two protobuf message classes for source-route requests, each of which can serialize,
 * parse, merge, compare and clone itself through Google.Protobuf's buffer interfaces.
 * PlanSourceRouteRequest carries an int and three strings at field numbers 1–4, and
 * ApplySourceRouteRequest adds a fifth string at field number 5. Writing runs WriteTo →
 * WriteRawMessage → InternalWriteTo, and reading runs MergeFrom(CodedInputStream) → ReadRawMessage
 * → InternalMergeFrom, so the tags used in both paths and the sizes in CalculateSize must stay in
 * step. Fields at their defaults (0 or an empty string) are skipped everywhere, and unrecognised
 * tags are kept in _unknownFields so they survive a parse-and-write round trip.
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
/// A new instance has every field at its default and no unknown fields, so it writes zero bytes and
/// hashes to 1.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class PlanSourceRouteRequest : pb::IMessage<PlanSourceRouteRequest>
    , pb::IBufferMessage
{
  /// <summary>
  /// The factory lambda supplies the empty instance that each parse then fills by merging the input
  /// into it.
  /// </summary>
  private static readonly pb::MessageParser<PlanSourceRouteRequest> _parser = new pb::MessageParser<PlanSourceRouteRequest>(() => new PlanSourceRouteRequest());
  /// <summary>
  /// Stays null until a tag this class does not handle is read, which is why each use either checks
  /// for null or goes through UnknownFieldSet helpers that take the possibly null set.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<PlanSourceRouteRequest> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 3 is this message's position in the SystemReflection file descriptor's message list;
    // reordering messages there would point this at the wrong type.
    get { return SystemReflection.Descriptor.MessageTypes[3]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PlanSourceRouteRequest() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PlanSourceRouteRequest(PlanSourceRouteRequest other) : this() {
    // Strings are immutable, so copying references is enough for an independent copy; only the
    // unknown fields go through an explicit Clone.
    userData_ = other.userData_;
    sourceAddress_ = other.sourceAddress_;
    gateway_ = other.gateway_;
    peerAddress_ = other.peerAddress_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PlanSourceRouteRequest Clone() {
    return new PlanSourceRouteRequest(this);
  }

  /// <summary>Field number for the "userData" field.</summary>
  public const int UserDataFieldNumber = 1;
  private int userData_;
  /// <summary>
  /// 用户自定义数据
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int UserData {
    get { return userData_; }
    set {
      userData_ = value;
    }
  }

  /// <summary>Field number for the "sourceAddress" field.</summary>
  public const int SourceAddressFieldNumber = 2;
  /// <summary>
  /// Strings start empty rather than null, and every setter rejects null, so later code can read
  /// Length without a null check.
  /// </summary>
  private string sourceAddress_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string SourceAddress {
    get { return sourceAddress_; }
    set {
      // CheckNotNull throws ArgumentNullException for null; to clear the field, assign the empty
      // string instead.
      sourceAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "gateway" field.</summary>
  public const int GatewayFieldNumber = 3;
  private string gateway_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Gateway {
    get { return gateway_; }
    set {
      gateway_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "peerAddress" field.</summary>
  public const int PeerAddressFieldNumber = 4;
  private string peerAddress_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string PeerAddress {
    get { return peerAddress_; }
    set {
      peerAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    // The as-cast yields null for a different type or a null argument, which the typed overload
    // turns into false.
    return Equals(other as PlanSourceRouteRequest);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(PlanSourceRouteRequest other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Fields are compared in field-number order, with strings compared by content; the static
    // Equals on the unknown sets treats two nulls as equal.
    if (UserData != other.UserData) return false;
    if (SourceAddress != other.SourceAddress) return false;
    if (Gateway != other.Gateway) return false;
    if (PeerAddress != other.PeerAddress) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Defaults add nothing, so equal messages hash equally and an all-default one hashes to 1.
    // Because XOR ignores order, Gateway "a" with PeerAddress "b" hashes the same as the swapped
    // pair; Equals tells them apart.
    int hash = 1;
    if (UserData != 0) hash ^= UserData.GetHashCode();
    if (SourceAddress.Length != 0) hash ^= SourceAddress.GetHashCode();
    if (Gateway.Length != 0) hash ^= Gateway.GetHashCode();
    if (PeerAddress.Length != 0) hash ^= PeerAddress.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    // Renders the message as JSON for diagnostics; the class's DebuggerDisplay attribute shows
    // this same text.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // The stream calls back into InternalWriteTo below to emit the fields.
    output.WriteRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // A raw tag is the field number shifted left three bits plus the wire type: 8 = (1<<3)|0 for
    // the varint int, and 18, 26 and 34 = (2, 3, 4 << 3)|2 for length-delimited strings. A zero
    // UserData is not written, so on the wire it cannot be told apart from an absent one.
    if (UserData != 0) {
      output.WriteRawTag(8);
      output.WriteInt32(UserData);
    }
    if (SourceAddress.Length != 0) {
      output.WriteRawTag(18);
      output.WriteString(SourceAddress);
    }
    if (Gateway.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(Gateway);
    }
    if (PeerAddress.Length != 0) {
      output.WriteRawTag(34);
      output.WriteString(PeerAddress);
    }
    if (_unknownFields != null) {
      // Unknown fields are written after all known ones, in the form they were read.
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (UserData != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(UserData);
    }
    if (SourceAddress.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(SourceAddress);
    }
    if (Gateway.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Gateway);
    }
    if (PeerAddress.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(PeerAddress);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(PlanSourceRouteRequest other) {
    // A null source is ignored rather than rejected.
    if (other == null) {
      return;
    }
    // Only non-default values overwrite. If this Gateway is "a" and other's is empty, it stays
    // "a", so a merge can set a field but never clear it.
    if (other.UserData != 0) {
      UserData = other.UserData;
    }
    if (other.SourceAddress.Length != 0) {
      SourceAddress = other.SourceAddress;
    }
    if (other.Gateway.Length != 0) {
      Gateway = other.Gateway;
    }
    if (other.PeerAddress.Length != 0) {
      PeerAddress = other.PeerAddress;
    }
    // Unknown fields from both messages are combined, and the helper returns the set to keep,
    // which may be null if neither side has any.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    // The stream calls back into InternalMergeFrom with a parse context.
    input.ReadRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of input, which ends the loop. Values merge into the existing
    // state, so a field that appears twice keeps its last value.
    while ((tag = input.ReadTag()) != 0) {
    // Wire type 4 marks an end-group tag, and returning here lets an enclosing group's parse
    // resume where it expects.
    if ((tag & 7) == 4) {
      // Abort on any end group tag.
      return;
    }
    switch(tag) {
        default:
          // Any unlisted tag, including a known field number with an unexpected wire type such as
          // 10 for field 1, is stored in _unknownFields rather than failing the parse.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 8: {
          UserData = input.ReadInt32();
          break;
        }
        case 18: {
          // The payload is length-prefixed UTF-8, and the value replaces any earlier one.
          SourceAddress = input.ReadString();
          break;
        }
        case 26: {
          Gateway = input.ReadString();
          break;
        }
        case 34: {
          PeerAddress = input.ReadString();
          break;
        }
      }
    }
  }

}

/// <summary>
/// 申请静态路由请求
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class ApplySourceRouteRequest : pb::IMessage<ApplySourceRouteRequest>
    , pb::IBufferMessage
{
  /// <summary>
  /// Same layout and behaviour as PlanSourceRouteRequest plus RequestedBy at field 5. Since field
  /// numbers 1–4 match, bytes from this message parse into PlanSourceRouteRequest, with field 5
  /// landing among its unknown fields.
  /// </summary>
  private static readonly pb::MessageParser<ApplySourceRouteRequest> _parser = new pb::MessageParser<ApplySourceRouteRequest>(() => new ApplySourceRouteRequest());
  private pb::UnknownFieldSet _unknownFields;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<ApplySourceRouteRequest> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 4 follows PlanSourceRouteRequest's index 3 in the file descriptor's message list.
    get { return SystemReflection.Descriptor.MessageTypes[4]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ApplySourceRouteRequest() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ApplySourceRouteRequest(ApplySourceRouteRequest other) : this() {
    userData_ = other.userData_;
    sourceAddress_ = other.sourceAddress_;
    gateway_ = other.gateway_;
    peerAddress_ = other.peerAddress_;
    // Every field has to be copied here; any field left out would be lost by Clone.
    requestedBy_ = other.requestedBy_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ApplySourceRouteRequest Clone() {
    return new ApplySourceRouteRequest(this);
  }

  /// <summary>Field number for the "userData" field.</summary>
  public const int UserDataFieldNumber = 1;
  private int userData_;
  /// <summary>
  /// 用户自定义数据
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int UserData {
    get { return userData_; }
    set {
      userData_ = value;
    }
  }

  /// <summary>Field number for the "sourceAddress" field.</summary>
  public const int SourceAddressFieldNumber = 2;
  private string sourceAddress_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string SourceAddress {
    get { return sourceAddress_; }
    set {
      sourceAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "gateway" field.</summary>
  public const int GatewayFieldNumber = 3;
  private string gateway_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Gateway {
    get { return gateway_; }
    set {
      gateway_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "peerAddress" field.</summary>
  public const int PeerAddressFieldNumber = 4;
  private string peerAddress_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string PeerAddress {
    get { return peerAddress_; }
    set {
      peerAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "requestedBy" field.</summary>
  public const int RequestedByFieldNumber = 5;
  /// <summary>
  /// Empty by default like the other strings, so it is omitted on the wire until set to non-empty
  /// text.
  /// </summary>
  private string requestedBy_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string RequestedBy {
    get { return requestedBy_; }
    set {
      requestedBy_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as ApplySourceRouteRequest);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(ApplySourceRouteRequest other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (UserData != other.UserData) return false;
    if (SourceAddress != other.SourceAddress) return false;
    if (Gateway != other.Gateway) return false;
    if (PeerAddress != other.PeerAddress) return false;
    // RequestedBy takes part in equality, so two requests that differ only in it are not equal.
    if (RequestedBy != other.RequestedBy) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    if (UserData != 0) hash ^= UserData.GetHashCode();
    if (SourceAddress.Length != 0) hash ^= SourceAddress.GetHashCode();
    if (Gateway.Length != 0) hash ^= Gateway.GetHashCode();
    if (PeerAddress.Length != 0) hash ^= PeerAddress.GetHashCode();
    // Like the other strings, an empty RequestedBy leaves the hash untouched, which keeps the hash
    // consistent with Equals.
    if (RequestedBy.Length != 0) hash ^= RequestedBy.GetHashCode();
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
    output.WriteRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (UserData != 0) {
      output.WriteRawTag(8);
      output.WriteInt32(UserData);
    }
    if (SourceAddress.Length != 0) {
      output.WriteRawTag(18);
      output.WriteString(SourceAddress);
    }
    if (Gateway.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(Gateway);
    }
    if (PeerAddress.Length != 0) {
      output.WriteRawTag(34);
      output.WriteString(PeerAddress);
    }
    if (RequestedBy.Length != 0) {
      // 42 = (5<<3)|2, meaning field 5, length-delimited.
      output.WriteRawTag(42);
      output.WriteString(RequestedBy);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (UserData != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(UserData);
    }
    if (SourceAddress.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(SourceAddress);
    }
    if (Gateway.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Gateway);
    }
    if (PeerAddress.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(PeerAddress);
    }
    if (RequestedBy.Length != 0) {
      // Same cost rule as the other strings: "ops" would add 1 + 1 + 3 = 5 bytes.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(RequestedBy);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(ApplySourceRouteRequest other) {
    if (other == null) {
      return;
    }
    if (other.UserData != 0) {
      UserData = other.UserData;
    }
    if (other.SourceAddress.Length != 0) {
      SourceAddress = other.SourceAddress;
    }
    if (other.Gateway.Length != 0) {
      Gateway = other.Gateway;
    }
    if (other.PeerAddress.Length != 0) {
      PeerAddress = other.PeerAddress;
    }
    if (other.RequestedBy.Length != 0) {
      // Same merge rule: an empty RequestedBy in other keeps this message's value.
      RequestedBy = other.RequestedBy;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
    // Same end-group check as in PlanSourceRouteRequest.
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
        case 18: {
          SourceAddress = input.ReadString();
          break;
        }
        case 26: {
          Gateway = input.ReadString();
          break;
        }
        case 34: {
          PeerAddress = input.ReadString();
          break;
        }
        // Only this class recognises tag 42; PlanSourceRouteRequest keeps it as an unknown field.
        case 42: {
          RequestedBy = input.ReadString();
          break;
        }
      }
    }
  }

}

#endregion

}

#endregion Designer generated code
