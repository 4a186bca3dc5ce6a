namespace PeldaRen;

/// <summary>
/// How the desktop came by the server it shows.
/// </summary>
public enum ServerMode
{
    /// <summary>
    /// Started by this desktop, or by an earlier one whose record still matches: ours to watch
    /// and to stop.
    /// </summary>
    AppLaunched,

    /// <summary>
    /// Already answering (a service or a server started elsewhere): never ours to stop.
    /// </summary>
    Attached,
}
