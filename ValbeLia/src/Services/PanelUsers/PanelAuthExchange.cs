/*
 * Answers a sign-in relay from a known core over an encrypted, authenticated exchange. The
 * envelope is parsed and the core looked up first. An AES-GCM key is then derived by ECDH between
 * the server key and the core's ephemeral P-256 point, followed by HKDF. The decrypted request
 * must carry a valid HMAC under the core's shared secret, a timestamp within the allowed skew, and
 * a request id not seen before. Only then does the operation run against the panel user table. The
 * reply is sealed under the same key, bound to the core id and request id, and signed through the
 * license signer. Two in-memory dictionaries, seen request ids and failure counters, are shared
 * across calls and trimmed by Purge.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ValbeLia.Models.Enums;
using ValbeLia.Services.Licensing;

namespace ValbeLia.Services.PanelUsers;

public sealed class PanelAuthExchange
{
    /// <summary>
    /// Appears with the core id in both the HKDF info and the request AAD, so a key or ciphertext
    /// made for one core does not open for another.
    /// </summary>
    public const string RequestContext = "quamenia-panel-auth-v1";
    /// <summary>
    /// Used in the reply AAD and as the signing context, which keeps reply material apart from
    /// request material.
    /// </summary>
    public const string ReplyContext = "quamenia-panel-auth-reply-v1";
    public const int    Version       = 1;
    public const int    NonceBytes    = 12;
    public const int    TagBytes      = 16;
    /// <summary>
    /// A 0x04 prefix followed by 32-byte X and 32-byte Y; DeriveForAsync slices the point at
    /// [1..33] and [33..].
    /// </summary>
    public const int    PointBytes    = 65;   // uncompressed P-256 point
    public const int    RequestIdBytes = 16;

    /// <summary>
    /// A request stamped t passes the skew check only when it arrives between t-60 s and t+60 s.
    /// Its seen entry, added at arrival r, lasts until r+120 s, which is never earlier than t+60 s.
    /// So the entry outlives every moment the same request could still pass the skew check.
    /// </summary>
    public static readonly TimeSpan MaxSkew    = TimeSpan.FromSeconds(60);
    public static readonly TimeSpan ReplayWindow = TimeSpan.FromSeconds(120);

    /// <summary>
    /// The first five failures are free. The sixth blocks for 5 s, then 10, 20, 40, 80 and 160 s.
    /// The twelfth would be 320 s but is capped to 300 s.
    /// </summary>
    public const int FreeFailures = 5;
    public const int FirstBackoffSeconds = 5;
    public const int MaxBackoffSeconds = 300;
    /// <summary>
    /// Purge drops a counter only once it is unblocked and its last failure is older than this.
    /// </summary>
    private static readonly TimeSpan ForgetFailuresAfter = TimeSpan.FromMinutes(15);

    /// <summary>
    /// Mutable counter; every read and write happens under a lock on the instance itself.
    /// </summary>
    private sealed class Failures
    {
        public int  Count;
        public long BlockedUntilMs;
        public long LastFailureMs;
    }

    private readonly IServiceScopeFactory                  scopeFactory;
    private readonly PanelAuthKeys                         keys;
    private readonly LicenseSigner                         licenseSigner;
    private readonly TimeProvider                          clock;
    private readonly Microsoft.Extensions.Logging.ILogger<PanelAuthExchange> logger;
    /// <summary>
    /// Maps "coreId|requestIdText" to the expiry time in Unix milliseconds.
    /// </summary>
    private readonly ConcurrentDictionary<string, long>    _seen     = new(StringComparer.Ordinal);
    /// <summary>
    /// Keys are "user:" plus the username, or "core:" plus the core id.
    /// </summary>
    private readonly ConcurrentDictionary<string, Failures> _failures = new(StringComparer.Ordinal);
    /// <summary>
    /// Read and written through Interlocked so concurrent handlers see a whole value.
    /// </summary>
    private long                                           _lastPurgeMs;

    public PanelAuthExchange(
        IServiceScopeFactory scopeFactory,
        PanelAuthKeys keys,
        LicenseSigner licenseSigner,
        TimeProvider clock,
        Microsoft.Extensions.Logging.ILogger<PanelAuthExchange> logger)
    {
        this.scopeFactory = scopeFactory;
        this.keys         = keys;
        this.licenseSigner = licenseSigner;
        this.clock        = clock;
        this.logger       = logger;
    }

    /// <summary>
    /// The MAC covers this string, so the sender's MAC matches only if it joined the same six
    /// fields in this order with newline separators. An absent new password takes part as the empty
    /// string.
    /// </summary>
    public static string Canonical(string requestId, long unixMs, string op,
                                   string username, string password, string newPassword)
        => requestId + "\n" + unixMs.ToString(CultureInfo.InvariantCulture) + "\n"
         + op + "\n" + username + "\n" + password + "\n" + newPassword;

    /// <summary>
    /// HKDF-SHA256 producing a 32-byte AES-256 key, using the raw ECDH secret as input, the
    /// ephemeral point as salt, and context|coreId as info.
    /// </summary>
    public static byte[] DeriveKey(byte[] shared, byte[] epk, string coreId)
        => HKDF.DeriveKey(HashAlgorithmName.SHA256, shared, 32, epk,
            Encoding.UTF8.GetBytes(RequestContext + "|" + coreId));

    public static byte[] RequestAad(string coreId) => Encoding.UTF8.GetBytes(RequestContext + "|" + coreId);

    /// <summary>
    /// Carrying the request id text means a sealed reply cannot be opened as the answer to another
    /// request.
    /// </summary>
    public static byte[] ReplyAad(string coreId, string requestIdBase64)
        => Encoding.UTF8.GetBytes(ReplyContext + "|" + coreId + "|" + requestIdBase64);

    /// <summary>
    /// Malformed covers shape problems and Forbidden covers authentication failures. Operation
    /// results such as a wrong password still come back as Ok, with the result inside the sealed
    /// reply.
    /// </summary>
    public async Task<PanelAuthExchangeOutcome> HandleAsync(JsonElement body, CancellationToken cancellationToken)
    {
        var envelope = ParseEnvelope(body);
        if (envelope is null) return new(PanelAuthExchangeStatus.Malformed, null, "Malformed request");

        // Unknown core is refused before any crypto, so a stranger learns nothing
        PanelAuthCoreSecret? core;
        // The scope and its context are disposed before any crypto work begins.
        using (var scope = scopeFactory.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            core = await PanelAuthKeys.FindCoreSecretAsync(context, envelope.CoreId, cancellationToken);
        }
        if (core is null)
        {
            logger.LogWarning("Panel sign-in relay from unknown core {CoreId} refused", envelope.CoreId);
            return Forbidden("Unknown core");
        }

        byte[] key;
        // Importing a point that is not on the curve throws here, and that is reported as
        // Malformed rather than Forbidden.
        try { key = await DeriveForAsync(envelope, cancellationToken); }
        catch (CryptographicException) { return new(PanelAuthExchangeStatus.Malformed, null, "Malformed key"); }

        byte[] plaintext;
        try
        {
            // GCM rejects a wrong key, a changed ciphertext, or a core id different from the one
            // the sender bound into the AAD.
            plaintext = Open(key, envelope.Nonce, envelope.Ciphertext, RequestAad(envelope.CoreId));
        }
        catch (CryptographicException)
        {
            logger.LogWarning("Panel sign-in relay from core {CoreId} couldn't be decrypted", envelope.CoreId);
            return Forbidden("Couldn't decrypt the request");
        }

        var request = ParseRequest(plaintext);
        if (request is null) return new(PanelAuthExchangeStatus.Malformed, null, "Malformed request");

        var canonical = Canonical(request.RequestIdText, request.UnixMs, request.Op,
            request.Username, request.Password, request.NewPassword);
        // Anyone can make an ephemeral point, so the ECDH key alone does not identify the core.
        // Only the HMAC under the stored core secret proves the sender holds that secret.
        var mac = HMACSHA256.HashData(core.Secret, Encoding.UTF8.GetBytes(canonical));
        // Constant-time comparison, so response timing does not reveal how many bytes matched.
        if (!CryptographicOperations.FixedTimeEquals(mac, request.Mac))
        {
            logger.LogWarning("Panel sign-in relay from core {CoreId} has a bad MAC", envelope.CoreId);
            return Forbidden("Bad MAC");
        }

        var now = clock.GetUtcNow().ToUnixTimeMilliseconds();
        // For example, with now at 1_000_000, a UnixMs of 940_000 gives a difference of exactly
        // 60_000 and is accepted, while 939_999 is refused.
        if (Math.Abs(now - request.UnixMs) > (long)MaxSkew.TotalMilliseconds)
        {
            logger.LogWarning("Panel sign-in relay from core {CoreId} is stale ({Skew} ms)",
                envelope.CoreId, now - request.UnixMs);
            return Forbidden("Stale request");
        }

        // Expired entries go first, so an id whose window has lapsed is not still counted as seen.
        Purge(now);
        var seenKey = envelope.CoreId + "|" + request.RequestIdText;
        // TryAdd is atomic, so when two copies of one request race, only one proceeds. Only
        // requests that passed the MAC and skew checks take a slot.
        if (!_seen.TryAdd(seenKey, now + (long)ReplayWindow.TotalMilliseconds))
        {
            logger.LogWarning("Panel sign-in relay from core {CoreId} replayed request {RequestId}",
                envelope.CoreId, request.RequestIdText);
            return Forbidden("Replayed request");
        }

        var reply = await ProcessAsync(core, request, now, cancellationToken);
        // Every outcome from ProcessAsync, including throttled and refused, is sealed and signed
        // the same way.
        var sealedReply = await SealAsync(key, envelope.CoreId, request, reply, cancellationToken);
        return new(PanelAuthExchangeStatus.Ok, sealedReply, null);
    }

    private static PanelAuthExchangeOutcome Forbidden(string error) => new(PanelAuthExchangeStatus.Forbidden, null, error);

    private async Task<byte[]> DeriveForAsync(Envelope envelope, CancellationToken cancellationToken)
    {
        // The server's static key is combined with the core's ephemeral public point.
        var ours = await keys.GetKeyAsync(cancellationToken);
        using var theirs = ECDiffieHellman.Create(new ECParameters
        {
            Curve = ECCurve.NamedCurves.nistP256,
            Q     = new ECPoint { X = envelope.Epk[1..33], Y = envelope.Epk[33..] },
        });

        // This takes the raw shared secret and leaves key derivation to DeriveKey.
        var shared = ours.DeriveRawSecretAgreement(theirs.PublicKey);
        return DeriveKey(shared, envelope.Epk, envelope.CoreId);
    }

    /// <summary>
    /// Input layout is ciphertext followed by a 16-byte tag; for example, 50 bytes split into 34
    /// plaintext bytes and the tag.
    /// </summary>
    public static byte[] Open(byte[] key, byte[] nonce, byte[] sealedBytes, byte[] aad)
    {
        if (sealedBytes.Length < TagBytes) throw new CryptographicException("Too short");
        var plaintext = new byte[sealedBytes.Length - TagBytes];
        using var gcm = new AesGcm(key, TagBytes);
        gcm.Decrypt(nonce, sealedBytes.AsSpan(0, plaintext.Length), sealedBytes.AsSpan(plaintext.Length), plaintext, aad);
        return plaintext;
    }

    /// <summary>
    /// Produces the same ciphertext-then-tag layout that Open expects.
    /// </summary>
    public static byte[] Seal(byte[] key, byte[] nonce, byte[] plaintext, byte[] aad)
    {
        var cipher = new byte[plaintext.Length + TagBytes];
        using var gcm = new AesGcm(key, TagBytes);
        gcm.Encrypt(nonce, plaintext, cipher.AsSpan(0, plaintext.Length), cipher.AsSpan(plaintext.Length), aad);
        return cipher;
    }

    private async Task<JsonObject> SealAsync(
        byte[] key, string coreId, Request request, Reply reply, CancellationToken cancellationToken)
    {
        var body = new JsonObject
        {
            ["request_id"] = request.RequestIdText,
            ["result"]     = reply.Result,
        };
        if (reply.Message is not null) body["message"] = reply.Message;
        if (reply.User is { } user)
        {
            body["user_uuid"]              = user.Id.ToString("D");
            body["username"]               = user.Username;
            body["allow_empty_password"]   = user.AllowEmptyPassword;
            // A user with no recorded change is sent 0.
            body["password_changed_ms"]    = user.PasswordChangedAt ?? 0;
            // The hash goes out only on "ok" replies, where WithHash is set.
            if (reply.WithHash) body["password_hash"] = user.PasswordHash ?? "";
        }
        // Always present: 0 unless the reply is throttled.
        body["retry_after_s"] = reply.RetryAfter;

        // A fresh random nonce is drawn for each reply.
        var nonce = RandomNumberGenerator.GetBytes(NonceBytes);
        var ct = Seal(key, nonce, Encoding.UTF8.GetBytes(body.ToJsonString()), ReplyAad(coreId, request.RequestIdText));

        // Signed bytes are the raw 16-byte request id, then the 12-byte nonce, then the
        // ciphertext, which ties the signature to this request.
        var signed = new byte[RequestIdBytes + NonceBytes + ct.Length];
        request.RequestId.CopyTo(signed, 0);
        nonce.CopyTo(signed, RequestIdBytes);
        ct.CopyTo(signed, RequestIdBytes + NonceBytes);
        var signer = await licenseSigner.GetAsync(cancellationToken);

        return new JsonObject
        {
            ["v"]     = Version,
            ["nonce"] = Convert.ToBase64String(nonce),
            ["ct"]    = Convert.ToBase64String(ct),
            ["sig"]   = Convert.ToBase64String(LicenseSigner.SignWithContext(signer.Key, ReplyContext, signed)),
        };
    }

    private async Task<Reply> ProcessAsync(
        PanelAuthCoreSecret core, Request request, long now, CancellationToken cancellationToken)
    {
        var userKey = "user:" + request.Username;
        var coreKey = "core:" + core.CoreId;

        // Blocked if either the username or the core is blocked; the longer wait wins.
        var wait = Math.Max(Remaining(userKey, now), Remaining(coreKey, now));
        if (wait > 0)
        {
            // Throttling is answered before any database read.
            return new Reply("throttled", $"Too many attempts. Try again in {wait} seconds", RetryAfter: wait);
        }

        using var scope = scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        var user = await context.PanelUser
            .FirstOrDefaultAsync(u => u.Username == request.Username, cancellationToken);

        // The query's string comparison follows the database, while the C# != is ordinal, so a row
        // found by a looser match is still refused. Refusals record no failure.
        if (user is null || user.Username != request.Username || user.AuthSource != WebPanelUserAuthSource.Local
            || !await AssignedToCoreAsync(context, user.Id, core.InstanceId, cancellationToken))
        {
            return new Reply("refused", "This user can't sign in on this core");
        }

        // LastLoginAt is kept in seconds, whereas PasswordChangedAt is kept in milliseconds.
        var nowSeconds = now / 1000;
        // Each failure counts against both the user and the core. The user goes into the reply
        // without the hash.
        Reply Fail() { RecordFailure(userKey, now); RecordFailure(coreKey, now);
            return new Reply("invalid", "Invalid User ID or password", user); }
        // A successful credential check clears both counters.
        void Forget() { _failures.TryRemove(userKey, out _); _failures.TryRemove(coreKey, out _); }

        switch (request.Op)
        {
            case "verify":
                // A user awaiting setup can only present the reset code here; their stored
                // password is not checked.
                if (user.NeedsSetup)
                {
                    // A pending temporary code may only prove possession. It never becomes the saved password
                    if (PanelResetCode.Matches(request.Password, user.ResetCode))
                    {
                        Forget();
                        return new Reply("needs_setup", User: user);
                    }
                    return Fail();
                }
                // A successful verify saves LastLoginAt and returns the hash.
                if (!PanelPasswordHasher.Accepts(user, request.Password)) return Fail();
                Forget();
                user.LastLoginAt = nowSeconds;
                await context.SaveChangesAsync(cancellationToken);
                return new Reply("ok", User: user, WithHash: true);

            case "setup":
                // Setup requires pending setup state and a matching reset code carried in the
                // password field.
                if (!user.NeedsSetup || !PanelResetCode.Matches(request.Password, user.ResetCode))
                {
                    return Fail();
                }
                var setupProblem = PanelPasswordHasher.PasswordProblem(request.NewPassword, user.AllowEmptyPassword);
                // A rejected new password returns "invalid" without recording a failure, because
                // the presented credential was correct.
                if (setupProblem is not null) return new Reply("invalid", setupProblem, user);
                Forget();
                SetPassword(user, request.NewPassword);
                user.LastLoginAt = nowSeconds;
                await context.SaveChangesAsync(cancellationToken);
                logger.LogInformation("Panel user {Username} set their password on core {CoreId}", user.Username, core.CoreId);
                return new Reply("ok", User: user, WithHash: true);

            case "change":
                // The current password must pass; this path does not update LastLoginAt.
                if (!PanelPasswordHasher.Accepts(user, request.Password)) return Fail();
                var problem = PanelPasswordHasher.PasswordProblem(request.NewPassword, user.AllowEmptyPassword);
                if (problem is not null) return new Reply("invalid", problem, user);
                Forget();
                SetPassword(user, request.NewPassword);
                await context.SaveChangesAsync(cancellationToken);
                logger.LogInformation("Panel user {Username} changed their password on core {CoreId}", user.Username, core.CoreId);
                return new Reply("ok", User: user, WithHash: true);

            default:
                // The op field is covered by the MAC, so reaching this case means an authenticated
                // sender asked for an op not handled here; no failure is recorded.
                return new Reply("refused", "Unknown operation");
        }
    }

    /// <summary>
    /// Stores the new hash, ends setup, clears the reset code, and advances PasswordChangedAt.
    /// </summary>
    public static void SetPassword(
        ValbeLia.Models.PanelUserModel user, string password)
    {
        user.PasswordHash = PanelPasswordHasher.Hash(password);
        user.NeedsSetup = false;
        user.ResetCode = null;
        StampCredentials(user);
    }

    public static void StampCredentials(
        ValbeLia.Models.PanelUserModel user)
    {
        var nowMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        // Keeps the stamp strictly increasing even if the clock goes back; for example, a stored
        // 1000 with a clock reading of 900 gives 1001. This reads DateTimeOffset.UtcNow, not the
        // injected clock.
        user.PasswordChangedAt = Math.Max(nowMs, (user.PasswordChangedAt ?? 0) + 1);
    }

    /// <summary>
    /// The set holds at most one configuration id, and none when the instance has no qualifying
    /// junction.
    /// </summary>
    public static async Task<HashSet<long>> ConfigurationsRunByAsync(
        AppDbContext context, long instanceId, CancellationToken cancellationToken)
    {
        var result = new HashSet<long>();
        if (await CoreJunctionAsync(context, instanceId, cancellationToken) is { } junction)
            result.Add(junction.ConfigurationId);
        return result;
    }

    /// The running core's current junction. The active core always qualifies. Another
    /// core in a redundancy cluster joins only while that cluster is still licensed.
    public static async Task<LogicalCoreInfo?> CoreJunctionAsync(
        AppDbContext context, long instanceId, CancellationToken cancellationToken)
    {
        // An instance with no running junction has no core.
        if (await LogicalCore.RunningJunctionAsync(context, instanceId, cancellationToken)
            is not { } running)
            return null;

        if (await LogicalCore.OfJunctionAsync(context, running.Id!.Value, cancellationToken)
            is not { } core)
            return null;

        // A non-active instance whose core has no redundancy cluster id is returned without a
        // license check.
        if (core.ActiveInstanceId != instanceId
            && core.RedundancyClusterId is { } clusterId)
        {
            var clusters = await RedundancyClusterService
                .LicensedClusterIdsAsync(context, core.ConfigurationId, cancellationToken);
            if (!clusters.Contains(clusterId)) return null;
        }

        return core;
    }

    /// <summary>
    /// False when the instance has no qualifying junction; otherwise true when any scope row for
    /// the resolved junction links this user.
    /// </summary>
    public static async Task<bool> AssignedToCoreAsync(
        AppDbContext context, Guid userId, long instanceId, CancellationToken cancellationToken)
    {
        if (await CoreJunctionAsync(context, instanceId, cancellationToken) is not { } core)
            return false;
        return await PanelUserScope.ForJunction(context, core.ResolvedJunctionId)
            .AnyAsync(l => l.PanelUserId == userId, cancellationToken);
    }

    private int Remaining(string key, long now)
    {
        if (!_failures.TryGetValue(key, out var failures)) return 0;
        lock (failures)
        {
            // Rounds up to whole seconds: 1500 ms left gives 2, and 1 ms gives 1.
            return failures.BlockedUntilMs > now ? (int)Math.Ceiling((failures.BlockedUntilMs - now) / 1000.0) : 0;
        }
    }

    private void RecordFailure(string key, long now)
    {
        var failures = _failures.GetOrAdd(key, _ => new Failures());
        lock (failures)
        {
            failures.Count++;
            failures.LastFailureMs = now;
            if (failures.Count <= FreeFailures) return;
            // Count 6 gives exponent 0 and a 5 s delay; count 8 gives 5<<2 = 20 s. The cap of 16
            // keeps the shift small, while the 300 s cap limits the delay.
            var exponent = Math.Min(failures.Count - FreeFailures - 1, 16);
            var delay = Math.Min((long)FirstBackoffSeconds << exponent, MaxBackoffSeconds);
            failures.BlockedUntilMs = now + delay * 1000;
        }
    }

    private void Purge(long now)
    {
        // Skips the sweep when the last one began less than 10 s ago by request time.
        if (now - Interlocked.Read(ref _lastPurgeMs) < 10_000) return;
        Interlocked.Exchange(ref _lastPurgeMs, now);
        // Enumerating a ConcurrentDictionary while other threads add or remove entries does not
        // throw.
        foreach (var (key, expires) in _seen)
        {
            if (expires <= now) _seen.TryRemove(key, out _);
        }
        foreach (var (key, failures) in _failures)
        {
            bool stale;
            lock (failures)
            {
                // A counter is stale only when its block has ended and more than 15 minutes have
                // passed since its last failure.
                stale = failures.BlockedUntilMs <= now && now - failures.LastFailureMs > ForgetFailuresAfter.TotalMilliseconds;
            }
            if (stale) _failures.TryRemove(key, out _);
        }
    }

    private static Envelope? ParseEnvelope(JsonElement body)
    {
        if (body.ValueKind != JsonValueKind.Object) return null;
        // The version must be the integer 1; any other version or number form is malformed.
        if (!body.TryGetProperty("v", out var v) || v.ValueKind != JsonValueKind.Number
            || !v.TryGetInt32(out var version) || version != Version) return null;

        var coreId     = String(body, "core_id");
        var epk        = Bytes(body, "epk");
        var nonce      = Bytes(body, "nonce");
        var ciphertext = Bytes(body, "ct");
        // core_id must be 1 to 128 characters, epk a 65-byte uncompressed point, the nonce 12
        // bytes, and the ciphertext at least the tag length.
        if (string.IsNullOrEmpty(coreId) || coreId.Length > 128
            || epk is null || epk.Length != PointBytes || epk[0] != 0x04
            || nonce is null || nonce.Length != NonceBytes
            || ciphertext is null || ciphertext.Length < TagBytes) return null;

        return new Envelope(coreId, epk, nonce, ciphertext);
    }

    private static Request? ParseRequest(byte[] plaintext)
    {
        try
        {
            using var document = JsonDocument.Parse(plaintext);
            var element = document.RootElement;
            if (element.ValueKind != JsonValueKind.Object) return null;

            // request_id is read twice. The text feeds the canonical string, the seen key and the
            // reply, while the decoded bytes must be exactly 16 and are signed.
            var requestIdText = String(element, "request_id");
            var requestId     = Bytes(element, "request_id");
            var op            = String(element, "op");
            var username      = String(element, "username");
            var password      = String(element, "password");
            var mac           = Bytes(element, "mac");
            // 32 bytes is the HMAC-SHA256 length.
            if (requestIdText is null || requestId is null || requestId.Length != RequestIdBytes
                || op is null || username is null || password is null
                || mac is null || mac.Length != 32) return null;

            // unix_ms must be a JSON integer that fits in a long.
            if (!element.TryGetProperty("unix_ms", out var at) || at.ValueKind != JsonValueKind.Number
                || !at.TryGetInt64(out var unixMs)) return null;

            var newPassword = "";
            // new_password is optional; when absent or null it becomes "", and any other type is
            // malformed.
            if (element.TryGetProperty("new_password", out var fresh))
            {
                if (fresh.ValueKind == JsonValueKind.String) newPassword = fresh.GetString() ?? "";
                else if (fresh.ValueKind != JsonValueKind.Null) return null;
            }
            return new Request(requestIdText, requestId, unixMs, op, username, password, newPassword, mac);
        }
        catch (JsonException) { return null; }
    }

    private static string? String(JsonElement element, string name)
        => element.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

    private static byte[]? Bytes(JsonElement element, string name)
    {
        var text = String(element, name);
        if (text is null) return null;
        // Text that is not valid base64 yields null rather than throwing.
        try { return Convert.FromBase64String(text); }
        catch (FormatException) { return null; }
    }

    private sealed record Envelope(string CoreId, byte[] Epk, byte[] Nonce, byte[] Ciphertext);

    private sealed record Request(
        string RequestIdText, byte[] RequestId, long UnixMs, string Op,
        string Username, string Password, string NewPassword, byte[] Mac);

    /// <summary>
    /// Defaults give no message, no user, no hash and no retry wait.
    /// </summary>
    private sealed record Reply(string Result, string? Message = null,
        ValbeLia.Models.PanelUserModel? User = null, bool WithHash = false, int RetryAfter = 0);
}
