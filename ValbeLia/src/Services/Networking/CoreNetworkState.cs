namespace ValbeLia.Services.Networking;

/// <summary>
/// What pushing the network policy did on one core, as NetworkSettingsService records it.
/// Written from its callers.
/// </summary>
public enum CoreNetworkState
{
    Applied,
    RestartRequired,
    Unsupported,
    Failed,
    Unreachable,
}
