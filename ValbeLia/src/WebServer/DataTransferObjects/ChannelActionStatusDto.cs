/*
 * Wraps protobuf channel action statuses in DTOs, one at a time or as a list.
 */
using ChannelActionStatus = ValbeLia.Protos.ChannelActionStatus;

namespace ValbeLia.WebServer.DataTransferObjects;

public class ChannelActionStatusDto
{
    public ChannelActionStatus Status { get; set; }
}

public static class ChannelActionStatusDtoExtensions
{
    /// <summary>
    /// Maps each status through the single-status overload and keeps the input order.
    /// </summary>
    public static List<ChannelActionStatusDto> ToDto(this List<ChannelActionStatus> statuses) => statuses.Select(s => s.ToDto()).ToList();
    public static ChannelActionStatusDto ToDto(this ChannelActionStatus status) => new() { Status = status };
}
