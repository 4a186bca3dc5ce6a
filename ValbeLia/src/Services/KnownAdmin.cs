namespace ValbeLia.Services;

/// <summary>
/// An Admin this one has seen announced on the network.
/// </summary>
public sealed record KnownAdmin(
    string Id,
    string? Name,
    string Url,
    string? Contact,
    IReadOnlyList<string> CaFingerprints,
    IReadOnlyList<string> CaPrefixes,
    string Address,
    string Version,
    DateTimeOffset LastSeen);
