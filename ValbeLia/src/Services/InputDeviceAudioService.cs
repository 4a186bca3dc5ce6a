using Grpc.Core;
using Grpc.Net.Client;
using Google.Protobuf.WellKnownTypes;
using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.Services
{
    /// <summary>
    /// Wraps the input device audio gRPC client; the fully qualified client name is needed because
    /// this class shares its name with the generated service.
    /// </summary>
    public class InputDeviceAudioService : BaseGrpcService
    {
        private readonly ValbeLia.Protos.InputDeviceAudioService.InputDeviceAudioServiceClient _client;

        public InputDeviceAudioService(GrpcChannel channel) : base(channel)
        {
            _client = new ValbeLia.Protos.InputDeviceAudioService.InputDeviceAudioServiceClient(_channel);
        }

        public async Task<List<AudioActionStatus>> AddInputDeviceAudioStreams(List<InputDeviceAudioStream> inputStreams)
        {
            // Every request here sends UserData 0.
            var request = new AddInputDeviceAudioStreamsRequest
            {
                UserData = 0,
                InputStreams = { inputStreams }
            };

            try
            {
                var response = await Task.FromResult(_client.AddInputDeviceAudioStreams(request));
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                // The base handler runs first, then the bare throw rethrows the same RpcException.
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// The signed ids are cast unchecked to uint, as the other wrappers do.
        /// </summary>
        public async Task<List<AudioActionStatus>> RemoveInputDeviceAudioStreams(List<int> sessionIds)
        {
            var request = new RemoveInputDeviceAudioStreamsRequest
            {
                UserData = 0,
                SessionIds = { sessionIds.Select(id => (uint)id) }
            };

            try
            {
                var response = await Task.FromResult(_client.RemoveInputDeviceAudioStreams(request));
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<InputDeviceAudioStream>> GetInputDeviceAudioStreams()
        {
            try
            {
                var response = await Task.FromResult(_client.GetInputDeviceAudioStreams(new Empty()));
                return response.Streams.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<InputAudioDevice>> GetInputAudioDevices()
        {
            try
            {
                var response = await Task.FromResult(_client.GetInputAudioDevices(new Empty()));
                // ToList copies the repeated field into a new list.
                return response.Devices.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// The level is checked against the gain limits before any request is built; the level the
        /// server reports back is returned.
        /// </summary>
        public async Task<int> AdjustInputMasterVolume(int dbLevel)
        {
            // An out-of-range level throws here, so it never reaches the server and
            // HandleRpcException never sees it.
            GainLimits.EnsureValid(nameof(dbLevel), dbLevel);
            var request = new AdjustInputMasterVolumeRequest
            {
                UserData = 0,
                DbLevel = dbLevel
            };

            try
            {
                var response = await Task.FromResult(_client.AdjustInputMasterVolume(request));
                return response.DbLevel;
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }
    }
}
