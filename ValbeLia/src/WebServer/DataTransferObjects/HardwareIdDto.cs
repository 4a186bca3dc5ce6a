/*
 * Body carrying one optional hardware id, null when absent.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public sealed class HardwareIdDto
{
    public string? HardwareId { get; set; }
}
