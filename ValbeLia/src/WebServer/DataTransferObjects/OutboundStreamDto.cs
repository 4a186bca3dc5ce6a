/*
 * Describes one outbound stream as the web API reports it: its session, name, format, codec and
 * destination addresses. ConcealmentStatus and ScheduledEvent are nullable and stay null unless
 * set.
 */
using System.Collections.Generic;

namespace ValbeLia.WebServer.DataTransferObjects;

public class OutboundStreamDto
{
    public uint SessionId { get; set; }
    public int SessionVersion { get; set; }
    public string StreamName { get; set; } = string.Empty;
    public int NumberOfChannels { get; set; }
    public int SampleRate { get; set; }
    public int PacketTime { get; set; }
    public string Codec { get; set; } = string.Empty;
    public List<RemoteAddressDto> DestinationAddresses { get; set; } = [];
    public ConcealmentStatusDto? ConcealmentStatus { get; set; }
    public ScheduledEventOriginDto? ScheduledEvent { get; set; }
}
