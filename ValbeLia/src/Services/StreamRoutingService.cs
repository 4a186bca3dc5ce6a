/*
 * Wraps the generated stream-routing gRPC client, which adds and removes incoming and outgoing
 * audio streams and maps them onto one another. Each method copies its arguments into a request
 * message, awaits one unary call and turns the repeated field of the reply into a List. None of
 * these calls passes a deadline or a cancellation token. Any RpcException goes to the base class's
 * HandleRpcException and is then rethrown, so callers still see it.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services;

/// <summary>
/// The wrapper has the same name as the generated service class, which is why the client type is
/// written with its full namespace.
/// </summary>
public class StreamRoutingService : BaseGrpcService {
    private readonly ValbeLia.Protos.StreamRoutingService.StreamRoutingServiceClient _client;

    /// <summary>
    /// The client is built on the channel kept by the base class.
    /// </summary>
    public StreamRoutingService ( GrpcChannel channel ) : base ( channel ) {
        _client = new ValbeLia.Protos.StreamRoutingService.StreamRoutingServiceClient ( _channel );
    }

    /// <summary>
    /// The request is filled with AddRange on its repeated Streams field.
    /// </summary>
    public async Task<List<AudioActionStatus>> AddIncomingStreams ( List<IncomingStream> streams, int userData ) {
        var request = new AddIncomingStreamsRequest () { UserData = userData };
        request.Streams.AddRange ( streams );

        try {
            var response = await _client.AddIncomingStreamsAsync ( request );
            // The reply's Status entries are returned as a List, one AudioActionStatus per
            // returned entry.
            return response.Status.ToList ( );
        }
        catch ( RpcException ex ) {
            HandleRpcException ( ex );
            throw;
        }
    }

    /// <summary>
    /// Streams are removed by their uint ids, not by the IncomingStream messages used to add them.
    /// </summary>
    public async Task<List<AudioActionStatus>> RemoveIncomingStreams ( List<uint> streamIds, int userData ) {
        var request = new RemoveIncomingStreamsRequest () { UserData = userData };
        request.StreamIds.AddRange ( streamIds );

        try {
            var response = await _client.RemoveIncomingStreamsAsync ( request );
            return response.Status.ToList ( );
        }
        catch ( RpcException ex ) {
            HandleRpcException ( ex );
            throw;
        }
    }

    /// <summary>
    /// Takes no arguments: the request is an Empty message, and every incoming stream the service
    /// returns is copied into the List.
    /// </summary>
    public async Task<List<IncomingStream>> GetIncomingStreams () {
        try {
            var response = await _client.GetIncomingStreamsAsync ( new Google.Protobuf.WellKnownTypes.Empty () );
            return response.Streams.ToList ( );
        }
        catch ( RpcException ex ) {
            HandleRpcException ( ex );
            throw;
        }
    }

    /// <summary>
    /// The outgoing counterpart of AddIncomingStreams, with the same request pattern and status
    /// list.
    /// </summary>
    public async Task<List<AudioActionStatus>> AddOutgoingStreams ( List<OutgoingStream> streams, int userData ) {
        var request = new AddOutgoingStreamsRequest () { UserData = userData };
        request.Streams.AddRange ( streams );

        try {
            var response = await _client.AddOutgoingStreamsAsync ( request );
            return response.Status.ToList ( );
        }
        catch ( RpcException ex ) {
            HandleRpcException ( ex );
            throw;
        }
    }

    /// <summary>
    /// The outgoing counterpart of RemoveIncomingStreams, which also removes streams by id.
    /// </summary>
    public async Task<List<AudioActionStatus>> RemoveOutgoingStreams ( List<uint> streamIds, int userData ) {
        var request = new RemoveOutgoingStreamsRequest () { UserData = userData };
        request.StreamIds.AddRange ( streamIds );

        try {
            var response = await _client.RemoveOutgoingStreamsAsync ( request );
            return response.Status.ToList ( );
        }
        catch ( RpcException ex ) {
            HandleRpcException ( ex );
            throw;
        }
    }

    public async Task<List<OutgoingStream>> GetOutgoingStreams () {
        try {
            var response = await _client.GetOutgoingStreamsAsync ( new Google.Protobuf.WellKnownTypes.Empty () );
            return response.Streams.ToList ( );
        }
        catch ( RpcException ex ) {
            HandleRpcException ( ex );
            throw;
        }
    }

    /// <summary>
    /// All mappings go into one request, and the reply gives back status entries for it as a List.
    /// </summary>
    public async Task<List<AudioActionStatus>> ConfigureStreamRouting ( List<StreamChannelMapping> mappings, int userData ) {
        var request = new ConfigureStreamRoutingRequest () { UserData = userData };
        request.Mappings.AddRange ( mappings );

        try {
            var response = await _client.ConfigureStreamRoutingAsync ( request );
            return response.Status.ToList ( );
        }
        catch ( RpcException ex ) {
            HandleRpcException ( ex );
            throw;
        }
    }

    /// <summary>
    /// Only the mappings of the one outgoing stream named by outgoingStreamId are requested;
    /// userData is passed with it as in the other calls.
    /// </summary>
    public async Task<List<StreamChannelMapping>> GetStreamRouting ( uint outgoingStreamId, int userData ) {
        var request = new GetStreamRoutingRequest ()
        {
            UserData = userData,
            OutgoingStreamId = outgoingStreamId
        };

        try {
            var response = await _client.GetStreamRoutingAsync ( request );
            return response.Mappings.ToList ( );
        }
        catch ( RpcException ex ) {
            HandleRpcException ( ex );
            throw;
        }
    }
}
