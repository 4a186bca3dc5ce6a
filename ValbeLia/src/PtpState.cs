using System;
using System.Collections.Generic;
using System.Linq;

namespace ValbeLia;

/// <summary>
/// The admin's last-known state of an engine's PTP discovery. It is built from the engine's
/// reports and kept until the instance is removed.
///
/// Liveness is NOT tracked here. The engine's gRPC client already holds it
/// (<see cref="AudioEngineGrpcClient.IsAlive"/>).
/// </summary>
public sealed record PtpState(
    bool Synced,
    string? Master,
    /// <summary>When this engine lost its master. Null while it has one.</summary>
    DateTime? UnsyncedSinceUtc,
    /// <summary>True once this instance has reported PTP synced at least once.</summary>
    bool EverSynced,
    bool FreeRunning,
    string? Fault,
    IReadOnlyList<uint> ObservedDomains,
    string? Detail,
    uint Domain
);

/// <summary>
/// One engine's PTP report as received. Unlike PtpState it carries no history: the since-time and
/// ever-synced flag are derived from earlier reports when it is stored.
/// </summary>
public sealed record PtpReport(
    bool Synced,
    string? Master,
    bool FreeRunning,
    string? Fault,
    IReadOnlyList<uint> ObservedDomains,
    string? Detail,
    uint Domain
);
