namespace ValbeLia.Services;

/// <summary>
/// Payload for creating or updating a network group.
/// </summary>
/// <param name="ConfigurationId">Configuration the group belongs to.</param>
/// <param name="Name">Group name.</param>
/// <param name="IntrameshEnabled">Whether intra‑mesh sharing is active.</param>
/// <param name="InstanceIds">Member instance IDs.</param>
/// <param name="VirtualIps">Virtual IP addresses.</param>
public sealed record NetworkGroupInput(
    long ConfigurationId,
    string Name,
    bool IntrameshEnabled,
    IReadOnlyList<long> InstanceIds,
    IReadOnlyList<string> VirtualIps);
