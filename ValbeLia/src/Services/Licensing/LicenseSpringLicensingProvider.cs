/*
 * Wraps the LicenseSpring SDK license manager behind the licensing-provider interface and turns
 * everything it reports into result objects. The constructor builds the SDK configuration from
 * options and initializes the manager once. It also caches device facts (hardware ID, VM state,
 * device-ID algorithm name), which GetDeviceInfo and every snapshot reuse. Most public operations
 * return NotSupported at once when no manager was obtained and check their inputs synchronously.
 * They then run blocking SDK calls inside Task.Run and convert exceptions into failures. License
 * state flows from the SDK license through MapToSnapshot, which merges configured product
 * policies, entitlements and offline allowances, and then through MapSnapshotToResult.
 */
using LicenseSpring;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// Real <see cref="ILicensingProvider"/> backed by the LicenseSpring .NET SDK.
/// All key-based operations run on background threads because the SDK is fully synchronous.
///
/// Product / feature codes, credentials and the underlying <see cref="ILicenseManager"/>
/// stay private; failures are mapped to <see cref="LicensingResult"/> without leaking exceptions.
/// </summary>
public sealed partial class LicenseSpringLicensingProvider : ILicensingProvider
{
    /// <summary>
    /// SDK connection and device settings; read during initialization and later for the product
    /// code, device-ID algorithm, air-gap policy path and the protected-offline flag used in error
    /// hints.
    /// </summary>
    private readonly LicenseSpringOptions _options;
    /// <summary>
    /// Product catalog, warning thresholds, entitlement rules and the offline-day limit that
    /// ResolveProduct and MapToSnapshot combine with the SDK's license data.
    /// </summary>
    private readonly LicensingOptions _licensingOptions;
    private readonly ILogger<LicenseSpringLicensingProvider> _logger;
    /// <summary>
    /// Optional last-known-good store; when it is absent or holds nothing, a missing local license
    /// is reported as never activated.
    /// </summary>
    private readonly LastGoodLicenseStore? _lastGood;

    // The manager is resolved once and the device settings below are cached at initialization.
    private readonly ILicenseManager? _manager;
    /// <summary>
    /// Set only when reading the configuration's hardware ID succeeds, so it can stay null;
    /// snapshots copy it and NoLocalLicenseResult compares it with the saved hardware ID.
    /// </summary>
    private string? _hardwareId;
    private bool _vmDetectionEnabled;
    /// <summary>
    /// Null means detection was off, so "not known", which is kept distinct from a detected false.
    /// </summary>
    private bool? _isVirtualMachine;
    private string? _hypervisorName;
    /// <summary>
    /// Holds the configured or SDK-default algorithm name, "Override" when a hardware ID override
    /// is set, and the new algorithm after a successful re-link.
    /// </summary>
    private string? _deviceIdAlgorithmName;
    /// <summary>
    /// Gates the product-fallback warning so it is written once per provider instance rather than
    /// on every check.
    /// </summary>
    private bool _loggedProductFallback;
    /// <summary>
    /// Last feature observation that was logged; ReconcileFeatureCodes compares against it to stay
    /// quiet until the observation changes.
    /// </summary>
    private string? _lastFeatureSignature;

    public string Name => "LicenseSpring";
    /// <summary>
    /// True whenever initialization returned a manager, including the path that falls back to the
    /// existing SDK instance after Initialize failed.
    /// </summary>
    public bool IsConfigured => _manager is not null;
    public string? HardwareId => _hardwareId;

    /// <summary>
    /// The manager is resolved inside the constructor and the readonly field never changes
    /// afterwards, so a provider that starts unconfigured stays unconfigured for its lifetime.
    /// </summary>
    public LicenseSpringLicensingProvider(
        IOptions<LicenseSpringOptions> options,
        IOptions<LicensingOptions> licensingOptions,
        ILogger<LicenseSpringLicensingProvider> logger,
        LastGoodLicenseStore? lastGood = null)
    {
        _options = options.Value;
        _licensingOptions = licensingOptions.Value;
        _logger = logger;
        _lastGood = lastGood;
        // Runs last because TryInitializeManager reads the options and logger assigned above and
        // also fills the cached device fields.
        _manager = TryInitializeManager();
    }

    /// <summary>
    /// Returns null in two cases: credentials are missing, or both Initialize and the fallback
    /// GetInstance throw. Any other outcome yields a manager.
    /// </summary>
    private ILicenseManager? TryInitializeManager()
    {
        if (!_options.IsClientConfigured)
        {
            // Names the blank credentials for the warning. For example, a blank SharedKey alone
            // logs "SharedKey", and both blank log "ApiKey and SharedKey".
            var missing = new List<string>();
            if (string.IsNullOrWhiteSpace(_options.ApiKey)) missing.Add("ApiKey");
            if (string.IsNullOrWhiteSpace(_options.SharedKey)) missing.Add("SharedKey");

            _logger.LogWarning(
                "LicenseSpring is not configured: {Missing} absent from the '{Section}' " +
                "configuration section and not embedded in this build; licensing is disabled until " +
                "one of those supplies it.",
                string.Join(" and ", missing), "LicenseSpring");
            return null;
        }

        try
        {
            // Starts from the SDK's default extended options and overrides only what the options
            // specify.
            var factory = new ConfigurationFactory();
            var extended = factory.CreateExtendedOptionsDefault();
            extended.EnableVMDetection = _options.EnableVmDetection;
            extended.CollectNetworkInfo = _options.CollectNetworkInfo;
            extended.ProtectOfflineActivation = _options.ProtectOfflineActivation;
            // Only a present, non-negative value replaces the SDK grace period. The guard also
            // keeps a negative int from wrapping on the uint cast, where -1 would become
            // 4294967295.
            if (_options.NetworkGracePeriodHours is int graceHours && graceHours >= 0)
            {
                extended.GracePeriod = (uint)graceHours;
            }

            // Null both for a blank setting and for a name that does not parse, but only the
            // non-blank unparseable case is worth a warning.
            var algorithm = ParseDeviceIdAlgorithm(_options.DeviceIdAlgorithm);
            if (algorithm is not null)
            {
                extended.DeviceIdAlgorithm = algorithm.Value;
            }
            else if (!string.IsNullOrWhiteSpace(_options.DeviceIdAlgorithm))
            {
                _logger.LogWarning(
                    "Unrecognized LicenseSpring:DeviceIdAlgorithm '{Value}'; using the SDK default. " +
                    "Valid values are DeviceIDAlgorithm names (e.g. HardwareIdGeneratorWindowsCryptographyId, HardwareIdGeneratorLinuxMachineId).",
                    _options.DeviceIdAlgorithm);
            }

            // Read after the optional assignment, so the name reflects either the configured
            // algorithm or the SDK default.
            _deviceIdAlgorithmName = extended.DeviceIdAlgorithm.ToString();

            // A non-blank override takes precedence over any algorithm, and the name "Override"
            // tells device info that the ID was supplied rather than generated.
            if (!string.IsNullOrWhiteSpace(_options.HardwareIdOverride))
            {
                extended.HardwareID = _options.HardwareIdOverride;
                _deviceIdAlgorithmName = "Override";
            }

            // The null-forgiving operators rely on the IsClientConfigured check above having
            // passed before this point.
            var cfg = factory.CreateConfiguration(
                _options.ApiKey!,
                _options.SharedKey!,
                _options.EffectiveProductCode,
                _options.AppName,
                _options.AppVersion,
                extended);

            if (!string.IsNullOrWhiteSpace(_options.AirGapPublicKey))
            {
                cfg.AirGapPublicKey = _options.AirGapPublicKey;
            }

            // Obtains the SDK's shared manager instance and applies this configuration to it; the
            // same instance is what the failure path below tries to reuse.
            var mgr = LicenseManager.GetInstance();
            mgr.Initialize(cfg);

            // Read in its own try so that failing to read the hardware ID leaves _hardwareId null
            // without abandoning an otherwise initialized manager.
            try
            {
                _hardwareId = cfg.HardwareID;
            }
            catch (Exception hwEx)
            {
                _logger.LogDebug(hwEx, "Could not read LicenseSpring hardware ID.");
            }

            CacheVirtualizationState(cfg);

            _logger.LogInformation(
                "LicenseSpring provider initialized for product {ProductCode}{ProductCodeSource} using {CredentialSource} credentials (VM detection: {VmDetection}, device-ID algorithm: {Algorithm}, protected offline activation: {ProtectedOffline}).",
                _options.EffectiveProductCode,
                string.IsNullOrWhiteSpace(_options.ProductCode) ? " (default — none configured)" : string.Empty,
                _options.CredentialSource,
                _vmDetectionEnabled ? "on" : "off",
                _deviceIdAlgorithmName,
                _options.ProtectOfflineActivation ? "on" : "off");
            return mgr;
        }
        catch (Exception ex)
        {
            // Reuses the shared instance without this configuration applied. Cached device fields
            // not reached before the failure keep their defaults, and IsConfigured still reports
            // true if this succeeds.
            _logger.LogWarning(ex, "LicenseSpring Initialize failed; attempting to reuse existing manager instance.");
            try
            {
                return LicenseManager.GetInstance();
            }
            catch (Exception fallbackEx)
            {
                _logger.LogError(fallbackEx, "Could not obtain a LicenseSpring manager instance; provider disabled.");
                return null;
            }
        }
    }

    // Resolved once at initialization.
    private void CacheVirtualizationState(LicenseSpring.Configuration cfg)
    {
        // A throwing read counts as detection disabled, which also skips the VM and hypervisor
        // reads below.
        _vmDetectionEnabled = SafeBool(() => cfg.IsVMDetectionEnabled);
        if (_vmDetectionEnabled)
        {
            _isVirtualMachine = SafeBool(() => cfg.IsVM);
            _hypervisorName = Safe(() => cfg.DetectedVMName);
            // Normalizes an empty or whitespace hypervisor name to null so consumers only need a
            // null check.
            if (string.IsNullOrWhiteSpace(_hypervisorName))
            {
                _hypervisorName = null;
            }
        }
        else
        {
            _isVirtualMachine = null;
            _hypervisorName = null;
        }
    }

    /// <summary>
    /// Case-insensitive and trimmed, so " hardwareidgeneratorlinuxmachineid " parses; blank or
    /// unmatched input gives null. Initialization and RelinkAsync share it.
    /// </summary>
    internal static DeviceIDAlgorithm? ParseDeviceIdAlgorithm(string? name)
    {
        if (string.IsNullOrWhiteSpace(name)) return null;
        return Enum.TryParse<DeviceIDAlgorithm>(name.Trim(), ignoreCase: true, out var value) ? value : null;
    }

    /// <summary>
    /// The licensing-model settings this deployment resolves against: the configured catalog entry
    /// matching the SDK product code, falling back to the first configured entry when none matches
    /// so the settings applied are at least observable and predictable (logged once). Null only when
    /// nothing is configured.
    /// </summary>
    private LicensedProductOptions? ResolveProduct()
    {
        var products = _licensingOptions.Products;
        // With an empty catalog there is nothing to match or fall back to, which is the only null
        // case.
        if (products.Count == 0) return null;

        // Matches case-insensitively, so an effective code "abc" selects an entry whose
        // ProductCode is "ABC".
        var match = products.FirstOrDefault(p =>
            string.Equals(p.ProductCode, _options.EffectiveProductCode, StringComparison.OrdinalIgnoreCase));
        if (match is not null) return match;

        if (!_loggedProductFallback)
        {
            _loggedProductFallback = true;
            _logger.LogWarning(
                "No Licensing:Products entry has ProductCode '{ProductCode}'; falling back to '{Fallback}'. Its policies, grace windows and VM policy will be applied to every license.",
                _options.EffectiveProductCode, products[0].Key);
        }
        // The first entry is returned on every unmatched call; the flag above only limits how
        // often the warning is logged.
        return products[0];
    }

    public DeviceInfo GetDeviceInfo()
    {
        // Read from the values cached at initialization — no manager or SDK call, no virtualization re-detection.
        var product = ResolveProduct();
        // With no product configured, VM use is reported as allowed.
        var configuredVm = product?.VmPolicy ?? VmPolicy.Allow;
        // Even unconfigured, the device info still reports the configured VM policy.
        if (_manager is null) return DeviceInfo.Unconfigured(configuredVm);

        return new DeviceInfo
        {
            HardwareId = _hardwareId,
            DeviceIdAlgorithm = _deviceIdAlgorithmName,
            VmDetectionEnabled = _vmDetectionEnabled,
            IsVirtualMachine = _isVirtualMachine,
            HypervisorName = _hypervisorName,
            ConfiguredVmPolicy = configuredVm
        };
    }

    public Task<LicensingResult> ActivateAsync(ActivationRequest request, CancellationToken cancellationToken = default)
    {
        // Argument checks run synchronously and return completed tasks. The cancellation token
        // passed to Task.Run only stops the work from starting; once running, the SDK call is not
        // interrupted.
        if (_manager is null)
            return Task.FromResult(LicensingResult.Failure(LicensingStatus.NotSupported, "LicenseSpring is not configured."));
        if (string.IsNullOrWhiteSpace(request.LicenseKey))
            return Task.FromResult(LicensingResult.Failure(LicensingStatus.Invalid, "A license key is required for key-based activation."));

        return Task.Run(() =>
        {
            try
            {
                var licenseId = LicenseID.FromKey(request.LicenseKey);
                // Activation exceptions are caught below. A null return is treated separately as
                // NotFound.
                var license = _manager.ActivateLicense(licenseId);
                if (license is null)
                {
                    return LicensingResult.Failure(LicensingStatus.NotFound, "Activation returned no license.");
                }

                // CurrentLicense() reflects the freshly persisted state once activation completed.
                var current = _manager.CurrentLicense() ?? license;

                // Fetch the server-side entitlement snapshot (licensed features, expiry).
                // Best-effort: a failure here must not fail an activation that has already succeeded.
                try
                {
                    current.Check(null, silent: true);
                }
                catch (Exception checkEx)
                {
                    _logger.LogWarning(checkEx,
                        "Post-activation online check failed; the activation snapshot (including its feature entitlements) may be stale.");
                }

                // Maps with no platform-unreachable reason, so the snapshot does not require
                // online revalidation unless the offline allowance is exceeded.
                return MapToResult(current, null);
            }
            catch (Exception ex) when (ex.GetType().Name == "VMIsNotAllowedException")
            {
                // A refusal because the license policy forbids virtual machines.
                _logger.LogWarning(ex, "LicenseSpring activation refused: this device is a virtual machine and the license policy blocks VMs.");
                return LicensingResult.Failure(LicensingStatus.VmNotAllowed,
                    "This device is a virtual machine and the license policy does not permit activation on VMs.");
            }
            catch (Exception ex)
            {
                // Logs the request's product key rather than the license key.
                _logger.LogWarning(ex, "LicenseSpring activation failed for product {ProductKey}.", request.ProductKey);
                return LicensingResult.Failure(LicensingStatus.Error, ex.Message);
            }
        }, cancellationToken);
    }

    /// <summary>
    /// Deactivates the SDK's current license. Local data is removed only when asked, and success
    /// carries no snapshot.
    /// </summary>
    public Task<LicensingResult> DeactivateAsync(bool removeLocalData = false, CancellationToken cancellationToken = default)
    {
        if (_manager is null)
            return Task.FromResult(LicensingResult.Failure(LicensingStatus.NotSupported, "LicenseSpring is not configured."));

        return Task.Run(() =>
        {
            try
            {
                var current = _manager.CurrentLicense();
                if (current is null)
                {
                    return LicensingResult.Failure(LicensingStatus.NotActivated, "No active license to deactivate.");
                }

                current.Deactivate(removeLocalData);
                // Deactivation returns success without mapping a snapshot, so callers receive no
                // license state afterwards.
                return LicensingResult.Success(null, "License deactivated.");
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "LicenseSpring deactivation failed.");
                return LicensingResult.Failure(LicensingStatus.Error, ex.Message);
            }
        }, cancellationToken);
    }

    /// <summary>
    /// Reads the local license, then picks a path: the last-known-good reconciliation when none
    /// exists, a local check for non-forced or offline-only licenses, or an online check with local
    /// fallback on transport failures.
    /// </summary>
    public Task<LicensingResult> CheckAsync(bool forceOnline = false, CancellationToken cancellationToken = default)
    {
        if (_manager is null)
            return Task.FromResult(LicensingResult.Failure(LicensingStatus.NotSupported, "LicenseSpring is not configured."));

        return Task.Run(() =>
        {
            ILicense? license;
            try
            {
                license = _manager.CurrentLicense();
            }
            catch (Exception ex)
            {
                // An unrecognized exception is classified as Offline when an online check was
                // requested and as Error otherwise.
                var status = ClassifyCheckException(ex, forceOnline);
                _logger.LogWarning(ex, "Could not read the local LicenseSpring license; classified as {Status}.", status);
                return LicensingResult.Failure(status, ex.Message);
            }

            if (license is null)
            {
                // No local license goes through the last-known-good reconciliation instead of a
                // plain NotActivated.
                return NoLocalLicenseResult();
            }

            // Air-gapped / offline-activated licenses never phone home beyond what they already know.
            var offlineOnly = SafeBool(() => license.IsAirGapped()) || SafeBool(() => license.IsOfflineActivated());

            // The online path is taken only when forceOnline is true and the license is neither
            // air-gapped nor offline-activated. A throwing IsAirGapped or IsOfflineActivated reads
            // as false and so allows the online path.
            if (!forceOnline || offlineOnly)
            {
                return LocalCheckResult(license, null);
            }

            try
            {
                // silent: true keeps notification dialogs out of the server process.
                license.Check(null, silent: true);
                // The check returned without throwing, so the grace flag is what shows whether the
                // platform was actually reached.
                if (SafeBool(() => license.IsGracePeriodStarted()))
                {
                    // The check did not reach the platform and the SDK switched to its network grace
                    // period; validity and entitlements are then resolved locally.
                    var reason = DescribeNetworkGrace(license);
                    _logger.LogInformation(
                        "The online check did not reach the LicenseSpring platform; the SDK network grace period is running ({Reason}). Reporting the license as validated locally.",
                        reason);
                    // Passing the grace description as the reason adds the offline note and marks
                    // the snapshot as needing online revalidation.
                    return MapToResult(license, reason);
                }
                return MapToResult(license, null);
            }
            catch (Exception ex)
            {
                // Forced to true because this catch only runs on the online path, so unknown
                // exceptions become Offline here.
                var status = ClassifyCheckException(ex, forceOnline: true);
                if (!status.IsTransportFailure())
                {
                    // The platform answered (definitive license state) — trust it, don't mask it offline.
                    _logger.LogWarning(ex, "LicenseSpring returned a verdict for the online check; classified as {Status}.", status);
                    // A verdict goes through VerdictResult, which lets an expired license inside
                    // its grace window stay licensed while every other verdict remains a failure.
                    return VerdictResult(license, status, ex.Message, null);
                }

                // "Online" means reaching the LicenseSpring platform, not the wider internet. Any
                // transport failure falls back to the SDK's local check so a still-valid activated
                // license keeps being reported active.
                _logger.LogInformation(
                    "The LicenseSpring platform could not be reached during the online check ({Reason}); falling back to the local check so an activated license keeps working offline.",
                    ex.Message);
                // The exception message becomes the platform-unreachable reason, so a successful
                // local result carries the offline note and requires online revalidation.
                return LocalCheckResult(license, ex.Message);
            }
        }, cancellationToken);
    }

    /// <summary>
    /// Result when the SDK holds no local license, reconciled with the last-known-good snapshot:
    /// a hardware ID change and lost local storage are told apart from a device that was never activated.
    /// </summary>
    private LicensingResult NoLocalLicenseResult()
    {
        // Three outcomes follow. With no saved license the device was never activated. A saved
        // license with a different hardware ID means the identity changed. Otherwise the local
        // data was lost on the same device. The last two return the saved license with the
        // failure.
        var saved = _lastGood?.Current;
        if (saved is null)
        {
            // Genuinely unactivated on a fresh deployment: nothing to preserve.
            return LicensingResult.Failure(LicensingStatus.NotActivated, "No active license on this device.");
        }

        // Compared with ordinal string equality, so any difference, including a null current ID
        // against a saved one, counts as a hardware change.
        if (saved.License.HardwareId != _hardwareId)
        {
            // The device identity moved, so the local license data no longer matches.
            // Deliberately NOT logged as "deactivated" — no one deactivated anything.
            _logger.LogWarning(
                "Hardware ID change detected: license {LicenseKey} was last verified on hardware id {SavedHardwareId}, but this device now reports {CurrentHardwareId}.",
                saved.License.LicenseKey, saved.License.HardwareId, _hardwareId);
            _logger.LogWarning(
                "This is likely caused by the AtherAdmin Docker container being removed and a new one created (e.g. docker run --rm), which gives the container a new hardware id.");
            // Lost status with the saved license attached, so callers can keep the last known-good
            // license in force while asking for re-activation.
            return LicensingResult.Failure(
                LicensingStatus.Lost,
                "This device's hardware ID has changed since the license was last verified, so its " +
                "local license data no longer applies. The last known-good license stays in force for " +
                "now. This is expected after an AtherAdmin Docker container is removed and a new one is " +
                "created. Re-activate the license on this device to restore it.",
                saved.License);
        }

        // Same device, but the local license data did not survive the restart/upgrade. This is a
        // licensing-state failure, never a deactivation: the last known-good license stays in force.
        _logger.LogError(
            "The LicenseSpring SDK reports no local license on this device, but this admin was licensed as recently as {SavedAt:u} (license {LicenseKey}, hardware id {HardwareId}). Treating this as a local licensing-state failure, not a deactivation: the last known-good license stays in force and the Ather instances keep their connections. Check that the SDK data directory survived the restart, upgrade or container rebuild before re-activating.",
            saved.SavedAt, saved.License.LicenseKey, _hardwareId);
        // The same-device loss is reported as Offline rather than NotActivated, with the saved
        // license attached.
        return LicensingResult.Failure(
            LicensingStatus.Offline,
            "The local license data could not be read on this device, so the last known-good license is still in force. Re-activate this device if the problem persists.",
            saved.License);
    }

    /// <summary>
    /// LocalCheck only signals by throwing. A throw becomes a verdict, and a pass maps the live
    /// license. Both carry the platform-unreachable reason so an offline note and the revalidation
    /// flag survive.
    /// </summary>
    private LicensingResult LocalCheckResult(ILicense license, string? platformUnreachableReason)
    {
        try
        {
            // Any exception here is classified with forceOnline false, so an unrecognized
            // exception becomes Error rather than Offline.
            license.LocalCheck();
        }
        catch (Exception ex)
        {
            // LocalCheck raises on a verdict about the license itself (no/invalid/expired/wrong
            // hardware id), not on a connectivity problem.
            var status = ClassifyCheckException(ex, forceOnline: false);
            _logger.LogWarning(ex,
                "The local LicenseSpring check refused the license; classified as {Status}. This is a verdict from the license itself, not a connectivity problem.",
                status);
            return VerdictResult(license, status, ex.Message, platformUnreachableReason);
        }

        return MapToResult(license, platformUnreachableReason);
    }

    /// <summary>
    /// Describes the SDK network grace period for diagnostics and the offline note, including the
    /// remaining hours when the SDK reports any.
    /// </summary>
    private static string DescribeNetworkGrace(ILicense license)
    {
        // Rounded up, so 2.1 hours remaining reads as 3. A zero, a negative value or a failing
        // read omits the count from the text.
        var hoursRemaining = SafeNullableInt(() => (int)Math.Ceiling(license.GracePeriodHoursRemaining()));
        return hoursRemaining is > 0
            ? $"network grace period active, {hoursRemaining} hour(s) left"
            : "network grace period active";
    }

    /// <summary>
    /// Result for a check the platform answered with a verdict (non-transport failure): an *expired*
    /// license still inside its configured grace period keeps being treated as licensed. Any other
    /// verdict stays a failure with its classified status — grace only changes the outcome for a
    /// license that is merely *expired*.
    /// </summary>
    private LicensingResult VerdictResult(ILicense license, LicensingStatus status, string message, string? platformUnreachableReason)
    {
        // May be null when mapping throws. The grace branch is then skipped and the failure
        // carries no snapshot.
        var snapshot = TryMapToSnapshot(license, platformUnreachableReason);
        // Only an Expired verdict can be overturned, and only when the evaluated snapshot says it
        // is inside grace. Invalid, NotFound or VmNotAllowed stay failures whatever grace says.
        if (status == LicensingStatus.Expired && snapshot?.IsInGracePeriod == true)
        {
            _logger.LogInformation(
                "The license expired but is still inside its grace period until {GraceEndsAt} (source {GraceSource}); it stays licensed.",
                snapshot.GraceEndsAt, snapshot.GraceSource);
            // MapSnapshotToResult checks IsInGracePeriod first, so this yields a success carrying
            // the grace-end message.
            var result = MapSnapshotToResult(snapshot);
            return platformUnreachableReason is not null
                ? WithOfflineNote(result, snapshot, platformUnreachableReason)
                : result;
        }

        return LicensingResult.Failure(status, message, snapshot);
    }

    /// <summary>
    /// Lets verdict paths attach a snapshot when possible without letting a second mapping failure
    /// replace the original verdict.
    /// </summary>
    private LicenseSnapshot? TryMapToSnapshot(ILicense license, string? platformUnreachableReason)
    {
        try
        {
            return MapToSnapshot(license, platformUnreachableReason is not null);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Could not build a license snapshot for the failed check.");
            return null;
        }
    }

    public Task<FeatureCheckResult> CheckFeatureAsync(string featureCode, CancellationToken cancellationToken = default)
    {
        // The feature code is checked before configuration, so a blank code yields Invalid even on
        // an unconfigured provider; null is reported as an empty string.
        if (string.IsNullOrWhiteSpace(featureCode))
            return Task.FromResult(FeatureCheckResult.Disabled(featureCode ?? string.Empty, LicensingStatus.Invalid, "Feature code is required."));
        if (_manager is null)
            return Task.FromResult(FeatureCheckResult.Disabled(featureCode, LicensingStatus.NotSupported, "LicenseSpring is not configured."));

        return Task.Run(() =>
        {
            try
            {
                var license = _manager.CurrentLicense();
                if (license is null)
                {
                    return FeatureCheckResult.Disabled(featureCode, LicensingStatus.NotActivated, "No active license on this device.");
                }

                // A missing feature is reported as NotFound, distinct from an expired one.
                var feature = license.Feature(featureCode);
                if (feature is null)
                {
                    return FeatureCheckResult.Disabled(featureCode, LicensingStatus.NotFound, "This license does not carry that feature.");
                }

                if (SafeBool(feature.IsExpired))
                {
                    // The expiry date is shown in the general short date and time format of the
                    // current culture.
                    return FeatureCheckResult.Disabled(featureCode, LicensingStatus.Expired, $"Feature '{featureCode}' expired on {feature.ExpiryDate:g}.");
                }

                return FeatureCheckResult.Enabled(featureCode);
            }
            catch (Exception ex)
            {
                // Any SDK exception, including one from the feature lookup, produces a disabled
                // result instead of a faulted task.
                _logger.LogDebug(ex, "Feature {FeatureCode} not present on the active license.", featureCode);
                return FeatureCheckResult.Disabled(featureCode, LicensingStatus.Success, null);
            }
        }, cancellationToken);
    }

    public Task<LicensingResult> ConsumeAsync(ConsumptionRequest request, CancellationToken cancellationToken = default)
    {
        _logger.LogDebug("ConsumeAsync called but consumption is not implemented yet (P2).");
        return Task.FromResult(LicensingResult.Failure(LicensingStatus.NotSupported, "Consumption-based licensing is not implemented yet."));
    }

    /// <summary>
    /// Asks the SDK to write an activation request file into a uniquely named temporary path, then
    /// returns its bytes and file name.
    /// </summary>
    public Task<OfflineRequestResult> CreateOfflineActivationRequestAsync(ActivationRequest request, CancellationToken cancellationToken = default)
    {
        if (_manager is null)
            return Task.FromResult(OfflineRequestResult.Failure(LicensingStatus.NotSupported, "LicenseSpring is not configured."));
        if (string.IsNullOrWhiteSpace(request.LicenseKey))
            return Task.FromResult(OfflineRequestResult.Failure(LicensingStatus.Invalid, "A license key is required for offline activation."));

        return Task.Run(() =>
        {
            // The Guid in "N" format is 32 hex digits without hyphens, which keeps concurrent
            // requests from sharing a file.
            var requestPath = Path.Combine(Path.GetTempPath(), $"ls_offline_activation_request_{Guid.NewGuid():N}.req");
            try
            {
                var licenseId = LicenseID.FromKey(request.LicenseKey);
                var written = _manager.GetOfflineActivationFile(licenseId, requestPath);
                // Prefers the path the SDK reports when that file exists; an empty or missing
                // reported path falls back to the requested one.
                var filePath = !string.IsNullOrEmpty(written) && File.Exists(written) ? written : requestPath;
                if (!File.Exists(filePath))
                {
                    return OfflineRequestResult.Failure(LicensingStatus.Error, "The SDK did not produce an offline activation request file.");
                }

                var content = File.ReadAllBytes(filePath);
                var fileName = Path.GetFileName(filePath);
                return OfflineRequestResult.Ok(content, string.IsNullOrEmpty(fileName) ? "offline_activation_request.req" : fileName);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to generate offline activation request file.");
                return OfflineRequestResult.Failure(LicensingStatus.Error, ex.Message);
            }
            finally
            {
                try
                {
                    // Deletes the requested temporary path on every exit, including early returns
                    // and exceptions.
                    if (File.Exists(requestPath)) File.Delete(requestPath);
                }
                catch
                {
                    // Best-effort cleanup of the temporary file.
                }
            }
        }, cancellationToken);
    }

    /// <summary>
    /// Writes the uploaded response bytes to a temporary file, activates from it, runs a
    /// best-effort local check and maps the resulting license.
    /// </summary>
    public Task<LicensingResult> ActivateOfflineAsync(OfflineActivationResponse response, CancellationToken cancellationToken = default)
    {
        if (_manager is null)
            return Task.FromResult(LicensingResult.Failure(LicensingStatus.NotSupported, "LicenseSpring is not configured."));
        // The null-conditional also covers a null response object, so it yields Invalid instead of
        // throwing.
        if (response?.ResponseFile is null || response.ResponseFile.Length == 0)
            return Task.FromResult(LicensingResult.Failure(LicensingStatus.Invalid, "An offline activation response file is required."));

        return Task.Run(() =>
        {
            var responsePath = Path.Combine(Path.GetTempPath(), $"ls_offline_activation_response_{Guid.NewGuid():N}.lic");
            try
            {
                File.WriteAllBytes(responsePath, response.ResponseFile);
                var license = _manager.ActivateLicenseOffline(responsePath);
                if (license is null)
                {
                    return LicensingResult.Failure(LicensingStatus.NotFound, "Offline activation returned no license.");
                }

                var current = _manager.CurrentLicense() ?? license;
                try
                {
                    // A failing local check is only logged. The status then comes from the
                    // snapshot flags read by MapToResult.
                    current.LocalCheck();
                }
                catch (Exception checkEx)
                {
                    _logger.LogDebug(checkEx, "Post offline-activation local check failed; mapping result as-is.");
                }

                return MapToResult(current, null);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Offline activation failed.");
                // Signature-related failures get a hint about the protected-offline setting
                // appended to the message.
                return LicensingResult.Failure(LicensingStatus.Error, DescribeOfflineFailure(ex));
            }
            finally
            {
                try
                {
                    if (File.Exists(responsePath)) File.Delete(responsePath);
                }
                catch
                {
                    // Best-effort cleanup of the temporary file.
                }
            }
        }, cancellationToken);
    }

    /// <summary>
    /// Maps SDK exceptions by simple type name. System.TimeoutException and System.Net.WebException
    /// therefore also map to Offline. Any unlisted type becomes Offline during an online check and
    /// Error otherwise.
    /// </summary>
    internal static LicensingStatus ClassifyCheckException(Exception ex, bool forceOnline) => ex.GetType().Name switch
    {
        "VMIsNotAllowedException" => LicensingStatus.VmNotAllowed,
        "DeviceNotLicensedException" or "LicenseInactiveException" => LicensingStatus.NotActivated,
        "LicenseDeletedException" or "LicenseNotFoundException" => LicensingStatus.NotFound,
        "LicenseDisabledException" => LicensingStatus.Invalid,
        "SignatureMismatchException" or "LocalLicenseException" => LicensingStatus.Invalid,
        "DateTimeCheatingException" => LicensingStatus.Invalid,
        "DeviceBlacklistedException" or "ProductMismatchException" => LicensingStatus.Invalid,
        "CannotBeActivatedNowException" => LicensingStatus.NotActivated,
        "LicenseExpiredException" or "TrialLicenseExpiredException" => LicensingStatus.Expired,
        "NetworkException" or "TimeoutException" or "WebException" or "LicenseServerException" => LicensingStatus.Offline,
        _ => forceOnline ? LicensingStatus.Offline : LicensingStatus.Error
    };

    /// <summary>
    /// Treats a failure as signature-related when the type name matches or the message contains
    /// "signature" in any case. It then appends a hint that points the opposite way from the
    /// current protected-offline setting.
    /// </summary>
    internal static string DescribeOfflineFailure(Exception ex, bool protectOfflineActivation)
    {
        var typeName = ex.GetType().Name;
        var isSignatureFailure = typeName == "SignatureMismatchException"
            || typeName == "InvalidLicenseSignatureException"
            || (ex.Message is { } message && message.IndexOf("signature", StringComparison.OrdinalIgnoreCase) >= 0);

        if (!isSignatureFailure)
        {
            return ex.Message ?? ex.GetType().Name;
        }

        // For example, with the setting false and the message "Invalid signature", the hint
        // suggests enabling protected offline activation and retrying with a new request file.
        return protectOfflineActivation
            ? ex.Message + " — this deployment expects a signed (protected) offline response. If the product does not have 'Protected offline activation' enabled in LicenseSpring, set LicenseSpring:ProtectOfflineActivation to false."
            : ex.Message + " — the product may have 'Protected offline activation' enabled in LicenseSpring. Set LicenseSpring:ProtectOfflineActivation to true and restart, then retry with a freshly generated request file.";
    }

    /// <summary>
    /// Instance shortcut that supplies the configured protected-offline flag to the static
    /// overload.
    /// </summary>
    private string DescribeOfflineFailure(Exception ex) => DescribeOfflineFailure(ex, _options.ProtectOfflineActivation);

    /// <summary>
    /// Same temporary-file pattern as the activation request, but the SDK's current license writes
    /// the deactivation request file.
    /// </summary>
    public Task<OfflineRequestResult> CreateOfflineDeactivationRequestAsync(CancellationToken cancellationToken = default)
    {
        if (_manager is null)
            return Task.FromResult(OfflineRequestResult.Failure(LicensingStatus.NotSupported, "LicenseSpring is not configured."));

        return Task.Run(() =>
        {
            var requestPath = Path.Combine(Path.GetTempPath(), $"ls_offline_deactivation_request_{Guid.NewGuid():N}.req");
            try
            {
                var current = _manager.CurrentLicense();
                if (current is null)
                {
                    return OfflineRequestResult.Failure(LicensingStatus.NotActivated, "No active license to deactivate.");
                }

                // The SDK may report another path; the selection below prefers it when that file
                // exists.
                var written = current.DeactivateOffline(requestPath, null);
                var filePath = !string.IsNullOrEmpty(written) && File.Exists(written) ? written : requestPath;
                if (!File.Exists(filePath))
                {
                    return OfflineRequestResult.Failure(LicensingStatus.Error, "The SDK did not produce an offline deactivation request file.");
                }

                var content = File.ReadAllBytes(filePath);
                var fileName = Path.GetFileName(filePath);
                return OfflineRequestResult.Ok(content, string.IsNullOrEmpty(fileName) ? "offline_deactivation_request.req" : fileName);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to generate offline deactivation request file.");
                return OfflineRequestResult.Failure(LicensingStatus.Error, ex.Message);
            }
            finally
            {
                try
                {
                    if (File.Exists(requestPath)) File.Delete(requestPath);
                }
                catch
                {
                    // Best-effort cleanup of the temporary file.
                }
            }
        }, cancellationToken);
    }

    /// <summary>
    /// Applies an offline update file to the current license. The license is checked first so no
    /// temporary file is written when none exists.
    /// </summary>
    public Task<LicensingResult> RefreshOfflineAsync(OfflineActivationResponse response, CancellationToken cancellationToken = default)
    {
        if (_manager is null)
            return Task.FromResult(LicensingResult.Failure(LicensingStatus.NotSupported, "LicenseSpring is not configured."));
        if (response?.ResponseFile is null || response.ResponseFile.Length == 0)
            return Task.FromResult(LicensingResult.Failure(LicensingStatus.Invalid, "An offline update response file is required."));

        return Task.Run(() =>
        {
            var responsePath = Path.Combine(Path.GetTempPath(), $"ls_offline_update_response_{Guid.NewGuid():N}.lic");
            try
            {
                var license = _manager.CurrentLicense();
                if (license is null)
                {
                    return LicensingResult.Failure(LicensingStatus.NotActivated, "No active license to refresh.");
                }

                File.WriteAllBytes(responsePath, response.ResponseFile);
                // A false return means the update was not applied and ends as an Error.
                if (!license.UpdateOffline(responsePath))
                {
                    return LicensingResult.Failure(LicensingStatus.Error, "The offline update was not applied.");
                }

                // Re-read after the update so the mapped state reflects what the SDK now holds.
                var current = _manager.CurrentLicense() ?? license;
                try
                {
                    current.LocalCheck();
                }
                catch (Exception checkEx)
                {
                    _logger.LogDebug(checkEx, "Post offline-refresh local check failed; mapping result as-is.");
                }

                return MapToResult(current, null);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Offline refresh failed.");
                return LicensingResult.Failure(LicensingStatus.Error, DescribeOfflineFailure(ex));
            }
            finally
            {
                try
                {
                    if (File.Exists(responsePath)) File.Delete(responsePath);
                }
                catch
                {
                    // Best-effort cleanup of the temporary file.
                }
            }
        }, cancellationToken);
    }

    /// <summary>
    /// Produces the activation code for the air-gap portal from its initialization code and the
    /// license key; an empty result counts as failure.
    /// </summary>
    public Task<AirGapActivationCodeResult> GenerateAirGapActivationCodeAsync(string licenseKey, string initializationCode, CancellationToken cancellationToken = default)
    {
        if (_manager is null)
            return Task.FromResult(AirGapActivationCodeResult.Failure(LicensingStatus.NotSupported, "LicenseSpring is not configured."));
        if (string.IsNullOrWhiteSpace(licenseKey))
            return Task.FromResult(AirGapActivationCodeResult.Failure(LicensingStatus.Invalid, "A license key is required."));
        if (string.IsNullOrWhiteSpace(initializationCode))
            return Task.FromResult(AirGapActivationCodeResult.Failure(LicensingStatus.Invalid, "An initialization code from the air-gap portal is required."));

        return Task.Run(() =>
        {
            try
            {
                // The SDK call takes the initialization code first and the license key second, the
                // reverse of this method's parameters.
                var code = _manager.GetAirGapActivationCode(initializationCode, licenseKey);
                if (string.IsNullOrEmpty(code))
                {
                    return AirGapActivationCodeResult.Failure(LicensingStatus.Error, "The SDK returned no air-gap activation code.");
                }
                return AirGapActivationCodeResult.Ok(code);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Air-gap activation-code generation failed.");
                return AirGapActivationCodeResult.Failure(LicensingStatus.Error, ex.Message);
            }
        }, cancellationToken);
    }

    public Task<LicensingResult> ConfirmAirGapActivationAsync(AirGapConfirmation confirmation, CancellationToken cancellationToken = default)
    {
        if (_manager is null)
            return Task.FromResult(LicensingResult.Failure(LicensingStatus.NotSupported, "LicenseSpring is not configured."));
        if (confirmation is null || string.IsNullOrWhiteSpace(confirmation.LicenseKey) || string.IsNullOrWhiteSpace(confirmation.ConfirmationCode))
            return Task.FromResult(LicensingResult.Failure(LicensingStatus.Invalid, "A license key and confirmation code are required."));

        // Policy id precedence: a non-zero id from the request, then the id resolved from the
        // product's configured air-gap policy, then 0. For example, a request id of 0 with nothing
        // configured gives 0 and the Invalid failure below.
        var policyId = confirmation.PolicyId != 0
            ? confirmation.PolicyId
            : AirGapPolicyResolver.ResolvePolicyId(ResolveProduct()) ?? 0;
        if (policyId == 0)
        {
            return Task.FromResult(LicensingResult.Failure(LicensingStatus.Invalid,
                "No air-gap policy id supplied or configured. Set the air-gap policy's PolicyId (and IsAirGap: true) under Licensing:Products[].Policies[], or supply policyId with the request."));
        }

        return Task.Run(() =>
        {
            string? tempDirectory = null;
            try
            {
                // The policy path comes from, in order, an uploaded policy file, a named bundled
                // file in the configured directory, or the configured directory itself.
                string policyPath;
                var policyFile = confirmation.PolicyFile;
                if (policyFile is not null && policyFile.Length > 0)
                {
                    // A fresh directory per request lets the uploaded file keep its chosen name
                    // without colliding with other requests; the finally block removes it.
                    tempDirectory = Path.Combine(Path.GetTempPath(), $"ls_airgap_{Guid.NewGuid():N}");
                    Directory.CreateDirectory(tempDirectory);
                    // Path.GetFileName drops directory parts from the supplied name, so "../x.lic"
                    // becomes "x.lic" and the file lands inside the temporary directory.
                    var fileName = string.IsNullOrWhiteSpace(confirmation.PolicyFileName)
                        ? "ls_activation.lic"
                        : Path.GetFileName(confirmation.PolicyFileName);
                    policyPath = Path.Combine(tempDirectory, fileName);
                    File.WriteAllBytes(policyPath, confirmation.PolicyFile);
                }
                else if (!string.IsNullOrWhiteSpace(confirmation.BundledPolicyFileName))
                {
                    var directory = AirGapPolicyResolver.ResolvePolicyDirectory(_options.AirGapPolicyPath);
                    // The requested name is likewise reduced to a file name and compared
                    // case-insensitively with the enumerated policy files.
                    var requested = Path.GetFileName(confirmation.BundledPolicyFileName);
                    var bundled = AirGapPolicyResolver.EnumeratePolicyFiles(directory)
                        .FirstOrDefault(f => string.Equals(Path.GetFileName(f), requested, StringComparison.OrdinalIgnoreCase));
                    if (bundled is null)
                    {
                        return LicensingResult.Failure(LicensingStatus.Invalid, "Bundled policy file '" + requested + "' was not found on the server.");
                    }
                    policyPath = bundled;
                }
                else
                {
                    // Only an existing but empty directory fails here. A missing directory
                    // continues to candidate resolution, which may find no usable path.
                    policyPath = AirGapPolicyResolver.ResolvePolicyDirectory(_options.AirGapPolicyPath);
                    if (Directory.Exists(policyPath) && AirGapPolicyResolver.EnumeratePolicyFiles(policyPath).Count == 0)
                    {
                        return LicensingResult.Failure(LicensingStatus.Invalid,
                            "No air-gap policy file found in '" + policyPath + "'. Download the policy file from the license detail page and either upload it with the request or place it in that folder.");
                    }
                }

                // Exceptions from the candidate attempts are caught inside that method; this outer
                // catch covers file writing and path resolution.
                return ActivateAirGapWithPolicyPathCandidates(confirmation, policyId, policyPath);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Air-gap activation failed.");
                return LicensingResult.Failure(LicensingStatus.Error, ex.Message);
            }
            finally
            {
                try
                {
                    if (tempDirectory is not null && Directory.Exists(tempDirectory))
                    {
                        // Recursive, so the uploaded policy file is removed together with its
                        // directory.
                        Directory.Delete(tempDirectory, recursive: true);
                    }
                }
                catch
                {
                    // Best-effort cleanup of the temporary directory.
                }
            }
        }, cancellationToken);
    }

    /// <summary>
    /// Tries each resolved candidate path in order and returns on the first success. A null license
    /// returns NotFound at once without trying further. Exceptions move on to the next candidate,
    /// and if all fail the last exception's message is reported.
    /// </summary>
    private LicensingResult ActivateAirGapWithPolicyPathCandidates(AirGapConfirmation confirmation, uint policyId, string basePath)
    {
        var candidates = AirGapPolicyResolver.BuildPolicyPathCandidates(basePath);
        if (candidates.Count == 0)
        {
            return LicensingResult.Failure(LicensingStatus.Invalid, "No usable air-gap policy path resolved from '" + basePath + "'.");
        }

        Exception? lastError = null;
        for (var i = 0; i < candidates.Count; i++)
        {
            var policyPath = candidates[i];
            try
            {
                // The null-forgiving operator relies on the caller having returned early when no
                // manager exists.
                var license = _manager!.ActivateAirGapLicense(confirmation.ConfirmationCode, policyPath, confirmation.LicenseKey, policyId);
                if (license is null)
                {
                    return LicensingResult.Failure(LicensingStatus.NotFound, "Air-gap activation returned no license.");
                }

                _logger.LogInformation(
                    "Air-gap activation succeeded with policy id {PolicyId} and policyPath '{PolicyPath}' ({Form}).",
                    policyId, policyPath, Directory.Exists(policyPath) ? "directory" : "file");

                var current = _manager.CurrentLicense() ?? license;
                try
                {
                    current.LocalCheck();
                }
                catch (Exception checkEx)
                {
                    _logger.LogDebug(checkEx, "Post air-gap-activation local check failed; mapping result as-is.");
                }

                return MapToResult(current, null);
            }
            catch (Exception ex)
            {
                lastError = ex;
                // Only changes the debug log text; every failed candidate is followed by the next
                // one until the list ends.
                var isLast = i == candidates.Count - 1;
                _logger.LogDebug(ex, "Air-gap activation attempt with policyPath '{PolicyPath}' failed{Next}.",
                    policyPath, isLast ? string.Empty : "; retrying with the next candidate path");
            }
        }

        _logger.LogWarning(lastError, "Air-gap activation failed for policy id {PolicyId}; tried policyPath candidates [{Candidates}].",
            policyId, string.Join(", ", candidates));
        return LicensingResult.Failure(LicensingStatus.Error, lastError?.Message ?? "Air-gap activation failed.");
    }

    /// <summary>
    /// Asks the current license for a deactivation code for the air-gap portal; with no current
    /// license it fails with NotActivated.
    /// </summary>
    public Task<AirGapActivationCodeResult> GenerateAirGapDeactivationCodeAsync(string initializationCode, CancellationToken cancellationToken = default)
    {
        if (_manager is null)
            return Task.FromResult(AirGapActivationCodeResult.Failure(LicensingStatus.NotSupported, "LicenseSpring is not configured."));
        if (string.IsNullOrWhiteSpace(initializationCode))
            return Task.FromResult(AirGapActivationCodeResult.Failure(LicensingStatus.Invalid, "An initialization code from the air-gap portal is required."));

        return Task.Run(() =>
        {
            try
            {
                var current = _manager.CurrentLicense();
                if (current is null)
                {
                    return AirGapActivationCodeResult.Failure(LicensingStatus.NotActivated, "No active license to deactivate.");
                }

                var code = current.GetAirGapDeactivationCode(initializationCode);
                if (string.IsNullOrEmpty(code))
                {
                    return AirGapActivationCodeResult.Failure(LicensingStatus.Error, "The SDK returned no air-gap deactivation code.");
                }
                return AirGapActivationCodeResult.Ok(code);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Air-gap deactivation-code generation failed.");
                return AirGapActivationCodeResult.Failure(LicensingStatus.Error, ex.Message);
            }
        }, cancellationToken);
    }

    public Task<LicensingResult> ConfirmAirGapDeactivationAsync(string confirmationCode, CancellationToken cancellationToken = default)
    {
        if (_manager is null)
            return Task.FromResult(LicensingResult.Failure(LicensingStatus.NotSupported, "LicenseSpring is not configured."));
        if (string.IsNullOrWhiteSpace(confirmationCode))
            return Task.FromResult(LicensingResult.Failure(LicensingStatus.Invalid, "A confirmation code from the air-gap portal is required."));

        return Task.Run(() =>
        {
            try
            {
                var current = _manager.CurrentLicense();
                if (current is null)
                {
                    return LicensingResult.Failure(LicensingStatus.NotActivated, "No active license to deactivate.");
                }

                // Releases the air-gap activation using the confirmation code from the portal;
                // success carries no snapshot.
                current.DeactivateAirGap(confirmationCode);
                _logger.LogInformation("Air-gap license deactivated; the seat is released in the air-gap portal.");
                return LicensingResult.Success(null, "Air-gap license deactivated.");
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Air-gap deactivation failed.");
                // An AirGapActivationException, caught by type rather than by name, is reported as
                // Invalid (a rejected code); anything else is Error.
                var status = ex is AirGapActivationException ? LicensingStatus.Invalid : LicensingStatus.Error;
                return LicensingResult.Failure(status, ex.Message);
            }
        }, cancellationToken);
    }

    /// <summary>
    /// Re-links the current license to a device ID from another algorithm, then maps the license
    /// after a best-effort online check.
    /// </summary>
    public Task<LicensingResult> RelinkAsync(string? deviceIdAlgorithm = null, string? userPassword = null, CancellationToken cancellationToken = default)
    {
        if (_manager is null)
            return Task.FromResult(LicensingResult.Failure(LicensingStatus.NotSupported, "LicenseSpring is not configured."));

        // The request's algorithm wins when it parses; otherwise the configured one is used. A
        // request for "bogus" with a valid configured name therefore re-links with the configured
        // algorithm.
        var target = ParseDeviceIdAlgorithm(deviceIdAlgorithm) ?? ParseDeviceIdAlgorithm(_options.DeviceIdAlgorithm);
        if (target is null)
        {
            return Task.FromResult(LicensingResult.Failure(LicensingStatus.Invalid,
                "A device-ID algorithm is required to re-link (e.g. HardwareIdGeneratorWindowsCryptographyId or HardwareIdGeneratorLinuxMachineId)."));
        }

        return Task.Run(() =>
        {
            try
            {
                var existing = _manager.CurrentLicense();
                if (existing is null)
                {
                    return LicensingResult.Failure(LicensingStatus.NotActivated, "No active license to re-link.");
                }

                var relinked = _manager.RelinkLicense(target.Value, userPassword);
                // Prefers the SDK's current license after re-linking and falls back to the
                // returned one; both null ends as an Error.
                var current = _manager.CurrentLicense() ?? relinked;
                if (current is null)
                {
                    return LicensingResult.Failure(LicensingStatus.Error, "Re-link returned no license.");
                }

                try
                {
                    current.Check(null, silent: true);
                }
                catch (Exception checkEx)
                {
                    _logger.LogDebug(checkEx, "Post re-link online check failed; mapping result as-is.");
                }

                // Updated only on the success path, so GetDeviceInfo reports the new algorithm
                // after a re-link.
                _deviceIdAlgorithmName = target.Value.ToString();
                return MapToResult(current, null);
            }
            catch (Exception ex) when (ex.GetType().Name == "VMIsNotAllowedException")
            {
                _logger.LogWarning(ex, "Re-link refused: this device is a virtual machine and the license policy blocks VMs.");
                return LicensingResult.Failure(LicensingStatus.VmNotAllowed,
                    "This device is a virtual machine and the license policy does not permit activation on VMs.");
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "LicenseSpring re-link failed.");
                return LicensingResult.Failure(LicensingStatus.Error, ex.Message);
            }
        }, cancellationToken);
    }

    /// <summary>
    /// Maps a live SDK license to a result, adding the platform-unreachable note when the check
    /// could not reach the platform.
    /// </summary>
    private LicensingResult MapToResult(ILicense license, string? platformUnreachableReason)
    {
        // Any non-null reason, even an empty string, marks the snapshot as requiring online
        // revalidation and adds the offline note to a success.
        var snapshot = MapToSnapshot(license, platformUnreachableReason is not null);
        var result = MapSnapshotToResult(snapshot);

        return platformUnreachableReason is not null
            ? WithOfflineNote(result, snapshot, platformUnreachableReason)
            : result;
    }

    /// <summary>
    /// Pure verdict over a self-sufficient snapshot. Expiry-with-grace is already folded into
    /// <see cref="LicenseSnapshot.IsInGracePeriod"/>.
    /// </summary>
    internal static LicensingResult MapSnapshotToResult(LicenseSnapshot snapshot)
    {
        // The order decides the outcome: grace, invalid-but-not-expired, expired, offline
        // allowance exceeded, expiry warning, maintenance ended, maintenance warning, plain
        // success. A valid license that is both near expiry and past maintenance therefore reports
        // only the expiry message.
        if (snapshot.IsInGracePeriod)
        {
            return LicensingResult.Success(
                snapshot,
                $"License expired but is within its grace period until {snapshot.GraceEndsAt:g}.");
        }
        // An invalid license that is also expired falls through to the Expired branch, so expiry
        // wins over invalidity.
        if (!snapshot.IsValid && !snapshot.IsExpired)
        {
            return LicensingResult.Failure(LicensingStatus.Invalid, "License is not valid.", snapshot);
        }
        if (snapshot.IsExpired)
        {
            return LicensingResult.Failure(LicensingStatus.Expired, "License is expired.", snapshot);
        }

        // Checked only after validity and expiry, so an expired license reports Expired even when
        // its offline allowance is also exceeded.
        if (snapshot.IsOfflineAllowanceExceeded)
        {
            // The license itself is still good, but this deployment refuses to trust it beyond its
            // offline allowance — surfaced as a non-licensed status, while the snapshot still carries
            // the valid + expiry fields.
            return LicensingResult.Failure(
                LicensingStatus.Offline,
                $"This license allows {snapshot.MaxOfflineDays} day(s) offline and was last validated online {snapshot.DaysSinceLastOnlineCheck} day(s) ago; reconnect this device to keep it licensed.",
                snapshot);
        }

        if (snapshot.IsExpiryWarning)
        {
            return LicensingResult.Success(snapshot,
                $"License is valid but expires in {snapshot.DaysUntilExpiry} day(s).");
        }

        // Maintenance (update entitlement) lapsing is deliberately NOT a licensing failure;
        // it is surfaced as a message without disturbing Status or IsValid.
        if (snapshot.IsMaintenanceExpired)
        {
            return LicensingResult.Success(snapshot,
                snapshot.MaintenanceExpiresAt is { } maintenanceEnded
                    ? $"License is valid; the maintenance period ended {maintenanceEnded:g} — updates are no longer covered."
                    : "License is valid; the maintenance period has ended — updates are no longer covered.");
        }

        if (snapshot.IsMaintenanceWarning)
        {
            return LicensingResult.Success(snapshot,
                $"License is valid; maintenance ends in {snapshot.MaintenanceDaysRemaining} day(s).");
        }

        return LicensingResult.Success(snapshot);
    }

    /// <summary>
    /// Appends the platform-unreachable note to a successful result; any other result is returned unchanged.
    /// </summary>
    internal static LicensingResult WithOfflineNote(LicensingResult result, LicenseSnapshot snapshot, string reason)
    {
        // Failures keep their own message, so the note only appears on licensed outcomes, grace
        // and warnings included.
        if (result.Status != LicensingStatus.Success)
        {
            return result;
        }

        // The remaining days take precedence over the allowance. With MaxOfflineDays 30 and no
        // remaining count the note says 30; with 12 remaining it says 12. Without an allowance the
        // note gives no count.
        var note = snapshot.MaxOfflineDays is { } maxOfflineDays
            ? $"The LicenseSpring platform could not be reached ({reason}); " +
              $"the license was validated locally and stays active for another {snapshot.OfflineDaysRemaining ?? maxOfflineDays} day(s) offline."
            : $"The LicenseSpring platform could not be reached ({reason}); the license was validated locally and stays active offline.";
        // Appended after any existing message with a space, so a warning and the offline note read
        // together.
        return LicensingResult.Success(snapshot, string.IsNullOrWhiteSpace(result.Message) ? note : $"{result.Message} {note}");
    }

    /// <summary>
    /// Reads the SDK license through the safe accessors, evaluates the licensing model against the
    /// resolved product, and resolves entitlements and the offline allowance. It then assembles one
    /// snapshot that MapSnapshotToResult can judge without further SDK calls.
    /// </summary>
    private LicenseSnapshot MapToSnapshot(ILicense license, bool platformUnreachable)
    {
        var valid = SafeBool(() => license.IsValid());
        var expired = SafeBool(() => license.IsExpired());
        var trial = SafeBool(() => license.IsTrial());
        var validityUtc = SafeExpiry(() => license.ValidityPeriod());
        // A policy id of 0 is read as absent, so model evaluation treats it like no policy.
        var policyId = SafeNullableUInt(() => license.PolicyId());

        // Only these raw SDK facts feed the model evaluator; validity itself is taken straight
        // from the SDK below.
        var stateInput = new LicenseStateInput
        {
            IsExpired = expired,
            IsTrial = trial,
            ExpiresAt = validityUtc,
            SdkLicenseType = Safe(() => license.Type().ToString()),
            PolicyId = policyId,
            ValidityWithGracePeriod = SafeExpiry(() => license.ValidityWithGracePeriod()),
            SubscriptionGraceHours = SafeNullableInt(() => Convert.ToInt32(license.SubscriptionGracePeriod())),
            MaintenanceExpiresAt = SafeExpiry(() => license.MaintenancePeriod()),
            IsMaintenanceExpired = SafeNullableBool(() => license.IsMaintenancePeriodExpired())
        };

        var product = ResolveProduct();
        // Evaluated against the current UTC time, so warnings, days until expiry and grace status
        // change between calls on the same license.
        var evaluation = LicenseModelEvaluator.Evaluate(
            stateInput, product, _licensingOptions.ExpiryWarningDays, _licensingOptions.MaintenanceWarningDays, DateTimeOffset.UtcNow);

        var graceStarted = SafeBool(() => license.IsGracePeriodStarted());
        var airGapped = SafeNullableBool(() => license.IsAirGapped());
        var offlineActivated = SafeNullableBool(() => license.IsOfflineActivated());

        var customFields = SafeCustomFields(license); // parsed once: entitlements + offline allowance share it
        var features = SafeFeatures(license);

        var entitlements = EntitlementResolver.Resolve(features, customFields, _licensingOptions.Entitlements);

        // Only logs; it never changes the entitlements or features used below.
        ReconcileFeatureCodes(features, entitlements);

        var daysSinceLastCheck = SafeNullableInt(() => Convert.ToInt32(license.DaysPassedSinceLastCheck()));
        // Unreadable air-gap or offline-activation flags count as false here, while the snapshot
        // keeps them as null.
        var offlineAllowance = OfflineAllowanceResolver.Resolve(
            new OfflineStateInput
            {
                DaysSinceLastOnlineCheck = daysSinceLastCheck,
                IsOfflineOnlyActivation = (airGapped ?? false) || (offlineActivated ?? false),
                CustomFields = customFields,
                Features = features
            },
            LicenseModelEvaluator.ResolvePolicy(stateInput, product),
            _licensingOptions.MaxOfflineDays,
            _licensingOptions.Entitlements);

        // The heuristic fallback is logged at debug level on every mapping, unlike the once-only
        // feature and product warnings.
        if (evaluation.ModelSource == LicenseModelSource.ExpiryHeuristic)
        {
            _logger.LogDebug(
                "License model fell back to the expiry heuristic (SDK type '{SdkType}', policy id {PolicyId} matched no configured policy). Set Licensing:Products[].Policies[].PolicyId to resolve precisely.",
                stateInput.SdkLicenseType, policyId);
        }

        // IsValid and IsExpired are the SDK's raw answers; grace, warnings and maintenance come
        // from the evaluator and offline fields from the allowance resolver.
        var snapshot = new LicenseSnapshot
        {
            IsValid = valid,
            IsExpired = expired,
            IsTrial = trial,
            LicenseKey = Safe(() => license.Key()),
            ProductCode = _options.EffectiveProductCode,
            HardwareId = _hardwareId,
            ExpiresAt = validityUtc,
            DaysRemaining = SafeNullableInt(() => Convert.ToInt32(license.DaysRemaining())),
            // Expired features are not part of the enabled set (fail-closed).
            EnabledFeatures = features
                .Where(f => !f.IsExpired)
                .Select(f => f.Code)
                .ToArray(),
            Features = features,
            Entitlements = entitlements,
            CustomFields = customFields,
            RawStatus = Safe(() => license.Status()?.ToString()),
            IsOfflineActivated = offlineActivated,
            IsAirGapped = airGapped,
            EffectiveModel = evaluation.EffectiveModel,
            ModelSource = evaluation.ModelSource,
            SdkLicenseType = stateInput.SdkLicenseType,
            PolicyId = policyId,
            ResolvedPolicyKey = evaluation.ResolvedPolicyKey,
            DaysUntilExpiry = evaluation.DaysUntilExpiry,
            IsExpiryWarning = evaluation.IsExpiryWarning,
            IsInGracePeriod = evaluation.IsInGracePeriod,
            GraceEndsAt = evaluation.GraceEndsAt,
            GraceSource = evaluation.GraceSource,
            MaintenanceExpiresAt = evaluation.MaintenanceExpiresAt,
            MaintenanceDaysRemaining = evaluation.MaintenanceDaysRemaining,
            IsMaintenanceExpired = evaluation.IsMaintenanceExpired,
            IsMaintenanceWarning = evaluation.IsMaintenanceWarning,
            TransferCount = SafeNullableInt(() => Convert.ToInt32(license.TransferCount())),
            TransferLimit = SafeNullableInt(() => Convert.ToInt32(license.TransferLimit())),
            IsDeviceTransferAllowed = SafeNullableBool(() => license.IsDeviceTransferAllowed()),
            IsDeviceTransferLimited = SafeNullableBool(() => license.IsDeviceTransferLimited()),
            LastOnlineCheckAt = SafeUtc(() => license.LastCheckDateUTC()),
            DaysSinceLastOnlineCheck = daysSinceLastCheck,
            IsNetworkGraceStarted = graceStarted,
            // The grace end is only read while the SDK network grace period is running.
            NetworkGraceEndsAt = graceStarted ? SafeUtc(() => license.GracePeriodEndDateTimeUTC()) : null,

            MaxOfflineDays = offlineAllowance.MaxOfflineDays,
            OfflineAllowanceSource = offlineAllowance.Source,
            OfflineDaysRemaining = offlineAllowance.DaysRemaining,
            IsOfflineAllowanceExceeded = offlineAllowance.IsExceeded,
            // A live check against the platform already recorded a fresh revalidation; refreshing gates only need this when the server round-trip failed or the freshly observed staleness breaches the operator's allowance.
            RequiresOnlineRevalidation = platformUnreachable || offlineAllowance.IsExceeded
        };

        // The snapshot is built afresh on every call; nothing from it is cached on the provider.
        return snapshot;
    }

    /// <summary>
    /// Keys compare case-insensitively and the first occurrence wins, so "Seats" followed by
    /// "seats" keeps the first value. A null value becomes an empty string.
    /// </summary>
    private static IReadOnlyDictionary<string, string> SafeCustomFields(ILicense license)
    {
        var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        try
        {
            var fields = license.CustomFields();
            if (fields is null)
            {
                return values;
            }
            foreach (var field in fields)
            {
                var name = field?.Name;
                if (!string.IsNullOrEmpty(name) && !values.ContainsKey(name))
                {
                    values[name] = field!.Value ?? string.Empty;
                }
            }
        }
        catch
        {
            // Custom fields are optional metadata; their absence must never invalidate a license.
        }
        // Fields collected before an exception are still returned, because the dictionary is
        // returned after the catch.
        return values;
    }

    /// <summary>
    /// Skips null entries and entries without a code. Any exception, including one thrown while
    /// mapping a single feature, discards all of them and returns an empty list.
    /// </summary>
    private static IReadOnlyList<LicenseFeatureInfo> SafeFeatures(ILicense license)
    {
        try
        {
            var features = license.Features();
            if (features is null)
            {
                return Array.Empty<LicenseFeatureInfo>();
            }

            return features
                .Where(f => f is not null && !string.IsNullOrEmpty(f.Code))
                .Select(MapFeature)
                .ToArray();
        }
        catch
        {
            // Feature metadata is optional; its absence must never invalidate a license.
            return Array.Empty<LicenseFeatureInfo>();
        }
    }

    /// <summary>
    /// Only the expiry flag and expiry date are read through safe wrappers; the other properties
    /// are read directly and rely on the caller's catch.
    /// </summary>
    private static LicenseFeatureInfo MapFeature(LicenseFeature feature) => new()
    {
        Code = feature.Code,
        Name = feature.Name,
        Type = MapFeatureType(feature.FeatureType),
        IsExpired = SafeBool(feature.IsExpired),
        ExpiresAt = SafeExpiry(() => feature.ExpiryDate),
        MaxConsumption = feature.MaxConsumption
    };

    /// <summary>
    /// A null or unrecognized SDK type maps to Unknown rather than throwing.
    /// </summary>
    private static LicenseFeatureType MapFeatureType(LicenseFeature.Type? type) => type switch
    {
        LicenseFeature.Type.Activation => LicenseFeatureType.Activation,
        LicenseFeature.Type.Consumption => LicenseFeatureType.Consumption,
        _ => LicenseFeatureType.Unknown
    };

    /// <summary>
    /// Codes on the license outside this build's known feature codes — and known codes that are
    /// missing entirely — grant nothing, by design: the model is fail-closed, so a typo in the
    /// portal silently withholds a licensed feature. Surface both directions loudly, once per
    /// distinct observation.
    /// </summary>
    private void ReconcileFeatureCodes(IReadOnlyCollection<LicenseFeatureInfo> features, LicenseEntitlements entitlements)
    {
        var known = _licensingOptions.Entitlements.KnownFeatureCodes;
        // Known codes are compared case-insensitively with the license's codes, matching how the
        // license's own codes are reported.
        var missing = known.Where(code => !features.Any(f => string.Equals(f.Code, code, StringComparison.OrdinalIgnoreCase)))
            .ToArray();
        // The signature joins the feature list, unknown codes and missing codes. For example,
        // feature A with expiry false and limit 5, no unknown codes and missing B give
        // "A:False:5||B".
        var signature = string.Join("|",
            string.Join(",", features.Select(f => $"{f.Code}:{f.IsExpired}:{f.MaxConsumption}")),
            string.Join(",", entitlements.UnknownFeatures),
            string.Join(",", missing));

        if (signature == _lastFeatureSignature) return; // same observation — stay quiet
        _lastFeatureSignature = signature;

        _logger.LogInformation(
            "License features: [{Features}]. Unknown to this build: [{Unknown}]. Known codes absent from the license: [{Missing}].",
            features.Count == 0
                ? "none"
                : string.Join(", ", features.Select(f =>
                    $"{f.Code} ({f.Type}{(f.IsExpired ? ", expired" : string.Empty)}{(f.MaxConsumption is { } max && max > 0 ? $", max {max}" : string.Empty)})")),
            entitlements.UnknownFeatures.Count == 0 ? "none" : string.Join(", ", entitlements.UnknownFeatures),
            missing.Length == 0 ? "none" : string.Join(", ", missing));

        // The extra warning appears only for unknown codes on the license; known codes absent from
        // it are reported only in the information line above.
        if (entitlements.UnknownFeatures.Count > 0)
        {
            _logger.LogWarning(
                "Feature code(s) [{Unknown}] on this license are not recognised by this build and grant nothing; check for a typo in the LicenseSpring portal.",
                string.Join(", ", entitlements.UnknownFeatures));
        }
    }

    /// <summary>
    /// Exception-safe value accessors: any SDK failure reads as false or an absent value.
    /// </summary>
    private static bool SafeBool(Func<bool> f)
    {
        try { return f(); } catch { return false; }
    }

    private static T? Safe<T>(Func<T> f) where T : class
    {
        try { return f(); } catch { return null; }
    }

    private static int? SafeNullableInt(Func<int> f)
    {
        try { return f(); } catch { return null; }
    }

    private static uint? SafeNullableUInt(Func<uint> f)
    {
        // A zero value is read as absent as well as a failed read, which is how policy id 0
        // becomes null.
        try { var value = f(); return value == 0 ? null : value; } catch { return null; }
    }

    private static bool? SafeNullableBool(Func<bool> f)
    {
        try { return f(); } catch { return null; }
    }

    private static T? SafeNullableEnum<T>(Func<T> f) where T : struct
    {
        try { return f(); } catch { return null; }
    }

    /// <summary>UTC SDK timestamp (LastCheckDateUTC / GracePeriodEndDateTimeUTC): an unset or sentinel (year 9999) value is treated as absent.</summary>
    private static DateTimeOffset? SafeUtc(Func<DateTime> f)
    {
        try
        {
            var value = f();
            // Both the DateTime default and a year of 9999 or later are treated as absent. Tagging
            // the value as UTC gives an offset of zero.
            return value == default || value.Year >= 9999
                ? null
                : new DateTimeOffset(DateTime.SpecifyKind(value, DateTimeKind.Utc));
        }
        catch { return null; }
    }

    /// <summary>Local SDK timestamp (validity / maintenance): the SDK documents these in local time, so the offset is applied as such — re-tagging them as UTC would shift every expiry by the host's UTC offset.</summary>
    private static DateTimeOffset? SafeExpiry(Func<DateTime> f)
    {
        try
        {
            var value = f();
            // Tagging the value as local applies the host's offset for that moment, so 10:00 on a
            // UTC+2 host becomes 10:00+02:00, which is 08:00 UTC.
            return value == default || value.Year >= 9999
                ? null
                : new DateTimeOffset(DateTime.SpecifyKind(value, DateTimeKind.Local));
        }
        catch { return null; }
    }
}
