using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace ValbeLia.Protos
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class UploadUpdatePackageResponse : IMessage<UploadUpdatePackageResponse>, IEquatable<UploadUpdatePackageResponse>, IDeepCloneable<UploadUpdatePackageResponse>, IBufferMessage
    {
        private static readonly MessageParser<UploadUpdatePackageResponse> _parser = new MessageParser<UploadUpdatePackageResponse>(() => new UploadUpdatePackageResponse());
        private UnknownFieldSet? _unknownFields;

        public const int UserDataFieldNumber = 1;
        private int userData_;
        public const int OkFieldNumber = 2;
        private bool ok_;
        public const int ErrorFieldNumber = 3;
        private string error_ = "";
        public const int PackageIdFieldNumber = 4;
        private string packageId_ = "";
        public const int VersionFieldNumber = 5;
        private string version_ = "";

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<UploadUpdatePackageResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return UpdateReflection.Descriptor.MessageTypes[3]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public UploadUpdatePackageResponse()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public UploadUpdatePackageResponse(UploadUpdatePackageResponse other) : this()
        {
            userData_ = other.userData_;
            ok_ = other.ok_;
            error_ = other.error_;
            packageId_ = other.packageId_;
            version_ = other.version_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public UploadUpdatePackageResponse Clone()
        {
            return new UploadUpdatePackageResponse(this);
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
        public bool Ok
        {
            get { return ok_; }
            set { ok_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Error
        {
            get { return error_; }
            set { error_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string PackageId
        {
            get { return packageId_; }
            set { packageId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Version
        {
            get { return version_; }
            set { version_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object? other)
        {
            return Equals(other as UploadUpdatePackageResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(UploadUpdatePackageResponse? other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (UserData != other.UserData) return false;
            if (Ok != other.Ok) return false;
            if (Error != other.Error) return false;
            if (PackageId != other.PackageId) return false;
            if (Version != other.Version) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (UserData != 0) hash ^= UserData.GetHashCode();
            if (Ok) hash ^= Ok.GetHashCode();
            if (Error.Length != 0) hash ^= Error.GetHashCode();
            if (PackageId.Length != 0) hash ^= PackageId.GetHashCode();
            if (Version.Length != 0) hash ^= Version.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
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
            if (Ok)
            {
                output.WriteRawTag(16);
                output.WriteBool(Ok);
            }
            if (Error.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(Error);
            }
            if (PackageId.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(PackageId);
            }
            if (Version.Length != 0)
            {
                output.WriteRawTag(42);
                output.WriteString(Version);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (UserData != 0) size += 1 + CodedOutputStream.ComputeInt32Size(UserData);
            if (Ok) size += 1 + 1;
            if (Error.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Error);
            if (PackageId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(PackageId);
            if (Version.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Version);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(UploadUpdatePackageResponse other)
        {
            if (other == null) return;
            if (other.UserData != 0) UserData = other.UserData;
            if (other.Ok) Ok = other.Ok;
            if (other.Error.Length != 0) Error = other.Error;
            if (other.PackageId.Length != 0) PackageId = other.PackageId;
            if (other.Version.Length != 0) Version = other.Version;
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
                if ((tag & 7) == 4) return;
                switch (tag)
                {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                        UserData = input.ReadInt32();
                        break;
                    case 16:
                        Ok = input.ReadBool();
                        break;
                    case 26:
                        Error = input.ReadString();
                        break;
                    case 34:
                        PackageId = input.ReadString();
                        break;
                    case 42:
                        Version = input.ReadString();
                        break;
                }
            }
        }
    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class ApplyUpdateRequest : IMessage<ApplyUpdateRequest>, IEquatable<ApplyUpdateRequest>, IDeepCloneable<ApplyUpdateRequest>, IBufferMessage
    {
        private static readonly MessageParser<ApplyUpdateRequest> _parser = new MessageParser<ApplyUpdateRequest>(() => new ApplyUpdateRequest());
        private UnknownFieldSet? _unknownFields;

        public const int UserDataFieldNumber = 1;
        private int userData_;
        public const int PackageIdFieldNumber = 2;
        private string packageId_ = "";

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<ApplyUpdateRequest> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return UpdateReflection.Descriptor.MessageTypes[4]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ApplyUpdateRequest()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ApplyUpdateRequest(ApplyUpdateRequest other) : this()
        {
            userData_ = other.userData_;
            packageId_ = other.packageId_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ApplyUpdateRequest Clone()
        {
            return new ApplyUpdateRequest(this);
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
        public string PackageId
        {
            get { return packageId_; }
            set { packageId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object? other)
        {
            return Equals(other as ApplyUpdateRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(ApplyUpdateRequest? other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (UserData != other.UserData) return false;
            if (PackageId != other.PackageId) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (UserData != 0) hash ^= UserData.GetHashCode();
            if (PackageId.Length != 0) hash ^= PackageId.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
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
            if (PackageId.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(PackageId);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (UserData != 0) size += 1 + CodedOutputStream.ComputeInt32Size(UserData);
            if (PackageId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(PackageId);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(ApplyUpdateRequest other)
        {
            if (other == null) return;
            if (other.UserData != 0) UserData = other.UserData;
            if (other.PackageId.Length != 0) PackageId = other.PackageId;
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
                if ((tag & 7) == 4) return;
                switch (tag)
                {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                        UserData = input.ReadInt32();
                        break;
                    case 18:
                        PackageId = input.ReadString();
                        break;
                }
            }
        }
    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class ApplyUpdateResponse : IMessage<ApplyUpdateResponse>, IEquatable<ApplyUpdateResponse>, IDeepCloneable<ApplyUpdateResponse>, IBufferMessage
    {
        private static readonly MessageParser<ApplyUpdateResponse> _parser = new MessageParser<ApplyUpdateResponse>(() => new ApplyUpdateResponse());
        private UnknownFieldSet? _unknownFields;

        public const int UserDataFieldNumber = 1;
        private int userData_;
        public const int OkFieldNumber = 2;
        private bool ok_;
        public const int ErrorFieldNumber = 3;
        private string error_ = "";
        public const int CoreWillRestartFieldNumber = 4;
        private bool coreWillRestart_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<ApplyUpdateResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return UpdateReflection.Descriptor.MessageTypes[5]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ApplyUpdateResponse()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ApplyUpdateResponse(ApplyUpdateResponse other) : this()
        {
            userData_ = other.userData_;
            ok_ = other.ok_;
            error_ = other.error_;
            coreWillRestart_ = other.coreWillRestart_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ApplyUpdateResponse Clone()
        {
            return new ApplyUpdateResponse(this);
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
        public bool Ok
        {
            get { return ok_; }
            set { ok_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Error
        {
            get { return error_; }
            set { error_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool CoreWillRestart
        {
            get { return coreWillRestart_; }
            set { coreWillRestart_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object? other)
        {
            return Equals(other as ApplyUpdateResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(ApplyUpdateResponse? other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (UserData != other.UserData) return false;
            if (Ok != other.Ok) return false;
            if (Error != other.Error) return false;
            if (CoreWillRestart != other.CoreWillRestart) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (UserData != 0) hash ^= UserData.GetHashCode();
            if (Ok) hash ^= Ok.GetHashCode();
            if (Error.Length != 0) hash ^= Error.GetHashCode();
            if (CoreWillRestart) hash ^= CoreWillRestart.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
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
            if (Ok)
            {
                output.WriteRawTag(16);
                output.WriteBool(Ok);
            }
            if (Error.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(Error);
            }
            if (CoreWillRestart)
            {
                output.WriteRawTag(32);
                output.WriteBool(CoreWillRestart);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (UserData != 0) size += 1 + CodedOutputStream.ComputeInt32Size(UserData);
            if (Ok) size += 1 + 1;
            if (Error.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Error);
            if (CoreWillRestart) size += 1 + 1;
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(ApplyUpdateResponse other)
        {
            if (other == null) return;
            if (other.UserData != 0) UserData = other.UserData;
            if (other.Ok) Ok = other.Ok;
            if (other.Error.Length != 0) Error = other.Error;
            if (other.CoreWillRestart) CoreWillRestart = other.CoreWillRestart;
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
                if ((tag & 7) == 4) return;
                switch (tag)
                {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                        UserData = input.ReadInt32();
                        break;
                    case 16:
                        Ok = input.ReadBool();
                        break;
                    case 26:
                        Error = input.ReadString();
                        break;
                    case 32:
                        CoreWillRestart = input.ReadBool();
                        break;
                }
            }
        }
    }
}
