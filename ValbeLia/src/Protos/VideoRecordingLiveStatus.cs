/*
 * Holds a snapshot of fourteen scalar status values and reads and writes it in the protobuf binary
 * format. Parsing enters through Parser or MergeFrom(CodedInputStream), which reach
 * InternalMergeFrom, where each wire tag is switched to a property setter and anything
 * unrecognized is kept in _unknownFields. Writing goes through WriteTo into InternalWriteTo, which
 * emits only fields holding a non-default value, in field-number order, followed by the kept
 * unknown fields; CalculateSize has to count exactly those bytes. Equals, GetHashCode,
 * MergeFrom(other) and the copy constructor each walk the same field list, so a new field must be
 * added to all of them.
 */
using System;

namespace ValbeLia.Protos {
  [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed class VideoRecordingLiveStatus : global::Google.Protobuf.IMessage<VideoRecordingLiveStatus>
      , global::Google.Protobuf.IMessage
      , IEquatable<VideoRecordingLiveStatus>
      , global::Google.Protobuf.IDeepCloneable<VideoRecordingLiveStatus>
      , global::Google.Protobuf.IBufferMessage {

    /// <summary>
    /// Shared parser with no state of its own; its factory gives each parse a fresh empty instance,
    /// and the parsed bytes are merged into that instance.
    /// </summary>
    private static readonly global::Google.Protobuf.MessageParser<VideoRecordingLiveStatus> _parser = new global::Google.Protobuf.MessageParser<VideoRecordingLiveStatus>(() => new VideoRecordingLiveStatus());

    /// <summary>
    /// Holds input fields whose tag this class does not recognize, so they survive a
    /// parse-then-write round trip. It is null until such a field arrives or a merge or clone
    /// brings one in.
    /// </summary>
    private global::Google.Protobuf.UnknownFieldSet? _unknownFields;

    /// <summary>Field number for the "recording" field.</summary>
    public const int RecordingFieldNumber = 1;
    /// <summary>
    /// Each backing field starts at its proto default (false, zero, empty string, or Mjpeg). Those
    /// defaults are what the write, size, hash and merge code treat as not set.
    /// </summary>
    private bool recording_;

    /// <summary>Field number for the "waitingForKeyframe" field.</summary>
    public const int WaitingForKeyframeFieldNumber = 2;
    private bool waitingForKeyframe_;

    /// <summary>Field number for the "currentFile" field.</summary>
    public const int CurrentFileFieldNumber = 3;
    /// <summary>
    /// Starts as an empty string rather than null, so the .Length tests in hashing, writing, sizing
    /// and merging never meet null.
    /// </summary>
    private string currentFile_ = "";

    /// <summary>Field number for the "fileElapsedMs" field.</summary>
    public const int FileElapsedMsFieldNumber = 4;
    private long fileElapsedMs_;

    /// <summary>Field number for the "elapsedMs" field.</summary>
    public const int ElapsedMsFieldNumber = 5;
    private long elapsedMs_;

    /// <summary>Field number for the "fileBytes" field.</summary>
    public const int FileBytesFieldNumber = 6;
    private long fileBytes_;

    /// <summary>Field number for the "pictures" field.</summary>
    public const int PicturesFieldNumber = 7;
    /// <summary>
    /// Pictures, PicturesDropped and Files are unsigned and go out through WriteUInt64. The long
    /// fields use WriteInt64, where a negative value takes ten varint bytes on the wire.
    /// </summary>
    private ulong pictures_;

    /// <summary>Field number for the "picturesDropped" field.</summary>
    public const int PicturesDroppedFieldNumber = 8;
    private ulong picturesDropped_;

    /// <summary>Field number for the "files" field.</summary>
    public const int FilesFieldNumber = 9;
    private ulong files_;

    /// <summary>Field number for the "passthrough" field.</summary>
    public const int PassthroughFieldNumber = 10;
    private bool passthrough_;

    /// <summary>Field number for the "encoder" field.</summary>
    public const int EncoderFieldNumber = 11;
    private string encoder_ = "";

    /// <summary>Field number for the "recordedCodec" field.</summary>
    public const int RecordedCodecFieldNumber = 12;
    /// <summary>
    /// Mjpeg is the value treated as unset. A status holding Mjpeg writes no bytes for this field,
    /// and merging from such a status leaves the target's codec unchanged.
    /// </summary>
    private global::ValbeLia.Protos.VideoCodec recordedCodec_ = global::ValbeLia.Protos.VideoCodec.Mjpeg;

    /// <summary>Field number for the "lastError" field.</summary>
    public const int LastErrorFieldNumber = 13;
    private string lastError_ = "";

    /// <summary>Field number for the "lastPictureUnixMs" field.</summary>
    public const int LastPictureUnixMsFieldNumber = 14;
    private long lastPictureUnixMs_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static global::Google.Protobuf.MessageParser<VideoRecordingLiveStatus> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static global::Google.Protobuf.Reflection.MessageDescriptor Descriptor {
      // Looks the descriptor up by position in VideoRecordingReflection's message list, so index 0
      // has to remain this message's place there.
      get { return global::ValbeLia.Protos.VideoRecordingReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    global::Google.Protobuf.Reflection.MessageDescriptor global::Google.Protobuf.IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public VideoRecordingLiveStatus() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public VideoRecordingLiveStatus(VideoRecordingLiveStatus other) : this() {
      // Copies each field by value. The strings are immutable, so sharing them between the two
      // instances is harmless.
      recording_ = other.recording_;
      waitingForKeyframe_ = other.waitingForKeyframe_;
      currentFile_ = other.currentFile_;
      fileElapsedMs_ = other.fileElapsedMs_;
      elapsedMs_ = other.elapsedMs_;
      fileBytes_ = other.fileBytes_;
      pictures_ = other.pictures_;
      picturesDropped_ = other.picturesDropped_;
      files_ = other.files_;
      passthrough_ = other.passthrough_;
      encoder_ = other.encoder_;
      recordedCodec_ = other.recordedCodec_;
      lastError_ = other.lastError_;
      lastPictureUnixMs_ = other.lastPictureUnixMs_;
      // Unknown fields go through UnknownFieldSet.Clone, so the copy does not share that mutable
      // set with the source.
      _unknownFields = global::Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public VideoRecordingLiveStatus Clone() {
      // Returns a full copy made by the copy constructor; the copy and the original can then
      // change independently.
      return new VideoRecordingLiveStatus(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Recording {
      get { return recording_; }
      set {
        recording_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool WaitingForKeyframe {
      get { return waitingForKeyframe_; }
      set {
        waitingForKeyframe_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CurrentFile {
      get { return currentFile_; }
      set {
        // CheckNotNull rejects null with an exception, which keeps every string field non-null for
        // the .Length tests elsewhere. Assign an empty string to clear the value instead.
        currentFile_ = global::Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long FileElapsedMs {
      get { return fileElapsedMs_; }
      set {
        fileElapsedMs_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long ElapsedMs {
      get { return elapsedMs_; }
      set {
        elapsedMs_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long FileBytes {
      get { return fileBytes_; }
      set {
        fileBytes_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong Pictures {
      get { return pictures_; }
      set {
        pictures_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong PicturesDropped {
      get { return picturesDropped_; }
      set {
        picturesDropped_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong Files {
      get { return files_; }
      set {
        files_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Passthrough {
      get { return passthrough_; }
      set {
        passthrough_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Encoder {
      get { return encoder_; }
      set {
        encoder_ = global::Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.VideoCodec RecordedCodec {
      get { return recordedCodec_; }
      set {
        recordedCodec_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string LastError {
      get { return lastError_; }
      set {
        lastError_ = global::Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long LastPictureUnixMs {
      get { return lastPictureUnixMs_; }
      set {
        lastPictureUnixMs_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object? other) {
      // Any object of another type, or null, becomes a null argument here and compares unequal.
      return Equals(other as VideoRecordingLiveStatus);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(VideoRecordingLiveStatus? other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // Same-instance shortcut; this skips the field-by-field walk.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares every field in turn. Strings compare by value with ordinal equality, so file
      // names that differ only in letter case count as unequal.
      if (Recording != other.Recording) return false;
      if (WaitingForKeyframe != other.WaitingForKeyframe) return false;
      if (CurrentFile != other.CurrentFile) return false;
      if (FileElapsedMs != other.FileElapsedMs) return false;
      if (ElapsedMs != other.ElapsedMs) return false;
      if (FileBytes != other.FileBytes) return false;
      if (Pictures != other.Pictures) return false;
      if (PicturesDropped != other.PicturesDropped) return false;
      if (Files != other.Files) return false;
      if (Passthrough != other.Passthrough) return false;
      if (Encoder != other.Encoder) return false;
      if (RecordedCodec != other.RecordedCodec) return false;
      if (LastError != other.LastError) return false;
      if (LastPictureUnixMs != other.LastPictureUnixMs) return false;
      // Unknown fields take part as well, so two statuses with the same known fields but different
      // unrecognized input are not equal. object.Equals treats two null sets as equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only the fields holding non-default values. An all-default
      // instance with no unknown fields therefore hashes to 1.
      int hash = 1;
      if (Recording != false) hash ^= Recording.GetHashCode();
      if (WaitingForKeyframe != false) hash ^= WaitingForKeyframe.GetHashCode();
      if (CurrentFile.Length != 0) hash ^= CurrentFile.GetHashCode();
      if (FileElapsedMs != 0L) hash ^= FileElapsedMs.GetHashCode();
      if (ElapsedMs != 0L) hash ^= ElapsedMs.GetHashCode();
      if (FileBytes != 0L) hash ^= FileBytes.GetHashCode();
      if (Pictures != 0UL) hash ^= Pictures.GetHashCode();
      if (PicturesDropped != 0UL) hash ^= PicturesDropped.GetHashCode();
      if (Files != 0UL) hash ^= Files.GetHashCode();
      if (Passthrough != false) hash ^= Passthrough.GetHashCode();
      if (Encoder.Length != 0) hash ^= Encoder.GetHashCode();
      if (RecordedCodec != global::ValbeLia.Protos.VideoCodec.Mjpeg) hash ^= RecordedCodec.GetHashCode();
      if (LastError.Length != 0) hash ^= LastError.GetHashCode();
      if (LastPictureUnixMs != 0L) hash ^= LastPictureUnixMs.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces the JSON diagnostic text, which the DebuggerDisplay attribute on the class also
      // shows.
      return global::Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(global::Google.Protobuf.CodedOutputStream output) {
      // Hands off to InternalWriteTo through the buffer-based writer.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void global::Google.Protobuf.IBufferMessage.InternalWriteTo(ref global::Google.Protobuf.WriteContext output) {
      // Each tag is the field number times eight plus the wire type; field 1 with varint type 0
      // gives 8. A false bool is skipped entirely, so a reader sees no field and keeps its own
      // default.
      if (Recording != false) {
        output.WriteRawTag(8);
        output.WriteBool(Recording);
      }
      if (WaitingForKeyframe != false) {
        output.WriteRawTag(16);
        output.WriteBool(WaitingForKeyframe);
      }
      if (CurrentFile.Length != 0) {
        // Wire type 2 marks a length-delimited value, so field 3 gives 3*8+2 = 26. WriteString
        // prefixes the UTF-8 bytes with their length.
        output.WriteRawTag(26);
        output.WriteString(CurrentFile);
      }
      if (FileElapsedMs != 0L) {
        output.WriteRawTag(32);
        output.WriteInt64(FileElapsedMs);
      }
      if (ElapsedMs != 0L) {
        output.WriteRawTag(40);
        output.WriteInt64(ElapsedMs);
      }
      if (FileBytes != 0L) {
        output.WriteRawTag(48);
        output.WriteInt64(FileBytes);
      }
      if (Pictures != 0UL) {
        output.WriteRawTag(56);
        output.WriteUInt64(Pictures);
      }
      if (PicturesDropped != 0UL) {
        output.WriteRawTag(64);
        output.WriteUInt64(PicturesDropped);
      }
      if (Files != 0UL) {
        output.WriteRawTag(72);
        output.WriteUInt64(Files);
      }
      if (Passthrough != false) {
        output.WriteRawTag(80);
        output.WriteBool(Passthrough);
      }
      if (Encoder.Length != 0) {
        output.WriteRawTag(90);
        output.WriteString(Encoder);
      }
      if (RecordedCodec != global::ValbeLia.Protos.VideoCodec.Mjpeg) {
        // The enum is written as its integer in varint form; field 12 with type 0 gives tag 96.
        output.WriteRawTag(96);
        output.WriteEnum((int) RecordedCodec);
      }
      if (LastError.Length != 0) {
        output.WriteRawTag(106);
        output.WriteString(LastError);
      }
      if (LastPictureUnixMs != 0L) {
        // Field 14 is the highest, with tag 14*8+0 = 112. Every tag here stays below 128 and fits
        // in one byte, which CalculateSize counts on.
        output.WriteRawTag(112);
        output.WriteInt64(LastPictureUnixMs);
      }
      if (_unknownFields != null) {
        // Unknown fields are appended after all known ones, whatever their position was in the
        // input.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must add up to exactly the bytes InternalWriteTo emits, under the same non-default
      // conditions. Each tag costs one byte because every field number is below 16.
      int size = 0;
      if (Recording != false) {
        // One tag byte plus one byte for the bool varint.
        size += 1 + 1;
      }
      if (WaitingForKeyframe != false) {
        size += 1 + 1;
      }
      if (CurrentFile.Length != 0) {
        // For example, CurrentFile "a.mp4" is five UTF-8 bytes plus a one-byte length, so
        // ComputeStringSize gives 6 and the field adds 7.
        size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeStringSize(CurrentFile);
      }
      if (FileElapsedMs != 0L) {
        // ComputeInt64Size counts varint bytes. The value 1000 needs two bytes, so this adds 3; a
        // negative value needs ten bytes and adds 11.
        size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeInt64Size(FileElapsedMs);
      }
      if (ElapsedMs != 0L) {
        size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeInt64Size(ElapsedMs);
      }
      if (FileBytes != 0L) {
        size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeInt64Size(FileBytes);
      }
      if (Pictures != 0UL) {
        size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeUInt64Size(Pictures);
      }
      if (PicturesDropped != 0UL) {
        size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeUInt64Size(PicturesDropped);
      }
      if (Files != 0UL) {
        size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeUInt64Size(Files);
      }
      if (Passthrough != false) {
        // Same one-plus-one count as the other bools, since true encodes as a single varint byte.
        size += 1 + 1;
      }
      if (Encoder.Length != 0) {
        size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeStringSize(Encoder);
      }
      if (RecordedCodec != global::ValbeLia.Protos.VideoCodec.Mjpeg) {
        // Sized through the enum's integer value, matching the WriteEnum call that writes it.
        size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeEnumSize((int) RecordedCodec);
      }
      if (LastError.Length != 0) {
        size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeStringSize(LastError);
      }
      if (LastPictureUnixMs != 0L) {
        size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeInt64Size(LastPictureUnixMs);
      }
      if (_unknownFields != null) {
        // Adds the bytes the kept unknown fields will re-emit, tags included.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(VideoRecordingLiveStatus other) {
      // A null source leaves this instance unchanged and does not throw.
      if (other == null) {
        return;
      }
      // Only non-default source values are copied, so a merge can set fields but never clear them.
      // For example, a source with Recording false leaves a true Recording as it was.
      if (other.Recording != false) {
        Recording = other.Recording;
      }
      if (other.WaitingForKeyframe != false) {
        WaitingForKeyframe = other.WaitingForKeyframe;
      }
      if (other.CurrentFile.Length != 0) {
        CurrentFile = other.CurrentFile;
      }
      if (other.FileElapsedMs != 0L) {
        FileElapsedMs = other.FileElapsedMs;
      }
      if (other.ElapsedMs != 0L) {
        ElapsedMs = other.ElapsedMs;
      }
      if (other.FileBytes != 0L) {
        FileBytes = other.FileBytes;
      }
      if (other.Pictures != 0UL) {
        Pictures = other.Pictures;
      }
      if (other.PicturesDropped != 0UL) {
        PicturesDropped = other.PicturesDropped;
      }
      if (other.Files != 0UL) {
        Files = other.Files;
      }
      if (other.Passthrough != false) {
        Passthrough = other.Passthrough;
      }
      if (other.Encoder.Length != 0) {
        Encoder = other.Encoder;
      }
      if (other.RecordedCodec != global::ValbeLia.Protos.VideoCodec.Mjpeg) {
        RecordedCodec = other.RecordedCodec;
      }
      if (other.LastError.Length != 0) {
        LastError = other.LastError;
      }
      if (other.LastPictureUnixMs != 0L) {
        LastPictureUnixMs = other.LastPictureUnixMs;
      }
      // The source's unknown fields are added to this instance's set, not swapped in for it.
      _unknownFields = global::Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(global::Google.Protobuf.CodedInputStream input) {
      // Reads into this instance through InternalMergeFrom. Fields the input does not carry keep
      // their current values.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void global::Google.Protobuf.IBufferMessage.InternalMergeFrom(ref global::Google.Protobuf.ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        // The low three bits of a tag hold the wire type. Returning here hands control back to the
        // enclosing parse, which owns that group.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Any tag not listed below is kept as an unknown field and does not fail the parse.
            // This includes a known field number sent with another wire type, such as tag 10 for
            // field 1.
            _unknownFields = global::Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // If the same tag appears again later in the input, the later value overwrites this
            // one.
            Recording = input.ReadBool();
            break;
          }
          case 16: {
            WaitingForKeyframe = input.ReadBool();
            break;
          }
          case 26: {
            // Passes through the CurrentFile setter, so the string is stored only after the same
            // null check as a direct assignment.
            CurrentFile = input.ReadString();
            break;
          }
          case 32: {
            FileElapsedMs = input.ReadInt64();
            break;
          }
          case 40: {
            ElapsedMs = input.ReadInt64();
            break;
          }
          case 48: {
            FileBytes = input.ReadInt64();
            break;
          }
          case 56: {
            Pictures = input.ReadUInt64();
            break;
          }
          case 64: {
            PicturesDropped = input.ReadUInt64();
            break;
          }
          case 72: {
            Files = input.ReadUInt64();
            break;
          }
          case 80: {
            Passthrough = input.ReadBool();
            break;
          }
          case 90: {
            Encoder = input.ReadString();
            break;
          }
          case 96: {
            // The integer is cast without a range check. A codec number this enum does not name is
            // kept as that number and written back out unchanged unless it equals Mjpeg.
            RecordedCodec = (global::ValbeLia.Protos.VideoCodec) input.ReadEnum();
            break;
          }
          case 106: {
            LastError = input.ReadString();
            break;
          }
          case 112: {
            // Last known case; its tag 112 matches the write side, so a written status parses back
            // into the same fields.
            LastPictureUnixMs = input.ReadInt64();
            break;
          }
        }
      }
    }

  }

}
