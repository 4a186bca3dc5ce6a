namespace ValbeLia.Services.Licensing;

/// <summary>
/// The <c>LicenseSpring</c> section of appsettings: the SDK client's credentials and device
/// settings. A release build carries the credentials in its assembly metadata
/// (<see cref="EmbeddedLicenseSpringCredentials"/>), and they fill what configuration leaves blank.
/// </summary>
public sealed class LicenseSpringOptions
{
    /// <summary>The keys a release build bakes in; its settings file must not carry them.</summary>
    public static readonly IReadOnlyList<string> BuildLockedKeys = ["ApiKey", "SharedKey", "ProductCode", "AirGapPublicKey"];

    public string? ApiKey { get; set; }
    public string? SharedKey { get; set; }
    public string? ProductCode { get; set; }

    /// <summary>The configured product code, else the product of the account this build is for.</summary>
    public string EffectiveProductCode =>
        string.IsNullOrWhiteSpace(ProductCode) ? LicenseSpringAccount.Product.ProductCode : ProductCode.Trim();

    public string AppName { get; set; } = "BradaVik";
    public string AppVersion { get; set; } = "1.0";
    public string? LicenseKey { get; set; }
    public string? ManagementApiKey { get; set; }
    public string? AirGapApiKey { get; set; }
    public string? AirGapPublicKey { get; set; }
    public string? AirGapPolicyPath { get; set; }
    public string? AirGapSupportEmail { get; set; }
    public int? AirGapConfirmationCodeLength { get; set; }
    public bool ProtectOfflineActivation { get; set; }
    public bool EnableVmDetection { get; set; } = true;
    public string? DeviceIdAlgorithm { get; set; }
    public bool CollectNetworkInfo { get; set; }
    public int? NetworkGracePeriodHours { get; set; }
    public string? HardwareIdOverride { get; set; }

    /// <summary>Where the API and shared keys came from; set when the options are configured.</summary>
    public LicenseSpringCredentialSource CredentialSource { get; set; }

    public bool IsClientConfigured => !string.IsNullOrWhiteSpace(ApiKey) && !string.IsNullOrWhiteSpace(SharedKey);
}
