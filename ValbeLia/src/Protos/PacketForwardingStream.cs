/*
 * Defines a protobuf message that holds the settings and state of one forwarding stream: a session
 * number, a source address and a list of destination addresses, audio timing, buffering counters,
 * a kind, and video codec, format and status values. Instances are built through the properties or
 * parsed by Parser. Parsing runs InternalMergeFrom, which reads tagged fields off the wire.
 * InternalWriteTo and CalculateSize walk the same fields in the same order to emit and size them,
 * so the two must stay in step. Most scalar fields count as absent when they hold their default,
 * while BufferMilliseconds tracks explicit presence in _hasBits0. Tags the switch does not match
 * are kept in _unknownFields and written back out.
 */
#pragma warning disable 1591, 0612, 3021, 8981
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

namespace ValbeLia.Protos {
	[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
	public sealed class PacketForwardingStream : pb::IMessage<PacketForwardingStream>, pb::IBufferMessage {
		/// <summary>
		/// The factory supplies an empty instance, which Parser then fills by merging the input
		/// into it.
		/// </summary>
		private static readonly pb::MessageParser<PacketForwardingStream> _parser = new pb::MessageParser<PacketForwardingStream>(() => new PacketForwardingStream());
		/// <summary>
		/// Stays null until the first unmatched tag is read. Null means there are no unknown
		/// fields, and Equals, GetHashCode, CalculateSize and InternalWriteTo each handle it.
		/// </summary>
		private pb::UnknownFieldSet _unknownFields;
		/// <summary>
		/// Bit value 1 records whether BufferMilliseconds was set. No other bit is read or written
		/// in this type.
		/// </summary>
		private int _hasBits0;

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public static pb::MessageParser<PacketForwardingStream> Parser { get { return _parser; } }

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public static pbr::MessageDescriptor Descriptor {
			// Takes the first message type of the file's reflection descriptor, so that index must
			// match this message's position in the schema.
			get { return global::ValbeLia.Protos.PacketForwardingReflection.Descriptor.MessageTypes[0]; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		pbr::MessageDescriptor pb::IMessage.Descriptor {
			get { return Descriptor; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public PacketForwardingStream() {
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public PacketForwardingStream(PacketForwardingStream other) : this() {
			// Presence bits are copied first so the clone reports HasBufferMilliseconds exactly as
			// the source does.
			_hasBits0 = other._hasBits0;
			sessionId_ = other.sessionId_;
			// Nested messages and repeated fields get their own copies, so changing the clone's
			// sub-messages or lists leaves the source untouched. Strings are immutable and are
			// shared.
			sourceAddress_ = other.sourceAddress_ != null ? other.sourceAddress_.Clone() : null;
			destinationAddresses_ = other.destinationAddresses_.Clone();
			jitterMilliseconds_ = other.jitterMilliseconds_;
			idBytes_ = other.idBytes_.Clone();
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
			receiveVideoCodec_ = other.receiveVideoCodec_;
			sendVideoCodec_ = other.sendVideoCodec_;
			receiveVideoFormat_ = other.receiveVideoFormat_ != null ? other.receiveVideoFormat_.Clone() : null;
			sendVideoFormat_ = other.sendVideoFormat_ != null ? other.sendVideoFormat_.Clone() : null;
			videoStatus_ = other.videoStatus_ != null ? other.videoStatus_.Clone() : null;
			// UnknownFieldSet.Clone passes null through, so a source with no unknown fields yields
			// a clone with none.
			_unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public PacketForwardingStream Clone() {
			return new PacketForwardingStream(this);
		}

		public const int SessionIdFieldNumber = 1;
		private uint sessionId_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public uint SessionId {
			get { return sessionId_; }
			set { sessionId_ = value; }
		}

		public const int SourceAddressFieldNumber = 2;
		private global::ValbeLia.Protos.RemoteAddress sourceAddress_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::ValbeLia.Protos.RemoteAddress SourceAddress {
			get { return sourceAddress_; }
			set { sourceAddress_ = value; }
		}

		public const int DestinationAddressesFieldNumber = 3;
		/// <summary>
		/// Tag 26 is field 3 shifted left by three, combined with wire type 2 (length-delimited).
		/// Each address is written as its own tagged, length-prefixed entry.
		/// </summary>
		private static readonly pb::FieldCodec<global::ValbeLia.Protos.RemoteAddress> _repeated_destinationAddresses_codec
			= pb::FieldCodec.ForMessage(26, global::ValbeLia.Protos.RemoteAddress.Parser);
		/// <summary>
		/// Readonly, so the list object is never replaced. Callers change the contents through
		/// DestinationAddresses, and RepeatedField refuses null elements.
		/// </summary>
		private readonly pbc::RepeatedField<global::ValbeLia.Protos.RemoteAddress> destinationAddresses_ = new pbc::RepeatedField<global::ValbeLia.Protos.RemoteAddress>();
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public pbc::RepeatedField<global::ValbeLia.Protos.RemoteAddress> DestinationAddresses {
			get { return destinationAddresses_; }
		}

		public const int JitterMillisecondsFieldNumber = 4;
		private int jitterMilliseconds_;
		/// <summary>
		/// Although callers are warned off this property, the value is still compared, hashed,
		/// merged and serialized like any other field.
		/// </summary>
		[global::System.Obsolete]
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public int JitterMilliseconds {
			get { return jitterMilliseconds_; }
			set { jitterMilliseconds_ = value; }
		}

		public const int IdBytesFieldNumber = 5;
		/// <summary>
		/// Tag 42 is (5 &lt;&lt; 3) | 2, so the values are written packed into a single
		/// length-delimited block. The parser also accepts the unpacked form under tag 40.
		/// </summary>
		private static readonly pb::FieldCodec<uint> _repeated_idBytes_codec
			= pb::FieldCodec.ForUInt32(42);
		private readonly pbc::RepeatedField<uint> idBytes_ = new pbc::RepeatedField<uint>();
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public pbc::RepeatedField<uint> IdBytes {
			get { return idBytes_; }
		}

		public const int StreamNameFieldNumber = 6;
		/// <summary>
		/// Starts as an empty string, so StreamName is never null. The empty string is the default
		/// and is not written.
		/// </summary>
		private string streamName_ = "";
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public string StreamName {
			get { return streamName_; }
			// CheckNotNull throws ArgumentNullException on null, which keeps the never-null
			// invariant that the Length checks below rely on.
			set { streamName_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); }
		}

		public const int UpdateMediaClockOnSendFieldNumber = 7;
		private bool updateMediaClockOnSend_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool UpdateMediaClockOnSend {
			get { return updateMediaClockOnSend_; }
			set { updateMediaClockOnSend_ = value; }
		}

		public const int SampleRateFieldNumber = 8;
		private int sampleRate_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public int SampleRate {
			get { return sampleRate_; }
			set { sampleRate_ = value; }
		}

		public const int PacketTimeFieldNumber = 9;
		private global::ValbeLia.Protos.PacketTime packetTime_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::ValbeLia.Protos.PacketTime PacketTime {
			get { return packetTime_; }
			set { packetTime_ = value; }
		}

		/// <summary>
		/// Field 12 sits here in declaration order, but the serializer writes it after fields 10
		/// and 11 because output goes by field number.
		/// </summary>
		public const int PacketTimeCustomMicrosecondsFieldNumber = 12;
		private uint packetTimeCustomMicroseconds_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public uint PacketTimeCustomMicroseconds {
			get { return packetTimeCustomMicroseconds_; }
			set { packetTimeCustomMicroseconds_ = value; }
		}

		public const int IsDeadFieldNumber = 10;
		private bool isDead_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool IsDead {
			get { return isDead_; }
			set { isDead_ = value; }
		}

		public const int RelayDestinationResponsesFieldNumber = 11;
		private bool relayDestinationResponses_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool RelayDestinationResponses {
			get { return relayDestinationResponses_; }
			set { relayDestinationResponses_ = value; }
		}

		public const int ProvisionedAtFieldNumber = 13;
		private long provisionedAt_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public long ProvisionedAt {
			get { return provisionedAt_; }
			set { provisionedAt_ = value; }
		}

		public const int BufferMillisecondsFieldNumber = 14;
		/// <summary>
		/// Returned by the getter whenever the presence bit is clear.
		/// </summary>
		private readonly static int BufferMillisecondsDefaultValue = 0;
		private int bufferMilliseconds_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public int BufferMilliseconds {
			// Reads go through the presence bit. For example, after BufferMilliseconds = 40 and
			// then ClearBufferMilliseconds(), the field still holds 40 but the getter returns 0.
			get { if ((_hasBits0 & 1) != 0) { return bufferMilliseconds_; } else { return BufferMillisecondsDefaultValue; } }
			set {
				// Any assignment marks presence, even 0. An explicit 0 is therefore written as tag
				// 112 followed by a zero varint, while the other int fields drop 0.
				_hasBits0 |= 1;
				bufferMilliseconds_ = value;
			}
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool HasBufferMilliseconds {
			get { return (_hasBits0 & 1) != 0; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void ClearBufferMilliseconds() {
			// Only the bit is cleared. The old value stays in bufferMilliseconds_, but nothing can
			// reach it, because the getter checks the bit and the setter overwrites the value.
			_hasBits0 &= ~1;
		}

		public const int BufferOverflowsFieldNumber = 15;
		private ulong bufferOverflows_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public ulong BufferOverflows {
			get { return bufferOverflows_; }
			set { bufferOverflows_ = value; }
		}

		public const int PacketLossConcealmentFieldNumber = 16;
		private global::ValbeLia.Protos.PacketLossConcealment packetLossConcealment_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::ValbeLia.Protos.PacketLossConcealment PacketLossConcealment {
			get { return packetLossConcealment_; }
			set { packetLossConcealment_ = value; }
		}

		public const int KindFieldNumber = 17;
		private global::ValbeLia.Protos.PacketForwardingKind kind_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::ValbeLia.Protos.PacketForwardingKind Kind {
			get { return kind_; }
			set { kind_ = value; }
		}

		public const int NumberOfChannelsFieldNumber = 18;
		private uint numberOfChannels_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public uint NumberOfChannels {
			get { return numberOfChannels_; }
			set { numberOfChannels_ = value; }
		}

		public const int ReceiveVideoCodecFieldNumber = 19;
		private global::ValbeLia.Protos.VideoCodec receiveVideoCodec_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::ValbeLia.Protos.VideoCodec ReceiveVideoCodec {
			get { return receiveVideoCodec_; }
			set { receiveVideoCodec_ = value; }
		}

		public const int SendVideoCodecFieldNumber = 20;
		private global::ValbeLia.Protos.VideoCodec sendVideoCodec_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::ValbeLia.Protos.VideoCodec SendVideoCodec {
			get { return sendVideoCodec_; }
			set { sendVideoCodec_ = value; }
		}

		public const int ReceiveVideoFormatFieldNumber = 21;
		private global::ValbeLia.Protos.VideoFormat receiveVideoFormat_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::ValbeLia.Protos.VideoFormat ReceiveVideoFormat {
			get { return receiveVideoFormat_; }
			set { receiveVideoFormat_ = value; }
		}

		public const int SendVideoFormatFieldNumber = 22;
		private global::ValbeLia.Protos.VideoFormat sendVideoFormat_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::ValbeLia.Protos.VideoFormat SendVideoFormat {
			get { return sendVideoFormat_; }
			set { sendVideoFormat_ = value; }
		}

		public const int VideoStatusFieldNumber = 23;
		private global::ValbeLia.Protos.VideoStreamLiveStatus videoStatus_;
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::ValbeLia.Protos.VideoStreamLiveStatus VideoStatus {
			get { return videoStatus_; }
			set { videoStatus_ = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override bool Equals(object other) {
			// The 'as' cast yields null for any other type, and the typed overload treats null as
			// unequal.
			return Equals(other as PacketForwardingStream);
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool Equals(PacketForwardingStream other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			if (SessionId != other.SessionId) return false;
			// object.Equals treats two nulls as equal and null against any instance as unequal. An
			// unset nested message therefore differs from an empty one.
			if (!object.Equals(SourceAddress, other.SourceAddress)) return false;
			// RepeatedField equality compares the counts and then the elements in order.
			if (!destinationAddresses_.Equals(other.destinationAddresses_)) return false;
			if (JitterMilliseconds != other.JitterMilliseconds) return false;
			if (!idBytes_.Equals(other.idBytes_)) return false;
			if (StreamName != other.StreamName) return false;
			if (UpdateMediaClockOnSend != other.UpdateMediaClockOnSend) return false;
			if (SampleRate != other.SampleRate) return false;
			if (PacketTime != other.PacketTime) return false;
			if (PacketTimeCustomMicroseconds != other.PacketTimeCustomMicroseconds) return false;
			if (IsDead != other.IsDead) return false;
			if (RelayDestinationResponses != other.RelayDestinationResponses) return false;
			if (ProvisionedAt != other.ProvisionedAt) return false;
			// Compares through the getter, so a cleared BufferMilliseconds and one explicitly set
			// to 0 both read 0 and count as equal.
			if (BufferMilliseconds != other.BufferMilliseconds) return false;
			if (BufferOverflows != other.BufferOverflows) return false;
			if (!object.Equals(PacketLossConcealment, other.PacketLossConcealment)) return false;
			if (Kind != other.Kind) return false;
			if (NumberOfChannels != other.NumberOfChannels) return false;
			if (ReceiveVideoCodec != other.ReceiveVideoCodec) return false;
			if (SendVideoCodec != other.SendVideoCodec) return false;
			if (!object.Equals(ReceiveVideoFormat, other.ReceiveVideoFormat)) return false;
			if (!object.Equals(SendVideoFormat, other.SendVideoFormat)) return false;
			if (!object.Equals(VideoStatus, other.VideoStatus)) return false;
			// The static Equals copes with either side being null, so a message with no unknown
			// fields equals another that has none.
			return Equals(_unknownFields, other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override int GetHashCode() {
			// Starts at 1 and XORs in the hash of each field that holds a non-default value.
			// Defaults are skipped, so equal messages hash alike whether a default was assigned or
			// never touched.
			int hash = 1;
			if (SessionId != 0) hash ^= SessionId.GetHashCode();
			if (sourceAddress_ != null) hash ^= SourceAddress.GetHashCode();
			hash ^= destinationAddresses_.GetHashCode();
			if (JitterMilliseconds != 0) hash ^= JitterMilliseconds.GetHashCode();
			hash ^= idBytes_.GetHashCode();
			if (StreamName.Length != 0) hash ^= StreamName.GetHashCode();
			if (UpdateMediaClockOnSend != false) hash ^= UpdateMediaClockOnSend.GetHashCode();
			if (SampleRate != 0) hash ^= SampleRate.GetHashCode();
			if (PacketTime != default) hash ^= PacketTime.GetHashCode();
			if (PacketTimeCustomMicroseconds != 0) hash ^= PacketTimeCustomMicroseconds.GetHashCode();
			if (IsDead != false) hash ^= IsDead.GetHashCode();
			if (RelayDestinationResponses != false) hash ^= RelayDestinationResponses.GetHashCode();
			if (ProvisionedAt != 0L) hash ^= ProvisionedAt.GetHashCode();
			// An explicit 0 adds the hash of 0, which is 0, so the XOR leaves the hash unchanged.
			// This agrees with Equals treating cleared and 0 as the same.
			if (HasBufferMilliseconds) hash ^= BufferMilliseconds.GetHashCode();
			if (BufferOverflows != 0UL) hash ^= BufferOverflows.GetHashCode();
			if (packetLossConcealment_ != null) hash ^= PacketLossConcealment.GetHashCode();
			if (Kind != default) hash ^= Kind.GetHashCode();
			if (NumberOfChannels != 0) hash ^= NumberOfChannels.GetHashCode();
			if (ReceiveVideoCodec != default) hash ^= ReceiveVideoCodec.GetHashCode();
			if (SendVideoCodec != default) hash ^= SendVideoCodec.GetHashCode();
			if (receiveVideoFormat_ != null) hash ^= ReceiveVideoFormat.GetHashCode();
			if (sendVideoFormat_ != null) hash ^= SendVideoFormat.GetHashCode();
			if (videoStatus_ != null) hash ^= VideoStatus.GetHashCode();
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override string ToString() {
			// Renders the message as diagnostic JSON. The DebuggerDisplay attribute on the class
			// shows this same text.
			return pb::JsonFormatter.ToDiagnosticString(this);
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void WriteTo(pb::CodedOutputStream output) {
			// WriteRawMessage goes through the IBufferMessage path, which ends up in
			// InternalWriteTo below.
			output.WriteRawMessage(this);
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
			// Tag 8 is (1 << 3) | 0, a varint field. Each scalar is written only when it differs
			// from its default, so an all-default message writes nothing beyond its unknown
			// fields.
			if (SessionId != 0) {
				output.WriteRawTag(8);
				output.WriteUInt32(SessionId);
			}
			if (sourceAddress_ != null) {
				output.WriteRawTag(18);
				// WriteMessage writes the nested message's length as a varint and then its bytes.
				output.WriteMessage(SourceAddress);
			}
			// The codec writes one tag-26 entry per element. An empty list writes nothing.
			destinationAddresses_.WriteTo(ref output, _repeated_destinationAddresses_codec);
			if (JitterMilliseconds != 0) {
				output.WriteRawTag(32);
				output.WriteInt32(JitterMilliseconds);
			}
			// Writes one tag 42, the total byte length, and then the values as varints. An empty
			// list writes nothing at all.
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
			// The enum value 0 is the default and is omitted. Non-zero values are written as their
			// underlying int.
			if (PacketTime != default) {
				output.WriteRawTag(72);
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
			// Field 12 is written after fields 10 and 11, which keeps the output in ascending
			// field-number order.
			if (PacketTimeCustomMicroseconds != 0) {
				output.WriteRawTag(96);
				output.WriteUInt32(PacketTimeCustomMicroseconds);
			}
			if (ProvisionedAt != 0L) {
				output.WriteRawTag(104);
				output.WriteInt64(ProvisionedAt);
			}
			// Guarded by presence rather than by value, unlike the neighbouring fields.
			if (HasBufferMilliseconds) {
				output.WriteRawTag(112);
				output.WriteInt32(BufferMilliseconds);
			}
			if (BufferOverflows != 0UL) {
				output.WriteRawTag(120);
				output.WriteUInt64(BufferOverflows);
			}
			if (packetLossConcealment_ != null) {
				// Field 16 with wire type 2 gives (16 << 3) | 2 = 130. As a varint, 130 takes two
				// bytes, 0x82 and 0x01, passed here as 130 and 1. Fields 16 to 23 all use two-byte
				// tags like this.
				output.WriteRawTag(130, 1);
				output.WriteMessage(PacketLossConcealment);
			}
			if (Kind != default) {
				output.WriteRawTag(136, 1);
				output.WriteEnum((int) Kind);
			}
			if (NumberOfChannels != 0) {
				output.WriteRawTag(144, 1);
				output.WriteUInt32(NumberOfChannels);
			}
			if (ReceiveVideoCodec != default) {
				output.WriteRawTag(152, 1);
				output.WriteEnum((int) ReceiveVideoCodec);
			}
			if (SendVideoCodec != default) {
				output.WriteRawTag(160, 1);
				output.WriteEnum((int) SendVideoCodec);
			}
			if (receiveVideoFormat_ != null) {
				output.WriteRawTag(170, 1);
				output.WriteMessage(ReceiveVideoFormat);
			}
			if (sendVideoFormat_ != null) {
				output.WriteRawTag(178, 1);
				output.WriteMessage(SendVideoFormat);
			}
			if (videoStatus_ != null) {
				output.WriteRawTag(186, 1);
				output.WriteMessage(VideoStatus);
			}
			// Unknown fields go last, after every known field.
			if (_unknownFields != null) {
				_unknownFields.WriteTo(ref output);
			}
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public int CalculateSize() {
			// Must count exactly the bytes InternalWriteTo emits, because callers use it to size
			// buffers and length prefixes. Each branch mirrors the matching guard in
			// InternalWriteTo.
			int size = 0;
			if (SessionId != 0) {
				// One tag byte plus the varint length of the value. For example, SessionId 300
				// needs two varint bytes, giving 3 in total.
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
				// One tag byte plus one byte, since a true bool always encodes as a single varint
				// byte.
				size += 1 + 1;
			}
			if (SampleRate != 0) {
				size += 1 + pb::CodedOutputStream.ComputeInt32Size(SampleRate);
			}
			if (PacketTime != default) {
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
				// 2 accounts for the two-byte tag of fields 16 and up. ComputeMessageSize already
				// includes the nested length prefix.
				size += 2 + pb::CodedOutputStream.ComputeMessageSize(PacketLossConcealment);
			}
			if (Kind != default) {
				size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) Kind);
			}
			if (NumberOfChannels != 0) {
				size += 2 + pb::CodedOutputStream.ComputeUInt32Size(NumberOfChannels);
			}
			if (ReceiveVideoCodec != default) {
				size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) ReceiveVideoCodec);
			}
			if (SendVideoCodec != default) {
				size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) SendVideoCodec);
			}
			if (receiveVideoFormat_ != null) {
				size += 2 + pb::CodedOutputStream.ComputeMessageSize(ReceiveVideoFormat);
			}
			if (sendVideoFormat_ != null) {
				size += 2 + pb::CodedOutputStream.ComputeMessageSize(SendVideoFormat);
			}
			if (videoStatus_ != null) {
				size += 2 + pb::CodedOutputStream.ComputeMessageSize(VideoStatus);
			}
			if (_unknownFields != null) {
				size += _unknownFields.CalculateSize();
			}
			return size;
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void MergeFrom(PacketForwardingStream other) {
			// Merging null changes nothing.
			if (other == null) {
				return;
			}
			// Only non-default values overwrite, so a default in other can never reset this
			// message. For example, with other.IsDead false, this.IsDead stays true if it was
			// true.
			if (other.SessionId != 0) {
				SessionId = other.SessionId;
			}
			if (other.sourceAddress_ != null) {
				// Nested messages are merged field by field into an existing instance, which is
				// created on demand, rather than being replaced wholesale.
				if (sourceAddress_ == null) {
					SourceAddress = new global::ValbeLia.Protos.RemoteAddress();
				}
				SourceAddress.MergeFrom(other.SourceAddress);
			}
			// Repeated fields are appended, not replaced. Merging 3 destinations into a message
			// that holds 2 leaves 5.
			destinationAddresses_.Add(other.destinationAddresses_);
			if (other.JitterMilliseconds != 0) {
				JitterMilliseconds = other.JitterMilliseconds;
			}
			idBytes_.Add(other.idBytes_);
			if (other.StreamName.Length != 0) {
				StreamName = other.StreamName;
			}
			if (other.UpdateMediaClockOnSend != false) {
				UpdateMediaClockOnSend = other.UpdateMediaClockOnSend;
			}
			if (other.SampleRate != 0) {
				SampleRate = other.SampleRate;
			}
			if (other.PacketTime != default) {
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
			// Merged by presence, so an explicit 0 in other does overwrite this value.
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
			if (other.Kind != default) {
				Kind = other.Kind;
			}
			if (other.NumberOfChannels != 0) {
				NumberOfChannels = other.NumberOfChannels;
			}
			if (other.ReceiveVideoCodec != default) {
				ReceiveVideoCodec = other.ReceiveVideoCodec;
			}
			if (other.SendVideoCodec != default) {
				SendVideoCodec = other.SendVideoCodec;
			}
			if (other.receiveVideoFormat_ != null) {
				if (receiveVideoFormat_ == null) {
					ReceiveVideoFormat = new global::ValbeLia.Protos.VideoFormat();
				}
				ReceiveVideoFormat.MergeFrom(other.ReceiveVideoFormat);
			}
			if (other.sendVideoFormat_ != null) {
				if (sendVideoFormat_ == null) {
					SendVideoFormat = new global::ValbeLia.Protos.VideoFormat();
				}
				SendVideoFormat.MergeFrom(other.SendVideoFormat);
			}
			if (other.videoStatus_ != null) {
				if (videoStatus_ == null) {
					VideoStatus = new global::ValbeLia.Protos.VideoStreamLiveStatus();
				}
				VideoStatus.MergeFrom(other.VideoStatus);
			}
			// Unknown fields from other are added to this message's set, which is allocated if it
			// was null.
			_unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void MergeFrom(pb::CodedInputStream input) {
			// ReadRawMessage goes through IBufferMessage into InternalMergeFrom. Input is merged
			// into the current state, not written over a fresh instance.
			input.ReadRawMessage(this);
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
			uint tag;
			// ReadTag returns 0 at the end of the input, which ends the loop.
			while ((tag = input.ReadTag()) != 0) {
				// Wire type 4 marks the end of a group. Returning here stops parsing when this
				// message is embedded as a group, and leaves the outer reader to check the closing
				// tag.
				if ((tag & 7) == 4) {
					return;
				}
				switch (tag) {
					default:
						// Any tag not listed is preserved. This includes a known field number sent
						// with an unexpected wire type: for example, field 1 as length-delimited
						// (tag 10) lands in _unknownFields.
						_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
						break;
					case 8: {
						// When the same scalar tag appears more than once, the last value read
						// wins.
						SessionId = input.ReadUInt32();
						break;
					}
					case 18: {
						// Repeated occurrences of a nested message merge into the same instance
						// instead of replacing it.
						if (sourceAddress_ == null) {
							SourceAddress = new global::ValbeLia.Protos.RemoteAddress();
						}
						input.ReadMessage(SourceAddress);
						break;
					}
					case 26: {
						destinationAddresses_.AddEntriesFrom(ref input, _repeated_destinationAddresses_codec);
						break;
					}
					case 32: {
						JitterMilliseconds = input.ReadInt32();
						break;
					}
					// Accepts both the packed form (42) and the unpacked form (40). AddEntriesFrom
					// reads either kind and appends to the list.
					case 42:
					case 40: {
						idBytes_.AddEntriesFrom(ref input, _repeated_idBytes_codec);
						break;
					}
					case 50: {
						// Goes through the setter, which rejects null. ReadString decodes the
						// bytes as UTF-8.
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
						// Numbers that the enum does not define are kept by the cast, so they
						// survive a round trip.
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
						// Going through the setter sets the presence bit, so a 0 read from the
						// wire still counts as present.
						BufferMilliseconds = input.ReadInt32();
						break;
					}
					case 120: {
						BufferOverflows = input.ReadUInt64();
						break;
					}
					// 130 here is the whole decoded two-byte tag for field 16. ReadTag returns the
					// full varint, so multi-byte tags compare as single numbers.
					case 130: {
						if (packetLossConcealment_ == null) {
							PacketLossConcealment = new global::ValbeLia.Protos.PacketLossConcealment();
						}
						input.ReadMessage(PacketLossConcealment);
						break;
					}
					case 136: {
						Kind = (global::ValbeLia.Protos.PacketForwardingKind) input.ReadEnum();
						break;
					}
					case 144: {
						NumberOfChannels = input.ReadUInt32();
						break;
					}
					case 152: {
						ReceiveVideoCodec = (global::ValbeLia.Protos.VideoCodec) input.ReadEnum();
						break;
					}
					case 160: {
						SendVideoCodec = (global::ValbeLia.Protos.VideoCodec) input.ReadEnum();
						break;
					}
					case 170: {
						if (receiveVideoFormat_ == null) {
							ReceiveVideoFormat = new global::ValbeLia.Protos.VideoFormat();
						}
						input.ReadMessage(ReceiveVideoFormat);
						break;
					}
					case 178: {
						if (sendVideoFormat_ == null) {
							SendVideoFormat = new global::ValbeLia.Protos.VideoFormat();
						}
						input.ReadMessage(SendVideoFormat);
						break;
					}
					case 186: {
						if (videoStatus_ == null) {
							VideoStatus = new global::ValbeLia.Protos.VideoStreamLiveStatus();
						}
						input.ReadMessage(VideoStatus);
						break;
					}
				}
			}
		}
	}
}
