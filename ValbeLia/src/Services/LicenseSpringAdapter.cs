/*
 * Implements ILicenseVerifier by first trying LicenseSpring SDK offline activation on the payload
 * and otherwise handing the call to LicenseVerificationService. The constructor sets up the SDK
 * only when ApiKey, SharedKey and ProductCode are all present. If any is missing, or setup throws,
 * the manager stays null and every verification goes directly to the fallback. VerifyAsync writes
 * the payload to a temporary file because offline activation takes a file path. The signature
 * bytes and key version are used only by the fallback.
 */
using LicenseSpring;
using Microsoft.Extensions.Configuration;
using System.Threading.Tasks;

namespace ValbeLia.Services
{
    public class LicenseSpringAdapter : ILicenseVerifier
    {
        private readonly LicenseVerificationService _fallback;
        private readonly ILogger<LicenseSpringAdapter> _logger;
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Non-null only after successful setup in the constructor; null means SDK verification is
        /// skipped.
        /// </summary>
        private readonly LicenseSpring.ILicenseManager? _licenseManager;

        public LicenseSpringAdapter(LicenseVerificationService fallback, ILogger<LicenseSpringAdapter> logger, IConfiguration configuration)
        {
            _fallback = fallback;
            _logger = logger;
            _configuration = configuration;

            try
            {
                var apiKey = _configuration["LicenseSpring:ApiKey"];
                var sharedKey = _configuration["LicenseSpring:SharedKey"];
                var productCode = _configuration["LicenseSpring:ProductCode"];
                // App name and version have defaults, so only the three values checked below
                // decide whether the SDK is used.
                var appName = _configuration["LicenseSpring:AppName"] ?? "BradaVik";
                var appVersion = _configuration["LicenseSpring:AppVersion"] ?? "1.0";

                // All three settings must be non-blank. If any one is missing, the SDK is disabled
                // and the decision is logged at debug level.
                if (!string.IsNullOrWhiteSpace(apiKey) && !string.IsNullOrWhiteSpace(sharedKey) && !string.IsNullOrWhiteSpace(productCode))
                {
                    var factory = new LicenseSpring.ConfigurationFactory();
                    var extended = factory.CreateExtendedOptionsDefault();
                    var config = factory.CreateConfiguration(apiKey, sharedKey, productCode, appName, appVersion, extended);

                    var inst = LicenseSpring.LicenseManager.GetInstance();
                    // Initializes the instance returned by GetInstance with storage passed as
                    // null. Only after this succeeds is it stored, so a throw here leaves
                    // `_licenseManager` null.
                    inst.Initialize(config, storage: null);
                    _licenseManager = inst;
                    _logger.LogInformation("LicenseSpringAdapter: initialized LicenseManager for product {ProductCode}", productCode);
                }
                else
                {
                    _logger.LogDebug("LicenseSpringAdapter: LicenseSpring configuration not provided; SDK online features disabled.");
                }
            }
            catch (Exception ex)
            {
                // Setup failures never escape the constructor; the adapter degrades to
                // fallback-only verification.
                _logger.LogWarning(ex, "LicenseSpringAdapter: Failed to initialize LicenseManager; SDK features will be disabled and fallback will be used.");
            }
        }

        public async Task<LicenseVerificationResult> VerifyAsync(byte[] payloadBytes, byte[] signatureBytes, string keyVersion)
        {
            try
            {
                // Attempt SDK-based offline activation when manager initialized
                if (_licenseManager != null)
                {
                    // GetTempFileName creates the file on disk; the `finally` below removes it
                    // whether activation succeeds, fails or returns null.
                    var tmpPath = System.IO.Path.GetTempFileName();
                    try
                    {
                        await System.IO.File.WriteAllBytesAsync(tmpPath, payloadBytes);
                        try
                        {
                            var lic = _licenseManager.ActivateLicenseOffline(tmpPath);
                            // A null license is neither success nor failure here: control falls
                            // out of the block and the fallback decides.
                            if (lic != null)
                            {
                                // Both checks must pass. A license the SDK returns that is expired
                                // produces Success=false directly, without asking the fallback.
                                var ok = lic.IsValid() && !lic.IsExpired();
                                return new LicenseVerificationResult { Success = ok, FailureReason = ok ? null : "SDK license is not valid, or is expired." };
                            }
                        }
                        catch (Exception exAct)
                        {
                            // An activation exception is logged and swallowed, so the code
                            // continues to the fallback signature check below.
                            _logger.LogWarning(exAct, "LicenseSpringAdapter: SDK offline activation failed; falling back for keyVersion={KeyVersion}", keyVersion);
                        }
                    }
                    finally
                    {
                        // Delete errors are ignored so that cleanup cannot replace the
                        // verification result.
                        try { System.IO.File.Delete(tmpPath); } catch { }
                    }
                }

                // Reached when the SDK is disabled, when activation threw, or when it returned
                // null.
                return await _fallback.VerifyAsync(payloadBytes, signatureBytes, keyVersion);
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner activation catch, such as creating or writing
                // the temporary file, and still gives the fallback a chance to decide.
                _logger.LogError(ex, "LicenseSpringAdapter: unexpected error; falling back for keyVersion={KeyVersion}", keyVersion);
                return await _fallback.VerifyAsync(payloadBytes, signatureBytes, keyVersion);
            }
        }
    }
}
