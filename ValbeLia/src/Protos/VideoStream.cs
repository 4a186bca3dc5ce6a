/*
 * Defines four protocol buffer message classes: one describes what a single video codec can do,
 * and the other three each carry one list, of inbound streams, of outbound streams or of numeric
 * session IDs. Each class follows the same cycle: callers set fields through properties,
 * CalculateSize and WriteTo (through InternalWriteTo) turn the values into wire-format bytes, and
 * the static Parser or MergeFrom(CodedInputStream) rebuilds an instance by dispatching on field
 * tags in InternalMergeFrom. Fields left at their default values are omitted from the output.
 * Fields read from input that a class has no case for are kept in _unknownFields and written back
 * out. Each Descriptor property points into the shared VideoStreamReflection descriptor by
 * position, which ties every class to its slot in that list.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using System;

namespace ValbeLia.Protos
{
    /// <summary>Encode/decode capability per codec.</summary>
    [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class VideoCodecCapability : IMessage<VideoCodecCapability>, IMessage, IEquatable<VideoCodecCapability>, IDeepCloneable<VideoCodecCapability>, IBufferMessage
    {
        /// <summary>
        /// Holds fields read from input whose tags this class doesn't recognise. It stays null
        /// until one appears, so every use either checks for null or goes through UnknownFieldSet
        /// helpers that accept null.
        /// </summary>
        private UnknownFieldSet _unknownFields;

        /// <summary>
        /// Shared parser. Each parse builds a fresh instance through the factory in _parser, so
        /// parsed results don't share field state with each other.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageParser<VideoCodecCapability> Parser { get { return _parser; } }

        /// <summary>
        /// Looks up this message by position 5 in VideoStreamReflection.Descriptor.MessageTypes, so
        /// that slot must stay matched to this class.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
        {
            get { return VideoStreamReflection.Descriptor.MessageTypes[5]; }
        }

        /// <summary>
        /// Explicit IMessage implementation, so code that holds only the interface reaches the same
        /// static descriptor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        Google.Protobuf.Reflection.MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public VideoCodecCapability() { }

        /// <summary>
        /// Copy constructor behind Clone. The enum and bools are value types and strings are
        /// immutable, so plain assignment gives an independent copy. Only the unknown-field set is
        /// cloned explicitly, so later merges into the copy don't alter the source.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public VideoCodecCapability(VideoCodecCapability other) : this()
        {
            codec_ = other.codec_;
            canDecode_ = other.canDecode_;
            canEncode_ = other.canEncode_;
            backend_ = other.backend_;
            unavailableReason_ = other.unavailableReason_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        /// <summary>
        /// Returns an independent copy through the copy constructor; changing either instance
        /// afterwards doesn't affect the other.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public VideoCodecCapability Clone()
        {
            return new VideoCodecCapability(this);
        }

        /// <summary>Field number for the "codec" field.</summary>
        public const int CodecFieldNumber = 1;

        /// <summary>
        /// Zero is the enum default. A zero Codec counts as unset, so it is omitted from output,
        /// ignored by MergeFrom and left out of the hash.
        /// </summary>
        private VideoCodec codec_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public VideoCodec Codec
        {
            get { return codec_; }
            set { codec_ = value; }
        }

        /// <summary>Field number for the "can_decode" field.</summary>
        public const int CanDecodeFieldNumber = 2;

        /// <summary>
        /// False is the default and means absent on the wire. Only true is written, merged or
        /// hashed, and the same holds for canEncode_ below.
        /// </summary>
        private bool canDecode_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool CanDecode
        {
            get { return canDecode_; }
            set { canDecode_ = value; }
        }

        /// <summary>Field number for the "can_encode" field.</summary>
        public const int CanEncodeFieldNumber = 3;

        private bool canEncode_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool CanEncode
        {
            get { return canEncode_; }
            set { canEncode_ = value; }
        }

        /// <summary>Field number for the "backend" field.</summary>
        public const int BackendFieldNumber = 4;

        /// <summary>
        /// Starts as the empty string rather than null, and the setter rejects null. This lets the
        /// Length checks in hashing, sizing, writing and merging read it without a null test.
        /// </summary>
        private string backend_ = "";
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string Backend
        {
            get { return backend_; }
            // ProtoPreconditions.CheckNotNull throws ArgumentNullException for null; to clear the
            // field, assign the empty string instead.
            set { backend_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        /// <summary>Field number for the "unavailable_reason" field.</summary>
        public const int UnavailableReasonFieldNumber = 5;

        /// <summary>
        /// Same empty-string default and null rule as backend_. An empty reason can't be told apart
        /// from no reason once serialized.
        /// </summary>
        private string unavailableReason_ = "";
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string UnavailableReason
        {
            get { return unavailableReason_; }
            set { unavailableReason_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) { return Equals(other as VideoCodecCapability); }

        /// <summary>
        /// Compares field by field in field-number order, and strings compare by content through
        /// the string != operator. Two instances whose unknown fields differ are unequal even if
        /// every known field matches.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(VideoCodecCapability other)
        {
            if (ReferenceEquals(other, null)) { return false; }
            if (ReferenceEquals(other, this)) { return true; }
            if (Codec != other.Codec) return false;
            if (CanDecode != other.CanDecode) return false;
            if (CanEncode != other.CanEncode) return false;
            if (Backend != other.Backend) return false;
            if (UnavailableReason != other.UnavailableReason) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Starts at 1 and XORs in the hash of each field that differs from its default, so equal
        /// messages hash alike. For example, a message with only CanDecode true gives 1 ^
        /// true.GetHashCode(). Because XOR ignores order, messages that differ only in which bool
        /// is set can collide, which is allowed.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Codec != 0) hash ^= Codec.GetHashCode();
            if (CanDecode != false) hash ^= CanDecode.GetHashCode();
            if (CanEncode != false) hash ^= CanEncode.GetHashCode();
            if (Backend.Length != 0) hash ^= Backend.GetHashCode();
            if (UnavailableReason.Length != 0) hash ^= UnavailableReason.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Returns diagnostic JSON text from JsonFormatter.ToDiagnosticString, which the
        /// class-level DebuggerDisplay attribute shows in the debugger.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        /// <summary>
        /// Hands this message to the output stream, which calls InternalWriteTo below. Callers that
        /// need the byte count beforehand use CalculateSize.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        /// <summary>
        /// Writes fields in ascending field-number order, each as a one-byte tag followed by its
        /// value, and skips any field still at its default, so a fresh instance writes zero bytes.
        /// Each tag is the field number shifted left three bits plus the wire type. Tags 8, 16 and
        /// 24 are fields 1 to 3 as varints (wire type 0). Tags 34 and 42 are fields 4 and 5 as
        /// length-delimited strings (4 &lt;&lt; 3 | 2 = 34).
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (Codec != 0)
            {
                output.WriteRawTag(8);
                // The enum is written as its underlying int varint, so a negative value would take
                // ten bytes.
                output.WriteEnum((int) Codec);
            }
            if (CanDecode != false)
            {
                output.WriteRawTag(16);
                output.WriteBool(CanDecode);
            }
            if (CanEncode != false)
            {
                output.WriteRawTag(24);
                output.WriteBool(CanEncode);
            }
            if (Backend.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(Backend);
            }
            if (UnavailableReason.Length != 0)
            {
                output.WriteRawTag(42);
                output.WriteString(UnavailableReason);
            }
            // Unknown fields captured while parsing are written after the known ones, so they
            // survive a parse-then-write round trip.
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        /// <summary>
        /// Must match InternalWriteTo field for field, because the output stream sizes its buffer
        /// and any enclosing length prefix from this count. Changing one without the other corrupts
        /// the encoding.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (Codec != 0)
            {
                // One tag byte plus the varint length of the enum value. Codec 3 costs 1 + 1 = 2
                // bytes, while a value of 200 needs a two-byte varint, for 1 + 2 = 3.
                size += 1 + CodedOutputStream.ComputeEnumSize((int) Codec);
            }
            if (CanDecode != false)
            {
                // One tag byte plus one byte for the bool, because true encodes as the single
                // varint byte 1.
                size += 1 + 1;
            }
            if (CanEncode != false)
            {
                size += 1 + 1;
            }
            if (Backend.Length != 0)
            {
                // ComputeStringSize covers the length prefix and the UTF-8 bytes. A Backend of
                // "abc" costs 1 tag + 1 length + 3 data = 5 bytes, and a non-ASCII character adds
                // more than one byte.
                size += 1 + CodedOutputStream.ComputeStringSize(Backend);
            }
            if (UnavailableReason.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(UnavailableReason);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        /// <summary>
        /// Copies only the fields of other that aren't at their default, so merging can't clear a
        /// value. If this has CanEncode true and other has it false, CanEncode stays true, and an
        /// empty other.Backend leaves this Backend as it was. A null other is ignored.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(VideoCodecCapability other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Codec != 0)
            {
                Codec = other.Codec;
            }
            if (other.CanDecode != false)
            {
                CanDecode = other.CanDecode;
            }
            if (other.CanEncode != false)
            {
                CanEncode = other.CanEncode;
            }
            if (other.Backend.Length != 0)
            {
                Backend = other.Backend;
            }
            if (other.UnavailableReason.Length != 0)
            {
                UnavailableReason = other.UnavailableReason;
            }
            // Combines both unknown-field sets, keeping this instance's entries and adding those
            // from other.
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Reads from the coded stream and merges into this instance rather than replacing it.
        /// Fields already set keep their values unless the input carries those fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        /// <summary>
        /// Reads one tag at a time and routes it by the full tag value. A known field number that
        /// arrives with an unexpected wire type therefore falls to the default branch and is kept
        /// as unknown, not misread.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            // ReadTag returns 0 at the end of the input, which ends the loop.
            while ((tag = input.ReadTag()) != 0)
            {
                // Wire type 4 marks the end of a group. Returning here lets this message be read
                // as a group body, stopping at the closing tag.
                if ((tag & 7) == 4)
                {
                    return;
                }
                switch (tag)
                {
                    default:
                    {
                        // Stores the whole unrecognised field and consumes its bytes, so the next
                        // ReadTag lands on the following field.
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    }

                    case 8:
                    {
                        // A repeated tag overwrites the earlier value, so the last occurrence
                        // wins. The int is cast without checking that it names a declared
                        // VideoCodec member.
                        Codec = (VideoCodec) input.ReadEnum();
                        break;
                    }

                    case 16:
                    {
                        CanDecode = input.ReadBool();
                        break;
                    }

                    case 24:
                    {
                        CanEncode = input.ReadBool();
                        break;
                    }

                    case 34:
                    {
                        // ReadString decodes the length-prefixed bytes as UTF-8 and doesn't return
                        // null, so the setter's null check passes.
                        Backend = input.ReadString();
                        break;
                    }

                    case 42:
                    {
                        UnavailableReason = input.ReadString();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Factory for the empty instances that the parser then fills through MergeFrom.
        /// </summary>
        private static readonly MessageParser<VideoCodecCapability> _parser = new MessageParser<VideoCodecCapability>(() => new VideoCodecCapability());
    }

    /// <summary>Request to add video inbound streams.</summary>
    [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class AddVideoInboundStreamsRequest : IMessage<AddVideoInboundStreamsRequest>, IMessage, IEquatable<AddVideoInboundStreamsRequest>, IDeepCloneable<AddVideoInboundStreamsRequest>, IBufferMessage
    {
        /// <summary>
        /// Message whose only field is a list of VideoInboundStream entries. With no scalar fields,
        /// equality, hashing, sizing and merging all reduce to the list plus unknown fields.
        /// </summary>
        private UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageParser<AddVideoInboundStreamsRequest> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
        {
            // Slot 6 in the shared descriptor's message list must stay in step with this class.
            get { return VideoStreamReflection.Descriptor.MessageTypes[6]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        Google.Protobuf.Reflection.MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public AddVideoInboundStreamsRequest() { }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public AddVideoInboundStreamsRequest(AddVideoInboundStreamsRequest other) : this()
        {
            // RepeatedField.Clone copies the list and deep-clones each element, because the
            // element type supports deep cloning. Edits to the copy's entries therefore don't
            // reach the original.
            streams_ = other.streams_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public AddVideoInboundStreamsRequest Clone()
        {
            return new AddVideoInboundStreamsRequest(this);
        }

        /// <summary>Field number for the "streams" field.</summary>
        public const int StreamsFieldNumber = 1;

        /// <summary>
        /// Readonly with only a getter. Callers add, remove or clear entries through the returned
        /// list but can't swap in another list, and it is never null.
        /// </summary>
        private readonly RepeatedField<VideoInboundStream> streams_ = new RepeatedField<VideoInboundStream>();
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public RepeatedField<VideoInboundStream> Streams
        {
            get { return streams_; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) { return Equals(other as AddVideoInboundStreamsRequest); }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(AddVideoInboundStreamsRequest other)
        {
            if (ReferenceEquals(other, null)) { return false; }
            if (ReferenceEquals(other, this)) { return true; }
            // RepeatedField equality checks the count and then each element in order, so the same
            // streams in a different order make the requests unequal.
            if (!streams_.Equals(other.streams_)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            // The list's hash is always mixed in, even when the list is empty, unlike the scalar
            // fields above, which count only when non-default.
            hash ^= streams_.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            // Writes each entry as tag 10 (field 1, length-delimited), a length prefix and the
            // stream's own encoding. An empty list writes nothing.
            streams_.WriteTo(ref output, _repeated_streams_codec);
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            // For each entry the codec adds one tag byte, the varint length and the entry's own
            // size. Two entries of 20 bytes each take 2 × (1 + 1 + 20) = 44 bytes.
            size += streams_.CalculateSize(_repeated_streams_codec);
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(AddVideoInboundStreamsRequest other)
        {
            if (other == null)
            {
                return;
            }
            // Appends other's entries after the current ones, replacing and de-duplicating
            // nothing. Merging [A, B] into [A] gives [A, A, B].
            streams_.Add(other.streams_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4)
                {
                    return;
                }
                switch (tag)
                {
                    default:
                    {
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    }

                    case 10:
                    {
                        // Each tag-10 record holds one stream. AddEntriesFrom parses it with
                        // VideoInboundStream.Parser and appends it, so entries spread across the
                        // input keep their arrival order.
                        streams_.AddEntriesFrom(ref input, _repeated_streams_codec);
                        break;
                    }
                }
            }
        }

        private static readonly MessageParser<AddVideoInboundStreamsRequest> _parser = new MessageParser<AddVideoInboundStreamsRequest>(() => new AddVideoInboundStreamsRequest());

        /// <summary>
        /// Binds field 1's tag 10 to the element parser. Writing, sizing and reading all share it,
        /// so the three agree on the encoding.
        /// </summary>
        private static readonly FieldCodec<VideoInboundStream> _repeated_streams_codec = FieldCodec.ForMessage(10, VideoInboundStream.Parser);
    }

    /// <summary>Request to add video outbound streams.</summary>
    [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class AddVideoOutboundStreamsRequest : IMessage<AddVideoOutboundStreamsRequest>, IMessage, IEquatable<AddVideoOutboundStreamsRequest>, IDeepCloneable<AddVideoOutboundStreamsRequest>, IBufferMessage
    {
        /// <summary>
        /// Same shape as AddVideoInboundStreamsRequest, but the list holds VideoOutboundStream
        /// entries. The same cloning, ordering, merging and encoding rules apply.
        /// </summary>
        private UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageParser<AddVideoOutboundStreamsRequest> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
        {
            // Uses slot 7 of the shared descriptor list.
            get { return VideoStreamReflection.Descriptor.MessageTypes[7]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        Google.Protobuf.Reflection.MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public AddVideoOutboundStreamsRequest() { }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public AddVideoOutboundStreamsRequest(AddVideoOutboundStreamsRequest other) : this()
        {
            streams_ = other.streams_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public AddVideoOutboundStreamsRequest Clone()
        {
            return new AddVideoOutboundStreamsRequest(this);
        }

        /// <summary>Field number for the "streams" field.</summary>
        public const int StreamsFieldNumber = 1;

        /// <summary>
        /// Never-null list of outbound entries, edited in place through Streams.
        /// </summary>
        private readonly RepeatedField<VideoOutboundStream> streams_ = new RepeatedField<VideoOutboundStream>();
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public RepeatedField<VideoOutboundStream> Streams
        {
            get { return streams_; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) { return Equals(other as AddVideoOutboundStreamsRequest); }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(AddVideoOutboundStreamsRequest other)
        {
            if (ReferenceEquals(other, null)) { return false; }
            if (ReferenceEquals(other, this)) { return true; }
            if (!streams_.Equals(other.streams_)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            hash ^= streams_.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            streams_.WriteTo(ref output, _repeated_streams_codec);
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            size += streams_.CalculateSize(_repeated_streams_codec);
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(AddVideoOutboundStreamsRequest other)
        {
            if (other == null)
            {
                return;
            }
            // Append-only merge, with existing entries kept first.
            streams_.Add(other.streams_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4)
                {
                    return;
                }
                switch (tag)
                {
                    default:
                    {
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    }

                    case 10:
                    {
                        // Appends one VideoOutboundStream per tag-10 record, in input order.
                        streams_.AddEntriesFrom(ref input, _repeated_streams_codec);
                        break;
                    }
                }
            }
        }

        private static readonly MessageParser<AddVideoOutboundStreamsRequest> _parser = new MessageParser<AddVideoOutboundStreamsRequest>(() => new AddVideoOutboundStreamsRequest());

        /// <summary>
        /// Tag 10 with VideoOutboundStream.Parser, used alike by writing, sizing and reading.
        /// </summary>
        private static readonly FieldCodec<VideoOutboundStream> _repeated_streams_codec = FieldCodec.ForMessage(10, VideoOutboundStream.Parser);
    }

    /// <summary>Request to remove video streams by session IDs.</summary>
    [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class RemoveVideoStreamsRequest : IMessage<RemoveVideoStreamsRequest>, IMessage, IEquatable<RemoveVideoStreamsRequest>, IDeepCloneable<RemoveVideoStreamsRequest>, IBufferMessage
    {
        /// <summary>
        /// Message whose only field is a list of unsigned 32-bit session IDs. Unlike the stream
        /// lists, these are plain varints, which the input may carry packed or one per tag.
        /// </summary>
        private UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageParser<RemoveVideoStreamsRequest> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
        {
            // Slot 8 in the shared descriptor list.
            get { return VideoStreamReflection.Descriptor.MessageTypes[8]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        Google.Protobuf.Reflection.MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public RemoveVideoStreamsRequest() { }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public RemoveVideoStreamsRequest(RemoveVideoStreamsRequest other) : this()
        {
            // Cloning a list of uint copies the values, so the copy and the source are
            // independent.
            sessionIds_ = other.sessionIds_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public RemoveVideoStreamsRequest Clone()
        {
            return new RemoveVideoStreamsRequest(this);
        }

        /// <summary>Field number for the "session_ids" field.</summary>
        public const int SessionIdsFieldNumber = 1;

        /// <summary>
        /// Holds IDs in insertion order and keeps duplicates; the list is never null.
        /// </summary>
        private readonly RepeatedField<uint> sessionIds_ = new RepeatedField<uint>();
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public RepeatedField<uint> SessionIds
        {
            get { return sessionIds_; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) { return Equals(other as RemoveVideoStreamsRequest); }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(RemoveVideoStreamsRequest other)
        {
            if (ReferenceEquals(other, null)) { return false; }
            if (ReferenceEquals(other, this)) { return true; }
            // Order-sensitive comparison, so [1, 2] and [2, 1] are unequal.
            if (!sessionIds_.Equals(other.sessionIds_)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            hash ^= sessionIds_.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            // With the tag-10 codec the IDs are written packed: one tag, one total length, then
            // every ID as a varint back to back. An empty list writes nothing.
            sessionIds_.WriteTo(ref output, _repeated_sessionIds_codec);
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            // With packing, IDs [1, 300] take 1 tag byte + 1 length byte + 1 byte for 1 + 2 bytes
            // for 300 = 5 bytes.
            size += sessionIds_.CalculateSize(_repeated_sessionIds_codec);
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(RemoveVideoStreamsRequest other)
        {
            if (other == null)
            {
                return;
            }
            // Appends other's IDs as they are, so [5] merged with [5, 6] gives [5, 5, 6].
            sessionIds_.Add(other.sessionIds_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4)
                {
                    return;
                }
                switch (tag)
                {
                    default:
                    {
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    }

                    // Tag 8 is field 1 as a single varint and tag 10 is the packed form. Accepting
                    // both means input in either encoding parses, and both branches append to the
                    // same list.
                    case 8:
                    case 10:
                    {
                        sessionIds_.AddEntriesFrom(ref input, _repeated_sessionIds_codec);
                        break;
                    }
                }
            }
        }

        private static readonly MessageParser<RemoveVideoStreamsRequest> _parser = new MessageParser<RemoveVideoStreamsRequest>(() => new RemoveVideoStreamsRequest());

        /// <summary>
        /// Tag 10 selects packed output for this field, while reading still accepts both forms
        /// through the case labels above.
        /// </summary>
        private static readonly FieldCodec<uint> _repeated_sessionIds_codec = FieldCodec.ForUInt32(10);
    }
}
