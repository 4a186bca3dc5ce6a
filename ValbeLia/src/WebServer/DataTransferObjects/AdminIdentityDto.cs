/*
 * Shapes of the admin identity exchanged over the web API. A public view carries the version and
 * CA fingerprints. A small record answers whether a CA is owned. A settings view adds the announce
 * flag and hardware-id flags. An update request and a result wrap them. Required members must be
 * set in every object initializer, so adding one breaks each construction site until it is filled.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public sealed class PublicAdminIdentityDto
{
    public required string Id { get; init; }
    public required string Urn { get; init; }
    public string? Name { get; init; }
    public string? Url { get; init; }
    public string? Contact { get; init; }
    public required string Version { get; init; }
    public required List<string> CaFingerprints { get; init; }
}

public sealed class AdminCaOwnershipDto
{
    public required bool Owned { get; init; }
    public required string Id { get; init; }
    public string? Name { get; init; }
}

public sealed class AdminIdentitySettingsDto
{
    public required string Id { get; init; }
    public required string Urn { get; init; }
    public string? Name { get; init; }
    public string? Url { get; init; }
    public string? Contact { get; init; }
    public required bool AnnounceOnNetwork { get; init; }
    public required List<string> CaFingerprints { get; init; }
    public required bool HardwareIdAvailable { get; init; }
    public required bool PossibleCopy { get; init; }
}

public sealed class UpdateAdminIdentityDto
{
    public string? Name { get; set; }
    public string? Url { get; set; }
    public string? Contact { get; set; }
    /// <summary>
    /// Defaults to true, so a request body that omits this field leaves announcing switched on.
    /// </summary>
    public bool AnnounceOnNetwork { get; set; } = true;
}

/// <summary>
/// Error and Identity are both optional; nothing in this type ties either of them to Success.
/// </summary>
public sealed class AdminIdentityActionResultDto
{
    public required bool Success { get; init; }
    public string? Error { get; init; }
    public AdminIdentitySettingsDto? Identity { get; init; }
}
