/*
 * Output-device view sent to the client, holding stream format plus configured and resolved device
 * identity and status; OutputDeviceDtoExtensions.ToDto leaves ConcealmentStatus null unless
 * packet-loss concealment is enabled.
 */
namespace ValbeLia.WebServer.DataTransferObjects
{
    public class OutputDeviceDto
    {
        public string StreamName { get; set; } = string.Empty;
        public int DeviceId { get; set; }
        public int OutChannels { get; set; }
        public int SampleRate { get; set; }
        public ConcealmentStatusDto? ConcealmentStatus { get; set; }

        public string? DeviceUid { get; set; }
        public string? DeviceName { get; set; }
        public Protos.DeviceStatus DeviceStatus { get; set; }
        public string? ResolvedDeviceName { get; set; }
        public string? ResolvedDeviceUid { get; set; }
        public string? StatusDetail { get; set; }
    }
}
