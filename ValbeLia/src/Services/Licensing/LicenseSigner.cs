using System.Security.Cryptography;
using Google.Protobuf;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using ValbeLia.Protos;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// Signs the licences this Admin pushes to a core, so the core can check that they come from this Admin and were
/// meant for it.
///
/// Where the key comes from:
///   - SigningKeyFile, highest priority. A PEM of an ECDSA P-256 key, from `openssl ecparam -name prime256v1 -genkey -noout`.
///     This is what you use when the key has to be kept somewhere you control, or shared between Admins.
///   - Otherwise a row in the Admin's own database, made on first use.
///
/// Rotation keeps the previous key alongside the new one rather than simply replacing it.
/// </summary>
public sealed class LicenseSigner
{
    /// <summary>The domain separation for the payload signature. Must match the core.</summary>
    public const string LicenseContext = "quamenia-license-v1";
    /// <summary>The domain separation for the endorsement. Must match the core.</summary>
    public const string EndorsementContext = "quamenia-license-signer-v1";

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly AdminIdentityService _adminIdentity;
    private readonly IOptions<LicensingOptions> _options;
    private readonly TimeProvider _clock;
    private readonly ILogger<LicenseSigner> _logger;

    /// <summary>One load or rotation of the key at a time.</summary>
    private readonly SemaphoreSlim _gate = new(1, 1);
    private LicenseSigningKey? _key;

    public LicenseSigner(
        IServiceScopeFactory scopeFactory, AdminIdentityService adminIdentity, IOptions<LicensingOptions> options,
        TimeProvider clock, ILogger<LicenseSigner> logger)
    {
        _scopeFactory = scopeFactory;
        _adminIdentity = adminIdentity;
        _options = options;
        _clock = clock;
        _logger = logger;
    }

    public bool Enabled => _options.Value.SignLicenses;

    /// <summary>
    /// The short id of a signing key: the first eight bytes of the SHA-256 of its public key, in lower-case hex.
    /// </summary>
    public static string KeyIdOf(byte[] spki) =>
        Convert.ToHexString(SHA256.HashData(spki))[..16].ToLowerInvariant();

    /// <summary>Signs <paramref name="message"/> under <paramref name="context"/>, the same way the core verifies it.</summary>
    public static byte[] SignWithContext(ECDsa key, string context, byte[] message)
    {
        // One byte between context and message stays zero, so the signed bytes are context, a zero
        // byte, then the message. The context is written as ASCII, so its length in chars equals
        // its length in bytes.
        var data = new byte[context.Length + 1 + message.Length];
        System.Text.Encoding.ASCII.GetBytes(context, data);
        message.CopyTo(data, context.Length + 1);
        // DER-encoded signature rather than the fixed 64-byte r||s form; the core has to read the
        // same format.
        return key.SignData(data, HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence);
    }

    /// <summary>
    /// Builds the signed container for <paramref name="license"/>: the payload, its signature and the signer's public
    /// key, plus the endorsement where the key has one.
    /// </summary>
    public static byte[] Seal(LicenseSigningKey key, LicenseInfo license, string coreId, long issuedUnixMs, string adminId)
    {
        // The licence is cloned so the payload doesn't share the request's message.
        var payload = new LicensePayload
        {
            License = license.Clone(),
            CoreId = coreId,
            IssuedUnixMs = issuedUnixMs,
            AdminId = adminId
        }.ToByteArray();

        var container = new SignedLicense
        {
            Payload = Google.Protobuf.ByteString.CopyFrom(payload),
            Signature = Google.Protobuf.ByteString.CopyFrom(SignWithContext(key.Key, LicenseContext, payload)),
            SignerPublicKey = Google.Protobuf.ByteString.CopyFrom(key.Spki)
        };
        // The endorsement is left unset when the key has none.
        if (key.Endorsement is not null)
            container.SignerEndorsement = Google.Protobuf.ByteString.CopyFrom(key.Endorsement);

        return container.ToByteArray();
    }

    /// <summary>The key to sign with, creating one if there isn't one yet.</summary>
    public async Task<LicenseSigningKey> GetAsync(CancellationToken cancellationToken)
    {
        // Read without the gate once a key is set; only the first load and rotations take it.
        if (_key is not null)
            return _key;

        await _gate.WaitAsync(cancellationToken);
        try
        {
            // Checked again under the gate, so callers that queued behind a first load reuse its
            // key instead of loading a second one.
            return _key ??= await LoadAsync(cancellationToken);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Replaces the key, keeping the old one as the previous key.
    ///
    /// Not possible when the key comes from a file: rotating there is putting a new file in place.
    /// </summary>
    public async Task<LicenseSigningKey> RotateAsync(CancellationToken cancellationToken)
    {
        await _gate.WaitAsync(cancellationToken);
        try
        {
            // Checked under the gate so a file-based key can't be replaced by a database one while
            // it loads.
            if (!string.IsNullOrWhiteSpace(_options.Value.SigningKeyFile))
                throw new InvalidOperationException("The licence signing key comes from a file. Replace the file to change it.");

            using var scope = _scopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            // The first identity row by id holds the key; FirstAsync throws if there is none, so
            // this expects the identity to exist already.
            var row = await context.AdminIdentity.OrderBy(i => i.Id).FirstAsync(cancellationToken);

            using var fresh = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            // The key being replaced becomes the previous key; whatever was previous before is
            // dropped, so only two keys are ever kept.
            row.PreviousLicenseSigningKeyPem = row.LicenseSigningKeyPem;
            row.LicenseSigningKeyPem = fresh.ExportPkcs8PrivateKeyPem();
            row.LicenseSigningKeyCreatedUnixMs = _clock.GetUtcNow().ToUnixTimeMilliseconds();
            await context.SaveChangesAsync(cancellationToken);

            // The key in use is swapped before the old one is disposed, so GetAsync never hands
            // out a disposed key.
            var old = _key;
            _key = FromRow(row);
            old?.Dispose();

            _logger.LogInformation("Licence signing key rotated to {KeyId} (was {Previous})", _key.KeyId, _key.PreviousKeyId);
            return _key;
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Puts a signed licence on the request, if signing is on, there is a licence to sign and the core says who it is.
    /// </summary>
    public async Task SignAsync(
        GrpcChannel channel, PushLicenseRequest request, DateTime deadline, CancellationToken cancellationToken)
    {
        // No signing and no server calls when signing is off or the request carries no licence.
        if (!Enabled || request.LICENSEINFO is null) return;

        // Asked of the core: the payload names the core it is meant for, and is never dated before the licence the
        // core already holds.
        string coreId;
        long current;
        try
        {
            var status = await new AuthService.AuthServiceClient(channel)
                .GetAuthStatusAsync(new Google.Protobuf.WellKnownTypes.Empty(), deadline: deadline, cancellationToken: cancellationToken);
            coreId = status.CoreId;

            var held = await new LicenseService.LicenseServiceClient(channel)
                .GetLicenseByIdAsync(new GetLicenseByIdRequest(), deadline: deadline, cancellationToken: cancellationToken);
            current = held.ISSUEDUNIXMS;
        }
        catch (RpcException ex) when (ex.StatusCode == StatusCode.Unimplemented)
        {
            // A core that doesn't know these calls gets the licence unsigned.
            return;
        }

        // A core that reports no id gets the licence unsigned, since the payload has to name the
        // core it is meant for.
        if (string.IsNullOrEmpty(coreId)) return;

        var key = await GetAsync(cancellationToken);
        var identity = await _adminIdentity.GetAsync(cancellationToken);
        // Never earlier than the licence the core already holds: with the clock at 1000 and the
        // held licence issued at 1500, the payload is dated 1500.
        var issuedUnixMs = Math.Max(_clock.GetUtcNow().ToUnixTimeMilliseconds(), current);
        request.SIGNEDLICENSE = Google.Protobuf.ByteString.CopyFrom(Seal(key, request.LICENSEINFO, coreId, issuedUnixMs, identity.Id));
    }

    private async Task<LicenseSigningKey> LoadAsync(CancellationToken cancellationToken)
    {
        var file = _options.Value.SigningKeyFile;
        if (!string.IsNullOrWhiteSpace(file))
        {
            var key = ECDsa.Create();
            key.ImportFromPem(await File.ReadAllTextAsync(file, cancellationToken));
            // A 256-bit key is taken as P-256; any other size is refused and the key disposed
            // before throwing.
            if (key.KeySize != 256)
            {
                key.Dispose();
                throw new InvalidOperationException($"{file} doesn't hold an ECDSA P-256 private key.");
            }
            // For a file key, the creation time is the file's last write time.
            var loaded = new LicenseSigningKey(key, LicenseSigningKeySource.File, new DateTimeOffset(File.GetLastWriteTimeUtc(file)).ToUnixTimeMilliseconds());
            _logger.LogInformation("Licence signing key {KeyId} loaded from {File}", loaded.KeyId, file);
            return loaded;
        }

        // The key is kept on the identity row, so the identity is made here first if that hasn't happened yet.
        await _adminIdentity.GetAsync(cancellationToken);

        using var scope = _scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        var row = await context.AdminIdentity.OrderBy(i => i.Id).FirstAsync(cancellationToken);
        // Made only when the row has no key yet; an existing key is left as it is.
        if (string.IsNullOrEmpty(row.LicenseSigningKeyPem))
        {
            using var made = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            row.LicenseSigningKeyPem = made.ExportPkcs8PrivateKeyPem();
            row.LicenseSigningKeyCreatedUnixMs = _clock.GetUtcNow().ToUnixTimeMilliseconds();
            await context.SaveChangesAsync(cancellationToken);
            _logger.LogInformation("Made a licence signing key for this Admin");
        }
        // The row is read back in full, so a previous key left by an earlier rotation is loaded
        // too.
        return FromRow(row);
    }

    private static LicenseSigningKey FromRow(ValbeLia.Models.AdminIdentityModel row)
    {
        var key = ECDsa.Create();
        key.ImportFromPem(row.LicenseSigningKeyPem);
        ECDsa? previous = null;
        if (!string.IsNullOrEmpty(row.PreviousLicenseSigningKeyPem))
        {
            previous = ECDsa.Create();
            previous.ImportFromPem(row.PreviousLicenseSigningKeyPem);
        }
        return new LicenseSigningKey(key, LicenseSigningKeySource.Database, row.LicenseSigningKeyCreatedUnixMs, previous);
    }
}
