/*
 * Finds the multicast addresses used by enabled streams and SDP announcements on the given cores,
 * and adds warnings to the report when they are at risk. It first loads each core's instance
 * settings and network interfaces. It then turns every stream kind's rows into MulticastUse
 * entries, one per core on the stream's junction. Each distinct use is assessed by
 * MulticastRisks.Assess, and each core's PTP interface is checked for multicast support. When
 * _observations is set, inbound streams whose group the core hasn't joined are also warned about,
 * and the shared warned set stops an item from being warned twice.
 */
using System.Net;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.Services
{
    public sealed partial class ConfigurationValidationService
    {
        /// <summary>
        /// Writes its findings only through report.Warning. cores supplies the InstanceId,
        /// JunctionId and Name of each core, and junctionIds limits which stream rows are read.
        /// </summary>
        private async Task CheckMulticastAsync(Report report, IReadOnlyList<Core> cores, IReadOnlyCollection<long> junctionIds, CancellationToken ct)
        {
            // Several cores may share an instance, so this list can hold duplicates; in the query
            // it only serves as a membership test.
            List<long> instanceIds = cores.Select(c => c.InstanceId).ToList();

            // Instances that aren't found get no entry. Later lookups use TryGetValue, so such
            // cores get no SDP or PTP check and are assessed with a null host.
            var instances = await _context.AtherInstance.AsNoTracking()
                .Where(i => instanceIds.Contains(i.Id!.Value))
                .Select(i => new { Id = i.Id!.Value, i.CloudPlatform, i.AudioInterfaceAddress, i.PtpInterfaceAddress, i.SdpAddress, i.IgnoreMasterClock })
                .ToDictionaryAsync(i => i.Id, ct);

            // Only the columns needed to describe each interface are read.
            var interfaceRows = await _context.AtherInstanceNetworkInterface.AsNoTracking()
                .Where(i => instanceIds.Contains(i.AtherInstanceModelId))
                .Select(i => new { i.AtherInstanceModelId, i.InterfaceName, i.IpAddress, i.MulticastCapable })
                .ToListAsync(ct);
            // Interfaces are grouped by instance. A blank name becomes null, and an address that
            // doesn't parse becomes null rather than failing the whole check. An instance with no
            // interface rows has no key, which is why later reads fall back to an empty list.
            Dictionary<long, List<KnownInterface>> interfaces = interfaceRows
                .GroupBy(i => i.AtherInstanceModelId)
                .ToDictionary(g => g.Key, g => g.Select(i => new KnownInterface(
                    string.IsNullOrWhiteSpace(i.InterfaceName) ? null : i.InterfaceName,
                    IPAddress.TryParse(i.IpAddress, out IPAddress? ip) ? ip : null,
                    i.MulticastCapable)).ToList());

            // Collects every use across all stream kinds before any assessment, so that duplicates
            // can be removed in one pass.
            var uses = new List<MulticastUse>();

            // Stream rows belong to a junction, not a core, so each call adds one use per core on
            // that junction. For example, two cores on junction 7 and an outbound stream with
            // three destinations give six uses. A junction with no matching core adds nothing, and
            // the address itself isn't filtered here.
            void AddUse(long junctionId, string source, string address, string interfaceAddress)
            {
                foreach (Core core in cores)
                {
                    if (core.JunctionId == junctionId)
                        uses.Add(new MulticastUse(core, source, address, interfaceAddress));
                }
            }

            // Destinations are read one query per stream kind.
            IQueryable<ValbeLia.Models.OutboundStreamModel> outboundQuery = _context.OutboundStream.AsNoTracking().Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId) && s.Enabled);
            // Each destination row becomes one use. A stream with no destinations adds none.
            foreach (var stream in await outboundQuery.Select(s => new
                     {
                         s.AtherInstanceAudioNetworkConfigurationModelId,
                         s.StreamName,
                         Destinations = s.DestinationAddresses!.Select(d => new { d.IpAddress, d.InterfaceAddress }).ToList()
                     }).ToListAsync(ct))
            {
                // The item text, such as "Outbound stream X", is also part of the duplicate key
                // and of the key for the later observation check.
                foreach (var destination in stream.Destinations)
                    AddUse(stream.AtherInstanceAudioNetworkConfigurationModelId, "Outbound stream " + stream.StreamName, destination.IpAddress!, destination.InterfaceAddress!);
            }

            // An inbound stream is checked on its remote address, paired with the interface it
            // arrives on.
            IQueryable<ValbeLia.Models.InboundStreamModel> inboundQuery = _context.InboundStream.AsNoTracking().Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId) && s.Enabled);
            foreach (var stream in await inboundQuery.Select(s => new
                     {
                         s.AtherInstanceAudioNetworkConfigurationModelId,
                         s.StreamName,
                         s.RemoteAddress,
                         s.DestinationInterfaceAddress
                     }).ToListAsync(ct))
                AddUse(stream.AtherInstanceAudioNetworkConfigurationModelId, "Inbound stream " + stream.StreamName, stream.RemoteAddress!, stream.DestinationInterfaceAddress!);

            // A duplex stream carries both a receive side and a send side.
            IQueryable<ValbeLia.Models.DuplexStreamModel> duplexQuery = _context.DuplexStream.AsNoTracking().Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId) && s.Enabled);
            foreach (var stream in await duplexQuery.Select(s => new
                     {
                         s.AtherInstanceAudioNetworkConfigurationModelId,
                         s.StreamName,
                         s.ReceiveAddress,
                         s.ReceiveInterfaceAddress,
                         s.SendAddress,
                         s.SendInterfaceAddress
                     }).ToListAsync(ct))
            {
                // Both sides share one item text. If the receive and send addresses are equal, the
                // duplicate removal below keeps only this receive-side use.
                AddUse(stream.AtherInstanceAudioNetworkConfigurationModelId, "Duplex stream " + stream.StreamName, stream.ReceiveAddress!, stream.ReceiveInterfaceAddress!);
                AddUse(stream.AtherInstanceAudioNetworkConfigurationModelId, "Duplex stream " + stream.StreamName, stream.SendAddress!, stream.SendInterfaceAddress!);
            }

            // A video inbound stream is checked like an audio inbound stream: its remote address
            // with its destination interface.
            IQueryable<ValbeLia.Models.VideoInboundStreamModel> videoInboundQuery = _context.VideoInboundStream.AsNoTracking().Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId) && s.Enabled);
            foreach (var stream in await videoInboundQuery.Select(s => new
                     {
                         s.AtherInstanceAudioNetworkConfigurationModelId,
                         s.StreamName,
                         s.RemoteAddress,
                         s.DestinationInterfaceAddress
                     }).ToListAsync(ct))
                AddUse(stream.AtherInstanceAudioNetworkConfigurationModelId, "Video inbound stream " + stream.StreamName, stream.RemoteAddress!, stream.DestinationInterfaceAddress!);

            // A video outbound stream is handled like an audio outbound stream, with one use per
            // destination row.
            IQueryable<ValbeLia.Models.VideoOutboundStreamModel> videoOutboundQuery = _context.VideoOutboundStream.AsNoTracking().Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId) && s.Enabled);
            foreach (var stream in await videoOutboundQuery.Select(s => new
                     {
                         s.AtherInstanceAudioNetworkConfigurationModelId,
                         s.StreamName,
                         Destinations = s.DestinationAddresses!.Select(d => new { d.IpAddress, d.InterfaceAddress }).ToList()
                     }).ToListAsync(ct))
            {
                foreach (var destination in stream.Destinations)
                    AddUse(stream.AtherInstanceAudioNetworkConfigurationModelId, "Video outbound stream " + stream.StreamName, destination.IpAddress!, destination.InterfaceAddress!);
            }

            // A video file is treated as a sender, with one use per destination row.
            IQueryable<ValbeLia.Models.VideoFileModel> videoFileQuery = _context.VideoFile.AsNoTracking().Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId) && s.Enabled);
            foreach (var stream in await videoFileQuery.Select(s => new
                     {
                         s.AtherInstanceAudioNetworkConfigurationModelId,
                         s.StreamName,
                         Destinations = s.DestinationAddresses!.Select(d => new { d.IpAddress, d.InterfaceAddress }).ToList()
                     }).ToListAsync(ct))
            {
                foreach (var destination in stream.Destinations)
                    AddUse(stream.AtherInstanceAudioNetworkConfigurationModelId, "Video file " + stream.StreamName, destination.IpAddress!, destination.InterfaceAddress!);
            }

            // A packet forwarding stream has its source outside the loop and its destinations
            // one per row, so its source must be checked as well as each destination.
            IQueryable<ValbeLia.Models.PacketForwardingStreamModel> packetForwardingQuery = _context.PacketForwardingStream.AsNoTracking().Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId) && s.Enabled);
            foreach (var stream in await packetForwardingQuery.Select(s => new
                     {
                         s.AtherInstanceAudioNetworkConfigurationModelId,
                         s.StreamName,
                         s.SourceIpAddress,
                         s.DestinationInterfaceAddress,
                         Destinations = s.DestinationAddresses!.Select(d => new { d.IpAddress, d.DestinationInterfaceAddress }).ToList()
                     }).ToListAsync(ct))
            {
                // The source is paired with the stream-level interface, while each destination
                // below uses its own interface column.
                AddUse(stream.AtherInstanceAudioNetworkConfigurationModelId, "Packet forwarding " + stream.StreamName, stream.SourceIpAddress!, stream.DestinationInterfaceAddress!);
                foreach (var destination in stream.Destinations)
                    AddUse(stream.AtherInstanceAudioNetworkConfigurationModelId, "Packet forwarding " + stream.StreamName, destination.IpAddress!, destination.DestinationInterfaceAddress!);
            }

            // An incoming routing stream is checked on its source address.
            IQueryable<ValbeLia.Models.StreamRoutingIncomingStreamModel> routingIncomingQuery = _context.StreamRoutingIncomingStream.AsNoTracking().Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId) && s.Enabled);
            foreach (var stream in await routingIncomingQuery.Select(s => new
                     {
                         s.AtherInstanceAudioNetworkConfigurationModelId,
                         s.StreamName,
                         s.SourceIpAddress,
                         s.DestinationInterfaceAddress
                     }).ToListAsync(ct))
                AddUse(stream.AtherInstanceAudioNetworkConfigurationModelId, "Stream routing incoming stream " + stream.StreamName, stream.SourceIpAddress!, stream.DestinationInterfaceAddress!);

            // An outgoing routing stream gives one use per destination, and each destination has
            // its own interface column.
            IQueryable<ValbeLia.Models.StreamRoutingOutgoingStreamModel> routingOutgoingQuery = _context.StreamRoutingOutgoingStream.AsNoTracking().Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId) && s.Enabled);
            foreach (var stream in await routingOutgoingQuery.Select(s => new
                     {
                         s.AtherInstanceAudioNetworkConfigurationModelId,
                         s.StreamName,
                         Destinations = s.DestinationAddresses!.Select(d => new { d.IpAddress, d.DestinationInterfaceAddress }).ToList()
                     }).ToListAsync(ct))
            {
                foreach (var destination in stream.Destinations)
                    AddUse(stream.AtherInstanceAudioNetworkConfigurationModelId, "Stream routing outgoing stream " + stream.StreamName, destination.IpAddress!, destination.DestinationInterfaceAddress!);
            }

            // Only input device streams with direct out switched on are read.
            IQueryable<ValbeLia.Models.InputDeviceAudioStreamModel> inputDeviceQuery = _context.InputDeviceAudioStream.AsNoTracking().Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId) && s.Enabled && s.DirectOutEnabled);
            foreach (var stream in await inputDeviceQuery.Select(s => new
                     {
                         s.AtherInstanceAudioNetworkConfigurationModelId,
                         s.StreamName,
                         s.DirectOutDestinationsJson
                     }).ToListAsync(ct))
            {
                // The destinations are stored as JSON and are parsed in memory here, not in the
                // query.
                foreach (ValbeLia.Models.DirectOutDestination destination in ValbeLia.Models.DirectOutDestination.Parse(stream.DirectOutDestinationsJson))
                    AddUse(stream.AtherInstanceAudioNetworkConfigurationModelId, "Direct out of " + stream.StreamName, destination.IpAddress!, destination.InterfaceAddress!);
            }

            // SDP announcements are added only for cores whose instance was found and whose SDP
            // address IsMulticastText accepts. They are tied to the instance's audio interface,
            // and the address is trimmed before use.
            foreach (Core core in cores)
            {
                if (instances.TryGetValue(core.InstanceId, out var instance) && IsMulticastText(instance.SdpAddress))
                    uses.Add(new MulticastUse(core, "SDP announcements", instance.SdpAddress!.Trim(), instance.AudioInterfaceAddress));
            }

            // Records each (instance, item) pair that has already been warned about, so the
            // observation pass below doesn't warn about it again.
            var warned = new HashSet<(long InstanceId, string Item)>();
            // DistinctBy keeps the first use for each (instance, item, address) key. Two cores of
            // one instance on the same junction are therefore assessed once, and a second
            // interface for the same address is ignored.
            foreach (MulticastUse use in uses.DistinctBy(u => (u.Core.InstanceId, u.Item, u.Address)))
            {
                Core core = use.Core;
                // host stays null when the instance wasn't loaded, so a null audio interface and a
                // null cloud platform are passed on.
                instances.TryGetValue(core.InstanceId, out var host);
                // Turns the parsed interfaces back into text facts for the assessment, and a null
                // IP stays null.
                var facts = (interfaces.GetValueOrDefault(core.InstanceId) ?? new List<KnownInterface>())
                    .Select(i => new MulticastInterfaceFact(i.Name, i.Ip?.ToString(), i.MulticastCapable)).ToList();
                MulticastRisk? risk = MulticastRisks.Assess(use.Address, use.Interface, host?.AudioInterfaceAddress,
                    facts, host?.CloudPlatform);
                // A null risk means there is nothing to report for this use.
                if (risk == null) continue;
                // MulticastRiskText appends the explanation of the risk after the address
                // sentence.
                report.Warning(core, use.Item, $"It uses the multicast address {use.Address}" + MulticastRiskText(risk, core.Name));
                warned.Add((core.InstanceId, use.Item));
            }

            // The PTP check runs for each core separately, independent of its streams.
            foreach (Core core in cores)
            {
                // Cores without a loaded instance, or whose instance ignores the master clock, are
                // skipped.
                if (!instances.TryGetValue(core.InstanceId, out var host) || host.IgnoreMasterClock)
                    continue;

                // If no interface matches the PTP address, clock is null and no warning is given.
                // Only an interface marked as not multicast capable triggers the warning.
                KnownInterface? clock = FindInterface(interfaces.GetValueOrDefault(core.InstanceId) ?? new List<KnownInterface>(), host.PtpInterfaceAddress);
                if (clock?.MulticastCapable == false)
                    report.Warning(core, "PTP", $"PTP runs on interface {clock.Label}, but interface {clock.Label} on core {core.Name} can't send or receive multicast, so the core can't follow a PTP master.");
            }

            // Without an observation source, the live check below is skipped and only the static
            // warnings stand.
            if (_observations == null)
                return;

            // Inbound streams are read again, this time with SessionId, so that observed groups
            // can be mapped back to stream names.
            var sessions = await _context.InboundStream.AsNoTracking()
                .Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId) && s.Enabled)
                .Select(s => new { s.AtherInstanceAudioNetworkConfigurationModelId, s.SessionId, s.StreamName })
                .ToListAsync(ct);

            (Core Core, IReadOnlyList<MulticastObservation> Groups)[] observations = await Task.WhenAll(cores.Select(core => ObserveMulticastAsync(core, ct)));
            // The observations above run for all cores at once through Task.WhenAll, so a failure
            // in any one of them faults the whole await.
            foreach (var (core, groups) in observations)
            {
                // Only groups that weren't joined, or whose join failed, are of interest.
                foreach (MulticastObservation observation in groups.Where(o => !o.Joined || o.JoinFailed))
                {
                    // A group is matched to an inbound stream on the same junction by session id,
                    // and the first match wins. Groups with no matching inbound stream are
                    // skipped.
                    string? stream = sessions.FirstOrDefault(s => s.AtherInstanceAudioNetworkConfigurationModelId == core.JunctionId && s.SessionId == observation.SessionId)?.StreamName;
                    if (stream == null) continue;

                    string item = "Inbound stream " + stream;
                    // HashSet.Add returns false for a pair that is already present. An inbound
                    // stream already warned about by the risk step, or by an earlier group, is not
                    // warned about again.
                    if (!warned.Add((core.InstanceId, item))) continue;

                    report.Warning(core, item, $"It hasn't joined the multicast group {observation.Address} on core {core.Name}, so nothing arrives. The network may not carry multicast. Use unicast instead.");
                }
            }
        }
    }
}
