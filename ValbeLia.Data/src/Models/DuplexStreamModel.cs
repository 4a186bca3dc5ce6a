/*
 * Defines a stream that both receives and sends audio in one session, with separate address,
 * interface, port, transport, TCP role, SRT, security and AVB settings for each leg, plus one
 * shared codec, format and clock reference.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;


namespace ValbeLia.Models {
	public class DuplexStreamModel
	{
		[JsonRequired]
		public required long? Id { get; set; }

		[Required]
		public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

		[Required]
		[MaxLength(100)]
		public required string StreamName {get; set; } = string.Empty;

		[Required]
		public required long SessionId { get; set; }
		/// <summary>
		/// Not required, so it stays 0 when not given.
		/// </summary>
		public long SessionVersion { get; set; }

		[Required]
		[MaxLength(100)]
		public required string Codec { get; set; } = string.Empty;

		[Required]
		public required int NumberOfChannels { get; set; }

		[Required]
		public required int SampleRate { get; set; }

		[Required]
		public required int PacketTimeMicroseconds { get; set; }

		[Required]
		[MaxLength(100)]
		public required string ReceiveAddress {get; set; } = string.Empty;

		[MaxLength(100)]
		public string ReceiveInterfaceAddress {get; set; } = string.Empty;

		[Required]
		public required int ReceivePort { get; set; }

		/// <summary>
		/// Up to 45 characters, enough for the longest textual form of an IPv6 address.
		/// </summary>
		[MaxLength(45)]
		public string MulticastSenderIp { get; set; } = string.Empty;

		[Required]
		[MaxLength(100)]
		public required string SendAddress {get; set; } = string.Empty;

		[MaxLength(100)]
		public string SendInterfaceAddress {get; set; } = string.Empty;

		[Required]
		public required int SendPort { get; set; }

		public bool Enabled { get; set; } = true;

		public long ProvisionedAt { get; set; }

		/// <summary>
		/// ClockReference has no initializer, so it takes the enum's zero value unless set.
		/// </summary>
		public ClockReference ClockReference { get; set; }

		// Per-leg transport.
		[MaxLength(20)]
		public string? ReceiveTransportProtocol { get; set; }

		[MaxLength(20)]
		public string? ReceiveTcpRole { get; set; }

		/// <summary>
		/// The SRT and security JSON on both legs is serialized through the named converters, while
		/// MaxLength limits the stored string.
		/// </summary>
		[JsonConverter(typeof(RedactedSrtJsonConverter))]
		[MaxLength(2000)]
		public string? ReceiveSrtSettingsJson { get; set; }

		[JsonConverter(typeof(RedactedSecurityJsonConverter))]
		[MaxLength(4000)]
		public string? ReceiveSecurityJson { get; set; }

		// Media transport plane.
		[MaxLength(20)]
		public string? MediaTransport { get; set; }

		/// <summary>
		/// AVB settings are held as a JSON string for each leg, capped at 1000 characters.
		/// </summary>
		[MaxLength(1000)]
		public string? ReceiveAvbSettingsJson { get; set; }

		[MaxLength(20)]
		public string? SendTransportProtocol { get; set; }

		[MaxLength(20)]
		public string? SendTcpRole { get; set; }

		[JsonConverter(typeof(RedactedSrtJsonConverter))]
		[MaxLength(2000)]
		public string? SendSrtSettingsJson { get; set; }

		[JsonConverter(typeof(RedactedSecurityJsonConverter))]
		[MaxLength(4000)]
		public string? SendSecurityJson { get; set; }

		[MaxLength(1000)]
		public string? SendAvbSettingsJson { get; set; }
	}
}
