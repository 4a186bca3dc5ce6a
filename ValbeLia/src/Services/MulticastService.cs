using System.Net;
using ValbeLia.Protos;

namespace ValbeLia.Services;

/// <summary>
/// A multicast fact as THIS node's running core observed it: one per inbound
/// stream whose source runs on a multicast (IP 224.0.0.0/4) address, with the core's
/// verdict on the join.
/// </summary>
/// <param name="SessionId">The session (instance) the observation belongs to.</param>
/// <param name="Address">The multicast address, e.g. "239.255.1.1".</param>
/// <param name="Joined">True only when the core reports it actually joined — never implied.</param>
/// <param name="JoinFailed">True when the core reports the join failed.</param>
public sealed record MulticastObservation(
    long SessionId,
    string Address,
    bool Joined,
    bool JoinFailed);

/// <summary>
/// One system network interface as the core reports it. The IP is an IP literal
/// (validated by the core in its config). <c>MulticastCapable</c> is null when the
/// element does not say — never false-by-absence.
/// </summary>
public sealed record MulticastInterfaceFact(
    string? Name,
    string? IpAddress,
    bool? MulticastCapable)
{
    /// <summary>The interface name, or its address when unnamed. Never null.</summary>
    public string Label => string.IsNullOrWhiteSpace(Name)
        ? IpAddress?.Trim() ?? "?"
        : Name.Trim();
}

/// <summary>The multicast risk kinds the HTTP multicast report names.</summary>
public enum MulticastRiskKind
{
    /// <summary>The chosen interface is known to lack multicast.</summary>
    Definite,
    /// <summary>A multicast address with no chosen interface on a host whose interfaces all lack multicast.</summary>
    NoInterface,
    /// <summary>A multicast address on a platform where multicast is known to need setup (cloud VPC).</summary>
    Likely,
}

/// <summary>
/// One multicast risk, for whichever surface this node serves to render it.
/// </summary>
public sealed record MulticastRisk(
    MulticastRiskKind Kind,
    string Address,
    string? Interface,
    string? Platform);

/// <summary>
/// The pure multicast judgement shared by every surface this node serves.
///
/// Inputs are the core's observed interface FACTS and this node's
/// own cloud-provider fact: NEVER a provider query. "Definitely no multicast" is
/// reported ONLY from an observed hard fact (a named interface the host demonstrably
/// lacks multicast on, or a multicast address with no capable interface on a host that
/// reports its interfaces all-incapable). Cloud/VPC risk is a labelled LIKELY, never a
/// verdict.
/// </summary>
public static class MulticastRisks
{
    /// <summary>
    /// The multicast-relevant cloud platform a node's discovery platform maps to, by
    /// base platform ("aws" / "azure" / "gcp"). Unknown platforms are
    /// null — never a guess.
    /// </summary>
    public static string? CloudPlatformOf(string? platform) => platform?.Trim().ToLowerInvariant() switch
    {
        "aws" => "aws",
        "azure" => "azure",
        "gcp" => "gcp",
        _ => null,
    };

    /// <summary>
    /// Assess one multicast address against a core's observed interfaces and this
    /// node's platform. Returns <c>null</c> when the address is not multicast or
    /// nothing is known (inconclusive is never an alert).
    /// </summary>
    public static MulticastRisk? Assess(
        string? address,
        string? interfaceText,
        string? defaultInterface,
        IReadOnlyList<MulticastInterfaceFact> interfaces,
        string? cloudPlatform)
    {
        if (!ConfigurationValidationService.IsMulticastText(address))
        {
            return null;
        }

        // The null-forgiving operator relies on the multicast check above having passed.
        var multicastAddress = address!.Trim();
        // An explicit interface wins, and whitespace-only text counts as unset. For example, "  "
        // with default "eth0" resolves to eth0.
        var effectiveInterface = string.IsNullOrWhiteSpace(interfaceText)
            ? defaultInterface
            : interfaceText;
        var match = FindInterface(interfaces, effectiveInterface);

        // Hard fact: the chosen interface is known to lack multicast.
        if (match is { MulticastCapable: false })
        {
            // Only an explicit false counts. Null capability means unknown and falls through to
            // the later checks.
            return new MulticastRisk(MulticastRiskKind.Definite, multicastAddress, match.Label, null);
        }

        // Hard fact: every visible interface lacks multicast, nothing is chosen.
        if (match is null && interfaces.Count > 0 && interfaces.All(i => i.MulticastCapable == false))
        {
            // Reached only when no interface matched and the list is non-empty. The Count check
            // matters because All is true on an empty list, so a core reporting no interfaces
            // would otherwise count as all-incapable. A single interface with unknown (null)
            // capability also blocks this verdict. A chosen reference that names no listed
            // interface also lands here.
            return new MulticastRisk(MulticastRiskKind.NoInterface, multicastAddress, null, null);
        }

        // Labelled likely: multicast needs setup in a cloud VPC.
        var cloud = CloudPlatformOf(cloudPlatform);
        // The cloud label applies even when the chosen interface is capable or unknown, because
        // neither hard fact fired. " AWS " maps to "aws", and any other platform yields no risk.
        return cloud is null ? null : new MulticastRisk(MulticastRiskKind.Likely, multicastAddress, null, cloud);
    }

    /// <summary>
    /// Resolve an interface reference (a name or an IP literal) to a fact, or null when
    /// nothing matches.
    /// </summary>
    public static MulticastInterfaceFact? FindInterface(
        IReadOnlyList<MulticastInterfaceFact> interfaces,
        string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        var trimmed = text.Trim();
        // Text that parses as an IP is matched only by parsed value, never by name. So "::1"
        // equals "0:0:0:0:0:0:0:1". Entries whose address does not parse are skipped.
        if (IPAddress.TryParse(trimmed, out var ip))
        {
            return interfaces.FirstOrDefault(i =>
                IPAddress.TryParse(i.IpAddress?.Trim(), out var a) && ip.Equals(a));
        }

        // Names match trimmed and case-insensitive. With duplicate names, the first listed entry
        // wins.
        return interfaces.FirstOrDefault(i =>
            string.Equals(i.Name?.Trim(), trimmed, StringComparison.OrdinalIgnoreCase));
    }
}

/// <summary>
/// Multicast fact capture: THIS node's running core reports the multicast groups it
/// joined for each active inbound stream whose remote address is on a multicast range.
/// Reads the core's <c>GetInboundAudioStreams</c> answer; descriptive, never an alert.
/// </summary>
public sealed class CoreMulticastObservationSource : IMulticastObservationSource
{
    /// <summary>
    /// The per-call deadline: the observation gates nothing, so a short deadline
    /// keeps it from hanging.
    /// </summary>
    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(3);

    private readonly AtherInstanceManager _instances;

    public CoreMulticastObservationSource(AtherInstanceManager instances)
    {
        _instances = instances;
    }

    public async Task<IReadOnlyList<MulticastObservation>> ObserveAsync(
        long instanceId,
        CancellationToken ct)
    {
        // Operable means: running AND the core RPC works. Any other state yields
        // no observations rather than a failure.
        var running = _instances.GetStatuses().Any(s => s.Key == instanceId && s.Value);
        // All three conditions must hold. A missing client yields an empty list rather than an
        // error.
        if (!running || !_instances.IsOperable(instanceId) ||
            _instances.GetClient(instanceId) is not { } client)
        {
            return Array.Empty<MulticastObservation>();
        }

        try
        {
            // On the deadline, WaitAsync stops waiting and throws TimeoutException, which the
            // general catch turns into no observations.
            var streams = await client.GetInboundAudioStreams().WaitAsync(Timeout, ct);
            return FromInboundStreams(streams);
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            // Only the caller's own cancellation propagates. Cancellations from any other source
            // are swallowed below.
            throw;
        }
        catch (Exception)
        {
            // Deadline elapsed or any other failure: no observation rather than a
            // failure the caller must handle.
            return Array.Empty<MulticastObservation>();
        }
    }

    /// <summary>
    /// Inbound streams whose source runs on a multicast address, mapped to the core's
    /// observed facts. Pure (unit-testable): the flags are copied verbatim — never
    /// implied from the address.
    /// </summary>
    public static IReadOnlyList<MulticastObservation> FromInboundStreams(
        IEnumerable<InboundAudioStream> streams)
    {
        // The pattern proves RemoteAddress and LiveStatus non-null, so the projection reads them
        // without further checks. Joined and JoinFailed are copied independently, so both may be
        // false.
        return [.. streams
            .Where(s => s.RemoteAddress?.LiveStatus is { Multicast: true })
            .Select(s => new MulticastObservation(
                SessionId: s.SessionId,
                Address: s.RemoteAddress.IpAddress,
                Joined: s.RemoteAddress.LiveStatus.MulticastJoined,
                JoinFailed: s.RemoteAddress.LiveStatus.Errors.Contains(
                    RemoteConnectionError.MulticastJoinFailed)))];
    }
}
