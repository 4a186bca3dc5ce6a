namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Picks the lowest stream peer index that no other active event reserves.
/// </summary>
public static class SchedulerPeerIndexAllocator
{
    /// <param name="inUse">Peer indexes reserved by events that are scheduled or live right now.</param>
    public static int NextFree(IEnumerable<int> inUse)
    {
        // Duplicate indexes collapse. An empty input yields 0.
        var taken = new HashSet<int>(inUse);
        var index = 0;
        // The set is finite, so the loop always ends, at the first gap or one past the highest
        // taken index.
        while (taken.Contains(index))
        {
            index++;
        }
        return index;
    }
}
