/*
 * Serves and saves the autoscale policy of one cluster. The GET joins three sources: the stored
 * policy (or an unsaved default when none is stored), the autoscaler service's live status for
 * that cluster, and its ten newest scale operations. The PUT checks that the cluster exists, then
 * runs Validate, then writes the DTO onto the cluster's policy row through Apply, creating the row
 * first if needed. Validate must run before Apply, because Apply trims the three Kubernetes names
 * without any null check. ToDto converts back for reads and turns the stored annotation and
 * licence text into dictionaries.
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

[ApiController]
[Route("api/[controller]")]
public class AutoscaleController : ControllerBase
{
    private AppDbContext _context;
    private AutoscalerService _autoscaler;

    public AutoscaleController(AppDbContext context, AutoscalerService autoscaler)
    {
        _context = context;
        _autoscaler = autoscaler;
    }

    /// <summary>
    /// Matches a DNS-1123 label: it must start and end with a lowercase letter or digit, with '-'
    /// allowed only inside. So "core-1" passes, while "-core", "core-" and "Core" fail. The
    /// 63-character limit is checked separately in Validate.
    /// </summary>
    private static readonly Regex Dns1123Label = new(@"^[a-z0-9]([-a-z0-9]*[a-z0-9])?$");

    [Authorize(Policy = PermissionGroups.AudioNetworkConfigurations + Access.ReadSuffix)]
    [HttpGet("{clusterId:long}")]
    public async Task<ActionResult<AutoscaleClusterDto>> GetCluster(long clusterId, CancellationToken cancellationToken)
    {
        // The existence check comes first, so an unknown cluster id gives 404 instead of a default
        // policy.
        var exists = await _context.IntrameshCluster.AnyAsync(c => c.Id == clusterId, cancellationToken);
        if (exists == false)
        {
            return NotFound();
        }

        // With no stored row, a new model with Id null stands in, so the client sees the model's
        // default values; nothing is saved on this path.
        var policy = await _context.AutoscalePolicy
            .AsNoTracking()
            .FirstOrDefaultAsync(p => p.IntrameshClusterModelId == clusterId, cancellationToken)
            ?? new AutoscalePolicyModel { Id = null, IntrameshClusterModelId = clusterId };

        // Status is read once into a local, so KubernetesAvailable, Leader and the cluster entry
        // all come from the same object.
        var status = _autoscaler.Status;
        // This is null when the status has no entry for the cluster. The DTO then reports
        // Provisioning false, a null Reason and LastScaleAt, and an empty Cores list.
        var cluster = status.Clusters.FirstOrDefault(c => c.ClusterId == clusterId);
        // Newest first by Id, limited to ten rows.
        var operations = await _context.ScaleOperation
            .AsNoTracking()
            .Where(o => o.IntrameshClusterModelId == clusterId)
            .OrderByDescending(o => o.Id)
            .Take(10)
            .ToListAsync(cancellationToken);

        // An operation whose Id is null is reported with Id 0.
        return new AutoscaleClusterDto
        {
            Policy = ToDto(policy),
            KubernetesAvailable = status.KubernetesAvailable,
            Leader = status.Leader,
            Provisioning = cluster?.Provisioning ?? false,
            Reason = cluster?.Reason,
            LastScaleAt = cluster?.LastScaleAt,
            Cores = (cluster?.Cores ?? []).Select(c => new AutoscaleCoreDto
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
            }).ToList(),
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

    [Authorize(Policy = PermissionGroups.AudioNetworkConfigurations + Access.WriteSuffix)]
    [HttpPut("{clusterId:long}")]
    public async Task<IActionResult> SavePolicy(long clusterId, [FromBody] AutoscalePolicyDto dto, CancellationToken cancellationToken)
    {
        // The cluster check runs before validation, so an unknown cluster gives 404 even when the
        // body is invalid.
        var exists = await _context.IntrameshCluster.AnyAsync(c => c.Id == clusterId, cancellationToken);
        if (exists == false)
        {
            return NotFound();
        }

        var invalid = Validate(dto);
        if (invalid != null)
        {
            return BadRequest(invalid);
        }

        // This query is tracked, unlike the one in GetCluster, so the changes Apply makes are
        // written by SaveChangesAsync.
        var policy = await _context.AutoscalePolicy
            .FirstOrDefaultAsync(p => p.IntrameshClusterModelId == clusterId, cancellationToken);
        if (policy == null)
        {
            // Adding the new model to the context makes SaveChangesAsync insert it instead of
            // updating.
            policy = new AutoscalePolicyModel { Id = null, IntrameshClusterModelId = clusterId };
            _context.AutoscalePolicy.Add(policy);
        }

        Apply(policy, dto);
        await _context.SaveChangesAsync(cancellationToken);
        return NoContent();
    }

    /// <summary>
    /// Overwrites every policy field from the DTO. The three Kubernetes names are trimmed, and
    /// blank PublicHost or LoadBalancerClass values become null. For the per-core licence, only
    /// keys in LicenseItems.PerCore with a count above zero are kept and then passed through
    /// CleanAllocation; an empty result is stored as null. UpdatedAt is stamped on every save.
    /// </summary>
    internal static void Apply(AutoscalePolicyModel policy, AutoscalePolicyDto dto)
    {
        policy.Enabled = dto.Enabled;
        policy.CpuThresholdPercent = dto.CpuThresholdPercent;
        policy.MemoryThresholdPercent = dto.MemoryThresholdPercent;
        policy.SustainSeconds = dto.SustainSeconds;
        policy.CooldownSeconds = dto.CooldownSeconds;
        policy.MinReplicas = dto.MinReplicas;
        policy.MaxReplicas = dto.MaxReplicas;
        policy.Namespace = dto.Namespace.Trim();
        policy.StatefulSetName = dto.StatefulSetName.Trim();
        policy.HeadlessServiceName = dto.HeadlessServiceName.Trim();
        policy.GrpcPort = dto.GrpcPort;
        policy.WebPortBase = dto.WebPortBase;
        policy.Exposure = dto.Exposure;
        policy.PublicHost = string.IsNullOrWhiteSpace(dto.PublicHost) ? null : dto.PublicHost.Trim();
        policy.ServiceAnnotations = CoreServiceTemplate.SerializeAnnotations(dto.ServiceAnnotations);
        policy.LoadBalancerClass = string.IsNullOrWhiteSpace(dto.LoadBalancerClass) ? null : dto.LoadBalancerClass.Trim();
        var newCoreLicence = LicenseItems.CleanAllocation(
            (dto.NewCoreLicence ?? []).Where(q => LicenseItems.PerCore.Contains(q.Key) && q.Value > 0));
        policy.NewCoreLicence = newCoreLicence.Count == 0 ? null : LicensePoolService.SerializeSet(newCoreLicence);
        policy.UpdatedAt = DateTimeOffset.UtcNow;
    }

    /// <summary>
    /// Returns the message of the first rule that fails, or null when all pass, so the order of the
    /// checks decides which error the client sees.
    /// </summary>
    internal static string? Validate(AutoscalePolicyDto dto)
    {
        // Both bounds are inclusive: 1 and 100 pass, 0 and 101 fail.
        if (dto.CpuThresholdPercent is < 1 or > 100 || dto.MemoryThresholdPercent is < 1 or > 100)
        {
            return "Thresholds must be from 1 to 100 percent.";
        }

        if (dto.SustainSeconds is < 1 or > 600)
        {
            return "The time over the threshold must be from 1 to 600 seconds.";
        }

        // 86400 seconds is one day.
        if (dto.CooldownSeconds is < 10 or > 86400)
        {
            return "The time between scale-ups must be from 10 seconds to a day.";
        }

        // The bounds are 1 ≤ MinReplicas ≤ MaxReplicas ≤ 100.
        if (dto.MinReplicas < 1 || dto.MaxReplicas < dto.MinReplicas || dto.MaxReplicas > 100)
        {
            return "The most cores must be at least the fewest, which must be at least 1 (and at most 100 cores).";
        }

        // Each name is trimmed before the length and pattern checks, which matches Apply. So "
        // core " passes and is stored as "core".
        var names = new (string field, string value)[]
        {
            ("namespace", dto.Namespace),
            ("StatefulSet", dto.StatefulSetName),
            ("headless service", dto.HeadlessServiceName),
        };
        foreach (var name in names)
        {
            if (string.IsNullOrWhiteSpace(name.value) || name.value.Trim().Length > 63 ||
                Dns1123Label.IsMatch(name.value.Trim()) == false)
            {
                return $"The {name.field} name must be a Kubernetes name: lowercase letters, digits and '-'.";
            }
        }

        if (dto.GrpcPort is < 1 or > 65535)
        {
            return "The gRPC port must be from 1 to 65535.";
        }

        // Each core up to MaxReplicas takes one port counted up from WebPortBase. For example,
        // base 30000 with 10 replicas ends at 30009.
        int lastWebPort = dto.WebPortBase + dto.MaxReplicas - 1;
        // NodePort services must fit the whole block inside 30000-32767, so base 32760 with 10
        // replicas (last port 32769) is rejected. Other exposures only need 1-65535.
        if (dto.Exposure == CoreExposure.NodePort)
        {
            if (dto.WebPortBase < 30000 || lastWebPort > 32767)
            {
                return $"With NodePort, the cores' ports ({dto.WebPortBase}-{lastWebPort}) must be within Kubernetes' NodePort range, 30000-32767.";
            }
        }
        else if (dto.WebPortBase < 1 || lastWebPort > 65535)
        {
            return "The cores' ports must be from 1 to 65535.";
        }

        // Checks for annotations and the load-balancer class are delegated to CoreServiceTemplate,
        // and any message it returns is passed through unchanged.
        var annotationError = CoreServiceTemplate.ValidateAnnotations(dto.ServiceAnnotations);
        if (annotationError != null)
        {
            return annotationError;
        }
        var classError = CoreServiceTemplate.ValidateLoadBalancerClass(dto.LoadBalancerClass);
        if (classError != null)
        {
            return classError;
        }

        return null;
    }

    /// <summary>
    /// The two collections are never null in the result: stored annotations or licence text that
    /// parses to null becomes an empty dictionary.
    /// </summary>
    internal static AutoscalePolicyDto ToDto(AutoscalePolicyModel p)
    {
        return new AutoscalePolicyDto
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
            ServiceAnnotations = CoreServiceTemplate.ParseAnnotations(p.ServiceAnnotations)
                ?? new Dictionary<string, string>(),
            LoadBalancerClass = p.LoadBalancerClass,
            NewCoreLicence = LicenseItems.Parse(p.NewCoreLicence) is { } attach
                ? attach.ToDictionary(k => k.Key, k => k.Value)
                : new Dictionary<string, int>(),
        };
    }
}
