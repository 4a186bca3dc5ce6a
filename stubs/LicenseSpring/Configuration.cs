// LicenseSpring stand-in: the SDK's configuration objects, as the server builds them. They only
// carry the values; the stand-in detects no virtual machine and derives the hardware id from the
// machine name unless one is given. See LicenseManager.cs.
namespace LicenseSpring;

public enum DeviceIDAlgorithm
{
    Default,
    HardwareIdGeneratorWindowsCryptographyId,
    HardwareIdGeneratorLinuxMachineId
}

public sealed class ExtendedOptions
{
    public bool EnableVMDetection { get; set; }
    public bool CollectNetworkInfo { get; set; }
    public bool ProtectOfflineActivation { get; set; }
    public uint GracePeriod { get; set; } = 48;
    public DeviceIDAlgorithm DeviceIdAlgorithm { get; set; } = DeviceIDAlgorithm.Default;
    public string? HardwareID { get; set; }
}

public sealed class Configuration
{
    internal Configuration(string apiKey, string sharedKey, string productCode, string appName, string appVersion, ExtendedOptions options)
    {
        ApiKey = apiKey;
        SharedKey = sharedKey;
        ProductCode = productCode;
        AppName = appName;
        AppVersion = appVersion;
        Options = options;
    }

    public string ApiKey { get; }
    public string SharedKey { get; }
    public string ProductCode { get; }
    public string AppName { get; }
    public string AppVersion { get; }
    public ExtendedOptions Options { get; }
    public string? AirGapPublicKey { get; set; }

    public string HardwareID => string.IsNullOrWhiteSpace(Options.HardwareID)
        ? Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(
            System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Options.DeviceIdAlgorithm)))
        : Options.HardwareID;

    public bool IsVMDetectionEnabled => Options.EnableVMDetection;
    public bool IsVM => false;
    public string? DetectedVMName => null;
}

public sealed class ConfigurationFactory
{
    public ExtendedOptions CreateExtendedOptionsDefault() => new();

    public Configuration CreateConfiguration(string apiKey, string sharedKey, string productCode, string appName, string appVersion, ExtendedOptions options)
        => new(apiKey, sharedKey, productCode, appName, appVersion, options);
}
