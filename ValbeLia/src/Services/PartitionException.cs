using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

// Carries whether the failure is a conflict, and the blockers that caused it.
public sealed class PartitionException(string message, bool conflict = false, List<PartitionInstanceBlockerDto>? blockers = null) : Exception(message)
{
    public bool Conflict { get; } = conflict;
    /// <summary>
    /// A null blockers argument becomes an empty list, so Blockers is never null.
    /// </summary>
    public List<PartitionInstanceBlockerDto> Blockers { get; } = blockers ?? [];
}
