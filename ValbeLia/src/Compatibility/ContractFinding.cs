namespace ValbeLia.Compatibility;

/// <summary>
/// One difference between the contract this service was built from and the one a core serves:
/// how serious it is, how the two sides relate, which element it concerns, its path, where it
/// sits (with field or value number) and what it means.
/// </summary>
public sealed record ContractFinding(
    ContractSeverity Severity,
    ContractChange Change,
    ContractElement Element,
    string Path,
    string Where,
    string What)
{
    /// <summary>The line ProtoContract.Format writes for it.</summary>
    public override string ToString() => $"{Where}: {What}";
}
