/*
 * Reads a first-boot deployment spec from a JSON file in a configurable directory and an admin
 * password from a file in a separate secrets directory, then bundles both into one input with a
 * SHA-256 hash. Read finds the spec file and passes its text to Parse, along with a callback that
 * reads secrets by file name. Parse deserializes leniently, wraps the password so its string form
 * hides it, and fingerprints the raw JSON together with the password's hash. Fingerprint joins its
 * parts with a unit-separator character before hashing. Both directories come from environment
 * variables and fall back to fixed defaults when a variable is unset or blank.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;

namespace ValbeLia.Startup;

/// <summary>
/// First-boot deployment bootstrap spec, read from bootstrap.json. Secrets come from a separate
/// secrets directory.
/// </summary>
public sealed class DeploymentBootstrapSpec
{
	public int? Version { get; set; }
	public string? PublicUrl { get; set; }
	public DeploymentBootstrapHttps? Https { get; set; }
	/// <summary>Admin username. Password is read from the secrets directory.</summary>
	public string? AdminUsername { get; set; }
	public string? ConfigurationName { get; set; }
	public string? IntrameshClusterName { get; set; }
	public bool? GrpcAuthRequired { get; set; }
	public List<DeploymentBootstrapCore>? Cores { get; set; }
	public DeploymentBootstrapAutoscale? Autoscale { get; set; }
	public DeploymentBootstrapTurn? Turn { get; set; }
}

public sealed class DeploymentBootstrapHttps
{
	public int? Port { get; set; }
	public string? PfxPath { get; set; }
	public string? PfxPasswordFile { get; set; }
}

public sealed class DeploymentBootstrapCore
{
	public string? Name { get; set; }
	/// <summary>Static core gRPC endpoint.</summary>
	public string? GrpcUri { get; set; }
	public string? PublicAddress { get; set; }
}

public sealed class DeploymentBootstrapAutoscale
{
	public bool? Enabled { get; set; }
	public string? Namespace { get; set; }
	public string? StatefulSetName { get; set; }
	public string? HeadlessServiceName { get; set; }
	public int? GrpcPort { get; set; }
	public int? WebPortBase { get; set; }
	public string? Exposure { get; set; }
	public string? PublicHost { get; set; }
	public JsonElement? ServiceAnnotations { get; set; }
	public string? LoadBalancerClass { get; set; }
	public int? MinCores { get; set; }
	public int? MaxCores { get; set; }
}

public sealed class DeploymentBootstrapTurn
{
	public bool? Enabled { get; set; }
	public string? ExternalAddress { get; set; }
}

/// <summary>A secret value whose string form never reveals it.</summary>
public sealed class DeploymentBootstrapSecret(string value)
{
	public string Value { get; } = value;
	/// <summary>
	/// The hash is computed once at construction, so fingerprints can include the secret's hash
	/// instead of its plain value.
	/// </summary>
	public string Hash { get; } = DeploymentBootstrapReader.Sha256(value);

	/// <summary>
	/// Logging or string interpolation that calls ToString gets this fixed placeholder, never the
	/// value.
	/// </summary>
	public override string ToString() => "(secret)";
}

public sealed class DeploymentBootstrapInput
{
	public required DeploymentBootstrapSpec Spec { get; init; }
	public DeploymentBootstrapSecret? AdminPassword { get; init; }
	/// <summary>SHA-256 of everything the bootstrap reads.</summary>
	public required string InputHash { get; init; }

	/// <summary>
	/// Skips null entries and cores whose GrpcUri is blank; a missing Cores list yields an empty
	/// sequence.
	/// </summary>
	public IEnumerable<DeploymentBootstrapCore> Cores =>
		(Spec.Cores ?? []).Where(c => c is not null && !string.IsNullOrWhiteSpace(c.GrpcUri));
}

public static class DeploymentBootstrapReader
{
	/// <summary>Directory holding bootstrap.json.</summary>
	public const string DirectoryVariable = "BRADAVIK_BOOTSTRAP_DIR";
	public const string SecretsDirectoryVariable = "BRADAVIK_BOOTSTRAP_SECRETS_DIR";
	public const string DefaultDirectory = "/etc/bradavik/bootstrap";
	public const string DefaultSecretsDirectory = "/etc/bradavik/bootstrap-secrets";
	public const string FileName = "bootstrap.json";
	public const string AdminPasswordFile = "admin-password";

	/// <summary>
	/// These options make the parser case-insensitive on property names, allow trailing commas,
	/// skip comments and accept numbers written as strings, so "8443" still fills an int? property.
	/// </summary>
	private static readonly JsonSerializerOptions Options = new()
	{
		PropertyNameCaseInsensitive = true,
		AllowTrailingCommas = true,
		ReadCommentHandling = JsonCommentHandling.Skip,
		NumberHandling = JsonNumberHandling.AllowReadingFromString,
	};

	/// <summary>
	/// The variable is read again on every access; nothing is cached.
	/// </summary>
	public static string Directory => FromEnvironment(DirectoryVariable, DefaultDirectory);
	public static string SecretsDirectory => FromEnvironment(SecretsDirectoryVariable, DefaultSecretsDirectory);

	/// <summary>
	/// Only the spec file is checked here; the secrets directory plays no part.
	/// </summary>
	public static bool Exists(string directory) => File.Exists(Path.Join(directory, FileName));

	public static DeploymentBootstrapInput? Read(string directory, string secretsDirectory)
	{
		var path = Path.Join(directory, FileName);
		if (!File.Exists(path))
		{
			// Null means there is no bootstrap at all, which is different from a present but empty
			// spec.
			return null;
		}

		var json = File.ReadAllText(path);
		// The lambda captures the secrets directory, so Parse itself only needs a name-to-value
		// lookup and can run without touching the file system.
		return Parse(json, name => ReadSecret(secretsDirectory, name));
	}

	public static DeploymentBootstrapInput Parse(string json, Func<string, string?> secret)
	{
		// Blank text or a JSON null literal gives an empty spec; malformed JSON throws
		// JsonException from the deserializer.
		var spec = string.IsNullOrWhiteSpace(json)
			? new DeploymentBootstrapSpec()
			: JsonSerializer.Deserialize<DeploymentBootstrapSpec>(json, Options) ?? new DeploymentBootstrapSpec();
		// The hash covers the spec file too.
		var adminPassword = Wrap(secret(AdminPasswordFile));
		return new DeploymentBootstrapInput
		{
			Spec = spec,
			AdminPassword = adminPassword,
			InputHash = Fingerprint(Sha256(json), adminPassword?.Hash),
		};
	}

	public static string? ReadSecret(string secretsDirectory, string name)
	{
		var path = Path.Join(secretsDirectory, name);
		// Trim drops the trailing newline that secret files often have; a file with only
		// whitespace becomes "", which Wrap treats as absent.
		return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
	}

	public static string Sha256(string value) => Sha256(Encoding.UTF8.GetBytes(value));
	/// <summary>
	/// Yields 64 lowercase hex characters.
	/// </summary>
	public static string Sha256(byte[] value) => Convert.ToHexString(SHA256.HashData(value)).ToLowerInvariant();

	/// <summary>
	/// Secrets contribute their hash, bools "true" or "false", null "\0", and everything else its
	/// invariant-culture form, so 1.5 is always "1.5"; Fingerprint("a", true, null) hashes "a",
	/// U+001F, "true", U+001F, "\0".
	/// </summary>
	public static string Fingerprint(params object?[] parts) =>
		Sha256(string.Join("\u001F", parts.Select(p => p switch
		{
			DeploymentBootstrapSecret s => s.Hash,
			bool b => b ? "true" : "false",
			null => "\0",
			_ => Convert.ToString(p, CultureInfo.InvariantCulture) ?? "",
		})));

	private static DeploymentBootstrapSecret? Wrap(string? value) =>
		string.IsNullOrEmpty(value) ? null : new DeploymentBootstrapSecret(value);

	private static string FromEnvironment(string variable, string fallback) =>
		Environment.GetEnvironmentVariable(variable) is var value && !string.IsNullOrWhiteSpace(value) ? value : fallback;
}
