using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models
{
    /// <summary>
    /// One input-capable audio device a connected Ather exposes, scoped to an Ather
    /// instance so the server can configure which physical device the Ather binds
    /// a given input to.
    /// </summary>
    public class AtherInstanceInputAudioDeviceModel : IAtherInstanceAudioDevice
    {
        /// <summary>
        /// The JSON property must be present; null marks a device not yet stored.
        /// </summary>
        [JsonRequired]
        public required long? Id { get; set; }

        [Required]
        public required long AtherInstanceModelId { get; set; }

        /// <summary>Audio device index on the host.</summary>
        [Required]
        public required int DeviceId { get; set; }

        [Required]
        [MaxLength(500)]
        public required string Name { get; set; } = string.Empty;

        public int OutputChannels { get; set; }

        public int InputChannels { get; set; }

        public int DuplexChannels { get; set; }

        public bool IsDefaultOutput { get; set; }

        public bool IsDefaultInput { get; set; }

        /// <summary>JSON-serialised list of supported rates, e.g. "[44100,48000]".</summary>
        [MaxLength(2000)]
        public string? SampleRatesJson { get; set; }

        public int CurrentSampleRate { get; set; }

        public int PreferredSampleRate { get; set; }

        /// <summary>Native sample format flag bitmask.</summary>
        public long NativeFormats { get; set; }

        /// <summary>
        /// Excluded from JSON to avoid serialising the parent instance back through this device.
        /// </summary>
        [JsonIgnore]
        public AtherInstanceModel? AtherInstance { get; set; }
    }
}
