namespace ValbeLia.Configuration;

/// <summary>
/// The database provider that was configured and the one the server actually runs on (a server
/// provider that cannot be reached falls back to the local SQLite database), and how the
/// migration at start went. One instance, registered by AddApplicationDatabase.
/// </summary>
public sealed class DatabaseRuntimeState
{
    public DatabaseProvider ConfiguredProvider { get; init; }

    public DatabaseProvider EffectiveProvider { get; set; }

    /// <summary>The setup-complete marker in the data folder.</summary>
    public string SetupMarkerPath { get; init; } = string.Empty;

    /// <summary>The stored connection string of the configured provider could be decrypted.</summary>
    public bool CredentialsDecrypted { get; set; }

    public string? FallbackReason { get; set; }

    public bool IsFallbackActive => EffectiveProvider != ConfiguredProvider;

    public bool MigrationFailed { get; set; }

    public string? MigrationError { get; set; }
}
