using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia.Services.Turn;

/// <summary>
/// Runs the TURN server (coturn's `turnserver`) that Admin manages: writes its configuration
/// from the stored settings (TurnServerConfig.Build), starts it, restarts it when it exits on its
/// own, and reports its state for the panel. Written from its callers (TurnServerController,
/// DeploymentBootstrap, ServiceRegistration) and TurnServerConfig/TurnServerStatusDto.
/// </summary>
public sealed class TurnServerHost : IHostedService, IDisposable
{
    private const int LogLines = 50;
    private static readonly TimeSpan RestartDelay = TimeSpan.FromSeconds(5);

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IConfiguration _configuration;
    private readonly ILogger<TurnServerHost> _logger;
    private readonly SemaphoreSlim _applyLock = new(1, 1);
    private readonly object _gate = new();
    private readonly LinkedList<string> _log = new();

    private Process? _process;
    private bool _stopping;
    private TurnServerState _state = TurnServerState.Disabled;
    private string? _error;
    private DateTimeOffset? _startedAt;
    private string? _version;
    private bool _tlsActive;
    private string? _tlsWarning;
    private string? _externalIp;
    private string? _externalWarning;
    private int _restarts;

    public TurnServerHost(IServiceScopeFactory scopeFactory, IConfiguration configuration, ILogger<TurnServerHost> logger)
    {
        _scopeFactory = scopeFactory;
        _configuration = configuration;
        _logger = logger;
    }

    /// <summary>The running server's loopback console, null while none runs.</summary>
    public TurnCli? Cli { get; private set; }

    private static string Folder => Path.Join(AppDataPaths.BasePath, "turn");

    /// <summary>A new shared secret for `use-auth-secret` (16 random bytes, hex), so its encrypted form fits AuthSecret's 200 characters.</summary>
    public static string NewSecret() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

    /// <summary>The `turnserver` program on the PATH, or null when it isn't installed.</summary>
    public static string? Locate()
    {
        var name = OperatingSystem.IsWindows() ? "turnserver.exe" : "turnserver";
        var path = Environment.GetEnvironmentVariable("PATH") ?? "";
        foreach (var dir in path.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries))
        {
            var candidate = Path.Combine(dir, name);
            if (File.Exists(candidate)) return candidate;
        }
        return null;
    }

    public TurnServerStatusDto Status()
    {
        lock (_gate)
        {
            return new TurnServerStatusDto
            {
                State = _state,
                Error = _error,
                ProcessId = _process is { HasExited: false } p ? p.Id : null,
                StartedAt = _startedAt,
                Version = _version,
                TlsActive = _tlsActive,
                TlsWarning = _tlsWarning,
                ExternalIp = _externalIp,
                ExternalWarning = _externalWarning,
                Restarts = _restarts,
                LogTail = _log.ToList(),
            };
        }
    }

    public Task StartAsync(CancellationToken cancellationToken) => ApplyAsync(cancellationToken);

    public Task StopAsync(CancellationToken cancellationToken)
    {
        lock (_gate) _stopping = true;
        Kill();
        return Task.CompletedTask;
    }

    /// <summary>Stops the running server and starts it again from the stored settings, if enabled.</summary>
    public async Task ApplyAsync(CancellationToken cancellationToken)
    {
        await _applyLock.WaitAsync(cancellationToken);
        try
        {
            Kill();
            TurnServerSettingsModel? settings;
            try
            {
                using var scope = _scopeFactory.CreateScope();
                var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
                settings = await context.TurnServerSettings.AsNoTracking().FirstOrDefaultAsync(cancellationToken);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _logger.LogWarning(ex, "Could not read the TURN server settings");
                SetState(TurnServerState.Failed, "The settings could not be read: " + ex.Message);
                return;
            }

            if (settings is not { Enabled: true })
            {
                SetState(TurnServerState.Disabled, null);
                return;
            }
            var program = Locate();
            if (program is null)
            {
                SetState(TurnServerState.NotInstalled, "No turnserver program was found. Install coturn.");
                return;
            }
            var problem = TurnServerConfig.Validate(settings);
            if (problem is not null || string.IsNullOrEmpty(settings.AuthSecret))
            {
                SetState(TurnServerState.Failed, problem ?? "No shared secret is stored.");
                return;
            }

            var (externalIp, externalWarning) = await ResolveExternalAsync(settings.ExternalAddress, cancellationToken);
            var (tls, tlsWarning) = settings.TlsPort is null ? (null, null) : TlsFiles();
            var cli = new TurnCli(FreeLoopbackPort(), NewSecret()[..24]);
            Directory.CreateDirectory(Folder);
            var configPath = Path.Join(Folder, "turnserver.conf");
            await File.WriteAllTextAsync(configPath, TurnServerConfig.Build(settings, settings.AuthSecret, externalIp, tls, cli), cancellationToken);

            lock (_gate)
            {
                _stopping = false;
                _externalIp = externalIp;
                _externalWarning = externalWarning;
                _tlsActive = tls is not null;
                _tlsWarning = tlsWarning;
                _log.Clear();
            }
            Start(program, configPath, cli);
        }
        finally
        {
            _applyLock.Release();
        }
    }

    private void Start(string program, string configPath, TurnCli cli)
    {
        var process = new Process
        {
            StartInfo = new ProcessStartInfo(program)
            {
                ArgumentList = { "-c", configPath },
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            },
            EnableRaisingEvents = true,
        };
        process.OutputDataReceived += (_, e) => Append(e.Data);
        process.ErrorDataReceived += (_, e) => Append(e.Data);
        process.Exited += (_, _) => OnExited(process, program, configPath, cli);
        try
        {
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "The TURN server could not be started");
            SetState(TurnServerState.Failed, ex.Message);
            process.Dispose();
            return;
        }
        lock (_gate)
        {
            _process = process;
            _state = TurnServerState.Running;
            _error = null;
            _startedAt = DateTimeOffset.UtcNow;
            Cli = cli;
        }
        _logger.LogInformation("TURN server started (pid {Pid})", process.Id);
    }

    /// <summary>An exit nobody asked for is reported and followed by a restart.</summary>
    private void OnExited(Process process, string program, string configPath, TurnCli cli)
    {
        lock (_gate)
        {
            if (!ReferenceEquals(_process, process) || _stopping) return;
            _process = null;
            Cli = null;
            _state = TurnServerState.Failed;
            _error = "turnserver exited with code " + process.ExitCode + ".";
            _restarts++;
        }
        _logger.LogWarning("TURN server exited with code {Code}; restarting", process.ExitCode);
        _ = Task.Delay(RestartDelay).ContinueWith(_ =>
        {
            lock (_gate)
            {
                if (_stopping || _process != null || _state != TurnServerState.Failed) return;
                _state = TurnServerState.Starting;
            }
            Start(program, configPath, cli);
        }, TaskScheduler.Default);
    }

    private void Append(string? line)
    {
        if (line is null) return;
        lock (_gate)
        {
            // coturn names itself on its first lines: "Coturn Version Coturn-4.6.1 …".
            if (_version is null && line.Contains("Version", StringComparison.OrdinalIgnoreCase))
                _version = line.Trim();
            _log.AddLast(line);
            while (_log.Count > LogLines) _log.RemoveFirst();
        }
    }

    private void SetState(TurnServerState state, string? error)
    {
        lock (_gate)
        {
            _state = state;
            _error = error;
            if (state != TurnServerState.Running) _startedAt = null;
        }
    }

    private void Kill()
    {
        Process? process;
        lock (_gate)
        {
            process = _process;
            _process = null;
            Cli = null;
        }
        if (process is null) return;
        try
        {
            if (!process.HasExited) process.Kill(entireProcessTree: true);
            process.WaitForExit(5000);
        }
        catch (Exception ex) when (ex is InvalidOperationException or System.ComponentModel.Win32Exception)
        {
            _logger.LogDebug(ex, "TURN server process already gone");
        }
        process.Dispose();
    }

    /// <summary>`external-ip` takes an address: a host name is resolved once, here.</summary>
    private static async Task<(string? Ip, string? Warning)> ResolveExternalAsync(string? external, CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(external)) return (null, null);
        external = external.Trim();
        if (IPAddress.TryParse(external, out _)) return (external, null);
        try
        {
            var addresses = await Dns.GetHostAddressesAsync(external, cancellationToken);
            var address = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses.FirstOrDefault();
            return address is null
                ? (null, $"{external} has no address; relayed addresses are the local ones.")
                : (address.ToString(), null);
        }
        catch (SocketException ex)
        {
            return (null, $"{external} could not be resolved ({ex.Message}); relayed addresses are the local ones.");
        }
    }

    /// <summary>
    /// The TLS listener uses the certificate of Admin's own HTTPS endpoint, written out as PEM
    /// files for coturn.
    /// </summary>
    private (TurnTlsFiles? Files, string? Warning) TlsFiles()
    {
        var certificate = _configuration.GetSection("Kestrel:Endpoints").GetChildren()
            .Select(e => e.GetSection("Certificate"))
            .FirstOrDefault(c => !string.IsNullOrEmpty(c["Path"]));
        if (certificate is null)
            return (null, "TLS needs an HTTPS certificate on Admin; none is configured, so only plain TURN runs.");
        try
        {
            using var cert = X509CertificateLoader.LoadPkcs12FromFile(certificate["Path"]!, certificate["Password"], X509KeyStorageFlags.Exportable);
            using AsymmetricAlgorithm? key = (AsymmetricAlgorithm?)cert.GetRSAPrivateKey() ?? cert.GetECDsaPrivateKey();
            if (key is null) return (null, "Admin's HTTPS certificate has no usable private key.");
            var files = new TurnTlsFiles(Path.Join(Folder, "cert.pem"), Path.Join(Folder, "key.pem"));
            Directory.CreateDirectory(Folder);
            File.WriteAllText(files.CertificatePath, cert.ExportCertificatePem());
            File.WriteAllText(files.PrivateKeyPath, key.ExportPkcs8PrivateKeyPem());
            return (files, null);
        }
        catch (Exception ex) when (ex is CryptographicException or IOException or UnauthorizedAccessException)
        {
            return (null, "Admin's HTTPS certificate could not be used for TLS: " + ex.Message);
        }
    }

    private static int FreeLoopbackPort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    public void Dispose() => Kill();
}
