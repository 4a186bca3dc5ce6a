/*
 * Plain data shapes for network settings. NetworkSettingsDto reports the two policy fields held by
 * NetworkPolicySnapshot plus each core's last known state and error. NetworkSettingsUpdateDto
 * carries just those two settable fields. NetworkSettingsConflictDto pairs an error text with
 * Ipv6UsageDto entries, each naming a kind, a description and the value found.
 */
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;

namespace ValbeLia.Services.Networking;

/// <summary>Current network policy and each core instance's observed state.</summary>
public sealed class NetworkSettingsDto
{
    public bool Ipv6Enabled { get; set; }
    public AddressFamilyPreference AddressFamilyPreference { get; set; }
    public List<CoreNetworkStatusDto> Cores { get; set; } = new();
}

public sealed class CoreNetworkStatusDto
{
    public long InstanceId { get; set; }
    public string Name { get; set; } = "";
    public CoreNetworkState State { get; set; }
    public string? Error { get; set; }
    public DateTimeOffset? UpdatedAt { get; set; }
}

public sealed class NetworkSettingsUpdateDto
{
    public bool Ipv6Enabled { get; set; }
    public AddressFamilyPreference AddressFamilyPreference { get; set; }
}

public sealed class Ipv6UsageDto
{
    public long Id { get; set; }
    /// <summary>
    /// Nullable, so a usage need not belong to a core instance.
    /// </summary>
    public long? InstanceId { get; set; }
    public string Kind { get; set; } = "";
    public string Description { get; set; } = "";
    public string Value { get; set; } = "";
}

public sealed class NetworkSettingsConflictDto
{
    public string Error { get; set; } = "";
    public List<Ipv6UsageDto> Usages { get; set; } = new();
}
