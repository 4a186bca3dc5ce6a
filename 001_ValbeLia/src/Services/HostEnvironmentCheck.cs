using System.Text.Json.Serialization;

namespace ValbeLia.Services;

/// <summary>
/// Serialized by member name, so renaming a member changes the JSON that clients receive.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum HostOperatingSystem
{
    Windows,
    MacOS,
    Linux
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum HostEnvironmentState
{
    NotInContainer,
    HostOsMissing,
    HostOsUnrecognized,
    LimitedNetworking,
    FullNetworking
}
