namespace ValbeLia.Compatibility;

/// <summary>
/// Severity of a contract drift as assessed by <see cref="ContractComparer"/>.
/// </summary>
public enum ContractSeverity
{
    /// <summary>
    /// The drift will break an Archer client that relies on the missing or mismatched
    /// element (e.g. a service / method / type is gone). A conformant Core must not
    /// introduce these.
    /// </summary>
    Breaking,

    /// <summary>
    /// The drift does not break a conformant Archer client (e.g. enum-name renames on
    /// values that keep their number, field renames that preserve wire number/type, or
    /// entirely Core-only additions). A conformant Core is allowed to have drifts of
    /// this severity.
    /// </summary>
    Drift
}

/// <summary>
/// The shape of the contract change the comparer detected.
/// </summary>
public enum ContractChange
{
    /// <summary>
    /// An element exists on the Archer side but not on the Core side.
    /// </summary>
    MissingOnCore,

    /// <summary>
    /// An element exists on the Core side but not on the Archer side.
    /// </summary>
    OnlyOnCore,

    /// <summary>
    /// Both sides have the element but it differs on a field that actually matters on
    /// the wire (e.g. enum number, field number, field type or cardinality).
    /// </summary>
    Mismatch,

    /// <summary>
    /// The elements differ only on cosmetic information (e.g. enum value name preserved
    /// for number, field keeps number + type + cardinality but is renamed).
    /// </summary>
    Cosmetic
}

/// <summary>
/// What kind of proto element the difference is about.
/// </summary>
public enum ContractElement
{
    /// <summary>
    /// Values are implicit and start at 0 with Service, so default(ContractElement) reads as
    /// Service. Inserting or reordering members shifts every later value.
    /// </summary>
    Service,
    Method,
    Message,
    /// <summary>
    /// A Field belongs to a Message, and an EnumValue belongs to an Enum, as in protobuf.
    /// </summary>
    Field,
    Enum,
    EnumValue
}
