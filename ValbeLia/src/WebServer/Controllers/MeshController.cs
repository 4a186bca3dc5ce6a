/*
 * Exposes a configuration's mesh over HTTP. It reads each core's intermesh status and changes
 * failover groups through a core's gRPC client. The configuration's cores come from the junction
 * rows in the database, ordered by name. Reads go to every core in parallel and are then handed to
 * MeshStatusBuilder. Writes pick one connected core, check that it advertises the RPC, and go
 * through Act, which turns gRPC failures into HTTP status codes. Whether a core supports a call
 * comes from the capability registry, with unknown cores given the benefit of the doubt.
 */
using Makaretu.Dns;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Compatibility;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// Runs the mesh over instances: what each core reports, and one instance
/// made the failover standby of another.
///
/// <para>Failover is within one configuration only. Cores of different
/// configurations won't pair.</para>
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
public class MeshController : ControllerBase
{
    private readonly AppDbContext _context;
    private readonly AtherInstanceManager _instances;
    /// <summary>
    /// Holds capability reports keyed by instance id. Supports reads it before every RPC.
    /// </summary>
    private readonly CoreCapabilityRegistry _capabilities;
    private readonly ILogger<MeshController> _logger;

    /// <summary>
    /// Service prefix joined with a method name to give the full name a capability report lists,
    /// for example "audio_worker.IntermeshConfigurationService/GetMeshState".
    /// </summary>
    private const string Rpc = "audio_worker.IntermeshConfigurationService/";

    public MeshController(
        AppDbContext context,
        AtherInstanceManager instances,
        CoreCapabilityRegistry capabilities,
        ILogger<MeshController> logger)
    {
        _context = context;
        _instances = instances;
        _capabilities = capabilities;
        _logger = logger;
    }

    /// <summary>
    /// The configuration's cores, each one not having to be live.
    /// </summary>
    private async Task<List<Core>> Cores(long configId, CancellationToken cancellationToken)
    {
        // Junction rows without an Id are skipped, so JunctionId is always set. The query runs
        // first, and the Core records are built in memory afterwards. Cores come back in name
        // order, and AnyConnected relies on that order when it picks the first core.
        List<Core> cores = (await _context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.AudioNetworkConfigurationModelId == configId && j.Id != null)
            .Select(j => new { j.AtherInstanceModelId, Name = j.AtherInstance!.Name, Junction = j.Id!.Value })
            .OrderBy(j => j.Name)
            .ToListAsync(cancellationToken))
            .Select(j => new Core(j.AtherInstanceModelId, j.Name, j.Junction))
            .ToList();

        return cores;
    }

    /// <summary>
    /// Whether a core answers an RPC.
    ///
    /// <para>A core with no capability report, or without reflection, counts
    /// as supporting it.</para>
    /// </summary>
    private bool Supports(long instanceId, string rpc)
    {
        CoreCapabilityReport? report = _capabilities.Get(instanceId);
        // The call is refused only when a report exists, reflection worked and the full method
        // name is missing from it. A core with no report yet, or without reflection, is treated as
        // supporting the call, and a failure then surfaces as an RPC error.
        return report == null || !report.ReflectionAvailable || report.Supports(Rpc + rpc);
    }

    /// <summary>
    /// What one core reports, each RPC on its own.
    ///
    /// <para>Each is its own call rather than one holding the rest up: a core
    /// answers what it has and the page shows what's there. A core that
    /// doesn't speak the intermesh status at all gets none of the three.</para>
    /// </summary>
    private async Task<MeshCoreReading> Read(Core core, int items, CancellationToken cancellationToken)
    {
        AudioEngineGrpcClient? client = _instances.GetClient(core.InstanceId);

        // A missing or dead client gives a reading with the first flag false and no data. The
        // stored item count is still passed, so it can be shown anyway.
        if (client == null || !client.IsAlive)
            return new MeshCoreReading(core.InstanceId, core.Name, false, true, null, null, null, null, items);

        // Node status is the gate for all three reads. A core without it gets the second flag
        // false and none of the three calls is made.
        if (!Supports(core.InstanceId, "GetIntermeshNodeStatus"))
            return new MeshCoreReading(core.InstanceId, core.Name, true, false, null, null, null, null, items);

        string? error = null;

        // Each of the three calls goes through this helper. An unsupported RPC or a failed call
        // gives null, so the other calls still run. Cancellation is not caught and ends the whole
        // request.
        async Task<T?> Read<T>(string rpc, Func<Task<T>> call) where T : class
        {
            if (!Supports(core.InstanceId, rpc)) return null;

            try
            {
                return await call();
            }
            catch (Grpc.Core.RpcException ex) when (ex.StatusCode != Grpc.Core.StatusCode.Cancelled)
            {
                _logger.LogDebug(ex, "{Rpc} failed for instance {InstanceId}", rpc, core.InstanceId);
                // The ??= keeps only the first failure's message, so a later error never
                // overwrites an earlier one in the reading.
                error ??= ex.StatusCode == Grpc.Core.StatusCode.PermissionDenied
                    ? "The core refused Admin's key for this."
                    : $"The core returned an error ({ex.StatusCode}: {ex.Status.Detail}).";
                return null;
            }
        }

        // The three calls on one core run one after another, while different cores run in parallel
        // through Task.WhenAll in Status.
        IntermeshNodeStatus? node = await Read("GetIntermeshNodeStatus", () => client.Intermesh.GetNodeStatus(cancellationToken));
        GetFailoverStatusResponse? failover = await Read("GetFailoverStatus", () => client.Intermesh.GetFailoverStatus(cancellationToken));

        GetMeshStateResponse? mesh = await Read("GetMeshState", () => client.Intermesh.GetMeshState(cancellationToken));

        return new MeshCoreReading(core.InstanceId, core.Name, true, true, error, node, failover, mesh, items);
    }

    /// <summary>Which core a mesh core is to Raft, or null when it can't say.</summary>
    private async Task<IntermeshNodeStatus?> NodeOf(Core core, CancellationToken cancellationToken)
    {
        AudioEngineGrpcClient? client = _instances.GetClient(core.InstanceId);
        // Returns null rather than throwing when the core is unreachable or unsupported. Callers
        // treat null the same as a core that has no Raft id.
        if (client == null || !client.IsAlive || !Supports(core.InstanceId, "GetIntermeshNodeStatus")) return null;

        try
        {
            return await client.Intermesh.GetNodeStatus(cancellationToken);
        }
        catch (Grpc.Core.RpcException)
        {
            return null;
        }
    }

    /// <summary>The first core of the configuration that's connected and speaks the call.</summary>
    private async Task<Core?> AnyConnected(long configId, string rpc, CancellationToken cancellationToken)
    {
        List<Core> cores = await Cores(configId, cancellationToken);

        // Checks connection and support in memory for each core in name order. It makes no call,
        // so the chosen core can still fail once Act uses it.
        return cores.FirstOrDefault(c =>
        {
            AudioEngineGrpcClient? client = _instances.GetClient(c.InstanceId);
            return client != null && client.IsAlive && Supports(c.InstanceId, rpc);
        });
    }

    /// <summary>
    /// Shared path for the write actions. It returns 503 if the via core is disconnected and 409 if
    /// the RPC isn't advertised. Otherwise it runs call, and a DTO that call returns (even one with
    /// status Invalid) goes back as a normal 200 body. Only RpcException is mapped; other
    /// exceptions propagate.
    /// </summary>
    private async Task<ActionResult<MeshActionResultDto>> Act(string rpc, Core via, Func<AudioEngineGrpcClient, Task<MeshActionResultDto>> call)
    {
        AudioEngineGrpcClient? client = _instances.GetClient(via.InstanceId);
        if (client == null || !client.IsAlive) return StatusCode(StatusCodes.Status503ServiceUnavailable, $"{via.Name} is not connected.");

        if (!Supports(via.InstanceId, rpc)) return Conflict($"{via.Name} doesn't support failover yet. Update the core to use it.");

        try
        {
            return await call(client);
        }
        catch (Grpc.Core.RpcException ex)
        {
            _logger.LogWarning(ex, "{Rpc} failed through instance {InstanceId}", rpc, via.InstanceId);

            // Maps gRPC status codes to HTTP codes. PermissionDenied and Unauthenticated become
            // 403, DeadlineExceeded becomes 504, and Unimplemented becomes the same 409 as the
            // capability check, since a core with no capability report can still lack the RPC.
            // Anything else becomes 502 with the gRPC code and detail.
            return ex.StatusCode switch
            {
                Grpc.Core.StatusCode.PermissionDenied =>
                    StatusCode(StatusCodes.Status403Forbidden,
                        $"{via.Name} needs an admin key for this. Admin's key on it isn't an admin key."),
                Grpc.Core.StatusCode.Unauthenticated =>
                    StatusCode(StatusCodes.Status403Forbidden, $"{via.Name} refused Admin's credentials."),
                Grpc.Core.StatusCode.DeadlineExceeded =>
                    StatusCode(StatusCodes.Status504GatewayTimeout, $"{via.Name} didn't answer in time."),
                Grpc.Core.StatusCode.Unimplemented =>
                    Conflict($"{via.Name} doesn't support failover yet. Update the core to use it."),
                _ => StatusCode(StatusCodes.Status502BadGateway,
                    $"{via.Name} returned an error ({ex.StatusCode}: {ex.Status.Detail})."),
            };
        }
    }

    /// <summary>
    /// A blank or whitespace error string from the core becomes null. The warnings are copied into
    /// a list.
    /// </summary>
    private static MeshActionResultDto ToDto(IntermeshActionResponse response) => new()
    {
        Status = response.Status,
        Error = string.IsNullOrWhiteSpace(response.Error) ? null : response.Error,
        Warnings = response.Warnings.ToList(),
    };

    /// <summary>Address with a network prefix: 10.0.0.50/24.</summary>
    private static bool IsAddressWithPrefix(string value)
    {
        string[] parts = value.Split('/');
        if (parts.Length == 2
            && System.Net.IPAddress.TryParse(parts[0], out System.Net.IPAddress? address)
            && int.TryParse(parts[1], out int prefix))
        {
            return prefix >= 0 && prefix <= (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? 128 : 32);
        }

        return false;
    }

    /// <summary>One of a configuration's cores and its place in it.</summary>
    private sealed record Core(long InstanceId, string Name, long JunctionId);

    /// <summary>
    /// Returns 404 before reading any core when the configuration id is unknown. A configuration
    /// with no cores gives an empty readings array to the builder.
    /// </summary>
    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("{configId:long}")]
    /// <summary>What each core of a configuration says about the mesh.</summary>
    public async Task<ActionResult<MeshStatusDto>> Status(long configId, CancellationToken cancellationToken)
    {
        if (!await _context.AudioNetworkConfiguration.AnyAsync(c => c.Id == configId, cancellationToken))
            return NotFound("This configuration doesn't exist.");

        List<Core> cores = await Cores(configId, cancellationToken);

        // What each junction holds, counted from the database rather than a
        // core's say-so: this is the number that decides whether a core is
        // empty, and only an empty core can be made a standby.
        List<long> junctions = cores.Select(c => c.JunctionId).ToList();
        // Junctions with no items have no group in this dictionary. GetValueOrDefault below turns
        // them into 0.
        Dictionary<long, int> items = await _context.AudioEntity
            .Where(e => junctions.Contains(e.AtherInstanceAudioNetworkConfigurationModelId))
            .GroupBy(e => e.AtherInstanceAudioNetworkConfigurationModelId)
            .Select(g => new { Junction = g.Key, Count = g.Count() })
            .ToDictionaryAsync(x => x.Junction, x => x.Count, cancellationToken);

        MeshCoreReading[] readings = await Task.WhenAll(cores.Select(c => Read(c, items.GetValueOrDefault(c.JunctionId), cancellationToken)));

        return ValbeLia.Services.MeshStatusBuilder.Build(readings);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{configId:long}")]
    /// <summary>Make one core the standby of another.</summary>
    public async Task<ActionResult<MeshActionResultDto>> SetFailoverGroup(long configId, [FromBody] SetFailoverGroupDto dto, CancellationToken cancellationToken)
    {
        // The checks run in order: the configuration exists, Intramesh is on, the cores differ,
        // then the hold time. Except for the existence check, all of this runs before any database
        // or gRPC work on the cores.
        AudioNetworkConfigurationModel? configuration = await _context.AudioNetworkConfiguration.FirstOrDefaultAsync(c => c.Id == configId, cancellationToken);
        if (configuration == null) return NotFound("This configuration doesn't exist.");
        if (!configuration.IntrameshEnabled) return Conflict("Turn Intramesh on for this configuration first.");
        if (dto.PrimaryInstanceId == dto.StandbyInstanceId) return BadRequest("The standby must be a different core.");
        // A null hold time passes and is later sent as 0. 400 is rejected, while 500 and 60000 are
        // accepted.
        if (dto.HoldMs is not null and (< 500 or > 60_000)) return BadRequest("The takeover time must be between 500 and 60000 ms.");

        // A blank or missing virtual IP is allowed and is sent as an empty string. Only a
        // non-empty value must pass IsAddressWithPrefix.
        string virtualIp = dto.VirtualIp?.Trim() ?? "";
        if (virtualIp.Length > 0 && !IsAddressWithPrefix(virtualIp)) return BadRequest("Enter the virtual IP as address/prefix, like 10.0.0.50/24.");

        List<Core> cores = await Cores(configId, cancellationToken);

        Core? primary = cores.FirstOrDefault(c => c.InstanceId == dto.PrimaryInstanceId);
        Core? standby = cores.FirstOrDefault(c => c.InstanceId == dto.StandbyInstanceId);

        // An instance id belonging to another configuration is not found among these cores, so it
        // fails here. This is how failover stays within one configuration.
        if (primary == null || standby == null) return BadRequest("Both cores must be in this configuration.");

        // A standby only mirrors its primary, so it must hold no items of its
        // own. The check is at the standby's junction, the same number the
        // status counts from.
        bool hasItems = await _context.AudioEntity.AnyAsync(e => e.AtherInstanceAudioNetworkConfigurationModelId == standby.JunctionId, cancellationToken);
        if (hasItems) return Conflict($"{standby.Name} has items in this configuration. A standby only mirrors its primary, so remove them first.");

        // Through the primary, with both cores' Raft numbers.
        return await Act("SetFailoverGroup", primary, async client =>
        {
            // Both Raft lookups run inside Act, after the primary's client has passed its checks.
            // The standby's own client is not required to support SetFailoverGroup, only node
            // status.
            IntermeshNodeStatus? primaryNode = await NodeOf(primary, cancellationToken);
            IntermeshNodeStatus? standbyNode = await NodeOf(standby, cancellationToken);

            // A missing node status, or a Raft server id of zero or less, counts as not running
            // Raft. The request then returns an Invalid result with 200 instead of calling the
            // core.
            if (primaryNode == null || primaryNode.RaftServerId <= 0 || standbyNode == null || standbyNode.RaftServerId <= 0)
            {
                return new MeshActionResultDto
                {
                    Status = AudioActionStatus.Invalid,
                    Error = "Both cores must be running Raft in the mesh.",
                };
            }

            // The group is keyed by the primary's Raft id, which fills both CoreId and
            // PrimaryInstanceId. Admin's instance ids are never sent to the core.
            FailoverGroup group = new()
            {
                CoreId = primaryNode.RaftServerId,
                PrimaryInstanceId = primaryNode.RaftServerId,
                StandbyInstanceId = standbyNode.RaftServerId,
                HoldMs = dto.HoldMs ?? 0,
                VirtualIp = virtualIp,
            };

            IntermeshActionResponse response = await client.Intermesh.SetFailoverGroup(group, cancellationToken);
            _logger.LogWarning("{User} made {Standby} the standby of {Primary}: {Status} {Error}",
                User.Identity?.Name, standby.Name, primary.Name, response.Status, response.Error);
            return ToDto(response);
        });
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{configId:long}")]
    /// <summary>Remove the failover group of a mesh core.</summary>
    public async Task<ActionResult<MeshActionResultDto>> RemoveFailoverGroup(long configId, [FromBody] RemoveFailoverGroupDto dto, CancellationToken cancellationToken)
    {
        // Goes through the first connected core in name order that advertises the call. The core
        // id from the body is passed to it as given.
        Core? via = await AnyConnected(configId, "RemoveFailoverGroup", cancellationToken);
        if (via == null) return StatusCode(StatusCodes.Status503ServiceUnavailable, "No core of this configuration is connected.");

        return await Act("RemoveFailoverGroup", via, async client =>
        {
            IntermeshActionResponse response = await client.Intermesh.RemoveFailoverGroup(dto.CoreId, cancellationToken);
            _logger.LogWarning("{User} removed the failover group of mesh core {CoreId}: {Status} {Error}",
                User.Identity?.Name, dto.CoreId, response.Status, response.Error);
            return ToDto(response);
        });
    }

    /// <summary>
    /// Makes the target core the active one for dto.CoreId's group. The target must belong to this
    /// configuration. The request can go through any connected core, which need not be the target,
    /// but the target must answer node status so its Raft id can be sent.
    /// </summary>
    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{configId:long}")]
    public async Task<ActionResult<MeshActionResultDto>> SwitchActive(long configId, [FromBody] SwitchActiveDto dto, CancellationToken cancellationToken)
    {
        List<Core> cores = await Cores(configId, cancellationToken);

        Core? target = cores.FirstOrDefault(c => c.InstanceId == dto.InstanceId);
        if (target == null) return BadRequest("That core isn't in this configuration.");

        // Through any connected core of the configuration.
        Core? via = await AnyConnected(configId, "SwitchActive", cancellationToken);
        if (via == null) return StatusCode(StatusCodes.Status503ServiceUnavailable, "No core of this configuration is connected.");

        return await Act("SwitchActive", via, async client =>
        {
            // Only the target's Raft id is looked up. dto.CoreId is already a mesh core id and is
            // passed through unchanged.
            IntermeshNodeStatus? targetNode = await NodeOf(target, cancellationToken);
            if (targetNode == null || targetNode.RaftServerId <= 0)
            {
                return new MeshActionResultDto
                {
                    Status = AudioActionStatus.Invalid,
                    Error = $"{target.Name} isn't reachable in the mesh, so it can't take over.",
                };
            }

            IntermeshActionResponse response = await client.Intermesh.SwitchActive(dto.CoreId, targetNode.RaftServerId, cancellationToken);
            _logger.LogWarning("{User} switched mesh core {CoreId} to {Target}: {Status} {Error}",
                User.Identity?.Name, dto.CoreId, target.Name, response.Status, response.Error);
            return ToDto(response);
        });
    }
}
