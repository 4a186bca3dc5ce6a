/*
 * Pushes an instance's current outbound-stream and output-device activators over the WebSocket.
 */
using System.Collections.Generic;

namespace ValbeLia.WebServer.DataTransferObjects;

public class InstanceCrosspointActivatorsWebSocketDto {
    public int InstanceId { get; set; }
    public List<OutboundStreamActivatorDto> OutboundStreamActivators { get; set; } = [];
    public List<OutputDeviceAudioActivatorDto> OutputDeviceActivators { get; set; } = [];
}
