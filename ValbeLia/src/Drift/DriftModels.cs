/*
 * Immutable records report an instance's configuration drift, pairing counts for the running and
 * target configurations with the full diff.
 */
using System;

namespace ValbeLia.Drift;

/// <summary>
/// Configuration ids, names and Error are nullable, so any of them may be absent.
/// </summary>
public sealed record InstanceDriftSummary(
    long InstanceId,
    DriftState State,
    long? RunningConfigurationId,
    string? RunningConfigurationName,
    long? TargetConfigurationId,
    string? TargetConfigurationName,
    int PendingChanges,
    int CoreChanges,
    DateTimeOffset CheckedAt,
    string? Error);

public sealed record InstanceDriftResult(
    InstanceDriftSummary Summary,
    ConfigurationDiffResult Diff);
