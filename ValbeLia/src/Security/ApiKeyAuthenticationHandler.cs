using System.Collections.Concurrent;
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ValbeLia.Data;
using ValbeLia.Models;

namespace ValbeLia.Security;

/// <summary>
/// Authenticates requests carrying a per-machine admin API key
/// (<c>aak_</c> + public prefix + secret). On success the principal
/// carries an <c>quamenia:apikey</c> claim holding the key id.
/// <para>
/// Presented either as <c>X-Api-Key</c> or as
/// <c>Authorization: Bearer aak_…</c>. A Bearer token that is not an
/// API key is left to other schemes.
/// </para>
/// </summary>
public sealed class ApiKeyAuthenticationHandler(
    IOptionsMonitor<AuthenticationSchemeOptions> options,
    ILoggerFactory logger,
    UrlEncoder encoder,
    AppDbContext context) : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    private AppDbContext dbContext = context;

    /// <summary>
    /// Recently written key ids → last write time. Touching LastUsedAt
    /// on every authenticated call would make reads writes; throttling
    /// to at most one write per key per minute keeps the column a useful
    /// “when did this key last work” signal without write amplification.
    /// </summary>
    private static readonly ConcurrentDictionary<long, DateTimeOffset> LastWrites = new();

    /// <summary>
    /// Extracts an API-key token from a request, or null if none is present.
    /// </summary>
    public static string? TokenFrom(Microsoft.AspNetCore.Http.HttpRequest request)
    {
        // X-Api-Key takes precedence over an Authorization header.
        if (request.Headers.TryGetValue("X-Api-Key", out var headerKey) &&
            !string.IsNullOrWhiteSpace(headerKey))
            return headerKey.ToString();

        var authorization = request.Headers.Authorization.ToString();
        if (authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            var bearer = authorization["Bearer ".Length..].Trim();
            // Only take Bearer when it is unmistakably an API key.
            if (bearer.StartsWith("aak_", StringComparison.Ordinal))
                return bearer;
        }

        return null;
    }

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var token = TokenFrom(Request);
        if (token is null)
            return AuthenticateResult.NoResult(); // not an API-key request

        // A token that looks like a key but fails to parse ends authentication here and does not
        // fall through to other schemes.
        if (!AdminApiKeys.TryParse(token, out var prefix, out var secret))
            return AuthenticateResult.Fail("Malformed API key.");

        var key = await dbContext.AdminApiKey
            .FirstOrDefaultAsync(k => k.Prefix == prefix);

        // An unknown prefix and a wrong secret give the same message, so the reply does not show
        // which prefixes exist. Revocation and expiry are only reported to callers holding the
        // real secret.
        if (key is null || !AdminApiKeys.SecretMatches(key.Secret, secret))
            return AuthenticateResult.Fail("Unknown API key.");
        if (key.RevokedAt is not null)
            return AuthenticateResult.Fail("This API key was revoked.");

        var now = DateTimeOffset.UtcNow;
        // A null ExpiresAt never expires, and a key is already expired at the exact ExpiresAt
        // instant.
        if (key.ExpiresAt is { } expiresAt && expiresAt <= now)
            return AuthenticateResult.Fail("This API key has expired.");

        // A key never written here reads as DateTimeOffset.MinValue, so its first authenticated
        // use always records LastUsedAt. The map is static, so the one-minute throttle is shared
        // across requests but kept separately in each process.
        var lastWrite = LastWrites.GetValueOrDefault(key.Id!.Value);
        if (now - lastWrite > TimeSpan.FromMinutes(1))
        {
            // The map entry is set before the save is awaited, so concurrent calls for the same
            // key within the minute skip the write.
            LastWrites[key.Id!.Value] = now;
            key.LastUsedAt = now;
            await dbContext.SaveChangesAsync();
        }

        var claims = new List<Claim>
        {
            // So Identity.Name / audit trails show which key acted.
            new(ClaimTypes.Name, $"api-key:{key.Name}"),
            // The id (not the public prefix) of the key.
            new("quamenia:apikey", key.Id!.Value.ToString()),
            new("quamenia:kind", "ApiKey"),
        };
        // A non-empty authentication type makes Identity.IsAuthenticated true.
        var identity = new ClaimsIdentity(claims, "AdminApiKey");

        return AuthenticateResult.Success(
            new AuthenticationTicket(new ClaimsPrincipal(identity), "AdminApiKey"));
    }
}
