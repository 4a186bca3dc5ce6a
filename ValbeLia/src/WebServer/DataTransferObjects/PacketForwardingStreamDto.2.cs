/*
 * REST shapes for a packet forwarding stream and its packet loss concealment settings; plain
 * property bags with no behaviour.
 */
using BradaVik.Models;
using ValbeLia.Models;
using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.DataTransferObjects;

public class PacketForwardingStreamDto
{
    public uint SessionId { get; set; }
    public long AtherInstanceAudioNetworkConfigurationModelId { get; set; }
    public string StreamName { get; set; } = string.Empty;
    /// <summary>
    /// A new instance starts as Undefined, so a body that omits Kind is recognisable.
    /// </summary>
    public PacketForwardingKind Kind { get; set; } = PacketForwardingKind.Undefined;
    public RemoteAddressDto SourceAddress { get; set; } = new();
    public List<RemoteAddressDto> DestinationAddresses { get; set; } = [];
    public int JitterMilliseconds { get; set; }
    public bool UpdateMediaClockOnSend { get; set; }
    /// <summary>
    /// SampleRate, PacketTimeMicroseconds and Enabled are nullable, so an absent value stays
    /// distinct from zero or false.
    /// </summary>
    public int? SampleRate { get; set; }
    public int? PacketTimeMicroseconds { get; set; }
    public bool? Enabled { get; set; }
    public PacketLossConcealmentDto? PacketLossConcealment { get; set; }
    public int NumberOfChannels { get; set; }
    public List<uint> IdBytes { get; set; } = [];
}

public class PacketLossConcealmentDto
{
    public bool Enabled { get; set; }
    public string? Codec { get; set; }
    public int NumberOfChannels { get; set; }
    /// <summary>
    /// A new instance starts with these values: fade after 4 lost packets, restore after 8 packets,
    /// and a 20 millisecond fade.
    /// </summary>
    public int FadeAfterLostPackets { get; set; } = 4;
    public int RestoreAfterPackets { get; set; } = 8;
    public int FadeMilliseconds { get; set; } = 20;
    public bool LtcEnabled { get; set; }
    public int LtcChannel { get; set; }
}
