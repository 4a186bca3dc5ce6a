/*
 * Returns SDP records as a list of Base64 strings.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class SdpRecordsResponseDto
{
    public List<string> SdpRecordsBase64 { get; set; } = new();
}
