namespace ValbeLia.Services;

/// <summary>
/// The instance an action should go to: the awareness table's resolution of what was asked.
/// </summary>
public sealed record ActiveCore(
    long RequestedInstanceId,
    long ActiveInstanceId,
    long? ClusterId,
    string? ClusterName,
    long? PrimaryInstanceId,
    long? StandbyInstanceId)
{
    /// <summary>True when the action is landing on the other node of a cluster.</summary>
    public bool Moved => ActiveInstanceId != RequestedInstanceId;
}
