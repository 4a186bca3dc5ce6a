/*
 * Stores, as indented JSON, which bootstrap steps finished and the fingerprint each one ran with,
 * plus an input hash and string values. Load returns a fresh marker when the file is missing,
 * deserializes to null or holds invalid JSON. Save stamps the time, writes a temporary file and
 * moves it over the target. IsDone matches only on an equal fingerprint, so a changed fingerprint
 * makes its step pending again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace ValbeLia.Startup;

/// <summary>
/// Durable record of completed bootstrap steps, with the fingerprint each step ran with.
/// </summary>
public sealed class DeploymentBootstrapMarker
{
	public const string FileName = "deployment-bootstrap.json";

	private static readonly JsonSerializerOptions Options = new() { WriteIndented = true };

	public Dictionary<string, string> Steps { get; set; } = new(StringComparer.Ordinal);
	public string? InputHash { get; set; }
	public DateTimeOffset? UpdatedAt { get; set; }
	public Dictionary<string, string> Values { get; set; } = new(StringComparer.Ordinal);

	public bool IsDone(string step, string fingerprint) =>
		Steps.TryGetValue(step, out var value) && value == fingerprint;

	public static DeploymentBootstrapMarker Load(string path)
	{
		try
		{
			if (File.Exists(path))
			{
				var marker = JsonSerializer.Deserialize<DeploymentBootstrapMarker>(File.ReadAllText(path));
				if (marker is not null)
				{
					// Copying turns an explicit JSON null into an empty dictionary and gives
					// loaded markers the same ordinal comparer as new ones.
					marker.Steps = new Dictionary<string, string>(marker.Steps ?? [], StringComparer.Ordinal);
					marker.Values = new Dictionary<string, string>(marker.Values ?? [], StringComparer.Ordinal);
					return marker;
				}
			}
		}
		catch (JsonException)
		{
			// A corrupt marker means "plan again".
		}
		// Only JsonException is caught here; I/O errors still propagate to the caller.
		return new DeploymentBootstrapMarker();
	}

	public void Save(string path)
	{
		UpdatedAt = DateTimeOffset.UtcNow;
		var temp = path + ".tmp";
		File.WriteAllText(temp, JsonSerializer.Serialize(this, Options));
		// An interrupted write leaves only the .tmp file behind, never a truncated marker.
		File.Move(temp, path, overwrite: true);
	}
}
