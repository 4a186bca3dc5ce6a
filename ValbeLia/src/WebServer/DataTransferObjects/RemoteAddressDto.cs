/*
 * Converts stream remote addresses between the protobuf RemoteAddress and a web DTO in which SRT,
 * AVB and security settings travel as JSON strings. ToDto formats each nested settings message
 * through its helper and attaches live status when present. ToProto parses those strings back and
 * assigns a settings message only when the parse yields one. Live status flows one way: ToProto
 * never reads it.
 */
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using System.Text.Json.Serialization;

namespace ValbeLia.WebServer.DataTransferObjects;

public class RemoteAddressDto
{
    public string IpAddress { get; set; } = string.Empty;
    public int Port { get; set; }
    public string DestinationInterfaceAddress { get; set; } = string.Empty;
    /// <summary>
    /// New DTOs default to UDP.
    /// </summary>
    public TransportProtocol TransportProtocol { get; set; } = TransportProtocol.Udp;
    public TcpRole TcpRole { get; set; }

    [JsonConverter(typeof(RedactedSrtJsonConverter))]
    public string? SrtSettingsJson { get; set; }

    /// <summary>
    /// The audio transport carried on this stream's SDP/RTP path.
    /// </summary>
    public string? MediaTransport { get; set; }

    /// <summary>
    /// JSON blob for an AVB/TSN stream's settings.
    /// Only meaningful when <see cref="MediaTransport"/> is an AVB value.
    /// </summary>
    public string? AvbSettingsJson { get; set; }

    /// <summary>The exact sender host this Multicast stream learns its path from (SMPTE 2022-7 path separation); empty for unicast.</summary>
    public string? MulticastSenderIp { get; set; }

    /// <summary>
    /// The same protobuf enum is used on both sides, so both mappings copy it without conversion.
    /// </summary>
    public ValbeLia.Protos.ClockReference ClockReference { get; set; }

    [JsonConverter(typeof(RedactedSecurityJsonConverter))]
    public string? SecurityJson { get; set; }

    /// <summary>
    /// Live throughput, errors and peers. Absent unless the stream is running.
    /// </summary>
    public RemoteConnectionLiveStatusDto? LiveStatus { get; set; }
}

public static class RemoteAddressDtoExtensions
{
    /// <summary>
    /// SRT JSON is produced only for the Srt protocol with settings present, and AVB JSON only when
    /// the media transport is Avb with settings present; in every other case those fields are null.
    /// </summary>
    public static RemoteAddressDto ToDto(this RemoteAddress address)
    {
        return new RemoteAddressDto
        {
            IpAddress = address.IpAddress,
            Port = address.Port,
            DestinationInterfaceAddress = address.DestinationInterfaceAddress,
            TransportProtocol = address.TransportProtocol,
            TcpRole = address.TcpRole,
            SrtSettingsJson = address.TransportProtocol == TransportProtocol.Srt
                && address.SrtSettings != null
                ? SrtSettingsJsonHelper.Format(address.SrtSettings)
                : null,
            SecurityJson = StreamSecurityJsonHelper.Format(address.Security),
            MulticastSenderIp = address.MulticastSenderIp,
            ClockReference = address.ClockReference,
            MediaTransport = AvbSettingsJsonHelper.FromProtoTransport(address.MediaTransport),
            AvbSettingsJson = address.MediaTransport == ValbeLia.Protos.MediaTransport.Avb
                && address.AvbSettings != null
                ? AvbSettingsJsonHelper.Format(address.AvbSettings)
                : null,
            LiveStatus = address.LiveStatus?.ToDto()
        };
    }

    public static List<RemoteAddressDto> ToDtos(this List<RemoteAddress> addresses)
        => addresses.Select(s => s.ToDto()).ToList();

    /// <summary>
    /// Protobuf string setters reject null, so the optional sender IP falls back to an empty
    /// string.
    /// </summary>
    public static RemoteAddress ToProto(this RemoteAddressDto address)
    {
        var remote = new RemoteAddress
        {
            IpAddress = address.IpAddress,
            Port = address.Port,
            DestinationInterfaceAddress = address.DestinationInterfaceAddress,
            TransportProtocol = address.TransportProtocol,
            TcpRole = address.TcpRole,
            MulticastSenderIp = address.MulticastSenderIp ?? string.Empty,
            ClockReference = address.ClockReference,
        };

        // SRT JSON is ignored for any other protocol; if parsing returns null, SrtSettings stays
        // unset on the message.
        if (address.TransportProtocol == TransportProtocol.Srt)
        {
            var srt = SrtSettingsJsonHelper.Parse(address.SrtSettingsJson);
            if (srt != null)
                remote.SrtSettings = srt;
        }

        // Transport and AVB settings are resolved by the helper, which receives the message to
        // write into rather than returning a value.
        AvbSettingsJsonHelper.Apply(remote, address.MediaTransport, address.AvbSettingsJson);

        // Security is assigned only when the helper produces a message, leaving the field unset
        // otherwise.
        var security = StreamSecurityJsonHelper.ToProto(address.SecurityJson);
        if (security != null)
            remote.Security = security;
        return remote;
    }

    public static List<RemoteAddress> ToProto(this List<RemoteAddressDto> addresses)
        => addresses.Select(s => s.ToProto()).ToList();
}
