/*
 * Holds SQL Server login settings and turns them into a connection string through
 * SqlConnectionStringBuilder, always with a 15-second connect timeout.
 */
using Microsoft.Data.SqlClient;

namespace ValbeLia.Configuration;

public sealed class SqlServerCredentials
{
    private const int ConnectTimeoutSeconds = 15;

    public string Server { get; set; } = "";
    public string Database { get; set; } = "QuameniaAdmin";
    public string? Username { get; set; }
    public string? Password { get; set; }
    public bool TrustServerCertificate { get; set; } = true;
    public bool Encrypt { get; set; } = true;

    public string BuildConnectionString()
    {
        // Encrypt true maps to Mandatory and false to Optional; a null Username or Password is
        // written as an empty string.
        var builder = new SqlConnectionStringBuilder
        {
            DataSource = Server,
            InitialCatalog = Database,
            TrustServerCertificate = TrustServerCertificate,
            Encrypt = Encrypt ? SqlConnectionEncryptOption.Mandatory : SqlConnectionEncryptOption.Optional,
            ConnectTimeout = ConnectTimeoutSeconds,
            UserID = Username ?? "",
            Password = Password ?? ""
        };

        return builder.ConnectionString;
    }
}
