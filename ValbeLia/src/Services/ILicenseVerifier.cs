/*
 * Declares verification of license payload bytes against signature bytes under a key version.
 */
using Microsoft.Extensions.Hosting;
using ValbeLia.Data;

namespace ValbeLia.Services;

public interface ILicenseVerifier
{
    Task<LicenseVerificationResult> VerifyAsync(byte[] payloadBytes, byte[] signatureBytes, string keyVersion);
}
