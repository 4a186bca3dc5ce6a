using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// Join between an instance and an audio network configuration assigned to it, with the state last applied by the instance.
/// </summary>
public class QuameniaInstanceAudioNetworkConfigurationModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>
    /// Both keys are required, so every row links exactly one instance to one configuration.
    /// </summary>
    [Required]
    public required long QuameniaInstanceModelId { get; set; }

    [Required]
    public required long AudioNetworkConfigurationModelId { get; set; }

    /// <summary>Configuration revision last applied by the instance; null while never applied.</summary>
    public long? LastAppliedConfigurationVersion { get; set; }

    /// <summary>When the revision in the field above was applied.</summary>
    public DateTimeOffset? LastAppliedAt { get; set; }

    /// <summary>The configuration snapshot last applied.</summary>
    [JsonIgnore]
    public byte[]? LastAppliedSnapshot { get; set; }

    /// <summary>
    /// Navigation properties stay null unless they are loaded, for example with Include, or
    /// attached by the caller.
    /// </summary>
    public QuameniaInstanceModel? QuameniaInstance { get; set; }

    public AudioNetworkConfigurationModel? AudioNetworkConfiguration { get; set; }
}
