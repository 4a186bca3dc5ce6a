namespace ValbeLia.Services;

/// <summary>
/// What is live, in the current identity.
/// </summary>
public sealed record AdminIdentitySnapshot(
    string? Id,
    string? Name,
    string? Url,
    string? Contact,
    bool AnnounceOnNetwork,
    IReadOnlyList<string> CaFingerprints,
    bool HardwareIdAvailable,
    bool PossibleCopy)
{
    /// <summary>Decided from the Id</summary>
    public string Urn => "urn:quamenia:admin:" + Id;
    /// <summary>
    /// A null Name gives "admin:abc BradaVik" for Id "abc". A null Id leaves "admin: ".
    /// </summary>
    public string KeyName => "admin:" + Id + " " + (Name ?? "BradaVik");
}

/// <summary>What the admin may change about itself, the fingerprints hidden.</summary>
public sealed record AdminIdentityUpdate(
    string? Name,
    string? Url,
    string? Contact,
    bool AnnounceOnNetwork);
