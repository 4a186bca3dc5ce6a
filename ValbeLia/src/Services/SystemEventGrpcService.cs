using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services;

/// <summary>
/// gRPC client wrapper for the system event module (<c>SystemEventService</c>).
/// </summary>
public class SystemEventGrpcService : BaseGrpcService {
    private readonly ValbeLia.Protos.SystemEventService.SystemEventServiceClient _client;

    public SystemEventGrpcService ( GrpcChannel channel ) : base ( channel ) {
        _client = new ValbeLia.Protos.SystemEventService.SystemEventServiceClient ( _channel );
    }

    /// <summary>
    /// Streams system events of all severities after <paramref name="replayAfterSequence"/>; the call runs without a
    /// deadline until the <paramref name="cancellationToken"/> is cancelled or the stream ends.
    /// </summary>
    public AsyncServerStreamingCall<SystemEvent> StreamSystemEvents ( ulong replayAfterSequence, string bootId, CancellationToken cancellationToken ) =>
        _client.StreamSystemEvents (
            new StreamSystemEventsRequest {
                MinSeverity = SystemEventSeverity.Unspecified,
                ReplayAfterSequence = replayAfterSequence,
                BootId = bootId,
            },
            cancellationToken: cancellationToken );

    /// <summary>Gets the recent events of all severities (min_severity unspecified = all).</summary>
    public async Task<GetRecentEventsResponse> GetRecentEvents ( CancellationToken cancellationToken ) {
        try {
            return await _client.GetRecentEventsAsync (
                new GetRecentEventsRequest { MinSeverity = SystemEventSeverity.Unspecified, Limit = 0 },
                cancellationToken: cancellationToken );
        }
        catch ( RpcException ex ) {
            HandleRpcException ( ex );
            throw;
        }
    }
}
