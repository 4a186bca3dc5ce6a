/*
 * Defines two protobuf message types on Google.Protobuf: a route response and a request to remove
 * a route. The response holds a status, error text, apply flags, an optional nested route and
 * three string lists. The request holds user data, an address and a requester. Writing goes
 * WriteTo → CodedOutputStream.WriteRawMessage → InternalWriteTo, and reading goes
 * MergeFrom(CodedInputStream) → ReadRawMessage → InternalMergeFrom, so the explicit IBufferMessage
 * members hold the actual encoding. Fields at their default (zero, false, empty string, null
 * route, empty list) are skipped when writing, sizing, hashing and merging. Tags the read switch
 * does not know are kept in _unknownFields and written back out.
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
  /// Makes the debugger show the JSON text from ToString, with nq dropping the surrounding quotes.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class SourceRouteResponse : pb::IMessage<SourceRouteResponse>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory builds a fresh empty message for every parse, so two parsed
    /// results never share fields or lists.
    /// </summary>
    private static readonly pb::MessageParser<SourceRouteResponse> _parser = new pb::MessageParser<SourceRouteResponse>(() => new SourceRouteResponse());
    /// <summary>
    /// Holds wire fields whose tag InternalMergeFrom does not recognise. It stays null until the
    /// first such field arrives, so writing, sizing and hashing test it for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<SourceRouteResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 5 is this message's position in the message list of the descriptor exposed by
      // SystemReflection; the request type below uses 6 from the same list.
      get { return global::ValbeLia.Protos.SystemReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SourceRouteResponse() {
    }

    /// <summary>
    /// Copies every field. Scalars and strings are copied by assignment, which is enough because
    /// strings are immutable. The nested route is copied by calling its Clone, with null staying
    /// null. Each list is copied by RepeatedField.Clone, so adding to the copy's list leaves the
    /// source's list unchanged.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SourceRouteResponse(SourceRouteResponse other) : this() {
      userData_ = other.userData_;
      status_ = other.status_;
      error_ = other.error_;
      supported_ = other.supported_;
      canApply_ = other.canApply_;
      cannotApplyReason_ = other.cannotApplyReason_;
      route_ = other.route_ != null ? other.route_.Clone() : null;
      detectedGateways_ = other.detectedGateways_.Clone();
      commands_ = other.commands_.Clone();
      removeCommands_ = other.removeCommands_.Clone();
      currentRoute_ = other.currentRoute_;
      currentRouteProblem_ = other.currentRouteProblem_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Goes through the copy constructor, so the clone and its source never share a list object.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SourceRouteResponse Clone() {
      return new SourceRouteResponse(this);
    }

    /// <summary>Field number for the "user_data" field.</summary>
    public const int UserDataFieldNumber = 1;
    /// <summary>
    /// Plain int32 on field 1. A value of 0 counts as unset, so it is never written and never
    /// overrides another message's value in MergeFrom.
    /// </summary>
    private int userData_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int UserData {
      get { return userData_; }
      set {
        userData_ = value;
      }
    }

    /// <summary>Field number for the "status" field.</summary>
    public const int StatusFieldNumber = 2;
    /// <summary>
    /// Starts at ActionStatusUnknown, but write, size, hash and merge test Status against the
    /// number 0 rather than this name, so whichever status has number 0 is treated as unset.
    /// </summary>
    private global::ValbeLia.Protos.SystemActionStatus status_ = global::ValbeLia.Protos.SystemActionStatus.ActionStatusUnknown;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.SystemActionStatus Status {
      get { return status_; }
      set {
        status_ = value;
      }
    }

    /// <summary>Field number for the "error" field.</summary>
    public const int ErrorFieldNumber = 3;
    private string error_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Error {
      get { return error_; }
      set {
        // CheckNotNull makes a null assignment throw ArgumentNullException. Unset strings
        // therefore hold the empty string and never null, which lets the Length checks elsewhere
        // run without null tests.
        error_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "supported" field.</summary>
    public const int SupportedFieldNumber = 4;
    private bool supported_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Supported {
      get { return supported_; }
      set {
        supported_ = value;
      }
    }

    /// <summary>Field number for the "can_apply" field.</summary>
    public const int CanApplyFieldNumber = 5;
    private bool canApply_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool CanApply {
      get { return canApply_; }
      set {
        canApply_ = value;
      }
    }

    /// <summary>Field number for the "cannot_apply_reason" field.</summary>
    public const int CannotApplyReasonFieldNumber = 6;
    private string cannotApplyReason_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CannotApplyReason {
      get { return cannotApplyReason_; }
      set {
        cannotApplyReason_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "route" field.</summary>
    public const int RouteFieldNumber = 7;
    /// <summary>
    /// Nested message on field 7. It is the only field here whose unset state is null rather than a
    /// default value, so every use checks route_ for null.
    /// </summary>
    private global::ValbeLia.Protos.SourceRoute route_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.SourceRoute Route {
      get { return route_; }
      set {
        route_ = value;
      }
    }

    /// <summary>Field number for the "detected_gateways" field.</summary>
    public const int DetectedGatewaysFieldNumber = 8;
    /// <summary>
    /// Codec for the elements of repeated string field 8. The value 66 is the full wire tag, (8
    /// &lt;&lt; 3) | 2 for length-delimited, and it is written in front of every element.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_detectedGateways_codec
        = pb::FieldCodec.ForString(66);
    /// <summary>
    /// Readonly and exposed by a getter only: callers add to or clear this list in place and cannot
    /// replace it with another list or null.
    /// </summary>
    private readonly pbc::RepeatedField<string> detectedGateways_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> DetectedGateways {
      get { return detectedGateways_; }
    }

    /// <summary>Field number for the "commands" field.</summary>
    public const int CommandsFieldNumber = 9;
    /// <summary>
    /// Same shape as the gateway codec, for field 9: tag 74 is (9 &lt;&lt; 3) | 2.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_commands_codec
        = pb::FieldCodec.ForString(74);
    private readonly pbc::RepeatedField<string> commands_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> Commands {
      get { return commands_; }
    }

    /// <summary>Field number for the "remove_commands" field.</summary>
    public const int RemoveCommandsFieldNumber = 10;
    /// <summary>
    /// Codec for field 10: tag 82 is (10 &lt;&lt; 3) | 2.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_removeCommands_codec
        = pb::FieldCodec.ForString(82);
    private readonly pbc::RepeatedField<string> removeCommands_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> RemoveCommands {
      get { return removeCommands_; }
    }

    /// <summary>Field number for the "current_route" field.</summary>
    public const int CurrentRouteFieldNumber = 11;
    private string currentRoute_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CurrentRoute {
      get { return currentRoute_; }
      set {
        currentRoute_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "current_route_problem" field.</summary>
    public const int CurrentRouteProblemFieldNumber = 12;
    private bool currentRouteProblem_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool CurrentRouteProblem {
      get { return currentRouteProblem_; }
      set {
        currentRouteProblem_ = value;
      }
    }

    /// <summary>
    /// Delegates to the typed overload. Any object that is not a SourceRouteResponse becomes null
    /// there and compares unequal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as SourceRouteResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SourceRouteResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares fields in declaration order and stops at the first difference. Route uses
      // object.Equals, so two null routes match and a null route never matches a set one. The
      // lists compare element by element, in order.
      if (UserData != other.UserData) return false;
      if (Status != other.Status) return false;
      if (Error != other.Error) return false;
      if (Supported != other.Supported) return false;
      if (CanApply != other.CanApply) return false;
      if (CannotApplyReason != other.CannotApplyReason) return false;
      if (!object.Equals(Route, other.Route)) return false;
      if(!detectedGateways_.Equals(other.detectedGateways_)) return false;
      if(!commands_.Equals(other.commands_)) return false;
      if(!removeCommands_.Equals(other.removeCommands_)) return false;
      if (CurrentRoute != other.CurrentRoute) return false;
      if (CurrentRouteProblem != other.CurrentRouteProblem) return false;
      // Unknown fields count too, so two messages with the same known fields but different unread
      // extras are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each field not at its default, so an unset field adds
      // nothing, in line with Equals treating it like its default. The three lists are always
      // folded in, even when empty. XOR can cancel two equal hashes, which only adds collisions.
      int hash = 1;
      if (UserData != 0) hash ^= UserData.GetHashCode();
      if (Status != 0) hash ^= Status.GetHashCode();
      if (Error.Length != 0) hash ^= Error.GetHashCode();
      if (Supported != false) hash ^= Supported.GetHashCode();
      if (CanApply != false) hash ^= CanApply.GetHashCode();
      if (CannotApplyReason.Length != 0) hash ^= CannotApplyReason.GetHashCode();
      if (route_ != null) hash ^= Route.GetHashCode();
      hash ^= detectedGateways_.GetHashCode();
      hash ^= commands_.GetHashCode();
      hash ^= removeCommands_.GetHashCode();
      if (CurrentRoute.Length != 0) hash ^= CurrentRoute.GetHashCode();
      if (CurrentRouteProblem != false) hash ^= CurrentRouteProblem.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // JsonFormatter gives the JSON text of the message; this is also what the debugger display
      // on the class shows.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo below, so the encoding lives in that one
      // place.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each present field is written as a one-byte tag, (field number << 3) | wire type, followed
      // by its value. Tag 8 is field 1 as a varint, 16 is field 2, 26 is field 3 length-delimited,
      // and 32 and 40 are fields 4 and 5 as varints.
      if (UserData != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(UserData);
      }
      if (Status != 0) {
        output.WriteRawTag(16);
        output.WriteEnum((int) Status);
      }
      if (Error.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Error);
      }
      if (Supported != false) {
        output.WriteRawTag(32);
        output.WriteBool(Supported);
      }
      if (CanApply != false) {
        output.WriteRawTag(40);
        output.WriteBool(CanApply);
      }
      if (CannotApplyReason.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(CannotApplyReason);
      }
      // 58 is field 7 length-delimited; WriteMessage puts the route's byte length before its
      // bytes.
      if (route_ != null) {
        output.WriteRawTag(58);
        output.WriteMessage(Route);
      }
      // Each list writes one tag and one length-prefixed string per element using its codec's tag;
      // an empty list writes nothing.
      detectedGateways_.WriteTo(ref output, _repeated_detectedGateways_codec);
      commands_.WriteTo(ref output, _repeated_commands_codec);
      removeCommands_.WriteTo(ref output, _repeated_removeCommands_codec);
      if (CurrentRoute.Length != 0) {
        // 90 is field 11 length-delimited and 96 is field 12 as a varint.
        output.WriteRawTag(90);
        output.WriteString(CurrentRoute);
      }
      if (CurrentRouteProblem != false) {
        output.WriteRawTag(96);
        output.WriteBool(CurrentRouteProblem);
      }
      if (_unknownFields != null) {
        // Unknown fields go out last, so a message that passes through this class keeps data it
        // could not read.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must add up to exactly the bytes InternalWriteTo writes, under the same conditions. Every
      // tag here costs one byte because all field numbers are 15 or below, which keeps each tag
      // under 128.
      int size = 0;
      if (UserData != 0) {
        // Negative int32 values take a 10-byte varint. UserData = -1 therefore adds 1 + 10 = 11
        // bytes, while UserData = 5 adds 1 + 1 = 2.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(UserData);
      }
      if (Status != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Status);
      }
      if (Error.Length != 0) {
        // ComputeStringSize counts the UTF-8 bytes plus their length prefix: Error = "abc" adds 1
        // + (1 + 3) = 5.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Error);
      }
      if (Supported != false) {
        // A true bool takes one tag byte plus one value byte.
        size += 1 + 1;
      }
      if (CanApply != false) {
        size += 1 + 1;
      }
      if (CannotApplyReason.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CannotApplyReason);
      }
      if (route_ != null) {
        // ComputeMessageSize includes the length prefix in front of the route's own encoded size.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Route);
      }
      // Each list adds a tag byte plus a length-prefixed string per element. For DetectedGateways
      // of "a" and "bc" that is (1 + 1 + 1) + (1 + 1 + 2) = 7.
      size += detectedGateways_.CalculateSize(_repeated_detectedGateways_codec);
      size += commands_.CalculateSize(_repeated_commands_codec);
      size += removeCommands_.CalculateSize(_repeated_removeCommands_codec);
      if (CurrentRoute.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CurrentRoute);
      }
      if (CurrentRouteProblem != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SourceRouteResponse other) {
      // A null other changes nothing. Scalars and strings are copied only when other holds a
      // non-default value, so merging can set a field but never reset one back to zero, false or
      // empty.
      if (other == null) {
        return;
      }
      if (other.UserData != 0) {
        UserData = other.UserData;
      }
      if (other.Status != 0) {
        Status = other.Status;
      }
      if (other.Error.Length != 0) {
        Error = other.Error;
      }
      if (other.Supported != false) {
        Supported = other.Supported;
      }
      if (other.CanApply != false) {
        CanApply = other.CanApply;
      }
      if (other.CannotApplyReason.Length != 0) {
        CannotApplyReason = other.CannotApplyReason;
      }
      // A present route is merged field by field into this message's route rather than replacing
      // it. An empty route is created first if this message has none.
      if (other.route_ != null) {
        if (route_ == null) {
          Route = new global::ValbeLia.Protos.SourceRoute();
        }
        Route.MergeFrom(other.Route);
      }
      // Lists are appended, not replaced: merging ["a"] into ["b"] gives ["b", "a"].
      detectedGateways_.Add(other.detectedGateways_);
      commands_.Add(other.commands_);
      removeCommands_.Add(other.removeCommands_);
      if (other.CurrentRoute.Length != 0) {
        CurrentRoute = other.CurrentRoute;
      }
      if (other.CurrentRouteProblem != false) {
        CurrentRouteProblem = other.CurrentRouteProblem;
      }
      // Unknown fields from other are added to this message's set, which is created if it was
      // null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage drives InternalMergeFrom. Reading into a message that already holds values
      // lays the parsed fields on top of them instead of starting from empty.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // An unrecognised tag is stored in _unknownFields instead of failing. This includes a
            // known field number arriving with an unexpected wire type, because the switch matches
            // whole tags.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            UserData = input.ReadInt32();
            break;
          }
          case 16: {
            // The number is cast straight to the enum, so a value with no named member is kept as
            // that bare number.
            Status = (global::ValbeLia.Protos.SystemActionStatus) input.ReadEnum();
            break;
          }
          case 26: {
            Error = input.ReadString();
            break;
          }
          case 32: {
            Supported = input.ReadBool();
            break;
          }
          case 40: {
            CanApply = input.ReadBool();
            break;
          }
          case 50: {
            CannotApplyReason = input.ReadString();
            break;
          }
          case 58: {
            // If field 7 appears more than once, later occurrences merge into the route built from
            // the earlier ones.
            if (route_ == null) {
              Route = new global::ValbeLia.Protos.SourceRoute();
            }
            input.ReadMessage(Route);
            break;
          }
          case 66: {
            // Reads the string at this tag and any directly following strings with the same tag,
            // appending them in wire order.
            detectedGateways_.AddEntriesFrom(ref input, _repeated_detectedGateways_codec);
            break;
          }
          case 74: {
            commands_.AddEntriesFrom(ref input, _repeated_commands_codec);
            break;
          }
          case 82: {
            removeCommands_.AddEntriesFrom(ref input, _repeated_removeCommands_codec);
            break;
          }
          case 90: {
            CurrentRoute = input.ReadString();
            break;
          }
          case 96: {
            CurrentRouteProblem = input.ReadBool();
            break;
          }
        }
      }
    }
  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class RemoveSourceRouteRequest : pb::IMessage<RemoveSourceRouteRequest>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<RemoveSourceRouteRequest> _parser = new pb::MessageParser<RemoveSourceRouteRequest>(() => new RemoveSourceRouteRequest());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RemoveSourceRouteRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Position 6 in the same descriptor message list that gives the response type position 5.
      get { return global::ValbeLia.Protos.SystemReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemoveSourceRouteRequest() {
    }

    /// <summary>
    /// All three fields are either an int or an immutable string, so plain assignment yields an
    /// independent copy; unknown fields go through UnknownFieldSet.Clone.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemoveSourceRouteRequest(RemoveSourceRouteRequest other) : this() {
      userData_ = other.userData_;
      sourceAddress_ = other.sourceAddress_;
      requestedBy_ = other.requestedBy_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemoveSourceRouteRequest Clone() {
      return new RemoveSourceRouteRequest(this);
    }

    /// <summary>Field number for the "user_data" field.</summary>
    public const int UserDataFieldNumber = 1;
    private int userData_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int UserData {
      get { return userData_; }
      set {
        userData_ = value;
      }
    }

    /// <summary>Field number for the "source_address" field.</summary>
    public const int SourceAddressFieldNumber = 2;
    /// <summary>
    /// Like every string here, it is set through a null check. Empty means unset and is left out on
    /// the wire.
    /// </summary>
    private string sourceAddress_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SourceAddress {
      get { return sourceAddress_; }
      set {
        sourceAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "requested_by" field.</summary>
    public const int RequestedByFieldNumber = 3;
    private string requestedBy_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string RequestedBy {
      get { return requestedBy_; }
      set {
        requestedBy_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RemoveSourceRouteRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RemoveSourceRouteRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares the three fields by value, then the unknown fields; the first difference returns
      // false.
      if (UserData != other.UserData) return false;
      if (SourceAddress != other.SourceAddress) return false;
      if (RequestedBy != other.RequestedBy) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Fields at their defaults leave the starting value untouched, so an empty request with no
      // unknown fields hashes to 1.
      int hash = 1;
      if (UserData != 0) hash ^= UserData.GetHashCode();
      if (SourceAddress.Length != 0) hash ^= SourceAddress.GetHashCode();
      if (RequestedBy.Length != 0) hash ^= RequestedBy.GetHashCode();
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
      // Tags 8, 18 and 26 are fields 1, 2 and 3: one varint followed by two length-delimited
      // strings.
      if (UserData != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(UserData);
      }
      if (SourceAddress.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(SourceAddress);
      }
      if (RequestedBy.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(RequestedBy);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Mirrors InternalWriteTo. A request with UserData 7, SourceAddress "ab" and an empty
      // RequestedBy sizes to (1 + 1) + (1 + 1 + 2) = 6 bytes.
      int size = 0;
      if (UserData != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(UserData);
      }
      if (SourceAddress.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SourceAddress);
      }
      if (RequestedBy.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RequestedBy);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RemoveSourceRouteRequest other) {
      // Same rule as the response merge: only non-default values in other overwrite this request's
      // fields, and a null other changes nothing.
      if (other == null) {
        return;
      }
      if (other.UserData != 0) {
        UserData = other.UserData;
      }
      if (other.SourceAddress.Length != 0) {
        SourceAddress = other.SourceAddress;
      }
      if (other.RequestedBy.Length != 0) {
        RequestedBy = other.RequestedBy;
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
      // Loops until ReadTag gives 0 at end of input. Tags other than 8, 18 and 26 go to
      // _unknownFields through the default branch.
      while ((tag = input.ReadTag()) != 0) {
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
