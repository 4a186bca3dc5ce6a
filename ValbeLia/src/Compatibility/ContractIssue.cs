namespace ValbeLia.Compatibility;

/// <summary>
/// The area of the gRPC contract a finding concerns.
/// </summary>
public enum ContractElement
{
    /// <summary>
    /// The kind of contract element a finding refers to.
    /// </summary>
    Service,
    Method,
    Message,
    Field,
    Enum,
    EnumValue
}

/// <summary>
/// How serious a contract finding is.
/// </summary>
public enum ContractSeverity
{
    /// <summary>
    /// Breaking findings differ on the wire; Drift findings only differ in detail.
    /// </summary>
    Breaking,
    Drift
}

/// <summary>
/// How the two versions of a contract element relate to each other.
/// </summary>
public enum ContractChange
{
    /// <summary>
    /// Present only in the contract this side expects, not in the running service's.
    /// </summary>
    MissingOnCore,

    /// <summary>Present only in the running service's contract.</summary>
    OnlyOnCore,

    /// <summary>Present in both contracts but no longer the same shape.</summary>
    Mismatch,

    /// <summary>Unchanged on the wire — documentation or layout only.</summary>
    Cosmetic
}
