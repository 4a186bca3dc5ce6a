/*
 * Defines three Protocol Buffers message types on Google.Protobuf: a request holding one integer,
 * a response that carries that integer plus seven device-description fields, and a GPIO line
 * record with a name, a direction, two flags and an error text. All three follow one pattern:
 * private fields starting at proto3 defaults, a static Parser and Descriptor, a copying Clone,
 * value-based Equals and GetHashCode, and a serializer pair in which CalculateSize must predict
 * exactly the bytes InternalWriteTo emits. Writing runs WriteTo, then WriteRawMessage, then
 * InternalWriteTo. Reading runs MergeFrom(CodedInputStream), then ReadRawMessage, then
 * InternalMergeFrom, which dispatches on raw tag values. Fields equal to their default are never
 * written, and unrecognized fields are kept in _unknownFields so they survive a read-then-write
 * round trip.
 */
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace ValbeLia.Protos
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class GetArcherDeviceInfoRequest : IMessage<GetArcherDeviceInfoRequest>, IBufferMessage
    {
        /// <summary>
        /// Holds wire fields whose tags this type does not recognize. It stays null until one is
        /// read or merged in, so every use checks for null first.
        /// </summary>
        private UnknownFieldSet? _unknownFields;
        /// <summary>
        /// The field number is part of the wire contract. The raw tag 8 used below is (1 &lt;&lt;
        /// 3) | 0, meaning field 1 with varint wire type, so this constant and that tag must change
        /// together.
        /// </summary>
        public const int UserDataFieldNumber = 1;
        private int userData_;

        /// <summary>
        /// The parser builds each instance through the parameterless constructor and then fills it
        /// through InternalMergeFrom.
        /// </summary>
        [DebuggerNonUserCode]
        public static MessageParser<GetArcherDeviceInfoRequest> Parser { get; } = new MessageParser<GetArcherDeviceInfoRequest>(() => new GetArcherDeviceInfoRequest());

        /// <summary>
        /// Picks this type's descriptor by position, so index 0 must match the order of
        /// MessageTypes in the reflection descriptor. Reordering there without updating this index
        /// would hand out the wrong schema.
        /// </summary>
        [DebuggerNonUserCode]
        public static MessageDescriptor Descriptor => ArcherReflection.Descriptor.MessageTypes[0];

        [DebuggerNonUserCode]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        public GetArcherDeviceInfoRequest()
        {
        }

        /// <summary>
        /// Copies field by field. The int is a value copy, and unknown fields are cloned so the two
        /// instances do not share that mutable set.
        /// </summary>
        [DebuggerNonUserCode]
        public GetArcherDeviceInfoRequest(GetArcherDeviceInfoRequest other) : this()
        {
            userData_ = other.userData_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        public GetArcherDeviceInfoRequest Clone() => new(this);

        [DebuggerNonUserCode]
        public int UserData { get => userData_; set => userData_ = value; }

        [DebuggerNonUserCode]
        public override bool Equals(object? other) => Equals(other as GetArcherDeviceInfoRequest);

        [DebuggerNonUserCode]
        public bool Equals(GetArcherDeviceInfoRequest? other)
        {
            // Null is never equal, and identity short-circuits before any field comparisons.
            if (other is null) return false;
            if (ReferenceEquals(other, this)) return true;
            if (UserData != other.UserData) return false;
            // Unknown fields take part in equality, so two messages with the same UserData but
            // different unrecognized data compare unequal.
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        public override int GetHashCode()
        {
            // XORs in only non-default fields. A field left at zero therefore changes nothing,
            // which keeps the hash consistent with Equals.
            int hash = 1;
            if (UserData != 0) hash ^= UserData.GetHashCode();
            if (_unknownFields is { }) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        [DebuggerNonUserCode]
        public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

        [DebuggerNonUserCode]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            // Proto3 implicit presence: a zero UserData is omitted entirely, and a reader sees the
            // same zero as its default.
            if (UserData != 0)
            {
                // 8 is the precomputed one-byte tag for field 1 with varint wire type.
                output.WriteRawTag(8);
                output.WriteInt32(UserData);
            }
            if (_unknownFields is { })
            {
                // Unknown fields are written after the known ones, preserving whatever was read
                // but not understood.
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        public int CalculateSize()
        {
            int size = 0;
            if (UserData != 0)
            {
                // The 1 is the single tag byte, since field numbers below 16 encode their tag in
                // one byte. A negative int32 is sign-extended, so ComputeInt32Size returns 10 for
                // it; for example, -1 costs 11 bytes in total.
                size += 1 + CodedOutputStream.ComputeInt32Size(UserData);
            }
            if (_unknownFields is { })
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        public void MergeFrom(GetArcherDeviceInfoRequest? other)
        {
            // Merging null is a no-op. Only non-default values overwrite, so a merge can never
            // reset UserData back to zero.
            if (other is null) return;
            if (other.UserData != 0)
            {
                UserData = other.UserData;
            }
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

        [DebuggerNonUserCode]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            // ReadTag yields 0 at the end of the input, which ends the loop.
            while ((tag = input.ReadTag()) != 0)
            {
                // Wire type 4 is end-group. Returning here hands control back when this message is
                // being read as a group body, without consuming anything further.
                if ((tag & 7) == 4)
                {
                    return;
                }
                switch (tag)
                {
                    default:
                        // Any tag not listed, including field 1 with an unexpected wire type, is
                        // stored verbatim rather than rejected.
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    // If field 1 occurs more than once, each read overwrites the last, so the
                    // final occurrence wins.
                    case 8:
                        UserData = input.ReadInt32();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Response counterpart of the request above. It echoes UserData in field 1 and adds string and
    /// int fields numbered 2 through 8.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class GetArcherDeviceInfoResponse : IMessage<GetArcherDeviceInfoResponse>, IBufferMessage
    {
        private UnknownFieldSet? _unknownFields;
        public const int UserDataFieldNumber = 1;
        private int userData_;
        public const int BoardFieldNumber = 2;
        /// <summary>
        /// String fields start as empty rather than null, and the setters reject null, so every
        /// Length check below is safe to call.
        /// </summary>
        private string board_ = "";
        public const int HardwareRevisionFieldNumber = 3;
        private string hardwareRevision_ = "";
        public const int ModelFieldNumber = 4;
        private string model_ = "";
        public const int OsNameFieldNumber = 5;
        private string osName_ = "";
        public const int OsVersionFieldNumber = 6;
        private string osVersion_ = "";
        public const int ActiveSlotFieldNumber = 7;
        /// <summary>
        /// Field 7 is the only int besides UserData and is encoded as a varint. A zero slot is
        /// therefore indistinguishable from an absent one on the wire.
        /// </summary>
        private int activeSlot_;
        public const int SerialFieldNumber = 8;
        private string serial_ = "";

        [DebuggerNonUserCode]
        public static MessageParser<GetArcherDeviceInfoResponse> Parser { get; } = new MessageParser<GetArcherDeviceInfoResponse>(() => new GetArcherDeviceInfoResponse());

        [DebuggerNonUserCode]
        public static MessageDescriptor Descriptor => ArcherReflection.Descriptor.MessageTypes[1];

        [DebuggerNonUserCode]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        public GetArcherDeviceInfoResponse()
        {
        }

        /// <summary>
        /// Strings are immutable, so sharing the references is enough for an independent copy. Only
        /// the unknown-field set needs an actual clone.
        /// </summary>
        [DebuggerNonUserCode]
        public GetArcherDeviceInfoResponse(GetArcherDeviceInfoResponse other) : this()
        {
            userData_ = other.userData_;
            board_ = other.board_;
            hardwareRevision_ = other.hardwareRevision_;
            model_ = other.model_;
            osName_ = other.osName_;
            osVersion_ = other.osVersion_;
            activeSlot_ = other.activeSlot_;
            serial_ = other.serial_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        public GetArcherDeviceInfoResponse Clone() => new(this);

        [DebuggerNonUserCode]
        public int UserData { get => userData_; set => userData_ = value; }

        /// <summary>
        /// ProtoPreconditions.CheckNotNull throws on null, which keeps the non-null invariant the
        /// serializer depends on.
        /// </summary>
        [DebuggerNonUserCode]
        public string Board { get => board_; set => board_ = ProtoPreconditions.CheckNotNull(value, nameof(value)); }

        [DebuggerNonUserCode]
        public string HardwareRevision { get => hardwareRevision_; set => hardwareRevision_ = ProtoPreconditions.CheckNotNull(value, nameof(value)); }

        [DebuggerNonUserCode]
        public string Model { get => model_; set => model_ = ProtoPreconditions.CheckNotNull(value, nameof(value)); }

        [DebuggerNonUserCode]
        public string OsName { get => osName_; set => osName_ = ProtoPreconditions.CheckNotNull(value, nameof(value)); }

        [DebuggerNonUserCode]
        public string OsVersion { get => osVersion_; set => osVersion_ = ProtoPreconditions.CheckNotNull(value, nameof(value)); }

        [DebuggerNonUserCode]
        public int ActiveSlot { get => activeSlot_; set => activeSlot_ = value; }

        [DebuggerNonUserCode]
        public string Serial { get => serial_; set => serial_ = ProtoPreconditions.CheckNotNull(value, nameof(value)); }

        [DebuggerNonUserCode]
        public override bool Equals(object? other) => Equals(other as GetArcherDeviceInfoResponse);

        [DebuggerNonUserCode]
        public bool Equals(GetArcherDeviceInfoResponse? other)
        {
            if (other is null) return false;
            if (ReferenceEquals(other, this)) return true;
            // Compares all eight fields in declaration order and returns false at the first
            // difference. String comparison is ordinal value equality.
            if (UserData != other.UserData) return false;
            if (Board != other.Board) return false;
            if (HardwareRevision != other.HardwareRevision) return false;
            if (Model != other.Model) return false;
            if (OsName != other.OsName) return false;
            if (OsVersion != other.OsVersion) return false;
            if (ActiveSlot != other.ActiveSlot) return false;
            if (Serial != other.Serial) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        public override int GetHashCode()
        {
            // An empty string and a zero int contribute nothing to the hash, matching how they are
            // omitted from the wire.
            int hash = 1;
            if (UserData != 0) hash ^= UserData.GetHashCode();
            if (Board.Length != 0) hash ^= Board.GetHashCode();
            if (HardwareRevision.Length != 0) hash ^= HardwareRevision.GetHashCode();
            if (Model.Length != 0) hash ^= Model.GetHashCode();
            if (OsName.Length != 0) hash ^= OsName.GetHashCode();
            if (OsVersion.Length != 0) hash ^= OsVersion.GetHashCode();
            if (ActiveSlot != 0) hash ^= ActiveSlot.GetHashCode();
            if (Serial.Length != 0) hash ^= Serial.GetHashCode();
            if (_unknownFields is { }) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        [DebuggerNonUserCode]
        public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

        [DebuggerNonUserCode]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (UserData != 0)
            {
                output.WriteRawTag(8);
                output.WriteInt32(UserData);
            }
            if (Board.Length != 0)
            {
                // Length-delimited fields use wire type 2. For example, Board is field 2, so its
                // tag is (2 << 3) | 2 = 18, and the following tags step by 8: 26, 34, 42, 50, 66.
                output.WriteRawTag(18);
                output.WriteString(Board);
            }
            if (HardwareRevision.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(HardwareRevision);
            }
            if (Model.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(Model);
            }
            if (OsName.Length != 0)
            {
                output.WriteRawTag(42);
                output.WriteString(OsName);
            }
            if (OsVersion.Length != 0)
            {
                output.WriteRawTag(50);
                output.WriteString(OsVersion);
            }
            if (ActiveSlot != 0)
            {
                // ActiveSlot is field 7 with varint wire type: (7 << 3) | 0 = 56.
                output.WriteRawTag(56);
                output.WriteInt32(ActiveSlot);
            }
            if (Serial.Length != 0)
            {
                output.WriteRawTag(66);
                output.WriteString(Serial);
            }
            if (_unknownFields is { })
            {
                // Emitted last, so unknown fields follow all known fields in the output regardless
                // of where they appeared in the input.
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        public int CalculateSize()
        {
            int size = 0;
            // Each line here must mirror its condition in InternalWriteTo. If they disagree, the
            // precomputed buffer length will not match what is written. ComputeStringSize includes
            // the length prefix plus the UTF-8 byte count.
            if (UserData != 0) size += 1 + CodedOutputStream.ComputeInt32Size(UserData);
            if (Board.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Board);
            if (HardwareRevision.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(HardwareRevision);
            if (Model.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Model);
            if (OsName.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(OsName);
            if (OsVersion.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(OsVersion);
            if (ActiveSlot != 0) size += 1 + CodedOutputStream.ComputeInt32Size(ActiveSlot);
            if (Serial.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Serial);
            if (_unknownFields is { }) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        public void MergeFrom(GetArcherDeviceInfoResponse? other)
        {
            if (other is null) return;
            // Empty strings and zero ints in the source are treated as unset, so they leave the
            // target's current values alone.
            if (other.UserData != 0) UserData = other.UserData;
            if (other.Board.Length != 0) Board = other.Board;
            if (other.HardwareRevision.Length != 0) HardwareRevision = other.HardwareRevision;
            if (other.Model.Length != 0) Model = other.Model;
            if (other.OsName.Length != 0) OsName = other.OsName;
            if (other.OsVersion.Length != 0) OsVersion = other.OsVersion;
            if (other.ActiveSlot != 0) ActiveSlot = other.ActiveSlot;
            if (other.Serial.Length != 0) Serial = other.Serial;
            // Unknown fields from both sides are combined rather than replaced.
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

        [DebuggerNonUserCode]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                // Same end-group exit as in the request parser.
                if ((tag & 7) == 4)
                {
                    return;
                }
                switch (tag)
                {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    // Each case is a full raw tag, field number and wire type together. A known
                    // field arriving with a different wire type falls to default and is kept as
                    // unknown.
                    case 8: UserData = input.ReadInt32(); break;
                    case 18: Board = input.ReadString(); break;
                    case 26: HardwareRevision = input.ReadString(); break;
                    case 34: Model = input.ReadString(); break;
                    case 42: OsName = input.ReadString(); break;
                    case 50: OsVersion = input.ReadString(); break;
                    case 56: ActiveSlot = input.ReadInt32(); break;
                    case 66: Serial = input.ReadString(); break;
                }
            }
        }
    }

    /// <summary>
    /// Describes a single GPIO line: its name, its direction, its current value, whether it is
    /// available, and an error text.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class GpioLine : IMessage<GpioLine>, IBufferMessage
    {
        private UnknownFieldSet? _unknownFields;
        public const int NameFieldNumber = 1;
        private string name_ = "";
        public const int DirectionFieldNumber = 2;
        /// <summary>
        /// The default is the enum's UNSPECIFIED member. It serves as the "not set" value in every
        /// presence check below.
        /// </summary>
        private GpioDirection direction_ = GpioDirection.GPIO_DIRECTION_UNSPECIFIED;
        public const int ValueFieldNumber = 3;
        private bool value_;
        public const int AvailableFieldNumber = 4;
        private bool available_;
        public const int ErrorFieldNumber = 5;
        private string error_ = "";

        [DebuggerNonUserCode]
        public static MessageParser<GpioLine> Parser { get; } = new MessageParser<GpioLine>(() => new GpioLine());

        /// <summary>
        /// Index 2 in the descriptor's message list, after the request and the response.
        /// </summary>
        [DebuggerNonUserCode]
        public static MessageDescriptor Descriptor => ArcherReflection.Descriptor.MessageTypes[2];

        [DebuggerNonUserCode]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        public GpioLine()
        {
        }

        /// <summary>
        /// Copies the two strings, the enum and the two bools directly, and clones only the unknown
        /// fields.
        /// </summary>
        [DebuggerNonUserCode]
        public GpioLine(GpioLine other) : this()
        {
            name_ = other.name_;
            direction_ = other.direction_;
            value_ = other.value_;
            available_ = other.available_;
            error_ = other.error_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        public GpioLine Clone() => new(this);

        /// <summary>
        /// Setting Name or Error to null throws. Use an empty string to mean "none".
        /// </summary>
        [DebuggerNonUserCode]
        public string Name { get => name_; set => name_ = ProtoPreconditions.CheckNotNull(value, nameof(value)); }

        [DebuggerNonUserCode]
        public GpioDirection Direction { get => direction_; set => direction_ = value; }

        [DebuggerNonUserCode]
        public bool Value { get => value_; set => value_ = value; }

        [DebuggerNonUserCode]
        public bool Available { get => available_; set => available_ = value; }

        [DebuggerNonUserCode]
        public string Error { get => error_; set => error_ = ProtoPreconditions.CheckNotNull(value, nameof(value)); }

        [DebuggerNonUserCode]
        public override bool Equals(object? other) => Equals(other as GpioLine);

        [DebuggerNonUserCode]
        public bool Equals(GpioLine? other)
        {
            if (other is null) return false;
            if (ReferenceEquals(other, this)) return true;
            if (Name != other.Name) return false;
            if (Direction != other.Direction) return false;
            if (Value != other.Value) return false;
            if (Available != other.Available) return false;
            if (Error != other.Error) return false;
            // Unknown fields also take part in GpioLine equality.
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Name.Length != 0) hash ^= Name.GetHashCode();
            // Only a true bool or a non-UNSPECIFIED direction affects the hash, mirroring the
            // write conditions.
            if (Direction != GpioDirection.GPIO_DIRECTION_UNSPECIFIED) hash ^= Direction.GetHashCode();
            if (Value) hash ^= Value.GetHashCode();
            if (Available) hash ^= Available.GetHashCode();
            if (Error.Length != 0) hash ^= Error.GetHashCode();
            if (_unknownFields is { }) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        [DebuggerNonUserCode]
        public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

        [DebuggerNonUserCode]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (Name.Length != 0)
            {
                // Name is field 1 with wire type 2: (1 << 3) | 2 = 10.
                output.WriteRawTag(10);
                output.WriteString(Name);
            }
            // A direction equal to UNSPECIFIED is not written, so a reader restores it as the
            // default.
            if (Direction != GpioDirection.GPIO_DIRECTION_UNSPECIFIED)
            {
                // Enums use varint wire type, giving (2 << 3) | 0 = 16. The value is written as
                // its underlying int.
                output.WriteRawTag(16);
                output.WriteEnum((int)Direction);
            }
            // A false bool is never written. Only true produces a tag (24 for Value, 32 for
            // Available) followed by one byte.
            if (Value)
            {
                output.WriteRawTag(24);
                output.WriteBool(Value);
            }
            if (Available)
            {
                output.WriteRawTag(32);
                output.WriteBool(Available);
            }
            if (Error.Length != 0)
            {
                output.WriteRawTag(42);
                // Error is field 5 with wire type 2, so its tag is 42, the same byte that OsName
                // uses in the response, because tags are per message.
                output.WriteString(Error);
            }
            if (_unknownFields is { })
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        public int CalculateSize()
        {
            int size = 0;
            if (Name.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Name);
            if (Direction != GpioDirection.GPIO_DIRECTION_UNSPECIFIED) size += 1 + CodedOutputStream.ComputeEnumSize((int)Direction);
            // A true bool always takes 2 bytes, one tag byte and one value byte, so no size
            // computation is needed.
            if (Value) size += 2;
            if (Available) size += 2;
            if (Error.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Error);
            if (_unknownFields is { }) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        public void MergeFrom(GpioLine? other)
        {
            if (other is null) return;
            if (other.Name.Length != 0) Name = other.Name;
            if (other.Direction != GpioDirection.GPIO_DIRECTION_UNSPECIFIED) Direction = other.Direction;
            // A false in the source never clears a true in the target. Merging can only turn these
            // flags on.
            if (other.Value) Value = other.Value;
            if (other.Available) Available = other.Available;
            if (other.Error.Length != 0) Error = other.Error;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

        [DebuggerNonUserCode]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            // Reads until the input is exhausted or an end-group tag appears, overwriting fields
            // as their tags arrive.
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
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10: Name = input.ReadString(); break;
                    // ReadEnum returns an int, and the cast keeps numbers that match no
                    // GpioDirection member instead of rejecting them. Such values are written back
                    // unchanged.
                    case 16: Direction = (GpioDirection)input.ReadEnum(); break;
                    case 24: Value = input.ReadBool(); break;
                    case 32: Available = input.ReadBool(); break;
                    case 42: Error = input.ReadString(); break;
                }
            }
        }
    }
}
