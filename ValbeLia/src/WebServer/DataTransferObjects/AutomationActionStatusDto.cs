/*
 * Wraps protobuf automation action statuses in DTOs for the web API.
 */
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class AutomationActionStatusDto
{
    public AutomationActionStatus Status { get; set; }
}

public static class AutomationActionStatusDtoExtensions
{
    public static List<AutomationActionStatusDto> ToDto(this List<AutomationActionStatus> statuses)
    {
        // Makes one DTO per status, in the same order as the input.
        return statuses.Select(s => new AutomationActionStatusDto { Status = s }).ToList();
    }
}
