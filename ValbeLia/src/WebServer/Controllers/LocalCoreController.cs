/*
 * Reports whether a core appears to be running on this machine and whether any registered instance
 * already points at it. Detect combines a process and port probe with a scan of every stored gRPC
 * URI against this machine's own names and addresses. The probe result is static and shared across
 * requests, guarded by a one-slot semaphore so concurrent calls queue and reuse one result for 30
 * seconds. Errors from listing processes, connecting to the port or looking up names are swallowed
 * and count as not found.
 */
using System.Diagnostics;
using System.Net.Sockets;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// Detect returns this object. Detected is the OR of ProcessFound and PortOpen, and Registered is
/// worked out separately from the stored instances.
/// </summary>
public class LocalCoreDetectionDto
{
    public bool Detected { get; set; }
    public bool Registered { get; set; }
    public bool ProcessFound { get; set; }
    public bool PortOpen { get; set; }
    public string SuggestedAddress { get; set; } = null!;
    public string SuggestedName { get; set; } = null!;
}

/// <summary>
///     One-click registration of the Admin PC's own core.
///     The Manager looks for the process and for the standard local listener.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
public class LocalCoreController : ControllerBase
{
    private readonly AppDbContext context;

    private static readonly string[] ProcessNames = { "AtherCore", "AtherAudioEngine" };
    /// <summary>
    /// This field is null until the first probe, then holds the time and both results of the last
    /// one.
    /// </summary>
    private static (DateTimeOffset At, bool Process, bool Port)? _probe;
    /// <summary>
    /// A single slot means one probe runs at a time, and waiting callers then find the fresh cache
    /// entry.
    /// </summary>
    private static readonly SemaphoreSlim Gate = new(1, 1);

    public LocalCoreController(AppDbContext context) => this.context = context;

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet]
    public async Task<ActionResult<LocalCoreDetectionDto>> Detect(CancellationToken cancellationToken)
    {
        // The same fixed port is both probed and offered back in SuggestedAddress.
        const int port = 50051;

        (bool processFound, bool portOpen) = await Probe(port, cancellationToken);
        bool detected = processFound || portOpen;

        HashSet<string> localNames = LocalHostNames();
        // All URIs are loaded and matched in memory because IsLocal parses each one as a Uri.
        List<string> uris = await context.AtherInstance.AsNoTracking()
                                         .Select(i => i.GrpcUri)
                                         .ToListAsync(cancellationToken);
        bool registered = uris.Any(u => IsLocal(u, localNames));

        return new LocalCoreDetectionDto
        {
            Detected = detected,
            Registered = registered,
            ProcessFound = processFound,
            PortOpen = portOpen,
            SuggestedAddress = $"http://localhost:{port}",
            SuggestedName = Environment.MachineName
        };
    }

    private static async Task<(bool Process, bool Port)> Probe(int port, CancellationToken cancellationToken)
    {
        await Gate.WaitAsync(cancellationToken);
        try
        {
            // A result younger than 30 seconds is reused, negative ones included. For example,
            // after a probe at 0 s, a request at 20 s gets the cached answer and one at 31 s
            // probes again.
            if (_probe is { } cached && DateTimeOffset.UtcNow - cached.At < TimeSpan.FromSeconds(30))
                return (cached.Process, cached.Port);

            bool process = false;
            foreach (string name in ProcessNames)
            {
                try
                {
                    Process[] found = Process.GetProcessesByName(name);
                    // The OR keeps the flag true once any listed name has a running process.
                    process |= found.Length > 0;
                    // The Process objects are only needed for the count, so their handles are
                    // released at once.
                    foreach (Process p in found) p.Dispose();
                }
                catch
                {
                    // Access denied for another session's process. Not a detection failure.
                }
            }

            bool portOpen = false;
            try
            {
                using var client = new TcpClient();
                using var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                // The linked source lets either the 600 ms limit or the request's own cancellation
                // abort the connect.
                timeout.CancelAfter(TimeSpan.FromMilliseconds(600));
                await client.ConnectAsync(System.Net.IPAddress.Loopback, port, timeout.Token);
                portOpen = client.Connected;
            }
            catch
            {
                // Nothing listening, or the connect timed out. The common case.
            }

            // The cache is written even when both results are false, so a core that starts later
            // is only seen after the entry expires.
            _probe = (DateTimeOffset.UtcNow, process, portOpen);
            return (process, portOpen);
        }
        finally
        {
            // Releasing in finally keeps an exception from leaving the gate held and blocking
            // every later probe.
            Gate.Release();
        }
    }

    private static HashSet<string> LocalHostNames()
    {
        // The comparison ignores case, and IPv6 loopback appears both bare and bracketed so either
        // form of a URI host matches.
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "localhost", "127.0.0.1", "::1", "[::1]", Environment.MachineName
        };

        try
        {
            // If the lookup throws, names added before the failure stay in the set along with the
            // fixed entries.
            names.Add(System.Net.Dns.GetHostName());
            foreach (System.Net.NetworkInformation.NetworkInterface ni in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            foreach (System.Net.NetworkInformation.UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
                names.Add(ua.Address.ToString());
        }
        catch
        {
            // Name resolution unavailable. The loopback entries still cover the common case.
        }

        return names;
    }

    private static bool IsLocal(string uri, HashSet<string> localNames)
    {
        if (string.IsNullOrWhiteSpace(uri)) return false;
        // Relative or malformed URIs never count as local.
        if (!Uri.TryCreate(uri, UriKind.Absolute, out Uri? parsed)) return false;

        string host = parsed.Host.Trim('[', ']');
        return localNames.Contains(host) || localNames.Contains(parsed.Host) ||
               host.StartsWith("127.", StringComparison.Ordinal);
    }
}
