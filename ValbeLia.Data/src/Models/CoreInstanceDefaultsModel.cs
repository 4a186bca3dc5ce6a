/*
 * Holds the default media, network, AVB, gPTP and video settings for core instances, each bounded
 * by a Range or MaxLength that data annotation validation enforces.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models {
	public class CoreInstanceDefaultsModel
	{
		[JsonRequired]
		public required long? Id { get; set; }

		[MaxLength(20)]
		public string MediaTransport { get; set; } = "Aes67";

		[MaxLength(100)]
		public string Codec { get; set; } = "L24";

		[Range(8000, 384000)]
		public int SampleRate { get; set; } = 48000;

		/// <summary>
		/// Packet time is in microseconds, so the default of 1000 is one millisecond per packet.
		/// </summary>
		[Range(1, 100000)]
		public int PacketTimeMicroseconds { get; set; } = 1000;

		[Range(1, 64)]
		public int NumberOfChannels { get; set; } = 2;

		[MaxLength(100)]
		public string InterfaceAddress { get; set; } = string.Empty;

		[Range(-72d, 24d)]
		public double GainDb { get; set; } = 0;

		[Range(0, 10000)]
		public int JitterMilliseconds { get; set; } = 18;

		[Range(0, 255)]
		public int MulticastTtl { get; set; } = 8;

		/// <summary>
		/// The range 0 to 63 covers the six-bit DSCP field of the IP header.
		/// </summary>
		[Range(0, 63)]
		public int AudioDscp { get; set; } = 46;

		[Range(0, 63)]
		public int VideoDscp { get; set; } = 34;

		/// <summary>
		/// The range 0 to 4094 fits the 12-bit VLAN ID, and the PCP range 0 to 7 fits the three-bit
		/// priority code point.
		/// </summary>
		[Range(0, 4094)]
		public int AvbVlanId { get; set; } = 0;

		[Range(0, 7)]
		public int AvbVlanPcp { get; set; } = 0;

		[MaxLength(1)]
		public string AvbSrClass { get; set; } = "A";

		public bool AvbReservationEnabled { get; set; } = true;

		[Range(0, 32)]
		public int AvbContainerBits { get; set; } = 0;

		[MaxLength(100)]
		public string AvbInterfaceName { get; set; } = string.Empty;

		public bool GptpEnabled { get; set; } = false;

		[Range(0, 255)]
		public int GptpPriority1 { get; set; } = 255;

		[Range(0, 255)]
		public int GptpPriority2 { get; set; } = 255;

		// ----- Video defaults -----

		[MaxLength(20)]
		public string VideoCodec { get; set; } = "H264";

		[Range(0, 8192)]
		public int VideoWidth { get; set; } = 1920;

		[Range(0, 8192)]
		public int VideoHeight { get; set; } = 1080;

		/// <summary>
		/// The frame rate is VideoFpsNum divided by VideoFpsDen: 50/1 gives 50 fps, and 60000/1001
		/// gives about 59.94 fps.
		/// </summary>
		[Range(0, 240000)]
		public int VideoFpsNum { get; set; } = 50;

		[Range(1, 1001)]
		public int VideoFpsDen { get; set; } = 1;

		[MaxLength(20)]
		public string VideoSampling { get; set; } = "YCbCr422";

		[Range(8, 12)]
		public int VideoBitDepth { get; set; } = 10;

		/// <summary>
		/// Bitrate is in kilobits per second, so 8000 means 8 Mbit/s.
		/// </summary>
		[Range(0, 2000000)]
		public int VideoBitrateKbps { get; set; } = 8000;

		[Range(0, 1000)]
		public int VideoGop { get; set; } = 50;

		public long? DefaultPartitionId { get; set; }
	}
}
