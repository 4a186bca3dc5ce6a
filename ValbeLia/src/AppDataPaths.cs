namespace ValbeLia;

/// <summary>
/// The server's data folder (appsettings.json, database, keys, markers). The desktop program and
/// its installer resolve the same folder (PeldaRen's ServerSettings): ATHER_ADMIN_DATA_DIR when
/// set, else the per-OS default.
/// </summary>
public static class AppDataPaths
{
    public const string DataDirectoryOverrideVariable = "ATHER_ADMIN_DATA_DIR";

    public static string BasePath
    {
        get
        {
            var overridePath = Environment.GetEnvironmentVariable(DataDirectoryOverrideVariable);
            if (!string.IsNullOrWhiteSpace(overridePath))
                return Path.GetFullPath(overridePath);

            if (OperatingSystem.IsWindows())
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ather-admin");

            if (OperatingSystem.IsMacOS())
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                    "Library", "Application Support", "ather-admin");

            return "/opt/ather-admin";
        }
    }
}
