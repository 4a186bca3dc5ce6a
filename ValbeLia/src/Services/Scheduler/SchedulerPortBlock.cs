namespace ValbeLia.Services.Scheduler;

/// <summary>An already allocated range of ports.</summary>
public readonly struct SchedulerPortBlock(int portBase, int size)
{
    /// <summary>
    /// First port of the block. The block covers [PortBase, PortBase + Size).
    /// </summary>
    public int PortBase { get; } = portBase;
    /// <summary>
    /// The allocator skips blocks whose size is zero or less.
    /// </summary>
    public int Size { get; } = size;
}
