namespace ValbeLia.Services.Licensing;

/// <summary>One capability's state inside a budget: how much is allocated, how much is consumed.</summary>
public sealed record LicenseBudgetItem(string Item, int Allocated, int Used)
{
    /// <summary>
    /// Negative when usage exceeds the allocation; for example 5 allocated and 7 used gives -2.
    /// </summary>
    public int Remaining => Allocated - Used;
    public bool Over => Used > Allocated;
}

/// <summary>
/// The budget of one instance: every capability in the license's <c>ITEMS</c>, and usage against it.
/// </summary>
public sealed record LicenseBudgetCore(
    long InstanceId,
    long JunctionId,
    string Name,
    IReadOnlyList<LicenseBudgetItem> Items)
{
    /// <summary>
    /// Over as soon as any single item is over; an empty item list is never over.
    /// </summary>
    public bool Over => Items.Any(i => i.Over);
}
