using System.Security.AccessControl;
using System.Security.Principal;
using ValbeLia.Configuration;

namespace ValbeLia.Security;

/// <summary>
/// Stores the external database connection entered through onboarding.
///
/// The file (<c>db-credentials.dat</c>) in the data directory holds the full <b>connection string</b>,
/// protected with DPAPI (<see cref="DpapiSecretProtector"/>).
///
/// Version 1 stored decomposed SQL credentials; load still reads it so an install that onboarded before
/// the change still boots. Save only writes version 2.
/// </summary>
public sealed class DatabaseCredentialStore
{
    private const string FileName = "db-credentials.dat";
    private const int LegacyVersion = 1;
    private const int CurrentVersion = 2;

    private readonly string _filePath;
    private readonly ILogger<DatabaseCredentialStore>? _logger;
    /// <summary>
    /// This serializes reads, writes and deletes made through this instance only.
    /// </summary>
    private readonly object _gate = new();

    public DatabaseCredentialStore(string dataDirectory, ILogger<DatabaseCredentialStore>? logger = null)
    {
        _logger = logger;
        _filePath = Path.Combine(dataDirectory, FileName);
    }

    public bool Exists
    {
        get
        {
            lock (_gate)
            {
                return File.Exists(_filePath);
            }
        }
    }

    /// <summary>Returns the saved connection, or null when there is none (or it cannot be read).</summary>
    public bool TryLoad(out StoredDatabaseConnection? connection)
    {
        // Every false return leaves connection null.
        connection = null;

        lock (_gate)
        {
            try
            {
                if (!File.Exists(_filePath))
                {
                    return false;
                }

                string protectedText = File.ReadAllText(_filePath);

                if (!DpapiSecretProtector.TryUnprotectFromBase64(protectedText, out string json)
                    || json is null)
                {
                    _logger?.LogWarning(
                        "Could not decrypt {Path}. The file may have been created on a different machine, or is corrupt. Database credentials must be re-entered.",
                        _filePath);
                    return false;
                }

                CredentialEnvelope? envelope = System.Text.Json.JsonSerializer.Deserialize<CredentialEnvelope>(json);

                // Version 2 needs a non-blank connection string and a provider name that parses.
                // Any other version, including 0 from a missing field, yields null and the warning
                // below.
                connection = envelope?.Version switch
                {
                    // Version 2 carries the structured provider + connection string.
                    CurrentVersion when !string.IsNullOrWhiteSpace(envelope.ConnectionString)
                        && Enum.TryParse<DatabaseProvider>(envelope.Provider, ignoreCase: true, out var p)
                        => new StoredDatabaseConnection { Provider = p, ConnectionString = envelope.ConnectionString! },
                    // Version 1 carried two SQL credentials. Read it so an install onboarded before the
                    // change still boots, without forcing re-entry.
                    LegacyVersion when envelope.Credentials is not null
                        => new StoredDatabaseConnection
                        {
                            Provider = DatabaseProvider.SqlServer,
                            ConnectionString = envelope.Credentials.BuildConnectionString()
                        },
                    _ => null
                };

                if (connection is null)
                {
                    _logger?.LogWarning(
                        "Decrypted {Path} but its contents were not valid (version {Version}).",
                        _filePath, envelope?.Version);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure reads as "no credentials" instead of failing startup. Exists can
                // still report true in that case.
                _logger?.LogWarning(ex, "Failed to read database credentials from {Path}.", _filePath);
                return false;
            }
        }
    }

    /// <summary>
    /// Encrypts and writes the connection, replacing any earlier file, and restricts its permissions.
    /// </summary>
    public void Save(StoredDatabaseConnection connection)
    {
        ArgumentNullException.ThrowIfNull(connection);

        var envelope = new CredentialEnvelope
        {
            Version = CurrentVersion,
            Provider = connection.Provider.ToString(),
            ConnectionString = connection.ConnectionString
        };

        // Serialization and encryption happen before the lock, so the lock covers only the file
        // operations.
        string protectedText = DpapiSecretProtector.ProtectToBase64(
            System.Text.Json.JsonSerializer.Serialize(envelope));

        lock (_gate)
        {
            // Write beside the destination: File.Move is only an atomic replace on one volume.
            string temporaryPath = _filePath + ".tmp";

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
                File.WriteAllText(temporaryPath, protectedText);
                // overwrite: true replaces an earlier file in one step, so a reader sees either
                // the old content or the new, never a partial write.
                File.Move(temporaryPath, _filePath, overwrite: true);
            }
            catch
            {
                // If the write fails, the temporary file is removed and the existing credentials
                // file is left as it was.
                TryDelete(temporaryPath);
                throw;
            }

            // Permissions are applied to the final file. A failure there is only logged, and Save
            // still returns normally.
            RestrictAccess(_filePath);
        }
    }

    public void Clear()
    {
        lock (_gate)
        {
            // Delete failures are only logged, so the file may still exist afterwards.
            TryDelete(_filePath);
        }
    }

    private void TryDelete(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (Exception ex)
        {
            _logger?.LogWarning(ex, "Failed to delete {Path}.", path);
        }
    }

    private void RestrictAccess(string path)
    {
        if (!OperatingSystem.IsWindows())
        {
            return;
        }

        try
        {
            var info = new FileInfo(path);
            FileSecurity security = info.GetAccessControl();
            // Inherited rules are dropped, so the directory's permissions no longer apply to this
            // file.
            security.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);

            // LocalSystem, administrators and the current user get full control; nobody else.
            security.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                FileSystemRights.FullControl,
                AccessControlType.Allow));
            security.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                FileSystemRights.FullControl,
                AccessControlType.Allow));

            using WindowsIdentity identity = WindowsIdentity.GetCurrent();

            // The current user gets a rule only when the identity exposes a SID.
            if (identity.User is { } user)
            {
                security.AddAccessRule(
                    new FileSystemAccessRule(user, FileSystemRights.FullControl, AccessControlType.Allow));
            }

            info.SetAccessControl(security);
        }
        catch (Exception ex)
        {
            _logger?.LogWarning(ex, "Could not restrict permissions on {Path}.", path);
        }
    }

    /// <summary>
    /// The property names are the JSON field names in files already on disk. Renaming one stops
    /// those files from loading.
    /// </summary>
    private sealed class CredentialEnvelope
    {
        public int Version { get; set; }

        /// <summary>Version 2: the provider name.</summary>
        public string? Provider { get; set; }

        /// <summary>Version 1: decomposed SQL credentials. Never written now, still read.</summary>
        public SqlServerCredentials? Credentials { get; set; }

        /// <summary>Version 2: the full connection string.</summary>
        public string? ConnectionString { get; set; }
    }
}
