/*
 * Request body carrying a license key and product key, both optional.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public sealed class ActivateLicenseRequestDto
{
    public string? LicenseKey { get; set; }
    public string? ProductKey { get; set; }
}
