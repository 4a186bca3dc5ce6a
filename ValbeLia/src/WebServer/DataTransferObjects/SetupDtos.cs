namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// EffectiveProvider can differ from Provider when IsFallbackActive is set, with FallbackReason
/// giving why.
/// </summary>
public class DatabaseConfigurationDto
{
    public string Provider { get; set; } = "";
    /// <summary>
    /// Returned to the panel for editing; HasStoredConnection says whether one is saved even if
    /// this is empty.
    /// </summary>
    public string? ConnectionString { get; set; }
    public bool HasStoredConnection { get; set; }
    public string EffectiveProvider { get; set; } = "";
    public bool IsFallbackActive { get; set; }
    public string? FallbackReason { get; set; }
    public bool MigrationFailed { get; set; }
    public string? MigrationError { get; set; }
    public bool EncryptionSupported { get; set; }

    /// <summary>
    /// False right after a fresh install, when no database has been
    /// configured at all, until <see cref="UpdateDatabaseConfigurationDto"/> is posted.
    /// </summary>
    public bool SetupComplete { get; set; }
}

public class UpdateDatabaseConfigurationDto
{
    /// <summary>
    /// sqlite, mysql or mssql. MySQL and MariaDB share one provider.
    /// </summary>
    public string Provider { get; set; } = "";

    /// <summary>Null leaves the stored connection string untouched.</summary>
    public string? ConnectionString { get; set; }
}

/// <summary>
/// ServerVersion is filled only when Success is true.
/// </summary>
public class TestConnectionResultDto
{
    public bool Success { get; set; }
    public string? Message { get; set; }
    public string? ServerVersion { get; set; }
}
