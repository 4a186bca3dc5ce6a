/*
 * Defines three protobuf message types that share one integer field at number 1 or an AudioChannel
 * sub-message. GetAudioChannelBufferRequest pairs an int32 with an AudioChannel.
 * GetAudioChannelBufferResponse pairs the same int32 with a byte buffer. AudioChannelParameters
 * holds an AudioChannel, a flag, four unsigned counters and a signed index. Every class follows
 * one pattern: setters fill private fields, InternalWriteTo and CalculateSize walk the fields in
 * ascending field number and skip default values, and InternalMergeFrom reads tags in a loop and
 * switches on them. The public WriteTo and MergeFrom(CodedInputStream) pass the message to the
 * library, which calls back into those IBufferMessage members. Unrecognised fields are kept per
 * instance and written back after the known ones.
 */
using Google.Protobuf;
using System;
using System.Diagnostics;

namespace ValbeLia.Protos;

/// <summary>
/// Holds an int32 at field 1 and an AudioChannel message at field 2. The AudioChannel is the only
/// reference-type field here, so it alone is deep-copied, created on demand and merged rather than
/// replaced.
/// </summary>
[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class GetAudioChannelBufferRequest : Google.Protobuf.IMessage<GetAudioChannelBufferRequest>, Google.Protobuf.IMessage, System.IEquatable<GetAudioChannelBufferRequest>, Google.Protobuf.IDeepCloneable<GetAudioChannelBufferRequest>, Google.Protobuf.IBufferMessage
{
    /// <summary>
    /// Each parse runs the factory lambda to get a fresh empty instance, so messages parsed through
    /// this shared parser start with no state in common.
    /// </summary>
    private static readonly Google.Protobuf.MessageParser<GetAudioChannelBufferRequest> _parser = new Google.Protobuf.MessageParser<GetAudioChannelBufferRequest>(() => new GetAudioChannelBufferRequest());
    /// <summary>
    /// Holds wire fields whose tags match no case in InternalMergeFrom. It stays null until the
    /// first such field arrives, and every null check on it below depends on that.
    /// </summary>
    private Google.Protobuf.UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<GetAudioChannelBufferRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
      // The descriptor is looked up by position in the DiagnosticToolsReflection message list, so
      // this index has to stay in step with that list for reflection and JSON output to see the
      // right schema.
      get { return DiagnosticToolsReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetAudioChannelBufferRequest() {
    }

    /// <summary>
    /// The int is copied by value and the sub-message through its own Clone, so later edits to the
    /// copy's AudioChannel leave the source message untouched. A null sub-message stays null.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetAudioChannelBufferRequest(GetAudioChannelBufferRequest other) : this() {
              userData_ = other.userData_;
              audioChannel_ = other.audioChannel_ != null ? other.audioChannel_.Clone() : null;
              _unknownFields = global::Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
            }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetAudioChannelBufferRequest Clone() {
      return new GetAudioChannelBufferRequest(this);
    }

    /// <summary>Field number for the "userData" field.</summary>
    public const int UserDataFieldNumber = 1;
    /// <summary>
    /// As a proto3 scalar, 0 is both the default and the absent state, so a value of 0 is never
    /// written, hashed or copied by MergeFrom.
    /// </summary>
    private int userData_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int UserData {
      get { return userData_; }
      set {
              userData_ = value;
            }
    }

    /// <summary>Field number for the "audioChannel" field.</summary>
    public const int AudioChannelFieldNumber = 2;
    /// <summary>
    /// Null means the sub-message is absent. The setter accepts null, and writing, sizing and
    /// hashing all skip the field in that case.
    /// </summary>
    private global::ValbeLia.Protos.AudioChannel audioChannel_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.AudioChannel AudioChannel {
      get { return audioChannel_; }
      set {
              audioChannel_ = value;
            }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The as cast yields null for any other type, so comparing with a different class falls into
      // the null check and returns false.
      return Equals(other as GetAudioChannelBufferRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(GetAudioChannelBufferRequest other) {
      if (ReferenceEquals(other, null)) {
              return false;
            }
      if (ReferenceEquals(other, this)) {
              return true;
            }
      // Fields are compared in field order. AudioChannel goes through object.Equals, so two nulls
      // match and null against an instance does not. Unknown fields are compared too, so equal
      // known values with different unread fields still give false.
      if (UserData != other.UserData) return false;
      if (!object.Equals(AudioChannel, other.AudioChannel)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default field. Fields at their default
      // contribute nothing, just as they are left off the wire, which keeps the hash consistent
      // with Equals.
      int hash = 1;
      if (UserData != 0) hash ^= UserData.GetHashCode();
      if (audioChannel_ != null) hash ^= AudioChannel.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Renders the message as JSON through the library's diagnostic formatter. The
      // DebuggerDisplay attribute on the class shows this same text in the debugger.
      return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(Google.Protobuf.CodedOutputStream output) {
      // The stream calls back into InternalWriteTo, so the per-field encoding lives only there.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output) {
      // Each tag is the field number shifted left three bits, ORed with the wire type. 8 is (1 <<
      // 3) | 0 for a varint at field 1, and 18 is (2 << 3) | 2 for a length-delimited field 2.
      if (UserData != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(UserData);
      }
      if (audioChannel_ != null) {
        output.WriteRawTag(18);
        // WriteMessage puts the sub-message's byte length before its body so a reader knows where
        // it ends.
        output.WriteMessage(AudioChannel);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must agree byte for byte with InternalWriteTo. Each present field costs one tag byte plus
      // its payload. For example, UserData = 300 needs a 2-byte varint, 3 bytes in all. A negative
      // int32 is sign-extended to a 10-byte varint, so UserData = -1 costs 11.
      int size = 0;
      if (UserData != 0) {
        size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(UserData);
      }
      if (audioChannel_ != null) {
        // ComputeMessageSize counts the length prefix as well as the sub-message body, matching
        // what WriteMessage emits.
        size += 1 + Google.Protobuf.CodedOutputStream.ComputeMessageSize(AudioChannel);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(GetAudioChannelBufferRequest other) {
      // Merging from null changes nothing.
      if (other == null) {
        return;
      }
      // A scalar is overwritten only when the source holds a non-zero value, so a merge can never
      // reset a field back to 0.
      if (other.UserData != 0) {
        UserData = other.UserData;
      }
      // The source sub-message is merged into the existing one field by field rather than
      // replacing it. An empty instance is created first when this side has none.
      if (other.audioChannel_ != null) {
        if (audioChannel_ == null) {
          AudioChannel = new global::ValbeLia.Protos.AudioChannel();
        }
        AudioChannel.MergeFrom(other.AudioChannel);
      }
      // Unknown fields from both sides are combined. The result stays null only when both sides
      // are null.
      _unknownFields = global::Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Google.Protobuf.CodedInputStream input) {
      // The stream calls InternalMergeFrom. Reading into an instance that already has values
      // merges into it rather than clearing it first.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input) {
      uint tag;
      // ReadTag returns 0 at end of input, which ends the loop. A tag whose low three bits equal 4
      // marks the end of a group, and returning there leaves it for the enclosing reader.
      while ((tag = input.ReadTag()) != 0) {
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }

        // Any tag not matched below goes to default and is kept as an unknown field. This includes
        // a known field number arriving with an unexpected wire type.
        switch(tag) {
          default:
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // If field 1 occurs more than once, the last value read wins.
            UserData = input.ReadInt32();
            break;
          }
          case 18: {
            // Repeated occurrences of field 2 are merged into the same AudioChannel instance
            // instead of replacing it.
            if (audioChannel_ == null) {
              AudioChannel = new global::ValbeLia.Protos.AudioChannel();
            }
            input.ReadMessage(AudioChannel);
            break;
          }
        }
      }
    }

  }

/// <summary>
/// Pairs the same int32 at field 1 with a bytes field at 2. Unlike the request, field 2 is never
/// null and uses ByteString.Empty as its absent state.
/// </summary>
[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class GetAudioChannelBufferResponse : Google.Protobuf.IMessage<GetAudioChannelBufferResponse>, Google.Protobuf.IMessage, System.IEquatable<GetAudioChannelBufferResponse>, Google.Protobuf.IDeepCloneable<GetAudioChannelBufferResponse>, Google.Protobuf.IBufferMessage
  {
    private static readonly Google.Protobuf.MessageParser<GetAudioChannelBufferResponse> _parser = new Google.Protobuf.MessageParser<GetAudioChannelBufferResponse>(() => new GetAudioChannelBufferResponse());
    private Google.Protobuf.UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<GetAudioChannelBufferResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
      get { return DiagnosticToolsReflection.Descriptor.MessageTypes[7]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetAudioChannelBufferResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetAudioChannelBufferResponse(GetAudioChannelBufferResponse other) : this() {
              userData_ = other.userData_;
              // The buffer reference is assigned directly, so copy and source point at the same
              // ByteString.
              audioBuffer_ = other.audioBuffer_;
              _unknownFields = global::Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
            }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetAudioChannelBufferResponse Clone() {
      return new GetAudioChannelBufferResponse(this);
    }

    /// <summary>Field number for the "userData" field.</summary>
    public const int UserDataFieldNumber = 1;
    private int userData_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int UserData {
      get { return userData_; }
      set {
              userData_ = value;
            }
    }

    /// <summary>Field number for the "audioBuffer" field.</summary>
    public const int AudioBufferFieldNumber = 2;
    /// <summary>
    /// The field starts as ByteString.Empty, so the property is never null. Writing, sizing,
    /// hashing and merging all treat an empty buffer as absent.
    /// </summary>
    private Google.Protobuf.ByteString audioBuffer_ = Google.Protobuf.ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Google.Protobuf.ByteString AudioBuffer {
      get { return audioBuffer_; }
      set {
              // CheckNotNull throws ArgumentNullException for null, so a caller clears the buffer
              // by assigning ByteString.Empty.
              audioBuffer_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
            }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GetAudioChannelBufferResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(GetAudioChannelBufferResponse other) {
      if (ReferenceEquals(other, null)) {
              return false;
            }
      if (ReferenceEquals(other, this)) {
              return true;
            }
      if (UserData != other.UserData) return false;
      // ByteString's != compares contents, so two separately read buffers holding the same bytes
      // count as equal.
      if (AudioBuffer != other.AudioBuffer) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (UserData != 0) hash ^= UserData.GetHashCode();
      // A length test replaces the null test used for message fields, since this field is never
      // null.
      if (AudioBuffer.Length != 0) hash ^= AudioBuffer.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(Google.Protobuf.CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output) {
      if (UserData != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(UserData);
      }
      // Tag 18 marks field 2 as length-delimited. WriteBytes writes the byte count and then the
      // bytes.
      if (AudioBuffer.Length != 0) {
        output.WriteRawTag(18);
        output.WriteBytes(AudioBuffer);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (UserData != 0) {
        size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(UserData);
      }
      if (AudioBuffer.Length != 0) {
        // ComputeBytesSize includes the length prefix. For example, a 5-byte buffer costs 1 tag
        // byte, 1 length byte and 5 data bytes, 7 in all.
        size += 1 + Google.Protobuf.CodedOutputStream.ComputeBytesSize(AudioBuffer);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(GetAudioChannelBufferResponse other) {
      if (other == null) {
        return;
      }
      if (other.UserData != 0) {
        UserData = other.UserData;
      }
      // A non-empty source buffer replaces this one whole; the two byte sequences are not joined.
      if (other.AudioBuffer.Length != 0) {
        AudioBuffer = other.AudioBuffer;
      }
      _unknownFields = global::Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Google.Protobuf.CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }

        switch(tag) {
          default:
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            UserData = input.ReadInt32();
            break;
          }
          case 18: {
            // If field 2 occurs more than once, the last buffer read wins, whereas the request's
            // message field merges its occurrences.
            AudioBuffer = input.ReadBytes();
            break;
          }
        }
      }
    }

  }

/// <summary>
/// Holds seven fields: an AudioChannel at 1, a bool at 2, four uint32 values at 3 to 6 and an int32
/// at 7. Field 1 is handled like the request's sub-message, and the rest are scalars that drop off
/// the wire at their default.
/// </summary>
[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class AudioChannelParameters : Google.Protobuf.IMessage<AudioChannelParameters>, Google.Protobuf.IMessage, System.IEquatable<AudioChannelParameters>, Google.Protobuf.IDeepCloneable<AudioChannelParameters>, Google.Protobuf.IBufferMessage
  {
    private static readonly Google.Protobuf.MessageParser<AudioChannelParameters> _parser = new Google.Protobuf.MessageParser<AudioChannelParameters>(() => new AudioChannelParameters());
    private Google.Protobuf.UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<AudioChannelParameters> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
      get { return DiagnosticToolsReflection.Descriptor.MessageTypes[8]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AudioChannelParameters() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AudioChannelParameters(AudioChannelParameters other) : this() {
              // Only AudioChannel needs its own Clone; every other field is a value type copied by
              // assignment.
              audioChannel_ = other.audioChannel_ != null ? other.audioChannel_.Clone() : null;
              isEnabled_ = other.isEnabled_;
              lastStartRead_ = other.lastStartRead_;
              lastEndRead_ = other.lastEndRead_;
              lastStartWrite_ = other.lastStartWrite_;
              lastEndWrite_ = other.lastEndWrite_;
              channelArrayIndex_ = other.channelArrayIndex_;
              _unknownFields = global::Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
            }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AudioChannelParameters Clone() {
      return new AudioChannelParameters(this);
    }

    /// <summary>Field number for the "audioChannel" field.</summary>
    public const int AudioChannelFieldNumber = 1;
    /// <summary>
    /// Null means absent. MergeFrom and InternalMergeFrom create an instance before merging into
    /// it.
    /// </summary>
    private global::ValbeLia.Protos.AudioChannel audioChannel_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.AudioChannel AudioChannel {
      get { return audioChannel_; }
      set {
              audioChannel_ = value;
            }
    }

    /// <summary>Field number for the "isEnabled" field.</summary>
    public const int IsEnabledFieldNumber = 2;
    /// <summary>
    /// False is the default, so only true is written, hashed or merged.
    /// </summary>
    private bool isEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsEnabled {
      get { return isEnabled_; }
      set {
              isEnabled_ = value;
            }
    }

    /// <summary>Field number for the "lastStartRead" field.</summary>
    public const int LastStartReadFieldNumber = 3;
    /// <summary>
    /// Written as an unsigned varint, so a value takes 1 to 5 bytes on the wire.
    /// </summary>
    private uint lastStartRead_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint LastStartRead {
      get { return lastStartRead_; }
      set {
              lastStartRead_ = value;
            }
    }

    /// <summary>Field number for the "lastEndRead" field.</summary>
    public const int LastEndReadFieldNumber = 4;
    private uint lastEndRead_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint LastEndRead {
      get { return lastEndRead_; }
      set {
              lastEndRead_ = value;
            }
    }

    /// <summary>Field number for the "lastStartWrite" field.</summary>
    public const int LastStartWriteFieldNumber = 5;
    private uint lastStartWrite_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint LastStartWrite {
      get { return lastStartWrite_; }
      set {
              lastStartWrite_ = value;
            }
    }

    /// <summary>Field number for the "lastEndWrite" field.</summary>
    public const int LastEndWriteFieldNumber = 6;
    private uint lastEndWrite_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint LastEndWrite {
      get { return lastEndWrite_; }
      set {
              lastEndWrite_ = value;
            }
    }

    /// <summary>Field number for the "channelArrayIndex" field.</summary>
    public const int ChannelArrayIndexFieldNumber = 7;
    /// <summary>
    /// Unlike the four uint32 fields, this is signed. A negative index is sign-extended to a
    /// 10-byte varint.
    /// </summary>
    private int channelArrayIndex_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int ChannelArrayIndex {
      get { return channelArrayIndex_; }
      set {
              channelArrayIndex_ = value;
            }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as AudioChannelParameters);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(AudioChannelParameters other) {
      if (ReferenceEquals(other, null)) {
              return false;
            }
      if (ReferenceEquals(other, this)) {
              return true;
            }
      // Fields are compared in field order, stopping at the first difference. Unknown fields are
      // compared last.
      if (!object.Equals(AudioChannel, other.AudioChannel)) return false;
      if (IsEnabled != other.IsEnabled) return false;
      if (LastStartRead != other.LastStartRead) return false;
      if (LastEndRead != other.LastEndRead) return false;
      if (LastStartWrite != other.LastStartWrite) return false;
      if (LastEndWrite != other.LastEndWrite) return false;
      if (ChannelArrayIndex != other.ChannelArrayIndex) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Same scheme as the other types: start at 1 and XOR in only non-default fields, so messages
      // that Equals calls equal hash alike.
      int hash = 1;
      if (audioChannel_ != null) hash ^= AudioChannel.GetHashCode();
      if (IsEnabled != false) hash ^= IsEnabled.GetHashCode();
      if (LastStartRead != 0) hash ^= LastStartRead.GetHashCode();
      if (LastEndRead != 0) hash ^= LastEndRead.GetHashCode();
      if (LastStartWrite != 0) hash ^= LastStartWrite.GetHashCode();
      if (LastEndWrite != 0) hash ^= LastEndWrite.GetHashCode();
      if (ChannelArrayIndex != 0) hash ^= ChannelArrayIndex.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(Google.Protobuf.CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output) {
      // Tag 10 is (1 << 3) | 2 for the length-delimited sub-message. Tags 16, 24, 32, 40, 48 and
      // 56 are fields 2 to 7 as varints, (n << 3) | 0. Fields go out in ascending number, then
      // unknown fields.
      if (audioChannel_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(AudioChannel);
      }
      if (IsEnabled != false) {
        output.WriteRawTag(16);
        output.WriteBool(IsEnabled);
      }
      if (LastStartRead != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(LastStartRead);
      }
      if (LastEndRead != 0) {
        output.WriteRawTag(32);
        output.WriteUInt32(LastEndRead);
      }
      if (LastStartWrite != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(LastStartWrite);
      }
      if (LastEndWrite != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(LastEndWrite);
      }
      if (ChannelArrayIndex != 0) {
        output.WriteRawTag(56);
        output.WriteInt32(ChannelArrayIndex);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must match InternalWriteTo. Each present field costs one tag byte plus its payload.
      int size = 0;
      if (audioChannel_ != null) {
        size += 1 + Google.Protobuf.CodedOutputStream.ComputeMessageSize(AudioChannel);
      }
      if (IsEnabled != false) {
        // A true bool is one tag byte plus one varint byte holding 1, so no Compute call is
        // needed.
        size += 1 + 1;
      }
      if (LastStartRead != 0) {
        // For example, LastStartRead = 200 needs a 2-byte varint, 3 bytes with its tag. The uint
        // maximum, 4294967295, needs 5, so 6 in all.
        size += 1 + Google.Protobuf.CodedOutputStream.ComputeUInt32Size(LastStartRead);
      }
      if (LastEndRead != 0) {
        size += 1 + Google.Protobuf.CodedOutputStream.ComputeUInt32Size(LastEndRead);
      }
      if (LastStartWrite != 0) {
        size += 1 + Google.Protobuf.CodedOutputStream.ComputeUInt32Size(LastStartWrite);
      }
      if (LastEndWrite != 0) {
        size += 1 + Google.Protobuf.CodedOutputStream.ComputeUInt32Size(LastEndWrite);
      }
      if (ChannelArrayIndex != 0) {
        size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(ChannelArrayIndex);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(AudioChannelParameters other) {
      // Merging from null changes nothing.
      if (other == null) {
        return;
      }
      // The sub-message is merged into an existing one, or into a new empty one when this side has
      // none.
      if (other.audioChannel_ != null) {
        if (audioChannel_ == null) {
          AudioChannel = new global::ValbeLia.Protos.AudioChannel();
        }
        AudioChannel.MergeFrom(other.AudioChannel);
      }
      // Only a true source value is copied, so merging can set the flag but never clear it.
      if (other.IsEnabled != false) {
        IsEnabled = other.IsEnabled;
      }
      // Each counter is copied only when non-zero in the source, so a merge keeps this side's
      // value whenever the source holds 0.
      if (other.LastStartRead != 0) {
        LastStartRead = other.LastStartRead;
      }
      if (other.LastEndRead != 0) {
        LastEndRead = other.LastEndRead;
      }
      if (other.LastStartWrite != 0) {
        LastStartWrite = other.LastStartWrite;
      }
      if (other.LastEndWrite != 0) {
        LastEndWrite = other.LastEndWrite;
      }
      if (other.ChannelArrayIndex != 0) {
        ChannelArrayIndex = other.ChannelArrayIndex;
      }
      _unknownFields = global::Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Google.Protobuf.CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input) {
      uint tag;
      // Loops until ReadTag returns 0 at end of input. A tag whose low three bits equal 4 ends a
      // group and stops the read.
      while ((tag = input.ReadTag()) != 0) {
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }

        // Tags that match no case, including a known field with the wrong wire type, are kept as
        // unknown fields.
        switch(tag) {
          default:
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Each occurrence of tag 10 merges into the same AudioChannel instance, created here on
          // first sight.
          case 10: {
            if (audioChannel_ == null) {
              AudioChannel = new global::ValbeLia.Protos.AudioChannel();
            }
            input.ReadMessage(AudioChannel);
            break;
          }
          // For the scalar cases, the last occurrence of a field in the input wins.
          case 16: {
            IsEnabled = input.ReadBool();
            break;
          }
          case 24: {
            LastStartRead = input.ReadUInt32();
            break;
          }
          case 32: {
            LastEndRead = input.ReadUInt32();
            break;
          }
          case 40: {
            LastStartWrite = input.ReadUInt32();
            break;
          }
          case 48: {
            LastEndWrite = input.ReadUInt32();
            break;
          }
          case 56: {
            ChannelArrayIndex = input.ReadInt32();
            break;
          }
        }
      }
    }

  }
