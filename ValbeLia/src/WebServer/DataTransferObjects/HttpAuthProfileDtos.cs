/*
 * Create and update bodies for HTTP auth profiles. The definition travels as raw JSON, and Enabled
 * may be omitted.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class HttpAuthProfileCreateDto
{
    public required long InstanceAudioNetworkConfigurationModelId { get; set; }

    public required string ProfileDefinitionJson { get; set; }

    public bool? Enabled { get; set; }
}

public class HttpAuthProfileUpdateDto
{
    public required string ProfileDefinitionJson { get; set; }

    public bool? Enabled { get; set; }
}
