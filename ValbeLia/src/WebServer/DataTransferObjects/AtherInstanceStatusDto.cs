/*
 * Immutable status records for an instance, nesting version compatibility, PTP sync and capability
 * details; GrpcAuthMode is serialized to JSON as the enum member name rather than its number.
 */
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;
using ValbeLia.Services;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// The last three parameters have defaults, so callers can omit host environment, access-denied
/// flag and controller; Controller is then null.
/// </summary>
public sealed record AtherInstanceStatusDto(
    long Key,
    bool Value,
    bool Operable,
    CoreVersionStatusDto Version,
    long? UptimeSeconds,
    PtpStatusDto Ptp,
    bool GrpcTls,
    bool GrpcTlsVerified,
    [property: JsonConverter(typeof(JsonStringEnumConverter))]
    GrpcAuthMode? GrpcAuthMode,
    CoreCapabilitySummaryDto Capabilities,
    HostEnvironment? HostEnvironment = null,
    bool AccessDenied = false,
    CoreControllerDto Controller = null
);

/// <summary>
/// ObservedDomains is a read-only list, kept separate from the single Domain value.
/// </summary>
public sealed record PtpStatusDto(
    bool Synced,
    string Master,
    long? UnsyncedSeconds,
    bool EverSynced,
    bool FreeRunning,
    string Fault,
    IReadOnlyList<uint> ObservedDomains,
    string Detail,
    uint Domain
);

public sealed record CoreVersionStatusDto(
    string Compatibility,
    string Drift,
    string ExpectedCoreVersion,
    string ReportedCoreVersion,
    string Reason
);
