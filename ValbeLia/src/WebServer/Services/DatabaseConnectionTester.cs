using Microsoft.Data.SqlClient;
using MySqlConnector;
using ValbeLia.Configuration;
using System;
using System.Data.Common;
using System.Threading.Tasks;

namespace ValbeLia.WebServer.Services
{
    /// <param name="ServerVersion">The server's <c>@@VERSION</c>, when the probe got that far.</param>
    /// <param name="MySqlServerVersion">The server's <c>VERSION()</c>.</param>
    public sealed record DatabaseConnectionTestResult(bool Success,
                                                      string Message,
                                                      string ServerVersion,
                                                      string MySqlServerVersion);

    /// <summary>
    /// Probes a database connection before it is saved, so a wrong server name, a refused Windows login or a
    /// mistyped password is reported while the administrator is still in the page rather than the next time
    /// the service starts. Nothing here saves the configuration.
    /// </summary>
    public static class DatabaseConnectionTester
    {
        /// <summary>
        /// Seconds the probe waits for the server before giving up, shorter than the driver's 15-second
        /// default so a typo'd name reports promptly.
        /// </summary>
        private const int TimeoutSeconds = 10;

        // Error numbers the driver surfaces for first-connect failures.
        // See https://dev.mysql.com/doc/mysql-errors/ and https://learn.microsoft.com/sql/relational-databases/errors-events/mssqlserver-error-messages
        private const int MySqlUnknownDatabase     = 1049;
        private const int SqlServerCannotOpenDatabase = 4060;

        /// <summary>
        /// Shown instead of the password when the stored connection string is read back. The redacted string
        /// is saved verbatim if it isn't recognised, so a change that would store it must be caught too.
        /// </summary>
        private const string Redacted = "********";

        /// <summary>
        /// Re-serialises <paramref name="provider"/>'s connection string through the driver's own string
        /// builder, returning <c>false</c> with a <paramref name="error"/> when it is not usable at all.
        /// </summary>
        /// <remarks>
        /// Only SQL Server and MySQL/MariaDB take a connection string. The string must name both the server
        /// and the database; whatever the driver's builder rejects is reported through
        /// <paramref name="error"/> rather than thrown.
        /// </remarks>
        public static bool TryNormalize(DatabaseProvider provider, string connectionString, out string normalized, out string error)
        {
            // Both outputs are set before the try so every return, the catch included, leaves them
            // defined. normalized stays "" on failure.
            normalized = "";
            error = null;

            try
            {
                // An unsupported provider throws ArgumentException here, which the catch below
                // turns into a false result with an error.
                DbConnectionStringBuilder builder = provider switch
                {
                    DatabaseProvider.SqlServer => new SqlConnectionStringBuilder(connectionString),
                    DatabaseProvider.MySql     => new MySqlConnectionStringBuilder(connectionString),
                    _                          => throw new ArgumentException("Only SQL Server and MySQL/MariaDB take a connection string.")
                };

                // The casts follow the same provider test as the switch, and only the two
                // supported providers get this far.
                var server   = provider == DatabaseProvider.SqlServer ? ((SqlConnectionStringBuilder)builder).DataSource : ((MySqlConnectionStringBuilder)builder).Server;
                var database = provider == DatabaseProvider.SqlServer ? ((SqlConnectionStringBuilder)builder).InitialCatalog : ((MySqlConnectionStringBuilder)builder).Database;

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

                // The builder writes its own keywords, so "Server=db;Database=app" for SQL Server
                // comes back as "Data Source=db;Initial Catalog=app".
                normalized = builder.ConnectionString;
                return true;
            }
            catch (Exception ex) when (ex is ArgumentException or FormatException or System.Collections.Generic.KeyNotFoundException)
            {
                error = "The connection string isn't valid: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The same connection string with its password replaced, for display. An empty string for any
        /// string the driver can't parse, like <see cref="TryNormalize"/>.
        /// </summary>
        public static string Redact(DatabaseProvider provider, string connectionString)
        {
            // Unlike TryNormalize, any exception gives "", so a display call never throws.
            try
            {
                switch (provider)
                {
                    case DatabaseProvider.SqlServer:
                        var sql = new SqlConnectionStringBuilder(connectionString);
                        // An empty or absent password is left as it is. Otherwise a string with no
                        // password would gain a placeholder that TryRestorePassword would later
                        // fill from the stored string.
                        if (!string.IsNullOrEmpty(sql.Password))
                            sql.Password = Redacted;
                        return sql.ConnectionString;

                    case DatabaseProvider.MySql:
                        var mysql = new MySqlConnectionStringBuilder(connectionString);
                        if (!string.IsNullOrEmpty(mysql.Password))
                            mysql.Password = Redacted;
                        return mysql.ConnectionString;

                    default:
                        return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Replaces a redacted password in <paramref name="masked"/> with the password from
        /// <paramref name="stored"/>. <paramref name="error"/> asks for the password when the result still
        /// carries the redacted one.
        /// </summary>
        public static bool TryRestorePassword(DatabaseProvider provider, string masked, string stored, out string restored, out string error)
        {
            restored = "";
            error = null;

            try
            {
                switch (provider)
                {
                    case DatabaseProvider.SqlServer:
                        var sql = new SqlConnectionStringBuilder(masked);
                        // Only an exact match of the placeholder is replaced. A newly typed
                        // password is kept as entered.
                        if (sql.Password == Redacted)
                            sql.Password = new SqlConnectionStringBuilder(stored).Password;
                        restored = sql.ConnectionString;
                        break;

                    case DatabaseProvider.MySql:
                        var mysql = new MySqlConnectionStringBuilder(masked);
                        if (mysql.Password == Redacted)
                            mysql.Password = new MySqlConnectionStringBuilder(stored).Password;
                        restored = mysql.ConnectionString;
                        break;

                    default:
                        error = "Only SQL Server and MySQL/MariaDB take a connection string.";
                        return false;
                }
            }
            catch (Exception ex) when (ex is ArgumentException or FormatException or System.Collections.Generic.KeyNotFoundException)
            {
                error = "The connection string isn't valid: " + ex.Message;
                return false;
            }

            // This tests the whole string, so the placeholder anywhere fails. That includes a
            // stored password that was itself the placeholder, or another value containing it.
            if (ContainsRedactedPassword(restored))
            {
                error = "Enter the full connection string, including the password.";
                return false;
            }

            return true;
        }

        /// <summary>Does the connection string still carry the redacted password?</summary>
        public static bool ContainsRedactedPassword(string connectionString)
        {
            // Ordinal and case-sensitive. connectionString must not be null, or Contains throws.
            return connectionString.Contains(Redacted, StringComparison.Ordinal);
        }

        /// <summary>
        /// Opens a connection to the server with <paramref name="provider"/>'s driver and reports whether it
        /// worked. <paramref name="provider"/> is required: a connection string can be valid for either
        /// engine, so there is nothing to infer it from.
        /// </summary>
        public static Task<DatabaseConnectionTestResult> TestAsync(DatabaseProvider provider, string connectionString)
        {
            // Every provider other than MySql, an unsupported one included, is probed as SQL
            // Server.
            switch (provider)
            {
                case DatabaseProvider.MySql:
                    return TestMySqlAsync(connectionString);

                default:
                    return TestSqlServerAsync(connectionString);
            }
        }

        private static async Task<DatabaseConnectionTestResult> TestSqlServerAsync(string connectionString)
        {
            try
            {
                // A string the builder can't parse is reported through the general catch as a
                // failed result rather than thrown. The fixed timeout replaces any timeout the
                // string names.
                var builder = new SqlConnectionStringBuilder(connectionString)
                {
                    ConnectTimeout = TimeoutSeconds
                };

                // This opens with the builder's string so the shorter timeout applies. The
                // caller's string isn't changed.
                await using var connection = new SqlConnection(builder.ConnectionString);
                await connection.OpenAsync();

                await using var command = connection.CreateCommand();
                command.CommandText = "SELECT @@VERSION";
                // The null-conditional covers a null scalar, leaving the version null.
                var version = (await command.ExecuteScalarAsync())?.ToString();

                // The SQL Server version goes in ServerVersion. The MySQL slot stays null.
                return new DatabaseConnectionTestResult(true, "Connection succeeded.", version, null);
            }
            catch (SqlException ex) when (ex.Number == SqlServerCannotOpenDatabase)
            {
                // A missing database is the common first-time case, and it is not a mistake: BradaVik
                // creates it when it starts. Ask the server which it is before reporting it as an error.
                return await TestSqlServerWithoutDatabaseAsync(connectionString, ex);
            }
            catch (Exception ex)
            {
                return new DatabaseConnectionTestResult(false, ex.Message + SqlServerHint(ex), null, null);
            }
        }

        /// <summary>
        /// Connects to <c>master</c> to tell a login that could create the database from one that
        /// genuinely can't. Only reached after <see cref="SqlServerCannotOpenDatabase"/>.
        /// </summary>
        private static async Task<DatabaseConnectionTestResult> TestSqlServerWithoutDatabaseAsync(string connectionString, SqlException original)
        {
            // This parse sits outside the try; it is only reached after the same string parsed and
            // the server answered with a database error.
            var builder = new SqlConnectionStringBuilder(connectionString)
            {
                ConnectTimeout = TimeoutSeconds
            };

            var database = builder.InitialCatalog;
            // Same server and login, but master always exists on SQL Server, so its open tells a
            // missing database from a refused login.
            builder.InitialCatalog = "master";

            try
            {
                await using var connection = new SqlConnection(builder.ConnectionString);
                await connection.OpenAsync();

                await using var command = connection.CreateCommand();

                // The database name is a value, not part of the SQL text, so never interpolate it.
                command.CommandText = "SELECT DB_ID(@name), HAS_PERMS_BY_NAME(NULL, NULL, 'CREATE ANY DATABASE'), @@VERSION";
                command.Parameters.AddWithValue("@name", database);

                await using var reader = await command.ExecuteReaderAsync();
                // A SELECT without FROM yields exactly one row, so the read result isn't checked.
                await reader.ReadAsync();

                // DB_ID is NULL when no database of that name is visible to this login.
                var exists = !reader.IsDBNull(0);

                // 1 when this login may create a database.
                var canCreate = !reader.IsDBNull(1) && reader.GetInt32(1) == 1;
                var version   = reader.IsDBNull(2) ? null : reader.GetString(2);

                // The database exists, so the original failure was about access, not absence. It
                // is reported with the original message and hint.
                if (exists)
                    return new DatabaseConnectionTestResult(false, original.Message + SqlServerHint(original), null, null);

                // Success here means the database will be created later. The version comes from
                // master, not from the named database.
                return canCreate
                    ? new DatabaseConnectionTestResult(true, $"Connected. The database '{database}' doesn't exist yet; BradaVik creates it when it starts.", version, null)
                    : new DatabaseConnectionTestResult(false, $"The database '{database}' doesn't exist, and this login isn't allowed to create it. Create the database on the server first, or give the login the dbcreator role.", null, null);
            }
            catch (Exception ex)
            {
                // A failure reaching master replaces the original error message.
                return new DatabaseConnectionTestResult(false, ex.Message + SqlServerHint(ex), null, null);
            }
        }

        private static async Task<DatabaseConnectionTestResult> TestMySqlAsync(string connectionString)
        {
            try
            {
                // The fixed timeout replaces any timeout the string names. Parse errors fall
                // through to the general catch.
                var builder = new MySqlConnectionStringBuilder(connectionString)
                {
                    ConnectionTimeout = TimeoutSeconds
                };

                await using var connection = new MySqlConnection(builder.ConnectionString);
                await connection.OpenAsync();

                await using var command = connection.CreateCommand();
                command.CommandText = "SELECT VERSION()";
                var version = (string) await command.ExecuteScalarAsync();

                // The MySQL version goes in MySqlServerVersion. ServerVersion stays null.
                return new DatabaseConnectionTestResult(true, "Connection succeeded.", null, version);
            }
            catch (MySqlException ex) when (ex.Number == MySqlUnknownDatabase)
            {
                // A missing database is the common first-time case; BradaVik creates it when it starts.
                return await TestMySqlWithoutDatabaseAsync(connectionString);
            }
            catch (MySqlException ex) when (ex.Number == 1044 || ex.Number == 1045)
            {
                // 1045 is a rejected login; 1044 is a valid login with no privilege on the schema. Both
                // name what to fix, which the driver's message doesn't.
                return new DatabaseConnectionTestResult(false, ex.Message + MySqlHint(ex), null, null);
            }
            catch (Exception ex)
            {
                // Non-MySQL exceptions, such as a builder parse error, get the driver's message
                // with no hint.
                return new DatabaseConnectionTestResult(false, ex.Message + MySqlHint(ex), null, null);
            }
        }

        /// <summary>
        /// Connects with no default database to tell a missing database from an unreachable server.
        /// Only reached after <see cref="MySqlUnknownDatabase"/>.
        /// </summary>
        private static async Task<DatabaseConnectionTestResult> TestMySqlWithoutDatabaseAsync(string connectionString)
        {
            var builder = new MySqlConnectionStringBuilder(connectionString)
            {
                ConnectionTimeout = TimeoutSeconds
            };

            var database = builder.Database;
            builder.Database = "";

            try
            {
                await using var connection = new MySqlConnection(builder.ConnectionString);
                await connection.OpenAsync();

                await using var command = connection.CreateCommand();
                command.CommandText = "SELECT VERSION()";
                var version = (string) await command.ExecuteScalarAsync();

                return new DatabaseConnectionTestResult(true, $"Connected. The database '{database}' doesn't exist yet; BradaVik creates it when it starts.", null, version);
            }
            catch (Exception ex)
            {
                return new DatabaseConnectionTestResult(false, ex.Message + MySqlHint(ex), null, null);
            }
        }

        private static string SqlServerHint(Exception ex)
        {
            if (ex is not SqlException sqlException)
                return "";

            // The certificate text is checked before the number, so its hint wins over any
            // number-based one.
            if (sqlException.Message.Contains("certificate", StringComparison.OrdinalIgnoreCase))
                return " - the server's certificate isn't trusted by this machine. If it is self-signed, tick 'Trust the server certificate' (TrustServerCertificate=True), or install the server's certificate authority on the BradaVik machine.";

            switch (sqlException.Number)
            {
                // Reached from the master probe when the named database exists but this login
                // couldn't open it.
                case SqlServerCannotOpenDatabase:
                    return " - this login can't open the database. Grant it db_owner on the database so BradaVik can create its tables.";
                case 18456:
                    return " - check the user ID and password. If they are correct, this server may not accept SQL Server logins: a default installation allows Windows authentication only, and needs 'SQL Server and Windows Authentication mode' enabled followed by a SQL Server restart.";
                default:
                    return "";
            }
        }

        private static string MySqlHint(Exception ex)
        {
            // The as-cast gives null for any other exception type, which matches no case and
            // yields no hint.
            switch ((ex as MySqlException)?.Number)
            {
                case 1044:
                    return " - this user can't use that database. Grant it all privileges on the database so BradaVik can create its tables.";
                case 1045:
                    return " - check the user ID and password, and that this user may connect from the BradaVik machine.";
                default:
                    return "";
            }
        }
    }
}
