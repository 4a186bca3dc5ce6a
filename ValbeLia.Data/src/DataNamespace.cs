namespace ValbeLia.Data;

/// <summary>
/// Gives this assembly the ValbeLia.Data namespace that the migrations and the server import;
/// AppDbContext itself stands in ValbeLia.
/// </summary>
internal static class DataNamespace
{
}
