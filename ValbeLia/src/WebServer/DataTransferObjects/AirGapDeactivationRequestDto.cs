/*
 * Request body pairing an initialization code with a confirmation code; both optional.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public sealed class AirGapDeactivationRequestDto
{
    public string? InitializationCode { get; set; }
    public string? ConfirmationCode { get; set; }
}
