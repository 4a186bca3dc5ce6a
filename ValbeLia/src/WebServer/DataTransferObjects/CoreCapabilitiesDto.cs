using ValbeLia.Compatibility;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>A short summary of one capability check.</summary>
public sealed record CoreCapabilitySummaryDto(
    bool ReflectionAvailable,
    int UnsupportedCount,
    int UnknownToAdminCount,
    DateTimeOffset CheckedAt,
    string? Error)
{
    /// <summary>
    /// Keeps only the counts of the Unsupported and UnknownToAdmin lists, not the findings
    /// themselves; ReflectionAvailable, CheckedAt and Error pass through unchanged.
    /// </summary>
    public static CoreCapabilitySummaryDto From(CoreCapabilityReport report) => new(
        report.ReflectionAvailable,
        report.Unsupported.Count(),
        report.UnknownToAdmin.Count(),
        report.CheckedAt,
        report.Error);
}

/// <summary>
/// The session editor's capability model for one core instance. The lists are
/// not known before a check has been run (<see cref="Checked"/>).
/// </summary>
public sealed record CoreCapabilitiesDto(
    long InstanceId,
    bool Checked,
    bool ReflectionAvailable,
    DateTimeOffset? CheckedAt,
    string? Error,
    IReadOnlyList<CoreCapabilityItemDto> Unsupported,
    IReadOnlyList<CoreCapabilityItemDto> UnknownToAdmin,
    WebPanelMode WebPanelMode,
    bool Archer8x8,
    IReadOnlyList<CoreCapabilityItemDto> Unavailable)
{
    /// <summary>Without a report, the core counts as not checked.</summary>
    public static CoreCapabilitiesDto From(long instanceId, CoreCapabilityReport? report) =>
        report is null
            ? new CoreCapabilitiesDto(instanceId, Checked: false, ReflectionAvailable: false,
                null, null, [], [], WebPanelMode.Unknown, false, [])
            : new CoreCapabilitiesDto(
                instanceId,
                Checked: true,
                report.ReflectionAvailable,
                report.CheckedAt,
                report.Error,
                report.Unsupported.Select(CoreCapabilityItemDto.From).ToList(),
                report.UnknownToAdmin.Select(CoreCapabilityItemDto.From).ToList(),
                WebPanelSupport.ModeOf(report),
                report.Archer8x8,
                report.Unavailable.Select(CoreCapabilityItemDto.From).ToList());
}

/// <summary>One finding of a capability check.</summary>
public sealed record CoreCapabilityItemDto(
    string Path,
    string Element,
    string Change,
    string Where,
    string Description)
{
    /// <summary>
    /// Element and Change are sent as their ToString() text, so renaming one of their members
    /// changes what the panel receives; the finding's What becomes Description.
    /// </summary>
    public static CoreCapabilityItemDto From(ContractFinding finding) => new(
        finding.Path,
        finding.Element.ToString(),
        finding.Change.ToString(),
        finding.Where,
        finding.What);
}
