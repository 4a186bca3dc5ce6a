using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// Body of AudioEntity/SetChannels: the whole channel set, one label a channel, of the item of
/// <see cref="EntityType"/> and <see cref="SessionId"/> on one configuration. Written from its caller.
/// </summary>
public class ChannelSetRequest
{
    public long AtherInstanceAudioNetworkConfigurationModelId { get; set; }
    public EntityType EntityType { get; set; }
    public long SessionId { get; set; }
    public List<string> Labels { get; set; } = [];
}
