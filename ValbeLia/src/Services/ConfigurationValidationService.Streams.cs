/*
 * Checks the enabled outbound and inbound streams of the given junctions and writes warnings and
 * errors into a report. Three no-tracking queries load the sends, the receives and one row per
 * channel group; in-memory loops then match each stream to its core and its channels. Per-stream
 * checks cover missing channels or destinations, IPv6 addresses refused by NetworkPolicy,
 * interface addresses passed to CheckInterface, and mixed address families. Cross-stream checks
 * find sends on one junction that share a destination and UDP receives that share an address, port
 * and interface.
 */
using System.Net;

using Microsoft.EntityFrameworkCore;

using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services.Networking;

namespace ValbeLia.Services;

public sealed partial class ConfigurationValidationService
{
    /// <summary>
    /// Returns nothing: every finding goes into report, tagged with the core whose JunctionId
    /// matches the stream's junction.
    /// </summary>
    private async Task CheckStreamsAsync(Report report,
                                    IReadOnlyList<Core> cores,
                                    IReadOnlyCollection<long> junctionIds,
                                    IReadOnlyList<RedundancyClusterModel> clusters,
                                    IReadOnlyDictionary<long, List<Address>> addresses,
                                    CancellationToken ct)
    {
        // Every id in junctionIds must be the junction of a core in cores, since a missing junction
        // throws InvalidOperationException here.
        Core Core(long junctionId) => cores.First(c => c.JunctionId == junctionId);

        // Destinations are projected into lists so the loops below can count and group them in
        // memory without further queries.
        var sends = await _context.OutboundStream.AsNoTracking()
            .Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId) && s.Enabled)
            .Select(s => new
            {
                s.AtherInstanceAudioNetworkConfigurationModelId,
                s.StreamName,
                s.SessionId,
                Destinations = s.DestinationAddresses.Select(d => new
                {
                    d.IpAddress,
                    d.Port,
                    d.InterfaceAddress,
                    d.TransportProtocol,
                }).ToList(),
            })
            .ToListAsync(ct);

        var receives = await _context.InboundStream.AsNoTracking()
            .Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId) && s.Enabled)
            .Select(s => new
            {
                s.AtherInstanceAudioNetworkConfigurationModelId,
                s.StreamName,
                s.SessionId,
                s.RemoteAddress,
                s.RemoteAddressPort,
                s.DestinationInterfaceAddress,
                s.MulticastSenderIp,
                s.TransportProtocol,
            })
            .ToListAsync(ct);

        // Grouping by junction, entity type and session leaves one row per session that has at
        // least one channel, since the checks below only test whether a channel exists.
        var channels = await _context.AudioEntity.AsNoTracking()
            .Where(e => junctionIds.Contains(e.AtherInstanceAudioNetworkConfigurationModelId)
                     && (e.EntityType == EntityType.OutboundChannel || e.EntityType == EntityType.InboundChannel))
            .GroupBy(e => new { e.AtherInstanceAudioNetworkConfigurationModelId, e.EntityType, e.SessionId })
            .Select(g => new
            {
                g.Key.AtherInstanceAudioNetworkConfigurationModelId,
                g.Key.EntityType,
                g.Key.SessionId
            })
            .ToListAsync(ct);

        foreach (var stream in sends)
        {
            Core core = Core(stream.AtherInstanceAudioNetworkConfigurationModelId);
            string who = "Outbound stream " + stream.StreamName;

            // A send has channels only when an OutboundChannel row has both the same junction and
            // the same SessionId.
            if (!channels.Any(c => c.AtherInstanceAudioNetworkConfigurationModelId == core.JunctionId &&
                                   c.EntityType == EntityType.OutboundChannel &&
                                   c.SessionId == stream.SessionId))
            {
                report.Warning(core, who, "It has no channels, so it sends nothing.");
            }

            if (stream.Destinations.Count == 0)
                report.Warning(core, who, "It has no destination, so it sends nothing.");

            foreach (var destination in stream.Destinations)
            {
                // An unparsable destination leaves remote null, which skips the IPv6 and family
                // checks but still has its interface checked.
                IPAddress? remote = IPAddress.TryParse(destination.IpAddress, out IPAddress? parsed) ? parsed : null;

                // RejectIpv6 yields a reason string when the address must be refused; a null
                // result means no error.
                if (remote != null && NetworkPolicy.RejectIpv6(destination.IpAddress) is { } reason)
                    report.Error(core, who, $"It sends to {destination.IpAddress}, which is IPv6. {reason}");

                // The returned address is used as the sending source; a null result skips the
                // family comparison below.
                IPAddress? source = CheckInterface(report, core, who, destination.InterfaceAddress, "sends from", clusters, addresses);

                if (source is not null && remote is not null && source.AddressFamily != remote.AddressFamily)
                    report.Error(core, who, $"It sends from {source} to {remote}, but one is " +
                                            "IPv4 and the other IPv6.");
            }

            // Duplicates are matched on the exact address string and port, so differently written
            // forms of one address are not grouped together.
            foreach (var duplicate in stream.Destinations.GroupBy(d => (d.IpAddress, d.Port)).Where(g => g.Count() > 1))
                report.Warning(core, who, $"It sends to {duplicate.Key.IpAddress}:{duplicate.Key.Port} " +
                                          "more than once.");
        }

        foreach (var collision in sends.SelectMany(s => s.Destinations.Select(d => new
                 {
                     s.AtherInstanceAudioNetworkConfigurationModelId,
                     s.StreamName,
                     d.IpAddress,
                     d.Port,
                 }))
                 .GroupBy(x => (x.AtherInstanceAudioNetworkConfigurationModelId, x.IpAddress, x.Port))
                 .Where(g => g.Select(x => x.StreamName).Distinct().Count() > 1))
        {
            Core core = Core(collision.Key.AtherInstanceAudioNetworkConfigurationModelId);

            // The subject is null because the warning concerns several streams at once.
            report.Warning(core,
                           null,
                           $"{string.Join(" and ", collision.Select(x => x.StreamName).Distinct())} all send to " + $"{collision.Key.IpAddress}:{collision.Key.Port}, " +
                           "so receivers there get them mixed together.");
        }

        foreach (var stream in receives)
        {
            Core core = Core(stream.AtherInstanceAudioNetworkConfigurationModelId);
            string who = "Inbound stream " + stream.StreamName;

            if (!channels.Any(c => c.AtherInstanceAudioNetworkConfigurationModelId == core.JunctionId &&
                                   c.EntityType == EntityType.InboundChannel &&
                                   c.SessionId == stream.SessionId))
            {
                report.Warning(core, who, "It has no channels, so nothing it receives can be used.");
            }

            // The parse only gates the call; whether the address is refused is decided by
            // RejectIpv6.
            if (IPAddress.TryParse(stream.RemoteAddress, out _) && NetworkPolicy.RejectIpv6(stream.RemoteAddress) is
                    { } reason)
            {
                report.Error(core, who, $"It receives from {stream.RemoteAddress}, which is IPv6. {reason}");
            }

            CheckInterface(report, core, who, stream.DestinationInterfaceAddress, "receives on", clusters, addresses);

            // Warns only when a sender filter is set and the remote address parses but is not
            // multicast; an unparsable remote address gives no warning.
            if (!string.IsNullOrWhiteSpace(stream.MulticastSenderIp) &&
                IPAddress.TryParse(stream.RemoteAddress, out IPAddress? joined) &&
                !IsMulticast(joined))
            {
                report.Warning(core,
                               who,
                               $"It only accepts packets from {stream.MulticastSenderIp}, but a " +
                               "source filter only applies to multicast, and " + $"{stream.RemoteAddress} isn't a multicast address.");
            }
        }

        var clashes =
                    receives.Where(s => string.IsNullOrEmpty(s.TransportProtocol) ||
                                        string.Equals(s.TransportProtocol,
                                                      "UDP",
                                                      StringComparison.OrdinalIgnoreCase))
                    .Select(s => new
                    {
                        Junction = s.AtherInstanceAudioNetworkConfigurationModelId,
                        Who = s.StreamName,
                        s.RemoteAddress,
                        s.RemoteAddressPort,
                        Interface = s.DestinationInterfaceAddress ?? "",
                    })
                    .GroupBy(x => (x.Junction, x.RemoteAddress, x.RemoteAddressPort, x.Interface))
                    .Where(g => g.Count() > 1);

        foreach (var clash in clashes)
        {
            // Unlike the outbound collision, this is reported as an error, because the core starts
            // only one of the streams.
            Core core = Core(clash.Key.Junction);

            report.Error(core,
                         null,
                         $"{string.Join(" and ", clash.Select(x => x.Who))} all receive " +
                         $"{clash.Key.RemoteAddress}:{clash.Key.RemoteAddressPort}. " +
                         "The core can only start one of them.");
        }
    }
}
