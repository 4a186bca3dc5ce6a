/*
 * Holds one logged event's date, type and text; all three must be set on creation.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class EventLogDto
{
    public required DateTimeOffset EventDate { get; set; }
    public required string Type { get; set; }
    public required string Event { get; set; }
}
