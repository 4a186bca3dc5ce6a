/*
 * Verifies a detached signature over payload bytes using the active public key stored for a key
 * version. A blank version, or no active key row for it, produces a failure result before any
 * cryptography runs. Markers in the PEM text choose RSA, which tries PSS and then PKCS#1 v1.5,
 * both with SHA-256. Any other PEM is treated as ECDSA with SHA-256. Exceptions during key import
 * or verification are logged and returned as a failure carrying the exception message, but
 * database errors are not caught.
 */
using Microsoft.EntityFrameworkCore;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace ValbeLia.Services
{
    public class LicenseVerificationService : ILicenseVerifier
    {
        private readonly AppDbContext _db;
        private readonly ILogger<LicenseVerificationService> _logger;

        public LicenseVerificationService(AppDbContext db, ILogger<LicenseVerificationService> logger)
        {
            _db = db;
            _logger = logger;
        }

        /// <summary>
        /// Verify signature using stored public key for given key version.
        /// </summary>
        public async Task<LicenseVerificationResult> VerifyAsync(byte[] payloadBytes, byte[] signatureBytes, string keyVersion)
        {
            if (string.IsNullOrWhiteSpace(keyVersion))
                return new LicenseVerificationResult { Success = false, FailureReason = "Missing key version" };

            // The key must match the version and have IsActive set. Keys that are stored but
            // inactive are reported as "not found".
            var keyRecord = await _db.PublicKey
                .FirstOrDefaultAsync(k => k.KeyVersion == keyVersion && k.IsActive);

            if (keyRecord == null)
                return new LicenseVerificationResult { Success = false, FailureReason = $"Public key for version '{keyVersion}' not found" };

            try
            {
                // The key record contains PEM-encoded public key. Import and verify signature.
                var pem = keyRecord.PublicKeyPem;

                // If the PEM is an RSA public key, use RSA verification
                if (pem.Contains("BEGIN RSA PUBLIC KEY") || pem.Contains("BEGIN PUBLIC KEY") || pem.Contains("BEGIN RSA"))
                {
                    using var rsa = RSA.Create();
                    // Throws on PEM text that cannot be imported as an RSA key; the catch below
                    // turns that into a failure result.
                    rsa.ImportFromPem(pem.ToCharArray());

                    // try PSS first, then PKCS1
                    var okPss = rsa.VerifyData(payloadBytes, signatureBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);
                    // Either padding is accepted. A PSS signature succeeds here, and anything else
                    // gets a second check with PKCS#1 v1.5.
                    if (okPss) return new LicenseVerificationResult { Success = true };

                    var okPkcs1 = rsa.VerifyData(payloadBytes, signatureBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    return okPkcs1 ? new LicenseVerificationResult { Success = true } : new LicenseVerificationResult { Success = false, FailureReason = "RSA signature verification failed" };
                }

                // Fallback: try ECDSA
                using var ecdsa = ECDsa.Create();
                // Every PEM without the RSA markers lands here. If it is not an EC key, the import
                // throws and the catch reports the failure.
                ecdsa.ImportFromPem(pem.ToCharArray());
                // This VerifyData overload expects the signature in IEEE P1363 form (fixed-length
                // r followed by s), not DER.
                var okEcdsa = ecdsa.VerifyData(payloadBytes, signatureBytes, HashAlgorithmName.SHA256);
                return okEcdsa ? new LicenseVerificationResult { Success = true } : new LicenseVerificationResult { Success = false, FailureReason = "ECDSA signature verification failed" };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while verifying license signature");
                // The exception message becomes the failure reason visible to the caller.
                return new LicenseVerificationResult { Success = false, FailureReason = ex.Message };
            }
        }
    }
}
