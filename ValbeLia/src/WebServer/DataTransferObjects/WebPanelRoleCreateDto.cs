using System.ComponentModel.DataAnnotations;

namespace ValbeLia.WebServer.DataTransferObjects;

public class WebPanelRoleCreateDto
{
    /// <summary>
    /// Optional binding — role inherits this ATHER instance audio network configuration.
    /// </summary>
    public long? AtherInstanceAudioNetworkConfigurationModelId { get; set; }

    /// <summary>
    /// Optional binding — role inherits this custom audio network configuration.
    /// </summary>
    public long? AudioNetworkConfigurationModelId { get; set; }

    /// <summary>
    /// The 100-character limit is enforced only where data-annotation validation runs, such as MVC
    /// model binding; building this object in code bypasses it.
    /// </summary>
    [Required]
    [MaxLength(100)]
    public required string Name { get; set; }
}
