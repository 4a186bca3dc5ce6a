/*
 * Holds the result of comparing a core's reported version with Admin's expectation.
 */
namespace ValbeLia.Versioning;

public sealed record CoreVersionAssessment(
    VersionCompatibility Compatibility,
    VersionDrift Drift,
    string ExpectedCoreVersion,
    string ReportedCoreVersion,
    string Reason);
