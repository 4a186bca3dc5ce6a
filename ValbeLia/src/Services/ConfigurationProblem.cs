/*
 * Immutable record describing one configuration problem, compared by value across all five fields.
 */
namespace ValbeLia.Services;

/// <summary>
/// InstanceId is nullable, so a problem need not name an instance.
/// </summary>
public sealed record ConfigurationProblem(
    ConfigurationProblemSeverity Severity,
    long? InstanceId,
    string Core,
    string Item,
    string Message);
