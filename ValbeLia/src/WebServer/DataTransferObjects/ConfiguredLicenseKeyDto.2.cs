/*
 * Reports whether a licence key is configured, its masked form, and optional key fields.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public sealed class ConfiguredLicenseKeyDto
{
    public bool HasKey { get; set; }
    public string? MaskedKey { get; set; }
    public string? Key { get; set; }
    public string? ProductKey { get; set; }
}
