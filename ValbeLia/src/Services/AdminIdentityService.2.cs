using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;

namespace ValbeLia.Services;

/// <summary>
/// Holds this Admin installation's own identity.
///
/// It is a single row in the database, created on first use with a random id and the hardware id
/// of the machine that made it. The name, the address, and the contact can be changed at will.
/// When the current machine's hardware id differs from the stored one, the database is reported
/// as copied from another machine.
/// </summary>
public sealed class AdminIdentityService(IServiceScopeFactory scopeFactory, Func<string> currentHardwareId, ILogger<AdminIdentityService> logger)
{
	/// <summary>
	/// The id is published with this prefix in front, so the prefix is part of what other parties
	/// see as this Admin's name.
	/// </summary>
	public const string UrnPrefix = "urn:quamenia:admin:";

	// The product's own name, so that a freshly installed Admin says something without any
	// configuring.
	public const string DefaultName = "BradaVik";

	// Length of the generated id in hex characters.
	public const int IdLength = 32;

	// The bounds the settings page offers, re-checked here.
	public const int MaxName = 100;
	public const int MaxUrl = 300;
	public const int MaxContact = 200;

	private readonly SemaphoreSlim _gate = new(1, 1);

	// Whether the copy warning has been logged on this run.
	private bool _reportedCopy;

	public async Task<AdminIdentitySnapshot> GetAsync(CancellationToken cancellationToken)
	{
		// One gate for reads and changes, so two first calls cannot each create a row and a change
		// never interleaves with a snapshot.
		await _gate.WaitAsync(cancellationToken);

		try
		{
			using var scope = scopeFactory.CreateScope();
			var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();

			var row = await EnsureAsync(context, cancellationToken);

			return await SnapshotAsync(context, row, cancellationToken);
		}
		finally
		{
			_gate.Release();
		}
	}

	/// <summary>
	/// Changes the name, the address, or the contact. Returns the new snapshot, or an error when
	/// the input is not valid.
	/// </summary>
	public async Task<(AdminIdentitySnapshot? Snapshot, string? Error)> UpdateAsync(AdminIdentityUpdate update,
		CancellationToken cancellationToken)
	{
		var checkedFields = Validate(update);

		if (checkedFields.Error is not null)
			return (null, checkedFields.Error);

		var snapshot = await ChangeAsync(
			row =>
			{
				row.Name = checkedFields.Name;
				row.Url = checkedFields.Url;
				row.Contact = checkedFields.Contact;
				row.AnnounceOnNetwork = update.AnnounceOnNetwork;
			},
			"updated", cancellationToken);

		return (snapshot, null);
	}

	/// <summary>
	/// A fresh id and this machine's hardware id. The name, the address, and the contact remain.
	/// </summary>
	public Task<AdminIdentitySnapshot> MakeNewIdentityAsync(CancellationToken cancellationToken)
	{
		return ChangeAsync(row =>
			{
				row.InstallationId = NewId();
				row.InstallationHardwareId = currentHardwareId();

				// A new id is a new identity, so a later mismatch deserves a fresh warning.
				_reportedCopy = false;
			},
			"replaced with a new id", cancellationToken);
	}

	/// <summary>
	/// Keeps the id and records this machine's hardware id, which clears the copy warning.
	/// </summary>
	public Task<AdminIdentitySnapshot> KeepIdentityAsync(CancellationToken cancellationToken)
	{
		return ChangeAsync(row =>
			{
				row.InstallationHardwareId = currentHardwareId();
				_reportedCopy = false;
			},
			"kept on this machine", cancellationToken);
	}

	// Checked here, because the settings form is not the only way to reach these.
	public static (string? Name, string? Url, string? Contact, string? Error) Validate(AdminIdentityUpdate update)
	{
		var name = Clean(update.Name);
		var url = Clean(update.Url);
		var contact = Clean(update.Contact);

		// Lengths are checked after trimming, so surrounding spaces do not count toward the
		// limits.
		if (name?.Length > MaxName)
			return (null, null, null, $"The name can be at most {MaxName} characters.");

		if (contact?.Length > MaxContact)
			return (null, null, null, $"The contact can be at most {MaxContact} characters.");

		if (url?.Length > MaxUrl)
			return (null, null, null, $"The address can be at most {MaxUrl} characters.");

		// Line breaks and other control characters are refused, keeping each value to one line.
		if (HasControlCharacters(name) || HasControlCharacters(contact) || HasControlCharacters(url))
			return (null, null, null, "Use a single line of text.");

		// An empty box is allowed and clears the address; only a given address must be http or
		// https.
		if (url is not null && !IsHttpUrl(url))
			return (null, null, null, "The address must start with http:// or https://.");

		return (name, url, contact, null);
	}

	// Uppercase hex pairs joined by colons. Anything that is not 256 bits yields an empty string.
	public static string NormalizeFingerprint(string fingerprint)
	{
		// Colons and spaces are dropped first, so "ab:cd" and "AB CD" reduce to the same hex.
		var hex = new string(fingerprint.Where(c => c != ':' && c != ' ').ToArray()).ToUpperInvariant();

		// 64 hex characters are 32 bytes, the size of a SHA-256 digest.
		if (hex.Length != 64 || !hex.All(Uri.IsHexDigit))
			return "";

		// For example "ABCD…" becomes "AB:CD:…", 32 pairs with 31 colons.
		return string.Join(':', hex.Chunk(2).Select(c => new string(c)));
	}

	private async Task<AdminIdentitySnapshot> ChangeAsync(Action<AdminIdentityModel> change, string what,
		CancellationToken cancellationToken)
	{
		await _gate.WaitAsync(cancellationToken);

		try
		{
			using var scope = scopeFactory.CreateScope();
			var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();

			var row = await EnsureAsync(context, cancellationToken);

			// The change runs on the tracked row, so SaveChanges writes whatever fields it set.
			change(row);

			await context.SaveChangesAsync(cancellationToken);

			logger.LogInformation("This Admin's identity {Id} was {What}", row.InstallationId, what);

			return await SnapshotAsync(context, row, cancellationToken);
		}
		finally
		{
			_gate.Release();
		}
	}

	// Created by the first call that needs it. Only the first row is used if there are several.
	private async Task<AdminIdentityModel> EnsureAsync(AppDbContext context, CancellationToken cancellationToken)
	{
		// Ordering by Id makes "the first row" the same one on every call.
		var existing = await context.AdminIdentity.OrderBy(i => i.Id).FirstOrDefaultAsync(cancellationToken);

		if (existing is not null)
		{
			// A row without a hardware id gets this machine's.
			if (string.IsNullOrEmpty(existing.InstallationHardwareId))
			{
				var hardwareId = currentHardwareId();

				// An empty current hardware id is not stored, so the row stays open for a later
				// run that can read one.
				if (!string.IsNullOrEmpty(hardwareId))
				{
					existing.InstallationHardwareId = hardwareId;
					await context.SaveChangesAsync(cancellationToken);
				}
			}

			return existing;
		}

		var row = new AdminIdentityModel
		{
			InstallationId = NewId(),
			InstallationHardwareId = currentHardwareId(),
			CreatedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
		};

		context.AdminIdentity.Add(row);
		await context.SaveChangesAsync(cancellationToken);

		logger.LogInformation("This Admin's identity is {Id}", row.InstallationId);

		return row;
	}

	private async Task<AdminIdentitySnapshot> SnapshotAsync(AppDbContext context, AdminIdentityModel row,
		CancellationToken cancellationToken)
	{
		// Fingerprints of every authority this instance holds a private key for.
		var own = await context.CertificateAuthority.AsNoTracking()
			.Where(c => c.PrivateKeyPem != null && c.PrivateKeyPem != "")
			.OrderBy(c => c.Id)
			.Select(c => c.Sha256Fingerprint)
			.ToListAsync(cancellationToken);

		var hardwareId = currentHardwareId();
		// Copied only when both ids are known and differ; with either missing there is no warning.
		var copied = !string.IsNullOrEmpty(hardwareId) && !string.IsNullOrEmpty(row.InstallationHardwareId)
			&& ! string.Equals(hardwareId, row.InstallationHardwareId, StringComparison.Ordinal);

		// Once per run, so a header refreshed often does not log an error every few seconds.
		if (copied && ! _reportedCopy)
		{
			_reportedCopy = true;

			logger.LogWarning(
				"This Admin's identity {Id} was made on another machine. If this database was copied from another Admin, make a new identity under Settings › Server.",
				row.InstallationId);
		}

		// Fingerprints that fail to normalize are dropped and duplicates collapse, so the list
		// holds only well-formed, distinct values.
		return new AdminIdentitySnapshot(row.InstallationId, row.Name, row.Url, row.Contact,
			row.AnnounceOnNetwork, own.Select(NormalizeFingerprint).Where(f => f.Length > 0).Distinct().ToList(),
			!string.IsNullOrEmpty(hardwareId), copied);
	}

	// 16 random bytes as lowercase hex.
	private static string NewId()
	{
		// 16 bytes give 32 hex characters, matching IdLength.
		return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
	}

	// Treats a blank box as none at all.
	private static string? Clean(string? value)
	{
		var trimmed = value?.Trim();

		return string.IsNullOrEmpty(trimmed) ? null : trimmed;
	}

	private static bool HasControlCharacters(string? value)
	{
		return value is not null && value.Any(char.IsControl);
	}

	private static bool IsHttpUrl(string url)
	{
		// Uri.TryCreate can accept input with spaces, so the raw text is also checked for them.
		return Uri.TryCreate(url, UriKind.Absolute, out var uri)
			&& (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
			&& ! string.IsNullOrEmpty(uri.Host)
			&& ! url.Contains(' ');
	}
}
