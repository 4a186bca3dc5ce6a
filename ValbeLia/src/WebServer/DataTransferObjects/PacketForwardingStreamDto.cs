/*
 * Wire shapes for a packet-forwarding flow and its packet-loss concealment settings. Property
 * initializers set the defaults, so a freshly created or partly filled instance starts with Audio
 * kind, empty address lists and fixed concealment thresholds.
 */
using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// A remote-to-remote packet-forwarding flow as it crosses the wire to the client.
    /// </summary>
    public class PacketForwardingStreamDto
    {
        public uint SessionId { get; set; }
        public string StreamName { get; set; } = string.Empty;
        public PacketForwardingKind Kind { get; set; } = PacketForwardingKind.Audio;

        /// <summary>
        /// Where the stream originates.
        /// </summary>
        public RemoteAddressDto SourceAddress { get; set; } = new();
        /// <summary>
        /// Both lists start empty rather than null.
        /// </summary>
        public List<RemoteAddressDto> DestinationAddresses { get; set; } = new();
        public List<uint> IdBytes { get; set; } = new();
        public long AtherInstanceAudioNetworkConfigurationModelId { get; set; }
        public int JitterMilliseconds { get; set; }
        public bool UpdateMediaClockOnSend { get; set; }

        /// <summary>
        /// These are nullable, so an unset sample rate, packet time or enabled flag stays distinct
        /// from zero or false.
        /// </summary>
        public int? SampleRate { get; set; }
        public int? PacketTimeMicroseconds { get; set; }
        public bool? Enabled { get; set; }
        public PacketLossConcealmentDto? PacketLossConcealment { get; set; }

        /// <summary>Channel count for Audio flows.</summary>
        public int NumberOfChannels { get; set; }

        /// <summary>
        /// All four video fields are nullable and stay null unless they are set.
        /// </summary>
        public string? ReceiveVideoCodec { get; set; }
        public string? SendVideoCodec { get; set; }

        /// <summary>
        /// Video codec parameters as JSON object strings.
        /// </summary>
        public string? ReceiveVideoFormatJson { get; set; }
        public string? SendVideoFormatJson { get; set; }
    }

    public class PacketLossConcealmentDto
    {
        public bool Enabled { get; set; }
        public string? Codec { get; set; }
        public int NumberOfChannels { get; set; }
        /// <summary>
        /// The defaults of 4 lost packets, 8 packets and 20 ms apply whenever the object is built
        /// with new and these properties are not set afterwards.
        /// </summary>
        public int FadeAfterLostPackets { get; set; } = 4;
        public int RestoreAfterPackets { get; set; } = 8;
        public int FadeMilliseconds { get; set; } = 20;
        public bool LtcEnabled { get; set; }
        public int LtcChannel { get; set; }
    }
}
