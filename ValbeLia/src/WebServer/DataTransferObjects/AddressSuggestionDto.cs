/*
 * Holds one suggested address with optional port, its kind, optional detail, and the id and name
 * of an instance.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class AddressSuggestionDto
{
    public string Address { get; set; } = "";
    public int? Port { get; set; }
    public AddressSuggestionKind Kind { get; set; }
    public long InstanceId { get; set; }
    public string InstanceName { get; set; } = "";
    public string? Detail { get; set; }
}
