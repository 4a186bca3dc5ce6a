/*
 * Request body for creating an HTTP auth profile: target configuration Id, JSON definition,
 * optional enabled flag.
 */
using ValbeLia.Core.Http;
using ValbeLia.Models;

namespace ValbeLia.WebServer.DataTransferObjects;

public class HttpAuthProfileCreateDto
{
    public required long InstanceAudioNetworkConfigurationModelId { get; set; }

    public required string ProfileDefinitionJson { get; set; }

    public bool? Enabled { get; set; }
}
