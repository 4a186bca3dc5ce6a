/*
 * Defines two protobuf messages: an audio device record and a response that pairs an integer
 * UserData with an ordered list of those devices. Each has a device-level id, name, channel
 * counts, default flags, sample rates and a 64-bit format value. Serialization runs through the
 * IBufferMessage path: WriteTo hands the message to the output stream, which calls
 * InternalWriteTo, and MergeFrom(CodedInputStream) hands it to the input stream, which calls
 * InternalMergeFrom. Scalars equal to their default are not written, hashed or merged, and
 * repeated fields are appended on merge. The response nests the device type and parses each entry
 * with OutputAudioDevice.Parser. Both types read their descriptors from
 * OutputDeviceAudioReflection.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using System;
using System.Diagnostics;
namespace ValbeLia.Protos {
#line hidden
    /// <summary>
    /// Holds one audio device as a proto3 message. Zero, false and the empty string are the unset
    /// values, so on the wire they cannot be told apart from an absent field.
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
    public sealed class OutputAudioDevice : pb::IMessage<OutputAudioDevice>
    , pb::IMessage
    , IEquatable<OutputAudioDevice>, pb::IDeepCloneable<OutputAudioDevice>, pb::IBufferMessage {
        /// <summary>
        /// Shared parser whose factory creates a fresh empty instance for each parse. Parser
        /// exposes it to callers and to the Devices codec in the response type.
        /// </summary>
        private static readonly pb::MessageParser<OutputAudioDevice> _parser = new pb::MessageParser<OutputAudioDevice>(() => new OutputAudioDevice());
        /// <summary>
        /// Holds fields read from input whose tags this type does not recognise, and stays null
        /// until one arrives. These fields are written back out, compared and hashed, so such data
        /// survives a parse-and-write round trip.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pb::MessageParser<OutputAudioDevice> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pb::Reflection.MessageDescriptor Descriptor {
            // Picks the descriptor at position 14 of the reflection class's message list, so this
            // position must match where the message sits in that descriptor.
            get { return global::ValbeLia.Protos.OutputDeviceAudioReflection.Descriptor.MessageTypes[14]; }
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
            get { return Descriptor; }
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OutputAudioDevice() {
        }

    /// <summary>
    /// Copies each scalar directly, and sharing Name is harmless because strings are immutable.
    /// SampleRates gets its own list through Clone, so appending to the copy leaves the source
    /// untouched. The unknown field set is cloned as well.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OutputAudioDevice(OutputAudioDevice other) : this() {
            id_ = other.id_;
            name_ = other.name_;
            outputChannels_ = other.outputChannels_;
            inputChannels_ = other.inputChannels_;
            duplexChannels_ = other.duplexChannels_;
            isDefaultOuput_ = other.isDefaultOuput_;
            isDefaultInput_ = other.isDefaultInput_;
            sampleRates_ = other.sampleRates_.Clone();
            currentSampleRate_ = other.currentSampleRate_;
            preferredSampleRate_ = other.preferredSampleRate_;
            nativeFormats_ = other.nativeFormats_;
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OutputAudioDevice Clone() {
            // Delegates to the copy constructor, which is what IDeepCloneable callers receive.
            return new OutputAudioDevice(this);
        }

        /// <summary>Field number for the "Id" field.</summary>
        public const int IdFieldNumber = 1;
        /// <summary>
        /// Any int is accepted with no range check. 0 counts as unset in writing, hashing and
        /// merging.
        /// </summary>
        private int id_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int Id {
            get { return id_; }
            set {
                id_ = value;
            }
        }

        /// <summary>Field number for the "Name" field.</summary>
        public const int NameFieldNumber = 2;
        /// <summary>
        /// Starts as the empty string rather than null, and the setter rejects null through
        /// CheckNotNull, which throws ArgumentNullException. Because of this, the Name.Length
        /// checks elsewhere never meet a null.
        /// </summary>
        private string name_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string Name {
            get { return name_; }
            set {
                name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        /// <summary>Field number for the "OutputChannels" field.</summary>
        public const int OutputChannelsFieldNumber = 3;
        private int outputChannels_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int OutputChannels {
            get { return outputChannels_; }
            set {
                outputChannels_ = value;
            }
        }

        /// <summary>Field number for the "InputChannels" field.</summary>
        public const int InputChannelsFieldNumber = 4;
        private int inputChannels_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int InputChannels {
            get { return inputChannels_; }
            set {
                inputChannels_ = value;
            }
        }

        /// <summary>Field number for the "DuplexChannels" field.</summary>
        public const int DuplexChannelsFieldNumber = 5;
        private int duplexChannels_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int DuplexChannels {
            get { return duplexChannels_; }
            set {
                duplexChannels_ = value;
            }
        }

        /// <summary>Field number for the "IsDefaultOuput" field.</summary>
        public const int IsDefaultOuputFieldNumber = 6;
        /// <summary>
        /// false is the unset value, so only a true flag reaches the wire or overrides another
        /// message on merge.
        /// </summary>
        private bool isDefaultOuput_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool IsDefaultOuput {
            get { return isDefaultOuput_; }
            set {
                isDefaultOuput_ = value;
            }
        }

        /// <summary>Field number for the "IsDefaultInput" field.</summary>
        public const int IsDefaultInputFieldNumber = 7;
        private bool isDefaultInput_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool IsDefaultInput {
            get { return isDefaultInput_; }
            set {
                isDefaultInput_ = value;
            }
        }

        /// <summary>Field number for the "SampleRates" field.</summary>
        public const int SampleRatesFieldNumber = 8;
        /// <summary>
        /// Built from tag 66, which is field 8 with wire type 2 (8 &lt;&lt; 3 | 2). The rates are
        /// therefore written packed: one tag, a byte length, then each value as a varint.
        /// </summary>
        private static readonly pb::FieldCodec<int> _repeated_sampleRates_codec
            = pb::FieldCodec.ForInt32(66);
        /// <summary>
        /// Readonly and created up front, so SampleRates never returns null. There is no setter,
        /// and callers change the list in place.
        /// </summary>
        private readonly pbc::RepeatedField<int> sampleRates_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public pbc::RepeatedField<int> SampleRates {
            get { return sampleRates_; }
        }

        /// <summary>Field number for the "CurrentSampleRate" field.</summary>
        public const int CurrentSampleRateFieldNumber = 9;
        private int currentSampleRate_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CurrentSampleRate {
            get { return currentSampleRate_; }
            set {
                currentSampleRate_ = value;
            }
        }

        /// <summary>Field number for the "PreferredSampleRate" field.</summary>
        public const int PreferredSampleRateFieldNumber = 10;
        private int preferredSampleRate_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int PreferredSampleRate {
            get { return preferredSampleRate_; }
            set {
                preferredSampleRate_ = value;
            }
        }

        /// <summary>Field number for the "NativeFormats" field.</summary>
        public const int NativeFormatsFieldNumber = 11;
        /// <summary>
        /// Stored and written as a 64-bit varint. As with the int fields, a negative value costs
        /// ten varint bytes.
        /// </summary>
        private long nativeFormats_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public long NativeFormats {
            get { return nativeFormats_; }
            set {
                nativeFormats_ = value;
            }
        }

    /// <summary>
    /// The as cast turns an object of any other type into null, which the typed overload answers
    /// with false.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
            return Equals(other as OutputAudioDevice);
        }

    /// <summary>
    /// Compares field by field in field-number order and returns at the first difference. Name
    /// compares by string value and SampleRates element by element in order. Unknown fields must
    /// also match, so two messages that differ only in unrecognised data are not equal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(OutputAudioDevice other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            if (Id != other.Id) return false;
            if (Name != other.Name) return false;
            if (OutputChannels != other.OutputChannels) return false;
            if (InputChannels != other.InputChannels) return false;
            if (DuplexChannels != other.DuplexChannels) return false;
            if (IsDefaultOuput != other.IsDefaultOuput) return false;
            if (IsDefaultInput != other.IsDefaultInput) return false;
            if(!sampleRates_.Equals(other.sampleRates_)) return false;
            if (CurrentSampleRate != other.CurrentSampleRate) return false;
            if (PreferredSampleRate != other.PreferredSampleRate) return false;
            if (NativeFormats != other.NativeFormats) return false;
            // Static object.Equals treats two null sets as equal, so messages with no unknown data
            // pass this last check.
            return Equals(_unknownFields, other._unknownFields);
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            // Starts at 1 and XORs in the hash of each field that differs from its default, which
            // keeps equal messages hashing alike. Example: with Id = 3 and every other scalar at
            // its default, the result is 1 ^ 3 ^ the list's hash, since an int hashes to its own
            // value.
            int hash = 1;
            if (Id != 0) hash ^= Id.GetHashCode();
            if (Name.Length != 0) hash ^= Name.GetHashCode();
            if (OutputChannels != 0) hash ^= OutputChannels.GetHashCode();
            if (InputChannels != 0) hash ^= InputChannels.GetHashCode();
            if (DuplexChannels != 0) hash ^= DuplexChannels.GetHashCode();
            if (IsDefaultOuput != false) hash ^= IsDefaultOuput.GetHashCode();
            if (IsDefaultInput != false) hash ^= IsDefaultInput.GetHashCode();
            hash ^= sampleRates_.GetHashCode();
            if (CurrentSampleRate != 0) hash ^= CurrentSampleRate.GetHashCode();
            if (PreferredSampleRate != 0) hash ^= PreferredSampleRate.GetHashCode();
            if (NativeFormats != 0L) hash ^= NativeFormats.GetHashCode();
            // Null means no unknown data was read, so it contributes nothing.
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString() {
            // Renders the message as JSON text through the library's diagnostic formatter. The
            // class's DebuggerDisplay attribute shows this string in the debugger.
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output) {
            // Hands the whole message to the stream, which serializes it by calling
            // InternalWriteTo below.
            output.WriteRawMessage(this);
        }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
            // Writes each non-default field as a precomputed tag followed by its value, in
            // ascending field number. A tag is the field number shifted left three bits plus the
            // wire type. For example, Id is 1 << 3 | 0 = 8 (varint), Name is 2 << 3 | 2 = 18
            // (length-delimited) and NativeFormats is 11 << 3 | 0 = 88.
            if (Id != 0) {
                output.WriteRawTag(8);
                output.WriteInt32(Id);
            }
            if (Name.Length != 0) {
                output.WriteRawTag(18);
                output.WriteString(Name);
            }
            if (OutputChannels != 0) {
                output.WriteRawTag(24);
                output.WriteInt32(OutputChannels);
            }
            if (InputChannels != 0) {
                output.WriteRawTag(32);
                output.WriteInt32(InputChannels);
            }
            if (DuplexChannels != 0) {
                output.WriteRawTag(40);
                output.WriteInt32(DuplexChannels);
            }
            if (IsDefaultOuput != false) {
                output.WriteRawTag(48);
                output.WriteBool(IsDefaultOuput);
            }
            if (IsDefaultInput != false) {
                output.WriteRawTag(56);
                output.WriteBool(IsDefaultInput);
            }
            // Writes nothing for an empty list. Otherwise it emits tag 66 once, followed by the
            // packed length and the values, as the codec dictates.
            sampleRates_.WriteTo(ref output, _repeated_sampleRates_codec);
            if (CurrentSampleRate != 0) {
                output.WriteRawTag(72);
                output.WriteInt32(CurrentSampleRate);
            }
            if (PreferredSampleRate != 0) {
                output.WriteRawTag(80);
                output.WriteInt32(PreferredSampleRate);
            }
            if (NativeFormats != 0L) {
                output.WriteRawTag(88);
                output.WriteInt64(NativeFormats);
            }
            // Unknown fields are written after all known ones, so after a round trip they may sit
            // in a different place than in the input.
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize() {
            // Must count exactly the bytes InternalWriteTo emits, branch for branch, because this
            // size drives buffer allocation and the length prefix when the message is nested. A
            // field added to one method but not the other corrupts output. The leading 1 in each
            // branch is the one-byte tag. Example: Id = 300 takes nine bits and so needs a
            // two-byte varint at seven bits per byte, adding 1 + 2 = 3.
            int size = 0;
            if (Id != 0) {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(Id);
            }
            if (Name.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
            }
            if (OutputChannels != 0) {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(OutputChannels);
            }
            if (InputChannels != 0) {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(InputChannels);
            }
            if (DuplexChannels != 0) {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(DuplexChannels);
            }
            if (IsDefaultOuput != false) {
                // One byte for the tag plus one byte for the value, since a true bool is the
                // single varint byte 1.
                size += 1 + 1;
            }
            if (IsDefaultInput != false) {
                size += 1 + 1;
            }
            // Includes the tag and length prefix only when the list is non-empty, matching the
            // packed write above.
            size += sampleRates_.CalculateSize(_repeated_sampleRates_codec);
            if (CurrentSampleRate != 0) {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(CurrentSampleRate);
            }
            if (PreferredSampleRate != 0) {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(PreferredSampleRate);
            }
            if (NativeFormats != 0L) {
                size += 1 + pb::CodedOutputStream.ComputeInt64Size(NativeFormats);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(OutputAudioDevice other) {
            // Follows proto3 merge rules: a null source is ignored, each non-default scalar in
            // other overwrites this one, and SampleRates is appended. Example: if this has Id 5
            // and rates [44100] and other has Id 0 and rates [48000], the result keeps Id 5 and
            // holds rates [44100, 48000]. Merging therefore never resets a field to zero, false or
            // empty.
            if (other == null) {
                return;
            }
            if (other.Id != 0) {
                Id = other.Id;
            }
            if (other.Name.Length != 0) {
                Name = other.Name;
            }
            if (other.OutputChannels != 0) {
                OutputChannels = other.OutputChannels;
            }
            if (other.InputChannels != 0) {
                InputChannels = other.InputChannels;
            }
            if (other.DuplexChannels != 0) {
                DuplexChannels = other.DuplexChannels;
            }
            if (other.IsDefaultOuput != false) {
                IsDefaultOuput = other.IsDefaultOuput;
            }
            if (other.IsDefaultInput != false) {
                IsDefaultInput = other.IsDefaultInput;
            }
            sampleRates_.Add(other.sampleRates_);
            if (other.CurrentSampleRate != 0) {
                CurrentSampleRate = other.CurrentSampleRate;
            }
            if (other.PreferredSampleRate != 0) {
                PreferredSampleRate = other.PreferredSampleRate;
            }
            if (other.NativeFormats != 0L) {
                NativeFormats = other.NativeFormats;
            }
            // Combines both unknown sets, creating one when only other has unknown data.
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input) {
            // Lets the stream drive parsing through InternalMergeFrom. Values read replace or
            // extend what this instance already holds, under the same rules as the message merge.
            input.ReadRawMessage(this);
        }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
            // Reads tags until ReadTag returns 0, which marks the end of the input or of the
            // enclosing length-limited message. A tag whose low three bits are 4 ends a group, so
            // parsing stops there. Known tags decode into their fields, and a later occurrence of
            // a scalar overwrites an earlier one. Any other tag is kept in the unknown set,
            // including a known field number arriving with a different wire type.
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            if ((tag & 7) == 4) {
              // Abort on any end group tag.
              return;
            } else
            switch(tag) {
                default:
                    // Stores the raw tag and its value in the unknown set, creating the set on
                    // first use.
                    _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 8: {
                    Id = input.ReadInt32();
                    break;
                }
                case 18: {
                    Name = input.ReadString();
                    break;
                }
                case 24: {
                    OutputChannels = input.ReadInt32();
                    break;
                }
                case 32: {
                    InputChannels = input.ReadInt32();
                    break;
                }
                case 40: {
                    DuplexChannels = input.ReadInt32();
                    break;
                }
                case 48: {
                    IsDefaultOuput = input.ReadBool();
                    break;
                }
                case 56: {
                    IsDefaultInput = input.ReadBool();
                    break;
                }
                // Both encodings of field 8 are accepted: tag 66 carries a packed run of varints
                // and tag 64 a single unpacked varint. AddEntriesFrom appends in either case, so
                // input in either form parses to the same list.
                case 66:
                case 64: {
                    sampleRates_.AddEntriesFrom(ref input, _repeated_sampleRates_codec);
                    break;
                }
                case 72: {
                    CurrentSampleRate = input.ReadInt32();
                    break;
                }
                case 80: {
                    PreferredSampleRate = input.ReadInt32();
                    break;
                }
                case 88: {
                    NativeFormats = input.ReadInt64();
                    break;
                }
            }
        }

    }

    /// <summary>
    /// Carries an integer UserData alongside an ordered list of devices. It follows the same rules
    /// as the device message: default values are skipped and lists are appended on merge.
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
    public sealed class GetOutputAudioDevicesResponse : pb::IMessage<GetOutputAudioDevicesResponse>
    , pb::IMessage
    , IEquatable<GetOutputAudioDevicesResponse>, pb::IDeepCloneable<GetOutputAudioDevicesResponse>, pb::IBufferMessage {
        /// <summary>
        /// Shared parser creating a fresh empty response for each parse.
        /// </summary>
        private static readonly pb::MessageParser<GetOutputAudioDevicesResponse> _parser = new pb::MessageParser<GetOutputAudioDevicesResponse>(() => new GetOutputAudioDevicesResponse());
        private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pb::MessageParser<GetOutputAudioDevicesResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pb::Reflection.MessageDescriptor Descriptor {
            // Picks the descriptor at position 15 of the same reflection list the device type uses
            // at position 14.
            get { return global::ValbeLia.Protos.OutputDeviceAudioReflection.Descriptor.MessageTypes[15]; }
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
            get { return Descriptor; }
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public GetOutputAudioDevicesResponse() {
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public GetOutputAudioDevicesResponse(GetOutputAudioDevicesResponse other) : this() {
            // UserData is a plain int copy. devices_ gets a new list from Clone, so adding or
            // removing devices on the copy leaves the source list unchanged.
            userData_ = other.userData_;
            devices_ = other.devices_.Clone();
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public GetOutputAudioDevicesResponse Clone() {
            return new GetOutputAudioDevicesResponse(this);
        }

        /// <summary>Field number for the "UserData" field.</summary>
        public const int UserDataFieldNumber = 1;
        /// <summary>
        /// 0 is the unset value, so a UserData of 0 is not written and does not override another
        /// value on merge.
        /// </summary>
        private int userData_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int UserData {
            get { return userData_; }
            set {
                userData_ = value;
            }
        }

        /// <summary>Field number for the "Devices" field.</summary>
        public const int DevicesFieldNumber = 2;
        /// <summary>
        /// Codec for tag 18, which is field 2 as length-delimited (2 &lt;&lt; 3 | 2). Each device
        /// is written as its own tag, length and body, and read back through
        /// OutputAudioDevice.Parser.
        /// </summary>
        private static readonly pb::FieldCodec<global::ValbeLia.Protos.OutputAudioDevice> _repeated_devices_codec
            = pb::FieldCodec.ForMessage(18, global::ValbeLia.Protos.OutputAudioDevice.Parser);
        /// <summary>
        /// Readonly list, so Devices never returns null. Callers add devices to it directly.
        /// </summary>
        private readonly pbc::RepeatedField<global::ValbeLia.Protos.OutputAudioDevice> devices_ = new pbc::RepeatedField<global::ValbeLia.Protos.OutputAudioDevice>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public pbc::RepeatedField<global::ValbeLia.Protos.OutputAudioDevice> Devices {
            get { return devices_; }
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
            // Any object that is not a response becomes null through the cast and compares
            // unequal.
            return Equals(other as GetOutputAudioDevicesResponse);
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(GetOutputAudioDevicesResponse other) {
            // Devices compare element by element in order, using each device's Equals. The same
            // devices in another order make two responses unequal.
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            if (UserData != other.UserData) return false;
            if(!devices_.Equals(other.devices_)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            // XORs UserData (when nonzero), the list's hash and any unknown fields into a start of
            // 1, mirroring the fields that Equals checks.
            int hash = 1;
            if (UserData != 0) hash ^= UserData.GetHashCode();
            hash ^= devices_.GetHashCode();
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString() {
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output) {
            output.WriteRawMessage(this);
        }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
            // Writes UserData first as tag 8 and a varint, then each device in list order, then
            // unknown fields. Example: a response with UserData 0, no devices and no unknown data
            // serializes to zero bytes.
            if (UserData != 0) {
                output.WriteRawTag(8);
                output.WriteInt32(UserData);
            }
            devices_.WriteTo(ref output, _repeated_devices_codec);
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize() {
            // Mirrors InternalWriteTo branch for branch. For each device, devices_.CalculateSize
            // adds one tag byte, the varint length of that device's CalculateSize and the size
            // itself. Example: a device whose only set field is Id = 1 is 2 bytes long (tag 8,
            // then value 1), so it contributes 1 + 1 + 2 = 4.
            int size = 0;
            if (UserData != 0) {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(UserData);
            }
            size += devices_.CalculateSize(_repeated_devices_codec);
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(GetOutputAudioDevicesResponse other) {
            // Ignores a null source and copies UserData only when it is nonzero. Devices are
            // appended after this response's own rather than matched by Id, so two responses
            // listing the same device end up holding it twice.
            if (other == null) {
                return;
            }
            if (other.UserData != 0) {
                UserData = other.UserData;
            }
            devices_.Add(other.devices_);
            // Combines unknown fields from both sides, creating the set when only other has one.
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input) {
            // Parses through InternalMergeFrom, adding to any devices already present rather than
            // replacing them.
            input.ReadRawMessage(this);
        }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
            // Each tag 18 reads one length-delimited device and appends it, so devices spread
            // across several tags or several merged inputs accumulate in arrival order. UserData
            // keeps the last value seen, and an end-group tag stops the loop.
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            if ((tag & 7) == 4) {
              // Abort on any end group tag.
              return;
            } else
            switch(tag) {
                default:
                    // Any tag other than 8 or 18 is kept as an unknown field, so it is written
                    // back out unchanged.
                    _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 8: {
                    UserData = input.ReadInt32();
                    break;
                }
                case 18: {
                    devices_.AddEntriesFrom(ref input, _repeated_devices_codec);
                    break;
                }
            }
        }

    }

}
