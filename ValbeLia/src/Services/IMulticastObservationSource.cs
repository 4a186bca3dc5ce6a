namespace ValbeLia.Services;

/// <summary>
/// Where the validation reads which multicast groups a core has joined for its inbound streams.
/// </summary>
public interface IMulticastObservationSource
{
    Task<IReadOnlyList<MulticastObservation>> ObserveAsync(long instanceId, CancellationToken ct);
}
