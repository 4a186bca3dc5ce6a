// LicenseSpring stand-in: the account and product types the server's SDK wrapper passes through.
// They carry only what identifies them. See LicenseManager.cs.
namespace LicenseSpring;

public sealed class LicenseID
{
    private LicenseID(string? key, string? user)
    {
        Key = key;
        User = user;
    }

    public string? Key { get; }
    public string? User { get; }

    public static LicenseID FromKey(string key) => new(key, null);
    /// <summary>
    /// This takes no password, unlike the SDK's FromUser(user, password).
    /// </summary>
    public static LicenseID FromUser(string user) => new(null, user);
}

public sealed class DeviceVariable
{
    public string Name { get; init; } = string.Empty;
    public string Value { get; init; } = string.Empty;
}

public sealed class Customer
{
    public string? Email { get; init; }
}

public interface ILicenseUser
{
    string Email { get; }
}

public interface IInstallationFileOptions
{
}

public sealed class InstallationFile
{
    public string? Version { get; init; }
    public string? Url { get; init; }
}

public sealed class ProductDetails
{
    public string? ProductCode { get; init; }
    public string? ProductName { get; init; }
}

public sealed class UserLicensesData
{
    public LicenseID? LicenseId { get; init; }
}
