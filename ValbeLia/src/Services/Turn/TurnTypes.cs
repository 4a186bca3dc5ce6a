namespace ValbeLia.Services.Turn;

// Written from their callers: TurnServerConfig.Build, TurnServerStatusDto, TurnServerHost and
// TurnServerController.

/// <summary>Where the managed server's state stands, as the panel's TURN section shows it.</summary>
public enum TurnServerState
{
    /// <summary>The settings have it switched off.</summary>
    Disabled,
    /// <summary>Switched on, but no `turnserver` binary was found on this host.</summary>
    NotInstalled,
    Starting,
    Running,
    /// <summary>It exited or could not be started; the status carries the reason.</summary>
    Failed,
}

/// <summary>The loopback admin console the server is started with (cli-port, cli-password).</summary>
public sealed record TurnCli(int Port, string Password);

/// <summary>The certificate and key files handed to the server's TLS listener.</summary>
public sealed record TurnTlsFiles(string CertificatePath, string PrivateKeyPath);
