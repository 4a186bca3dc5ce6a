namespace ValbeLia.Versioning;

public static class AdminVersion
{
    public static Version Current { get; } =
        typeof(AdminVersion).Assembly.GetName().Version ?? new Version(0, 0, 0, 0);
}
