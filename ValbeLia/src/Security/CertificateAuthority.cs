using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ValbeLia.Security;

/// <summary>
/// What the CA produced. The private key travels over TLS exactly once
/// — from the CA in this process to the joiner's own process — and is
/// never logged, cached, or written by this code.
/// </summary>
public sealed record IssuedCertificate(
    string CertificatePem,
    string PrivateKeyPem,
    CertificateFacts Facts);

/// <summary>
/// A certificate the board has already signed (a node's per-board cert,
/// issued at join). Distinct from <see cref="IssuedCertificate"/>, which
/// carries a fresh keypair and is meant to be handed to exactly one
/// joiner over TLS.
/// </summary>
public sealed record SignedCertificate(
    string CertificatePem,
    CertificateFacts Facts);

/// <summary>
/// Which CA to trust and where that CA's Admin is reachable. Hosts and
/// ports identify the endpoint; they are not authentication material.
/// </summary>
public sealed record AdminCaStamp(string AdminId, string AdminUrl);

/// <summary>
/// Decoded identity facts of a certificate: subject, issuer, serial,
/// fingerprint, validity window and whether it is a CA.
/// </summary>
public sealed record CertificateFacts(
    string Subject,
    string Issuer,
    string SerialNumber,
    string Sha256Fingerprint,
    long NotBeforeUnixMs,
    long NotAfterUnixMs,
    bool IsCa);
