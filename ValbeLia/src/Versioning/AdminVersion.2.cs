using System.Reflection;

namespace ValbeLia.Versioning;

/// <summary>
/// Admin's own version, read from the assembly.
/// </summary>
public static class AdminVersion
{
    public static Version Current { get; } =
        typeof(AdminVersion).Assembly.GetName().Version ?? new Version(0, 0, 0, 0);
}
