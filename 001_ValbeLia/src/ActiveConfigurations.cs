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
}
