namespace ValbeLia.Services.Licensing;

/// <summary>
/// Splits the account's licence pool across a logical cluster's instances.
///
/// <para>Per-core switches are dealt out one per instance; counted items are shared by observed
/// usage plus headroom.</para>
/// </summary>
/// <remarks>
/// All methods are pure: callers supply the pool and the member observations.
/// </remarks>
public static class LicensePoolPlanner
{
    /// <summary>The headroom used when none is configured for the item.</summary>
    public const int DefaultBrowserHeadroom = 5;
    public const int DefaultSipHeadroom      = 2;

    /// <summary>Headroom above observed usage.</summary>
    public static int HeadroomFor(IReadOnlyDictionary<string, int>? headroom, string item)
    {
        if (headroom is not null && headroom.TryGetValue(item, out var value))
            return Math.Max(0, value);

        return item switch
        {
            "browser_clients" => DefaultBrowserHeadroom,
            "sip_clients"     => DefaultSipHeadroom,
            _ => 0,
        };
    }

    /// <summary>
    /// Computes a per-member allocation. Switches go first to the instances that already hold them,
    /// then by instance id; counted items are planned by <see cref="PlanCounted"/>.
    /// </summary>
    public static PoolPlan Plan(
        IReadOnlyDictionary<string, int>           pool,
        IReadOnlyDictionary<string, int>?          headroom,
        IReadOnlyList<PoolMember>                  members)
    {
        // Targets start from each instance's current allocation, so items the plan does not touch
        // keep their values. Instance ids must be unique or ToDictionary throws.
        var targets = members.ToDictionary(
            m => m.InstanceId,
            m => new Dictionary<string, int>(m.Allocated, StringComparer.Ordinal));
        var status = new List<PoolItemStatus>();

        foreach (var item in SwitchItems.Where(pool.ContainsKey))
        {
            var quantity = Math.Max(0, LicenseItems.Get(pool, item));
            // Instances that already hold the switch come first, so a rerun keeps the same
            // holders. Example: quantity 2, instances 3 (holding), 1 and 7 gives 3 and 1 the
            // switch and 7 none.
            var ordered  = members
                .OrderByDescending(m => LicenseItems.Get(m.Allocated, item) > 0)
                .ThenBy(m => m.InstanceId)
                .ToList();
            for (var i = 0; i < ordered.Count; i++)
                targets[ordered[i].InstanceId][item] = i < quantity ? 1 : 0;

            var allocated = Math.Min(quantity, ordered.Count);
            var unused = quantity - allocated;
            // More instances than switches is exhausted; exactly one per instance is low; any
            // switch left over is ok.
            var pressure = ordered.Count > quantity
                ? PoolPressure.Exhausted
                : unused > 0 ? PoolPressure.Ok : PoolPressure.Low;
            // For a switch, used is the same as allocated, and the shortfall is the number of
            // instances left without one.
            status.Add(new(item, quantity, allocated, allocated, unused, pressure,
                Math.Max(0, ordered.Count - quantity)));
        }

        foreach (var item in CountedItems.Where(pool.ContainsKey))
            status.Add(PlanCounted(item,
                Math.Max(0, LicenseItems.Get(pool, item)),
                HeadroomFor(headroom, item),
                members,
                targets));

        return new PoolPlan(
            targets.ToDictionary(t => t.Key, t => (IReadOnlyDictionary<string, int>)t.Value),
            status);
    }

    private static PoolItemStatus PlanCounted(
        string item,
        int    pool,
        int    headroom,
        IReadOnlyList<PoolMember> members,
        Dictionary<long, Dictionary<string, int>> targets)
    {
        // Only called for observed members, whose Usage is not null. An item with no reading
        // counts as zero use and no refusal.
        PoolItemUse Use(PoolMember m) =>
            m.Usage!.TryGetValue(item, out var use) ? use : new PoolItemUse(0, 0, false);

        // Instances without a reading keep what they hold, and the rest of the pool is shared
        // among the others.
        var observed    = members.Where(m => m.Usage is not null).ToList();
        // Instances without a reading are counted as using all they hold, both here and in the
        // used total, so their share is never taken from them.
        var unobserved  = members.Where(m => m.Usage is null).Sum(m => LicenseItems.Get(m.Allocated, item));
        // If unobserved holdings already exceed the pool, nothing is left to share and observed
        // instances fall back to charged usage.
        var distributable = Math.Max(0, pool - unobserved);

        var charged = observed.ToDictionary(
            m => m.InstanceId,
            m => Use(m).UsedLicensed);
        var minimum = observed.ToDictionary(
            m => m.InstanceId,
            m => Use(m).InUse + headroom);
        var target = new Dictionary<long, int>();

        if (minimum.Values.Sum() <= distributable)
        {
            // Every instance gets its usage plus headroom. What is left restores an instance to its
            // current allocation when the gap fits within the headroom.
            foreach (var member in observed)
                target[member.InstanceId] = minimum[member.InstanceId];
            var spare = distributable - target.Values.Sum();
            foreach (var member in observed.OrderBy(m => m.InstanceId))
            {
                var held = LicenseItems.Get(member.Allocated, item);
                var gap = held - target[member.InstanceId];
                // Top-ups go in instance id order while spare lasts. Example: headroom 5, held 12,
                // target 9 gives a gap of 3, which is restored if spare is at least 3; a gap of 6
                // is never restored.
                if (gap > 0 && gap <= headroom && gap <= spare)
                {
                    target[member.InstanceId] = held;
                    spare -= gap;
                }
            }
        }
        else
        {
            // The pool cannot cover usage plus headroom. Start from what each instance is charged,
            // then deal the rest one at a time: current usage first, headroom after.
            foreach (var member in observed)
                target[member.InstanceId] = charged[member.InstanceId];
            var unassigned = distributable - target.Values.Sum();
            var inUse = observed.ToDictionary(
                m => m.InstanceId,
                m => Use(m).InUse);
            // Two passes over the same remainder: first bring everyone up to current usage, then
            // toward usage plus headroom. Each unit goes to the largest remaining gap, ties to the
            // lower instance id, so the result is deterministic.
            foreach (var goal in new[] { inUse, minimum })
            {
                for (; unassigned > 0; unassigned--)
                {
                    var receiver = observed
                        .Where(m => target[m.InstanceId] < goal[m.InstanceId])
                        .OrderByDescending(m => goal[m.InstanceId] - target[m.InstanceId])
                        .ThenBy(m => m.InstanceId)
                        .FirstOrDefault();
                    // Every instance has reached this pass's goal; leftover units stay unassigned
                    // rather than going past usage plus headroom.
                    if (receiver is null) break;
                    target[receiver.InstanceId]++;
                }
            }
        }

        foreach (var (id, t) in target) targets[id][item] = t;

        var allocated = unobserved + target.Values.Sum();
        var used = observed.Sum(m => Use(m).InUse) + members.Where(m => m.Usage is null)
            .Sum(m => LicenseItems.Get(m.Allocated, item));
        var unused      = Math.Max(0, pool - allocated);
        var overshoot   = observed.Sum(m => Math.Max(0, Use(m).InUse - target[m.InstanceId]));
        var refused     = observed.Any(m => Use(m).RefusedRecently &&
                                            target[m.InstanceId] <= Use(m).InUse);
        var demand      = minimum.Values.Sum() + unobserved;

        PoolPressure pressure;
        int          shortfall;
        // Exhausted needs some demand above the pool (an instance under its in-use count, a recent
        // refusal, or usage at the pool) with nothing unused. The last clause keeps an empty pool
        // with no usage and no refusal from being reported exhausted.
        if ((overshoot > 0 || refused || used >= pool) && unused == 0 && (pool > 0 || used > 0 || refused))
        {
            // Observed demand is above the pool, or a request was refused.
            pressure  = PoolPressure.Exhausted;
            shortfall = Math.Max(overshoot, Math.Max(0, used - pool));
            // A refusal with no measurable excess still reports a shortfall of at least one, so
            // exhausted never comes with zero.
            if (shortfall == 0) shortfall = 1;
        }
        else if (demand > pool)
        {
            pressure  = PoolPressure.Low;
            shortfall = demand - pool;
        }
        else
        {
            pressure  = PoolPressure.Ok;
            shortfall = 0;
        }

        return new PoolItemStatus(item, pool, allocated, used, unused, pressure, shortfall);
    }

    /// <summary>
    /// What an instance being enabled or created asks of the pool before it is allowed to be.
    /// </summary>
    public static ReserveOutcome TryReserve(
        IReadOnlyDictionary<string, int> pool,
        PoolPlan                         plan,
        int                              memberCount,
        IReadOnlyDictionary<string, int> template)
    {
        var cores = LicenseItems.Get(pool, "intramesh_cores");
        // Every instance takes one core switch, so enabling one more needs the pool to cover the
        // member count plus one.
        if (memberCount + 1 > cores)
            return new(false, "intramesh_cores", memberCount + 1, cores);

        foreach (var item in CountedItems)
        {
            var needed = LicenseItems.Get(template, item);
            if (needed <= 0) continue;
            // An item missing from the plan counts as having nothing free, so any need for it is
            // refused.
            var free = plan.Item(item)?.Free ?? 0;
            if (needed > free) return new(false, item, needed, free);
        }

        foreach (var item in SwitchItems.Where(i => i != "intramesh_cores"))
        {
            if (LicenseItems.Get(template, item) <= 0) continue;
            var free = plan.Item(item)?.Free ?? 0;
            if (free < 1) return new(false, item, 1, free);
        }

        return ReserveOutcome.Success;
    }

    /// <summary>The per-core licences that are counted rather than switched.</summary>
    public static IReadOnlyList<string> CountedItems { get; } =
        LicenseItems.PerCore.Where(k => !LicenseItems.IsPerCoreSwitch(k)).ToArray();

    /// <summary>The one-per-instance switches.</summary>
    public static IReadOnlyList<string> SwitchItems { get; } =
        LicenseItems.PerCore.Where(LicenseItems.IsPerCoreSwitch).ToArray();
}
