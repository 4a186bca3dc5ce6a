/*
 * Defines three protocol buffer message types for a link test and their binary wire format.
 * LinkTestCommand carries at most one of three sub-messages at a time: a LinkTestPlan, a
 * LinkTestGo or a LinkTestCancel. LinkTestGo holds an unsigned step number, and LinkTestCancel
 * holds a reason string. Each type is parsed through its static Parser, whose reads end in
 * InternalMergeFrom, and written through WriteTo, which ends in InternalWriteTo. CalculateSize
 * gives the exact byte count of that output. Fields the schema does not know are kept in
 * _unknownFields when parsing and written back out, so they survive a round trip.
 */
using Grpc.Core;
using pb = global::Google.Protobuf;

namespace ValbeLia.Protos;

/// <summary>
/// Message whose single "command" oneof is stored in one object slot, with commandCase_ recording
/// which of the three sub-message types that slot holds.
/// </summary>
[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class LinkTestCommand : Google.Protobuf.IMessage<LinkTestCommand>, Google.Protobuf.IMessage, System.IEquatable<LinkTestCommand>, Google.Protobuf.IDeepCloneable<LinkTestCommand>, Google.Protobuf.IBufferMessage {
  /// <summary>
  /// Shared parser whose factory builds an empty LinkTestCommand, which is then filled from the
  /// input; Parser exposes it.
  /// </summary>
  private static readonly pb::MessageParser<LinkTestCommand> _parser = new pb::MessageParser<LinkTestCommand>(() => new LinkTestCommand());
  /// <summary>
  /// Fields read from the wire with tags this type does not recognise. They stay null until one is
  /// seen, are written back after the known fields, and are counted by CalculateSize, Equals and
  /// GetHashCode.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  /// <summary>Field number for the "plan" field.</summary>
  public const int PlanFieldNumber = 1;

  /// <summary>Field number for the "go" field.</summary>
  public const int GoFieldNumber = 2;

  /// <summary>Field number for the "cancel" field.</summary>
  public const int CancelFieldNumber = 3;

  /// <summary>
  /// Storage shared by Plan, Go and Cancel; it is read only through the getter that matches
  /// commandCase_, which does the cast.
  /// </summary>
  private object command_;
  /// <summary>Enum of possible cases for the "command" oneof.</summary>
  public enum CommandOneofCase {
    /// <summary>
    /// The default case, meaning no command is set; a freshly built message and a cleared one
    /// report it.
    /// </summary>
    None = 0,
    /// <summary>
    /// Each case value equals the field number of its member (1, 2, 3), and GetHashCode mixes this
    /// number in.
    /// </summary>
    Plan = 1,
    Go = 2,
    Cancel = 3,
  }
  /// <summary>
  /// Starts as None because an enum field defaults to zero, so command_ is ignored until a setter
  /// runs.
  /// </summary>
  private CommandOneofCase commandCase_;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<LinkTestCommand> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::Reflection.MessageDescriptor Descriptor {
    // Picks entry 4 of the file descriptor's message list; reflection-based tools such as the JSON
    // formatter find this type's fields through it.
    get { return global::ValbeLia.Protos.LinkTestReflection.Descriptor.MessageTypes[4]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
    // Explicit interface form that forwards to the static Descriptor, so code holding only an
    // IMessage reaches the same descriptor.
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public LinkTestCommand() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public LinkTestCommand(LinkTestCommand other) : this() {
    // Deep copy: only the active case is cloned, so the copy never shares a sub-message with the
    // source; with case None nothing is copied and the copy stays empty.
    switch (other.CommandCase) {
      case CommandOneofCase.Plan:
        Plan = other.Plan.Clone();
        break;
      case CommandOneofCase.Go:
        Go = other.Go.Clone();
        break;
      case CommandOneofCase.Cancel:
        Cancel = other.Cancel.Clone();
        break;
    }

    // The unknown-field set is cloned as well, so changes to the copy do not reach the source.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public LinkTestCommand Clone() {
    // Delegates to the copy constructor, giving a deep copy of the active command and the unknown
    // fields.
    return new LinkTestCommand(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::ValbeLia.Protos.LinkTestPlan Plan {
    // Returns null unless Plan is the active case, so after Go is set, Plan reads null even though
    // command_ is not null.
    get { return commandCase_ == CommandOneofCase.Plan ? (global::ValbeLia.Protos.LinkTestPlan) command_ : null; }
    set {
      // Setting any member replaces whatever case was active. Setting null clears the whole oneof:
      // after Go = g; Plan = null; the case is None and Go also reads null.
      command_ = value;
      commandCase_ = value == null ? CommandOneofCase.None : CommandOneofCase.Plan;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::ValbeLia.Protos.LinkTestGo Go {
    // Same pattern as Plan: only a LinkTestGo stored under case Go is returned, so the cast cannot
    // fail.
    get { return commandCase_ == CommandOneofCase.Go ? (global::ValbeLia.Protos.LinkTestGo) command_ : null; }
    set {
      // Setting Go drops any Plan or Cancel already stored, because the three members share
      // command_.
      command_ = value;
      commandCase_ = value == null ? CommandOneofCase.None : CommandOneofCase.Go;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::ValbeLia.Protos.LinkTestCancel Cancel {
    // Returns the stored LinkTestCancel only while Cancel is the active case, otherwise null.
    get { return commandCase_ == CommandOneofCase.Cancel ? (global::ValbeLia.Protos.LinkTestCancel) command_ : null; }
    set {
      command_ = value;
      commandCase_ = value == null ? CommandOneofCase.None : CommandOneofCase.Cancel;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public CommandOneofCase CommandCase {
    // Tells callers which member is set, so they can switch on it instead of testing three getters
    // for null.
    get { return commandCase_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearCommand() {
    // Resets both the case and the slot, so the old sub-message is no longer referenced.
    commandCase_ = CommandOneofCase.None;
    command_ = null;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    // A value that is not a LinkTestCommand becomes null through the as cast and so compares
    // unequal.
    return Equals(other as LinkTestCommand);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(LinkTestCommand other) {
    // A null argument is never equal, and the same reference is always equal, without checking any
    // fields.
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Inactive members read as null, and object.Equals(null, null) is true, so only the active
    // members decide these three checks; each sub-message compares by its own Equals.
    if (!object.Equals(Plan, other.Plan)) return false;
    if (!object.Equals(Go, other.Go)) return false;
    if (!object.Equals(Cancel, other.Cancel)) return false;
    // Compared separately because two messages can agree on all three getters only when their
    // cases also agree; this check keeps the case part of equality.
    if (CommandCase != other.CommandCase) return false;
    // Unknown fields count too, so two messages that differ only in unrecognised fields are not
    // equal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    // Starts at 1 and XORs in the active member's hash and the case number. An empty message
    // hashes to 1 ^ 0 = 1, which matches Equals treating all empty messages as equal.
    int hash = 1;
    if (commandCase_ == CommandOneofCase.Plan) hash ^= Plan.GetHashCode();
    if (commandCase_ == CommandOneofCase.Go) hash ^= Go.GetHashCode();
    if (commandCase_ == CommandOneofCase.Cancel) hash ^= Cancel.GetHashCode();
    // Mixing in the case number separates a set command from an empty one even when the
    // sub-message hashes to zero.
    hash ^= (int) commandCase_;
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    // Renders the message as JSON for debugging, and DebuggerDisplay on the class shows this same
    // text.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    // Hands the stream to the buffer-based writer, which calls InternalWriteTo below.
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Only the active member is written. Tag 10 is (1 << 3) | 2: field 1, length-delimited. Tags
    // 18 and 26 are the same wire type for fields 2 and 3. A message with case None writes only
    // its unknown fields.
    if (commandCase_ == CommandOneofCase.Plan) {
      output.WriteRawTag(10);
      // WriteMessage writes the sub-message's length first and then its bytes, so a reader can
      // skip it or read it as a bounded block.
      output.WriteMessage(Plan);
    }
    if (commandCase_ == CommandOneofCase.Go) {
      output.WriteRawTag(18);
      output.WriteMessage(Go);
    }
    if (commandCase_ == CommandOneofCase.Cancel) {
      output.WriteRawTag(26);
      output.WriteMessage(Cancel);
    }
    if (_unknownFields != null) {
      // Unknown fields go after the known ones, in the order they were read.
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    // Each member costs one tag byte, since every tag here is below 128, plus ComputeMessageSize,
    // which counts the length prefix and the body. A Go holding Step 1 takes 2 bytes, so the field
    // totals 1 + 1 + 2 = 4 bytes.
    int size = 0;
    if (commandCase_ == CommandOneofCase.Plan) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Plan);
    }
    if (commandCase_ == CommandOneofCase.Go) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Go);
    }
    if (commandCase_ == CommandOneofCase.Cancel) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Cancel);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(LinkTestCommand other) {
    // Merging from null changes nothing.
    if (other == null) {
      return;
    }
    // Only the other message's active member is merged. If this message holds Go and other holds
    // Plan, the Plan getter reads null, a new Plan is created and set, and that drops Go.
    switch (other.CommandCase) {
      case CommandOneofCase.Plan:
        // When both messages share the case, the existing sub-message is kept and merged into
        // field by field rather than replaced.
        if (Plan == null) {
          Plan = new global::ValbeLia.Protos.LinkTestPlan();
        }
        Plan.MergeFrom(other.Plan);
        break;
      case CommandOneofCase.Go:
        if (Go == null) {
          Go = new global::ValbeLia.Protos.LinkTestGo();
        }
        Go.MergeFrom(other.Go);
        break;
      case CommandOneofCase.Cancel:
        if (Cancel == null) {
          Cancel = new global::ValbeLia.Protos.LinkTestCancel();
        }
        Cancel.MergeFrom(other.Cancel);
        break;
    }

    // Unknown fields from both messages are combined, with this message's set created if it was
    // null.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // Reads fields from the stream into this message through the buffer-based parser, which ends
    // in InternalMergeFrom; fields already set may be overwritten or merged.
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    // ReadTag returns 0 at the end of the input or of the current length-limited block, which ends
    // the loop.
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      // The low three bits of a tag are the wire type; type 4 ends a group, so the loop returns
      // and lets the enclosing parser handle it.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
        default:
          // Tags with any other field number or wire type are stored rather than dropped, so they
          // are written back out unchanged.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 10: {
          // A new Plan is built each time tag 10 is read. If Plan is already active, the existing
          // one is merged in first, so repeated occurrences of field 1 add up as protobuf
          // requires.
          global::ValbeLia.Protos.LinkTestPlan subBuilder = new global::ValbeLia.Protos.LinkTestPlan();
          if (commandCase_ == CommandOneofCase.Plan) {
            subBuilder.MergeFrom(Plan);
          }
          // Reads the length prefix and parses only that many bytes into subBuilder.
          input.ReadMessage(subBuilder);
          // Assigning through the setter makes Plan the active case, so whichever of fields 1, 2
          // or 3 appears last in the input is the one that wins.
          Plan = subBuilder;
          break;
        }
        case 18: {
          // Same as Plan, for field 2: an existing Go is merged into the new builder before more
          // bytes are read.
          global::ValbeLia.Protos.LinkTestGo subBuilder = new global::ValbeLia.Protos.LinkTestGo();
          if (commandCase_ == CommandOneofCase.Go) {
            subBuilder.MergeFrom(Go);
          }
          input.ReadMessage(subBuilder);
          Go = subBuilder;
          break;
        }
        case 26: {
          // Same as Plan, for field 3: an existing Cancel is carried over before the new bytes are
          // merged.
          global::ValbeLia.Protos.LinkTestCancel subBuilder = new global::ValbeLia.Protos.LinkTestCancel();
          if (commandCase_ == CommandOneofCase.Cancel) {
            subBuilder.MergeFrom(Cancel);
          }
          input.ReadMessage(subBuilder);
          Cancel = subBuilder;
          break;
        }
      }
    }
  }
}

/// <summary>
/// Message with a single unsigned step field. Zero is its default, so a zero step is neither
/// written nor merged.
/// </summary>
[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class LinkTestGo : Google.Protobuf.IMessage<LinkTestGo>, Google.Protobuf.IMessage, System.IEquatable<LinkTestGo>, Google.Protobuf.IDeepCloneable<LinkTestGo>, Google.Protobuf.IBufferMessage {
  /// <summary>
  /// Shared parser; its factory builds an empty LinkTestGo, which is then filled from the input.
  /// </summary>
  private static readonly pb::MessageParser<LinkTestGo> _parser = new pb::MessageParser<LinkTestGo>(() => new LinkTestGo());
  private pb::UnknownFieldSet _unknownFields;

  /// <summary>Field number for the "step" field.</summary>
  public const int StepFieldNumber = 1;
  /// <summary>
  /// Defaults to 0, the proto3 default, so an unset step and an explicit 0 are the same value.
  /// </summary>
  private uint step_;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<LinkTestGo> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::Reflection.MessageDescriptor Descriptor {
    // Entry 5 of the file descriptor's message list describes this type.
    get { return global::ValbeLia.Protos.LinkTestReflection.Descriptor.MessageTypes[5]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public LinkTestGo() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public LinkTestGo(LinkTestGo other) : this() {
    // A uint is a value type, so copying it, along with the cloned unknown fields, gives a copy
    // that is fully independent.
    step_ = other.step_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public LinkTestGo Clone() {
    return new LinkTestGo(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public uint Step {
    get { return step_; }
    set {
      step_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as LinkTestGo);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(LinkTestGo other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Steps are compared by value; unknown fields also take part in equality.
    if (Step != other.Step) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    int hash = 1;
    // A zero step adds nothing, so the hash of a default message depends only on its unknown
    // fields.
    if (Step != 0) hash ^= Step.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Tag 8 is (1 << 3) | 0: field 1 as a varint. A zero step is skipped, so it looks the same on
    // the wire as an unset step.
    if (Step != 0) {
      output.WriteRawTag(8);
      output.WriteUInt32(Step);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    int size = 0;
    if (Step != 0) {
      // One tag byte plus the varint length of the step: Step 300 needs 2 varint bytes, so the
      // field takes 3 bytes, while Step 127 takes 2.
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Step);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(LinkTestGo other) {
    if (other == null) {
      return;
    }
    // A zero step in other is treated as unset and does not overwrite: merging Step 0 into a
    // message with Step 5 leaves 5.
    if (other.Step != 0) {
      Step = other.Step;
    }
    // Unknown fields are combined, not replaced.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      // A tag with wire type 4 ends a group; returning hands control back to the enclosing parser.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
        default:
          // Unrecognised tags are kept so that re-serialising keeps them.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 8: {
          // If field 1 appears more than once, each read overwrites the last, so the final value
          // wins.
          Step = input.ReadUInt32();
          break;
        }
      }
    }
  }
}

/// <summary>
/// Message holding a single reason string; the string is never null, and an empty reason counts as
/// unset.
/// </summary>
[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class LinkTestCancel : Google.Protobuf.IMessage<LinkTestCancel>, Google.Protobuf.IMessage, System.IEquatable<LinkTestCancel>, Google.Protobuf.IDeepCloneable<LinkTestCancel>, Google.Protobuf.IBufferMessage {
  /// <summary>
  /// Shared parser; its factory builds an empty LinkTestCancel, which is then filled from the
  /// input.
  /// </summary>
  private static readonly pb::MessageParser<LinkTestCancel> _parser = new pb::MessageParser<LinkTestCancel>(() => new LinkTestCancel());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<LinkTestCancel> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::Reflection.MessageDescriptor Descriptor {
    // Entry 6 of the file descriptor's message list describes this type.
    get { return global::ValbeLia.Protos.LinkTestReflection.Descriptor.MessageTypes[6]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public LinkTestCancel() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public LinkTestCancel(LinkTestCancel other) : this() {
    // Strings are immutable, so sharing the reference is enough for an independent copy.
    reason_ = other.reason_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public LinkTestCancel Clone() {
    return new LinkTestCancel(this);
  }

  /// <summary>Field number for the "reason" field.</summary>
  public const int ReasonFieldNumber = 1;
  /// <summary>
  /// Starts as an empty string, and the setter rejects null, so Reason can always be read for
  /// Length without a null check.
  /// </summary>
  private string reason_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public string Reason {
    get { return reason_; }
    set {
      // CheckNotNull throws ArgumentNullException for null; to clear the reason, assign an empty
      // string.
      reason_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as LinkTestCancel);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(LinkTestCancel other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // The string != operator compares ordinally, character by character, so case and culture
    // differences make two reasons unequal.
    if (Reason != other.Reason) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    int hash = 1;
    // An empty reason is skipped, so a default message hashes like one with no reason.
    if (Reason.Length != 0) hash ^= Reason.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (Reason.Length != 0) {
      // Tag 10 is field 1, length-delimited; the string is written as UTF-8 bytes after a varint
      // length, and an empty reason is not written at all.
      output.WriteRawTag(10);
      output.WriteString(Reason);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    int size = 0;
    if (Reason.Length != 0) {
      // ComputeStringSize counts the length prefix and the UTF-8 bytes. For "abc" that is 1 + 3 =
      // 4, and with the tag byte the field takes 5 bytes.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Reason);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(LinkTestCancel other) {
    if (other == null) {
      return;
    }
    // An empty reason in other is treated as unset and leaves the current reason alone.
    if (other.Reason.Length != 0) {
      Reason = other.Reason;
    }
    // Unknown fields from other are added to this message's set.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Generated code may using constructs not configured in a project/hierarchy.")]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      // A tag with wire type 4 ends a group, so parsing stops here.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
        default:
          // Unrecognised fields are kept so they survive the round trip.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 10: {
          // ReadString decodes the length-prefixed UTF-8 bytes, and a later occurrence of field 1
          // replaces an earlier one.
          Reason = input.ReadString();
          break;
        }
      }
    }
  }
}
