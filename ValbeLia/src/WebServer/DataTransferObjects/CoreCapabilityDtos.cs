/*
 * Converts a compatibility report into per-instance transfer records. Each finding is flattened
 * into a string-only item. The whole report becomes a capability record that carries the instance
 * id, the check state, both finding lists and the web panel mode. A null report is mapped to an
 * unchecked, empty result.
 */
using ValbeLia.Compatibility;

namespace ValbeLia.WebServer.DataTransferObjects;

public sealed record CoreCapabilityItemDto(
    string Path,
    string Element,
    string Change,
    string Where,
    string Description)
{
    /// <summary>
    /// Element and Change are rendered with ToString, and the finding's What text becomes
    /// Description.
    /// </summary>
    public static CoreCapabilityItemDto From(ContractFinding finding) =>
        new(finding.Path, finding.Element.ToString(), finding.Change.ToString(), finding.Where, finding.What);
}

/// <summary>
/// Checked is false only for a null report, which gets empty arrays and WebPanelMode.Unknown. A
/// non-null report has both finding lists converted into new lists.
/// </summary>
public sealed record CoreCapabilitiesDto(
    long InstanceId,
    bool Checked,
    bool ReflectionAvailable,
    DateTimeOffset? CheckedAt,
    string? Error,
    IReadOnlyList<CoreCapabilityItemDto> Unsupported,
    IReadOnlyList<CoreCapabilityItemDto> UnknownToAdmin,
    WebPanelMode WebPanelMode)
{
    /// <summary>
    /// A panel that was never reported in this run is unchecked, not a
    /// compatible panel with an empty change set.
    /// </summary>
    public static CoreCapabilitiesDto From(long instanceId, CoreCapabilityReport? report) =>
        report is null
            ? new CoreCapabilitiesDto(
                instanceId,
                false,
                false,
                null,
                null,
                Array.Empty<CoreCapabilityItemDto>(),
                Array.Empty<CoreCapabilityItemDto>(),
                WebPanelMode.Unknown)
            : new CoreCapabilitiesDto(
                instanceId,
                true,
                report.ReflectionAvailable,
                report.CheckedAt,
                report.Error,
                report.Unsupported.Select(CoreCapabilityItemDto.From).ToList(),
                report.UnknownToAdmin.Select(CoreCapabilityItemDto.From).ToList(),
                WebPanelSupport.ModeOf(report));
}
