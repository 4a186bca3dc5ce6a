namespace ValbeLia.Services.Licensing;

/// <summary>The summary for one pooled item once the targets are computed.</summary>
public sealed record PoolItemStatus(
    string Item, int Pool, int Allocated, int InUse, int Free, PoolPressure Pressure, int Shortfall);

/// <summary>The whole plan: each product's target, and the state of every pooled item.</summary>
public sealed record PoolPlan(
    IReadOnlyDictionary<long, IReadOnlyDictionary<string, int>> Targets,
    IReadOnlyList<PoolItemStatus> Items)
{
    /// <summary>Look up one item's summary by its key.</summary>
    public PoolItemStatus? Item(string key) => Items.FirstOrDefault(i => i.Item == key);

    /// <summary>Products whose per-core target has dropped below what they hold, so the cores must come
    /// back out.</summary>
    public IEnumerable<long> Shrinking(IReadOnlyList<PoolMember> members) =>
        members.Where(m => Targets.TryGetValue(m.InstanceId, out var t) &&
                           LicenseItems.PerCore.Any(k => LicenseItems.Get(t, k) < LicenseItems.Get(m.Allocated, k)))
               .Select(m => m.InstanceId);

    /// <summary>Products whose holding changes at all, grows or shrinks, in a per-core cell.</summary>
    public IEnumerable<long> Changed(IReadOnlyList<PoolMember> members) =>
        members.Where(m => Targets.TryGetValue(m.InstanceId, out var t) &&
                           LicenseItems.PerCore.Any(k => LicenseItems.Get(t, k) != LicenseItems.Get(m.Allocated, k)))
               .Select(m => m.InstanceId);
}
