/*
 * Protocol Buffers message classes for adding, removing and listing audio files, each carrying its
 * fields and implementing its own equality, hashing, size calculation, binary writing and parsing.
 * Writing runs through WriteTo into InternalWriteTo, reading through MergeFrom(CodedInputStream)
 * or the static Parser into InternalMergeFrom, and CalculateSize must agree byte-for-byte with
 * what InternalWriteTo emits. Fields that the parse switch does not recognise are kept in
 * _unknownFields and written back out, so a message can be read and rewritten without losing data.
 * Each class finds its descriptor by position in the AudioFilesReflection message list.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace ValbeLia.Protos
{
    /// <summary>
    /// Response carrying a user value and one status per affected file; the DebuggerDisplay
    /// attribute shows the JSON diagnostic string in the debugger.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class AddAudioFilesResponse : IMessage<AddAudioFilesResponse>, IBufferMessage
    {
        /// <summary>
        /// Field numbers come from the schema; each wire tag is (field number &lt;&lt; 3) | wire
        /// type, so field 1 as a varint gives tag 8.
        /// </summary>
        public const int UserDataFieldNumber = 1;
        public const int StatusFieldNumber = 2;

        private static readonly MessageParser<AddAudioFilesResponse> _parser = new MessageParser<AddAudioFilesResponse>(() => new AddAudioFilesResponse());
        /// <summary>
        /// Tag 18 is field 2 with the length-delimited wire type (2 &lt;&lt; 3 | 2), so the
        /// statuses are written packed into one block; the lambdas convert between the enum and its
        /// int wire value, and numbers with no enum member are kept as cast values.
        /// </summary>
        private static readonly FieldCodec<AudioActionStatus> _repeated_status_codec = FieldCodec.ForEnum(18u, x => (int)x, x => (AudioActionStatus)x);

        /// <summary>
        /// Stays null until an unrecognised field is parsed or merged, and every member null-checks
        /// it before use.
        /// </summary>
        private UnknownFieldSet _unknownFields;
        private int userData_;
        private readonly RepeatedField<AudioActionStatus> status_ = new RepeatedField<AudioActionStatus>();

        public static MessageParser<AddAudioFilesResponse> Parser => _parser;

        /// <summary>
        /// Index 8 must match this message's position in the reflection descriptor; changing the
        /// schema order without updating it binds the wrong descriptor.
        /// </summary>
        public static MessageDescriptor Descriptor => AudioFilesReflection.Descriptor.MessageTypes[8];

        MessageDescriptor IMessage.Descriptor => Descriptor;

        public AddAudioFilesResponse()
        {
        }

        /// <summary>
        /// Copy constructor used by Clone; the status list is cloned rather than shared, so adding
        /// to the copy does not change the original.
        /// </summary>
        public AddAudioFilesResponse(AddAudioFilesResponse other) : this()
        {
            userData_ = other.userData_;
            status_ = other.status_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        public AddAudioFilesResponse Clone() => new AddAudioFilesResponse(this);

        public int UserData
        {
            get => userData_;
            set => userData_ = value;
        }

        /// <summary>
        /// No setter: callers change the contents of this list in place, and parsing and merging
        /// append to it.
        /// </summary>
        public RepeatedField<AudioActionStatus> Status => status_;

        public override bool Equals(object other) => Equals(other as AddAudioFilesResponse);

        /// <summary>
        /// Equal when the user value, the status list (same elements in the same order) and any
        /// retained unknown fields all match.
        /// </summary>
        public bool Equals(AddAudioFilesResponse other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (UserData != other.UserData)
                return false;
            if (!status_.Equals(other.status_))
                return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// XORing in UserData only when it is non-zero changes nothing, since zero's hash is zero;
        /// equal messages therefore still hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 1;
            if (UserData != 0)
                hash ^= UserData.GetHashCode();
            hash ^= status_.GetHashCode();
            if (_unknownFields != null)
                hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        /// <summary>
        /// Hands off to the buffer-based writer, which calls InternalWriteTo below.
        /// </summary>
        public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

        /// <summary>
        /// Writes fields in field-number order, followed by unknown fields; a zero UserData is the
        /// proto3 default and is omitted entirely.
        /// </summary>
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (UserData != 0)
            {
                // Raw tag 8 marks field 1 as a varint.
                output.WriteRawTag(8);
                output.WriteInt32(UserData);
            }
            // With an empty list the packed codec writes nothing, not even a tag.
            status_.WriteTo(ref output, _repeated_status_codec);
            _unknownFields?.WriteTo(ref output);
        }

        /// <summary>
        /// Must count exactly the bytes InternalWriteTo writes, because callers size buffers and
        /// length prefixes from it.
        /// </summary>
        public int CalculateSize()
        {
            int size = 0;
            // One tag byte plus the varint length: UserData 300 takes 2 varint bytes, so 3 bytes;
            // a negative int32 is sign-extended and takes 10 varint bytes, so 11.
            if (UserData != 0)
                size += 1 + CodedOutputStream.ComputeInt32Size(UserData);
            size += status_.CalculateSize(_repeated_status_codec);
            if (_unknownFields != null)
                size += _unknownFields.CalculateSize();
            return size;
        }

        /// <summary>
        /// Merging a null message is a no-op.
        /// </summary>
        public void MergeFrom(AddAudioFilesResponse other)
        {
            if (other == null)
                return;
            // A zero in the other message cannot be told apart from an unset field, so it never
            // overwrites this one's value.
            if (other.UserData != 0)
                UserData = other.UserData;
            // Appends rather than replaces: merging a message with two statuses into one with
            // three leaves five, duplicates included.
            status_.Add(other.status_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

        /// <summary>
        /// Reads tags until end of input, when ReadTag returns 0; repeated occurrences of field 1
        /// leave the last value read.
        /// </summary>
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                // Wire type 4 is an end-group marker, which appears when this message is nested as
                // a group; returning leaves that marker for the caller to check.
                if ((tag & 7) == 4)
                    return;

                switch (tag)
                {
                    case 8:
                        UserData = input.ReadInt32();
                        break;
                    // Tag 16 is field 2 as a single unpacked varint and 18 is the packed block;
                    // both are accepted, so either encoding of the list parses.
                    case 16:
                    case 18:
                        status_.AddEntriesFrom(ref input, _repeated_status_codec);
                        break;
                    // Unrecognised tags are read and kept rather than dropped or rejected, so
                    // newer fields survive a round trip.
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Request naming, besides the user value, the session ids whose audio files are to be removed;
    /// its layout matches the response above, but its repeated field holds unsigned integers.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class RemoveAudioFilesRequest : IMessage<RemoveAudioFilesRequest>, IBufferMessage
    {
        public const int UserDataFieldNumber = 1;
        public const int SessionIdsFieldNumber = 2;

        private static readonly MessageParser<RemoveAudioFilesRequest> _parser = new MessageParser<RemoveAudioFilesRequest>(() => new RemoveAudioFilesRequest());
        /// <summary>
        /// Tag 18 makes the ids packed: three ids 1, 2, 300 become tag 18, length byte 4, then
        /// varints of 1, 1 and 2 bytes.
        /// </summary>
        private static readonly FieldCodec<uint> _repeated_sessionIds_codec = FieldCodec.ForUInt32(18u);

        private UnknownFieldSet _unknownFields;
        private int userData_;
        private readonly RepeatedField<uint> sessionIds_ = new RepeatedField<uint>();

        public static MessageParser<RemoveAudioFilesRequest> Parser => _parser;

        /// <summary>
        /// Position 9 in the reflection descriptor's message list.
        /// </summary>
        public static MessageDescriptor Descriptor => AudioFilesReflection.Descriptor.MessageTypes[9];

        MessageDescriptor IMessage.Descriptor => Descriptor;

        public RemoveAudioFilesRequest()
        {
        }

        public RemoveAudioFilesRequest(RemoveAudioFilesRequest other) : this()
        {
            userData_ = other.userData_;
            sessionIds_ = other.sessionIds_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        public RemoveAudioFilesRequest Clone() => new RemoveAudioFilesRequest(this);

        public int UserData
        {
            get => userData_;
            set => userData_ = value;
        }

        /// <summary>
        /// Read-only list reference; callers add or remove ids on the list itself.
        /// </summary>
        public RepeatedField<uint> SessionIds => sessionIds_;

        public override bool Equals(object other) => Equals(other as RemoveAudioFilesRequest);

        public bool Equals(RemoveAudioFilesRequest other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (UserData != other.UserData)
                return false;
            if (!sessionIds_.Equals(other.sessionIds_))
                return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        public override int GetHashCode()
        {
            int hash = 1;
            if (UserData != 0)
                hash ^= UserData.GetHashCode();
            hash ^= sessionIds_.GetHashCode();
            if (_unknownFields != null)
                hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

        /// <summary>
        /// Same order as the response: field 1 when non-zero, then the packed ids, then unknown
        /// fields.
        /// </summary>
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (UserData != 0)
            {
                output.WriteRawTag(8);
                output.WriteInt32(UserData);
            }
            // An empty id list produces no bytes, so an empty request with UserData 0 serialises
            // to zero bytes.
            sessionIds_.WriteTo(ref output, _repeated_sessionIds_codec);
            _unknownFields?.WriteTo(ref output);
        }

        public int CalculateSize()
        {
            int size = 0;
            if (UserData != 0)
                size += 1 + CodedOutputStream.ComputeInt32Size(UserData);
            size += sessionIds_.CalculateSize(_repeated_sessionIds_codec);
            if (_unknownFields != null)
                size += _unknownFields.CalculateSize();
            return size;
        }

        public void MergeFrom(RemoveAudioFilesRequest other)
        {
            if (other == null)
                return;
            if (other.UserData != 0)
                UserData = other.UserData;
            // Ids from the other request are appended after the existing ones, with no removal of
            // repeats.
            sessionIds_.Add(other.sessionIds_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4)
                    return;

                switch (tag)
                {
                    case 8:
                        UserData = input.ReadInt32();
                        break;
                    // Tag 16 carries one unpacked id and 18 a packed run; each path appends to
                    // sessionIds_.
                    case 16:
                    case 18:
                        sessionIds_.AddEntriesFrom(ref input, _repeated_sessionIds_codec);
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Result of a remove request, laid out field-for-field like AddAudioFilesResponse: user value
    /// as field 1, packed statuses as field 2.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class RemoveAudioFilesResponse : IMessage<RemoveAudioFilesResponse>, IBufferMessage
    {
        public const int UserDataFieldNumber = 1;
        public const int StatusFieldNumber = 2;

        private static readonly MessageParser<RemoveAudioFilesResponse> _parser = new MessageParser<RemoveAudioFilesResponse>(() => new RemoveAudioFilesResponse());
        private static readonly FieldCodec<AudioActionStatus> _repeated_status_codec = FieldCodec.ForEnum(18u, x => (int)x, x => (AudioActionStatus)x);

        private UnknownFieldSet _unknownFields;
        private int userData_;
        private readonly RepeatedField<AudioActionStatus> status_ = new RepeatedField<AudioActionStatus>();

        public static MessageParser<RemoveAudioFilesResponse> Parser => _parser;

        /// <summary>
        /// Position 10 in the reflection descriptor's message list.
        /// </summary>
        public static MessageDescriptor Descriptor => AudioFilesReflection.Descriptor.MessageTypes[10];

        MessageDescriptor IMessage.Descriptor => Descriptor;

        public RemoveAudioFilesResponse()
        {
        }

        /// <summary>
        /// Clones the status list so the copy and the source can be changed independently.
        /// </summary>
        public RemoveAudioFilesResponse(RemoveAudioFilesResponse other) : this()
        {
            userData_ = other.userData_;
            status_ = other.status_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        public RemoveAudioFilesResponse Clone() => new RemoveAudioFilesResponse(this);

        public int UserData
        {
            get => userData_;
            set => userData_ = value;
        }

        public RepeatedField<AudioActionStatus> Status => status_;

        public override bool Equals(object other) => Equals(other as RemoveAudioFilesResponse);

        public bool Equals(RemoveAudioFilesResponse other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (UserData != other.UserData)
                return false;
            if (!status_.Equals(other.status_))
                return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        public override int GetHashCode()
        {
            int hash = 1;
            if (UserData != 0)
                hash ^= UserData.GetHashCode();
            hash ^= status_.GetHashCode();
            if (_unknownFields != null)
                hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (UserData != 0)
            {
                output.WriteRawTag(8);
                output.WriteInt32(UserData);
            }
            // Statuses follow UserData and precede unknown fields, as in the other messages here.
            status_.WriteTo(ref output, _repeated_status_codec);
            _unknownFields?.WriteTo(ref output);
        }

        public int CalculateSize()
        {
            int size = 0;
            if (UserData != 0)
                size += 1 + CodedOutputStream.ComputeInt32Size(UserData);
            size += status_.CalculateSize(_repeated_status_codec);
            if (_unknownFields != null)
                size += _unknownFields.CalculateSize();
            return size;
        }

        public void MergeFrom(RemoveAudioFilesResponse other)
        {
            if (other == null)
                return;
            if (other.UserData != 0)
                UserData = other.UserData;
            // Statuses accumulate across merges, in the order the messages were merged.
            status_.Add(other.status_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4)
                    return;

                switch (tag)
                {
                    case 8:
                        UserData = input.ReadInt32();
                        break;
                    // Both unpacked (16) and packed (18) encodings of field 2 are read into the
                    // same list.
                    case 16:
                    case 18:
                        status_.AddEntriesFrom(ref input, _repeated_status_codec);
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Response listing audio files as nested AudioFile messages in its only field; it has no user
    /// value.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class GetAudioFilesResponse : IMessage<GetAudioFilesResponse>, IBufferMessage
    {
        public const int FilesFieldNumber = 1;

        private static readonly MessageParser<GetAudioFilesResponse> _parser = new MessageParser<GetAudioFilesResponse>(() => new GetAudioFilesResponse());
        /// <summary>
        /// Tag 10 is field 1 with the length-delimited wire type; each file is written as its own
        /// tagged, length-prefixed submessage, and AudioFile.Parser decodes them on read.
        /// </summary>
        private static readonly FieldCodec<AudioFile> _repeated_files_codec = FieldCodec.ForMessage(10u, AudioFile.Parser);

        private UnknownFieldSet _unknownFields;
        private readonly RepeatedField<AudioFile> files_ = new RepeatedField<AudioFile>();

        public static MessageParser<GetAudioFilesResponse> Parser => _parser;

        /// <summary>
        /// Position 11 in the reflection descriptor's message list.
        /// </summary>
        public static MessageDescriptor Descriptor => AudioFilesReflection.Descriptor.MessageTypes[11];

        MessageDescriptor IMessage.Descriptor => Descriptor;

        public GetAudioFilesResponse()
        {
        }

        /// <summary>
        /// The file list is cloned, not shared, so changes to the copy's list do not reach the
        /// original.
        /// </summary>
        public GetAudioFilesResponse(GetAudioFilesResponse other) : this()
        {
            files_ = other.files_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        public GetAudioFilesResponse Clone() => new GetAudioFilesResponse(this);

        /// <summary>
        /// Callers fill this list directly; there is no setter to swap it out.
        /// </summary>
        public RepeatedField<AudioFile> Files => files_;

        public override bool Equals(object other) => Equals(other as GetAudioFilesResponse);

        public bool Equals(GetAudioFilesResponse other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (!files_.Equals(other.files_))
                return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        public override int GetHashCode()
        {
            int hash = 1;
            // With no scalar field, the hash comes from the list and any unknown fields alone.
            hash ^= files_.GetHashCode();
            if (_unknownFields != null)
                hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            files_.WriteTo(ref output, _repeated_files_codec);
            _unknownFields?.WriteTo(ref output);
        }

        public int CalculateSize()
        {
            // Sums, for each file, the tag byte, the length prefix and that file's encoded size;
            // an empty list gives 0.
            int size = files_.CalculateSize(_repeated_files_codec);
            if (_unknownFields != null)
                size += _unknownFields.CalculateSize();
            return size;
        }

        public void MergeFrom(GetAudioFilesResponse other)
        {
            if (other == null)
                return;
            // Appends the other response's file entries to the end of this list.
            files_.Add(other.files_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4)
                    return;

                // Only tag 10 is recognised; anything else, including field 1 sent with another
                // wire type, goes to unknown fields.
                if (tag == 10)
                    files_.AddEntriesFrom(ref input, _repeated_files_codec);
                else
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            }
        }
    }
}
