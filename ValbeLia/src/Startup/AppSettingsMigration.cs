/*
 * Records one settings migration, which counts as changed when any change is listed or the version
 * number moved.
 */
namespace ValbeLia.Startup;

public sealed record AppSettingsMigration(int FromVersion, int ToVersion, IReadOnlyList<string> Changes,
    string? PreviousProductCode)
{
    public bool Changed => Changes.Count > 0 || FromVersion != ToVersion;
}
