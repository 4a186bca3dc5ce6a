// LicenseSpring stand-in: the SDK's licence manager, with the members the server calls. The real
// SDK talks to the LicenseSpring licence server, which cannot be had here; this stand-in's licence
// server always refuses: activation (online, offline, air-gap, relink), the online check and every
// account or product query fail with the SDK's kind of error, and no licence is ever held, so
// CurrentLicense() is null and the server's own unlicensed/demo path applies. The one local step,
// writing an offline activation request file, is done. No key is made; nothing passes a check.
using System.Text.Json;

namespace LicenseSpring;

public interface ILicenseManager
{
    ILicense? CurrentLicense();
    ILicense ActivateLicense(LicenseID licenseID);
    ILicense ActivateLicense(LicenseID licenseID, DeviceVariable[] deviceVariables);
    ILicense ActivateLicense(string data, string? accountCode = null, bool useToken = false, string? redirectUri = null);
    ILicense ActivateLicenseOffline(string? activationResponseFile = null);
    ILicense ActivateAirGapLicense(string confirmationCode, string policyPath, string licenseKey, uint policyId);
    ILicense RelinkLicense(DeviceIDAlgorithm deviceIdAlgorithm, string? userPassword = null);
    string GetOfflineActivationFile(LicenseID licenseID, string? activationRequestFile = null);
    string GetOfflineActivationFile(LicenseID licenseID, DeviceVariable[] deviceVariables, string? activationRequestFile = null);
    string GetAirGapActivationCode(string initializationCode, string licenseKey);
    bool ChangePassword(LicenseID licenseID, string newPassword);
    List<string> GetAllSSOUrls(string? accountCode = null, bool useToken = false);
    string GetSSOUrl(string? accountCode = null, bool useToken = false);
    string[] GetAllVersions(LicenseID licenseID);
    ILicenseUser[] GetCustomerLicenseUsers(Customer customer);
    InstallationFile GetInstallationFile(LicenseID licenseID, IInstallationFileOptions? options = null);
    ProductDetails GetProductDetails(bool includeCustomFields, bool includeLatestVersion, string env);
    ProductDetails GetProductDetails(bool includeCustomFields = false, bool includeLatestVersion = false);
    LicenseID GetTrialLicense(Customer? user = null, string? licensePolicy = null);
    LicenseID GetTrialLicense(string email);
    UserLicensesData[] GetUserLicenses(string username, string password);
    UserLicensesData[] GetUserLicensesSSO(string data, bool useToken = false, string? redirectUri = null);
    bool IsOnline(bool throwExceptions = false);
}

public sealed class LicenseManager : ILicenseManager
{
    private const string Refusal = "The license server refused the request: no LicenseSpring license server is reachable from this build.";

    private static readonly LicenseManager Instance = new();
    private Configuration? _configuration;

    private LicenseManager()
    {
    }

    public static LicenseManager GetInstance() => Instance;

    public void Initialize(Configuration configuration, object? storage = null)
    {
        _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
    }

    private Configuration Configured()
        => _configuration ?? throw new LicenseManagerNotInitializedException("The license manager is not initialized.");

    private T Refuse<T>()
    {
        Configured();
        throw new LicenseServerException(Refusal);
    }

    public ILicense? CurrentLicense()
    {
        Configured();
        return null;
    }

    public ILicense ActivateLicense(LicenseID licenseID) => Refuse<ILicense>();

    public ILicense ActivateLicense(LicenseID licenseID, DeviceVariable[] deviceVariables) => Refuse<ILicense>();

    public ILicense ActivateLicense(string data, string? accountCode = null, bool useToken = false, string? redirectUri = null)
        => Refuse<ILicense>();

    public ILicense ActivateLicenseOffline(string? activationResponseFile = null)
    {
        Configured();
        throw new LicenseSpringException(
            "The offline activation response was not issued by the license server and cannot be activated.");
    }

    public ILicense ActivateAirGapLicense(string confirmationCode, string policyPath, string licenseKey, uint policyId)
    {
        Configured();
        throw new AirGapActivationException("The air-gap confirmation code was not issued by the license server.");
    }

    public ILicense RelinkLicense(DeviceIDAlgorithm deviceIdAlgorithm, string? userPassword = null) => Refuse<ILicense>();

    public string GetOfflineActivationFile(LicenseID licenseID, string? activationRequestFile = null)
        => GetOfflineActivationFile(licenseID, Array.Empty<DeviceVariable>(), activationRequestFile);

    public string GetOfflineActivationFile(LicenseID licenseID, DeviceVariable[] deviceVariables, string? activationRequestFile = null)
    {
        var configuration = Configured();
        var path = string.IsNullOrWhiteSpace(activationRequestFile)
            ? Path.Combine(Path.GetTempPath(), "ls_activation.req")
            : activationRequestFile;
        var request = new
        {
            product = configuration.ProductCode,
            license_key = licenseID.Key,
            username = licenseID.User,
            hardware_id = configuration.HardwareID,
            app_name = configuration.AppName,
            app_version = configuration.AppVersion,
            variables = deviceVariables.ToDictionary(v => v.Name, v => v.Value),
            request_date = DateTime.UtcNow
        };
        File.WriteAllText(path, JsonSerializer.Serialize(request));
        return path;
    }

    public string GetAirGapActivationCode(string initializationCode, string licenseKey)
    {
        Configured();
        throw new AirGapActivationException("The air-gap activation code cannot be issued: the license server refused the license key.");
    }

    public bool ChangePassword(LicenseID licenseID, string newPassword) => Refuse<bool>();

    public List<string> GetAllSSOUrls(string? accountCode = null, bool useToken = false) => Refuse<List<string>>();

    public string GetSSOUrl(string? accountCode = null, bool useToken = false) => Refuse<string>();

    public string[] GetAllVersions(LicenseID licenseID) => Refuse<string[]>();

    public ILicenseUser[] GetCustomerLicenseUsers(Customer customer) => Refuse<ILicenseUser[]>();

    public InstallationFile GetInstallationFile(LicenseID licenseID, IInstallationFileOptions? options = null)
        => Refuse<InstallationFile>();

    public ProductDetails GetProductDetails(bool includeCustomFields, bool includeLatestVersion, string env)
        => Refuse<ProductDetails>();

    public ProductDetails GetProductDetails(bool includeCustomFields = false, bool includeLatestVersion = false)
        => Refuse<ProductDetails>();

    public LicenseID GetTrialLicense(Customer? user = null, string? licensePolicy = null) => Refuse<LicenseID>();

    public LicenseID GetTrialLicense(string email) => Refuse<LicenseID>();

    public UserLicensesData[] GetUserLicenses(string username, string password) => Refuse<UserLicensesData[]>();

    public UserLicensesData[] GetUserLicensesSSO(string data, bool useToken = false, string? redirectUri = null)
        => Refuse<UserLicensesData[]>();

    /// <summary>
    /// This answers false without contacting any server. The SDK's IsOnline reports whether the
    /// LicenseSpring server can be reached.
    /// </summary>
    public bool IsOnline(bool throwExceptions = false)
    {
        Configured();
        if (throwExceptions)
        {
            throw new LicenseServerException(Refusal);
        }
        return false;
    }
}
