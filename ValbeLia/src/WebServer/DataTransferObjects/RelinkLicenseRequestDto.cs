namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// Body of POST /api/licensing/relink: deactivate this host's license, then
/// reactivate client-only — the seat becomes detachable. Both fields are
/// optional.
/// </summary>
public sealed class RelinkLicenseRequestDto
{
    /// <summary>
    /// Null when omitted. The request still binds with neither field present.
    /// </summary>
    public string? DeviceIdAlgorithm { get; set; }
    public string? UserPassword { get; set; }
}
