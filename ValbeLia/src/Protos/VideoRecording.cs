using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace ValbeLia.Protos
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class VideoRecordingActionResponse : IMessage<VideoRecordingActionResponse>, IMessage, IEquatable<VideoRecordingActionResponse>, IDeepCloneable<VideoRecordingActionResponse>, IBufferMessage
    {
        private static readonly MessageParser<VideoRecordingActionResponse> _parser = new MessageParser<VideoRecordingActionResponse>(() => new VideoRecordingActionResponse());

        private static readonly FieldCodec<AudioActionStatus> _repeated_status_codec =
            FieldCodec.ForEnum(10u, x => (int)x, x => (AudioActionStatus)x);

        private static readonly FieldCodec<string> _repeated_errors_codec = FieldCodec.ForString(18u);

        private UnknownFieldSet _unknownFields;

        public const int StatusFieldNumber = 1;
        public const int ErrorsFieldNumber = 2;

        private readonly RepeatedField<AudioActionStatus> status_ = new RepeatedField<AudioActionStatus>();
        private readonly RepeatedField<string> errors_ = new RepeatedField<string>();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<VideoRecordingActionResponse> Parser => _parser;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => VideoRecordingReflection.Descriptor.MessageTypes[4];

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public VideoRecordingActionResponse()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public VideoRecordingActionResponse(VideoRecordingActionResponse other) : this()
        {
            status_ = other.status_.Clone();
            errors_ = other.errors_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public VideoRecordingActionResponse Clone() => new VideoRecordingActionResponse(this);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RepeatedField<AudioActionStatus> Status => status_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RepeatedField<string> Errors => errors_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other) => Equals(other as VideoRecordingActionResponse);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(VideoRecordingActionResponse other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (!status_.Equals(other.status_)) return false;
            if (!errors_.Equals(other.errors_)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            hash ^= status_.GetHashCode();
            hash ^= errors_.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            status_.WriteTo(ref output, _repeated_status_codec);
            errors_.WriteTo(ref output, _repeated_errors_codec);
            if (_unknownFields != null) _unknownFields.WriteTo(ref output);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            size += status_.CalculateSize(_repeated_status_codec);
            size += errors_.CalculateSize(_repeated_errors_codec);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(VideoRecordingActionResponse other)
        {
            if (other == null) return;
            status_.Add((IEnumerable<AudioActionStatus>)other.status_);
            errors_.Add((IEnumerable<string>)other.errors_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0u)
            {
                if ((tag & 7u) == 4u) return;
                switch (tag)
                {
                    case 8:
                    case 10:
                        status_.AddEntriesFrom(ref input, _repeated_status_codec);
                        break;
                    case 18:
                        errors_.AddEntriesFrom(ref input, _repeated_errors_codec);
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class GetVideoRecordingsResponse : IMessage<GetVideoRecordingsResponse>, IMessage, IEquatable<GetVideoRecordingsResponse>, IDeepCloneable<GetVideoRecordingsResponse>, IBufferMessage
    {
        private static readonly MessageParser<GetVideoRecordingsResponse> _parser = new MessageParser<GetVideoRecordingsResponse>(() => new GetVideoRecordingsResponse());

        private static readonly FieldCodec<VideoRecording> _repeated_recordings_codec = FieldCodec.ForMessage(10u, VideoRecording.Parser);

        private UnknownFieldSet _unknownFields;

        public const int RecordingsFieldNumber = 1;

        private readonly RepeatedField<VideoRecording> recordings_ = new RepeatedField<VideoRecording>();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<GetVideoRecordingsResponse> Parser => _parser;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => VideoRecordingReflection.Descriptor.MessageTypes[5];

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public GetVideoRecordingsResponse()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public GetVideoRecordingsResponse(GetVideoRecordingsResponse other) : this()
        {
            recordings_ = other.recordings_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public GetVideoRecordingsResponse Clone() => new GetVideoRecordingsResponse(this);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RepeatedField<VideoRecording> Recordings => recordings_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other) => Equals(other as GetVideoRecordingsResponse);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(GetVideoRecordingsResponse other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (!recordings_.Equals(other.recordings_)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            hash ^= recordings_.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            recordings_.WriteTo(ref output, _repeated_recordings_codec);
            if (_unknownFields != null) _unknownFields.WriteTo(ref output);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            size += recordings_.CalculateSize(_repeated_recordings_codec);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(GetVideoRecordingsResponse other)
        {
            if (other == null) return;
            recordings_.Add((IEnumerable<VideoRecording>)other.recordings_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0u)
            {
                if ((tag & 7u) == 4u) return;
                if (tag == 10u)
                    recordings_.AddEntriesFrom(ref input, _repeated_recordings_codec);
                else
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            }
        }
    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class RecordedVideoFile : IMessage<RecordedVideoFile>, IMessage, IEquatable<RecordedVideoFile>, IDeepCloneable<RecordedVideoFile>, IBufferMessage
    {
        private static readonly MessageParser<RecordedVideoFile> _parser = new MessageParser<RecordedVideoFile>(() => new RecordedVideoFile());

        private UnknownFieldSet _unknownFields;

        public const int FileNameFieldNumber = 1;
        public const int SizeBytesFieldNumber = 2;
        public const int ModifiedUnixMsFieldNumber = 3;
        public const int ContainerFieldNumber = 4;
        public const int CodecNameFieldNumber = 5;
        public const int FormatFieldNumber = 6;
        public const int DurationMsFieldNumber = 7;
        public const int InProgressFieldNumber = 8;
        public const int SessionIdFieldNumber = 9;
        public const int ErrorFieldNumber = 10;

        private string fileName_ = "";
        private long sizeBytes_;
        private long modifiedUnixMs_;
        private string container_ = "";
        private string codecName_ = "";
        private VideoFormat format_;
        private long durationMs_;
        private bool inProgress_;
        private uint sessionId_;
        private string error_ = "";

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<RecordedVideoFile> Parser => _parser;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => VideoRecordingReflection.Descriptor.MessageTypes[6];

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RecordedVideoFile()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RecordedVideoFile(RecordedVideoFile other) : this()
        {
            fileName_ = other.fileName_;
            sizeBytes_ = other.sizeBytes_;
            modifiedUnixMs_ = other.modifiedUnixMs_;
            container_ = other.container_;
            codecName_ = other.codecName_;
            format_ = other.format_ != null ? other.format_.Clone() : null;
            durationMs_ = other.durationMs_;
            inProgress_ = other.inProgress_;
            sessionId_ = other.sessionId_;
            error_ = other.error_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RecordedVideoFile Clone() => new RecordedVideoFile(this);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string FileName
        {
            get => fileName_;
            set => fileName_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public long SizeBytes
        {
            get => sizeBytes_;
            set => sizeBytes_ = value;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public long ModifiedUnixMs
        {
            get => modifiedUnixMs_;
            set => modifiedUnixMs_ = value;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Container
        {
            get => container_;
            set => container_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string CodecName
        {
            get => codecName_;
            set => codecName_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public VideoFormat Format
        {
            get => format_;
            set => format_ = value;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public long DurationMs
        {
            get => durationMs_;
            set => durationMs_ = value;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool InProgress
        {
            get => inProgress_;
            set => inProgress_ = value;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public uint SessionId
        {
            get => sessionId_;
            set => sessionId_ = value;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Error
        {
            get => error_;
            set => error_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other) => Equals(other as RecordedVideoFile);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(RecordedVideoFile other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (FileName != other.FileName) return false;
            if (SizeBytes != other.SizeBytes) return false;
            if (ModifiedUnixMs != other.ModifiedUnixMs) return false;
            if (Container != other.Container) return false;
            if (CodecName != other.CodecName) return false;
            if (!Equals(Format, other.Format)) return false;
            if (DurationMs != other.DurationMs) return false;
            if (InProgress != other.InProgress) return false;
            if (SessionId != other.SessionId) return false;
            if (Error != other.Error) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (FileName.Length != 0) hash ^= FileName.GetHashCode();
            if (SizeBytes != 0L) hash ^= SizeBytes.GetHashCode();
            if (ModifiedUnixMs != 0L) hash ^= ModifiedUnixMs.GetHashCode();
            if (Container.Length != 0) hash ^= Container.GetHashCode();
            if (CodecName.Length != 0) hash ^= CodecName.GetHashCode();
            if (format_ != null) hash ^= Format.GetHashCode();
            if (DurationMs != 0L) hash ^= DurationMs.GetHashCode();
            if (InProgress) hash ^= InProgress.GetHashCode();
            if (SessionId != 0u) hash ^= SessionId.GetHashCode();
            if (Error.Length != 0) hash ^= Error.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (FileName.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(FileName);
            }
            if (SizeBytes != 0L)
            {
                output.WriteRawTag(16);
                output.WriteInt64(SizeBytes);
            }
            if (ModifiedUnixMs != 0L)
            {
                output.WriteRawTag(24);
                output.WriteInt64(ModifiedUnixMs);
            }
            if (Container.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(Container);
            }
            if (CodecName.Length != 0)
            {
                output.WriteRawTag(42);
                output.WriteString(CodecName);
            }
            if (format_ != null)
            {
                output.WriteRawTag(50);
                output.WriteMessage(Format);
            }
            if (DurationMs != 0L)
            {
                output.WriteRawTag(56);
                output.WriteInt64(DurationMs);
            }
            if (InProgress)
            {
                output.WriteRawTag(64);
                output.WriteBool(InProgress);
            }
            if (SessionId != 0u)
            {
                output.WriteRawTag(72);
                output.WriteUInt32(SessionId);
            }
            if (Error.Length != 0)
            {
                output.WriteRawTag(82);
                output.WriteString(Error);
            }
            if (_unknownFields != null) _unknownFields.WriteTo(ref output);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (FileName.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(FileName);
            if (SizeBytes != 0L) size += 1 + CodedOutputStream.ComputeInt64Size(SizeBytes);
            if (ModifiedUnixMs != 0L) size += 1 + CodedOutputStream.ComputeInt64Size(ModifiedUnixMs);
            if (Container.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Container);
            if (CodecName.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(CodecName);
            if (format_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(Format);
            if (DurationMs != 0L) size += 1 + CodedOutputStream.ComputeInt64Size(DurationMs);
            if (InProgress) size += 1 + 1;
            if (SessionId != 0u) size += 1 + CodedOutputStream.ComputeUInt32Size(SessionId);
            if (Error.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Error);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(RecordedVideoFile other)
        {
            if (other == null) return;
            if (other.FileName.Length != 0) FileName = other.FileName;
            if (other.SizeBytes != 0L) SizeBytes = other.SizeBytes;
            if (other.ModifiedUnixMs != 0L) ModifiedUnixMs = other.ModifiedUnixMs;
            if (other.Container.Length != 0) Container = other.Container;
            if (other.CodecName.Length != 0) CodecName = other.CodecName;
            if (other.format_ != null)
            {
                if (format_ == null) Format = new VideoFormat();
                Format.MergeFrom(other.Format);
            }
            if (other.DurationMs != 0L) DurationMs = other.DurationMs;
            if (other.InProgress) InProgress = other.InProgress;
            if (other.SessionId != 0u) SessionId = other.SessionId;
            if (other.Error.Length != 0) Error = other.Error;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0u)
            {
                if ((tag & 7u) == 4u) return;
                switch (tag)
                {
                    case 10:
                        FileName = input.ReadString();
                        break;
                    case 16:
                        SizeBytes = input.ReadInt64();
                        break;
                    case 24:
                        ModifiedUnixMs = input.ReadInt64();
                        break;
                    case 34:
                        Container = input.ReadString();
                        break;
                    case 42:
                        CodecName = input.ReadString();
                        break;
                    case 50:
                        if (format_ == null) Format = new VideoFormat();
                        input.ReadMessage(Format);
                        break;
                    case 56:
                        DurationMs = input.ReadInt64();
                        break;
                    case 64:
                        InProgress = input.ReadBool();
                        break;
                    case 72:
                        SessionId = input.ReadUInt32();
                        break;
                    case 82:
                        Error = input.ReadString();
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}
