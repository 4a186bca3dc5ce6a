namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Port arithmetic for event blocks: block size, listen ports, range and overlap checks.
/// </summary>
public static class SchedulerPortMath
{
    public const int MaxCores = 64;

    /// <summary>
    /// Every event reserves at least this many slots, however few it uses.
    /// </summary>
    public const int MinReservedSlots = 32;
    /// <summary>
    /// Headroom added on top of the slots in use. With 10 in use, max(32, 26) gives 32. With 20 in
    /// use, it gives 36.
    /// </summary>
    public const int SpareSlots = 16;

    /// <summary>The slots in use plus spare ones, at least <see cref="MinReservedSlots"/>.</summary>
    public static int ReserveSlots(int slotsInUse) => Math.Max(MinReservedSlots, slotsInUse + SpareSlots);

    /// <summary>An event with no reserved slots occupies no ports at all and is refused.</summary>
    public static int BlockSize(int reservedSlots)
    {
        // Zero or negative slots would make a block that overlaps nothing and would be handed out
        // repeatedly, so they are refused.
        if (reservedSlots <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(reservedSlots),
                "an event with no reserved slots occupies no ports and should not be allocated");
        }

        // One port per reserved slot.
        return reservedSlots;
    }

    /// <summary>Where ingress for the port-slot <paramref name="portSlot"/> listens.</summary>
    public static int ListenPort(int receiverPortBase, int portSlot)
    {
        // A negative slot would listen below the event's block, in ports that may belong to
        // another event.
        if (portSlot < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(portSlot));
        }

        // The base is 6000 and the slot is 3, so the result is 6003. The slot must stay below the
        // block size for the port to remain inside the event's block.
        return receiverPortBase + portSlot;
    }

    /// <summary>Does the block <c>[portBase, portBase + size)</c> stay inside the shared range.</summary>
    public static bool FitsInRange(int portBase, int blockSize, int rangeStart, int rangeEnd)
        => portBase >= rangeStart && portBase + blockSize - 1 <= rangeEnd;

    /// <summary>Do the two port blocks share any port.</summary>
    public static bool BlocksOverlap(int firstBase, int firstSize, int secondBase, int secondSize)
        => firstBase < secondBase + secondSize && secondBase < firstBase + firstSize;
}
