/*
 * Holds one automation action as a Protocol Buffers message: a type enum and a delay in
 * milliseconds, plus an "action" oneof in which at most one of twelve payload messages is set at a
 * time. The oneof is stored as a single object field paired with a case marker. The oneof
 * properties, Equals, GetHashCode, the writer, the size calculation and both merge paths all
 * branch on that marker. Writing goes through the library's CodedOutputStream, which calls back
 * into InternalWriteTo, and parsing goes through Parser or CodedInputStream, which call back into
 * InternalMergeFrom. Fields the parser does not recognise are kept in an unknown-field set and
 * written back out, so a parse-then-write round trip keeps them.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>
  /// The debugger shows the ToString result, the JSON diagnostic text, without surrounding quotes.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class AutomationAction : pb::IMessage<AutomationAction>, pb::IBufferMessage {
    /// <summary>
    /// One shared parser whose factory lambda creates a fresh, empty AutomationAction for each
    /// parse, so parsed messages never share state through it.
    /// </summary>
    private static readonly pb::MessageParser<AutomationAction> _parser = new pb::MessageParser<AutomationAction>(() => new AutomationAction());
    /// <summary>
    /// Stays null until an unrecognised field is parsed or merged in; GetHashCode, InternalWriteTo
    /// and CalculateSize each check for null before using it.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<AutomationAction> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Looks the descriptor up by position, index 22 in the message list of
      // AutomationReflection.Descriptor, so it depends on the order of messages in that
      // descriptor.
      get { return global::ValbeLia.Protos.AutomationReflection.Descriptor.MessageTypes[22]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Explicit interface member, so code working through IMessage gets the same descriptor as
      // the static property.
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AutomationAction() {
    }

    /// <summary>
    /// Deep copy: scalars are copied by value, only the active oneof member is cloned rather than
    /// shared, and unknown fields are cloned too, so changing the copy never changes other. When
    /// other.ActionCase is None no branch runs and the copy keeps the None case.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AutomationAction(AutomationAction other) : this() {
      type_ = other.type_;
      delayMs_ = other.delayMs_;
      // Assigning through the property sets action_ and actionCase_ together, so the copy's case
      // always matches the source's.
      switch (other.ActionCase) {
        case ActionOneofCase.HttpRequest:
          HttpRequest = other.HttpRequest.Clone();
          break;
        case ActionOneofCase.SipDial:
          SipDial = other.SipDial.Clone();
          break;
        case ActionOneofCase.SipHangup:
          SipHangup = other.SipHangup.Clone();
          break;
        case ActionOneofCase.AudioFilePlay:
          AudioFilePlay = other.AudioFilePlay.Clone();
          break;
        case ActionOneofCase.AudioFileStop:
          AudioFileStop = other.AudioFileStop.Clone();
          break;
        case ActionOneofCase.RecordingStart:
          RecordingStart = other.RecordingStart.Clone();
          break;
        case ActionOneofCase.RecordingStop:
          RecordingStop = other.RecordingStop.Clone();
          break;
        case ActionOneofCase.PanelKey:
          PanelKey = other.PanelKey.Clone();
          break;
        case ActionOneofCase.PartyLine:
          PartyLine = other.PartyLine.Clone();
          break;
        case ActionOneofCase.Tone:
          Tone = other.Tone.Clone();
          break;
        case ActionOneofCase.Notification:
          Notification = other.Notification.Clone();
          break;
        case ActionOneofCase.Transcriber:
          Transcriber = other.Transcriber.Clone();
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Returns a new instance built by the copy constructor; later changes to it, including to its
    /// nested payload, do not reach this message.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AutomationAction Clone() {
      return new AutomationAction(this);
    }

    /// <summary>Field number for the "type" field.</summary>
    public const int TypeFieldNumber = 1;
    /// <summary>
    /// Set without range checks, so a parsed integer that names no ActionType member is kept as
    /// that raw value and written back unchanged.
    /// </summary>
    private global::ValbeLia.Protos.ActionType type_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.ActionType Type {
      get { return type_; }
      set {
        type_ = value;
      }
    }

    /// <summary>Field number for the "delayMs" field.</summary>
    public const int DelayMsFieldNumber = 2;
    /// <summary>
    /// Any int is accepted, including negatives. A negative int32 takes ten varint bytes on the
    /// wire.
    /// </summary>
    private int delayMs_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int DelayMs {
      get { return delayMs_; }
      set {
        delayMs_ = value;
      }
    }

    /// <summary>Field number for the "httpRequest" field.</summary>
    public const int HttpRequestFieldNumber = 3;
    /// <summary>
    /// The getter returns null whenever another oneof member is active, not only when nothing is
    /// set. Assigning a value makes HttpRequest the active case and drops whatever member was held
    /// before. Assigning null clears the oneof to None even when a different member was active.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.HttpRequestAction HttpRequest {
      get { return actionCase_ == ActionOneofCase.HttpRequest ? (global::ValbeLia.Protos.HttpRequestAction) action_ : null; }
      set {
        action_ = value;
        actionCase_ = value == null ? ActionOneofCase.None : ActionOneofCase.HttpRequest;
      }
    }

    /// <summary>Field number for the "sipDial" field.</summary>
    public const int SipDialFieldNumber = 4;
    /// <summary>
    /// Same oneof rules as HttpRequest; as field 4 it is written with tag 34, that is (4 &lt;&lt;
    /// 3) | 2 for a length-delimited value.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.SipDialAction SipDial {
      get { return actionCase_ == ActionOneofCase.SipDial ? (global::ValbeLia.Protos.SipDialAction) action_ : null; }
      set {
        action_ = value;
        actionCase_ = value == null ? ActionOneofCase.None : ActionOneofCase.SipDial;
      }
    }

    /// <summary>Field number for the "sipHangup" field.</summary>
    public const int SipHangupFieldNumber = 5;
    /// <summary>
    /// Same oneof rules as HttpRequest; field 5, tag (5 &lt;&lt; 3) | 2 = 42.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.SipHangupAction SipHangup {
      get { return actionCase_ == ActionOneofCase.SipHangup ? (global::ValbeLia.Protos.SipHangupAction) action_ : null; }
      set {
        action_ = value;
        actionCase_ = value == null ? ActionOneofCase.None : ActionOneofCase.SipHangup;
      }
    }

    /// <summary>Field number for the "audioFilePlay" field.</summary>
    public const int AudioFilePlayFieldNumber = 6;
    /// <summary>
    /// Same oneof rules as HttpRequest; field 6, tag (6 &lt;&lt; 3) | 2 = 50.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.AudioFilePlayAction AudioFilePlay {
      get { return actionCase_ == ActionOneofCase.AudioFilePlay ? (global::ValbeLia.Protos.AudioFilePlayAction) action_ : null; }
      set {
        action_ = value;
        actionCase_ = value == null ? ActionOneofCase.None : ActionOneofCase.AudioFilePlay;
      }
    }

    /// <summary>Field number for the "audioFileStop" field.</summary>
    public const int AudioFileStopFieldNumber = 7;
    /// <summary>
    /// Same oneof rules as HttpRequest; field 7, tag (7 &lt;&lt; 3) | 2 = 58.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.AudioFileStopAction AudioFileStop {
      get { return actionCase_ == ActionOneofCase.AudioFileStop ? (global::ValbeLia.Protos.AudioFileStopAction) action_ : null; }
      set {
        action_ = value;
        actionCase_ = value == null ? ActionOneofCase.None : ActionOneofCase.AudioFileStop;
      }
    }

    /// <summary>Field number for the "recordingStart" field.</summary>
    public const int RecordingStartFieldNumber = 8;
    /// <summary>
    /// Same oneof rules as HttpRequest; field 8, tag (8 &lt;&lt; 3) | 2 = 66.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.RecordingStartAction RecordingStart {
      get { return actionCase_ == ActionOneofCase.RecordingStart ? (global::ValbeLia.Protos.RecordingStartAction) action_ : null; }
      set {
        action_ = value;
        actionCase_ = value == null ? ActionOneofCase.None : ActionOneofCase.RecordingStart;
      }
    }

    /// <summary>Field number for the "recordingStop" field.</summary>
    public const int RecordingStopFieldNumber = 9;
    /// <summary>
    /// Same oneof rules as HttpRequest; field 9, tag (9 &lt;&lt; 3) | 2 = 74.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.RecordingStopAction RecordingStop {
      get { return actionCase_ == ActionOneofCase.RecordingStop ? (global::ValbeLia.Protos.RecordingStopAction) action_ : null; }
      set {
        action_ = value;
        actionCase_ = value == null ? ActionOneofCase.None : ActionOneofCase.RecordingStop;
      }
    }

    /// <summary>Field number for the "panelKey" field.</summary>
    public const int PanelKeyFieldNumber = 10;
    /// <summary>
    /// Same oneof rules as HttpRequest; field 10, tag (10 &lt;&lt; 3) | 2 = 82.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.PanelKeyAction PanelKey {
      get { return actionCase_ == ActionOneofCase.PanelKey ? (global::ValbeLia.Protos.PanelKeyAction) action_ : null; }
      set {
        action_ = value;
        actionCase_ = value == null ? ActionOneofCase.None : ActionOneofCase.PanelKey;
      }
    }

    /// <summary>Field number for the "partyLine" field.</summary>
    public const int PartyLineFieldNumber = 11;
    /// <summary>
    /// Same oneof rules as HttpRequest; field 11, tag (11 &lt;&lt; 3) | 2 = 90.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.PartyLineAction PartyLine {
      get { return actionCase_ == ActionOneofCase.PartyLine ? (global::ValbeLia.Protos.PartyLineAction) action_ : null; }
      set {
        action_ = value;
        actionCase_ = value == null ? ActionOneofCase.None : ActionOneofCase.PartyLine;
      }
    }

    /// <summary>Field number for the "tone" field.</summary>
    public const int ToneFieldNumber = 12;
    /// <summary>
    /// Same oneof rules as HttpRequest; field 12, tag (12 &lt;&lt; 3) | 2 = 98.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.ToneAction Tone {
      get { return actionCase_ == ActionOneofCase.Tone ? (global::ValbeLia.Protos.ToneAction) action_ : null; }
      set {
        action_ = value;
        actionCase_ = value == null ? ActionOneofCase.None : ActionOneofCase.Tone;
      }
    }

    /// <summary>Field number for the "notification" field.</summary>
    public const int NotificationFieldNumber = 13;
    /// <summary>
    /// Same oneof rules as HttpRequest; field 13, tag (13 &lt;&lt; 3) | 2 = 106.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.NotificationAction Notification {
      get { return actionCase_ == ActionOneofCase.Notification ? (global::ValbeLia.Protos.NotificationAction) action_ : null; }
      set {
        action_ = value;
        actionCase_ = value == null ? ActionOneofCase.None : ActionOneofCase.Notification;
      }
    }

    /// <summary>Field number for the "transcriber" field.</summary>
    public const int TranscriberFieldNumber = 14;
    /// <summary>
    /// Same oneof rules as HttpRequest; field 14, tag (14 &lt;&lt; 3) | 2 = 114, the highest field
    /// number in this message.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.TranscriberAction Transcriber {
      get { return actionCase_ == ActionOneofCase.Transcriber ? (global::ValbeLia.Protos.TranscriberAction) action_ : null; }
      set {
        action_ = value;
        actionCase_ = value == null ? ActionOneofCase.None : ActionOneofCase.Transcriber;
      }
    }

    /// <summary>
    /// Holds the single active oneof payload, or null. Its runtime type matches actionCase_ because
    /// every assignment here goes through a payload setter or ClearAction, and both update the two
    /// fields together.
    /// </summary>
    private object action_;
    /// <summary>Enum of possible cases for the "action" oneof.</summary>
    public enum ActionOneofCase {
      /// <summary>
      /// None (0) means no payload. Every other member equals its field number, 3 to 14, so
      /// (int)actionCase_ is the field number of the active payload.
      /// </summary>
      None = 0,
      HttpRequest = 3,
      SipDial = 4,
      SipHangup = 5,
      AudioFilePlay = 6,
      AudioFileStop = 7,
      RecordingStart = 8,
      RecordingStop = 9,
      PanelKey = 10,
      PartyLine = 11,
      Tone = 12,
      Notification = 13,
      Transcriber = 14,
    }
    /// <summary>
    /// Starts at None to match the initial null action_.
    /// </summary>
    private ActionOneofCase actionCase_ = ActionOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ActionOneofCase ActionCase {
      // Read-only; the case changes only through the payload setters and ClearAction.
      get { return actionCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearAction() {
      // Resets both halves of the oneof together, so every payload getter returns null afterwards;
      // Type and DelayMs keep their values.
      actionCase_ = ActionOneofCase.None;
      action_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The as cast turns any object that is not an AutomationAction into null, and the typed
      // overload returns false for null.
      return Equals(other as AutomationAction);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(AutomationAction other) {
      // Compares field by field and stops at the first difference. Each oneof getter yields null
      // unless its case is active. When both messages hold the same case, only that payload is
      // compared by value and the other eleven compare null with null.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Type != other.Type) return false;
      if (DelayMs != other.DelayMs) return false;
      if (!object.Equals(HttpRequest, other.HttpRequest)) return false;
      if (!object.Equals(SipDial, other.SipDial)) return false;
      if (!object.Equals(SipHangup, other.SipHangup)) return false;
      if (!object.Equals(AudioFilePlay, other.AudioFilePlay)) return false;
      if (!object.Equals(AudioFileStop, other.AudioFileStop)) return false;
      if (!object.Equals(RecordingStart, other.RecordingStart)) return false;
      if (!object.Equals(RecordingStop, other.RecordingStop)) return false;
      if (!object.Equals(PanelKey, other.PanelKey)) return false;
      if (!object.Equals(PartyLine, other.PartyLine)) return false;
      if (!object.Equals(Tone, other.Tone)) return false;
      if (!object.Equals(Notification, other.Notification)) return false;
      if (!object.Equals(Transcriber, other.Transcriber)) return false;
      if (ActionCase != other.ActionCase) return false;
      // Unknown fields take part too, so two messages that differ only in unrecognised data are
      // not equal.
      return object.Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // XORs the contributions onto a start value of 1. Fields at their default of 0 and inactive
      // oneof members add nothing, which keeps equal messages at equal hashes. Example: Type 0,
      // DelayMs 0, no payload and no unknown fields gives 1 ^ 0 = 1.
      int hash = 1;
      if (Type != 0) hash ^= Type.GetHashCode();
      if (DelayMs != 0) hash ^= DelayMs.GetHashCode();
      // The payload's GetHashCode is only called when its case is active, so the getter cannot
      // return null here.
      if (actionCase_ == ActionOneofCase.HttpRequest) hash ^= HttpRequest.GetHashCode();
      if (actionCase_ == ActionOneofCase.SipDial) hash ^= SipDial.GetHashCode();
      if (actionCase_ == ActionOneofCase.SipHangup) hash ^= SipHangup.GetHashCode();
      if (actionCase_ == ActionOneofCase.AudioFilePlay) hash ^= AudioFilePlay.GetHashCode();
      if (actionCase_ == ActionOneofCase.AudioFileStop) hash ^= AudioFileStop.GetHashCode();
      if (actionCase_ == ActionOneofCase.RecordingStart) hash ^= RecordingStart.GetHashCode();
      if (actionCase_ == ActionOneofCase.RecordingStop) hash ^= RecordingStop.GetHashCode();
      if (actionCase_ == ActionOneofCase.PanelKey) hash ^= PanelKey.GetHashCode();
      if (actionCase_ == ActionOneofCase.PartyLine) hash ^= PartyLine.GetHashCode();
      if (actionCase_ == ActionOneofCase.Tone) hash ^= Tone.GetHashCode();
      if (actionCase_ == ActionOneofCase.Notification) hash ^= Notification.GetHashCode();
      if (actionCase_ == ActionOneofCase.Transcriber) hash ^= Transcriber.GetHashCode();
      // The case number is mixed in as well, so a Tone payload also XORs in 12.
      hash ^= (int) actionCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces the library's JSON diagnostic text; the DebuggerDisplay attribute on the class
      // shows this same string.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands the message to the library, which ends up in InternalWriteTo below.
      output.WriteRawMessage(this);
    }

    /// <summary>
    /// Writes fields in field-number order and only those that differ from their defaults, so a
    /// message with no fields set writes nothing but its unknown fields. Each tag is (field number
    /// &lt;&lt; 3) | wire type. 8 is field 1 as a varint, 16 is field 2 as a varint, and 26 to 114
    /// are fields 3 to 14 as length-delimited values, each fitting in one byte.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Type != 0) {
        output.WriteRawTag(8);
        // The enum goes out as its integer value, including values that name no ActionType member.
        output.WriteEnum((int) Type);
      }
      if (DelayMs != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(DelayMs);
      }
      // An active payload is written even when it is empty (tag plus a zero length), so the chosen
      // case survives a round trip.
      if (actionCase_ == ActionOneofCase.HttpRequest) {
        output.WriteRawTag(26);
        // WriteMessage puts the payload's byte length before its bytes; CalculateSize counts the
        // same prefix through ComputeMessageSize.
        output.WriteMessage(HttpRequest);
      }
      if (actionCase_ == ActionOneofCase.SipDial) {
        output.WriteRawTag(34);
        output.WriteMessage(SipDial);
      }
      if (actionCase_ == ActionOneofCase.SipHangup) {
        output.WriteRawTag(42);
        output.WriteMessage(SipHangup);
      }
      if (actionCase_ == ActionOneofCase.AudioFilePlay) {
        output.WriteRawTag(50);
        output.WriteMessage(AudioFilePlay);
      }
      if (actionCase_ == ActionOneofCase.AudioFileStop) {
        output.WriteRawTag(58);
        output.WriteMessage(AudioFileStop);
      }
      if (actionCase_ == ActionOneofCase.RecordingStart) {
        output.WriteRawTag(66);
        output.WriteMessage(RecordingStart);
      }
      if (actionCase_ == ActionOneofCase.RecordingStop) {
        output.WriteRawTag(74);
        output.WriteMessage(RecordingStop);
      }
      if (actionCase_ == ActionOneofCase.PanelKey) {
        output.WriteRawTag(82);
        output.WriteMessage(PanelKey);
      }
      if (actionCase_ == ActionOneofCase.PartyLine) {
        output.WriteRawTag(90);
        output.WriteMessage(PartyLine);
      }
      if (actionCase_ == ActionOneofCase.Tone) {
        output.WriteRawTag(98);
        output.WriteMessage(Tone);
      }
      if (actionCase_ == ActionOneofCase.Notification) {
        output.WriteRawTag(106);
        output.WriteMessage(Notification);
      }
      if (actionCase_ == ActionOneofCase.Transcriber) {
        output.WriteRawTag(114);
        output.WriteMessage(Transcriber);
      }
      // Unknown fields come after all known fields, with their original tags.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Mirrors InternalWriteTo branch by branch, and the two must stay in step: the library sizes
      // buffers and length prefixes from this value, so a mismatch corrupts the output.
      int size = 0;
      if (Type != 0) {
        // The 1 is the tag byte: every field number here is at most 15, so (n << 3) | wire type
        // stays below 128 and fits one varint byte. Example: Type 3 costs 1 + 1 = 2 bytes.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
      }
      if (DelayMs != 0) {
        // Example: DelayMs 300 needs a two-byte varint, so 1 + 2 = 3 bytes; DelayMs -1 costs 1 +
        // 10 = 11 bytes.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(DelayMs);
      }
      if (actionCase_ == ActionOneofCase.HttpRequest) {
        // ComputeMessageSize includes the length prefix, so an empty active payload still counts 1
        // + 1 = 2 bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(HttpRequest);
      }
      if (actionCase_ == ActionOneofCase.SipDial) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SipDial);
      }
      if (actionCase_ == ActionOneofCase.SipHangup) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SipHangup);
      }
      if (actionCase_ == ActionOneofCase.AudioFilePlay) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(AudioFilePlay);
      }
      if (actionCase_ == ActionOneofCase.AudioFileStop) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(AudioFileStop);
      }
      if (actionCase_ == ActionOneofCase.RecordingStart) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RecordingStart);
      }
      if (actionCase_ == ActionOneofCase.RecordingStop) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RecordingStop);
      }
      if (actionCase_ == ActionOneofCase.PanelKey) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PanelKey);
      }
      if (actionCase_ == ActionOneofCase.PartyLine) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PartyLine);
      }
      if (actionCase_ == ActionOneofCase.Tone) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Tone);
      }
      if (actionCase_ == ActionOneofCase.Notification) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Notification);
      }
      if (actionCase_ == ActionOneofCase.Transcriber) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Transcriber);
      }
      if (_unknownFields != null) {
        // The unknown-field size already includes their own tags, so no tag byte is added here.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Overlays other onto this instance; a null other changes nothing. Scalars are copied only
    /// when nonzero, so a zero in other never resets a value here.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(AutomationAction other) {
      if (other == null) {
        return;
      }
      if (other.Type != 0) {
        Type = other.Type;
      }
      if (other.DelayMs != 0) {
        DelayMs = other.DelayMs;
      }
      // If other holds the same case as this, its payload is merged field by field into the
      // existing one. If the case differs, the getter returns null, a new payload is created, and
      // the assignment replaces whatever member this held. In both cases this keeps its own
      // payload object instead of taking other's.
      switch (other.ActionCase) {
        case ActionOneofCase.HttpRequest:
          if (HttpRequest == null) {
            HttpRequest = new global::ValbeLia.Protos.HttpRequestAction();
          }
          HttpRequest.MergeFrom(other.HttpRequest);
          break;
        case ActionOneofCase.SipDial:
          if (SipDial == null) {
            SipDial = new global::ValbeLia.Protos.SipDialAction();
          }
          SipDial.MergeFrom(other.SipDial);
          break;
        case ActionOneofCase.SipHangup:
          if (SipHangup == null) {
            SipHangup = new global::ValbeLia.Protos.SipHangupAction();
          }
          SipHangup.MergeFrom(other.SipHangup);
          break;
        case ActionOneofCase.AudioFilePlay:
          if (AudioFilePlay == null) {
            AudioFilePlay = new global::ValbeLia.Protos.AudioFilePlayAction();
          }
          AudioFilePlay.MergeFrom(other.AudioFilePlay);
          break;
        case ActionOneofCase.AudioFileStop:
          if (AudioFileStop == null) {
            AudioFileStop = new global::ValbeLia.Protos.AudioFileStopAction();
          }
          AudioFileStop.MergeFrom(other.AudioFileStop);
          break;
        case ActionOneofCase.RecordingStart:
          if (RecordingStart == null) {
            RecordingStart = new global::ValbeLia.Protos.RecordingStartAction();
          }
          RecordingStart.MergeFrom(other.RecordingStart);
          break;
        case ActionOneofCase.RecordingStop:
          if (RecordingStop == null) {
            RecordingStop = new global::ValbeLia.Protos.RecordingStopAction();
          }
          RecordingStop.MergeFrom(other.RecordingStop);
          break;
        case ActionOneofCase.PanelKey:
          if (PanelKey == null) {
            PanelKey = new global::ValbeLia.Protos.PanelKeyAction();
          }
          PanelKey.MergeFrom(other.PanelKey);
          break;
        case ActionOneofCase.PartyLine:
          if (PartyLine == null) {
            PartyLine = new global::ValbeLia.Protos.PartyLineAction();
          }
          PartyLine.MergeFrom(other.PartyLine);
          break;
        case ActionOneofCase.Tone:
          if (Tone == null) {
            Tone = new global::ValbeLia.Protos.ToneAction();
          }
          Tone.MergeFrom(other.Tone);
          break;
        case ActionOneofCase.Notification:
          if (Notification == null) {
            Notification = new global::ValbeLia.Protos.NotificationAction();
          }
          Notification.MergeFrom(other.Notification);
          break;
        case ActionOneofCase.Transcriber:
          if (Transcriber == null) {
            Transcriber = new global::ValbeLia.Protos.TranscriberAction();
          }
          Transcriber.MergeFrom(other.Transcriber);
          break;
      }

      // Unknown fields from both messages are combined into this one.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads from the stream into this instance through InternalMergeFrom; values already set stay
    /// unless the input sets them again.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      // Loops until ReadTag returns 0, which marks the end of the input or of the current
      // length-limited message.
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 is an end-group tag; returning here hands control back to an enclosing group
        // parse, with this message complete.
        if ((tag & 7) == 4) {
          return;
        }
        switch(tag) {
          default:
            // Any tag not listed is kept in _unknownFields instead of failing. This includes a
            // known field number that arrives with another wire type, such as 18 for field 2 as
            // length-delimited.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // A repeated scalar tag overwrites the earlier value, so the last one in the input
            // wins.
            Type = (global::ValbeLia.Protos.ActionType) input.ReadEnum();
            break;
          }
          case 16: {
            DelayMs = input.ReadInt32();
            break;
          }
          // If HttpRequest is already active, its contents are first copied into the new builder,
          // so a repeated field 3 merges instead of replacing. ReadMessage then reads the
          // length-prefixed bytes on top, and the setter makes HttpRequest the active case. A
          // later tag for another oneof member replaces it, so the last member in the input wins.
          case 26: {
            global::ValbeLia.Protos.HttpRequestAction subBuilder = new global::ValbeLia.Protos.HttpRequestAction();
            if (actionCase_ == ActionOneofCase.HttpRequest) {
              subBuilder.MergeFrom(HttpRequest);
            }
            input.ReadMessage(subBuilder);
            HttpRequest = subBuilder;
            break;
          }
          // Field 4, SipDial: same copy, read, then assign steps as tag 26.
          case 34: {
            global::ValbeLia.Protos.SipDialAction subBuilder = new global::ValbeLia.Protos.SipDialAction();
            if (actionCase_ == ActionOneofCase.SipDial) {
              subBuilder.MergeFrom(SipDial);
            }
            input.ReadMessage(subBuilder);
            SipDial = subBuilder;
            break;
          }
          // Field 5, SipHangup: same steps as tag 26, merging only when SipHangup is already
          // active.
          case 42: {
            global::ValbeLia.Protos.SipHangupAction subBuilder = new global::ValbeLia.Protos.SipHangupAction();
            if (actionCase_ == ActionOneofCase.SipHangup) {
              subBuilder.MergeFrom(SipHangup);
            }
            input.ReadMessage(subBuilder);
            SipHangup = subBuilder;
            break;
          }
          // Field 6, AudioFilePlay: same steps as tag 26; any other active member is dropped by
          // the assignment.
          case 50: {
            global::ValbeLia.Protos.AudioFilePlayAction subBuilder = new global::ValbeLia.Protos.AudioFilePlayAction();
            if (actionCase_ == ActionOneofCase.AudioFilePlay) {
              subBuilder.MergeFrom(AudioFilePlay);
            }
            input.ReadMessage(subBuilder);
            AudioFilePlay = subBuilder;
            break;
          }
          // Field 7, AudioFileStop: same steps as tag 26.
          case 58: {
            global::ValbeLia.Protos.AudioFileStopAction subBuilder = new global::ValbeLia.Protos.AudioFileStopAction();
            if (actionCase_ == ActionOneofCase.AudioFileStop) {
              subBuilder.MergeFrom(AudioFileStop);
            }
            input.ReadMessage(subBuilder);
            AudioFileStop = subBuilder;
            break;
          }
          // Field 8, RecordingStart: same steps as tag 26.
          case 66: {
            global::ValbeLia.Protos.RecordingStartAction subBuilder = new global::ValbeLia.Protos.RecordingStartAction();
            if (actionCase_ == ActionOneofCase.RecordingStart) {
              subBuilder.MergeFrom(RecordingStart);
            }
            input.ReadMessage(subBuilder);
            RecordingStart = subBuilder;
            break;
          }
          // Field 9, RecordingStop: same steps as tag 26.
          case 74: {
            global::ValbeLia.Protos.RecordingStopAction subBuilder = new global::ValbeLia.Protos.RecordingStopAction();
            if (actionCase_ == ActionOneofCase.RecordingStop) {
              subBuilder.MergeFrom(RecordingStop);
            }
            input.ReadMessage(subBuilder);
            RecordingStop = subBuilder;
            break;
          }
          // Field 10, PanelKey: same steps as tag 26.
          case 82: {
            global::ValbeLia.Protos.PanelKeyAction subBuilder = new global::ValbeLia.Protos.PanelKeyAction();
            if (actionCase_ == ActionOneofCase.PanelKey) {
              subBuilder.MergeFrom(PanelKey);
            }
            input.ReadMessage(subBuilder);
            PanelKey = subBuilder;
            break;
          }
          // Field 11, PartyLine: same steps as tag 26.
          case 90: {
            global::ValbeLia.Protos.PartyLineAction subBuilder = new global::ValbeLia.Protos.PartyLineAction();
            if (actionCase_ == ActionOneofCase.PartyLine) {
              subBuilder.MergeFrom(PartyLine);
            }
            input.ReadMessage(subBuilder);
            PartyLine = subBuilder;
            break;
          }
          // Field 12, Tone: same steps as tag 26.
          case 98: {
            global::ValbeLia.Protos.ToneAction subBuilder = new global::ValbeLia.Protos.ToneAction();
            if (actionCase_ == ActionOneofCase.Tone) {
              subBuilder.MergeFrom(Tone);
            }
            input.ReadMessage(subBuilder);
            Tone = subBuilder;
            break;
          }
          // Field 13, Notification: same steps as tag 26.
          case 106: {
            global::ValbeLia.Protos.NotificationAction subBuilder = new global::ValbeLia.Protos.NotificationAction();
            if (actionCase_ == ActionOneofCase.Notification) {
              subBuilder.MergeFrom(Notification);
            }
            input.ReadMessage(subBuilder);
            Notification = subBuilder;
            break;
          }
          // Field 14, Transcriber: same steps as tag 26, the last case before a tag falls through
          // to the unknown-field default.
          case 114: {
            global::ValbeLia.Protos.TranscriberAction subBuilder = new global::ValbeLia.Protos.TranscriberAction();
            if (actionCase_ == ActionOneofCase.Transcriber) {
              subBuilder.MergeFrom(Transcriber);
            }
            input.ReadMessage(subBuilder);
            Transcriber = subBuilder;
            break;
          }
        }
      }
    }

  }
}

#endregion Designer generated code
