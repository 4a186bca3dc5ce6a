/*
 * Defines two message classes that read and write themselves in the protocol buffers binary
 * format: PartyLineTranscription, whose fields include strings, flags, numbers, a nested
 * VadSettings, a repeated enum list and a repeated string list, and PartyLineTranscriptionStatus,
 * which holds only scalar, enum and string fields. Each class keeps its values in private fields
 * behind properties. InternalWriteTo emits each non-default field in field-number order, and
 * CalculateSize must count exactly the bytes that InternalWriteTo writes. InternalMergeFrom reads
 * tags back into the same fields. Tags it does not recognise go into _unknownFields, so they are
 * written out again unchanged.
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
  /// The debugger shows the message through ToString, which prints a JSON diagnostic form of the
  /// field values.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class PartyLineTranscription : pb::IMessage<PartyLineTranscription>
      , pb::IBufferMessage
  {
    /// <summary>
    /// A single parser is shared by all callers; its factory lambda makes a fresh empty message for
    /// each parse, and the input is then merged into it.
    /// </summary>
    private static readonly pb::MessageParser<PartyLineTranscription> _parser = new pb::MessageParser<PartyLineTranscription>(() => new PartyLineTranscription());
    /// <summary>
    /// Stays null until parsing or a merge meets a tag this class does not handle; Equals,
    /// GetHashCode, InternalWriteTo and CalculateSize all allow for null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<PartyLineTranscription> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Looked up by position, so index 1 must match this message's place in the MessageTypes list
      // of PartylineReflection.Descriptor; reordering the messages there would hand back the wrong
      // descriptor.
      get { return global::ValbeLia.Protos.PartylineReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PartyLineTranscription() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PartyLineTranscription(PartyLineTranscription other) : this() {
      enabled_ = other.enabled_;
      modelId_ = other.modelId_;
      language_ = other.language_;
      vad_ = other.vad_ != null ? other.vad_.Clone() : null;
      saveToDisk_ = other.saveToDisk_;
      formats_ = other.formats_.Clone();
      retentionDays_ = other.retentionDays_;
      hotwords_ = other.hotwords_.Clone();
      minConfidence_ = other.minConfidence_;
      partialResults_ = other.partialResults_;
      punctuationModelId_ = other.punctuationModelId_;
      threads_ = other.threads_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PartyLineTranscription Clone() {
      return new PartyLineTranscription(this);
    }

    /// <summary>Field number for the "enabled" field.</summary>
    public const int EnabledFieldNumber = 1;
    /// <summary>
    /// Like the other scalar fields, false here is both the default and "not sent": it is never
    /// written and never overrides another value in MergeFrom.
    /// </summary>
    private bool enabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Enabled {
      get { return enabled_; }
      set {
        enabled_ = value;
      }
    }

    /// <summary>Field number for the "model_id" field.</summary>
    public const int ModelIdFieldNumber = 2;
    /// <summary>
    /// Starts as an empty string rather than null, so Length checks elsewhere never need a null
    /// test; the setter rejects null through CheckNotNull, which throws ArgumentNullException.
    /// </summary>
    private string modelId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ModelId {
      get { return modelId_; }
      set {
        modelId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "language" field.</summary>
    public const int LanguageFieldNumber = 3;
    private string language_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Language {
      get { return language_; }
      set {
        language_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "vad" field.</summary>
    public const int VadFieldNumber = 4;
    /// <summary>
    /// Presence of the nested message is tracked by null. Null means the field is absent; an empty
    /// VadSettings counts as present and is still written under tag 34.
    /// </summary>
    private global::ValbeLia.Protos.VadSettings vad_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.VadSettings Vad {
      get { return vad_; }
      set {
        vad_ = value;
      }
    }

    /// <summary>Field number for the "save_to_disk" field.</summary>
    public const int SaveToDiskFieldNumber = 5;
    private bool saveToDisk_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool SaveToDisk {
      get { return saveToDisk_; }
      set {
        saveToDisk_ = value;
      }
    }

    /// <summary>Field number for the "formats" field.</summary>
    public const int FormatsFieldNumber = 6;
    /// <summary>
    /// Tag 50 is field 6 shifted left by three with wire type 2, the packed form. Enum values
    /// travel as their int values and are cast back on read.
    /// </summary>
    private static readonly pb::FieldCodec<global::ValbeLia.Protos.TranscriptFileFormat> _repeated_formats_codec
        = pb::FieldCodec.ForEnum(50, x => (int) x, x => (global::ValbeLia.Protos.TranscriptFileFormat) x);
    /// <summary>
    /// Readonly with a getter only, so callers change the list in place and the instance is never
    /// replaced, not even by MergeFrom.
    /// </summary>
    private readonly pbc::RepeatedField<global::ValbeLia.Protos.TranscriptFileFormat> formats_ = new pbc::RepeatedField<global::ValbeLia.Protos.TranscriptFileFormat>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::ValbeLia.Protos.TranscriptFileFormat> Formats {
      get { return formats_; }
    }

    /// <summary>Field number for the "retention_days" field.</summary>
    public const int RetentionDaysFieldNumber = 7;
    private int retentionDays_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int RetentionDays {
      get { return retentionDays_; }
      set {
        retentionDays_ = value;
      }
    }

    /// <summary>Field number for the "hotwords" field.</summary>
    public const int HotwordsFieldNumber = 8;
    /// <summary>
    /// Tag 66 is field 8 with wire type 2; each hotword is written as its own length-delimited
    /// entry.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_hotwords_codec
        = pb::FieldCodec.ForString(66);
    private readonly pbc::RepeatedField<string> hotwords_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> Hotwords {
      get { return hotwords_; }
    }

    /// <summary>Field number for the "min_confidence" field.</summary>
    public const int MinConfidenceFieldNumber = 9;
    /// <summary>
    /// A value of exactly 0F counts as unset and is skipped when writing, so a sender cannot tell
    /// an explicit zero threshold from an absent one.
    /// </summary>
    private float minConfidence_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float MinConfidence {
      get { return minConfidence_; }
      set {
        minConfidence_ = value;
      }
    }

    /// <summary>Field number for the "partial_results" field.</summary>
    public const int PartialResultsFieldNumber = 10;
    private bool partialResults_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool PartialResults {
      get { return partialResults_; }
      set {
        partialResults_ = value;
      }
    }

    /// <summary>Field number for the "punctuation_model_id" field.</summary>
    public const int PunctuationModelIdFieldNumber = 11;
    private string punctuationModelId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string PunctuationModelId {
      get { return punctuationModelId_; }
      set {
        punctuationModelId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "threads" field.</summary>
    public const int ThreadsFieldNumber = 12;
    /// <summary>
    /// Zero counts as unset; a negative value is written as a ten-byte varint because int32 is
    /// sign-extended on the wire.
    /// </summary>
    private int threads_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Threads {
      get { return threads_; }
      set {
        threads_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The "as" cast yields null for any other type, and the typed overload returns false for
      // null.
      return Equals(other as PartyLineTranscription);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(PartyLineTranscription other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Enabled != other.Enabled) return false;
      if (ModelId != other.ModelId) return false;
      if (Language != other.Language) return false;
      // object.Equals returns true when both sides are null, and otherwise defers to VadSettings'
      // own Equals.
      if (!object.Equals(Vad, other.Vad)) return false;
      if (SaveToDisk != other.SaveToDisk) return false;
      // RepeatedField equality compares element by element in order, so the same formats in a
      // different order count as unequal.
      if(!formats_.Equals(other.formats_)) return false;
      if (RetentionDays != other.RetentionDays) return false;
      if(!hotwords_.Equals(other.hotwords_)) return false;
      // The bitwise comparer compares the raw float bits, so a NaN equals an identical NaN, while
      // 0.0 and -0.0 are not equal.
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(MinConfidence, other.MinConfidence)) return false;
      if (PartialResults != other.PartialResults) return false;
      if (PunctuationModelId != other.PunctuationModelId) return false;
      if (Threads != other.Threads) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only non-default fields, so a field at its default adds nothing;
      // two messages that are equal under Equals therefore get the same hash.
      int hash = 1;
      if (Enabled != false) hash ^= Enabled.GetHashCode();
      if (ModelId.Length != 0) hash ^= ModelId.GetHashCode();
      if (Language.Length != 0) hash ^= Language.GetHashCode();
      if (vad_ != null) hash ^= Vad.GetHashCode();
      if (SaveToDisk != false) hash ^= SaveToDisk.GetHashCode();
      hash ^= formats_.GetHashCode();
      if (RetentionDays != 0) hash ^= RetentionDays.GetHashCode();
      hash ^= hotwords_.GetHashCode();
      if (MinConfidence != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(MinConfidence);
      if (PartialResults != false) hash ^= PartialResults.GetHashCode();
      if (PunctuationModelId.Length != 0) hash ^= PunctuationModelId.GetHashCode();
      if (Threads != 0) hash ^= Threads.GetHashCode();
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
      // Hands off to WriteRawMessage, which calls InternalWriteTo below with a WriteContext over
      // the stream.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag is the field number shifted left by three, ORed with the wire type: tag 8 is
      // field 1 as a varint and tag 18 is field 2 as length-delimited. Fields holding their
      // default are left out entirely.
      if (Enabled != false) {
        output.WriteRawTag(8);
        output.WriteBool(Enabled);
      }
      if (ModelId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(ModelId);
      }
      if (Language.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Language);
      }
      if (vad_ != null) {
        output.WriteRawTag(34);
        // WriteMessage writes the nested message's length before its bytes, so the reader knows
        // where the nested message ends.
        output.WriteMessage(Vad);
      }
      if (SaveToDisk != false) {
        output.WriteRawTag(40);
        output.WriteBool(SaveToDisk);
      }
      // An empty list writes nothing; otherwise the codec writes all the enum values as one packed
      // block under tag 50.
      formats_.WriteTo(ref output, _repeated_formats_codec);
      if (RetentionDays != 0) {
        output.WriteRawTag(56);
        output.WriteInt32(RetentionDays);
      }
      hotwords_.WriteTo(ref output, _repeated_hotwords_codec);
      if (MinConfidence != 0F) {
        // Tag 77 is field 9 with wire type 5, a fixed 32-bit value, which is why CalculateSize
        // counts exactly 1 + 4 bytes for it.
        output.WriteRawTag(77);
        output.WriteFloat(MinConfidence);
      }
      if (PartialResults != false) {
        output.WriteRawTag(80);
        output.WriteBool(PartialResults);
      }
      if (PunctuationModelId.Length != 0) {
        output.WriteRawTag(90);
        output.WriteString(PunctuationModelId);
      }
      if (Threads != 0) {
        output.WriteRawTag(96);
        output.WriteInt32(Threads);
      }
      // Unknown fields are written after all known fields, keeping the bytes they were read as.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // This must follow InternalWriteTo field for field. Every tag here fits in one byte because
      // all field numbers are at most 15, hence the leading 1 + for each field. Example: ModelId
      // "abc" adds 1 tag byte, 1 length byte and 3 bytes of data, so 5 in all.
      int size = 0;
      if (Enabled != false) {
        // A bool takes one tag byte plus one value byte.
        size += 1 + 1;
      }
      if (ModelId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ModelId);
      }
      if (Language.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Language);
      }
      if (vad_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Vad);
      }
      if (SaveToDisk != false) {
        size += 1 + 1;
      }
      size += formats_.CalculateSize(_repeated_formats_codec);
      if (RetentionDays != 0) {
        // Example: RetentionDays 30 fits in one varint byte, adding 2; 300 needs two varint bytes,
        // adding 3; any negative value adds 11.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(RetentionDays);
      }
      size += hotwords_.CalculateSize(_repeated_hotwords_codec);
      if (MinConfidence != 0F) {
        size += 1 + 4;
      }
      if (PartialResults != false) {
        size += 1 + 1;
      }
      if (PunctuationModelId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PunctuationModelId);
      }
      if (Threads != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Threads);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(PartyLineTranscription other) {
      // Merging null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Scalars and strings are copied only when the source holds a non-default value, so a merge
      // can set a field but can never reset it to false, zero or "".
      if (other.Enabled != false) {
        Enabled = other.Enabled;
      }
      if (other.ModelId.Length != 0) {
        ModelId = other.ModelId;
      }
      if (other.Language.Length != 0) {
        Language = other.Language;
      }
      // The nested message is merged recursively rather than replaced; an empty VadSettings is
      // created first if this side has none, so fields set only on this side survive.
      if (other.vad_ != null) {
        if (vad_ == null) {
          Vad = new global::ValbeLia.Protos.VadSettings();
        }
        Vad.MergeFrom(other.Vad);
      }
      if (other.SaveToDisk != false) {
        SaveToDisk = other.SaveToDisk;
      }
      // Repeated fields are appended to, not replaced, so merging the same source twice doubles
      // its formats and hotwords, duplicates included.
      formats_.Add(other.formats_);
      if (other.RetentionDays != 0) {
        RetentionDays = other.RetentionDays;
      }
      hotwords_.Add(other.hotwords_);
      if (other.MinConfidence != 0F) {
        MinConfidence = other.MinConfidence;
      }
      if (other.PartialResults != false) {
        PartialResults = other.PartialResults;
      }
      if (other.PunctuationModelId.Length != 0) {
        PunctuationModelId = other.PunctuationModelId;
      }
      if (other.Threads != 0) {
        Threads = other.Threads;
      }
      // Unknown fields from both sides are combined; either side may be null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage wraps the stream in a ParseContext and calls InternalMergeFrom below;
      // existing values are merged into, not cleared.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 marks the end of a group; stopping here lets the enclosing parser check that
        // the group end matches.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Any tag not listed below is kept rather than dropped. This includes a known field
            // number sent with a different wire type: tag 10 is field 1 as length-delimited, so it
            // lands here instead of in Enabled.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Enabled = input.ReadBool();
            break;
          }
          case 18: {
            ModelId = input.ReadString();
            break;
          }
          case 26: {
            Language = input.ReadString();
            break;
          }
          case 34: {
            // When field 4 appears more than once, each occurrence merges into the same
            // VadSettings instead of replacing it.
            if (vad_ == null) {
              Vad = new global::ValbeLia.Protos.VadSettings();
            }
            input.ReadMessage(Vad);
            break;
          }
          case 40: {
            SaveToDisk = input.ReadBool();
            break;
          }
          // Both the packed form (tag 50, wire type 2) and the unpacked form (tag 48, wire type 0)
          // are accepted for field 6, and either one appends to the list.
          case 50:
          case 48: {
            formats_.AddEntriesFrom(ref input, _repeated_formats_codec);
            break;
          }
          case 56: {
            RetentionDays = input.ReadInt32();
            break;
          }
          case 66: {
            // Each occurrence of tag 66 appends one string, so repeated entries keep their order.
            hotwords_.AddEntriesFrom(ref input, _repeated_hotwords_codec);
            break;
          }
          case 77: {
            // When a scalar tag repeats, the later value overwrites the earlier one, so the last
            // occurrence wins.
            MinConfidence = input.ReadFloat();
            break;
          }
          case 80: {
            PartialResults = input.ReadBool();
            break;
          }
          case 90: {
            PunctuationModelId = input.ReadString();
            break;
          }
          case 96: {
            Threads = input.ReadInt32();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Carries a transcription status that is read and written the same way as
  /// PartyLineTranscription; its own Descriptor points at position 2 in the same list.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class PartyLineTranscriptionStatus : pb::IMessage<PartyLineTranscriptionStatus>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<PartyLineTranscriptionStatus> _parser = new pb::MessageParser<PartyLineTranscriptionStatus>(() => new PartyLineTranscriptionStatus());
    /// <summary>
    /// Null until an unrecognised tag or a merge supplies unknown fields.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<PartyLineTranscriptionStatus> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Depends on this message being the third entry in
      // PartylineReflection.Descriptor.MessageTypes.
      get { return global::ValbeLia.Protos.PartylineReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PartyLineTranscriptionStatus() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PartyLineTranscriptionStatus(PartyLineTranscriptionStatus other) : this() {
      // Every field is a value type or an immutable string, so copying the fields directly yields
      // an independent message; only the unknown fields are cloned.
      partyLineId_ = other.partyLineId_;
      state_ = other.state_;
      error_ = other.error_;
      activeTalkers_ = other.activeTalkers_;
      fallingBehind_ = other.fallingBehind_;
      coreId_ = other.coreId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PartyLineTranscriptionStatus Clone() {
      return new PartyLineTranscriptionStatus(this);
    }

    /// <summary>Field number for the "party_line_id" field.</summary>
    public const int PartyLineIdFieldNumber = 1;
    /// <summary>
    /// Written as an unsigned varint, so values of 2^28 and above take five bytes on the wire.
    /// </summary>
    private uint partyLineId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint PartyLineId {
      get { return partyLineId_; }
      set {
        partyLineId_ = value;
      }
    }

    /// <summary>Field number for the "state" field.</summary>
    public const int StateFieldNumber = 2;
    /// <summary>
    /// Disabled is the default: it is never written, it adds nothing to the hash, and it cannot
    /// overwrite another state in MergeFrom.
    /// </summary>
    private global::ValbeLia.Protos.PartyLineTranscriptionState state_ = global::ValbeLia.Protos.PartyLineTranscriptionState.Disabled;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.PartyLineTranscriptionState State {
      get { return state_; }
      set {
        state_ = value;
      }
    }

    /// <summary>Field number for the "error" field.</summary>
    public const int ErrorFieldNumber = 3;
    private string error_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Error {
      get { return error_; }
      set {
        error_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "active_talkers" field.</summary>
    public const int ActiveTalkersFieldNumber = 4;
    /// <summary>
    /// Zero counts as unset, and negative counts would be written as ten-byte varints.
    /// </summary>
    private int activeTalkers_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int ActiveTalkers {
      get { return activeTalkers_; }
      set {
        activeTalkers_ = value;
      }
    }

    /// <summary>Field number for the "falling_behind" field.</summary>
    public const int FallingBehindFieldNumber = 5;
    private bool fallingBehind_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool FallingBehind {
      get { return fallingBehind_; }
      set {
        fallingBehind_ = value;
      }
    }

    /// <summary>Field number for the "core_id" field.</summary>
    public const int CoreIdFieldNumber = 6;
    private int coreId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CoreId {
      get { return coreId_; }
      set {
        coreId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as PartyLineTranscriptionStatus);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(PartyLineTranscriptionStatus other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // All six fields and the unknown fields must match; there is no tolerance on any of them.
      if (PartyLineId != other.PartyLineId) return false;
      if (State != other.State) return false;
      if (Error != other.Error) return false;
      if (ActiveTalkers != other.ActiveTalkers) return false;
      if (FallingBehind != other.FallingBehind) return false;
      if (CoreId != other.CoreId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Follows the same rule as the other class: only fields that differ from their defaults
      // change the starting value of 1.
      int hash = 1;
      if (PartyLineId != 0) hash ^= PartyLineId.GetHashCode();
      if (State != global::ValbeLia.Protos.PartyLineTranscriptionState.Disabled) hash ^= State.GetHashCode();
      if (Error.Length != 0) hash ^= Error.GetHashCode();
      if (ActiveTalkers != 0) hash ^= ActiveTalkers.GetHashCode();
      if (FallingBehind != false) hash ^= FallingBehind.GetHashCode();
      if (CoreId != 0) hash ^= CoreId.GetHashCode();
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
      // Tags: 8 is field 1 varint, 16 is field 2 varint, 26 is field 3 length-delimited, 32, 40
      // and 48 are fields 4 to 6 as varints.
      if (PartyLineId != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(PartyLineId);
      }
      if (State != global::ValbeLia.Protos.PartyLineTranscriptionState.Disabled) {
        output.WriteRawTag(16);
        // The enum is written as its int value, so values with no name in
        // PartyLineTranscriptionState still round-trip.
        output.WriteEnum((int) State);
      }
      if (Error.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Error);
      }
      if (ActiveTalkers != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(ActiveTalkers);
      }
      if (FallingBehind != false) {
        output.WriteRawTag(40);
        output.WriteBool(FallingBehind);
      }
      if (CoreId != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(CoreId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must match InternalWriteTo field for field. Example: State set to a non-default value that
      // fits in one varint byte, plus Error "x", gives 2 + 3 = 5 bytes.
      int size = 0;
      if (PartyLineId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(PartyLineId);
      }
      if (State != global::ValbeLia.Protos.PartyLineTranscriptionState.Disabled) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) State);
      }
      if (Error.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Error);
      }
      if (ActiveTalkers != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ActiveTalkers);
      }
      if (FallingBehind != false) {
        size += 1 + 1;
      }
      if (CoreId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(CoreId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(PartyLineTranscriptionStatus other) {
      // Merging null is a no-op.
      if (other == null) {
        return;
      }
      if (other.PartyLineId != 0) {
        PartyLineId = other.PartyLineId;
      }
      // A source whose State is Disabled leaves this message's state untouched, so a merge cannot
      // switch a status back to Disabled.
      if (other.State != global::ValbeLia.Protos.PartyLineTranscriptionState.Disabled) {
        State = other.State;
      }
      if (other.Error.Length != 0) {
        Error = other.Error;
      }
      if (other.ActiveTalkers != 0) {
        ActiveTalkers = other.ActiveTalkers;
      }
      if (other.FallingBehind != false) {
        FallingBehind = other.FallingBehind;
      }
      if (other.CoreId != 0) {
        CoreId = other.CoreId;
      }
      // Unknown fields from both messages are combined.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Reads tags until ReadTag returns 0 at the end of the input.
      while ((tag = input.ReadTag()) != 0) {
        // Returns on a group-end tag and leaves the check of the group's boundary to the enclosing
        // parser.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Unhandled tags, including known field numbers sent with another wire type, are kept
            // in _unknownFields.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            PartyLineId = input.ReadUInt32();
            break;
          }
          case 16: {
            // The raw int is cast without checking, so a number unknown to
            // PartyLineTranscriptionState is kept as that number rather than rejected.
            State = (global::ValbeLia.Protos.PartyLineTranscriptionState) input.ReadEnum();
            break;
          }
          case 26: {
            Error = input.ReadString();
            break;
          }
          case 32: {
            ActiveTalkers = input.ReadInt32();
            break;
          }
          case 40: {
            FallingBehind = input.ReadBool();
            break;
          }
          case 48: {
            // As with every scalar case here, a repeated tag overwrites the earlier value.
            CoreId = input.ReadInt32();
            break;
          }
        }
      }
    }
  }

  #endregion
}

#endregion Designer generated code
