/*
 * Body carrying one installation id, "" by default.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class InstallationIdDto
{
    public string InstallationId { get; set; } = string.Empty;
}
