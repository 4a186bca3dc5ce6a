using ValbeLia.Protos;
using System.Text.Json.Serialization;

namespace ValbeLia.Drift;

/// <summary>
/// What happened to one configuration item between the desired set and the applied set.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ConfigurationChangeKind
{
    /// <summary>Only present locally, not yet sent through.</summary>
    Added,

    /// <summary>Present in both sets but with different content.</summary>
    Changed,

    /// <summary>Only present remotely.</summary>
    Removed,

    /// <summary>Only present remotely.</summary>
    AddedOnCore,

    /// <summary>Present in both sets but with different content.</summary>
    ChangedOnCore,

    /// <summary>Only present locally, for example after a manual change on the Core.</summary>
    RemovedOnCore
}

/// <summary>
/// How an Archer client relates to the Core it monitors.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum DriftState
{
    /// <summary>
    /// The desired and applied configuration are the same set.
    /// </summary>
    InSync,

    /// <summary>
    /// The client has been told something the Core does not hold. Operators act on
    /// this by resending the configuration, or by finding out who changed the other
    /// side in the meantime.
    /// </summary>
    Differs,

    /// <summary>
    /// The desired configuration has not been applied on the Core.
    /// </summary>
    NotApplied,

    /// <summary>
    /// The client is not tracking any configuration, so there is nothing to compare.
    /// </summary>
    NoConfiguration,

    /// <summary>
    /// The client does not currently have a live channel to the Core, so no
    /// status request could be issued.
    /// </summary>
    Offline,

    /// <summary>
    /// Compliance monitoring is switched off for this instance.
    /// </summary>
    Disabled,

    /// <summary>
    /// Something went wrong assembling this report. The detail names what.
    /// </summary>
    Error
}
