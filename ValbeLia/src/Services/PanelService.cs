/*
 * Wraps the generated panel gRPC client so callers get plain statuses, lists and configurations
 * instead of protobuf responses. Every unary method follows one path: build the request with
 * UserData set to 0, call the synchronous stub, unwrap the field it needs, and on RpcException
 * pass the error to the base class's HandleRpcException before rethrowing. Repeated response
 * fields are copied into new Lists. The two streaming methods skip that handling and return the
 * live call object to the caller.
 */
using Google.Protobuf.WellKnownTypes;
using ValbeLia.Models;
using ValbeLia.Protos;
using Grpc.Net.Client;

namespace ValbeLia.Services
{
    public class PanelService : BaseGrpcService
    {
        /// <summary>
        /// Created once in the constructor from the channel kept by the base class, and shared by
        /// every method here.
        /// </summary>
        private readonly Protos.PanelService.PanelServiceClient _client;

        public PanelService(GrpcChannel channel) : base(channel)
        {
            _client = new Protos.PanelService.PanelServiceClient(_channel);
        }

        public async Task<AudioActionStatus> SetPanelConfiguration(PanelConfiguration panelConfiguration)
        {
            var request = new SetPanelConfigurationRequest
            {
                UserData = 0,
                PanelConfiguration = panelConfiguration
            };

            try
            {
                // The synchronous stub blocks until the server answers, and Task.FromResult only
                // wraps the finished response. So this await completes at once and the method
                // never yields. Any RpcException is thrown by the stub itself, inside the try.
                var response = await Task.FromResult(_client.SetPanelConfiguration(request));
                return response.Status;
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                // If HandleRpcException returns, the bare throw rethrows the same RpcException
                // with its original stack trace, so callers still see the gRPC status code.
                throw;
            }
        }

        public async Task<List<AudioActionStatus>> SetPanelConfigurations(List<PanelConfiguration> panelConfigurations)
        {
            var request = new SetPanelConfigurationsRequest
            {
                UserData = 0
            };
            // Protobuf repeated fields are getter-only, so the list is appended with AddRange. An
            // empty list sends a request with no configurations.
            request.PanelConfiguration.AddRange(panelConfigurations);

            try
            {
                var response = await Task.FromResult(_client.SetPanelConfigurations(request));
                // One status per returned entry, in the order the server sends them. Nothing here
                // matches them against the input list.
                return response.Status.ToList();
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<AudioActionStatus>> RemovePanelConfigurations(List<int> panelIds)
        {
            var request = new RemovePanelConfigurationsRequest
            {
                UserData = 0
            };
            // Ids are sent in the given order, duplicates included.
            request.PanelIds.AddRange(panelIds);

            try
            {
                var response = await Task.FromResult(_client.RemovePanelConfigurations(request));
                return response.Status.ToList();
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<PanelConfiguration> GetPanelConfiguration(int panelId)
        {
            var request = new GetPanelConfigurationRequest
            {
                UserData = 0,
                PanelId = panelId
            };

            try
            {
                var response = await Task.FromResult(_client.GetPanelConfiguration(request));
                // Returns the field as received. If the server leaves it unset this is null, since
                // protobuf message fields default to null.
                return response.PanelConfiguration;
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<PanelConfiguration> GetPanelConfigurationByName(string panelName)
        {
            var request = new GetPanelConfigurationByNameRequest
            {
                UserData = 0,
                PanelName = panelName
            };

            try
            {
                var response = await Task.FromResult(_client.GetPanelConfigurationByName(request));
                return response.PanelConfiguration;
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<PanelConfiguration>> GetPanelConfigurations()
        {
            var request = new GetPanelConfigurationsRequest
            {
                UserData = 0
            };

            try
            {
                var response = await Task.FromResult(_client.GetPanelConfigurations(request));
                return response.PanelConfiguration.ToList();
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<AudioActionStatus> ChangeKeyState(int panelId, uint keyPosition, ActivationAction activation)
        {
            var request = new ChangeKeyStateRequest
            {
                UserData = 0,
                PanelId = panelId,
                KeyPosition = keyPosition,
                Activation = activation
            };

            try
            {
                var response = await Task.FromResult(_client.ChangeKeyState(request));
                return response.Status;
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<AudioActionStatus> ChangeKeyVolume(int panelId, uint keyPosition, int dbGain)
        {
            // dbGain goes through GainLimits.EnsureValid before the request is built.
            // ChangeKeyState has no such step, and panel id and key position are sent unchecked.
            GainLimits.EnsureValid(nameof(dbGain), dbGain);
            var request = new ChangeKeyVolumeRequest
            {
                UserData = 0,
                PanelId = panelId,
                KeyPosition = keyPosition,
                DbGain = dbGain
            };

            try
            {
                var response = await Task.FromResult(_client.ChangeKeyVolume(request));
                return response.Status;
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<PanelConfiguration> GetMyPanelConfiguration()
        {
            // No panel id is sent because the request is an empty message, so which panel comes
            // back is decided on the server side.
            var request = new Empty();

            try
            {
                var response = await Task.FromResult(_client.GetMyPanelConfiguration(request));
                return response.PanelConfiguration;
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        // Streaming methods
        public Grpc.Core.AsyncServerStreamingCall<StreamPanelConfigurationResponse> StreamPanelConfiguration(int panelId)
        {
            var request = new StreamPanelConfigurationRequest
            {
                PanelId = panelId
            };
            // Starts the server stream without UserData or a try/catch. RPC failures here never
            // reach HandleRpcException. The caller reads ResponseStream and disposes the call.
            return _client.StreamPanelConfiguration(request);
        }

        public Grpc.Core.AsyncServerStreamingCall<StreamPanelKeyChangeResponse> StreamKeyChanges(int panelId)
        {
            var request = new StreamPanelKeyChangeRequest
            {
                PanelId = panelId
            };
            // Same pattern as StreamPanelConfiguration, for key change events on one panel.
            return _client.StreamKeyChanges(request);
        }
    }
}
