using Microsoft.EntityFrameworkCore;

namespace ValbeLia;

/// <summary>
/// The audio network configurations that are active: the one each enabled partition has
/// activated (<see cref="Models.PartitionModel.ActiveConfigurationId"/>).
/// </summary>
public static class ActiveConfigurations
{
    /// <summary>
    /// Each active configuration once; empty when no enabled partition has one.
    /// </summary>
    public static Task<List<long>> IdsAsync(AppDbContext context, CancellationToken cancellationToken = default) =>
        context.Partition.AsNoTracking()
            .Where(p => p.IsEnabled && p.ActiveConfigurationId != null)
            .Select(p => p.ActiveConfigurationId!.Value)
            .Distinct()
            .ToListAsync(cancellationToken);

    /// <summary>Whether the configuration is active in an enabled partition.</summary>
    public static Task<bool> IsActiveAsync(AppDbContext context, long configurationId, CancellationToken cancellationToken = default) =>
        context.Partition.AsNoTracking()
            .AnyAsync(p => p.IsEnabled && p.ActiveConfigurationId == configurationId, cancellationToken);

    /// <summary>The active configuration of each partition that has one, enabled or not, newest first.</summary>
    public static async Task<List<PartitionActiveConfiguration>> ByPartitionAsync(AppDbContext context, CancellationToken cancellationToken = default)
    {
        var active = await context.Partition.AsNoTracking()
            .Where(p => p.ActiveConfigurationId != null)
            .Select(p => new PartitionActiveConfiguration(p.Id!.Value, p.Name, p.IsEnabled, p.ActiveConfigurationId!.Value, p.ActivatedAt))
            .ToListAsync(cancellationToken);
        // Ordered here: SQLite cannot order by a DateTimeOffset column.
        return active.OrderByDescending(a => a.ActivatedAt).ToList();
    }
}

/// <summary>A partition and the configuration active in it.</summary>
public sealed record PartitionActiveConfiguration(long PartitionId, string PartitionName, bool PartitionEnabled, long ConfigurationId, DateTimeOffset? ActivatedAt);
