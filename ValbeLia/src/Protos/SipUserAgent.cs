using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace ValbeLia.Protos
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class ListenForDtmfRequest : IMessage<ListenForDtmfRequest>, IMessage, IEquatable<ListenForDtmfRequest>, IDeepCloneable<ListenForDtmfRequest>, IBufferMessage
    {
        private static readonly MessageParser<ListenForDtmfRequest> _parser = new MessageParser<ListenForDtmfRequest>(() => new ListenForDtmfRequest());
        private UnknownFieldSet _unknownFields;

        public const int UserDataFieldNumber = 1;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<ListenForDtmfRequest> Parser => _parser;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => SipUserAgentReflection.Descriptor.MessageTypes[0];

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ListenForDtmfRequest()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ListenForDtmfRequest(ListenForDtmfRequest other) : this()
        {
            UserData = other.UserData;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ListenForDtmfRequest Clone() => new ListenForDtmfRequest(this);

        public int UserData { get; set; }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other) => Equals(other as ListenForDtmfRequest);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(ListenForDtmfRequest other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (UserData != other.UserData)
                return false;
            return Equals(_unknownFields, other._unknownFields);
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
        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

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
        public void MergeFrom(ListenForDtmfRequest other)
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

                if (tag == 8)
                    UserData = input.ReadInt32();
                else
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            }
        }
    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class DtmfEvent : IMessage<DtmfEvent>, IMessage, IEquatable<DtmfEvent>, IDeepCloneable<DtmfEvent>, IBufferMessage
    {
        private static readonly MessageParser<DtmfEvent> _parser = new MessageParser<DtmfEvent>(() => new DtmfEvent());
        private UnknownFieldSet _unknownFields;
        private string key_ = string.Empty;

        public const int UserDataFieldNumber = 1;
        public const int SessionIdFieldNumber = 2;
        public const int KeyFieldNumber = 3;
        public const int DurationMsFieldNumber = 4;
        public const int ReceivedUnixMsFieldNumber = 5;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<DtmfEvent> Parser => _parser;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => SipUserAgentReflection.Descriptor.MessageTypes[1];

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public DtmfEvent()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public DtmfEvent(DtmfEvent other) : this()
        {
            UserData = other.UserData;
            SessionId = other.SessionId;
            key_ = other.key_;
            DurationMs = other.DurationMs;
            ReceivedUnixMs = other.ReceivedUnixMs;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public DtmfEvent Clone() => new DtmfEvent(this);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Key
        {
            get => key_;
            set => key_ = ProtoPreconditions.CheckNotNull(value, "value");
        }
        public uint SessionId { get; set; }
        public uint DurationMs { get; set; }
        public long ReceivedUnixMs { get; set; }
        public int UserData { get; set; }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other) => Equals(other as DtmfEvent);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(DtmfEvent other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (UserData != other.UserData)
                return false;
            if (SessionId != other.SessionId)
                return false;
            if (Key != other.Key)
                return false;
            if (DurationMs != other.DurationMs)
                return false;
            if (ReceivedUnixMs != other.ReceivedUnixMs)
                return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (UserData != 0)
                hash ^= UserData.GetHashCode();
            if (SessionId != 0)
                hash ^= SessionId.GetHashCode();
            if (Key.Length != 0)
                hash ^= Key.GetHashCode();
            if (DurationMs != 0)
                hash ^= DurationMs.GetHashCode();
            if (ReceivedUnixMs != 0)
                hash ^= ReceivedUnixMs.GetHashCode();
            if (_unknownFields != null)
                hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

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
            if (SessionId != 0)
            {
                output.WriteRawTag(16);
                output.WriteUInt32(SessionId);
            }
            if (Key.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(Key);
            }
            if (DurationMs != 0)
            {
                output.WriteRawTag(32);
                output.WriteUInt32(DurationMs);
            }
            if (ReceivedUnixMs != 0)
            {
                output.WriteRawTag(40);
                output.WriteInt64(ReceivedUnixMs);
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
            if (SessionId != 0)
                size += 1 + CodedOutputStream.ComputeUInt32Size(SessionId);
            if (Key.Length != 0)
                size += 1 + CodedOutputStream.ComputeStringSize(Key);
            if (DurationMs != 0)
                size += 1 + CodedOutputStream.ComputeUInt32Size(DurationMs);
            if (ReceivedUnixMs != 0)
                size += 1 + CodedOutputStream.ComputeInt64Size(ReceivedUnixMs);
            if (_unknownFields != null)
                size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(DtmfEvent other)
        {
            if (other is null)
                return;
            if (other.UserData != 0)
                UserData = other.UserData;
            if (other.SessionId != 0)
                SessionId = other.SessionId;
            if (other.Key.Length != 0)
                Key = other.Key;
            if (other.DurationMs != 0)
                DurationMs = other.DurationMs;
            if (other.ReceivedUnixMs != 0)
                ReceivedUnixMs = other.ReceivedUnixMs;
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
                        SessionId = input.ReadUInt32();
                        break;
                    case 26:
                        Key = input.ReadString();
                        break;
                    case 32:
                        DurationMs = input.ReadUInt32();
                        break;
                    case 40:
                        ReceivedUnixMs = input.ReadInt64();
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}
