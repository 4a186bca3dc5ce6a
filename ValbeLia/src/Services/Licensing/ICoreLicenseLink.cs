using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// The licence traffic with one core: reading back the licence it holds, and pushing it the
/// assignment Admin made for it.
/// </summary>
public interface ICoreLicenseLink
{
    /// <summary>The licence the core holds, or null when the core cannot be asked.</summary>
    Task<LicenseInfo?> ReadAsync(long instanceId, string? licenseId, CancellationToken ct);

    Task<LicenseInstancePushResult> PushAsync(MasterLicenseModel master, AssignedLicenseModel assignment, DateTimeOffset? expiryOverride, CancellationToken ct);
}
