// Stand-in for the Zeroconf package, which no registry here serves: only the members the server
// calls (ZeroconfResolver.ResolveAsync, IZeroconfHost, IService), written from its callers. It does
// the real mDNS browse over Makaretu.Dns.Multicast: a PTR query for the service type, then the
// PTR, SRV, TXT, A and AAAA records that answer it within the scan time, grouped per host.
using System.Net.Sockets;
using Makaretu.Dns;

namespace Zeroconf;

/// <summary>One advertised service instance of a host.</summary>
public interface IService
{
    /// <summary>The instance label, e.g. "Gym Core".</summary>
    string Name { get; }

    /// <summary>The full instance name, e.g. "Gym Core._quamenia-core._tcp.local".</summary>
    string ServiceName { get; }

    int Port { get; }

    /// <summary>The TXT records of the instance, one dictionary per record.</summary>
    IReadOnlyList<IReadOnlyDictionary<string, string>> Properties { get; }
}

/// <summary>A host that answered a browse, with the services it advertises by full name.</summary>
public interface IZeroconfHost
{
    string Id { get; }

    string DisplayName { get; }

    /// <summary>The first address of the host (IPv4 first), or null.</summary>
    string? IPAddress { get; }

    IReadOnlyList<string> IPAddresses { get; }

    IReadOnlyDictionary<string, IService> Services { get; }
}

public static class ZeroconfResolver
{
    /// <summary>
    /// Browses the local network for <paramref name="protocol"/> (e.g. "_x._tcp.local.") for
    /// <paramref name="scanTime"/> (2 s when zero) and returns the hosts that answered. A query that
    /// cannot be sent is tried again up to <paramref name="retries"/> times.
    /// </summary>
    public static async Task<IReadOnlyList<IZeroconfHost>> ResolveAsync(
        string protocol,
        TimeSpan scanTime = default,
        int retries = 2,
        int retryDelayMilliseconds = 2000,
        CancellationToken cancellationToken = default)
    {
        if (scanTime <= TimeSpan.Zero)
            scanTime = TimeSpan.FromSeconds(2);
        var serviceType = new DomainName(protocol.TrimEnd('.'));

        var records = new List<ResourceRecord>();
        using var mdns = new MulticastService();
        mdns.AnswerReceived += (_, e) =>
        {
            lock (records)
            {
                records.AddRange(e.Message.Answers);
                records.AddRange(e.Message.AdditionalRecords);
            }
        };
        mdns.Start();
        try
        {
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    mdns.SendQuery(serviceType, type: DnsType.PTR);
                    break;
                }
                catch (Exception ex) when (ex is SocketException or InvalidOperationException && attempt < retries)
                {
                    await Task.Delay(retryDelayMilliseconds, cancellationToken);
                }
            }

            await Task.Delay(scanTime, cancellationToken);
        }
        finally
        {
            mdns.Stop();
        }

        lock (records)
            return Group(serviceType, records);
    }

    private static List<IZeroconfHost> Group(DomainName serviceType, List<ResourceRecord> records)
    {
        var instances = records.OfType<PTRRecord>()
            .Where(p => p.Name == serviceType)
            .Select(p => p.DomainName)
            .Distinct()
            .ToList();

        var hosts = new Dictionary<string, Host>(StringComparer.OrdinalIgnoreCase);
        foreach (var instance in instances)
        {
            var srv = records.OfType<SRVRecord>().FirstOrDefault(s => s.Name == instance);
            if (srv is null)
                continue;

            var target = srv.Target.ToString();
            if (!hosts.TryGetValue(target, out var host))
            {
                var addresses = records.OfType<AddressRecord>()
                    .Where(a => a.Name == srv.Target)
                    .OrderBy(a => a.Address.AddressFamily == AddressFamily.InterNetworkV6)
                    .Select(a => a.Address.ToString())
                    .Distinct()
                    .ToList();
                host = new Host(target, target.Split('.')[0], addresses);
                hosts[target] = host;
            }

            var properties = records.OfType<TXTRecord>()
                .Where(t => t.Name == instance)
                .Select(t => (IReadOnlyDictionary<string, string>)t.Strings
                    .Select(s => s.Split('=', 2))
                    .GroupBy(kv => kv[0], StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(g => g.Key, g => g.Last().Length > 1 ? g.Last()[1] : string.Empty,
                        StringComparer.OrdinalIgnoreCase))
                .ToList();

            var fullName = string.Join(".", instance.Labels);
            host.ServiceMap[fullName] = new Service(instance.Labels[0], fullName, srv.Port, properties);
        }

        return hosts.Values.Where(h => h.ServiceMap.Count > 0).Cast<IZeroconfHost>().ToList();
    }

    private sealed class Host(string id, string displayName, IReadOnlyList<string> addresses) : IZeroconfHost
    {
        public Dictionary<string, IService> ServiceMap { get; } = new(StringComparer.OrdinalIgnoreCase);
        public string Id => id;
        public string DisplayName => displayName;
        public string? IPAddress => addresses.FirstOrDefault();
        public IReadOnlyList<string> IPAddresses => addresses;
        public IReadOnlyDictionary<string, IService> Services => ServiceMap;
    }

    private sealed record Service(string Name, string ServiceName, int Port,
        IReadOnlyList<IReadOnlyDictionary<string, string>> Properties) : IService;
}
