/*
 * Serves one intramesh cluster's autoscale page and its policy editor. GetCluster merges three
 * sources: the stored AutoscalePolicy row or an unsaved default, the AutoscalerService's in-memory
 * Status for the cluster's cores and reason, and the ten newest ScaleOperation rows. SavePolicy
 * checks that the cluster exists, then runs Validate, and creates or updates the cluster's policy
 * row. When it saves, it trims the Kubernetes names and keeps only positive per-core licence
 * quantities. Validate returns the message for the first rule broken, or null when all hold.
 */
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Services.Autoscale;
using ValbeLia.Services.Licensing;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// The cores that make up one audio-network configuration's cluster: the autoscaler policy for it,
/// the cores and what the autoscaler is doing with them, and the last changes it has made.
/// </summary>
[ApiController]
[Route("api/[controller]")]
public class AutoscaleController : ControllerBase
{
    private readonly AppDbContext _context;
    private readonly AutoscalerService _autoscaler;

    public AutoscaleController(AppDbContext context, AutoscalerService autoscaler)
    {
        _context = context;
        _autoscaler = autoscaler;
    }

    /// <summary>
    /// Kubernetes DNS-1123 label shape: lowercase letters, digits and hyphens, starting and ending
    /// with a letter or digit. For example, "audio-core" matches, while "-core" and "Core" do not.
    /// The 63-character limit is checked separately in Validate.
    /// </summary>
    private static readonly Regex Dns1123Label =
        new Regex(@"^[a-z0-9]([-a-z0-9]*[a-z0-9])?$", RegexOptions.Compiled);

    /// <summary>A cluster's policy, its cores and the last changes it has made, for the page that shows it.</summary>
    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("{clusterId:long}")]
    public async Task<ActionResult<AutoscaleClusterDto>> GetCluster(long clusterId, CancellationToken cancellationToken)
    {
        // An unknown cluster id gives 404 before any policy or status is read.
        var exists = await _context.IntrameshCluster.AnyAsync(c => c.Id == clusterId, cancellationToken);
        if (!exists)
        {
            return NotFound();
        }

        // No policy yet: the defaults, so the page has something to edit and save.
        var policy = await _context.AutoscalePolicy.AsNoTracking()
            .FirstOrDefaultAsync(p => p.IntrameshClusterModelId == clusterId, cancellationToken)
            ?? new AutoscalePolicyModel { Id = null, IntrameshClusterModelId = clusterId };

        // Status is read once, so the Kubernetes flag, the leader and the cluster entry all come
        // from the same object.
        var status = _autoscaler.Status;
        // A cluster absent from the status gives null, and the DTO then shows not provisioning, no
        // reason, no last scale time and no cores.
        var cluster = status.Clusters.FirstOrDefault(c => c.ClusterId == clusterId);
        // The ten operations with the highest Id, highest first.
        var operations = await _context.ScaleOperation.AsNoTracking()
            .Where(o => o.IntrameshClusterModelId == clusterId)
            .OrderByDescending(o => o.Id)
            .Take(10)
            .ToListAsync(cancellationToken);

        // A null operation Id is sent as 0.
        return new AutoscaleClusterDto
        {
            Policy = ToDto(policy),
            KubernetesAvailable = status.KubernetesAvailable,
            Leader = status.Leader,
            Provisioning = cluster?.Provisioning ?? false,
            Reason = cluster?.Reason,
            LastScaleAt = cluster?.LastScaleAt,
            Cores = (cluster?.Cores ?? Array.Empty<AutoscaleCoreStatus>())
                .Select(c => new AutoscaleCoreDto
                {
                    InstanceId = c.InstanceId,
                    Name = c.Name,
                    Ordinal = c.Ordinal,
                    Cpu = c.Cpu,
                    Memory = c.Memory,
                    Connections = c.Connections,
                    Accepting = c.Accepting,
                    Busy = c.Busy,
                    Reporting = c.Reporting,
                    PublicUrl = c.PublicUrl,
                })
                .ToList(),
            Operations = operations.Select(o => new ScaleOperationDto
            {
                Id = o.Id ?? 0,
                PodName = o.PodName,
                Step = o.Step,
                Reason = o.Reason,
                Error = o.Error,
                StartedAt = o.StartedAt,
                FinishedAt = o.FinishedAt,
            }).ToList(),
        };
    }

    /// <summary>Set how the cluster's cores are scaled.</summary>
    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPut("{clusterId:long}")]
    public async Task<IActionResult> SavePolicy(long clusterId, [FromBody] AutoscalePolicyDto dto, CancellationToken cancellationToken)
    {
        var exists = await _context.IntrameshCluster.AnyAsync(c => c.Id == clusterId, cancellationToken);
        if (!exists)
        {
            return NotFound();
        }

        // Validation runs before the policy is loaded, so a rejected body never touches a tracked
        // entity.
        var problem = Validate(dto);
        if (problem != null)
        {
            return BadRequest(problem);
        }

        // Loaded with tracking, unlike in GetCluster, so the assignments below are saved by
        // SaveChangesAsync.
        var policy = await _context.AutoscalePolicy
            .FirstOrDefaultAsync(p => p.IntrameshClusterModelId == clusterId, cancellationToken);
        if (policy == null)
        {
            // With no row yet, a new one is added and the save inserts it; otherwise the existing
            // row is updated.
            policy = new AutoscalePolicyModel { Id = null, IntrameshClusterModelId = clusterId };
            _context.AutoscalePolicy.Add(policy);
        }

        policy.Enabled = dto.Enabled;
        policy.CpuThresholdPercent = dto.CpuThresholdPercent;
        policy.MemoryThresholdPercent = dto.MemoryThresholdPercent;
        policy.SustainSeconds = dto.SustainSeconds;
        policy.CooldownSeconds = dto.CooldownSeconds;
        policy.MinReplicas = dto.MinReplicas;
        policy.MaxReplicas = dto.MaxReplicas;
        // Validate tested the trimmed names, so the trimmed form is what gets stored.
        policy.Namespace = dto.Namespace.Trim();
        policy.StatefulSetName = dto.StatefulSetName.Trim();
        policy.HeadlessServiceName = dto.HeadlessServiceName.Trim();
        policy.GrpcPort = dto.GrpcPort;
        policy.WebPortBase = dto.WebPortBase;
        policy.Exposure = dto.Exposure;
        // A blank or whitespace host is stored as null.
        policy.PublicHost = string.IsNullOrWhiteSpace(dto.PublicHost) ? null : dto.PublicHost.Trim();
        // A null dictionary counts as empty. Only keys listed in LicenseItems.PerCore with
        // quantities above zero reach CleanAllocation. For example, {X: 2, Y: 0} keeps only X, and
        // only if X is a per-core item.
        var newCore = LicenseItems.CleanAllocation((dto.NewCoreLicence ?? new Dictionary<string, int>())
            .Where(q => LicenseItems.PerCore.Contains(q.Key) && q.Value > 0));
        // An empty allocation is stored as null rather than as a serialized empty set.
        policy.NewCoreLicence = newCore.Count == 0 ? null : LicensePoolService.SerializeSet(newCore);
        policy.UpdatedAt = DateTimeOffset.UtcNow;

        await _context.SaveChangesAsync(cancellationToken);
        return NoContent();
    }

    private static string? Validate(AutoscalePolicyDto dto)
    {
        // Both bounds are inclusive: 1 and 100 pass, while 0 and 101 fail.
        if (dto.CpuThresholdPercent is < 1 or > 100 || dto.MemoryThresholdPercent is < 1 or > 100)
        {
            return "Thresholds must be from 1 to 100 percent.";
        }
        if (dto.SustainSeconds is < 1 or > 600)
        {
            return "The time over the threshold must be from 1 to 600 seconds.";
        }
        if (dto.CooldownSeconds is < 10 or > 86400)
        {
            return "The time between scale-ups must be from 10 seconds to a day.";
        }
        // MinReplicas must be at least 1, and MaxReplicas must lie between MinReplicas and 100.
        if (dto.MinReplicas < 1 || dto.MaxReplicas < dto.MinReplicas || dto.MaxReplicas > 100)
        {
            return "The most cores must be at least the fewest, which must be at least 1 (and at most 100 cores).";
        }
        foreach (var (label, value) in new[]
        {
            ("namespace", dto.Namespace),
            ("StatefulSet", dto.StatefulSetName),
            ("headless service", dto.HeadlessServiceName),
        })
        {
            // Names are tested after trimming, so surrounding spaces pass here and are stripped on
            // save.
            if (string.IsNullOrWhiteSpace(value) || value.Trim().Length > 63 || !Dns1123Label.IsMatch(value.Trim()))
            {
                return $"The {label} name must be a Kubernetes name: lowercase letters, digits and '-'.";
            }
        }
        if (dto.GrpcPort is < 1 or > 65535)
        {
            return "The gRPC port must be from 1 to 65535.";
        }
        // Each replica up to MaxReplicas takes one web port counting up from WebPortBase. For
        // example, a base of 30000 with 5 replicas uses 30000 to 30004.
        var lastPort = dto.WebPortBase + dto.MaxReplicas - 1;
        // Only NodePort exposure is held to the 30000-32767 range; with a base of 32765 and 5
        // replicas, the last port is 32769 and the policy is rejected.
        if (dto.Exposure == CoreExposure.NodePort && (dto.WebPortBase < 30000 || lastPort > 32767))
        {
            return $"With NodePort, the cores' ports ({dto.WebPortBase}-{lastPort}) must be within Kubernetes' NodePort range, 30000-32767.";
        }
        // This general range applies to every exposure, and a NodePort policy that passed the
        // check above already meets it.
        if (dto.WebPortBase is < 1 || lastPort > 65535)
        {
            return "The cores' ports must be from 1 to 65535.";
        }
        return null;
    }

    /// <summary>
    /// Maps the stored policy to the DTO the page edits, including an unsaved default built in
    /// GetCluster. A null result from LicenseItems.Parse becomes an empty dictionary.
    /// </summary>
    private static AutoscalePolicyDto ToDto(AutoscalePolicyModel p) => new()
    {
        ClusterId = p.IntrameshClusterModelId,
        Enabled = p.Enabled,
        CpuThresholdPercent = p.CpuThresholdPercent,
        MemoryThresholdPercent = p.MemoryThresholdPercent,
        SustainSeconds = p.SustainSeconds,
        CooldownSeconds = p.CooldownSeconds,
        MinReplicas = p.MinReplicas,
        MaxReplicas = p.MaxReplicas,
        Namespace = p.Namespace,
        StatefulSetName = p.StatefulSetName,
        HeadlessServiceName = p.HeadlessServiceName,
        GrpcPort = p.GrpcPort,
        WebPortBase = p.WebPortBase,
        Exposure = p.Exposure,
        PublicHost = p.PublicHost,
        // The licence items the new cores are given, by what each is for.
        NewCoreLicence = (LicenseItems.Parse(p.NewCoreLicence) ?? new Dictionary<string, int>())
            .ToDictionary(k => k.Key, k => k.Value),
    };
}
