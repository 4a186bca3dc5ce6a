/*
 * Serves authorized endpoints that report, test and switch the service's database connection.
 * Reading combines the provider named in configuration with the live state in DatabaseRuntimeState
 * and a redacted copy of any stored connection. Testing and updating both pass the request through
 * TryResolve, which fills a blank or redacted string from the credential store before normalizing
 * it. Updating then tests the connection, saves or clears the stored credential, rewrites
 * appsettings.json and writes the setup marker, in that order. Nothing here swaps the running
 * connection, so a saved change only applies after a restart.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using ValbeLia.Configuration;
using ValbeLia.Security;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Services;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
///     Lets an authorized user view, test and change the database connection that the service uses.
///     Connection strings that embed a password are protected with Windows DPAPI and stored in the on-disk store.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
public class DatabaseConfigurationController : ControllerBase
{
    private readonly ValbeLia.Security.DatabaseCredentialStore _credentialStore;
    private readonly ValbeLia.Configuration.DatabaseRuntimeState _runtimeState;
    private readonly Microsoft.Extensions.Configuration.IConfiguration _configuration;
    private readonly Microsoft.Extensions.Logging.ILogger<DatabaseConfigurationController> _logger;
    /// <summary>
    /// All three paths sit under AppDataPaths.BasePath and are fixed at construction; the marker
    /// file's existence is what GetConfiguration reports as SetupComplete, and the pending file is
    /// removed once the marker is written.
    /// </summary>
    private readonly string _appSettingsPath;
    private readonly string _setupMarkerPath;
    private readonly string _setupPendingPath;

    /// <summary>
    /// Both write endpoints return this before any other check whenever
    /// DpapiSecretProtector.IsSupported is false, so nothing is tested or saved on such a platform.
    /// </summary>
    private const string UnsupportedPlatformMessage = "Encrypted credential storage requires Windows; use the " +
                                                      "ConnectionStrings__DefaultConnection environment variable on " +
                                                      "this platform.";

    public DatabaseConfigurationController(DatabaseCredentialStore credentialStore,
        DatabaseRuntimeState runtimeState,
        IConfiguration configuration,
        ILogger<DatabaseConfigurationController> logger)
    {
        _credentialStore = credentialStore;
        _runtimeState = runtimeState;
        _configuration = configuration;
        _logger = logger;

        string basePath = AppDataPaths.BasePath;
        _appSettingsPath = Path.Join(basePath, "appsettings.json");
        _setupMarkerPath = Path.Join(basePath, "setup-complete");
        _setupPendingPath = Path.Join(basePath, "setup-pending");
    }

    /// <summary>
    ///     Returns the currently configured database provider. Passwords embedded in the stored connection string are
    ///     redacted.
    /// </summary>
    [Authorize(Policy = "SystemConfiguration_Read")]
    [HttpGet]
    public ActionResult<DatabaseConfigurationDto> GetConfiguration()
    {
        // Provider is what configuration names, while EffectiveProvider is what the running
        // service uses, so the two can differ, for example after a saved change that has not yet
        // been applied by a restart.
        DatabaseConfigurationDto dto = new()
        {
            Provider = ConfiguredProviderName(),
            EffectiveProvider = _runtimeState.EffectiveProvider.ToString(),
            IsFallbackActive = _runtimeState.IsFallbackActive,
            FallbackReason = _runtimeState.FallbackReason,
            MigrationFailed = _runtimeState.MigrationFailed,
            MigrationError = _runtimeState.MigrationError,
            EncryptionSupported = DpapiSecretProtector.IsSupported,
            SetupComplete = System.IO.File.Exists(_setupMarkerPath)
        };

        // The null check covers TryLoad succeeding without a value; only the redacted form of the
        // stored string is ever returned.
        if (_credentialStore.TryLoad(out StoredDatabaseConnection? stored) && stored is not null)
        {
            dto.HasStoredConnection = true;
            dto.ConnectionString = DatabaseConnectionTester.Redact(stored.Provider, stored.ConnectionString);
        }

        return Ok(dto);
    }

    /// <summary>
    ///     Tries to connect to the supplied Microsoft SQL Server or MySQL database without changing any configuration.
    /// </summary>
    [Authorize(Policy = "SystemConfiguration_Write")]
    [HttpPost]
    public async Task<ActionResult<TestConnectionResultDto>> TestConnection(
        [FromBody] UpdateDatabaseConfigurationDto request)
    {
        if (!DpapiSecretProtector.IsSupported)
        {
            return BadRequest(UnsupportedPlatformMessage);
        }

        // The caller may send a blank or password-redacted string; TryResolve then completes it
        // from the stored connection, provided that connection is for the same provider.
        if (!TryResolve(request, out DatabaseProvider provider, out string connectionString, out string error))
        {
            return BadRequest(error);
        }

        // A failed attempt is logged but still answered with 200 and Success false, so the caller
        // reads the outcome from the body rather than the status.
        DatabaseConnectionTestResult result = await DatabaseConnectionTester.TestAsync(provider, connectionString);
        if (!result.Success)
        {
            _logger.LogWarning("Test connection to {Provider} failed: {Message}", provider, result.Message);
        }

        return Ok(new TestConnectionResultDto
        {
            Success = result.Success,
            Message = result.Message,
            ServerVersion = result.ServerVersion
        });
    }

    /// <summary>
    ///     Switches the service to another database. SQLite is local fallback mode. SQL Server and MySQL must be
    ///     reachable before the DPAPI-protected connection and appsettings are saved; the change takes effect on the
    ///     next restart.
    /// </summary>
    [Authorize(Policy = "SystemConfiguration_Write")]
    [HttpPost]
    public async Task<ActionResult> UpdateConfiguration([FromBody] UpdateDatabaseConfigurationDto request)
    {
        if (!DpapiSecretProtector.IsSupported)
        {
            return BadRequest(UnsupportedPlatformMessage);
        }

        // Parsing ignores case, so "mysql" and "MySql" both match; SQLite is handled here because
        // TryResolve rejects it.
        if (!Enum.TryParse(request.Provider, true, out DatabaseProvider provider))
        {
            return BadRequest("Provider must be 'Sqlite', 'SqlServer' or 'MySql'.");
        }

        try
        {
            if (provider == DatabaseProvider.Sqlite)
            {
                // Computed before anything is changed: choosing SQLite while the service already
                // runs on it needs no restart.
                bool restartRequired = _runtimeState.EffectiveProvider != DatabaseProvider.Sqlite;
                // With the stored credential gone, a later SQL Server or MySQL change must send a
                // full connection string, because TryResolve has nothing to fill gaps from.
                _credentialStore.Clear();
                await WriteProviderToAppSettingsAsync(provider, null);
                MarkSetupComplete();
                return Ok(new
                {
                    message = restartRequired
                        ? "Switched to the local database. Restart BradaVik to apply."
                        : "BradaVik will keep using the local database.",
                    restartRequired
                });
            }

            if (!TryResolve(request, out DatabaseProvider resolvedProvider, out string connectionString,
                    out string error))
            {
                return BadRequest(error);
            }

            // The connection is tested before anything is stored, so an unreachable string is
            // never saved; the test also yields the MySQL server version written to appsettings.
            DatabaseConnectionTestResult test =
                await DatabaseConnectionTester.TestAsync(resolvedProvider, connectionString);
            if (!test.Success)
            {
                return BadRequest($"Could not connect with this connection string, so it was not saved: " +
                                  test.Message);
            }

            // The credential is stored before appsettings.json is rewritten, so an exception in
            // the rewrite reaches the catch below with the new credential already saved.
            _credentialStore.Save(new StoredDatabaseConnection
            {
                Provider = resolvedProvider,
                ConnectionString = connectionString
            });

            await WriteProviderToAppSettingsAsync(resolvedProvider, test.MySqlServerVersion);
            MarkSetupComplete();

            _logger.LogInformation("{Provider} connection saved. Restart required.", resolvedProvider);
            return Ok(new
            {
                message = "Database configuration saved. Restart BradaVik to apply.",
                restartRequired = true
            });
        }
        catch (Exception ex)
        {
            // Any exception from storing, testing or file writing becomes a generic 400; the
            // exception text appears only in the log.
            _logger.LogError(ex, "Failed to update database configuration.");
            return BadRequest("Failed to save the database configuration. Check the service log for details.");
        }
    }

    private string ConfiguredProviderName()
    {
        // A missing or unrecognized value reports Sqlite: "mysql" yields "MySql", while null or
        // "Oracle" yields "Sqlite".
        string? configured = _configuration["Database:Provider"];
        return Enum.TryParse(configured, true, out DatabaseProvider provider)
            ? provider.ToString()
            : DatabaseProvider.Sqlite.ToString();
    }

    private bool TryResolve(UpdateDatabaseConfigurationDto request,
        out DatabaseProvider provider,
        out string connectionString,
        out string error)
    {
        // Defaults are set first so every early return leaves the out parameters assigned; error
        // stays null when the blank-input path succeeds.
        connectionString = string.Empty;
        error = null!;

        // TryParse assigns provider even when the check fails; SQLite is refused together with
        // unknown names because it takes no connection string here.
        if (!Enum.TryParse(request.Provider, true, out provider) || provider == DatabaseProvider.Sqlite)
        {
            error = "Provider must be 'SqlServer' or 'MySql' to use a connection string.";
            return false;
        }

        // Null and whitespace-only input both end up as an empty candidate.
        string candidate = request.ConnectionString?.Trim() ?? string.Empty;
        // A blank or redacted string can only be completed from a stored connection of the same
        // provider, so sending a redacted string for SqlServer while MySql is stored is refused.
        if (candidate.Length == 0 ||
            DatabaseConnectionTester.ContainsRedactedPassword(candidate))
        {
            if (!_credentialStore.TryLoad(out StoredDatabaseConnection? existing) ||
                existing is null || existing.Provider != provider)
            {
                error = candidate.Length == 0
                    ? "Enter the connection string."
                    : "Enter the full connection string, including the password.";
                return false;
            }

            // Blank input reuses the stored string as is and skips TryNormalize.
            if (candidate.Length == 0)
            {
                connectionString = existing.ConnectionString;
                return true;
            }

            // The stored password is put back into the redacted candidate, which is overwritten
            // through the out argument and then normalized below.
            if (!DatabaseConnectionTester.TryRestorePassword(provider,
                    candidate,
                    existing.ConnectionString,
                    out candidate,
                    out error))
            {
                return false;
            }
        }

        // Every successful path except blank reuse ends here, so the result is the normalized form
        // of what was sent or restored.
        return DatabaseConnectionTester.TryNormalize(provider, candidate, out connectionString, out error);
    }

    /// <summary>
    ///     Rewrites the <c>Database:Provider</c> and <c>Database:MySql:ServerVersion</c> entries in the service's
    ///     <c>appsettings.json</c>, preserving every other setting.
    /// </summary>
    private async Task WriteProviderToAppSettingsAsync(DatabaseProvider provider, string? mySqlServerVersion)
    {
        JsonObject root;
        if (System.IO.File.Exists(_appSettingsPath))
        {
            string json = await System.IO.File.ReadAllTextAsync(_appSettingsPath);
            // Comments and trailing commas are tolerated when reading but are not kept in the
            // rewritten file; a JSON null root becomes an empty object, while a non-object root
            // such as an array makes AsObject throw.
            root = JsonNode.Parse(json, null, new JsonDocumentOptions
            {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip
            })?.AsObject() ?? new JsonObject();
        }
        else
        {
            // Creating the folder lets the first save work before any appsettings.json exists.
            Directory.CreateDirectory(Path.GetDirectoryName(_appSettingsPath)!);
            root = new JsonObject();
        }

        // A Database entry that is missing or is not an object, such as a string, is replaced by a
        // fresh object.
        JsonObject? database = root["Database"] as JsonObject;
        if (database is null)
        {
            database = new JsonObject();
            root["Database"] = database;
        }

        database["Provider"] = provider.ToString();
        // For SqlServer or MySql an existing DefaultConnection entry is emptied; it is only
        // touched when ConnectionStrings is already an object, and choosing SQLite leaves it as it
        // was.
        if (provider != DatabaseProvider.Sqlite &&
            root["ConnectionStrings"] is JsonObject connectionStrings)
        {
            connectionStrings["DefaultConnection"] = string.Empty;
        }

        // ServerVersion changes only for MySql with a non-blank version; other providers leave any
        // earlier MySql:ServerVersion in place.
        if (provider == DatabaseProvider.MySql &&
            !string.IsNullOrWhiteSpace(mySqlServerVersion))
        {
            JsonObject? mySql = database["MySql"] as JsonObject;
            if (mySql is null)
            {
                mySql = new JsonObject();
                database["MySql"] = mySql;
            }

            mySql["ServerVersion"] = mySqlServerVersion;
        }

        string output = root.ToJsonString(new JsonSerializerOptions { WriteIndented = true });
        // Writing to a temporary file first means a failed write leaves the existing
        // appsettings.json as it was.
        string tempPath = _appSettingsPath + ".tmp";
        try
        {
            await System.IO.File.WriteAllTextAsync(tempPath, output);
            System.IO.File.Move(tempPath, _appSettingsPath, true);
        }
        catch
        {
            // The temporary file is removed and the original exception rethrown to
            // UpdateConfiguration's catch.
            TryDelete(tempPath);
            throw;
        }
    }

    /// <summary>
    /// Failures are logged rather than thrown, so cleanup cannot replace an exception the caller is
    /// about to rethrow.
    /// </summary>
    private void TryDelete(string path)
    {
        try
        {
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to delete {Path}.", path);
        }
    }

    /// <summary>
    /// The marker holds the UTC time in round-trip "O" format; if writing it throws, the pending
    /// file stays and the failure is only logged, so a saved configuration still returns success.
    /// </summary>
    private void MarkSetupComplete()
    {
        try
        {
            System.IO.File.WriteAllText(_setupMarkerPath, DateTime.UtcNow.ToString("O"));
            TryDelete(_setupPendingPath);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex,
                "Could not write the setup marker to {Path}.",
                _setupMarkerPath);
        }
    }
}
