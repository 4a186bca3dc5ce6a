/*
 * Describes one fan-out destination of a direct output and turns a JSON array string into a list
 * of such destinations.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValbeLia.Models {
	// One destination in a DirectOutModel destinations JSON array (fan-out).
	public class DirectOutDestination
	{
		public string IpAddress { get; set; } = string.Empty;
		public int Port { get; set; }
		public string InterfaceAddress { get; set; }
		public string TransportProtocol { get; set; }   // Udp/Tcp/Srt
		public string TcpRole { get; set; }             // Connect/Listen
		public string SrtSettingsJson { get; set; }
		public string SecurityJson { get; set; }

		public static List<DirectOutDestination> Parse(string json) {
			// Null, empty or whitespace input returns an empty list without calling the
			// deserializer.
			if (string.IsNullOrWhiteSpace(json)) {
				return new List<DirectOutDestination>();
			}
			try {
				// The JSON literal null deserializes to null and also becomes an empty list; with
				// default options, property names must match their case exactly.
				return JsonSerializer.Deserialize<List<DirectOutDestination>>(json) ?? new List<DirectOutDestination>();
			} catch (JsonException) {
				// Malformed JSON is caught and yields an empty list.
				return new List<DirectOutDestination>();
			}
		}
	}
}
