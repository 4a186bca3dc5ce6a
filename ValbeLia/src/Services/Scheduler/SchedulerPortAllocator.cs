namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Pure "first free range" rule. Given the already reserved ranges and the requested size, it picks
/// the lowest start that is at least <paramref name="rangeStart"/>, ends at most
/// <paramref name="rangeEnd"/> and overlaps nothing.
/// </summary>
public static class SchedulerPortAllocator
{
    /// <param name="blockSize">Number of ports requested.</param>
    /// <param name="taken">Every range that is already reserved.</param>
    /// <returns>First free start, or <c>null</c> when nothing fits.</returns>
    public static int? Allocate(int rangeStart, int rangeEnd, int blockSize, IEnumerable<SchedulerPortBlock> taken)
    {
        // A non-positive size or an inverted range can never fit, so the caller gets null instead
        // of a block.
        if (blockSize <= 0 || rangeEnd < rangeStart)
        {
            return null;
        }

        // Blocks of size zero or less reserve no ports and are ignored. Sorting by base lets one
        // forward pass find the lowest gap.
        var ordered = taken
            .Where(block => block.Size > 0)
            .OrderBy(block => block.PortBase)
            .ToList();

        // Scanning starts at the bottom of the range, so the result is always the lowest start
        // that fits.
        var candidate = rangeStart;
        foreach (var block in ordered)
        {
            // Once the candidate runs past rangeEnd, later blocks can only push it higher, so the
            // search stops.
            if (!SchedulerPortMath.FitsInRange(candidate, blockSize, rangeStart, rangeEnd))
            {
                return null;
            }

            // A block that lies wholly below the candidate is skipped. A block that lies wholly
            // above it leaves a gap large enough at the candidate.
            if (!SchedulerPortMath.BlocksOverlap(candidate, blockSize, block.PortBase, block.Size))
            {
                // Entirely before this block. Since blocks are sorted, no later one can overlap either.
                if (block.PortBase >= candidate + blockSize)
                {
                    return candidate;
                }
                continue;
            }

            // On overlap, the next candidate is the first port after this block. With range
            // 5000–5099, blocks [5000,+32) and [5032,+32) and size 32, the candidate goes 5000 →
            // 5032 → 5064, and 5064 is returned because its last port, 5095, is at most 5099.
            candidate = block.PortBase + block.Size;
        }

        // After the last reserved block only the range end can refuse the candidate. With no
        // blocks at all, this returns rangeStart if the block fits.
        return SchedulerPortMath.FitsInRange(candidate, blockSize, rangeStart, rangeEnd) ? candidate : null;
    }
}
