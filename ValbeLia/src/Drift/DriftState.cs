using System.Text.Json.Serialization;

namespace ValbeLia.Drift;

/// <summary>
/// Whether a configured instance is in sync with the device it talks to.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum DriftState
{
    /// <summary>The device reports a configuration and it matches this workstation's.</summary>
    InSync,

    /// <summary>The device reports a configuration and it differs.</summary>
    Differs,

    /// <summary>This workstation holds a configuration the device has never run.</summary>
    NotApplied,

    /// <summary>The device reports no configuration at all.</summary>
    NoConfiguration,

    /// <summary>The device could not be reached.</summary>
    Offline,

    /// <summary>Drift monitoring is switched off for this instance.</summary>
    Disabled,

    /// <summary>The device was reached but answered with something unusable.</summary>
    Error
}
