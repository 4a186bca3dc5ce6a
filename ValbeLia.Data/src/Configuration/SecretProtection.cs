using System.Data.Common;
using System.Security.Cryptography;
using System.Text.Json.Serialization;
using Microsoft.Data.SqlClient;

namespace ValbeLia.Configuration;

/// <summary>The structured SQL Server login.</summary>
public sealed class SqlServerCredentials
{
    /// <summary>
    /// Fixed at 15 seconds; it cannot be changed from JSON.
    /// </summary>
    private const int ConnectTimeoutSeconds = 15;

    public string Server { get; set; } = "";

    public string Database { get; set; } = "QuameniaAdmin";

    // Non-domain-joined Linux containers normally reach a self-signed SQL Server
    // certificate; either bool can be set explicitly in JSON.
    public bool TrustServerCertificate { get; set; } = true;
    public bool Encrypt { get; set; } = true;

    public string? Username { get; set; }
    public string? Password { get; set; }

    /// <summary>
    /// Builds the runtime string through SqlConnectionStringBuilder instead of
    /// an interpolated template, so separators in any value cannot override fields.
    /// </summary>
    public string BuildConnectionString()
    {
        // A null username or password becomes empty.
        var builder = new SqlConnectionStringBuilder
        {
            DataSource = Server,
            InitialCatalog = Database,
            TrustServerCertificate = TrustServerCertificate,
            Encrypt = Encrypt ? SqlConnectionEncryptOption.Mandatory : SqlConnectionEncryptOption.Optional,
            ConnectTimeout = ConnectTimeoutSeconds,
            UserID = Username ?? "",
            Password = Password ?? "",
        };
        return builder.ConnectionString;
    }
}

/// <summary>A stored provider together with its connection string.</summary>
public sealed class StoredDatabaseConnection
{
    /// <summary>
    /// Stored together with the string because the same string text means nothing without its
    /// provider.
    /// </summary>
    public DatabaseProvider Provider { get; set; }
    public string ConnectionString { get; set; } = "";
}
