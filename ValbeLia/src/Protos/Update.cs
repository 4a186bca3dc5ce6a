using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace ValbeLia.Protos
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class GetUpdateStatusRequest : IMessage<GetUpdateStatusRequest>, IMessage, IEquatable<GetUpdateStatusRequest>, IDeepCloneable<GetUpdateStatusRequest>, IBufferMessage
    {
        private static readonly MessageParser<GetUpdateStatusRequest> _parser = new MessageParser<GetUpdateStatusRequest>(() => new GetUpdateStatusRequest());

        private UnknownFieldSet _unknownFields;

        public const int UserDataFieldNumber = 1;
        private int userData_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<GetUpdateStatusRequest> Parser => _parser;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => UpdateReflection.Descriptor.MessageTypes[6];

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public GetUpdateStatusRequest()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public GetUpdateStatusRequest(GetUpdateStatusRequest other) : this()
        {
            userData_ = other.userData_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public GetUpdateStatusRequest Clone()
        {
            return new GetUpdateStatusRequest(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int UserData
        {
            get { return userData_; }
            set { userData_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as GetUpdateStatusRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(GetUpdateStatusRequest other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (UserData != other.UserData)
                return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (UserData != 0)
                hash ^= UserData.GetHashCode();
            if (_unknownFields != null)
                hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (UserData != 0)
            {
                output.WriteRawTag(8);
                output.WriteInt32(UserData);
            }
            if (_unknownFields != null)
                _unknownFields.WriteTo(ref output);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (UserData != 0)
                size += 1 + CodedOutputStream.ComputeInt32Size(UserData);
            if (_unknownFields != null)
                size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(GetUpdateStatusRequest other)
        {
            if (other is null)
                return;
            if (other.UserData != 0)
                UserData = other.UserData;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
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
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class GetUpdateStatusResponse : IMessage<GetUpdateStatusResponse>, IMessage, IEquatable<GetUpdateStatusResponse>, IDeepCloneable<GetUpdateStatusResponse>, IBufferMessage
    {
        private static readonly MessageParser<GetUpdateStatusResponse> _parser = new MessageParser<GetUpdateStatusResponse>(() => new GetUpdateStatusResponse());

        private UnknownFieldSet _unknownFields;

        public const int UserDataFieldNumber = 1;
        private int userData_;
        public const int StateFieldNumber = 2;
        private UpdateState state_;
        public const int MessageFieldNumber = 3;
        private string message_ = "";
        public const int TargetVersionFieldNumber = 4;
        private string targetVersion_ = "";
        public const int LastResultVersionFieldNumber = 5;
        private string lastResultVersion_ = "";
        public const int LastResultOkFieldNumber = 6;
        private bool lastResultOk_;
        public const int LastResultMessageFieldNumber = 7;
        private string lastResultMessage_ = "";
        public const int LastResultUnixMsFieldNumber = 8;
        private long lastResultUnixMs_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<GetUpdateStatusResponse> Parser => _parser;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => UpdateReflection.Descriptor.MessageTypes[7];

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public GetUpdateStatusResponse()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public GetUpdateStatusResponse(GetUpdateStatusResponse other) : this()
        {
            userData_ = other.userData_;
            state_ = other.state_;
            message_ = other.message_;
            targetVersion_ = other.targetVersion_;
            lastResultVersion_ = other.lastResultVersion_;
            lastResultOk_ = other.lastResultOk_;
            lastResultMessage_ = other.lastResultMessage_;
            lastResultUnixMs_ = other.lastResultUnixMs_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public GetUpdateStatusResponse Clone()
        {
            return new GetUpdateStatusResponse(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int UserData
        {
            get { return userData_; }
            set { userData_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public UpdateState State
        {
            get { return state_; }
            set { state_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Message
        {
            get { return message_; }
            set { message_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string TargetVersion
        {
            get { return targetVersion_; }
            set { targetVersion_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string LastResultVersion
        {
            get { return lastResultVersion_; }
            set { lastResultVersion_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool LastResultOk
        {
            get { return lastResultOk_; }
            set { lastResultOk_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string LastResultMessage
        {
            get { return lastResultMessage_; }
            set { lastResultMessage_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public long LastResultUnixMs
        {
            get { return lastResultUnixMs_; }
            set { lastResultUnixMs_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as GetUpdateStatusResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(GetUpdateStatusResponse other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (UserData != other.UserData)
                return false;
            if (State != other.State)
                return false;
            if (Message != other.Message)
                return false;
            if (TargetVersion != other.TargetVersion)
                return false;
            if (LastResultVersion != other.LastResultVersion)
                return false;
            if (LastResultOk != other.LastResultOk)
                return false;
            if (LastResultMessage != other.LastResultMessage)
                return false;
            if (LastResultUnixMs != other.LastResultUnixMs)
                return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (UserData != 0)
                hash ^= UserData.GetHashCode();
            if (State != default(UpdateState))
                hash ^= State.GetHashCode();
            if (Message.Length != 0)
                hash ^= Message.GetHashCode();
            if (TargetVersion.Length != 0)
                hash ^= TargetVersion.GetHashCode();
            if (LastResultVersion.Length != 0)
                hash ^= LastResultVersion.GetHashCode();
            if (LastResultOk)
                hash ^= LastResultOk.GetHashCode();
            if (LastResultMessage.Length != 0)
                hash ^= LastResultMessage.GetHashCode();
            if (LastResultUnixMs != 0L)
                hash ^= LastResultUnixMs.GetHashCode();
            if (_unknownFields != null)
                hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (UserData != 0)
            {
                output.WriteRawTag(8);
                output.WriteInt32(UserData);
            }
            if (State != default(UpdateState))
            {
                output.WriteRawTag(16);
                output.WriteEnum((int)State);
            }
            if (Message.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(Message);
            }
            if (TargetVersion.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(TargetVersion);
            }
            if (LastResultVersion.Length != 0)
            {
                output.WriteRawTag(42);
                output.WriteString(LastResultVersion);
            }
            if (LastResultOk)
            {
                output.WriteRawTag(48);
                output.WriteBool(LastResultOk);
            }
            if (LastResultMessage.Length != 0)
            {
                output.WriteRawTag(58);
                output.WriteString(LastResultMessage);
            }
            if (LastResultUnixMs != 0L)
            {
                output.WriteRawTag(64);
                output.WriteInt64(LastResultUnixMs);
            }
            if (_unknownFields != null)
                _unknownFields.WriteTo(ref output);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (UserData != 0)
                size += 1 + CodedOutputStream.ComputeInt32Size(UserData);
            if (State != default(UpdateState))
                size += 1 + CodedOutputStream.ComputeEnumSize((int)State);
            if (Message.Length != 0)
                size += 1 + CodedOutputStream.ComputeStringSize(Message);
            if (TargetVersion.Length != 0)
                size += 1 + CodedOutputStream.ComputeStringSize(TargetVersion);
            if (LastResultVersion.Length != 0)
                size += 1 + CodedOutputStream.ComputeStringSize(LastResultVersion);
            if (LastResultOk)
                size += 2;
            if (LastResultMessage.Length != 0)
                size += 1 + CodedOutputStream.ComputeStringSize(LastResultMessage);
            if (LastResultUnixMs != 0L)
                size += 1 + CodedOutputStream.ComputeInt64Size(LastResultUnixMs);
            if (_unknownFields != null)
                size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(GetUpdateStatusResponse other)
        {
            if (other is null)
                return;
            if (other.UserData != 0)
                UserData = other.UserData;
            if (other.State != default(UpdateState))
                State = other.State;
            if (other.Message.Length != 0)
                Message = other.Message;
            if (other.TargetVersion.Length != 0)
                TargetVersion = other.TargetVersion;
            if (other.LastResultVersion.Length != 0)
                LastResultVersion = other.LastResultVersion;
            if (other.LastResultOk)
                LastResultOk = other.LastResultOk;
            if (other.LastResultMessage.Length != 0)
                LastResultMessage = other.LastResultMessage;
            if (other.LastResultUnixMs != 0L)
                LastResultUnixMs = other.LastResultUnixMs;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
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
                    case 16:
                        State = (UpdateState)input.ReadEnum();
                        break;
                    case 26:
                        Message = input.ReadString();
                        break;
                    case 34:
                        TargetVersion = input.ReadString();
                        break;
                    case 42:
                        LastResultVersion = input.ReadString();
                        break;
                    case 48:
                        LastResultOk = input.ReadBool();
                        break;
                    case 58:
                        LastResultMessage = input.ReadString();
                        break;
                    case 64:
                        LastResultUnixMs = input.ReadInt64();
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}
