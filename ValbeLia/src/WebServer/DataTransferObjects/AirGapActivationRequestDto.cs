/*
 * Request body pairing a license key with an initialization code; both optional.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public sealed class AirGapActivationRequestDto
{
    public string? LicenseKey { get; set; }
    public string? InitializationCode { get; set; }
}
