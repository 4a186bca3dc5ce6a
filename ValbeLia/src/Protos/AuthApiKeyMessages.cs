using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace ValbeLia.Protos {
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class CreateApiKeyResponse : IMessage<CreateApiKeyResponse>, IMessage, IEquatable<CreateApiKeyResponse>, IDeepCloneable<CreateApiKeyResponse>, IBufferMessage {
        private UnknownFieldSet _unknownFields;
        public const int UserDataFieldNumber = 1;
        private int userData_;
        public const int StatusFieldNumber = 2;
        private AudioActionStatus status_;
        public const int ErrorFieldNumber = 3;
        private string error_ = "";
        public const int ApiKeyFieldNumber = 4;
        private string apiKey_ = "";
        public const int InfoFieldNumber = 5;
        private ApiKeyInfo info_;

        private static readonly MessageParser<CreateApiKeyResponse> _parser = new MessageParser<CreateApiKeyResponse>(() => new CreateApiKeyResponse());

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<CreateApiKeyResponse> Parser {
            get { return _parser; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor {
            get { return AuthReflection.Descriptor.MessageTypes[14]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public CreateApiKeyResponse() {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public CreateApiKeyResponse(CreateApiKeyResponse other) : this() {
            userData_ = other.userData_;
            status_ = other.status_;
            error_ = other.error_;
            apiKey_ = other.apiKey_;
            info_ = other.info_?.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public CreateApiKeyResponse Clone() {
            return new CreateApiKeyResponse(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int UserData {
            get { return userData_; }
            set { userData_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public AudioActionStatus Status {
            get { return status_; }
            set { status_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Error {
            get { return error_; }
            set { error_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ApiKey {
            get { return apiKey_; }
            set { apiKey_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ApiKeyInfo Info {
            get { return info_; }
            set { info_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
            return Equals(other as CreateApiKeyResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(CreateApiKeyResponse other) {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (UserData != other.UserData) return false;
            if (Status != other.Status) return false;
            if (Error != other.Error) return false;
            if (ApiKey != other.ApiKey) return false;
            if (!object.Equals(Info, other.Info)) return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            int hash = 1;
            if (UserData != 0) hash ^= UserData.GetHashCode();
            if (Status != default) hash ^= Status.GetHashCode();
            if (Error.Length != 0) hash ^= Error.GetHashCode();
            if (ApiKey.Length != 0) hash ^= ApiKey.GetHashCode();
            if (info_ != null) hash ^= Info.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString() {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output) {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output) {
            if (UserData != 0) {
                output.WriteRawTag(8);
                output.WriteInt32(UserData);
            }
            if (Status != default) {
                output.WriteRawTag(16);
                output.WriteEnum((int)Status);
            }
            if (Error.Length != 0) {
                output.WriteRawTag(26);
                output.WriteString(Error);
            }
            if (ApiKey.Length != 0) {
                output.WriteRawTag(34);
                output.WriteString(ApiKey);
            }
            if (info_ != null) {
                output.WriteRawTag(42);
                output.WriteMessage(Info);
            }
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize() {
            int size = 0;
            if (UserData != 0) size += 1 + CodedOutputStream.ComputeInt32Size(UserData);
            if (Status != default) size += 1 + CodedOutputStream.ComputeEnumSize((int)Status);
            if (Error.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Error);
            if (ApiKey.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(ApiKey);
            if (info_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(Info);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CreateApiKeyResponse other) {
            if (other == null) return;
            if (other.UserData != 0) UserData = other.UserData;
            if (other.Status != default) Status = other.Status;
            if (other.Error.Length != 0) Error = other.Error;
            if (other.ApiKey.Length != 0) ApiKey = other.ApiKey;
            if (other.info_ != null) {
                if (info_ == null) Info = new ApiKeyInfo();
                Info.MergeFrom(other.Info);
            }
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input) {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0) {
                if ((tag & 7) == 4) return;
                switch (tag) {
                    case 8:
                        UserData = input.ReadInt32();
                        break;
                    case 16:
                        Status = (AudioActionStatus)input.ReadEnum();
                        break;
                    case 26:
                        Error = input.ReadString();
                        break;
                    case 34:
                        ApiKey = input.ReadString();
                        break;
                    case 42:
                        if (info_ == null) Info = new ApiKeyInfo();
                        input.ReadMessage(Info);
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class ListApiKeysResponse : IMessage<ListApiKeysResponse>, IMessage, IEquatable<ListApiKeysResponse>, IDeepCloneable<ListApiKeysResponse>, IBufferMessage {
        private UnknownFieldSet _unknownFields;
        public const int KeysFieldNumber = 1;
        private static readonly FieldCodec<ApiKeyInfo> _repeated_keys_codec = FieldCodec.ForMessage(10, ApiKeyInfo.Parser);
        private readonly RepeatedField<ApiKeyInfo> keys_ = new RepeatedField<ApiKeyInfo>();

        private static readonly MessageParser<ListApiKeysResponse> _parser = new MessageParser<ListApiKeysResponse>(() => new ListApiKeysResponse());

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<ListApiKeysResponse> Parser {
            get { return _parser; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor {
            get { return AuthReflection.Descriptor.MessageTypes[15]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ListApiKeysResponse() {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ListApiKeysResponse(ListApiKeysResponse other) : this() {
            keys_ = other.keys_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ListApiKeysResponse Clone() {
            return new ListApiKeysResponse(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RepeatedField<ApiKeyInfo> Keys {
            get { return keys_; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
            return Equals(other as ListApiKeysResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(ListApiKeysResponse other) {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (!keys_.Equals(other.keys_)) return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            int hash = 1;
            hash ^= keys_.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString() {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output) {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output) {
            keys_.WriteTo(ref output, _repeated_keys_codec);
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize() {
            int size = 0;
            size += keys_.CalculateSize(_repeated_keys_codec);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(ListApiKeysResponse other) {
            if (other == null) return;
            keys_.Add(other.keys_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input) {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0) {
                if ((tag & 7) == 4) return;
                switch (tag) {
                    case 10:
                        keys_.AddEntriesFrom(ref input, _repeated_keys_codec);
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class RevokeApiKeyRequest : IMessage<RevokeApiKeyRequest>, IMessage, IEquatable<RevokeApiKeyRequest>, IDeepCloneable<RevokeApiKeyRequest>, IBufferMessage {
        private UnknownFieldSet _unknownFields;
        public const int UserDataFieldNumber = 1;
        private int userData_;
        public const int IdFieldNumber = 2;
        private string id_ = "";

        private static readonly MessageParser<RevokeApiKeyRequest> _parser = new MessageParser<RevokeApiKeyRequest>(() => new RevokeApiKeyRequest());

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<RevokeApiKeyRequest> Parser {
            get { return _parser; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor {
            get { return AuthReflection.Descriptor.MessageTypes[16]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RevokeApiKeyRequest() {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RevokeApiKeyRequest(RevokeApiKeyRequest other) : this() {
            userData_ = other.userData_;
            id_ = other.id_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RevokeApiKeyRequest Clone() {
            return new RevokeApiKeyRequest(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int UserData {
            get { return userData_; }
            set { userData_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Id {
            get { return id_; }
            set { id_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
            return Equals(other as RevokeApiKeyRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(RevokeApiKeyRequest other) {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (UserData != other.UserData) return false;
            if (Id != other.Id) return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            int hash = 1;
            if (UserData != 0) hash ^= UserData.GetHashCode();
            if (Id.Length != 0) hash ^= Id.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString() {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output) {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output) {
            if (UserData != 0) {
                output.WriteRawTag(8);
                output.WriteInt32(UserData);
            }
            if (Id.Length != 0) {
                output.WriteRawTag(18);
                output.WriteString(Id);
            }
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize() {
            int size = 0;
            if (UserData != 0) size += 1 + CodedOutputStream.ComputeInt32Size(UserData);
            if (Id.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Id);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(RevokeApiKeyRequest other) {
            if (other == null) return;
            if (other.UserData != 0) UserData = other.UserData;
            if (other.Id.Length != 0) Id = other.Id;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input) {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0) {
                if ((tag & 7) == 4) return;
                switch (tag) {
                    case 8:
                        UserData = input.ReadInt32();
                        break;
                    case 18:
                        Id = input.ReadString();
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}
