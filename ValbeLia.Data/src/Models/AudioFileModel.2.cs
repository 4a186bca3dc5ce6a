using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

//Modelling a single set of Audio File file configuration for a Mesh Receiver (Client) Application
//SessionId, StartTime, Duration, and ChannelCount are set via the admin Audio Files manage page
public class AudioFileModel
{
    /// <summary>
    /// One playable audio file bound to a session within an instance's network configuration.
    /// </summary>
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>
    /// SessionId is unsigned, so negative values cannot be stored.
    /// </summary>
    [Required]
    public required uint SessionId { get; set; }
    [Required]
    [MaxLength(500)]
    public required string FileLocation { get; set; }
    [Required]
    [MaxLength(100)]
    public required string StreamName { get; set; } = string.Empty;

    [Required]
    [System.ComponentModel.DefaultValue(false)]
    public required bool Repeat { get; set; } = false;
    [Required]
    [System.ComponentModel.DefaultValue(false)]
    public required bool AutoPlay { get; set; } = false;
    //Relative playback volume after conversion to mesh PCM (0 dB = unity).
    [Required]
    [GainDb]
    [System.ComponentModel.DefaultValue(0)]
    public required int Gain { get; set; } = 0;

    /// <summary>
    /// 0 is the default. The model does not reject negative values.
    /// </summary>
    [Required]
    [System.ComponentModel.DefaultValue(0)]
    public required int Duration { get; set; } = 0;
    //start time (ms) within this configuration’s media clock
    [Required]
    [System.ComponentModel.DefaultValue(0)]
    public required ulong StartTime { get; set; } = 0;
    /// <summary>
    /// Defaults to 0. Nothing here requires it to match the file's real channel layout.
    /// </summary>
    [Required]
    [System.ComponentModel.DefaultValue(0)]
    public required uint ChannelCount { get; set; } = 0;
    //retained named as Athers will gain a multi-streaming type in the near roadmap
    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

    /// <summary>
    /// Not required and defaults to true, so payloads that omit it create enabled files.
    /// </summary>
    public bool Enabled { get; set; } = true;
    // Optional NMOS/PTP global intra-Ather clock hint: when true and the
    // resolved provider advertises PTP, the core may use this mesh-reserved
    // stream's RTP timestamp origin as the time of day during the
    // Enabled-true publish/STUN window while this frame is the selected file
    // on its instance. NMOS IDs and capabilities follow the selected frame;
    // global, instance, and slot disables still disqualify it.
    public bool IntrameshGlobal { get; set; }
}
