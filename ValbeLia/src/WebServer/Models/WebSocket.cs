/*
 * Message shapes for the channel-based socket protocol. Outgoing envelopes tag a payload with its
 * channel. Incoming requests subscribe or unsubscribe, and error replies report failures.
 */
using System.Text.Json.Serialization;

namespace ValbeLia.WebServer.Models;

public class WebSocketMessage<T>
{
    public WebSocketChannel Channel { get; set; }

    public T? Payload { get; set; }
}

public class WebSocketSubscription
{
    public WebSocketChannel Channel { get; set; }

    /// <summary>
    /// Action travels as the enum member's name rather than its number.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public WebSocketSubscriptionAction Action { get; set; }
}

public class WebSocketError
{
    public string? Message { get; set; }
    public string? Details { get; set; }
}
