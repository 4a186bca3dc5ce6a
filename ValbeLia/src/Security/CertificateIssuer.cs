using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ValbeLia.Security;

/// <summary>
/// A certificate signed for a key the caller made and kept: its PEM and the facts describing it.
/// No private key travels with it, because the signer never had one.
/// </summary>
public sealed record SignedCertificate(string CertificatePem, CertificateFacts Facts);

/// <summary>
/// The identity stamp an admin puts into its CA's <c>subjectAltName</c> — the UUID it's known by and
/// optionally its URL.
/// </summary>
public sealed record AdminCaStamp(string AdminId, string AdminUrl);

/// <summary>
/// Everything an admin needs to keep about a certificate: the identity, who signed it, when it's
/// valid, a SHA-256 fingerprint, and whether it is a CA.
/// </summary>
public sealed record CertificateFacts(
    string Subject,
    string Issuer,
    string SerialNumber,
    string Sha256Fingerprint,
    long NotBeforeUnixMs,
    long NotAfterUnixMs,
    bool IsCa);

/// <summary>
/// Creates and signs X.509 certificates for a site. A certificate isn't IP-bound: its Subject
/// Alternative Name carries a DNS name and/or the address the server listens on.
/// </summary>
public static class CertificateIssuer
{
    /// <summary>The longest lifetime a server certificate is given, in days.</summary>
    public const int MaxServerValidityDays = 825;

    /// <summary>
    /// Default server-certificate lifetime — one day short of <see cref="MaxServerValidityDays"/>, used
    /// when no positive lifetime is requested.
    /// </summary>
    private const int DefaultServerValidityDays = MaxServerValidityDays - 1;

    /// <summary>The URI an admin stamps into its CA's SAN — the <c>AdminId</c> follows the prefix.</summary>
    public const string AdminUriPrefix = "urn:quamenia:admin:";

    /// <summary>The prefix of the URI that identifies a core, carried in its certificate's SAN.</summary>
    public const string CoreUriPrefix = "urn:quamenia:core:";

    /// <summary>
    /// Resolves the lifetime to stamp on a server certificate: a positive request is capped at
    /// <see cref="MaxServerValidityDays"/>; a non-positive one means the default.
    /// </summary>
    public static int ServerValidityDays(int validityDays) => validityDays > 0 ? Math.Min(validityDays, MaxServerValidityDays) : DefaultServerValidityDays;

    /// <summary>
    /// Creates a self-signed CA: a key pair and a certificate that may sign certificates, with a path
    /// length of one. A non-positive lifetime means no practical expiry.
    /// </summary>
    /// <remarks>
    /// An admin's CA carries an <see cref="AdminCaStamp"/>: its UUID as a URI in the
    /// <c>subjectAltName</c> (and its URL, when it has a valid one), and the UUID as the subject's OU.
    /// </remarks>
    public static IssuedCertificate CreateCa(string name, int validityDays, AdminCaStamp? stamp = null)
    {
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);

        // The stamp goes in the subject too, so the admin's UUID shows wherever the CA's name is shown.
        var subject = stamp is null
            ? "CN=" + Escape(name) + ", O=BradaVik"
            : "CN=" + Escape(name) + ", OU=" + Escape(stamp.AdminId) + ", O=BradaVik";

        var request = new CertificateRequest(new X500DistinguishedName(subject), key, HashAlgorithmName.SHA256);

        if (stamp is not null)
        {
            var san = new SubjectAlternativeNameBuilder();
            // This throws if the AdminId leaves the URI unparseable.
            san.AddUri(new Uri(AdminUriPrefix + stamp.AdminId));
            // A URL that is blank or not absolute is skipped without error, while the admin's UUID
            // URI is always written.
            if (!string.IsNullOrWhiteSpace(stamp.AdminUrl) && Uri.TryCreate(stamp.AdminUrl, UriKind.Absolute, out var url))
                san.AddUri(url);
            request.CertificateExtensions.Add(san.Build(critical: false));
        }

        // A path length of one lets this CA sign one level of intermediate CAs below it, and
        // nothing deeper.
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(
            certificateAuthority: true, hasPathLengthConstraint: true, pathLengthConstraint: 1, critical: true));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(
            X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign | X509KeyUsageFlags.DigitalSignature, critical: true));
        // The subject key identifier lets certificates signed by this CA point back to it through
        // their authority key identifier.
        request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));

        // Backdate the start, as with every certificate this issuer makes, so a peer whose clock lags
        // a little doesn't see the certificate as not yet valid.
        var notBefore = DateTimeOffset.UtcNow.AddMinutes(-5);
        using var certificate = request.CreateSelfSigned(notBefore, NotAfter(notBefore, validityDays));
        // The private key is exported while the key is still alive, before the using ends.
        return new(certificate.ExportCertificatePem(), key.ExportPkcs8PrivateKeyPem(), Describe(certificate));
    }

    /// <summary>
    /// Issues a server certificate: usable for TLS, carrying its reachable identities in the SAN.
    /// Its lifetime is resolved by <see cref="ServerValidityDays"/>.
    /// </summary>
    public static IssuedCertificate IssueServer(
        string caCertificatePem, string caPrivateKeyPem, string commonName,
        IEnumerable<string> dnsNames, IEnumerable<string> ipAddresses, int validityDays)
    {
        var san = new SubjectAlternativeNameBuilder();
        // DNS names are deduplicated case-insensitively, because DNS names compare without regard
        // to case.
        foreach (var dns in dnsNames.Where(n => !string.IsNullOrWhiteSpace(n)).Distinct(StringComparer.OrdinalIgnoreCase))
            san.AddDnsName(dns);
        // Addresses that don't parse are dropped silently. Distinct runs on the raw strings, so
        // two spellings of one address can both be added.
        foreach (var ip in ipAddresses.Distinct())
            if (System.Net.IPAddress.TryParse(ip, out var address))
                san.AddIpAddress(address);

        // The server subject has no organisation, unlike CA and client subjects.
        return Issue(caCertificatePem, caPrivateKeyPem, "CN=" + Escape(commonName),
            san.Build(critical: false),
            // Server AND client: a server also dials out with this same certificate.
            ["1.3.6.1.5.5.7.3.1", "1.3.6.1.5.5.7.3.2"],
            ServerValidityDays(validityDays));
    }

    /// <summary>
    /// Signs a certificate for a public key the caller made and kept — a core's own.
    /// <para>
    /// The public key travels as a PKCS#10 CSR. The certificate keeps the CSR's subject, its DNS
    /// names and its IP addresses (each only once), and adds the core's URI, which must start with
    /// <see cref="CoreUriPrefix"/>. Any other kind of name the CSR asks for is left out.
    /// </para>
    /// <para>
    /// The lifetime isn't the CSR's to name: it's resolved by <see cref="ServerValidityDays"/>.
    /// </para>
    /// </summary>
    public static SignedCertificate SignServerRequest(
        string caCertificatePem, string caPrivateKeyPem, string csrPem, string coreUri, int validityDays)
    {
        // A bare prefix with nothing after it is rejected as well, so a core is always named by
        // something past the prefix.
        if (!coreUri.StartsWith(CoreUriPrefix, StringComparison.Ordinal) || coreUri.Length == CoreUriPrefix.Length)
            throw new ArgumentException($"The core reported '{coreUri}' as its identity, which isn't a {CoreUriPrefix} URI.");

        // The CSR's own signature is checked on load; its extensions are read only to find the SAN.
        var request = CertificateRequest.LoadSigningRequestPem(
            csrPem, HashAlgorithmName.SHA256,
            CertificateRequestLoadOptions.UnsafeLoadCertificateExtensions);

        var extensions = request.CertificateExtensions;
        // The SAN is found by its OID and reparsed, because the request's extension collection
        // holds it as a generic X509Extension.
        var san = extensions.FirstOrDefault(e => e.Oid?.Value == "2.5.29.17");
        var knownSan = san is null ? null : new X509SubjectAlternativeNameExtension(san.RawData, san.Critical);
        var subjectAlternativeNames = new SubjectAlternativeNameBuilder();
        // Only DNS names and IP addresses are copied, so URIs, emails and other name kinds the CSR
        // asks for never reach the certificate.
        foreach (var dns in knownSan?.EnumerateDnsNames()?.Distinct(StringComparer.OrdinalIgnoreCase) ?? [])
            subjectAlternativeNames.AddDnsName(dns);
        foreach (var address in knownSan?.EnumerateIPAddresses()?.Distinct() ?? [])
            subjectAlternativeNames.AddIpAddress(address);
        // The core's URI is always added, even when the CSR has no SAN, so the SAN is never empty.
        subjectAlternativeNames.AddUri(new Uri(coreUri));

        // A fresh request takes only the CSR's subject and public key, so no other extension from
        // the CSR is carried over.
        var signing = new CertificateRequest(request.SubjectName, request.PublicKey, HashAlgorithmName.SHA256);
        using var certificate = Sign(caCertificatePem, caPrivateKeyPem, signing, subjectAlternativeNames.Build(critical: false),
            // The same pair IssueServer signs with, and for the same reason: a core dials out with
            // this key too.
            ["1.3.6.1.5.5.7.3.1", "1.3.6.1.5.5.7.3.2"], ServerValidityDays(validityDays));
        // Only the certificate goes back. The key stays with the core that made the CSR.
        return new(certificate.ExportCertificatePem(), Describe(certificate));
    }

    /// <summary>
    /// Issues a client certificate: usable only for client authentication. Its SAN carries just the
    /// given URI.
    /// </summary>
    public static IssuedCertificate IssueClient(
        string caCertificatePem, string caPrivateKeyPem, string commonName, string uri, int validityDays)
    {
        var san = new SubjectAlternativeNameBuilder();
        // The URI must be absolute, otherwise the Uri constructor throws before any key is made.
        san.AddUri(new Uri(uri));
        // The client lifetime isn't capped by ServerValidityDays. A non-positive one runs to
        // Forever, bounded only by the CA's expiry.
        return Issue(caCertificatePem, caPrivateKeyPem, "CN=" + Escape(commonName) + ", O=BradaVik",
            san.Build(critical: false), ["1.3.6.1.5.5.7.3.2"], validityDays);
    }

    private static IssuedCertificate Issue(
        string caCertificatePem, string caPrivateKeyPem, string subject,
        X509Extension subjectAlternativeNames, string[] extendedKeyUsages, int validityDays)
    {
        // Each call makes a new P-256 key, and its PKCS#8 PEM is the only copy returned to the
        // caller.
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var request = new CertificateRequest(new X500DistinguishedName(subject), key, HashAlgorithmName.SHA256);
        using var certificate = Sign(caCertificatePem, caPrivateKeyPem, request, subjectAlternativeNames, extendedKeyUsages, validityDays);
        return new(certificate.ExportCertificatePem(), key.ExportPkcs8PrivateKeyPem(), Describe(certificate));
    }

    /// <summary>
    /// Signs a certificate request against a CA and hands the result back WITHOUT the private key.
    /// The SAN and the extended key usages are the caller's; the key usage follows the kind of key
    /// being certified.
    /// </summary>
    private static X509Certificate2 Sign(
        string caCertificatePem, string caPrivateKeyPem, CertificateRequest request,
        X509Extension subjectAlternativeNames, string[] extendedKeyUsages, int validityDays)
    {
        // Both PEMs must load together. A key that doesn't match the certificate throws here,
        // before anything is signed.
        using var signing = X509Certificate2.CreateFromPem(caCertificatePem, caPrivateKeyPem);

        // Not a CA, and with no path length, so a leaf can never sign certificates of its own.
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, critical: true));

        // An RSA key signs and enciphers keys; any other key signs and agrees keys.
        var keyUsageValue = request.PublicKey.Oid.Value == "1.2.840.113549.1.1.1"
            ? X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment
            : X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyAgreement;

        // Key usage is critical, so a peer that can't read it rejects the certificate instead of
        // ignoring it.
        request.CertificateExtensions.Add(new X509KeyUsageExtension(keyUsageValue, critical: true));

        // The collection is filled before the extension is built from it.
        var enhancedKeyUsages = new OidCollection();
        // Every entry must be a dotted OID string. The pairs passed in are server and client
        // authentication.
        foreach (var eku in extendedKeyUsages)
            enhancedKeyUsages.Add(new Oid(eku));
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(enhancedKeyUsages, critical: false));

        request.CertificateExtensions.Add(subjectAlternativeNames);
        request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
        // The authority key identifier comes from the CA's subject key identifier, which CreateCa
        // always stamps on.
        request.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(signing, true, false));

        // Backdated, for the reason documented on CreateCa; never outlives the CA that signs it.
        var notBefore = DateTimeOffset.UtcNow.AddMinutes(-5);
        var notAfter = NotAfter(notBefore, validityDays);
        // The clamp applies to positive lifetimes too: a 825-day request under a CA with 30 days
        // left gets those 30 days.
        if (notAfter > new DateTimeOffset(signing.NotAfter)) notAfter = new DateTimeOffset(signing.NotAfter);

        var serial = RandomNumberGenerator.GetBytes(16);
        // Clearing the top bit of the first byte keeps the 16-byte serial positive when read as a
        // DER integer, leaving 127 random bits.
        serial[0] &= 0x7F; // DER integers are signed

        // The ECDSA key is tried first, and RSA only when that comes back null, so a CA is signed
        // with whichever kind of key it holds.
        using var signingKey = signing.GetECDsaPrivateKey();
        using var rsaKey = signingKey is null ? signing.GetRSAPrivateKey() : null;
        var generator = signingKey is not null
            ? X509SignatureGenerator.CreateForECDsa(signingKey)
            : rsaKey is not null
                ? X509SignatureGenerator.CreateForRSA(rsaKey, RSASignaturePadding.Pkcs1)
                : throw new CryptographicException("The CA's key is neither ECDSA nor RSA.");
        // Using the CA's SubjectName as the issuer, together with the authority key identifier,
        // lets chain building match this certificate to its CA.
        return request.Create(signing.SubjectName, generator, notBefore, notAfter, serial);
    }

    /// <summary>
    /// The descriptor for an existing PEM pair — what the store keeps for a certificate it was handed
    /// instead of one it minted. The private key may be missing.
    /// </summary>
    public static CertificateFacts DescribePair(string certificatePem, string privateKeyPem)
    {
        // A whitespace-only key is treated as absent instead of being handed to the PEM parser.
        if (string.IsNullOrWhiteSpace(privateKeyPem))
        {
            // No key, so the certificate alone is loaded.
            using var certificate = X509Certificate2.CreateFromPem(certificatePem);
            return Describe(certificate);
        }

        using var pair = X509Certificate2.CreateFromPem(certificatePem, privateKeyPem);
        return Describe(pair);
    }

    /// <summary>
    /// The descriptor an admin stores for a certificate — enough to show it to a human and name it,
    /// with no need to keep the certificate's PEM body.
    /// </summary>
    public static CertificateFacts Describe(X509Certificate2 certificate) => new(
        Subject: certificate.Subject,
        Issuer: certificate.Issuer,
        SerialNumber: certificate.SerialNumber,
        Sha256Fingerprint: string.Join(':', Convert.ToHexString(certificate.GetCertHash(HashAlgorithmName.SHA256)).Chunk(2).Select(c => new string(c))),
        NotBeforeUnixMs: new DateTimeOffset(certificate.NotBefore.ToUniversalTime()).ToUnixTimeMilliseconds(),
        NotAfterUnixMs: new DateTimeOffset(certificate.NotAfter.ToUniversalTime()).ToUnixTimeMilliseconds(),
        IsCa: certificate.Extensions.OfType<X509BasicConstraintsExtension>().Any(b => b.CertificateAuthority));

    /// <summary>
    /// Whether a certificate chains to a given CA, checked offline: the supplied CA is the only trust
    /// root, revocation is not checked and the validity window is ignored.
    /// </summary>
    public static bool IssuedBy(string certificatePem, string caCertificatePem)
    {
        using var certificate = X509Certificate2.CreateFromPem(certificatePem);

        // A CA PEM that can't be loaded means the certificate isn't issued by it.
        var trustedRoots = CoreTrust.LoadCa(caCertificatePem);
        // A null from LoadCa means no roots, and the answer is false.
        if (trustedRoots is null) return false;

        using var chain = new X509Chain();
        // Only the supplied roots count, so a certificate that chains to the machine's store but
        // not to this CA fails.
        chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
        chain.ChainPolicy.CustomTrustStore.AddRange(trustedRoots);
        chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
        // An expired certificate still counts as issued by the CA, because only the signature path
        // is judged.
        chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
        return chain.Build(certificate);
    }

    /// <summary>
    /// A lifetime of 30 days starting at 12:00 ends 30 days later at 12:00 minus the five-minute
    /// backdate. Zero or a negative number gives Forever.
    /// </summary>
    private static DateTimeOffset NotAfter(DateTimeOffset notBefore, int validityDays)
        => validityDays > 0 ? notBefore.AddDays(validityDays) : Forever;

    // A non-positive lifetime means no practical expiry: the last second of the year 9999.
    private static readonly DateTimeOffset Forever = new(9999, 12, 31, 23, 59, 59, TimeSpan.Zero);

    // Distinguished-name values escape the backslash, comma, plus, quote and equals characters.
    private static string Escape(string value) => value
        .Replace("\\", "\\\\")
        .Replace(",", "\\,")
        .Replace("+", "\\+")
        .Replace("\"", "\\\"")
        .Replace("=", "\\=");
}
