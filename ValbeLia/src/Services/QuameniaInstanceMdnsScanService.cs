/*
 * Runs a background loop that looks up Quamenia Core services over mDNS, keeps the latest result
 * for callers to read and pushes each result to websocket subscribers. StartScan and StopScan
 * guard the cancellation source and the running task with one lock, so a start while a loop is
 * still running is ignored. Each pass resolves the service type with its trailing dot and, only if
 * nothing answers, again without it. A failed pass is logged and retried after the wait, while
 * cancellation during a resolve or a wait ends the loop.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValbeLia.WebServer.Models;
using ValbeLia.WebServer.Services;
using Zeroconf;

namespace ValbeLia.Services;

/// <summary>
/// Periodically resolves mDNS (_quamenia-core._tcp.local) and broadcasts results over WebSocket.
/// </summary>
public class QuameniaInstanceMdnsScanService
{
    private const string QuameniaCoreServiceType = "_quamenia-core._tcp.local.";
    private static readonly TimeSpan ScanInterval = TimeSpan.FromSeconds(10);
    private static readonly TimeSpan ResolveScanTime = TimeSpan.FromSeconds(10);

    private readonly ILogger<QuameniaInstanceMdnsScanService> _logger;
    private readonly WebsocketsService _websockets;
    private CancellationTokenSource? _scanCts;
    private Task? _scanTask;
    private readonly object _lock = new();
    /// <summary>
    /// The loop swaps in a whole new list rather than changing the old one, so GetLastDiscovered
    /// can read it without taking the lock.
    /// </summary>
    private volatile List<QuameniaInstanceMdnsDto> _lastDiscovered = [];

    public QuameniaInstanceMdnsScanService(
        ILogger<QuameniaInstanceMdnsScanService> logger,
        WebsocketsService websockets
    )
    {
        _logger = logger;
        _websockets = websockets;
    }

    public bool IsScanning
    {
        get
        {
            lock (_lock)
            {
                // A finished task, including one ended by cancellation, reads as not scanning even
                // though the field still holds it.
                return _scanTask != null && !_scanTask.IsCompleted;
            }
        }
    }

    public IReadOnlyList<QuameniaInstanceMdnsDto> GetLastDiscovered() => _lastDiscovered;

    public void StartScan()
    {
        lock (_lock)
        {
            if (_scanTask != null && !_scanTask.IsCompleted)
            {
                _logger.LogInformation("mDNS scan already running.");
                return;
            }

            _scanCts = new CancellationTokenSource();
            // Not awaited: the loop runs until its token is cancelled, and it catches other
            // exceptions itself.
            _scanTask = RunScanLoopAsync(_scanCts.Token);
            _logger.LogInformation("mDNS scan started for {ServiceType}", QuameniaCoreServiceType);
        }
    }

    public void StopScan()
    {
        lock (_lock)
        {
            if (_scanCts == null)
            {
                _logger.LogInformation("mDNS scan was not running.");
                return;
            }

            try
            {
                // Cancelling wakes whichever await the loop is in, the resolve or Task.Delay, and
                // the loop leaves through its OperationCanceledException handlers.
                _scanCts.Cancel();
            }
            catch (ObjectDisposedException)
            {
                // Already disposed, ignore.
            }

            // With the source cleared, a second StopScan logs that no scan was running.
            _scanCts = null;
            _logger.LogInformation("mDNS scan stopped.");
        }
    }

    private async Task RunScanLoopAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                var hosts = await ZeroconfResolver.ResolveAsync(
                    QuameniaCoreServiceType,
                    scanTime: ResolveScanTime,
                    retries: 2,
                    retryDelayMilliseconds: 2000,
                    cancellationToken: cancellationToken
                );

                // Always true for the constant as written, so a pass that finds nothing spends two
                // resolves before it waits.
                if (hosts.Count == 0 && QuameniaCoreServiceType.EndsWith(".", StringComparison.Ordinal))
                {
                    var typeWithoutTrailing = QuameniaCoreServiceType.TrimEnd('.');
                    hosts = await ZeroconfResolver.ResolveAsync(
                        typeWithoutTrailing,
                        scanTime: ResolveScanTime,
                        retries: 2,
                        retryDelayMilliseconds: 2000,
                        cancellationToken: cancellationToken
                    );
                }

                var dtos = MapToDtos(hosts);
                // Published even when empty, so a Core that stops answering drops out of the next
                // snapshot and broadcast.
                _lastDiscovered = dtos;
                await _websockets.BroadcastMessage(WebSocketChannel.AtherInstancesMdns, dtos);
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "mDNS resolve failed for {ServiceType}", QuameniaCoreServiceType);
            }

            try
            {
                // The wait follows failures as well as successes, so a failing resolve is not
                // retried in a tight loop.
                await Task.Delay(ScanInterval, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }
    }

    private static List<QuameniaInstanceMdnsDto> MapToDtos(IReadOnlyList<IZeroconfHost> hosts)
    {
        var list = new List<QuameniaInstanceMdnsDto>();
        foreach (var host in hosts)
        {
            foreach (var service in host.Services.Values)
            {
                var instanceName = GetInstanceName(service.ServiceName ?? service.Name);
                // Uses the single reported address, then the first listed one, then an empty
                // string, so the entry never holds null.
                var ipAddress = host.IPAddress ?? host.IPAddresses?.FirstOrDefault() ?? "";
                list.Add(new QuameniaInstanceMdnsDto
                {
                    InstanceName = instanceName,
                    HostName = host.DisplayName ?? host.Id ?? "",
                    Port = service.Port,
                    IpAddress = ipAddress,
                });
            }
        }

        return list;
    }

    /// <summary>
    /// Instance name is everything before "._quamenia-core._tcp" (or similar), so "Gym Core._quamenia-core._tcp.local." -> "Gym Core".
    /// </summary>
    private static string GetInstanceName(string serviceName)
    {
        // Reached when both ServiceName and Name are missing or empty.
        if (string.IsNullOrEmpty(serviceName))
        {
            return "Quamenia Core";
        }

        var suffix = "._quamenia-core.";
        var idx = serviceName.IndexOf(suffix, StringComparison.OrdinalIgnoreCase);
        // An index of -1 (no suffix) or 0 (the name starts with it) keeps the whole name; "Gym
        // Core._quamenia-core._tcp.local." finds the suffix at 8 and gives "Gym Core".
        if (idx <= 0)
        {
            return serviceName;
        }

        return serviceName.Substring(0, idx).Trim();
    }
}
