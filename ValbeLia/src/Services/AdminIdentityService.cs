using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;

namespace ValbeLia.Services;

/// <summary>
/// Persists this Admin's own stable identity and takes it off back ups.
/// 
/// A back up is the DATA, not the INSTALLATION. The identity records the
/// machine it was made on, so a database restored or copied onto another
/// machine is noticed rather than letting two Admins answer as the same one.
/// </summary>
public sealed class AdminIdentityService
{
    /// <summary>
    /// One id, one prefix, so "urn:quamenia:*" means an Quamenia thing. "admin" names
    /// the kind.
    /// </summary>
    public const string UrnPrefix = "urn:quamenia:admin:";

    public const string DefaultName = "BradaVik";

    /// <summary>
    /// NewId draws 16 random bytes and writes each as two hex digits, so an id is always 32
    /// characters.
    /// </summary>
    public const int IdLength = 32;

    /// <summary>
    /// Room for a sensible title.
    /// </summary>
    public const int MaxName = 100;

    public const int MaxContact = 200;

    /// <summary>
    /// Above a URL, so one can be pasted, but well below what a string
    /// argument or a back up file will carry.
    /// </summary>
    public const int MaxUrl = 300;

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly Func<string> _currentHardwareId;
    private readonly ILogger<AdminIdentityService> _logger;
    /// <summary>
    /// Reads and changes both pass through this gate, so concurrent first calls within this
    /// instance cannot each find no row and insert two.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    /// <summary>
    /// Reported once, the first time a snapshot is taken while the identity
    /// was made on another machine, rather than on every sighting.
    /// </summary>
    private bool _reportedCopy;

    /// <summary>
    /// The hardware id is read again at every use rather than once here. An empty value means
    /// "unknown" everywhere below.
    /// </summary>
    public AdminIdentityService(IServiceScopeFactory scopeFactory, Func<string> currentHardwareId, ILogger<AdminIdentityService> logger)
    {
        _scopeFactory = scopeFactory;
        _currentHardwareId = currentHardwareId;
        _logger = logger;
    }

    /// <summary>
    /// Reads the identity, making it on the first call, and which Cores this
    /// Admin will answer for.
    /// </summary>
    public async Task<AdminIdentitySnapshot> GetAsync(CancellationToken cancellationToken)
    {
        await _gate.WaitAsync(cancellationToken);
        try
        {
            using var scope = _scopeFactory.CreateScope();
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
    /// Replaces the operator's own words about this Admin and whether it is
    /// announced on the network. What the identity is, and where it was made,
    /// are not affected.
    /// </summary>
    public async Task<(AdminIdentitySnapshot? Snapshot, string? Error)> UpdateAsync(AdminIdentityUpdate update, CancellationToken cancellationToken)
    {
        var (name, url, contact, error) = Validate(update);
        if (error is not null)
        {
            return (null, error);
        }

        // Validation runs before the gate is taken, so a rejected update never opens a scope or
        // touches the database.
        var snapshot = await ChangeAsync(row =>
        {
            row.Name = name;
            row.Url = url;
            row.Contact = contact;
            row.AnnounceOnNetwork = update.AnnounceOnNetwork;
        }, "updated", cancellationToken);

        return (snapshot, null);
    }

    /// <summary>Makes a new identity. Nothing that pinned the old one trusts this.</summary>
    public Task<AdminIdentitySnapshot> MakeNewIdentityAsync(CancellationToken cancellationToken)
        => ChangeAsync(row =>
        {
            row.InstallationId = NewId();
            row.InstallationHardwareId = _currentHardwareId();
            // Clearing the flag lets a later copy of this new identity be reported again.
            _reportedCopy = false;
        }, "replaced with a new id", cancellationToken);

    /// <summary>
    /// Keeps this Admin's place on this machine, for a database that was moved
    /// or copied rather than restored from a back up.
    /// </summary>
    public Task<AdminIdentitySnapshot> KeepIdentityAsync(CancellationToken cancellationToken)
        => ChangeAsync(row =>
        {
            row.InstallationHardwareId = _currentHardwareId();
            _reportedCopy = false;
        }, "kept on this machine", cancellationToken);

    /// <summary>
    /// Trims the values and checks their length, that each is a single line,
    /// and that the address is an http or https URL.
    /// </summary>
    public static (string? Name, string? Url, string? Contact, string? Error)
        Validate(AdminIdentityUpdate update)
    {
        var name = Clean(update.Name);
        var url = Clean(update.Url);
        var contact = Clean(update.Contact);

        // Lengths are checked after trimming, so surrounding spaces never count against the limit.
        if (name?.Length > MaxName)
        {
            return (null, null, null, $"The name can be at most {MaxName} characters.");
        }
        if (contact?.Length > MaxContact)
        {
            return (null, null, null, $"The contact can be at most {MaxContact} characters.");
        }
        if (url?.Length > MaxUrl)
        {
            return (null, null, null, $"The address can be at most {MaxUrl} characters.");
        }

        if (HasControlCharacters(name) || HasControlCharacters(contact) || HasControlCharacters(url))
        {
            return (null, null, null, "Use a single line of text.");
        }

        // A null address means "not set" and is allowed.
        if (url is not null && !IsHttpUrl(url))
        {
            return (null, null, null, "The address must start with http:// or https://.");
        }

        return (name, url, contact, null);
    }

    /// <summary>
    /// Compares certificate thumbprints the way an operator reads them: the hex is
    /// the same whether colons are there or not, and a page uppercases whatever it
    /// is handed, so a match that broke on either would be a false "changed".
    /// </summary>
    public static string NormalizeFingerprint(string fingerprint)
    {
        // A SHA-256 thumbprint is 32 bytes, or 64 hex digits. For example "ab cd:ef…" becomes
        // "AB:CD:EF…", 95 characters with the 31 colons.
        var hex = new string([.. fingerprint.Where(c => c != ':' && c != ' ')]).ToUpperInvariant();

        // An empty result means "not a thumbprint". SnapshotAsync drops those.
        if (hex.Length != 64 || !hex.All(Uri.IsHexDigit))
        {
            return "";
        }

        return string.Join(':', hex.Chunk(2).Select(c => new string(c)));
    }

    private async Task<AdminIdentitySnapshot> ChangeAsync(
        Action<AdminIdentityModel> change,
        string what,
        CancellationToken cancellationToken
    )
    {
        await _gate.WaitAsync(cancellationToken);
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            var row = await EnsureAsync(context, cancellationToken);

            // The change is applied to the tracked row and saved before logging and snapshotting,
            // so the snapshot shows what was stored.
            change(row);
            await context.SaveChangesAsync(cancellationToken);

            _logger.LogInformation("This Admin's identity {Id} was {What}", row.InstallationId, what);

            return await SnapshotAsync(context, row, cancellationToken);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// The one row, made on first use. A second row, left by anything, never wins.
    /// </summary>
    private async Task<AdminIdentityModel> EnsureAsync(AppDbContext context, CancellationToken cancellationToken)
    {
        // Ordering by Id makes the lowest row the one always used, whatever else is in the table.
        var row = await context.AdminIdentity.OrderBy(i => i.Id).FirstOrDefaultAsync(cancellationToken);
        if (row is not null)
        {
            // A row without a machine: the identity itself is kept, only the
            // machine that has it is filled in.
            if (string.IsNullOrEmpty(row.InstallationHardwareId))
            {
                var hardwareId = _currentHardwareId();
                // With no readable hardware id the row stays without a machine, and copy detection
                // is off until one can be read.
                if (!string.IsNullOrEmpty(hardwareId))
                {
                    row.InstallationHardwareId = hardwareId;
                    await context.SaveChangesAsync(cancellationToken);
                }
            }

            return row;
        }

        // The hardware id may be empty here. A later call fills it in through the branch above.
        row = new AdminIdentityModel
        {
            InstallationId = NewId(),
            InstallationHardwareId = _currentHardwareId(),
            CreatedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
        };
        context.AdminIdentity.Add(row);
        await context.SaveChangesAsync(cancellationToken);

        _logger.LogInformation("This Admin's identity is {Id}", row.InstallationId);

        return row;
    }

    private async Task<AdminIdentitySnapshot> SnapshotAsync(AppDbContext context, AdminIdentityModel row, CancellationToken cancellationToken)
    {
        // Which Cores to answer for: every CA this Admin holds the key of, so
        // Cores that still trust an older CA are not stranded.
        var fingerprints = await context.CertificateAuthority
            .AsNoTracking()
            .Where(c => c.PrivateKeyPem != null && c.PrivateKeyPem != "")
            .OrderBy(c => c.Id)
            .Select(c => c.Sha256Fingerprint)
            .ToListAsync(cancellationToken);

        var hardwareId = _currentHardwareId();
        // Both ids must be known and differ ordinally. An unknown id on either side never counts
        // as copied.
        var copied = !string.IsNullOrEmpty(hardwareId)
                     && !string.IsNullOrEmpty(row.InstallationHardwareId)
                     && !string.Equals(hardwareId, row.InstallationHardwareId, StringComparison.Ordinal);

        // Warned once per instance of this service. MakeNewIdentityAsync and KeepIdentityAsync
        // re-arm it.
        if (copied && !_reportedCopy)
        {
            _reportedCopy = true;

            _logger.LogWarning(
                "This Admin's identity {Id} was made on another machine. If this database was copied from another Admin, make a new identity under Settings › Server.",
                row.InstallationId
            );
        }

        return new AdminIdentitySnapshot(
            row.InstallationId,
            row.Name,
            row.Url,
            row.Contact,
            row.AnnounceOnNetwork,
            [.. fingerprints.Select(NormalizeFingerprint).Where(f => f.Length > 0).Distinct()],
            !string.IsNullOrEmpty(hardwareId),
            copied
        );
    }

    /// <summary>
    /// Identifiers are lowercase, matching the Core's.
    /// </summary>
    private static string NewId() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

    private static string? Clean(string? value)
    {
        var trimmed = value?.Trim();

        // Whitespace-only input becomes null, so it clears the field rather than storing blanks.
        return string.IsNullOrEmpty(trimmed) ? null : trimmed;
    }

    /// <summary>
    /// Null has no control characters. Tabs and line breaks count as control characters.
    /// </summary>
    private static bool HasControlCharacters(string? value) => value?.Any(char.IsControl) == true;

    /// <summary>
    /// Uri.TryCreate can accept a space in the address, so the raw text is checked for one as well.
    /// </summary>
    private static bool IsHttpUrl(string url)
        => Uri.TryCreate(url, UriKind.Absolute, out var uri)
           && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
           && !string.IsNullOrEmpty(uri.Host)
           && !url.Contains(' ');
}
