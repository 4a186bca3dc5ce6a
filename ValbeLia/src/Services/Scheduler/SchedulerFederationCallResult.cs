using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// The outcome of one call to another Admin server's SchedulerFederation API
/// (<see cref="SchedulerFederationClient"/>). <see cref="Unreachable"/> is the transport outcome
/// (the peer was not reached at all); <see cref="Success"/> is the peer's answer.
/// </summary>
public sealed class SchedulerFederationCallResult
{
    public bool Success { get; init; }

    public string Message { get; init; } = string.Empty;

    public bool Unreachable { get; init; }

    /// <summary>The peer answered, but the event had already started or ended there.</summary>
    public bool TooLate { get; init; }

    public bool PendingApproval { get; init; }

    public bool NotAdmitted { get; init; }

    /// <summary>Set when the peer refused because another participant administers the event now.</summary>
    public SchedulerFederationParticipantDto? CurrentAdministrator { get; init; }

    public static SchedulerFederationCallResult Ok(string? message) =>
        new() { Success = true, Message = message ?? string.Empty };

    public static SchedulerFederationCallResult Refused(string message) =>
        new() { Success = false, Message = message };

    public static SchedulerFederationCallResult NotReached(string message) =>
        new() { Success = false, Unreachable = true, Message = message };

    public static SchedulerFederationCallResult AnsweredTooLate(string message) =>
        new() { Success = false, TooLate = true, Message = message };
}
