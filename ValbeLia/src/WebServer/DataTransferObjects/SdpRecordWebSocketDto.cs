/*
 * Carries one SDP record, Base64-encoded, together with the instance id.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class SdpRecordWebSocketDto
{
    public int AtherInstanceId { get; set; }
    public string SdpRecordBase64 { get; set; } = "";
}
