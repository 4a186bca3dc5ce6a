/*
 * Holds the settings for one packet forwarding stream as a protobuf message: a session id, a
 * source address, a list of destinations, id words, timing and buffer values, a loss concealment
 * sub-message, a kind and a channel count. Parsing enters through MergeFrom(CodedInputStream),
 * which hands off to InternalMergeFrom; that loop reads each tag and routes it to a field setter,
 * and it keeps tags it does not recognise in _unknownFields. Writing enters through WriteTo, which
 * reaches InternalWriteTo; that method skips any field at its default, and CalculateSize repeats
 * the same tests to predict the byte count. BufferMilliseconds is the one field that tracks
 * presence, through bit 1 of _hasBits0. Each field appears in the copy constructor, Equals,
 * GetHashCode, the write and size paths, both merges and the parse switch, so adding a field means
 * updating all of them in step.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using System;
using System.Diagnostics;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;

namespace ValbeLia.Protos
{
    /// <summary>
    /// The debugger shows the JSON diagnostic text that ToString produces instead of the type name.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class PacketForwardingStream : IMessage<PacketForwardingStream>, pb::IBufferMessage
    {
        /// <summary>
        /// One parser is shared for the type; its factory builds a fresh empty message for every
        /// parse, so parsed results never share field storage.
        /// </summary>
        private static readonly pb::MessageParser<PacketForwardingStream> _parser = new pb::MessageParser<PacketForwardingStream>(() => new PacketForwardingStream());
        /// <summary>
        /// Collects fields whose tags are not handled in InternalMergeFrom; it stays null until the
        /// first such tag, and it is written back after the known fields so a parse-then-write
        /// round trip keeps the data.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;
        /// <summary>
        /// Presence bits for fields with explicit presence; the only bit used is value 1, for
        /// BufferMilliseconds.
        /// </summary>
        private int _hasBits0;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageParser<PacketForwardingStream> Parser => _parser;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor => PacketForwardingReflection.Descriptor.MessageTypes[0];

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        Google.Protobuf.Reflection.MessageDescriptor IMessage.Descriptor => Descriptor;
#pragma warning disable 1591, 0612, 3021, 8981
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public PacketForwardingStream()
        {
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public PacketForwardingStream(PacketForwardingStream other) : this()
        {
            // Copying the presence bits keeps HasBufferMilliseconds on the copy the same as on the
            // source.
            _hasBits0 = other._hasBits0;
            sessionId_ = other.sessionId_;
            // Sub-messages are cloned rather than shared, so later edits to the copy's address
            // don't reach the original; an absent address stays null.
            sourceAddress_ = other.sourceAddress_ != null ? other.sourceAddress_.Clone() : null;
            destinationAddresses_ = other.destinationAddresses_.Clone();
            jitterMilliseconds_ = other.jitterMilliseconds_;
            idBytes_ = other.idBytes_.Clone();
            // Strings are immutable, so sharing the reference cannot carry edits between the two
            // messages.
            streamName_ = other.streamName_;
            updateMediaClockOnSend_ = other.updateMediaClockOnSend_;
            sampleRate_ = other.sampleRate_;
            packetTime_ = other.packetTime_;
            packetTimeCustomMicroseconds_ = other.packetTimeCustomMicroseconds_;
            isDead_ = other.isDead_;
            relayDestinationResponses_ = other.relayDestinationResponses_;
            provisionedAt_ = other.provisionedAt_;
            bufferMilliseconds_ = other.bufferMilliseconds_;
            bufferOverflows_ = other.bufferOverflows_;
            packetLossConcealment_ = other.packetLossConcealment_ != null ? other.packetLossConcealment_.Clone() : null;
            kind_ = other.kind_;
            numberOfChannels_ = other.numberOfChannels_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public PacketForwardingStream Clone()
        {
            // The copy constructor does all the work, so Clone keeps working without changes when
            // fields are added there.
            return new PacketForwardingStream(this);
        }

        /// <summary>Field number for the "SessionId" field.</summary>
        public const int SessionIdFieldNumber = 1;
        /// <summary>
        /// Zero counts as "not set": InternalWriteTo, CalculateSize and MergeFrom all skip a zero
        /// session id.
        /// </summary>
        private uint sessionId_;

        /// <summary>The unique session identifier for this tunnel</summary>
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public uint SessionId
        {
            get { return sessionId_; }
            set {
                sessionId_ = value;
            }
        }

        /// <summary>Field number for the "SourceAddress" field.</summary>
        public const int SourceAddressFieldNumber = 2;
        /// <summary>
        /// Null means absent, and the getter returns null instead of a default instance, so callers
        /// must check it before reading nested fields.
        /// </summary>
        private global::ValbeLia.Protos.RemoteAddress sourceAddress_;

        /// <summary>The incoming source address</summary>
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::ValbeLia.Protos.RemoteAddress SourceAddress
        {
            get { return sourceAddress_; }
            set {
                sourceAddress_ = value;
            }
        }

        /// <summary>Field number for the "DestinationAddresses" field.</summary>
        public const int DestinationAddressesFieldNumber = 3;
        /// <summary>
        /// The tag 26 is field 3 with wire type 2 (length-delimited): 3 &lt;&lt; 3 | 2 = 26, and
        /// each element is written under its own copy of that tag.
        /// </summary>
        private static readonly pb::FieldCodec<global::ValbeLia.Protos.RemoteAddress> _repeated_destinationAddresses_codec
            = pb::FieldCodec.ForMessage(26, global::ValbeLia.Protos.RemoteAddress.Parser);
        /// <summary>
        /// The list is readonly and has no setter, so it is never null; callers add to or clear its
        /// contents in place.
        /// </summary>
        private readonly pbc::RepeatedField<global::ValbeLia.Protos.RemoteAddress> destinationAddresses_ = new pbc::RepeatedField<global::ValbeLia.Protos.RemoteAddress>();

        /// <summary>the destination addresses to forward packets to</summary>
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public pbc::RepeatedField<global::ValbeLia.Protos.RemoteAddress> DestinationAddresses
        {
            get { return destinationAddresses_; }
        }

        /// <summary>Field number for the "JitterMilliseconds" field.</summary>
        public const int JitterMillisecondsFieldNumber = 4;
        /// <summary>
        /// The property carries Obsolete, but the field is still parsed, written, compared and
        /// hashed like any other.
        /// </summary>
        private int jitterMilliseconds_;

        /// <summary>A hint to the system on how much forwarder buffer to use (roughly count * 4 + 2) and minimum playback delay: (counnt * 4 + 2) * 20 If zero or unset, sender will determine using internal heuristics.</summary>
        [Obsolete]
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int JitterMilliseconds
        {
            get { return jitterMilliseconds_; }
            set {
                jitterMilliseconds_ = value;
            }
        }

        /// <summary>Field number for the "IdBytes" field.</summary>
        public const int IdBytesFieldNumber = 5;
        /// <summary>
        /// The tag 42 is field 5 with wire type 2, which selects the packed form: one tag, a byte
        /// length, then every value as a varint.
        /// </summary>
        private static readonly pb::FieldCodec<uint> _repeated_idBytes_codec
            = pb::FieldCodec.ForUInt32(42);
        /// <summary>
        /// The list is never null and has no setter; it is filled by appending, both when parsing
        /// and when merging.
        /// </summary>
        private readonly pbc::RepeatedField<uint> idBytes_ = new pbc::RepeatedField<uint>();

        /// <summary>Used to distinguish between multiple forwarding streams to the device. Must fit into 16 bits. Maximum id value is 65528. Because we don't want to break Milan, which by the way relies on a maximum id value of 65535 with even ids only, we can't add an extra byte to transmit it. byte0: [legacyid <= 32764 (or 65528 for Milan)] byte1: 0x01 is_dead 0x02 relay_destination_responses 0x04 is_milan byte2: 0x00 is_airplay 0x01 is_group byte3: 0x00</summary>
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public pbc::RepeatedField<uint> IdBytes
        {
            get { return idBytes_; }
        }

        /// <summary>Field number for the "StreamName" field.</summary>
        public const int StreamNameFieldNumber = 6;
        /// <summary>
        /// Starts as the empty string rather than null, so StreamName.Length can be read without a
        /// null check.
        /// </summary>
        private string streamName_ = "";

        /// <summary>A device-friendly name to associate with this stream. May not always be available.</summary>
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string StreamName
        {
            get { return streamName_; }
            set {
                // CheckNotNull throws ArgumentNullException on null, so an absent name must be
                // stored as "" instead.
                streamName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        /// <summary>Field number for the "UpdateMediaClockOnSend" field.</summary>
        public const int UpdateMediaClockOnSendFieldNumber = 7;
        /// <summary>
        /// False is the default and is not written; only true reaches the wire, as tag 56 plus one
        /// byte.
        /// </summary>
        private bool updateMediaClockOnSend_;

        /// <summary>Indicates that media clock update...   if (j_uw1_setMediaClockUpdate) nativeStreamForwarder &lt;- mediaClockUpdate } indicates that a packet time of 4 was used }</summary>
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool UpdateMediaClockOnSend
        {
            get { return updateMediaClockOnSend_; }
            set {
                updateMediaClockOnSend_ = value;
            }
        }

        /// <summary>Field number for the "SampleRate" field.</summary>
        public const int SampleRateFieldNumber = 8;
        private int sampleRate_;

        /// <summary>If MultiUnitsAirPlay forwarder on device should update NTP when forwarding, pass in sample rate}   j_uw1_primaryForwarderForwardsNTP = 1 (j_ud2_airPlayFwderPrimaryPreferences   nativeStreamForwarder -&gt; sampleRate   strm:primPrefs[2] = sampleRate }</summary>
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int SampleRate
        {
            get { return sampleRate_; }
            set {
                sampleRate_ = value;
            }
        }

        /// <summary>Field number for the "PacketTime" field.</summary>
        public const int PacketTimeFieldNumber = 9;
        /// <summary>
        /// Holds the enum's Default member, which is the value treated as unset when writing,
        /// hashing and merging.
        /// </summary>
        private global::ValbeLia.Protos.PacketTime packetTime_ = global::ValbeLia.Protos.PacketTime.Default;

        /// <summary>If given [other than NONE], length in ms of the receiver-side packet play out time found on device as arg ld or fs}   nativeStreamForwarder -&gt; lockPlayOutTime (based on arg_settings or force setting to 4      nativeStreamForwarder -&gt; serverLockPlayOutTime = Constants.HOMEPOD_TIMING_KHOMEPODPLAYOUT + (lockPlayOutTime == 20 ? -74 : 0}</summary>
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::ValbeLia.Protos.PacketTime PacketTime
        {
            get { return packetTime_; }
            set {
                packetTime_ = value;
            }
        }

        /// <summary>Field number for the "PacketTimeCustomMicroseconds" field.</summary>
        public const int PacketTimeCustomMicrosecondsFieldNumber = 12;
        /// <summary>
        /// Field number 12 is declared here, but InternalWriteTo orders fields by number, so this
        /// one is written after IsDead (10) and RelayDestinationResponses (11).
        /// </summary>
        private uint packetTimeCustomMicroseconds_;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public uint PacketTimeCustomMicroseconds
        {
            get { return packetTimeCustomMicroseconds_; }
            set {
                packetTimeCustomMicroseconds_ = value;
            }
        }

        /// <summary>Field number for the "IsDead" field.</summary>
        public const int IsDeadFieldNumber = 10;
        private bool isDead_;

        /// <summary>Not sure what this is used for yet...j_uw1_setIsDead = 1 nativeStreamForwarder -&gt; isDead = 1} maybe for source device close?? reuseForwarder (notifyDestination must be true to close target},</summary>
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool IsDead
        {
            get { return isDead_; }
            set {
                isDead_ = value;
            }
        }

        /// <summary>Field number for the "RelayDestinationResponses" field.</summary>
        public const int RelayDestinationResponsesFieldNumber = 11;
        private bool relayDestinationResponses_;

        /// <summary>We havent seen this used yet, not sure what it does, but it is configured when the forwarder is used, on demo, in the beginning, rather than when being reused.... and is configured by the destinations not the tunnel} and as it is set on a bool//  if ((byte)j_uw1_setRelayDestinationResponses != 0 {     nativeStreamForwarder -&gt; relayDestinationResponses = 1; }</summary>
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool RelayDestinationResponses
        {
            get { return relayDestinationResponses_; }
            set {
                relayDestinationResponses_ = value;
            }
        }

        /// <summary>Field number for the "ProvisionedAt" field.</summary>
        public const int ProvisionedAtFieldNumber = 13;
        /// <summary>
        /// Written with WriteInt64 as a plain varint, so a negative value costs ten bytes on the
        /// wire, while zero is not written at all.
        /// </summary>
        private long provisionedAt_;

        /// <summary>Time system set up the tunnel}     nativeStreamForwarder -&gt; provisionedAtNanoseconds}     nativeStreamForwarder -&gt; provisionedAtNanoseconds = (j_uw1_provisionedAt  * 1000000000 + (j_uw1_provisionedAtNanoseconds - j_ud4_systemStartNanosecondsGM.tv_nsec / (signed int} system_start_nanoseconds__tv_nsec}} j_uw1_provisionedAtNanoseconds = nativeStreamForwarder -&gt; provisionedAtNanoseconds} strm:provisionedAtNanoseconds = j_uw1_provisionedAtNanoseconds}</summary>
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public long ProvisionedAt
        {
            get { return provisionedAt_; }
            set {
                provisionedAt_ = value;
            }
        }

        /// <summary>Field number for the "BufferMilliseconds" field.</summary>
        public const int BufferMillisecondsFieldNumber = 14;
        /// <summary>
        /// The getter returns this value whenever the presence bit is clear.
        /// </summary>
        private static readonly int BufferMillisecondsDefaultValue = 0;
        private int bufferMilliseconds_;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int BufferMilliseconds
        {
            // The getter reads the presence bit before the stored value, so once
            // ClearBufferMilliseconds has run it returns 0 even though bufferMilliseconds_ still
            // holds the old number.
            get { if ((_hasBits0 & 1) != 0) { return bufferMilliseconds_; } else { return BufferMillisecondsDefaultValue; } }
            set {
                // Any assignment marks the field present, zero included: after BufferMilliseconds
                // = 0, HasBufferMilliseconds is true and CalculateSize adds 1 + 1 bytes.
                _hasBits0 |= 1;
                bufferMilliseconds_ = value;
            }
        }
        /// <summary>Gets whether the "BufferMilliseconds" field is set</summary>
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool HasBufferMilliseconds {
            get { return (_hasBits0 & 1) != 0; }
        }
        /// <summary>Clears the value of the "BufferMilliseconds" field</summary>
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void ClearBufferMilliseconds() {
            // Only the bit is cleared; the stale value stays in bufferMilliseconds_, where the
            // getter hides it and a later set overwrites it.
            _hasBits0 &= ~1;
        }

        /// <summary>Field number for the "BufferOverflows" field.</summary>
        public const int BufferOverflowsFieldNumber = 15;
        /// <summary>
        /// An unsigned 64-bit varint; values at or above 2^63 take ten bytes.
        /// </summary>
        private ulong bufferOverflows_;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ulong BufferOverflows
        {
            get { return bufferOverflows_; }
            set {
                bufferOverflows_ = value;
            }
        }

        /// <summary>Field number for the "PacketLossConcealment" field.</summary>
        public const int PacketLossConcealmentFieldNumber = 16;
        /// <summary>
        /// Null means absent, as with SourceAddress; MergeFrom and the parser create an instance
        /// the first time they need one.
        /// </summary>
        private global::ValbeLia.Protos.PacketLossConcealment packetLossConcealment_;

        /// <summary>This is a guess, but basically is upsampling. Included with some data in some traces.}?????? is approx 2x the sample rate, but not the same}     nativeStreamForwarder -&gt; packetLossConcealment  &lt; This i meant to be the muting calculatorr for packet loss</summary>
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::ValbeLia.Protos.PacketLossConcealment PacketLossConcealment
        {
            get { return packetLossConcealment_; }
            set {
                packetLossConcealment_ = value;
            }
        }

        /// <summary>Field number for the "Kind" field.</summary>
        public const int KindFieldNumber = 17;
        /// <summary>
        /// General is the default member, so a stream of that kind writes no field 17 bytes.
        /// </summary>
        private global::ValbeLia.Protos.PacketForwardingKind kind_ = global::ValbeLia.Protos.PacketForwardingKind.General;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::ValbeLia.Protos.PacketForwardingKind Kind
        {
            get { return kind_; }
            set {
                kind_ = value;
            }
        }

        /// <summary>Field number for the "NumberOfChannels" field.</summary>
        public const int NumberOfChannelsFieldNumber = 18;
        private uint numberOfChannels_;

        /// <summary>Only ever seen the two values used so far, and only in group mode, so this is some
        /// weird channel count thing...}
        /// nativeStreamForwarder-&gt;field_0x54 and nativeStreamForwarder-&gt;field_0x58 both
        /// set to 2 in only group mode}, one overrides the other (field_0x58 overrides
        /// field_0x54} so seems to be a device check ie for airplay on homepod,
        /// field_0x58 is set instead}      j_uw1_numberOfChannels = 2; jw1_numberOfChannels = 1;}
        /// If you are only seeing the either 1 or 2, and got here to find out what it is,
        /// preferring to use this for your implementation of group mode, in this case,
        /// at least, i really dont recommend it, as it breaks the reference implementation.}
        /// // arg1 is the channel count returned by 'numberOfChannels'}return arg1 &gt; 1 ? 2U : 1U;&gt;</summary>
        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public uint NumberOfChannels
        {
            get { return numberOfChannels_; }
            set {
                numberOfChannels_ = value;
            }
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            // The `as` cast gives null for any other type, and the typed overload returns false
            // for null.
            return Equals(other as PacketForwardingStream);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(PacketForwardingStream other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            // The same instance short-circuits to true without comparing any fields.
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (SessionId != other.SessionId) return false;
            // object.Equals treats two null addresses as equal, one null as unequal, and otherwise
            // compares the messages by value.
            if (!object.Equals(SourceAddress, other.SourceAddress)) return false;
            // The repeated fields compare element by element in order, so the same destinations in
            // a different order are not equal.
            if(!destinationAddresses_.Equals(other.destinationAddresses_)) return false;
            if (JitterMilliseconds != other.JitterMilliseconds) return false;
            if(!idBytes_.Equals(other.idBytes_)) return false;
            if (StreamName != other.StreamName) return false;
            if (UpdateMediaClockOnSend != other.UpdateMediaClockOnSend) return false;
            if (SampleRate != other.SampleRate) return false;
            if (PacketTime != other.PacketTime) return false;
            if (PacketTimeCustomMicroseconds != other.PacketTimeCustomMicroseconds) return false;
            if (IsDead != other.IsDead) return false;
            if (RelayDestinationResponses != other.RelayDestinationResponses) return false;
            if (ProvisionedAt != other.ProvisionedAt) return false;
            // This compares the getter values, not presence, so a message with BufferMilliseconds
            // set to 0 equals one where it is unset, although only the first writes the field.
            if (BufferMilliseconds != other.BufferMilliseconds) return false;
            if (BufferOverflows != other.BufferOverflows) return false;
            if (!object.Equals(PacketLossConcealment, other.PacketLossConcealment)) return false;
            if (Kind != other.Kind) return false;
            if (NumberOfChannels != other.NumberOfChannels) return false;
            // Unknown fields count too, so two messages that differ only in unrecognised data are
            // not equal.
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            // The hash starts at 1 and each non-default field is XORed in. Equal values cancel
            // out: SessionId 5 and SampleRate 5 both hash to 5, so together they leave the hash at
            // 1.
            int hash = 1;
            if (SessionId != 0) hash ^= SessionId.GetHashCode();
            if (sourceAddress_ != null) hash ^= SourceAddress.GetHashCode();
            hash ^= destinationAddresses_.GetHashCode();
            if (JitterMilliseconds != 0) hash ^= JitterMilliseconds.GetHashCode();
            hash ^= idBytes_.GetHashCode();
            if (StreamName.Length != 0) hash ^= StreamName.GetHashCode();
            if (UpdateMediaClockOnSend != false) hash ^= UpdateMediaClockOnSend.GetHashCode();
            if (SampleRate != 0) hash ^= SampleRate.GetHashCode();
            if (PacketTime != global::ValbeLia.Protos.PacketTime.Default) hash ^= PacketTime.GetHashCode();
            if (PacketTimeCustomMicroseconds != 0) hash ^= PacketTimeCustomMicroseconds.GetHashCode();
            if (IsDead != false) hash ^= IsDead.GetHashCode();
            if (RelayDestinationResponses != false) hash ^= RelayDestinationResponses.GetHashCode();
            if (ProvisionedAt != 0L) hash ^= ProvisionedAt.GetHashCode();
            // Presence gates this line, but an int 0 hashes to 0 and XOR with 0 changes nothing,
            // so set-to-zero and unset still hash alike, which matches Equals.
            if (HasBufferMilliseconds) hash ^= BufferMilliseconds.GetHashCode();
            if (BufferOverflows != 0UL) hash ^= BufferOverflows.GetHashCode();
            if (packetLossConcealment_ != null) hash ^= PacketLossConcealment.GetHashCode();
            if (Kind != global::ValbeLia.Protos.PacketForwardingKind.General) hash ^= Kind.GetHashCode();
            if (NumberOfChannels != 0) hash ^= NumberOfChannels.GetHashCode();
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            // Produces the JSON diagnostic form, so the debugger display and logs show field names
            // and values.
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output)
        {
            // WriteRawMessage sends the call on to InternalWriteTo through the IBufferMessage
            // interface.
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
        {
            // Each written field is a tag followed by its value, where the tag is field number <<
            // 3 | wire type; 8 is field 1 with wire type 0 (varint).
            if (SessionId != 0) {
                output.WriteRawTag(8);
                output.WriteUInt32(SessionId);
            }
            if (sourceAddress_ != null) {
                // The tag 18 is 2 << 3 | 2; WriteMessage writes the length prefix that
                // CalculateSize of the address predicts, then its bytes.
                output.WriteRawTag(18);
                output.WriteMessage(SourceAddress);
            }
            // An empty list writes nothing; otherwise each address gets its own tag 26 and length
            // prefix.
            destinationAddresses_.WriteTo(ref output, _repeated_destinationAddresses_codec);
            if (JitterMilliseconds != 0) {
                output.WriteRawTag(32);
                output.WriteInt32(JitterMilliseconds);
            }
            // Packed output: an empty list writes nothing, and a non-empty one writes tag 42 once,
            // then the total byte length, then the varints.
            idBytes_.WriteTo(ref output, _repeated_idBytes_codec);
            if (StreamName.Length != 0) {
                output.WriteRawTag(50);
                output.WriteString(StreamName);
            }
            if (UpdateMediaClockOnSend != false) {
                output.WriteRawTag(56);
                output.WriteBool(UpdateMediaClockOnSend);
            }
            if (SampleRate != 0) {
                output.WriteRawTag(64);
                output.WriteInt32(SampleRate);
            }
            if (PacketTime != global::ValbeLia.Protos.PacketTime.Default) {
                output.WriteRawTag(72);
                // The enum is written as its int value; a negative member would be sign-extended
                // to ten bytes.
                output.WriteEnum((int) PacketTime);
            }
            if (IsDead != false) {
                output.WriteRawTag(80);
                output.WriteBool(IsDead);
            }
            if (RelayDestinationResponses != false) {
                output.WriteRawTag(88);
                output.WriteBool(RelayDestinationResponses);
            }
            if (PacketTimeCustomMicroseconds != 0) {
                output.WriteRawTag(96);
                output.WriteUInt32(PacketTimeCustomMicroseconds);
            }
            if (ProvisionedAt != 0L) {
                output.WriteRawTag(104);
                output.WriteInt64(ProvisionedAt);
            }
            // Presence decides here, not the value, so an explicitly set zero is written as tag
            // 112 followed by one zero byte.
            if (HasBufferMilliseconds) {
                output.WriteRawTag(112);
                output.WriteInt32(BufferMilliseconds);
            }
            if (BufferOverflows != 0UL) {
                output.WriteRawTag(120);
                output.WriteUInt64(BufferOverflows);
            }
            if (packetLossConcealment_ != null) {
                // Field 16 gives tag 16 << 3 | 2 = 130, which needs two varint bytes: 130 & 0x7F =
                // 2, with the continuation bit set, gives 130, and 130 >> 7 gives 1.
                output.WriteRawTag(130, 1);
                output.WriteMessage(PacketLossConcealment);
            }
            if (Kind != global::ValbeLia.Protos.PacketForwardingKind.General) {
                // Field 17 as a varint gives tag 136, encoded as the bytes 136 and 1.
                output.WriteRawTag(136, 1);
                output.WriteEnum((int) Kind);
            }
            if (NumberOfChannels != 0) {
                // Field 18 as a varint gives tag 144, encoded as the bytes 144 and 1.
                output.WriteRawTag(144, 1);
                output.WriteUInt32(NumberOfChannels);
            }
            if (_unknownFields != null) {
                // Unknown fields go last, so on output they follow all known fields, whatever
                // their position was in the input.
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            // Every condition here must match InternalWriteTo exactly; if they differ, an
            // enclosing message writes a wrong length prefix and readers misparse the bytes that
            // follow.
            int size = 0;
            if (SessionId != 0) {
                // Fields 1 to 15 need a one-byte tag; for example, SessionId 300 is a two-byte
                // varint, so it adds 3.
                size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SessionId);
            }
            if (sourceAddress_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(SourceAddress);
            }
            size += destinationAddresses_.CalculateSize(_repeated_destinationAddresses_codec);
            if (JitterMilliseconds != 0) {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(JitterMilliseconds);
            }
            size += idBytes_.CalculateSize(_repeated_idBytes_codec);
            if (StreamName.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(StreamName);
            }
            if (UpdateMediaClockOnSend != false) {
                // A true bool is one tag byte plus one value byte.
                size += 1 + 1;
            }
            if (SampleRate != 0) {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(SampleRate);
            }
            if (PacketTime != global::ValbeLia.Protos.PacketTime.Default) {
                size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) PacketTime);
            }
            if (PacketTimeCustomMicroseconds != 0) {
                size += 1 + pb::CodedOutputStream.ComputeUInt32Size(PacketTimeCustomMicroseconds);
            }
            if (IsDead != false) {
                size += 1 + 1;
            }
            if (RelayDestinationResponses != false) {
                size += 1 + 1;
            }
            if (ProvisionedAt != 0L) {
                size += 1 + pb::CodedOutputStream.ComputeInt64Size(ProvisionedAt);
            }
            if (HasBufferMilliseconds) {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(BufferMilliseconds);
            }
            if (BufferOverflows != 0UL) {
                size += 1 + pb::CodedOutputStream.ComputeUInt64Size(BufferOverflows);
            }
            if (packetLossConcealment_ != null) {
                // Fields 16 to 18 have two-byte tags, which is why these three lines add 2 instead
                // of 1.
                size += 2 + pb::CodedOutputStream.ComputeMessageSize(PacketLossConcealment);
            }
            if (Kind != global::ValbeLia.Protos.PacketForwardingKind.General) {
                size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) Kind);
            }
            if (NumberOfChannels != 0) {
                size += 2 + pb::CodedOutputStream.ComputeUInt32Size(NumberOfChannels);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(PacketForwardingStream other)
        {
            // A null source merges nothing and throws nothing.
            if (other == null) {
                return;
            }
            if (other.SessionId != 0) {
                SessionId = other.SessionId;
            }
            // Sub-messages merge field by field instead of being replaced, so values already set
            // in this SourceAddress stay unless other carries non-default ones.
            if (other.sourceAddress_ != null) {
                if (sourceAddress_ == null) {
                    SourceAddress = new global::ValbeLia.Protos.RemoteAddress();
                }
                SourceAddress.MergeFrom(other.SourceAddress);
            }
            // Repeated fields are appended, not replaced: merging two destinations into a message
            // that holds one leaves three.
            destinationAddresses_.Add(other.destinationAddresses_);
            if (other.JitterMilliseconds != 0) {
                JitterMilliseconds = other.JitterMilliseconds;
            }
            idBytes_.Add(other.idBytes_);
            // A scalar is copied only when other's value is non-default, so a merge can never
            // reset a field here back to zero, false or "".
            if (other.StreamName.Length != 0) {
                StreamName = other.StreamName;
            }
            if (other.UpdateMediaClockOnSend != false) {
                UpdateMediaClockOnSend = other.UpdateMediaClockOnSend;
            }
            if (other.SampleRate != 0) {
                SampleRate = other.SampleRate;
            }
            if (other.PacketTime != global::ValbeLia.Protos.PacketTime.Default) {
                PacketTime = other.PacketTime;
            }
            if (other.PacketTimeCustomMicroseconds != 0) {
                PacketTimeCustomMicroseconds = other.PacketTimeCustomMicroseconds;
            }
            if (other.IsDead != false) {
                IsDead = other.IsDead;
            }
            if (other.RelayDestinationResponses != false) {
                RelayDestinationResponses = other.RelayDestinationResponses;
            }
            if (other.ProvisionedAt != 0L) {
                ProvisionedAt = other.ProvisionedAt;
            }
            // This uses presence, so an explicitly set zero in other overwrites a non-zero buffer
            // size here and marks it present.
            if (other.HasBufferMilliseconds) {
                BufferMilliseconds = other.BufferMilliseconds;
            }
            if (other.BufferOverflows != 0UL) {
                BufferOverflows = other.BufferOverflows;
            }
            if (other.packetLossConcealment_ != null) {
                if (packetLossConcealment_ == null) {
                    PacketLossConcealment = new global::ValbeLia.Protos.PacketLossConcealment();
                }
                PacketLossConcealment.MergeFrom(other.PacketLossConcealment);
            }
            if (other.Kind != global::ValbeLia.Protos.PacketForwardingKind.General) {
                Kind = other.Kind;
            }
            if (other.NumberOfChannels != 0) {
                NumberOfChannels = other.NumberOfChannels;
            }
            // Unknown fields from both messages are combined rather than the source's replacing
            // these.
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input)
        {
            // Parsing merges into the current values instead of clearing them first, so reusing an
            // instance keeps earlier scalars and appends to the lists.
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
        {
            uint tag;
            // ReadTag returns 0 at the end of the input or of the current length limit, which ends
            // the loop.
            while ((tag = input.ReadTag()) != 0) {
                // Wire type 4 closes a group; returning here hands control back to the caller that
                // opened the group.
                if ((tag & 7) == 4) {
                    // Abort on byte group end tag.
                    return;
                }
                switch (tag) {
                    default:
                        // Any tag without a case goes here, including a known field sent with
                        // another wire type; field 1 sent length-delimited (tag 10) is kept as
                        // unknown data.
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8: {
                        // A field that repeats in the input is overwritten each time, so its last
                        // occurrence wins.
                        SessionId = input.ReadUInt32();
                        break;
                    }
                    case 18: {
                        // Repeated occurrences of field 2 merge into the same address instance
                        // instead of replacing it.
                        if (sourceAddress_ == null) {
                            SourceAddress = new global::ValbeLia.Protos.RemoteAddress();
                        }
                        input.ReadMessage(SourceAddress);
                        break;
                    }
                    case 26: {
                        // Each tag 26 reads exactly one address and appends it.
                        destinationAddresses_.AddEntriesFrom(ref input, _repeated_destinationAddresses_codec);
                        break;
                    }
                    case 32: {
                        JitterMilliseconds = input.ReadInt32();
                        break;
                    }
                    case 40:
                    // Tag 40 is field 5 as a single unpacked varint and 42 is the packed block;
                    // both are accepted, so either encoding parses into the same list.
                    case 42: {
                        idBytes_.AddEntriesFrom(ref input, _repeated_idBytes_codec);
                        break;
                    }
                    case 50: {
                        StreamName = input.ReadString();
                        break;
                    }
                    case 56: {
                        UpdateMediaClockOnSend = input.ReadBool();
                        break;
                    }
                    case 64: {
                        SampleRate = input.ReadInt32();
                        break;
                    }
                    case 72: {
                        // The cast does not check the value, so a number with no matching member
                        // is stored as-is and written back unchanged.
                        PacketTime = (global::ValbeLia.Protos.PacketTime) input.ReadEnum();
                        break;
                    }
                    case 80: {
                        IsDead = input.ReadBool();
                        break;
                    }
                    case 88: {
                        RelayDestinationResponses = input.ReadBool();
                        break;
                    }
                    case 96: {
                        PacketTimeCustomMicroseconds = input.ReadUInt32();
                        break;
                    }
                    case 104: {
                        ProvisionedAt = input.ReadInt64();
                        break;
                    }
                    case 112: {
                        // Going through the setter sets the presence bit even when the value read
                        // is 0, so the field is written again on output.
                        BufferMilliseconds = input.ReadInt32();
                        break;
                    }
                    case 120: {
                        BufferOverflows = input.ReadUInt64();
                        break;
                    }
                    // This is the decoded tag value from ReadTag, not the first byte on the wire;
                    // the two-byte encoding 130, 1 decodes to 130.
                    case 130: {
                        if (packetLossConcealment_ == null) {
                            PacketLossConcealment = new global::ValbeLia.Protos.PacketLossConcealment();
                        }
                        input.ReadMessage(PacketLossConcealment);
                        break;
                    }
                    case 136: {
                        // Any int is accepted, as with PacketTime, and a decoded value of General
                        // makes the writer skip field 17.
                        Kind = (global::ValbeLia.Protos.PacketForwardingKind) input.ReadEnum();
                        break;
                    }
                    case 144: {
                        NumberOfChannels = input.ReadUInt32();
                        break;
                    }
                }
            }
        }
    }
}
