using Google.Protobuf;
using Google.Protobuf.Reflection;
using System.CodeDom.Compiler;
using System.Diagnostics;

namespace ValbeLia.Protos
{
	[DebuggerDisplay("{ToString(),nq}")]
	public sealed class RemoteConnectionPeer : IMessage<RemoteConnectionPeer>, IMessage, IEquatable<RemoteConnectionPeer>, IDeepCloneable<RemoteConnectionPeer>, IBufferMessage
	{
		private static readonly MessageParser<RemoteConnectionPeer> _parser = new MessageParser<RemoteConnectionPeer>(() => new RemoteConnectionPeer());

		private UnknownFieldSet _unknownFields;

		public const int IpAddressFieldNumber = 1;
		public const int PortFieldNumber = 2;
		public const int ConnectedSinceUnixMsFieldNumber = 3;
		public const int LastPacketReceivedUnixMsFieldNumber = 4;
		public const int LastPacketSentUnixMsFieldNumber = 5;
		public const int PacketsReceivedFieldNumber = 6;
		public const int BytesReceivedFieldNumber = 7;
		public const int PacketsSentFieldNumber = 8;
		public const int BytesSentFieldNumber = 9;
		public const int SecurityFieldNumber = 10;
		public const int SrtStatisticsFieldNumber = 11;

		private string ipAddress_ = "";
		private int port_;
		private long connectedSinceUnixMs_;
		private long lastPacketReceivedUnixMs_;
		private long lastPacketSentUnixMs_;
		private ulong packetsReceived_;
		private ulong bytesReceived_;
		private ulong packetsSent_;
		private ulong bytesSent_;
		private string security_ = "";
		private SrtStatistics srtStatistics_;

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public static MessageParser<RemoteConnectionPeer> Parser
		{
			get { return _parser; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public static MessageDescriptor Descriptor
		{
			get { return SharedReflection.Descriptor.MessageTypes[8]; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		MessageDescriptor IMessage.Descriptor
		{
			get { return Descriptor; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public RemoteConnectionPeer()
		{
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public RemoteConnectionPeer(RemoteConnectionPeer other) : this()
		{
			ipAddress_ = other.ipAddress_;
			port_ = other.port_;
			connectedSinceUnixMs_ = other.connectedSinceUnixMs_;
			lastPacketReceivedUnixMs_ = other.lastPacketReceivedUnixMs_;
			lastPacketSentUnixMs_ = other.lastPacketSentUnixMs_;
			packetsReceived_ = other.packetsReceived_;
			bytesReceived_ = other.bytesReceived_;
			packetsSent_ = other.packetsSent_;
			bytesSent_ = other.bytesSent_;
			security_ = other.security_;
			srtStatistics_ = other.srtStatistics_ != null ? other.srtStatistics_.Clone() : null;
			_unknownFields = UnknownFieldSet.Clone(other._unknownFields);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public RemoteConnectionPeer Clone()
		{
			return new RemoteConnectionPeer(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public string IpAddress
		{
			get { return ipAddress_; }
			set { ipAddress_ = ProtoPreconditions.CheckNotNull(value, "value"); }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public int Port
		{
			get { return port_; }
			set { port_ = value; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public long ConnectedSinceUnixMs
		{
			get { return connectedSinceUnixMs_; }
			set { connectedSinceUnixMs_ = value; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public long LastPacketReceivedUnixMs
		{
			get { return lastPacketReceivedUnixMs_; }
			set { lastPacketReceivedUnixMs_ = value; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public long LastPacketSentUnixMs
		{
			get { return lastPacketSentUnixMs_; }
			set { lastPacketSentUnixMs_ = value; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public ulong PacketsReceived
		{
			get { return packetsReceived_; }
			set { packetsReceived_ = value; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public ulong BytesReceived
		{
			get { return bytesReceived_; }
			set { bytesReceived_ = value; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public ulong PacketsSent
		{
			get { return packetsSent_; }
			set { packetsSent_ = value; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public ulong BytesSent
		{
			get { return bytesSent_; }
			set { bytesSent_ = value; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public string Security
		{
			get { return security_; }
			set { security_ = ProtoPreconditions.CheckNotNull(value, "value"); }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public SrtStatistics SrtStatistics
		{
			get { return srtStatistics_; }
			set { srtStatistics_ = value; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public override bool Equals(object other)
		{
			return Equals(other as RemoteConnectionPeer);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public bool Equals(RemoteConnectionPeer other)
		{
			if (other is null)
				return false;
			if (ReferenceEquals(other, this))
				return true;
			if (IpAddress != other.IpAddress)
				return false;
			if (Port != other.Port)
				return false;
			if (ConnectedSinceUnixMs != other.ConnectedSinceUnixMs)
				return false;
			if (LastPacketReceivedUnixMs != other.LastPacketReceivedUnixMs)
				return false;
			if (LastPacketSentUnixMs != other.LastPacketSentUnixMs)
				return false;
			if (PacketsReceived != other.PacketsReceived)
				return false;
			if (BytesReceived != other.BytesReceived)
				return false;
			if (PacketsSent != other.PacketsSent)
				return false;
			if (BytesSent != other.BytesSent)
				return false;
			if (Security != other.Security)
				return false;
			if (!object.Equals(SrtStatistics, other.SrtStatistics))
				return false;
			return object.Equals(_unknownFields, other._unknownFields);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public override int GetHashCode()
		{
			int hash = 1;
			if (IpAddress.Length != 0)
				hash ^= IpAddress.GetHashCode();
			if (Port != 0)
				hash ^= Port.GetHashCode();
			if (ConnectedSinceUnixMs != 0L)
				hash ^= ConnectedSinceUnixMs.GetHashCode();
			if (LastPacketReceivedUnixMs != 0L)
				hash ^= LastPacketReceivedUnixMs.GetHashCode();
			if (LastPacketSentUnixMs != 0L)
				hash ^= LastPacketSentUnixMs.GetHashCode();
			if (PacketsReceived != 0UL)
				hash ^= PacketsReceived.GetHashCode();
			if (BytesReceived != 0UL)
				hash ^= BytesReceived.GetHashCode();
			if (PacketsSent != 0UL)
				hash ^= PacketsSent.GetHashCode();
			if (BytesSent != 0UL)
				hash ^= BytesSent.GetHashCode();
			if (Security.Length != 0)
				hash ^= Security.GetHashCode();
			if (srtStatistics_ != null)
				hash ^= SrtStatistics.GetHashCode();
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
			if (IpAddress.Length != 0)
			{
				output.WriteRawTag(10);
				output.WriteString(IpAddress);
			}
			if (Port != 0)
			{
				output.WriteRawTag(16);
				output.WriteInt32(Port);
			}
			if (ConnectedSinceUnixMs != 0L)
			{
				output.WriteRawTag(24);
				output.WriteInt64(ConnectedSinceUnixMs);
			}
			if (LastPacketReceivedUnixMs != 0L)
			{
				output.WriteRawTag(32);
				output.WriteInt64(LastPacketReceivedUnixMs);
			}
			if (LastPacketSentUnixMs != 0L)
			{
				output.WriteRawTag(40);
				output.WriteInt64(LastPacketSentUnixMs);
			}
			if (PacketsReceived != 0UL)
			{
				output.WriteRawTag(48);
				output.WriteUInt64(PacketsReceived);
			}
			if (BytesReceived != 0UL)
			{
				output.WriteRawTag(56);
				output.WriteUInt64(BytesReceived);
			}
			if (PacketsSent != 0UL)
			{
				output.WriteRawTag(64);
				output.WriteUInt64(PacketsSent);
			}
			if (BytesSent != 0UL)
			{
				output.WriteRawTag(72);
				output.WriteUInt64(BytesSent);
			}
			if (Security.Length != 0)
			{
				output.WriteRawTag(82);
				output.WriteString(Security);
			}
			if (srtStatistics_ != null)
			{
				output.WriteRawTag(90);
				output.WriteMessage(SrtStatistics);
			}
			if (_unknownFields != null)
				_unknownFields.WriteTo(ref output);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public int CalculateSize()
		{
			int size = 0;
			if (IpAddress.Length != 0)
				size += 1 + CodedOutputStream.ComputeStringSize(IpAddress);
			if (Port != 0)
				size += 1 + CodedOutputStream.ComputeInt32Size(Port);
			if (ConnectedSinceUnixMs != 0L)
				size += 1 + CodedOutputStream.ComputeInt64Size(ConnectedSinceUnixMs);
			if (LastPacketReceivedUnixMs != 0L)
				size += 1 + CodedOutputStream.ComputeInt64Size(LastPacketReceivedUnixMs);
			if (LastPacketSentUnixMs != 0L)
				size += 1 + CodedOutputStream.ComputeInt64Size(LastPacketSentUnixMs);
			if (PacketsReceived != 0UL)
				size += 1 + CodedOutputStream.ComputeUInt64Size(PacketsReceived);
			if (BytesReceived != 0UL)
				size += 1 + CodedOutputStream.ComputeUInt64Size(BytesReceived);
			if (PacketsSent != 0UL)
				size += 1 + CodedOutputStream.ComputeUInt64Size(PacketsSent);
			if (BytesSent != 0UL)
				size += 1 + CodedOutputStream.ComputeUInt64Size(BytesSent);
			if (Security.Length != 0)
				size += 1 + CodedOutputStream.ComputeStringSize(Security);
			if (srtStatistics_ != null)
				size += 1 + CodedOutputStream.ComputeMessageSize(SrtStatistics);
			if (_unknownFields != null)
				size += _unknownFields.CalculateSize();
			return size;
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public void MergeFrom(RemoteConnectionPeer other)
		{
			if (other == null)
				return;
			if (other.IpAddress.Length != 0)
				IpAddress = other.IpAddress;
			if (other.Port != 0)
				Port = other.Port;
			if (other.ConnectedSinceUnixMs != 0L)
				ConnectedSinceUnixMs = other.ConnectedSinceUnixMs;
			if (other.LastPacketReceivedUnixMs != 0L)
				LastPacketReceivedUnixMs = other.LastPacketReceivedUnixMs;
			if (other.LastPacketSentUnixMs != 0L)
				LastPacketSentUnixMs = other.LastPacketSentUnixMs;
			if (other.PacketsReceived != 0UL)
				PacketsReceived = other.PacketsReceived;
			if (other.BytesReceived != 0UL)
				BytesReceived = other.BytesReceived;
			if (other.PacketsSent != 0UL)
				PacketsSent = other.PacketsSent;
			if (other.BytesSent != 0UL)
				BytesSent = other.BytesSent;
			if (other.Security.Length != 0)
				Security = other.Security;
			if (other.srtStatistics_ != null)
			{
				if (srtStatistics_ == null)
					SrtStatistics = new SrtStatistics();
				SrtStatistics.MergeFrom(other.SrtStatistics);
			}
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
					case 10:
						IpAddress = input.ReadString();
						break;
					case 16:
						Port = input.ReadInt32();
						break;
					case 24:
						ConnectedSinceUnixMs = input.ReadInt64();
						break;
					case 32:
						LastPacketReceivedUnixMs = input.ReadInt64();
						break;
					case 40:
						LastPacketSentUnixMs = input.ReadInt64();
						break;
					case 48:
						PacketsReceived = input.ReadUInt64();
						break;
					case 56:
						BytesReceived = input.ReadUInt64();
						break;
					case 64:
						PacketsSent = input.ReadUInt64();
						break;
					case 72:
						BytesSent = input.ReadUInt64();
						break;
					case 82:
						Security = input.ReadString();
						break;
					case 90:
						if (srtStatistics_ == null)
							SrtStatistics = new SrtStatistics();
						input.ReadMessage(SrtStatistics);
						break;
					default:
						_unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
						break;
				}
			}
		}
	}
}
