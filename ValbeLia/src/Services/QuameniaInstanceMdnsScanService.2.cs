using Microsoft.Extensions.Logging;
using ValbeLia.WebServer.Models;
using ValbeLia.WebServer.Services;
using Zeroconf;

namespace ValbeLia.Services;

/// <summary>
/// Periodically browses the local network over mDNS for Quamenia Core instances and broadcasts
/// the results to WebSocket clients.
/// </summary>
public class QuameniaInstanceMdnsScanService
{
	/// <summary>
	/// The trailing dot is the fully qualified form; the scan loop retries without it.
	/// </summary>
	private const string QuameniaCoreServiceType = "_quamenia-core._tcp.local.";

	// Wait between scans
	private static readonly TimeSpan ScanInterval = TimeSpan.FromSeconds(10);

	// Per-resolve window (how long we listen per batch); we run a new request on each interval
	private static readonly TimeSpan ResolveScanTime = TimeSpan.FromSeconds(10);

	private readonly ILogger<QuameniaInstanceMdnsScanService> _logger;
	private readonly WebsocketsService _websockets;
	private CancellationTokenSource? _scanCts;
	private Task? _scanTask;
	private readonly object _lock = new();
	/// <summary>
	/// Replaced whole on each scan, never changed in place, so readers without the lock see a
	/// complete list.
	/// </summary>
	private volatile List<QuameniaInstanceMdnsDto> _lastDiscovered = [];

	public QuameniaInstanceMdnsScanService(
		ILogger<QuameniaInstanceMdnsScanService> logger,
		WebsocketsService websockets)
	{
		_logger = logger;
		_websockets = websockets;
	}

	/// <summary>
	/// Whether the periodic mDNS scan is currently running.
	/// </summary>
	public bool IsScanning
	{
		get
		{
			lock (_lock)
			{
				// A loop that ended, through cancellation or otherwise, counts as not scanning, so
				// StartScan may begin a new one.
				return _scanTask != null && !_scanTask.IsCompleted;
			}
		}
	}

	/// <summary>
	/// Last set of discovered Quamenia instances from mDNS (empty if none or not scanned yet).
	/// </summary>
	public IReadOnlyList<QuameniaInstanceMdnsDto> GetLastDiscovered() => _lastDiscovered;

	/// <summary>
	/// Start the periodic mDNS scan. If already running, does nothing. Results broadcast via WebSocket.
	/// </summary>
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
			// The loop runs without being awaited; its errors are caught and logged inside it.
			_scanTask = RunScanLoopAsync(_scanCts.Token);
			_logger.LogInformation("mDNS scan started for {ServiceType}", QuameniaCoreServiceType);
		}
	}

	/// <summary>
	/// Stop the periodic mDNS scan. No result broadcasts after this.
	/// </summary>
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
				// Cancelling also ends a pending resolve or delay, which makes the loop exit
				// before another broadcast.
				_scanCts.Cancel();
			}
			catch (ObjectDisposedException)
			{
				// Ignore
			}

			// The token source is dropped without being disposed; a new start makes its own.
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
				// Each pass takes a resolve window of about ten seconds plus retries, followed by
				// a ten-second wait, so results arrive roughly every twenty seconds or more.
				var hosts = await ZeroconfResolver.ResolveAsync(
					QuameniaCoreServiceType,
					scanTime: ResolveScanTime,
					retries: 2,
					retryDelayMilliseconds: 2000,
					cancellationToken: cancellationToken);

				// Retry without trailing dot in case standard Zeroconf/Bonjour expect "_quamenia-core._tcp.local"
				if (hosts.Count == 0 && QuameniaCoreServiceType.EndsWith(".", StringComparison.Ordinal))
				{
					var typeWithoutDot = QuameniaCoreServiceType.TrimEnd('.');
					var hosts2 = await ZeroconfResolver.ResolveAsync(
						typeWithoutDot,
						scanTime: ResolveScanTime,
						retries: 2,
						retryDelayMilliseconds: 2000,
						cancellationToken: cancellationToken);
					
					// The second result replaces the first even when it is also empty, so an empty
					// list is still broadcast.
					hosts = hosts2;
				}

				var discovered = MapToDtos(hosts);
				// The stored list is replaced before broadcasting, so a client that asks
				// afterwards sees the same set.
				_lastDiscovered = discovered;
				await _websockets.BroadcastMessage(WebSocketChannel.QuameniaInstancesMdns, discovered);
			}
			catch (OperationCanceledException)
			{
				// Cancellation leaves the loop quietly; any other failure is logged and the next
				// pass still runs.
				break;
			}
			catch (Exception ex)
			{
				_logger.LogWarning(ex, "mDNS resolve failed for {ServiceType}", QuameniaCoreServiceType);
			}

			try
			{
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
			// One entry per advertised service, so a host with several services appears several
			// times.
			foreach (var service in host.Services.Values)
			{
				var instanceName = GetInstanceName(service.ServiceName ?? service.Name);
				// Falls back to the first address, or to an empty string when the host reports
				// none.
				var ip = host.IPAddress ?? host.IPAddresses?.FirstOrDefault() ?? "";
				var displayName = host.DisplayName ?? host.Id ?? "";
				list.Add(new QuameniaInstanceMdnsDto
				{
					InstanceName = instanceName,
					HostName = displayName,
					Port = service.Port,
					IpAddress = ip,
				});
			}
		}

		return list;
	}

	private static string GetInstanceName(string? serviceName)
	{
		if (string.IsNullOrEmpty(serviceName)) return "Quamenia Core";
		// "Office._quamenia-core._tcp.local." gives "Office"; a name that starts with the type (i =
		// 0) or lacks it is returned whole.
		var i = serviceName.IndexOf("._quamenia-core.", StringComparison.OrdinalIgnoreCase);
		return i > 0 ? serviceName[..i].Trim() : serviceName;
	}

}
