/*
 * Wraps the output device audio gRPC client. It adds and removes output device streams, attaches
 * remote channels to them and sets their levels, lists devices and streams, sets the master output
 * volume, and reads activator state either once or as a stream. Unary methods build a request,
 * make the blocking client call, await it through Task.FromResult, and copy the reply's repeated
 * field into a new List. An RpcException goes to the base class's HandleRpcException and is then
 * rethrown unchanged. UserData is fixed at 0 wherever a request carries it. Only
 * AdjustOutputMasterVolume checks its input locally, calling GainLimits.EnsureValid before
 * anything is sent.
 */
using Grpc.Core;
using Grpc.Net.Client;
using Google.Protobuf.WellKnownTypes;
using Serilog;
using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.Services
{
    public class OutputDeviceAudioService : BaseGrpcService
    {
        /// <summary>
        /// This class shares its name with the generated protobuf service, so the client type is
        /// fully qualified to select the one in ValbeLia.Protos.
        /// </summary>
        private readonly ValbeLia.Protos.OutputDeviceAudioService.OutputDeviceAudioServiceClient _client;

        public OutputDeviceAudioService(GrpcChannel channel) : base(channel)
        {
            _client = new ValbeLia.Protos.OutputDeviceAudioService.OutputDeviceAudioServiceClient(_channel);
        }

        /// <summary>
        /// Sends a request that carries only UserData, with no device list, and returns the
        /// per-item statuses from the reply.
        /// </summary>
        public async Task<List<OutputDeviceActionStatus>> AddOutputDeviceAudioStreams()
        {
            var request = new AddOutputDeviceAudioStreamsRequest
            {
                UserData = 0
            };
            try
            {
                // Blocks the calling thread until the reply arrives; the await then continues at
                // once on an already finished task.
                var response = await Task.FromResult(_client.AddOutputDeviceAudioStreams(request));
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                // A bare throw preserves the original RpcException and its stack trace after
                // HandleRpcException has handled it.
                throw;
            }
        }

        /// <summary>
        /// Every element of devices is copied into the request's repeated field. An empty list
        /// sends no devices and still returns whatever statuses the reply holds.
        /// </summary>
        public async Task<List<OutputDeviceActionStatus>> RemoveOutputDeviceAudioStreams(
            List<RemoveOutputDeviceAudio> devices)
        {
            var request = new RemoveOutputDeviceAudioStreamsRequest()
            {
                UserData = 0,
                Devices = { devices }
            };

            try
            {
                var response = await Task.FromResult(_client.RemoveOutputDeviceAudioStreams(request));
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Each association is copied into ChannelAssociations; a null list throws before the
        /// request is sent.
        /// </summary>
        public async Task<List<OutputDeviceActionStatus>> AddRemoteChannelsToOutputDeviceAudioStreams(
            List<RemoteChannelToOutputDeviceAudio> channelAssociations)
        {
            var request = new AddRemoteChannelsToOutputDeviceAudioStreamsRequest()
            {
                UserData = 0,
                ChannelAssociations = { channelAssociations }
            };

            try
            {
                var response = await Task.FromResult(_client.AddRemoteChannelsToOutputDeviceAudioStreams(request));
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Uses a removal element type distinct from the one the add method takes, placed in the
        /// same-named ChannelAssociations field of its own request.
        /// </summary>
        public async Task<List<OutputDeviceActionStatus>> RemoveRemoteChannelFromOutputDeviceAudioStreams(
            List<RemoveRemoteChannelFromOutputDeviceAudio> channelAssociations)
        {
            var request = new RemoveRemoteChannelFromOutputDeviceAudioStreamsRequest()
            {
                UserData = 0,
                ChannelAssociations = { channelAssociations }
            };

            try
            {
                var response = await Task.FromResult(_client.RemoveRemoteChannelFromOutputDeviceAudioStreams(request));
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Takes the same element type as AddRemoteChannelsToOutputDeviceAudioStreams but places
        /// the entries in the request's LevelAdjust field.
        /// </summary>
        public async Task<List<OutputDeviceActionStatus>> AdjustLevelOfRemoteChannelToOutputDeviceAudioStreams(
            List<RemoteChannelToOutputDeviceAudio> levelAdjust)
        {
            var request = new AdjustLevelOfRemoteChannelToOutputDeviceAudioStreamsRequest()
            {
                UserData = 0,
                LevelAdjust = { levelAdjust }
            };

            try
            {
                var response = await Task.FromResult(_client.AdjustLevelOfRemoteChannelToOutputDeviceAudioStreams(request));
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<OutputDeviceAudio>> GetOutputDeviceAudioStreams()
        {
            var request = new Google.Protobuf.WellKnownTypes.Empty();
            try
            {
                var response = await Task.FromResult(_client.GetOutputDeviceAudioStreams(request));
                return response.OutputDeviceAudio.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns every device's stream entry from the reply's DeviceStreams list as a new List,
        /// which is empty rather than null when the reply has none.
        /// </summary>
        public async Task<List<OutputDeviceAudioStreams>> GetRemoteChannelsToOutputDeviceAudioStreams()
        {
            var request = new Google.Protobuf.WellKnownTypes.Empty();
            try
            {
                var response =
                    await Task.FromResult(_client.GetRemoteChannelsToOutputDeviceAudioStreams(request));
                return response.DeviceStreams.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Wraps the device id in the Int32Value well-known type instead of a dedicated request
        /// message. It returns the reply's single DeviceStream, which protobuf leaves null when
        /// that field is unset.
        /// </summary>
        public async Task<OutputDeviceAudioStreams> GetRemoteChannelsToOutputDeviceAudioStream(int deviceId)
        {
            var request = new Int32Value { Value = deviceId };
            try
            {
                var response =
                    await Task.FromResult(_client.GetRemoteChannelsToOutputDeviceAudioStream(request));
                return response.DeviceStream;
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns a new List built from the reply's Devices; a repeated field is never null, so an
        /// empty reply yields an empty list.
        /// </summary>
        public async Task<List<OutputAudioDevice>> GetOutputAudioDevices()
        {
            var request = new Google.Protobuf.WellKnownTypes.Empty();
            try
            {
                var response = await Task.FromResult(_client.GetOutputAudioDevices(request));
                return response.Devices.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// GainLimits.EnsureValid runs before the request is built, so a level it rejects is never
        /// sent. The result is the DbLevel field of the reply, not the value passed in, so callers
        /// see what the server reports rather than an echo of their input.
        /// </summary>
        public async Task<int> AdjustOutputMasterVolume(int dbLevel)
        {
            GainLimits.EnsureValid(nameof(dbLevel), dbLevel);
            var request = new AdjustOutputMasterVolumeRequest
            {
                UserData = 0,
                DbLevel = dbLevel
            };
            try
            {
                var response = await Task.FromResult(_client.AdjustOutputMasterVolume(request));
                return response.DbLevel;
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the activators from a single request; StreamOutputDeviceAudioActivators sends
        /// the same request type as a stream.
        /// </summary>
        public async Task<List<OutputDeviceAudioActivator>> GetOutputDeviceAudioActivators()
        {
            var request = new GetOutputDeviceAudioActivatorsRequest
            {
                UserData = 0
            };
            try
            {
                var response = await Task.FromResult(_client.GetOutputDeviceAudioActivators(request));
                return response.Activators.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the open server-streaming call, which the caller owns and must read and dispose.
        /// Errors raised while reading are not passed to HandleRpcException.
        /// </summary>
        public AsyncServerStreamingCall<StreamOutputDeviceAudioActivatorsResponse> StreamOutputDeviceAudioActivators()
        {
            var request = new GetOutputDeviceAudioActivatorsRequest
            {
                UserData = 0
            };

            return _client.StreamOutputDeviceAudioActivators(request);
        }
    }
}
