/*
 * Copies a protobuf concealment status into a DTO of counters and flags.
 */
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class ConcealmentStatusDto
{
    public ulong PacketsConcealed { get; set; }
    public ulong ConcealedThenArrived { get; set; }
    public ulong Fades { get; set; }
    public bool Muted { get; set; }
    public bool LtcLocked { get; set; }
}

public static class ConcealmentStatusDtoExtensions
{
    public static ConcealmentStatusDto? ToDto(this ConcealmentStatus? status)
    {
        // A missing status stays null instead of becoming a DTO with zero counters, so callers can
        // tell an absent status from a zero one.
        if (status is null) return null;
        return new ConcealmentStatusDto
        {
            PacketsConcealed = status.PacketsConcealed,
            ConcealedThenArrived = status.ConcealedThenArrived,
            Fades = status.Fades,
            Muted = status.Muted,
            LtcLocked = status.LtcLocked,
        };
    }
}
