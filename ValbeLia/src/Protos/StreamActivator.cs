using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace ValbeLia.Protos
{
    /// <summary>Stream activation information packet</summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class StreamActivator : IMessage<StreamActivator>, IMessage, IEquatable<StreamActivator>, IDeepCloneable<StreamActivator>, IBufferMessage
    {
        private UnknownFieldSet _unknownFields;

        /// <summary>Field number for the "type" field.</summary>
        public const int TypeFieldNumber = 1;
        private EntityType type_ = EntityType.User;

        /// <summary>Field number for the "db_level" field.</summary>
        public const int DbLevelFieldNumber = 2;
        private int dbLevel_;

        /// <summary>Field number for the "seconds_active" field.</summary>
        public const int SecondsActiveFieldNumber = 3;
        private int secondsActive_;

        /// <summary>Field number for the "party_line_activator" field.</summary>
        public const int PartyLineActivatorFieldNumber = 4;

        /// <summary>Field number for the "panel_key_activator" field.</summary>
        public const int PanelKeyActivatorFieldNumber = 5;

        /// <summary>Field number for the "system_activator" field.</summary>
        public const int SystemActivatorFieldNumber = 6;

        /// <summary>Field number for the "event_activator" field.</summary>
        public const int EventActivatorFieldNumber = 7;

        private object activation_;

        /// <summary>Enum of possible cases for the "activation" oneof.</summary>
        public enum ActivationOneofCase
        {
            None = 0,
            PartyLineActivator = 4,
            PanelKeyActivator = 5,
            SystemActivator = 6,
            EventActivator = 7,
        }
        private ActivationOneofCase activationCase_ = ActivationOneofCase.None;

        private static readonly MessageParser<StreamActivator> _parser = new MessageParser<StreamActivator>(() => new StreamActivator());

        /// <summary>Gets the parser.</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<StreamActivator> Parser { get { return _parser; } }

        /// <summary>Gets the descriptor for this message type.</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor { get { return SharedReflection.Descriptor.MessageTypes[4]; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor { get { return Descriptor; } }

        /// <summary>Default constructor</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public StreamActivator() { }

        /// <summary>Clone constructor</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public StreamActivator(StreamActivator other) : this() {
            type_ = other.type_;
            dbLevel_ = other.dbLevel_;
            secondsActive_ = other.secondsActive_;
            switch (other.ActivationCase) {
            case ActivationOneofCase.PartyLineActivator:
                PartyLineActivator = other.PartyLineActivator.Clone();
                break;
            case ActivationOneofCase.PanelKeyActivator:
                PanelKeyActivator = other.PanelKeyActivator.Clone();
                break;
            case ActivationOneofCase.SystemActivator:
                SystemActivator = other.SystemActivator.Clone();
                break;
            case ActivationOneofCase.EventActivator:
                EventActivator = other.EventActivator.Clone();
                break;
            }

            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public StreamActivator Clone() {
            return new StreamActivator(this);
        }

        /// <summary>Gets or sets the "type" field.</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public EntityType Type {
            get { return type_; }
            set {
                type_ = value;
            }
        }

        /// <summary>Gets or sets the "db_level" field.</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int DbLevel {
            get { return dbLevel_; }
            set {
                dbLevel_ = value;
            }
        }

        /// <summary>Gets or sets the "seconds_active" field.</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int SecondsActive {
            get { return secondsActive_; }
            set {
                secondsActive_ = value;
            }
        }

        /// <summary>Gets or sets the "party_line_activator" field.</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PartyLineActivator? PartyLineActivator {
            get { return activationCase_ == ActivationOneofCase.PartyLineActivator ? (PartyLineActivator) activation_ : null; }
            set {
                activation_ = value;
                activationCase_ = value == null ? ActivationOneofCase.None : ActivationOneofCase.PartyLineActivator;
            }
        }

        /// <summary>Gets or sets the "panel_key_activator" field.</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PanelKeyActivator? PanelKeyActivator {
            get { return activationCase_ == ActivationOneofCase.PanelKeyActivator ? (PanelKeyActivator) activation_ : null; }
            set {
                activation_ = value;
                activationCase_ = value == null ? ActivationOneofCase.None : ActivationOneofCase.PanelKeyActivator;
            }
        }

        /// <summary>Gets or sets the "system_activator" field.</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public SystemActivator? SystemActivator {
            get { return activationCase_ == ActivationOneofCase.SystemActivator ? (SystemActivator) activation_ : null; }
            set {
                activation_ = value;
                activationCase_ = value == null ? ActivationOneofCase.None : ActivationOneofCase.SystemActivator;
            }
        }

        /// <summary>Gets or sets the "event_activator" field.</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public EventActivator? EventActivator {
            get { return activationCase_ == ActivationOneofCase.EventActivator ? (EventActivator) activation_ : null; }
            set {
                activation_ = value;
                activationCase_ = value == null ? ActivationOneofCase.None : ActivationOneofCase.EventActivator;
            }
        }

        /// <summary>Gets which activation case is set.</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ActivationOneofCase ActivationCase {
            get { return activationCase_; }
        }

        /// <summary>Clears the value of the oneof if it's currently set to Activation.</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearActivation() {
            activationCase_ = ActivationOneofCase.None;
            activation_ = null;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object? other) {
            return Equals(other as StreamActivator);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(StreamActivator? other) {
            if (other == null) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            if (Type != other.Type) return false;
            if (DbLevel != other.DbLevel) return false;
            if (SecondsActive != other.SecondsActive) return false;
            if (!object.Equals(PartyLineActivator, other.PartyLineActivator)) return false;
            if (!object.Equals(PanelKeyActivator, other.PanelKeyActivator)) return false;
            if (!object.Equals(SystemActivator, other.SystemActivator)) return false;
            if (!object.Equals(EventActivator, other.EventActivator)) return false;
            if (ActivationCase != other.ActivationCase) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            int hash = 1;
            if (Type != EntityType.User) hash ^= Type.GetHashCode();
            if (DbLevel != 0) hash ^= DbLevel.GetHashCode();
            if (SecondsActive != 0) hash ^= SecondsActive.GetHashCode();
            if (activationCase_ == ActivationOneofCase.PartyLineActivator) hash ^= PartyLineActivator.GetHashCode();
            if (activationCase_ == ActivationOneofCase.PanelKeyActivator) hash ^= PanelKeyActivator.GetHashCode();
            if (activationCase_ == ActivationOneofCase.SystemActivator) hash ^= SystemActivator.GetHashCode();
            if (activationCase_ == ActivationOneofCase.EventActivator) hash ^= EventActivator.GetHashCode();
            hash ^= (int) activationCase_;
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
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
            if (Type != EntityType.User) {
                output.WriteRawTag(8);
                output.WriteEnum((int) Type);
            }
            if (DbLevel != 0) {
                output.WriteRawTag(16);
                output.WriteInt32(DbLevel);
            }
            if (SecondsActive != 0) {
                output.WriteRawTag(24);
                output.WriteInt32(SecondsActive);
            }
            if (activationCase_ == ActivationOneofCase.PartyLineActivator) {
                output.WriteRawTag(34);
                output.WriteMessage(PartyLineActivator);
            }
            if (activationCase_ == ActivationOneofCase.PanelKeyActivator) {
                output.WriteRawTag(42);
                output.WriteMessage(PanelKeyActivator);
            }
            if (activationCase_ == ActivationOneofCase.SystemActivator) {
                output.WriteRawTag(50);
                output.WriteMessage(SystemActivator);
            }
            if (activationCase_ == ActivationOneofCase.EventActivator) {
                output.WriteRawTag(58);
                output.WriteMessage(EventActivator);
            }
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize() {
            int size = 0;
            if (Type != EntityType.User) {
                size += 1 + CodedOutputStream.ComputeEnumSize((int) Type);
            }
            if (DbLevel != 0) {
                size += 1 + CodedOutputStream.ComputeInt32Size(DbLevel);
            }
            if (SecondsActive != 0) {
                size += 1 + CodedOutputStream.ComputeInt32Size(SecondsActive);
            }
            if (activationCase_ == ActivationOneofCase.PartyLineActivator) {
                size += 1 + CodedOutputStream.ComputeMessageSize(PartyLineActivator);
            }
            if (activationCase_ == ActivationOneofCase.PanelKeyActivator) {
                size += 1 + CodedOutputStream.ComputeMessageSize(PanelKeyActivator);
            }
            if (activationCase_ == ActivationOneofCase.SystemActivator) {
                size += 1 + CodedOutputStream.ComputeMessageSize(SystemActivator);
            }
            if (activationCase_ == ActivationOneofCase.EventActivator) {
                size += 1 + CodedOutputStream.ComputeMessageSize(EventActivator);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(StreamActivator? other) {
            if (other == null) {
                return;
            }
            if (other.Type != EntityType.User) {
                Type = other.Type;
            }
            if (other.DbLevel != 0) {
                DbLevel = other.DbLevel;
            }
            if (other.SecondsActive != 0) {
                SecondsActive = other.SecondsActive;
            }
            switch (other.ActivationCase) {
            case ActivationOneofCase.PartyLineActivator:
                if (PartyLineActivator == null) {
                    PartyLineActivator = new PartyLineActivator();
                }
                PartyLineActivator.MergeFrom(other.PartyLineActivator);
                break;
            case ActivationOneofCase.PanelKeyActivator:
                if (PanelKeyActivator == null) {
                    PanelKeyActivator = new PanelKeyActivator();
                }
                PanelKeyActivator.MergeFrom(other.PanelKeyActivator);
                break;
            case ActivationOneofCase.SystemActivator:
                if (SystemActivator == null) {
                    SystemActivator = new SystemActivator();
                }
                SystemActivator.MergeFrom(other.SystemActivator);
                break;
            case ActivationOneofCase.EventActivator:
                if (EventActivator == null) {
                    EventActivator = new EventActivator();
                }
                EventActivator.MergeFrom(other.EventActivator);
                break;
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
            if ((tag & 7) == 4) {
                return;
            }
            switch(tag) {
                default:
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 8: {
                    Type = (EntityType) input.ReadEnum();
                    break;
                }
                case 16: {
                    DbLevel = input.ReadInt32();
                    break;
                }
                case 24: {
                    SecondsActive = input.ReadInt32();
                    break;
                }
                case 34: {
                    global::ValbeLia.Protos.PartyLineActivator? subBuilder = new global::ValbeLia.Protos.PartyLineActivator();
                    if (activationCase_ == ActivationOneofCase.PartyLineActivator) {
                        subBuilder.MergeFrom(PartyLineActivator);
                    }
                    input.ReadMessage(subBuilder);
                    PartyLineActivator = subBuilder;
                    break;
                }
                case 42: {
                    global::ValbeLia.Protos.PanelKeyActivator? subBuilder = new global::ValbeLia.Protos.PanelKeyActivator();
                    if (activationCase_ == ActivationOneofCase.PanelKeyActivator) {
                        subBuilder.MergeFrom(PanelKeyActivator);
                    }
                    input.ReadMessage(subBuilder);
                    PanelKeyActivator = subBuilder;
                    break;
                }
                case 50: {
                    global::ValbeLia.Protos.SystemActivator? subBuilder = new global::ValbeLia.Protos.SystemActivator();
                    if (activationCase_ == ActivationOneofCase.SystemActivator) {
                        subBuilder.MergeFrom(SystemActivator);
                    }
                    input.ReadMessage(subBuilder);
                    SystemActivator = subBuilder;
                    break;
                }
                case 58: {
                    global::ValbeLia.Protos.EventActivator? subBuilder = new global::ValbeLia.Protos.EventActivator();
                    if (activationCase_ == ActivationOneofCase.EventActivator) {
                        subBuilder.MergeFrom(EventActivator);
                    }
                    input.ReadMessage(subBuilder);
                    EventActivator = subBuilder;
                    break;
                }
            }
            }
        }
    }
}
