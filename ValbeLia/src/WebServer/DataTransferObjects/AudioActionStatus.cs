/*
 * Wraps AudioActionStatus values from the Protos namespace in DTOs, with extension methods that
 * convert one status or a whole list.
 */
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class AudioActionStatusDto
{
    public AudioActionStatus Status { get; set; }
}

public static class AudioActionStatusDtoExtensions
{
    public static List<AudioActionStatusDto> ToDto(this List<AudioActionStatus> statuses)
    {
        // Maps each element through the single-item overload, keeping list order; a null list
        // makes Select throw.
        return statuses.Select(s => s.ToDto()).ToList();
    }

    public static AudioActionStatusDto ToDto(this AudioActionStatus status)
    {
        return new AudioActionStatusDto { Status = status };
    }
}
