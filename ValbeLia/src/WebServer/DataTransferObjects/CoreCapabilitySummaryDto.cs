/*
 * Reduces a capability report to counts and flags for the web API.
 */
using ValbeLia.Compatibility;

namespace ValbeLia.WebServer.DataTransferObjects;

public sealed record CoreCapabilitySummaryDto(
    bool ReflectionAvailable,
    int UnsupportedCount,
    int UnknownToAdminCount,
    DateTimeOffset CheckedAt,
    string? Error)
{
    /// <summary>
    /// Count() enumerates each of the two sequences; the check time and the error pass through
    /// unchanged.
    /// </summary>
    public static CoreCapabilitySummaryDto From(CoreCapabilityReport report) =>
        new(report.ReflectionAvailable,
            report.Unsupported.Count(),
            report.UnknownToAdmin.Count(),
            report.CheckedAt,
            report.Error);
}
