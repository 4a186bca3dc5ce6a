using ValbeLia.Configuration;

namespace ValbeLia.WebServer.Services;

/// <summary>
/// Tests a database connection string supplied through the configuration pages, before
/// anything is saved, and masks or restores its password for display in the form.
/// </summary>
public static partial class DatabaseConnectionTester
{
    /// <summary>How long to wait for the server, in seconds - short, since the page is waiting.</summary>
    private const int TimeoutSeconds = 10;
    /// <summary>MySQL's "Unknown database" error number.</summary>
    private const int MySqlUnknownDatabase = 1049;
    /// <summary>SQL Server's "Cannot open database requested by the login" error number.</summary>
    private const int SqlServerCannotOpenDatabase = 4060;

    /// <summary>The text that stands in for a saved password when the form is shown again.</summary>
    private const string Redacted = "********";

    /// <summary>
    /// Parses the connection string and requires the two things that must be right even before
    /// any server is reached: which server, and which database.
    /// </summary>
    public static bool TryNormalize(DatabaseProvider provider,
        string connectionString,
        out string normalized, out string error)
    {
        normalized = "";
        error = null;
        try
        {
            System.Data.Common.DbConnectionStringBuilder builder = provider == DatabaseProvider.SqlServer
                ? new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(connectionString)
                : provider == DatabaseProvider.MySql
                    ? new MySqlConnector.MySqlConnectionStringBuilder(connectionString)
                    : throw new ArgumentException(
                        "Only SQL Server and MySQL/MariaDB take a connection string.");

            string server = provider == DatabaseProvider.SqlServer
                ? ((Microsoft.Data.SqlClient.SqlConnectionStringBuilder)builder).DataSource
                : ((MySqlConnector.MySqlConnectionStringBuilder)builder).Server;
            string database = provider == DatabaseProvider.SqlServer
                ? ((Microsoft.Data.SqlClient.SqlConnectionStringBuilder)builder).InitialCatalog
                : ((MySqlConnector.MySqlConnectionStringBuilder)builder).Database;
            // Either missing value means the string can't work whatever the server says, so it is
            // rejected before any connection is tried.
            if (string.IsNullOrWhiteSpace(server))
            {
                error = "The connection string must name the server.";
                return false;
            }
            if (string.IsNullOrWhiteSpace(database))
            {
                error = "The connection string must name the database.";
                return false;
            }
            // The builder's own rendering is returned, so the saved string is in the form the
            // driver itself produces rather than as typed.
            normalized = builder.ConnectionString;
            return true;
        }
        catch (Exception ex) when (ex is ArgumentException or FormatException or KeyNotFoundException)
        {
            error = "The connection string isn't valid: " + ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Returns the connection string with its password masked. The server and database names
    /// stay visible.
    /// </summary>
    public static string Redact(DatabaseProvider provider, string connectionString)
    {
        try
        {
            if (provider == DatabaseProvider.SqlServer)
            {
                var builder = new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
                // An empty or absent password is left as is, so no mask appears where there was
                // nothing to hide and restoring has nothing to swap.
                if (!string.IsNullOrEmpty(builder.Password))
                {
                    builder.Password = Redacted;
                }
                return builder.ConnectionString;
            }
            if (provider == DatabaseProvider.MySql)
            {
                var builder = new MySqlConnector.MySqlConnectionStringBuilder(connectionString);
                if (!string.IsNullOrEmpty(builder.Password))
                {
                    builder.Password = Redacted;
                }
                return builder.ConnectionString;
            }
        }
        catch (Exception)
        {
            // Fall through: an unparseable string is shown empty rather than echoed.
        }
        // Also reached for any provider other than the two handled above, which show an empty
        // string.
        return "";
    }

    /// <summary>
    /// Puts the stored password back where the form's mask is, so a save that isn't changing
    /// the connection doesn't lose it. Returns false — and says why — when the string can't be
    /// parsed or still holds the mask afterwards.
    /// </summary>
    public static bool TryRestorePassword(DatabaseProvider provider,
        string masked, string stored,
        out string restored, out string error)
    {
        restored = "";
        error = null;
        try
        {
            if (provider == DatabaseProvider.SqlServer)
            {
                var maskedBuilder = new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(masked);
                // Only an exact match on the mask is swapped back. A password the user typed over
                // it is kept as entered, which is how a save changes the password.
                if (maskedBuilder.Password == Redacted)
                {
                    // The stored string is parsed only when the mask is present. If it can't be
                    // parsed, that is reported as an invalid connection string.
                    maskedBuilder.Password = new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(stored).Password;
                }
                restored = maskedBuilder.ConnectionString;
            }
            else if (provider == DatabaseProvider.MySql)
            {
                var maskedBuilder = new MySqlConnector.MySqlConnectionStringBuilder(masked);
                if (maskedBuilder.Password == Redacted)
                {
                    maskedBuilder.Password = new MySqlConnector.MySqlConnectionStringBuilder(stored).Password;
                }
                restored = maskedBuilder.ConnectionString;
            }
            else
            {
                error = "Only SQL Server and MySQL/MariaDB take a connection string.";
                return false;
            }
        }
        catch (Exception ex) when (ex is ArgumentException or FormatException or KeyNotFoundException)
        {
            error = "The connection string isn't valid: " + ex.Message;
            return false;
        }
        // Checked after restoring because the mask can survive the swap when the stored string has
        // none to give back. Any occurrence of the mask anywhere in the string counts, not just in
        // the password.
        if (ContainsRedactedPassword(restored))
        {
            error = "Enter the full connection string, including the password.";
            return false;
        }
        return true;
    }

    /// <summary>True when the string still holds the mask, i.e. the password was never restored.</summary>
    public static bool ContainsRedactedPassword(string connectionString)
    {
        return connectionString.Contains(Redacted, StringComparison.Ordinal);
    }

    public static Task<DatabaseConnectionTestResult> TestAsync(DatabaseProvider provider, string connectionString)
    {
        // Anything other than MySQL is tested as SQL Server, so TryNormalize should have ruled out
        // other providers first.
        return provider == DatabaseProvider.MySql
            ? TestMySqlAsync(connectionString)
            : TestSqlServerAsync(connectionString);
    }

    private static async Task<DatabaseConnectionTestResult> TestSqlServerAsync(string connectionString)
    {
        try
        {
            // The short timeout applies only to this test. The string the caller saves keeps
            // whatever timeout it named.
            var builder = new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(connectionString)
            {
                ConnectTimeout = TimeoutSeconds
            };
            await using var connection = new Microsoft.Data.SqlClient.SqlConnection(builder.ConnectionString);
            await connection.OpenAsync();
            await using var command = connection.CreateCommand();
            command.CommandText = "SELECT @@VERSION";
            string version = (await command.ExecuteScalarAsync())?.ToString();
            return new DatabaseConnectionTestResult(true, "Connection succeeded.", version, null);
        }
        catch (Microsoft.Data.SqlClient.SqlException ex) when (ex.Number == SqlServerCannotOpenDatabase)
        {
            // The database can't be opened: connect to master instead to find out whether it
            // exists and whether this login may create it.
            return await TestSqlServerWithoutDatabaseAsync(connectionString, ex);
        }
        catch (Exception ex)
        {
            // A SqlException gets a hint appended. Other failures, such as a timeout while
            // connecting, show their message alone.
            return new DatabaseConnectionTestResult(false, ex.Message + SqlServerHint(ex), null, null);
        }
    }

    private static async Task<DatabaseConnectionTestResult> TestSqlServerWithoutDatabaseAsync(
        string connectionString, Microsoft.Data.SqlClient.SqlException original)
    {
        var builder = new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(connectionString)
        {
            ConnectTimeout = TimeoutSeconds
        };
        string database = builder.InitialCatalog;
        // The login's own database may be the one it can't open, so master is used, which logins
        // can normally reach, to run the checks.
        builder.InitialCatalog = "master";
        try
        {
            await using var connection = new Microsoft.Data.SqlClient.SqlConnection(builder.ConnectionString);
            await connection.OpenAsync();
            await using var command = connection.CreateCommand();
            command.CommandText =
                "SELECT DB_ID(@name), HAS_PERMS_BY_NAME(NULL, NULL, 'CREATE ANY DATABASE'), @@VERSION";
            // Passed as a parameter so a name typed on the page is never spliced into the SQL
            // text.
            command.Parameters.AddWithValue("@name", database);
            await using var reader = await command.ExecuteReaderAsync();
            // A SELECT without FROM always yields one row, so the first row holds all three
            // values.
            await reader.ReadAsync();
            // DB_ID returns NULL for a database name the server doesn't know, so non-null means
            // the database exists.
            bool exists = !reader.IsDBNull(0);
            // HAS_PERMS_BY_NAME gives 1 or 0, or NULL when it can't evaluate; anything but 1
            // counts as not allowed.
            bool canCreate = !reader.IsDBNull(1) && reader.GetInt32(1) == 1;
            string version = reader.IsDBNull(2) ? null : reader.GetString(2);
            // The database exists, so error 4060 was about this login's rights, not a missing
            // database. Offering to create it would mislead.
            if (exists)
            {
                // The database is there after all, so the original failure is reported.
                return new DatabaseConnectionTestResult(false,
                    ((Exception)original).Message + SqlServerHint(original), null, null);
            }
            return canCreate
                ? new DatabaseConnectionTestResult(true,
                    "Connected. The database '" + database + "' doesn't exist yet; Ather Admin creates it when it starts.",
                    version, null)
                : new DatabaseConnectionTestResult(false,
                    "The database '" + database + "' doesn't exist, and this login isn't allowed to create it. "
                    + "Create the database on the server first, or give the login the dbcreator role.",
                    null, null);
        }
        catch (Exception ex)
        {
            return new DatabaseConnectionTestResult(false, ex.Message + SqlServerHint(ex), null, null);
        }
    }

    /// <summary>
    /// Extra guidance for the most common SQL Server refusals.
    /// </summary>
    private static string SqlServerHint(Exception ex)
    {
        var sql = ex as Microsoft.Data.SqlClient.SqlException;
        if (sql == null)
        {
            return "";
        }
        // Tested before the error number, so a certificate refusal gets this advice whatever its
        // number is.
        if (sql.Message.Contains("certificate", StringComparison.OrdinalIgnoreCase))
        {
            return " - the server's certificate isn't trusted by this machine. If it is self-signed, "
                + "tick 'Trust the server certificate' (TrustServerCertificate=True), or install the "
                + "server's certificate authority on the Ather Admin machine.";
        }
        switch (sql.Number)
        {
            case SqlServerCannotOpenDatabase:
                return " - this login can't open the database. Grant it db_owner on the database "
                    + "so Ather Admin can create its tables.";
            // SQL Server's "Login failed" error number.
            case 18456: // login failed
                return " - check the user ID and password. If they are correct, this server may not "
                    + "accept SQL Server logins: a default installation allows Windows authentication "
                    + "only, and needs 'SQL Server and Windows Authentication mode' enabled followed "
                    + "by a SQL Server restart.";
            default:
                return "";
        }
    }

    private static string MySqlHint(Exception ex)
    {
        var mysql = ex as MySqlConnector.MySqlException;
        if (mysql == null)
        {
            return "";
        }
        switch (mysql.Number)
        {
            // MySQL's "Access denied for user to database" error number.
            case 1044: // access to the database denied
                return " - this user can't use that database. Grant it all privileges on the "
                    + "database so Ather Admin can create its tables.";
            // MySQL's "Access denied for user" error number, which covers both a bad password and
            // a host the user may not connect from.
            case 1045: // authentication failed
                return " - check the user ID and password, and that this user may connect from "
                    + "the Ather Admin machine.";
            default:
                return "";
        }
    }
}
