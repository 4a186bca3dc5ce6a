using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Security;
using ValbeLia.Services.Licensing;

namespace ValbeLia.Services.PanelUsers;

/// <summary>
/// The panel's part of the sign-in handshake with a core.
///
/// The Admin has one P-256 key, kept as PKCS#8 PEM (a private key's standard storage form)
/// on the identity row. Its SubjectPublicKeyInfo (SPKI) is handed out together with an
/// endorsement — a signature by the foundation license key over the context string, a zero
/// byte and the SPKI — which ties that public key to this install.
///
/// Each core additionally has a per-core shared secret of random bytes, stored as base64.
/// This class only keeps the keys.
/// </summary>
public sealed class PanelAuthKeys
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly AdminIdentityService _adminIdentity;
    private readonly LicenseSigner _licenseSigner;
    private readonly TimeProvider _clock;
    private readonly ILogger<PanelAuthKeys> _logger;
    /// <summary>
    /// Serialises the first key load so concurrent callers never mint two keys. Once the key is
    /// loaded it is read without the gate.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    private ECDiffieHellman? _key;
    private byte[]? _spki;

    public const string EndorsementContext = "ather-panel-auth-key-v1";
    public const int CoreSecretBytes = 32;

    public PanelAuthKeys(
        IServiceScopeFactory scopeFactory,
        AdminIdentityService adminIdentity,
        LicenseSigner licenseSigner,
        TimeProvider clock,
        ILogger<PanelAuthKeys> logger)
    {
        _scopeFactory = scopeFactory;
        _adminIdentity = adminIdentity;
        _licenseSigner = licenseSigner;
        _clock = clock;
        _logger = logger;
    }

    public async Task<ECDiffieHellman> GetKeyAsync(CancellationToken cancellationToken)
    {
        // Fast path without the gate. After the first successful load, every call returns the same
        // instance.
        if (_key is not null)
            return _key;
        await _gate.WaitAsync(cancellationToken);
        try
        {
            // Checked again under the gate because another caller may have loaded the key while
            // this one waited. If LoadAsync throws, _key stays null and the next call tries again.
            if (_key is null)
            {
                var key = await LoadAsync(cancellationToken);
                // _spki is set before _key, so a caller that finds _key set also finds _spki set.
                // GetMaterialAsync relies on that.
                _spki = key.ExportSubjectPublicKeyInfo();
                _key = key;
            }
            return _key;
        }
        finally
        {
            _gate.Release();
        }
    }

    public async Task<PanelAuthMaterial> GetMaterialAsync(CancellationToken cancellationToken)
    {
        await GetKeyAsync(cancellationToken);
        var spki = _spki!;
        var key = await _licenseSigner.GetAsync(cancellationToken);
        return new PanelAuthMaterial(spki, LicenseSigner.SignWithContext(key.Key, EndorsementContext, spki));
    }

    /// <summary>Whether the foundation license key's signature ties this SPKI to the install.</summary>
    public async Task<bool> EndorsesAsync(byte[] spki, byte[] endorsement, CancellationToken cancellationToken)
    {
        // Empty input is refused before the license key is fetched.
        if (spki.Length == 0 || endorsement.Length == 0)
            return false;
        var key = await _licenseSigner.GetAsync(cancellationToken);
        // The signed bytes are the ASCII context, one zero byte, then the SPKI. The context is 23
        // bytes, so the zero sits at index 23 and the SPKI starts at index 24. The zero comes from
        // the fresh array, since nothing writes that index.
        var signed = new byte[EndorsementContext.Length + 1 + spki.Length];
        Encoding.ASCII.GetBytes(EndorsementContext, signed);
        spki.CopyTo(signed, EndorsementContext.Length + 1);
        return key.Key.VerifyData(signed, endorsement, HashAlgorithmName.SHA256,
            DSASignatureFormat.Rfc3279DerSequence);
    }

    /// <summary>The core's shared secret, made on first use — or replaced when the stored copy is missing or unreadable.</summary>
    public async Task<PanelAuthCoreSecret> GetOrCreateCoreSecretAsync(
        long instanceId, string coreId, CancellationToken cancellationToken)
    {
        using var scope = _scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        // The snapshot is taken before the query, so a decryption failure during this read pushes
        // the count above it, which is what the guard compares.
        var undecryptableBefore = SecretColumns.UndecryptableCount;
        // Fetches rows sharing either the instance or the core. Rows pairing this instance with
        // another core, or this core with another instance, are cleared below as well.
        var rows = await context.PanelAuthCoreSecret
            .Where(s => s.AtherInstanceModelId == instanceId || s.CoreId == coreId)
            .ToListAsync(cancellationToken);
        var stored = rows.FirstOrDefault(s => s.AtherInstanceModelId == instanceId && s.CoreId == coreId);
        if (stored is not null && TryDecode(stored.Secret) is { } existing)
            return new PanelAuthCoreSecret(instanceId, coreId, existing, Created: false);

        // Minting again must never write a fresh secret over one it just failed to read: the core that holds the
        // real one would then refuse the new secret, and the panel would run commands on a core that will never answer.
        RefuseIfUndecryptable(undecryptableBefore, $"replace the panel sign-in secret for core {coreId}");

        // Afterwards only the one row for this pair remains. The removal is saved before the new
        // row is added.
        context.PanelAuthCoreSecret.RemoveRange(rows);
        await context.SaveChangesAsync(cancellationToken);
        var secret = RandomNumberGenerator.GetBytes(CoreSecretBytes);
        context.PanelAuthCoreSecret.Add(new PanelAuthCoreSecretModel
        {
            AtherInstanceModelId = instanceId,
            CoreId = coreId,
            Secret = Convert.ToBase64String(secret),
            CreatedUnixMs = _clock.GetUtcNow().ToUnixTimeMilliseconds()
        });
        await context.SaveChangesAsync(cancellationToken);
        _logger.LogInformation("Made a panel sign-in secret for instance {InstanceId} (core {CoreId})",
            instanceId, coreId);
        return new PanelAuthCoreSecret(instanceId, coreId, secret, Created: true);
    }

    /// <summary>
    /// The shared secret already held for a core — unlike GetOrCreateCoreSecretAsync this never makes one,
    /// so it can be used without changing any state.
    /// </summary>
    public static async Task<PanelAuthCoreSecret?> FindCoreSecretAsync(
        AppDbContext context, string coreId, CancellationToken cancellationToken)
    {
        // Matches on the core id alone. Rows written by GetOrCreateCoreSecretAsync leave at most
        // one per core.
        var stored = await context.PanelAuthCoreSecret.AsNoTracking()
            .FirstOrDefaultAsync(s => s.CoreId == coreId, cancellationToken);
        // A stored secret that is not valid base64 or not 32 bytes is reported as absent here,
        // never replaced.
        if (stored is null || TryDecode(stored.Secret) is not { } secret)
            return null;
        return new PanelAuthCoreSecret(stored.AtherInstanceModelId, stored.CoreId, secret, Created: false);
    }

    /// Refuses to replace a stored secret when any read in this flow could not be decrypted.
    ///
    /// A secret column that fails to read back looks exactly like one that was never written, so the flow above would
    /// silently overwrite it with a fresh secret — after which the core holding the original key refuses every command
    /// from this panel.
    private void RefuseIfUndecryptable(long undecryptableBefore, string action) =>
        SecretGuard.RefuseIfUndecryptable(_logger, undecryptableBefore, action);

    private static byte[]? TryDecode(string? stored)
    {
        if (string.IsNullOrEmpty(stored))
            return null;
        try
        {
            var bytes = Convert.FromBase64String(stored);
            // Any length other than CoreSecretBytes counts as unreadable.
            // GetOrCreateCoreSecretAsync then replaces it, and FindCoreSecretAsync returns null.
            return bytes.Length == CoreSecretBytes ? bytes : null;
        }
        catch (FormatException)
        {
            return null;
        }
    }

    private async Task<ECDiffieHellman> LoadAsync(CancellationToken cancellationToken)
    {
        var identity = await _adminIdentity.GetAsync(cancellationToken);
        using var scope = _scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        // Taken before the read below, for the same comparison as in GetOrCreateCoreSecretAsync.
        var undecryptableBefore = SecretColumns.UndecryptableCount;
        // Ordered by Id so the same identity row is used on every load. FirstAsync throws when
        // there is none.
        var stored = await context.AdminIdentity.OrderBy(i => i.Id).FirstAsync(cancellationToken);
        if (!string.IsNullOrEmpty(stored.PanelAuthKeyPem))
        {
            // The curve comes from the stored PEM; only a freshly made key is pinned to P-256. A
            // malformed PEM throws here, so the load fails without minting a new key.
            var loaded = ECDiffieHellman.Create();
            loaded.ImportFromPem(stored.PanelAuthKeyPem);
            return loaded;
        }

        // A failed read and a genuinely empty column look identical from here, and minting again would overwrite the key
        // the cores already hold — so refuse.
        RefuseIfUndecryptable(undecryptableBefore, "make a panel sign-in key");

        var fresh = ECDiffieHellman.Create(ECCurve.NamedCurves.nistP256);
        stored.PanelAuthKeyPem = fresh.ExportPkcs8PrivateKeyPem();
        stored.PanelAuthKeyCreatedUnixMs = _clock.GetUtcNow().ToUnixTimeMilliseconds();
        await context.SaveChangesAsync(cancellationToken);
        _logger.LogInformation("Made a panel sign-in key for this Admin");
        return fresh;
    }
}
