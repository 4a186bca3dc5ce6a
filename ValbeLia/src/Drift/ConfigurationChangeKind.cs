using System.Text.Json.Serialization;

namespace ValbeLia.Drift;

/// <summary>
/// How one configured setting differs between this workstation and the
/// device.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ConfigurationChangeKind
{
    /// <summary>
    /// The first three describe changes made on this workstation; the OnCore members describe
    /// changes made on the device.
    /// </summary>
    Added,
    Changed,
    Removed,
    AddedOnCore,
    ChangedOnCore,
    RemovedOnCore
}
