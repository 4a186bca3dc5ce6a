/*
 * Turns each remote system operation on the generated gRPC client into a Task-returning method,
 * all sharing one client that the constructor builds over the base class's channel. Most unary
 * methods set a UTC deadline, either the two-minute ApplyDeadline or a SystemDeadlines value
 * through Deadline. They pass any RpcException through HandleRpcException and then rethrow it; the
 * expression-bodied methods do this through Call. Streaming methods hand the raw call to the
 * caller, while UploadDataFolder writes an archive as a client stream and then waits for the one
 * reply.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services;

public class SystemService : BaseGrpcService
{
    /// <summary>
    /// Built once in the constructor over the inherited _channel and reused by every method in the
    /// class.
    /// </summary>
    private readonly Protos.SystemService.SystemServiceClient _client;

    /// <summary>
    /// Shared by FullConfiguration and ApplyConfigurationChanges, which get a longer window than
    /// any SystemDeadlines value. It is added to DateTime.UtcNow each time a call starts, so every
    /// call gets a full two minutes.
    /// </summary>
    private static readonly TimeSpan ApplyDeadline = TimeSpan.FromMinutes(2);

    public SystemService(GrpcChannel channel) : base(channel)
    {
        _client = new(_channel);
    }

    public async Task<SystemActionStatus> ReinitializeSystem()
    {
        var emptyRequest = new Empty();

        try
        {
            // The generated synchronous method blocks this thread until the reply arrives.
            // Task.FromResult only wraps the finished response, so the await completes at once. No
            // deadline or cancellation token is passed.
            var response = await Task.FromResult(_client.ReinitializeSystem(emptyRequest));
            return response.Status;
        }
        catch (RpcException e)
        {
            // HandleRpcException runs first, then the bare throw rethrows the same RpcException
            // with its original stack trace, so callers still receive it.
            HandleRpcException(e);
            throw;
        }
    }
    
    public async Task<GetFullConfigurationResponse> GetFullConfiguration(CancellationToken cancellationToken)
    {
        var request = new GetFullConfigurationRequest();
        
        try
        {
            // The 15-second deadline is taken from UtcNow when the call starts, and the caller's
            // token is passed too; whichever comes first ends the call.
            var response = await _client.GetFullConfigurationAsync(request,
                deadline: DateTime.UtcNow.AddSeconds(15),
                cancellationToken: cancellationToken);
            return response;
        }
        catch (RpcException e)
        {
            HandleRpcException(e);
            throw;
        }
    }
    
    public async Task<SystemActionStatus> FullConfiguration(FullConfigurationRequest request)
    {
        try
        {
            // No cancellation token is passed, so once the request is sent it either completes or
            // runs out the two-minute ApplyDeadline.
            var response = await _client.FullConfigurationAsync(request,
                deadline: DateTime.UtcNow.Add(ApplyDeadline));
            return response.Status;
        }
        catch (RpcException e)
        {
            HandleRpcException(e);
            throw;
        }
    }

    public async Task<ApplyConfigurationChangesResponse> ApplyConfigurationChanges(
        ApplyConfigurationChangesRequest request)
    {
        try
        {
            // Unlike FullConfiguration, this returns the whole response rather than only its
            // Status.
            var response = await _client.ApplyConfigurationChangesAsync(request,
                deadline: DateTime.UtcNow.Add(ApplyDeadline));
            return response;
        }
        catch (RpcException e)
        {
            HandleRpcException(e);
            throw;
        }
    }

    /// <summary>
    /// Returns the live call with no try/catch, so an RpcException surfaces while the caller reads
    /// ResponseStream rather than here. The caller owns the call and must dispose it. No deadline
    /// is set, so the token is the only way to stop the stream from this side.
    /// </summary>
    public AsyncServerStreamingCall<GetHeartbeatStreamResponse> GetHeartbeatStream(CancellationToken cancellationToken)
    {
        var request = new Empty();
        return _client.GetHeartbeatStream(request, cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Follows the same pattern as GetHeartbeatStream: the caller owns and disposes the returned
    /// call.
    /// </summary>
    public AsyncServerStreamingCall<GetSystemInfoStreamResponse> GetSystemInfoStream(CancellationToken cancellationToken)
    {
        var request = new Empty();
        return _client.GetSystemInfoStream(request, cancellationToken: cancellationToken);
    }

    public async Task<GetNetworkInterfacesResponse> GetNetworkInterfaces()
    {
        var request = new GetNetworkInterfacesRequest { UserData = 0 };

        try
        {
            // Neither this call nor GetSystemVersion passes a deadline or cancellation token.
            var response = await _client.GetNetworkInterfacesAsync(request);
            return response;
        }
        catch (RpcException e)
        {
            HandleRpcException(e);
            throw;
        }
    }

    public async Task<GetSystemVersionResponse> GetSystemVersion()
    {
        var request = new Empty();
        
        try
        {
            var response = await _client.GetSystemVersionAsync(request);
            return response;
        }
        catch (RpcException e)
        {
            HandleRpcException(e);
            throw;
        }
    }
    
    public async Task<ServerInfo> GetServerInfo(CancellationToken cancellationToken)
    {
        var request = new Empty();

        try
        {
            // The 10-second deadline is shorter than GetFullConfiguration's 15 seconds.
            var response = await _client.GetServerInfoAsync(request,
                deadline: DateTime.UtcNow.AddSeconds(10),
                cancellationToken: cancellationToken);
            return response;
        }
        catch (RpcException e)
        {
            HandleRpcException(e);
            throw;
        }
    }

    /// <summary>
    /// Call receives a lambda, so the request is built and started inside its try block. The
    /// deadline is computed when the lambda runs, and any RpcException raised by starting the call
    /// or by awaiting ResponseAsync goes through HandleRpcException.
    /// </summary>
    public Task<GetWebPanelSettingsResponse> GetWebPanelSettings(CancellationToken cancellationToken)
        => Call(() => _client.GetWebPanelSettingsAsync(new GetWebPanelSettingsRequest(),
            deadline: Deadline(SystemDeadlines.ReadSeconds), cancellationToken: cancellationToken).ResponseAsync);

    public Task<WebPanelStatus> GetWebPanelStatus(CancellationToken cancellationToken)
        => Call(() => _client.GetWebPanelStatusAsync(new GetWebPanelStatusRequest(),
            deadline: Deadline(SystemDeadlines.ReadSeconds), cancellationToken: cancellationToken).ResponseAsync);

    public Task<WebPanelActionResponse> SetWebPanelSettings(WebPanelSettings settings, CancellationToken cancellationToken)
        => Call(() => _client.SetWebPanelSettingsAsync(new SetWebPanelSettingsRequest { Settings = settings },
            deadline: Deadline(SystemDeadlines.ActionSeconds), cancellationToken: cancellationToken).ResponseAsync);

    public Task<WebPanelActionResponse> SetWebPanelEnabled(bool enabled, CancellationToken cancellationToken)
        => Call(() => _client.SetWebPanelEnabledAsync(new SetWebPanelEnabledRequest { Enabled = enabled },
            deadline: Deadline(SystemDeadlines.ActionSeconds), cancellationToken: cancellationToken).ResponseAsync);

    /// <summary>
    /// The PEM strings are passed as-is. Protobuf string setters throw ArgumentNullException on
    /// null, and that is thrown inside Call; because it is not an RpcException, it skips
    /// HandleRpcException.
    /// </summary>
    public Task<WebPanelActionResponse> InstallWebPanelCertificates(string certificateChainPem, string privateKeyPem,
        string caCertificatesPem, CancellationToken cancellationToken)
        => Call(() => _client.InstallWebPanelCertificatesAsync(new InstallCertificatesRequest
            {
                CertificateChainPem = certificateChainPem,
                PrivateKeyPem = privateKeyPem,
                CaCertificatesPem = caCertificatesPem
            },
            deadline: Deadline(SystemDeadlines.ActionSeconds), cancellationToken: cancellationToken).ResponseAsync);

    /// <summary>
    /// Uses the 60-second GenerateCertificateSeconds deadline, double the 30 seconds the other
    /// certificate actions get.
    /// </summary>
    public Task<WebPanelActionResponse> GenerateWebPanelCertificates(GenerateCertificatesRequest request,
        CancellationToken cancellationToken)
        => Call(() => _client.GenerateWebPanelCertificatesAsync(request,
            deadline: Deadline(SystemDeadlines.GenerateCertificateSeconds), cancellationToken: cancellationToken).ResponseAsync);

    public Task<WebPanelActionResponse> ClearWebPanelCertificates(CancellationToken cancellationToken)
        => Call(() => _client.ClearWebPanelCertificatesAsync(new ClearWebPanelCertificatesRequest(),
            deadline: Deadline(SystemDeadlines.ActionSeconds), cancellationToken: cancellationToken).ResponseAsync);

    public Task<SetRpcPortResponse> SetRpcPort(int rpcPort, CancellationToken cancellationToken)
        => Call(() => _client.SetRpcPortAsync(new SetRpcPortRequest { RpcPort = rpcPort },
            deadline: Deadline(SystemDeadlines.ActionSeconds), cancellationToken: cancellationToken).ResponseAsync);

    /// <summary>
    /// Uses the 15-second TokenSeconds deadline. ConfirmResetToDefault takes a token string and
    /// gets the longer 60-second RestoreSeconds deadline.
    /// </summary>
    public Task<RequestResetToDefaultResponse> RequestResetToDefault(string reason,
        bool includeLicense, CancellationToken cancellationToken)
        => Call(() => _client.RequestResetToDefaultAsync(new RequestResetToDefaultRequest
            {
                Reason = reason,
                IncludeLicense = includeLicense
            },
            deadline: Deadline(SystemDeadlines.TokenSeconds), cancellationToken: cancellationToken).ResponseAsync);

    public Task<ConfirmResetToDefaultResponse> ConfirmResetToDefault(string token, CancellationToken cancellationToken)
        => Call(() => _client.ConfirmResetToDefaultAsync(new ConfirmResetToDefaultRequest { Token = token },
            deadline: Deadline(SystemDeadlines.RestoreSeconds), cancellationToken: cancellationToken).ResponseAsync);

    public Task<GetMyPublicIpResponse> GetMyPublicIp(CancellationToken cancellationToken)
        => Call(() => _client.GetMyPublicIpAsync(new GetMyPublicIpRequest(),
            deadline: Deadline(SystemDeadlines.ActionSeconds), cancellationToken: cancellationToken).ResponseAsync);

    /// <summary>
    /// Listing, planning, applying and removing source routes all share the 15-second PlanSeconds
    /// deadline.
    /// </summary>
    public Task<ListSourceRoutesResponse> ListSourceRoutes(CancellationToken cancellationToken)
        => Call(() => _client.ListSourceRoutesAsync(new ListSourceRoutesRequest(),
            deadline: Deadline(SystemDeadlines.PlanSeconds), cancellationToken: cancellationToken).ResponseAsync);

    public Task<SourceRouteResponse> PlanSourceRoute(string sourceAddress, string gateway,
        string peerAddress, CancellationToken cancellationToken)
        => Call(() => _client.PlanSourceRouteAsync(new PlanSourceRouteRequest
        {
            SourceAddress = sourceAddress,
            Gateway = gateway,
            PeerAddress = peerAddress
        }, deadline: Deadline(SystemDeadlines.PlanSeconds), cancellationToken: cancellationToken).ResponseAsync);

    public Task<SourceRouteResponse> ApplySourceRoute(string sourceAddress, string gateway,
        string peerAddress, string requestedBy, CancellationToken cancellationToken)
        => Call(() => _client.ApplySourceRouteAsync(new ApplySourceRouteRequest
        {
            SourceAddress = sourceAddress,
            Gateway = gateway,
            PeerAddress = peerAddress,
            RequestedBy = requestedBy
        }, deadline: Deadline(SystemDeadlines.PlanSeconds), cancellationToken: cancellationToken).ResponseAsync);

    public Task<RemoveSourceRouteResponse> RemoveSourceRoute(string sourceAddress,
        string requestedBy, CancellationToken cancellationToken)
        => Call(() => _client.RemoveSourceRouteAsync(new RemoveSourceRouteRequest
        {
            SourceAddress = sourceAddress,
            RequestedBy = requestedBy
        }, deadline: Deadline(SystemDeadlines.PlanSeconds), cancellationToken: cancellationToken).ResponseAsync);

    /// <summary>
    /// Like the other server streams, this returns the call undisposed and unwrapped, with only the
    /// token to stop it.
    /// </summary>
    public AsyncServerStreamingCall<DataFolderChunk> DownloadDataFolder(CancellationToken cancellationToken)
        => _client.DownloadDataFolder(new DownloadDataFolderRequest(), cancellationToken: cancellationToken);

    public async Task<UploadDataFolderResponse> UploadDataFolder(Stream archive,
        string sha256, bool removeSpeechModels, CancellationToken cancellationToken)
    {
        try
        {
            // The using declaration disposes the client-streaming call on every exit path,
            // including a read or write that throws.
            using var call = _client.UploadDataFolder(cancellationToken: cancellationToken);
            // The 64 KiB buffer is reused on every pass. ByteString.CopyFrom copies the bytes, so
            // the next read cannot alter a message already written.
            var buffer = new byte[64 * 1024];
            // This flag guarantees that at least one message is sent and that Sha256 and
            // SpeechModels go only on the first message.
            var first = true;
            while (true)
            {
                var read = await archive.ReadAsync(buffer.AsMemory(), cancellationToken);
                // After the first message, a zero-byte read ends the loop. ReadAsync may return
                // less than 64 KiB before the end: a 150 KiB archive might read 65536, 65536 and
                // 22528 bytes, sending three messages, then stop on the fourth read of 0.
                if (read <= 0 && !first) break;
                var chunk = new UploadDataFolderRequest { Data = Google.Protobuf.ByteString.CopyFrom(buffer, 0, read) };
                if (first && !string.IsNullOrEmpty(sha256)) chunk.Sha256 = sha256;
                if (first && removeSpeechModels) chunk.SpeechModels = SpeechModelsOnRestore.Remove;
                await call.RequestStream.WriteAsync(chunk, cancellationToken);
                first = false;
                // Only reached with read 0 on the first pass, when the archive is empty. That
                // single message then carries no data, only the metadata.
                if (read == 0) break;
            }
            // Closes the request stream, and only then reads the server's single reply.
            await call.RequestStream.CompleteAsync();
            return await call.ResponseAsync;
        }
        catch (RpcException e)
        {
            HandleRpcException(e);
            throw;
        }
    }

    /// <summary>
    /// Per-call deadlines, in seconds.
    /// </summary>
    private static class SystemDeadlines
    {
        /// <summary>
        /// For example, a call started at time t with Deadline(ReadSeconds) must finish by t + 10
        /// s.
        /// </summary>
        public const int ReadSeconds = 10;
        public const int ActionSeconds = 30;
        public const int GenerateCertificateSeconds = 60;
        public const int RestoreSeconds = 60;
        public const int TokenSeconds = 15;
        public const int PlanSeconds = 15;
    }

    /// <summary>
    /// Returns UTC because gRPC deadlines must be of DateTimeKind.Utc. The time is taken each time
    /// a call starts, not cached.
    /// </summary>
    private static DateTime Deadline(int seconds) => DateTime.UtcNow.AddSeconds(seconds);

    /// <summary>
    /// A generic form of the try/catch that the older methods write out by hand; T is the response
    /// message type that ResponseAsync produces.
    /// </summary>
    private async Task<T> Call<T>(Func<Task<T>> call)
    {
        try
        {
            return await call();
        }
        catch (RpcException e)
        {
            HandleRpcException(e);
            throw;
        }
    }
}
