/*
 * Gathers every address linked to one audio network configuration and returns them as a flat list
 * of suggestions, each tagged with its kind, owning instance and an optional detail. It first
 * loads the configuration's junction rows with their instance metadata. It then runs five more
 * no-tracking queries: network interfaces keyed by instance id, and inbound, outbound, forwarding
 * and duplex streams keyed by junction id, each projected into tuples. A local Add helper trims,
 * filters and deduplicates each address before appending it. Instance-level addresses come first,
 * then the stream kinds in that fixed order, which sets the order of the returned list.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

/// <summary>
/// Adresskatalog pro Audio-Netzwerkkonfiguration (wer hat welche Adressen?).
/// </summary>
public static class AddressSuggestionBuilder
{
    /// <summary>
    /// Liefert alle bekannten, mit der Audio-Konfiguration verknuepften Adressen, dedupliziert.
    /// </summary>
    public static async Task<List<AddressSuggestionDto>> BuildAsync(AppDbContext context, long audioNetworkConfigId, CancellationToken cancellationToken = default)
    {
        // alle Atherklient-Instanzen dieses Netzwerks + ihre Metadaten
        List<(long? Id, long AtherInstanceModelId, string Name, string PublicIpAddress, string SdpAddress, int SdpPort)> instances =
            await context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
                .Where(j => j.AudioNetworkConfigurationModelId == audioNetworkConfigId)
                .Select(j => new ValueTuple<long?, long, string, string, string, int>(
                    j.Id, j.AtherInstanceModelId, j.AtherInstance.Name, j.AtherInstance.PublicIpAddress,
                    j.AtherInstance.SdpAddress, j.AtherInstance.SdpPort))
                .ToListAsync(cancellationToken);

        // With no junction rows there is nothing to look up, so the other five queries are skipped
        // and a new empty list is returned.
        if (instances.Count == 0)
        {
            return new List<AddressSuggestionDto>();
        }

        // Distinct, because the code allows one instance to appear on several junction rows;
        // interfaces belong to the instance, so they are looked up by instance id.
        List<long> instanceIds = instances.Select(j => j.AtherInstanceModelId).Distinct().ToList();
        // Stream tables reference the junction row, not the instance, so their queries filter on
        // these ids.
        List<long> junctionIds = instances.Select(j => j.Id!.Value).ToList();

        // Maps each junction id to its owning instance; every stream row below was filtered by a
        // junction id from this same set, so the indexer lookups in the loops find a key.
        Dictionary<long, (long InstanceId, string InstanceName)> instanceById =
            instances.ToDictionary(j => j.Id!.Value, j => (j.AtherInstanceModelId, j.Name));

        List<(long AtherInstanceModelId, string InterfaceName, string IpAddress)> interfaces =
            await context.AtherInstanceNetworkInterface.AsNoTracking()
                .Where(i => instanceIds.Contains(i.AtherInstanceModelId))
                .Select(i => new ValueTuple<long, string, string>(i.AtherInstanceModelId, i.InterfaceName, i.IpAddress))
                .ToListAsync(cancellationToken);

        List<(long JunctionId, string StreamName, string RemoteAddress, int RemoteAddressPort, string MulticastSenderIp)> inbound =
            await context.InboundStream.AsNoTracking()
                .Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId))
                .Select(s => new ValueTuple<long, string, string, int, string>(s.AtherInstanceAudioNetworkConfigurationModelId, s.StreamName, s.RemoteAddress, s.RemoteAddressPort, s.MulticastSenderIp))
                .ToListAsync(cancellationToken);

        // Each outbound stream carries its own list of destination address and port pairs,
        // projected inside the same query.
        List<(long JunctionId, string StreamName, List<(string IpAddress, int Port)> Destinations)> outbound =
            await context.OutboundStream.AsNoTracking()
                .Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId))
                .Select(s => new ValueTuple<long, string, List<(string IpAddress, int Port)>>(
                    s.AtherInstanceAudioNetworkConfigurationModelId, s.StreamName, s.DestinationAddresses.Select(d => ValueTuple.Create(d.IpAddress, d.Port)).ToList()))
                .ToListAsync(cancellationToken);

        List<(long JunctionId, string StreamName, string SourceIpAddress, int SourcePort, string MulticastSenderIp, List<(string IpAddress, int Port)> Destinations)> forwarding =
            await context.PacketForwardingStream.AsNoTracking()
                .Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId))
                .Select(s => new ValueTuple<long, string, string, int, string, List<(string, int)>>(
                    s.AtherInstanceAudioNetworkConfigurationModelId, s.StreamName, s.SourceIpAddress, s.SourcePort, s.MulticastSenderIp,
                    s.DestinationAddresses.Select(d => ValueTuple.Create(d.IpAddress, d.Port)).ToList()))
                .ToListAsync(cancellationToken);

        List<(long JunctionId, string StreamName, string ReceiveAddress, int ReceivePort, string SendAddress, int SendPort, string MulticastSenderIp)> duplex =
            await context.DuplexStream.AsNoTracking()
                .Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId))
                .Select(s => new ValueTuple<long, string, string, int, string, int, string>(
                    s.AtherInstanceAudioNetworkConfigurationModelId, s.StreamName, s.ReceiveAddress, s.ReceivePort, s.SendAddress, s.SendPort, s.MulticastSenderIp))
                .ToListAsync(cancellationToken);

        List<AddressSuggestionDto> result = new();
        HashSet<(string Address, int? Port, AddressSuggestionKind Kind, long InstanceId, string? Detail)> seen = new();

        void Add(string? address, int? port, AddressSuggestionKind kind, long instanceId, string instanceName, string? detail)
        {
            string? trimmed = address?.Trim();
            if (string.IsNullOrEmpty(trimmed) || trimmed == "0.0.0.0")
            {
                return;
            }

            // Null, "" and "  " all become null, so they count as the same detail in the dedup
            // key.
            string? normalizedDetail = string.IsNullOrWhiteSpace(detail) ? null : detail.Trim();
            // HashSet.Add returns false for a key already present, so the first occurrence wins
            // and keeps its place in the result.
            if (!seen.Add((trimmed!, port, kind, instanceId, normalizedDetail)))
            {
                return;
            }

            result.Add(new AddressSuggestionDto
            {
                Address = trimmed!,
                Port = port,
                Kind = kind,
                InstanceId = instanceId,
                InstanceName = instanceName,
                Detail = normalizedDetail,
            });
        }

        // Grouping by instance and taking the first row means interface, public and SDP addresses
        // are added once per instance, even when it has several junction rows.
        foreach ((long? id, long instanceId, string name, string publicIp, string sdpAddress, int sdpPort) in instances.GroupBy(j => j.AtherInstanceModelId).Select(g => g.First()))
        {
            // The interface name becomes the detail, so one IP on two interfaces yields two
            // suggestions.
            foreach ((long scopedId, string interfaceName, string ipAddress) in interfaces.Where(i => i.AtherInstanceModelId == instanceId))
            {
                Add(ipAddress, null, AddressSuggestionKind.Interface, instanceId, name, interfaceName);
            }

            // The public IP is stored without a port.
            Add(publicIp, null, AddressSuggestionKind.PublicIp, instanceId, name, null);
            // Only the SDP suggestion carries a port from the instance row; an empty SDP address
            // is skipped along with its port.
            Add(sdpAddress, sdpPort, AddressSuggestionKind.Sdp, instanceId, name, null);
        }

        // For streams, the detail is the stream name and the instance comes from the junction map.
        foreach ((long junctionId, string streamName, string remoteAddress, int remoteAddressPort, string multicastSenderIp) in inbound)
        {
            (long instanceId, string instanceName) = instanceById[junctionId];
            Add(remoteAddress, remoteAddressPort, AddressSuggestionKind.Inbound, instanceId, instanceName, streamName);
            // The multicast sender is added without a port and is skipped when empty.
            Add(multicastSenderIp, null, AddressSuggestionKind.InboundSender, instanceId, instanceName, streamName);
        }

        foreach ((long junctionId, string streamName, List<(string IpAddress, int Port)> destinations) in outbound)
        {
            (long instanceId, string instanceName) = instanceById[junctionId];
            // Each destination becomes its own suggestion with its own port.
            foreach ((string ipAddress, int port) in destinations)
            {
                Add(ipAddress, port, AddressSuggestionKind.Outbound, instanceId, instanceName, streamName);
            }
        }

        foreach ((long junctionId, string streamName, string sourceIpAddress, int sourcePort, string multicastSenderIp, List<(string IpAddress, int Port)> destinations) in forwarding)
        {
            (long instanceId, string instanceName) = instanceById[junctionId];
            Add(sourceIpAddress, sourcePort, AddressSuggestionKind.ForwardingSource, instanceId, instanceName, streamName);
            foreach ((string ipAddress, int port) in destinations)
            {
                Add(ipAddress, port, AddressSuggestionKind.ForwardingDestination, instanceId, instanceName, streamName);
            }

            // The sender follows the destinations, which only affects where it appears in the
            // result.
            Add(multicastSenderIp, null, AddressSuggestionKind.ForwardingSender, instanceId, instanceName, streamName);
        }

        foreach ((long junctionId, string streamName, string receiveAddress, int receivePort, string sendAddress, int sendPort, string multicastSenderIp) in duplex)
        {
            (long instanceId, string instanceName) = instanceById[junctionId];
            // A duplex stream can give up to three suggestions: receive, send and sender.
            Add(receiveAddress, receivePort, AddressSuggestionKind.DuplexReceive, instanceId, instanceName, streamName);
            Add(sendAddress, sendPort, AddressSuggestionKind.DuplexSend, instanceId, instanceName, streamName);
            Add(multicastSenderIp, null, AddressSuggestionKind.DuplexSender, instanceId, instanceName, streamName);
        }

        // The list is in the order of the Add calls that passed the filters.
        return result;
    }
}
