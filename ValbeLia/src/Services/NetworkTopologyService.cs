/*
 * Builds a network topology report from stored configurations, their instance links, intramesh
 * clusters and stream rows, plus a short concurrent gRPC read of each instance. BuildAsync loads
 * the database rows first, then starts one ReadLive per instance and waits for all of them. It
 * then turns everything into core, group and stream inputs and hands them to
 * NetworkTopologyBuilder.Build. LoadStreams expands each stream family into one input per
 * receiving side or destination. Finished reports go into a static cache keyed by configuration
 * id, so every instance of the service shares it.
 */
using System.Collections.Concurrent;
using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Compatibility;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

/// <summary>
/// Composes the current network topology report from persisted configuration
/// plus fresh gRPC reads of each configured core. A core that is stopped or
/// unreachable contributes no live data.
/// Reports are cached briefly per configuration so repeated requests do not
/// re-read every core each time.
/// </summary>
public class NetworkTopologyService
{
	private readonly AppDbContext _context;
	private readonly AtherInstanceManager _instances;
	private readonly CoreCapabilityRegistry _capabilities;
	private readonly ILogger<NetworkTopologyService> _logger;

	private static readonly TimeSpan CacheFor = TimeSpan.FromSeconds(30);
	/// <summary>
	/// Shared by every service instance because it is static. Key 0 stands for the
	/// all-configurations report, and each value keeps the time it was written so BuildAsync can
	/// check its age.
	/// </summary>
	private static readonly ConcurrentDictionary<long, (DateTimeOffset at, NetworkTopologyDto value)> Cache = new();
	/// <summary>
	/// Upper bound for the whole batch of live calls to one instance, because ReadLive gives all of
	/// its calls a single linked token.
	/// </summary>
	private static readonly TimeSpan LiveTimeout = TimeSpan.FromSeconds(3);

	/// <summary>
	/// Result of one instance's live read. Online is false only when no live client exists, and the
	/// nullable parts are null whenever the matching call was skipped or failed.
	/// </summary>
	private sealed record LiveRead(long InstanceId, bool Online, NetworkCoreLive? Live,
		GetMeshStateResponse? MeshState, GetFailoverStatusResponse? Failover);

	public NetworkTopologyService(AppDbContext context, AtherInstanceManager instances,
		CoreCapabilityRegistry capabilities, ILogger<NetworkTopologyService> logger)
	{
		_context = context;
		_instances = instances;
		_capabilities = capabilities;
		_logger = logger;
	}

	public async Task<NetworkTopologyDto?> BuildAsync(long? configurationId, bool refresh,
		CancellationToken cancellationToken)
	{
		// The report is independent of presentation, so it is cached per
		// configuration and shared across sessions for a short window.
		long cacheKey = configurationId ?? 0;
		// A refresh skips the cache lookup but still stores its result, so the next non-refresh
		// call within 30 seconds gets the fresh report.
		if (!refresh && Cache.TryGetValue(cacheKey, out var cached) && (DateTimeOffset.UtcNow - cached.at) < CacheFor)
		{
			return cached.value;
		}

		// A null id selects every configuration, ordered by name. A given id selects at most one
		// row.
		var configurations = await _context.AudioNetworkConfiguration
			.AsNoTracking()
			.Where(c => configurationId == null || c.Id == configurationId)
			.OrderBy(c => c.Name)
			.Select(c => new { Id = c.Id!.Value, c.Name, c.IntrameshEnabled })
			.ToListAsync(cancellationToken);
		// An unknown configuration returns null and writes nothing to the cache.
		if (configurationId != null && configurations.Count == 0)
		{
			return null;
		}
		var configurationIds = configurations.Select(c => c.Id).ToList();

		var junctions = await _context.AtherInstanceAudioNetworkConfiguration
			.AsNoTracking()
			.Where(j => configurationIds.Contains(j.AudioNetworkConfigurationModelId))
			.Select(j => new
			{
				Id = j.Id.Value,
				ConfigurationId = j.AudioNetworkConfigurationModelId,
				InstanceId = j.AtherInstanceModelId
			})
			.ToListAsync(cancellationToken);

		// The all-configurations report includes every instance, even ones linked to no
		// configuration. A single-configuration report includes only instances linked to it.
		var instanceIds = (configurationId == null
			? await _context.AtherInstance.AsNoTracking().Select(i => i.Id!.Value).ToListAsync(cancellationToken)
			: junctions.Select(j => j.InstanceId).Distinct().ToList());

		var instances = await _context.AtherInstance
			.AsNoTracking()
			.Include(i => i.NetworkInterfaces)
			.Where(i => instanceIds.Contains(i.Id!.Value))
			.OrderBy(i => i.Name)
			.ToListAsync(cancellationToken);

		// Maps each instance to its distinct configuration ids. Instances without links are absent
		// and get an empty list later.
		var configsByInstance = junctions
			.GroupBy(j => j.InstanceId)
			.ToDictionary(g => g.Key, g => (IReadOnlyList<long>)g.Select(j => j.ConfigurationId).Distinct().ToList());

		var ptp = _instances.GetAllPtpStates();

		// Member lists hold instance ids, which may include instances not linked to the cluster's
		// configuration. Those are filtered out when the groups are built.
		var clusters = await _context.IntrameshCluster
			.AsNoTracking()
			.Where(c => configurationIds.Contains(c.AudioNetworkConfigurationModelId))
			.Select(c => new
			{
				ConfigurationId = c.AudioNetworkConfigurationModelId,
				c.Name,
				Members = c.Members.Select(m => m.AtherInstanceModelId).ToList()
			})
			.ToListAsync(cancellationToken);

		// Only instances in some cluster get the mesh, device and failover calls in ReadLive.
		var intrameshInstances = clusters.SelectMany(c => c.Members).ToHashSet();

		// All instances are read concurrently, so the live phase takes about as long as the
		// slowest one, which is capped by LiveTimeout. Instance ids are primary keys, so the
		// dictionary keys are unique.
		var liveTasks = instances.Select(m => ReadLive(m.Id!.Value, intrameshInstances.Contains(m.Id!.Value), cancellationToken));
		var liveReads = await Task.WhenAll(liveTasks);
		var liveById = liveReads.ToDictionary(r => r.InstanceId);

		var coreInputs = instances.Select(m =>
		{
			long instanceId = m.Id!.Value;
			var live = liveById[instanceId];
			// A missing interface collection becomes an empty list, both for the address pairs and
			// for the multicast facts.
			return new NetworkCoreInput(
				instanceId,
				m.Name,
				live.Online,
				configsByInstance.GetValueOrDefault(instanceId) ?? Array.Empty<long>(),
				m.GrpcUri,
				m.GrpcTlsActive,
				m.RpcPort,
				m.SipPort,
				m.MeshCoreId,
				m.PublicIpAddress,
				m.PtpInterfaceAddress,
				m.AudioInterfaceAddress,
				m.PtpDomain,
				m.IgnoreMasterClock,
				m.SdpAddress,
				m.SdpPort,
				m.MulticastTtl,
				m.AudioDscp,
				m.VideoDscp,
				m.NmosEnabled,
				m.NmosPort,
				m.NmosEventsPort,
				m.NmosControllerEnabled,
				m.NmosControllerFacadePort,
				(m.NetworkInterfaces ?? new List<AtherInstanceNetworkInterfaceModel>())
					.Select(i => (i.InterfaceName, i.IpAddress)).ToList(),
				ptp.GetValueOrDefault(instanceId),
				live.Live,
				(m.NetworkInterfaces ?? new List<AtherInstanceNetworkInterfaceModel>())
					.Select(i => new MulticastInterfaceFact(i.InterfaceName, i.IpAddress, i.MulticastCapable))
					.ToList(),
				m.CloudPlatform);
		}).ToList();

		// Only the first live read whose failover response has at least one group is used. Its
		// distinct non-blank virtual IPs are attached to every cluster group below.
		var failover = liveReads.Select(r => r.Failover).FirstOrDefault(f => f?.Groups?.Count > 0);
		var vips = failover == null
			? new List<string>()
			: failover.Groups.Select(g => g.Group?.VirtualIp)
				.Where(v => !string.IsNullOrWhiteSpace(v)).Select(v => v!).Distinct().ToList();

		// Each configuration gives one non-intramesh group of its linked instances. Each cluster
		// then adds a group named after its configuration and cluster, for example "Studio · A".
		var groups = configurations
			.Select(c => new NetworkGroupInput(c.Id, c.Name, false,
				junctions.Where(j => j.ConfigurationId == c.Id)
					.Select(j => j.InstanceId).Distinct().ToList(),
				Array.Empty<string>()))
			.Concat(clusters.Select(cluster =>
			{
				// The clusters query was filtered to the loaded configuration ids, so First always
				// finds a match.
				var configuration = configurations.First(c => c.Id == cluster.ConfigurationId);
				var catcherIds = junctions
					.Where(j => j.ConfigurationId == configuration.Id)
					.Select(j => j.InstanceId)
					.ToHashSet();

				return new NetworkGroupInput(
					configuration.Id,
					configuration.Name + " · " + cluster.Name,
					true,
					cluster.Members.Where(catcherIds.Contains).Distinct().ToList(),
					vips);
			}))
			.ToList();

		var junctionList = junctions.Select(j => (j.Id, j.InstanceId, j.ConfigurationId)).ToList();
		var streams = await LoadStreams(junctionList, cancellationToken);

		var meshStates = liveReads.Select(r => r.MeshState).OfType<GetMeshStateResponse>().ToList();
		// configurations[0] exists here because an empty result for a given id already returned
		// null.
		var report = NetworkTopologyBuilder.Build(coreInputs, groups, streams, meshStates,
			configurationId, configurationId == null ? null : configurations[0].Name, DateTimeOffset.UtcNow);

		// The timestamp is taken after the build, so the 30-second window starts when the report
		// is stored.
		Cache[cacheKey] = (DateTimeOffset.UtcNow, report);
		return report;
	}

	// One query per stream family, each constrained to the report's catchers.
	// Each stored duplex row expands into its two halves.
	private async Task<List<NetworkStreamInput>> LoadStreams(
		List<(long Id, long InstanceId, long ConfigurationId)> junctions, CancellationToken cancellationToken)
	{
		// Every row below is filtered to these junction ids, so each byId lookup finds its entry.
		var byId = junctions.ToDictionary(j => j.Id);
		var ids = junctions.Select(j => j.Id).ToList();
		var streams = new List<NetworkStreamInput>();

		var inbound = await _context.InboundStream.AsNoTracking()
			.Where(s => ids.Contains(s.AtherInstanceAudioNetworkConfigurationModelId))
			.Select(s => new
			{
				s.Id, Junction = s.AtherInstanceAudioNetworkConfigurationModelId, s.StreamName, s.RemoteAddress, s.RemoteAddressPort,
				Transport = s.TransportProtocol ?? "Udp", s.TcpRole, s.MulticastSenderIp, s.Codec,
				Channels = s.ChannelConfiguration.Count, s.Enabled, s.SecurityJson
			}).ToListAsync(cancellationToken);
		// One input per inbound stream. A non-positive channel count becomes null, meaning
		// unknown.
		foreach (var s in inbound)
		{
			var j = byId[s.Junction];
			streams.Add(new NetworkStreamInput(NetworkStreamEntity.Inbound, s.Id, null, j.InstanceId, j.ConfigurationId,
				s.StreamName, false, s.RemoteAddress, s.RemoteAddressPort, s.Transport, s.TcpRole, s.MulticastSenderIp,
				s.Codec, s.Channels <= 0 ? null : s.Channels, s.Enabled, StreamSecrets.Method(s.SecurityJson)));
		}

		var outbound = await _context.OutboundStream.AsNoTracking()
			.Where(s => ids.Contains(s.AtherInstanceAudioNetworkConfigurationModelId))
			.Select(s => new
			{
				s.Id, Junction = s.AtherInstanceAudioNetworkConfigurationModelId, s.StreamName, s.Codec, s.Enabled,
				Destinations = s.DestinationAddresses.Select(d => new { d.Id, d.IpAddress, d.Port, d.TransportProtocol, d.TcpRole, d.SecurityJson }).ToList()
			}).ToListAsync(cancellationToken);
		// Outbound streams give one input per destination with the flag set to true. A stream with
		// no destinations adds nothing.
		foreach (var s in outbound)
		{
			var j = byId[s.Junction];
			foreach (var destination in s.Destinations)
			{
				streams.Add(new NetworkStreamInput(NetworkStreamEntity.Outbound, s.Id, destination.Id, j.InstanceId, j.ConfigurationId,
					s.StreamName, true, destination.IpAddress, destination.Port, destination.TransportProtocol, destination.TcpRole,
					null, s.Codec, null, s.Enabled, StreamSecrets.Method(destination.SecurityJson)));
			}
		}

		var forwarding = await _context.PacketForwardingStream.AsNoTracking()
			.Where(s => ids.Contains(s.AtherInstanceAudioNetworkConfigurationModelId))
			.Select(s => new
			{
				s.Id, Junction = s.AtherInstanceAudioNetworkConfigurationModelId, s.StreamName, s.SourceIpAddress, s.SourcePort,
				s.TransportProtocol, s.TcpRole, s.MulticastSenderIp, s.PlcCodec, s.PlcNumberOfChannels, s.Enabled, s.SecurityJson,
				Destinations = s.DestinationAddresses.Select(d => new { d.Id, d.IpAddress, d.Port, d.TransportProtocol, d.TcpRole, d.SecurityJson }).ToList()
			}).ToListAsync(cancellationToken);
		// A forwarding stream adds its source row first, then one row per destination. A
		// destination without its own transport inherits the stream's transport.
		foreach (var s in forwarding)
		{
			var j = byId[s.Junction];
			int? channels = s.PlcNumberOfChannels <= 0 ? null : s.PlcNumberOfChannels;
			streams.Add(new NetworkStreamInput(NetworkStreamEntity.PacketForwarding, s.Id, null, j.InstanceId, j.ConfigurationId,
				s.StreamName, false, s.SourceIpAddress, s.SourcePort, s.TransportProtocol, s.TcpRole, s.MulticastSenderIp, s.PlcCodec, channels,
				s.Enabled, StreamSecrets.Method(s.SecurityJson)));
			foreach (var destination in s.Destinations)
			{
				streams.Add(new NetworkStreamInput(NetworkStreamEntity.PacketForwarding, s.Id, destination.Id, j.InstanceId, j.ConfigurationId,
					s.StreamName, true, destination.IpAddress, destination.Port, destination.TransportProtocol ?? s.TransportProtocol,
					destination.TcpRole, null, s.PlcCodec, channels, s.Enabled, StreamSecrets.Method(destination.SecurityJson)));
			}
		}

		// The catcher holds BOTH halves of a duplex: Receive is its IN, Send its OUT.
		var duplex = await _context.DuplexStream.AsNoTracking()
			.Where(s => ids.Contains(s.AtherInstanceAudioNetworkConfigurationModelId))
			.Select(s => new
			{
				s.Id, Junction = s.AtherInstanceAudioNetworkConfigurationModelId, s.StreamName, s.Codec, s.NumberOfChannels, s.Enabled,
				s.ReceiveAddress, s.ReceivePort, s.ReceiveTransportProtocol, s.ReceiveTcpRole, s.MulticastSenderIp,
				s.SendAddress, s.SendPort, s.SendTransportProtocol, s.SendTcpRole, s.ReceiveSecurityJson, s.SendSecurityJson
			}).ToListAsync(cancellationToken);
		foreach (var s in duplex)
		{
			var j = byId[s.Junction];
			int? channels = s.NumberOfChannels <= 0 ? null : s.NumberOfChannels;
			// The receive half has a null destination id and defaults to "Udp" when no transport
			// is stored.
			streams.Add(new NetworkStreamInput(NetworkStreamEntity.Duplex, s.Id, null, j.InstanceId, j.ConfigurationId,
				s.StreamName, false, s.ReceiveAddress, s.ReceivePort, s.ReceiveTransportProtocol ?? "Udp", s.ReceiveTcpRole,
				s.MulticastSenderIp, s.Codec, channels, s.Enabled, StreamSecrets.Method(s.ReceiveSecurityJson)));
			// The send half uses the stream's own id as its destination id, so both halves share
			// the same stream id but stay distinct.
			streams.Add(new NetworkStreamInput(NetworkStreamEntity.Duplex, s.Id, s.Id, j.InstanceId, j.ConfigurationId,
				s.StreamName, true, s.SendAddress, s.SendPort, s.SendTransportProtocol, s.SendTcpRole,
				null, s.Codec, channels, s.Enabled, StreamSecrets.Method(s.SendSecurityJson)));
		}

		var routingIn = await _context.StreamRoutingIncomingStream.AsNoTracking()
			.Where(s => ids.Contains(s.AtherInstanceAudioNetworkConfigurationModelId))
			.Select(s => new { s.Id, Junction = s.AtherInstanceAudioNetworkConfigurationModelId, s.StreamName, s.SourceIpAddress, s.SourcePort, s.TransportProtocol, s.Codec, s.NumberOfChannels, s.Enabled, s.SecurityJson })
			.ToListAsync(cancellationToken);
		foreach (var s in routingIn)
		{
			var j = byId[s.Junction];
			// Incoming routing rows carry no TCP role or multicast sender, so those arguments are
			// null.
			streams.Add(new NetworkStreamInput(NetworkStreamEntity.StreamRoutingIncoming, s.Id, null, j.InstanceId, j.ConfigurationId,
				s.StreamName, false, s.SourceIpAddress, s.SourcePort, s.TransportProtocol, null, null, s.Codec, s.NumberOfChannels,
				s.Enabled, StreamSecrets.Method(s.SecurityJson)));
		}

		var routingOut = await _context.StreamRoutingOutgoingStream.AsNoTracking()
			.Where(s => ids.Contains(s.AtherInstanceAudioNetworkConfigurationModelId))
			.Select(s => new
			{
				s.Id, Junction = s.AtherInstanceAudioNetworkConfigurationModelId, s.StreamName, s.Codec, s.NumberOfChannels, s.Enabled,
				Destinations = s.DestinationAddresses.Select(d => new { d.Id, d.IpAddress, d.Port, d.SecurityJson }).ToList()
			}).ToListAsync(cancellationToken);
		// Outgoing routing destinations store no transport, so each one is reported as "Udp".
		foreach (var s in routingOut)
		{
			var j = byId[s.Junction];
			foreach (var destination in s.Destinations)
			{
				streams.Add(new NetworkStreamInput(NetworkStreamEntity.StreamRoutingOutgoing, s.Id, destination.Id, j.InstanceId, j.ConfigurationId,
					s.StreamName, true, destination.IpAddress, destination.Port, "Udp", null, null, s.Codec, s.NumberOfChannels,
					s.Enabled, StreamSecrets.Method(destination.SecurityJson)));
			}
		}

		return streams;
	}

	/// <summary>
	/// A call is skipped only when a capability report exists, reflection was available, and the
	/// rpc is not listed. With no report, or without reflection, the call is attempted.
	/// </summary>
	private bool Supports(long instanceId, string rpc)
	{
		var report = _capabilities.Get(instanceId);
		return report == null || !report.ReflectionAvailable || report.Supports(rpc);
	}

	/// <summary>
	/// Returns an offline record when no live client exists. Otherwise it runs up to eight calls
	/// concurrently and folds their results into NetworkCoreLive.
	/// </summary>
	private async Task<LiveRead> ReadLive(long instanceId, bool intramesh, CancellationToken cancellationToken)
	{
		var client = _instances.GetClient(instanceId);
		if (client == null || !client.IsAlive)
		{
			return new LiveRead(instanceId, false, null, null, null);
		}

		// Links the caller's token to a 3-second timeout, so either one cancels every call below.
		using var timed = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
		timed.CancelAfter(LiveTimeout);
		var token = timed.Token;

		// Turns a skipped or failed call into null. Exception types other than these three are not
		// caught and reach Task.WhenAll.
		async Task<T?> Call<T>(string rpc, Func<Task<T>> call) where T : class
		{
			if (!Supports(instanceId, rpc))
			{
				return null;
			}

			try
			{
				return await call();
			}
			catch (Exception ex) when (ex is RpcException or OperationCanceledException or InvalidOperationException)
			{
				// Only cancellation by the caller is rethrown. A timeout or RPC error with the
				// caller still active only degrades that one value.
				if (cancellationToken.IsCancellationRequested)
				{
					throw;
				}

				_logger.LogDebug(ex, "{Rpc} failed for instance {InstanceId} while building the network report", rpc, instanceId);
				return null;
			}
		}

		var panelTask = Call("audio_worker.SystemService/GetWebPanelStatus", () => client.GetWebPanelStatus(token));
		var serverTask = Call("audio_worker.SystemService/GetServerInfo", () => client.GetServerInfo(token));
		// This client method takes no token, so WaitAsync stops waiting at the timeout without
		// cancelling the call itself.
		var interfacesTask = Call("audio_worker.SystemService/GetNetworkInterfaces", () => client.GetNetworkInterfaces().WaitAsync(token));
		// Reads only the first message of the stream and returns its Os, or null if the stream
		// ends at once. Disposing the call ends the stream.
		var systemTask = Call("audio_worker.SystemService/GetSystemInfoStream", async () =>
		{
			using var call = client.GetSystemInfoStream(token);
			bool any = await call.ResponseStream.MoveNext(token);
			return any ? call.ResponseStream.Current.Os : null;
		});
		var nodeTask = Call("audio_worker.IntermeshConfigurationService/GetIntermeshNodeStatus", () => client.Intermesh.GetNodeStatus(token));
		// Non-cluster instances get already-completed null tasks, so the WhenAll below stays
		// uniform.
		var devicesTask = intramesh
			? Call("audio_worker.IntermeshConfigurationService/GetIntermeshDevices", () => client.Intermesh.GetDevices(token))
			: Task.FromResult<GetIntermeshDevicesResponse?>(null);
		var meshTask = intramesh
			? Call("audio_worker.IntermeshConfigurationService/GetMeshState", () => client.Intermesh.GetMeshState(token))
			: Task.FromResult<GetMeshStateResponse?>(null);
		var failoverTask = intramesh
			? Call("audio_worker.IntermeshConfigurationService/GetFailoverStatus", () => client.Intermesh.GetFailoverStatus(token))
			: Task.FromResult<GetFailoverStatusResponse?>(null);

		await Task.WhenAll(panelTask, serverTask, interfacesTask, systemTask, nodeTask, devicesTask, meshTask, failoverTask);

		var node = nodeTask.Result;
		// A device is matched only when the node status reports a positive raft server id.
		// Otherwise device stays null.
		var device = devicesTask.Result?.Devices
			.FirstOrDefault(d => node != null && node.RaftServerId > 0 && d.RaftServerId == node.RaftServerId);
		var interfaces = interfacesTask.Result;
		var os = systemTask.Result;

		// The core id prefers a positive failover value, then a positive mesh value, else null.
		// For example, failover 0 and mesh 7 give 7. A multicast flag that is absent from the
		// response becomes null rather than false.
		var live = new NetworkCoreLive(
			panelTask.Result,
			node,
			device,
			serverTask.Result,
			os?.Hostname,
			interfaces?.Interfaces.Select(i => (i.InterfaceName, i.IpAddress)).ToList(),
			(failoverTask.Result?.CoreId is > 0 and var failoverCore) ? failoverCore :
				meshTask.Result?.CoreId is > 0 and var meshCore ? meshCore : null,
			interfaces?.Interfaces.Select(i => new MulticastInterfaceFact(
				i.InterfaceName, i.IpAddress, i.HasMulticastCapable ? i.MulticastCapable : null)).ToList(),
			os == null ? null : MulticastRisks.CloudPlatformOf(os.CloudPlatform));

		// Online is true whenever the client was alive, even if every call returned null.
		return new LiveRead(instanceId, true, live, meshTask.Result, failoverTask.Result);
	}
}
