namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// Combined WebSocket relay DTO for outbound-stream activators and
    /// map-output-device-audio activators (patch-bay crosspoints).
    /// </summary>
    public class InstanceCrosspointActivatorsWebSocketDto
    {
        /// <summary>
        /// Both activator lists go in one message so the patch-bay view updates both kinds
        /// together.
        /// </summary>
        public int InstanceId { get; set; }
        public List<OutboundStreamActivatorDto> OutboundStreamActivators { get; set; } = new();
        public List<OutputDeviceAudioActivatorDto> OutputDeviceActivators { get; set; } = new();
    }
}
