using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace ValbeLia.Security.Acme;

/// <summary>
/// The slice of Let's Encrypt's ACME that the server actually uses. Every request is a JWS signed with the
/// account key over "protected.payload" as RFC 8555 6.2 lays it out - the signed input is a function of the
/// wire format, not something we get to choose, so this is one place you can't wing it.
/// </summary>
public sealed class AcmeClient
{
    public static readonly Uri LetsEncryptProduction = new("https://acme-v02.api.letsencrypt.org/directory");
    public static readonly Uri LetsEncryptStaging = new("https://acme-staging-v02.api.letsencrypt.org/directory");

    private const string JoseJson = "application/jose+json";

    /// <summary>
    /// HTTP client for ACME's own directory/nonce/POST calls.
    /// </summary>
    private readonly System.Net.Http.HttpClient _http;
    private readonly Uri _directoryUrl;
    private readonly ECDsa _accountKey;

    private string? _accountUrl;
    private Directory? _directory;
    private string? _nonce;

    public AcmeClient(System.Net.Http.HttpClient http, Uri directoryUrl, ECDsa accountKey, string? accountUrl)
    {
        // KeySize alone only checks for 256 bits; the JWK and thumbprint always name the curve
        // P-256 and the signature always claims ES256.
        if (accountKey.KeySize != 256)
        {
            throw new ArgumentException("The account key must be P-256.", nameof(accountKey));
        }
        _http = http;
        _directoryUrl = directoryUrl;
        _accountKey = accountKey;
        _accountUrl = accountUrl;
    }

    /// <summary>The account URL the caller should remember; null until EnsureAccountAsync has run.</summary>
    public string? AccountUrl => _accountUrl;

    /// <summary>Registers the account, or returns the existing one - "already exists" is not an error.</summary>
    public async Task<string> EnsureAccountAsync(string? email, CancellationToken cancellationToken)
    {
        // A URL passed to the constructor or found earlier skips registration entirely, and so
        // skips the newAccount request.
        if (_accountUrl is not null)
        {
            return _accountUrl;
        }

        var dir = await GetDirectoryAsync(cancellationToken);
        var payload = new JsonObject { ["termsOfServiceAgreed"] = true };
        if (!string.IsNullOrWhiteSpace(email))
        {
            payload["contact"] = new JsonArray { "mailto:" + email.Trim() };
        }

        var response = await PostAsync(dir.NewAccount, payload, useKid: false, cancellationToken);
        // The account URL is cached so later calls can send it as "kid"; a new-account response
        // without a Location header is treated as malformed.
        return _accountUrl = response.Location
            ?? throw new AcmeException("malformed", "The ACME server didn't say where the account is.");
    }

    public async Task<AcmeOrder> NewOrderAsync(IEnumerable<string> dnsNames, CancellationToken cancellationToken)
    {
        var dir = await GetDirectoryAsync(cancellationToken);
        // Each name becomes a dns identifier in the order given; an empty sequence still sends an
        // empty identifiers array.
        var identifiers = new JsonArray(dnsNames.Select(n => (JsonNode)new JsonObject { ["type"] = "dns", ["value"] = n }).ToArray());
        var response = await PostAsync(dir.NewOrder, new JsonObject { ["identifiers"] = identifiers }, useKid: true, cancellationToken);
        var url = response.Location ?? throw new AcmeException("malformed", "The ACME server didn't say where the order is.");
        return AcmeOrder.Parse(url, response.Json);
    }

    public async Task<AcmeOrder> GetOrderAsync(string orderUrl, CancellationToken cancellationToken)
    {
        // POST-as-GET: payload "" and the request routed through the account key, which is how every read is authenticated.
        var response = await PostAsync(new Uri(orderUrl), payload: null, useKid: true, cancellationToken);
        // The order URL is kept from the caller because POST-as-GET responses carry no Location
        // header.
        return AcmeOrder.Parse(orderUrl, response.Json);
    }

    public async Task<AcmeAuthorization> GetAuthorizationAsync(string authorizationUrl, CancellationToken cancellationToken)
    {
        var response = await PostAsync(new Uri(authorizationUrl), payload: null, useKid: true, cancellationToken);
        return AcmeAuthorization.Parse(authorizationUrl, response.Json);
    }

    /// <summary>Tells the server the challenge is ready to be checked - an empty JSON object, the consent RFC 8555 7.5.1 asks for.</summary>
    public async Task<AcmeChallenge> RespondToChallengeAsync(string challengeUrl, CancellationToken cancellationToken)
    {
        var response = await PostAsync(new Uri(challengeUrl), new JsonObject(), useKid: true, cancellationToken);
        return AcmeChallenge.Parse(response.Json);
    }

    /// <summary>Finalize takes the DER CSR, base64url-encoded as the spec asks.</summary>
    public async Task<AcmeOrder> FinalizeAsync(AcmeOrder order, byte[] csrDer, CancellationToken cancellationToken)
    {
        // The CSR travels as unpadded base64url of the DER bytes, not PEM.
        var payload = new JsonObject { ["csr"] = Base64Url(csrDer) };
        var response = await PostAsync(new Uri(order.FinalizeUrl), payload, useKid: true, cancellationToken);
        return AcmeOrder.Parse(order.Url, response.Json);
    }

    /// <summary>Downloads the issued chain. The body isn't JSON - it's the PEM the order's `certificate` URL serves.</summary>
    public async Task<string> DownloadCertificateAsync(string certificateUrl, CancellationToken cancellationToken)
    {
        var response = await PostAsync(new Uri(certificateUrl), payload: null, useKid: true, cancellationToken, accept: "application/pem-certificate-chain");
        return response.Body;
    }

    /// <summary>
    /// The TXT value a dns-01 challenge expects to find: base64url(SHA-256(token + "." + thumbprint)).
    /// </summary>
    public string DnsTxtValue(string token) => DnsTxtValue(_accountKey, token);

    public static string DnsTxtValue(ECDsa accountKey, string token)
    {
        // Example: token "abc" and thumbprint "T" give "abc.T", which is hashed and then
        // base64url-encoded with no padding.
        var keyAuthorization = token + "." + Thumbprint(accountKey);
        return Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(keyAuthorization)));
    }

    /// <summary>The RFC 7638 thumbprint of the key's JWK, with members in lexicographic order.</summary>
    public static string Thumbprint(ECDsa key)
    {
        var p = key.ExportParameters(includePrivateParameters: false);
        // Members must stay in this exact order with no whitespace, because the hash is over these
        // bytes; the jwk header uses the same fields, so the two must agree.
        var canonical = "{\"crv\":\"P-256\",\"kty\":\"EC\",\"x\":\"" + Base64Url(p.Q.X!) + "\",\"y\":\"" + Base64Url(p.Q.Y!) + "\"}";
        return Base64Url(SHA256.HashData(Encoding.UTF8.GetBytes(canonical)));
    }

    private static JsonObject Jwk(ECDsa key)
    {
        var p = key.ExportParameters(includePrivateParameters: false);
        return new JsonObject
        {
            ["crv"] = "P-256",
            ["kty"] = "EC",
            ["x"] = Base64Url(p.Q.X!),
            ["y"] = Base64Url(p.Q.Y!)
        };
    }

    private async Task<Directory> GetDirectoryAsync(CancellationToken cancellationToken)
    {
        // The directory is fetched once per client and then reused; a failed fetch caches nothing,
        // so the next call tries again.
        if (_directory is not null)
        {
            return _directory;
        }
        using var response = await _http.GetAsync(_directoryUrl, cancellationToken);
        var body = await response.Content.ReadAsStringAsync(cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw Problem(response.StatusCode, body);
        }
        var json = JsonNode.Parse(body)!.AsObject();
        _directory = new Directory(
            Field(json, "newNonce"),
            Field(json, "newAccount"),
            Field(json, "newOrder"));
        return _directory;

        static Uri Field(JsonObject json, string name) =>
            new Uri(json[name]?.GetValue<string>() ?? throw new AcmeException("malformed", "The ACME directory has no " + name + "."));
    }

    private async Task<string> GetNonceAsync(CancellationToken cancellationToken)
    {
        // A nonce that rode in on a response is good; otherwise head for newNonce. The status is not checked - the header is what counts.
        if (_nonce is not null)
        {
            // A nonce is single-use, so it is cleared before it is handed out and can never be
            // sent twice.
            var taken = _nonce;
            _nonce = null;
            return taken;
        }
        var dir = await GetDirectoryAsync(cancellationToken);
        using var request = new HttpRequestMessage(HttpMethod.Head, dir.NewNonce);
        using var response = await _http.SendAsync(request, cancellationToken);
        // The HEAD response's status is ignored; only a missing Replay-Nonce header makes this
        // fail.
        return ReplayNonce(response) ?? throw new AcmeException("badNonce", "The ACME server didn't hand out a nonce.");
    }

    private async Task<Response> PostAsync(Uri url, JsonObject? payload, bool useKid, CancellationToken cancellationToken, string? accept = null)
    {
        // badNonce is the one ACME error that is *expected* under load, so it gets exactly one automatic retry.
        for (var attempt = 0; ; attempt++)
        {
            var nonce = await GetNonceAsync(cancellationToken);
            var header = new JsonObject
            {
                ["alg"] = "ES256",
                ["nonce"] = nonce,
                ["url"] = url.ToString()
            };
            if (useKid)
            {
                // Every request except account creation identifies the account by URL, so
                // EnsureAccountAsync must run before any order call.
                header["kid"] = _accountUrl ?? throw new InvalidOperationException("Call EnsureAccountAsync first.");
            }
            else
            {
                // Account creation has no URL yet, so the public key goes inline instead.
                header["jwk"] = Jwk(_accountKey);
            }

            var protectedB64 = Base64Url(Encoding.UTF8.GetBytes(header.ToJsonString()));
            // A null payload is POST-as-GET (RFC 8555 6.3): the JSON field is present but empty, not "{}".
            var payloadB64 = payload is null ? "" : Base64Url(Encoding.UTF8.GetBytes(payload.ToJsonString()));
            // The signature covers exactly these ASCII bytes, "protected.payload" as sent;
            // re-serialising the header or payload after this point would break verification.
            var signingInput = Encoding.ASCII.GetBytes(protectedB64 + "." + payloadB64);
            // ES256 wants the raw 64-byte r||s form, not DER, which is what SignData would give by
            // default.
            var signature = _accountKey.SignData(signingInput, HashAlgorithmName.SHA256, DSASignatureFormat.IeeeP1363FixedFieldConcatenation);

            var envelope = new JsonObject
            {
                ["protected"] = protectedB64,
                ["payload"] = payloadB64,
                ["signature"] = Base64Url(signature)
            };
            using var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(envelope.ToJsonString(), Encoding.UTF8)
            };
            request.Content.Headers.ContentType = new MediaTypeHeaderValue(JoseJson);
            if (accept is not null)
            {
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(accept));
            }

            using var response = await _http.SendAsync(request, cancellationToken);
            // Every response, including errors, may carry the next nonce; storing it here saves a
            // HEAD round-trip on the following call and on the badNonce retry.
            _nonce = ReplayNonce(response);
            var body = await response.Content.ReadAsStringAsync(cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                var problem = Problem(response.StatusCode, body);
                // Only the first attempt retries, so a server that keeps rejecting nonces costs
                // two requests and then throws.
                if (problem.Type == "badNonce" && attempt == 0)
                {
                    continue;
                }
                throw problem;
            }

            // A PEM download or an empty body yields an empty object rather than a parse failure.
            var json = accept is null && body.Length > 0
                ? JsonNode.Parse(body)?.AsObject() ?? new JsonObject()
                : new JsonObject();
            return new Response(body, json, response.Headers.Location?.ToString());
        }
    }

    private static string? ReplayNonce(HttpResponseMessage response) =>
        response.Headers.TryGetValues("Replay-Nonce", out var values) ? values.FirstOrDefault() : null;

    private static AcmeException Problem(HttpStatusCode status, string body)
    {
        try
        {
            if (JsonNode.Parse(body)?.AsObject() is { } json)
            {
                return AcmeException.FromProblem(json);
            }
        }
        catch (System.Text.Json.JsonException)
        {
            // Not JSON - fall through to the status-code message.
        }
        // A body that is not a JSON problem document becomes a generic error carrying the HTTP
        // status code, such as 502 BadGateway.
        return new AcmeException("serverInternal", $"The ACME server answered {(int)status} {status}.");
    }

    /// <summary>
    /// Example: bytes whose standard base64 is "+/8=" come out as "-_8", with padding dropped and
    /// URL-safe characters swapped in.
    /// </summary>
    public static string Base64Url(byte[] data) =>
        Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private sealed record Directory(Uri NewNonce, Uri NewAccount, Uri NewOrder);

    private sealed record Response(string Body, JsonObject Json, string? Location);
}

/// <summary>An ACME problem document's <c>type</c> is itself the error code, which is all the UI needs.</summary>
public sealed class AcmeException : Exception
{
    public AcmeException(string type, string detail) : base(detail)
    {
        Type = type;
    }

    public string Type { get; }

    internal static AcmeException FromProblem(JsonObject problem)
    {
        // A missing type becomes an empty string, so callers comparing Type never see null.
        var type = problem["type"]?.GetValue<string>() ?? "";
        const string urn = "urn:ietf:params:acme:error:";
        if (type.StartsWith(urn, StringComparison.Ordinal))
        {
            // Example: "urn:ietf:params:acme:error:badNonce" becomes "badNonce", which is the form
            // PostAsync's retry check compares against.
            type = type[urn.Length..];
        }
        var detail = problem["detail"]?.GetValue<string>() ?? "The ACME server refused the request.";
        if (problem["subproblems"] is JsonArray subproblems && subproblems.Count > 0)
        {
            // A failed authorization often buries the reason in a subproblem - surfacing it turns "invalid" into something actionable.
            detail += " " + string.Join(" ", subproblems.Select(s => s?["detail"]?.GetValue<string>()).Where(s => !string.IsNullOrEmpty(s)));
        }
        return new AcmeException(type, detail);
    }
}
