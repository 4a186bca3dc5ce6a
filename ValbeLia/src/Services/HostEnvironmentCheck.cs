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

/// <summary>
/// Where a program runs: outside a container, or in one on a host named by HOST_OS with or
/// without host networking. Detect() describes this server; Evaluate() classifies what a core
/// reports about itself. A record, so two equal reports compare equal.
/// </summary>
public sealed record HostEnvironment(
    HostEnvironmentState State,
    bool InContainer,
    HostOperatingSystem? HostOs,
    string? HostOsValue,
    bool? HostNetworking)
{
    public static HostEnvironment Detect()
    {
        var inContainer = File.Exists("/.dockerenv")
                          || string.Equals(Environment.GetEnvironmentVariable("DOTNET_RUNNING_IN_CONTAINER"), "true",
                              StringComparison.OrdinalIgnoreCase);
        bool? hostNetworking = null;
        if (inContainer)
        {
            // With host networking the container sees the host's interfaces, among them Docker's
            // own bridge; a bridged container sees only its loopback and its virtual interface.
            hostNetworking = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                .Any(i => i.Name.StartsWith("docker", StringComparison.Ordinal));
        }

        return Evaluate(inContainer, Environment.GetEnvironmentVariable("HOST_OS"), hostNetworking);
    }

    public static HostEnvironment Evaluate(bool inContainer, string? hostOsValue, bool? hostNetworking)
    {
        if (!inContainer)
            return new HostEnvironment(HostEnvironmentState.NotInContainer, false, null, null, null);

        if (string.IsNullOrWhiteSpace(hostOsValue))
            return new HostEnvironment(HostEnvironmentState.HostOsMissing, true, null, null, hostNetworking);

        HostOperatingSystem? hostOs = hostOsValue.Trim().ToLowerInvariant() switch
        {
            "linux" => HostOperatingSystem.Linux,
            "macos" => HostOperatingSystem.MacOS,
            "windows" => HostOperatingSystem.Windows,
            _ => null
        };
        if (hostOs is null)
            return new HostEnvironment(HostEnvironmentState.HostOsUnrecognized, true, null, hostOsValue, hostNetworking);

        // Only a Linux host gives a container the local network, and only with host networking.
        var state = hostOs == HostOperatingSystem.Linux && hostNetworking == true
            ? HostEnvironmentState.FullNetworking
            : HostEnvironmentState.LimitedNetworking;
        return new HostEnvironment(state, true, hostOs, hostOsValue, hostNetworking);
    }
}
