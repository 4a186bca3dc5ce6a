/*
 * Wraps the video device gRPC client with two unary calls, each using the base Deadline and the
 * caller's cancellation token. GetWebcams returns the webcams as a new List instead of the
 * protobuf repeated field.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services;

public class VideoDeviceGrpcService : BaseGrpcService
{
    private readonly VideoDeviceService.VideoDeviceServiceClient _client;

    public VideoDeviceGrpcService(GrpcChannel channel) : base(channel)
    {
        _client = new VideoDeviceService.VideoDeviceServiceClient(channel);
    }

    public async Task<GetVideoDevicesResponse> GetVideoDevices(CancellationToken cancellationToken)
    {
        return await _client.GetVideoDevicesAsync(new Empty(), deadline: Deadline, cancellationToken: cancellationToken);
    }

    public async Task<List<Webcam>> GetWebcams(CancellationToken cancellationToken)
    {
        GetWebcamsResponse response = await _client.GetWebcamsAsync(new Empty(), deadline: Deadline, cancellationToken: cancellationToken);
        // The spread copies the repeated field into a List, so callers can change it without
        // touching the response.
        return [.. response.Webcams];
    }
}
