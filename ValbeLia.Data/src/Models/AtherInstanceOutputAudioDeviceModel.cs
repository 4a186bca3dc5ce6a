using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models {
	/// <summary>
	/// Capability values are stored as given; nothing in this class checks channel counts or sample
	/// rates against each other.
	/// </summary>
	public class AtherInstanceOutputAudioDeviceModel : IAtherInstanceAudioDevice {

		// Primary key for the device, used as a foreign key in other tables
		[JsonRequired]
		public required long? Id { get; set; }

		// Id of the Ather instance that this device belongs to
		[Required]
		public required long AtherInstanceModelId { get; set; }

		// Id of the device, retrieved from PortAudio
		[Required]
		public required int DeviceId { get; set; }

		// Name of the device, retrieved from PortAudio
		[Required]
		[MaxLength(500)]
		public required string Name { get; set; } = string.Empty;

		// Unique id of the device, retrieved from PortAudio. Empty if not available.
		[MaxLength(1000)]
		public string? DeviceUid { get; set; }

		// Number of output channels on the device, retrieved from PortAudio
		public int OutputChannels { get; set; }

		// Number of input channels on the device, retrieved from PortAudio
		public int InputChannels { get; set; }

		// Number of bidirectional channels on the device, retrieved from PortAudio
		public int DuplexChannels { get; set; }

		// Whether this device is the default output device, retrieved from PortAudio
		public bool IsDefaultOutput { get; set; }

		// Whether this device is the default input device, retrieved from PortAudio
		public bool IsDefaultInput { get; set; }

		// Supported sample rates of the device, retrieved from PortAudio. JSON array of ints.
		[MaxLength(2000)]
		public string? SampleRatesJson { get; set; }

		// Device sample rate in Hz
		public int CurrentSampleRate { get; set; }

		// Preferred sample rate in Hz
		public int PreferredSampleRate { get; set; }

		// Native PortAudio sample formats supported by the device. 0 if unknown.
		public long NativeFormats { get; set; }

		// Whether the device supports loopback capture
		public bool Loopback { get; set; }

		/// <summary>
		/// Not serialized, so JSON carries only AtherInstanceModelId and cannot cycle back through
		/// the instance. Null until EF Core loads it.
		/// </summary>
		[JsonIgnore]
		public AtherInstanceModel? AtherInstance { get; set; }
	}
}
