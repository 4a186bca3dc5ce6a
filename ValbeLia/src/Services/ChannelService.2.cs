/*
 * Wraps the core's channel-label gRPC service, which sets and reads labeled audio channels, and
 * logs and rethrows RpcException through the base class.
 */
namespace ValbeLia.Services
{
    using System.Threading.Tasks;
    using ValbeLia.Protos;

    public class ChannelService : BaseGrpcService
    {
        private readonly Protos.ChannelService.ChannelServiceClient _client;

        public ChannelService(Grpc.Net.Client.GrpcChannel channel) : base(channel) { _client = new Protos.ChannelService.ChannelServiceClient(_channel); }

        public async Task<List<ChannelActionStatus>> SetChannelLabels(List<LabeledAudioChannel> channels)
        {
            // The initializer adds every channel from the list to the request.
            var request = new SetChannelLabelsRequest { UserData = 0, Channels = { channels } };
            try
            {
                // The blocking SetChannelLabels call finishes before Task.FromResult wraps its
                // response, so the await never yields and the calling thread waits for the server.
                var response = await Task.FromResult(_client.SetChannelLabels(request));
                return response.Status.ToList();
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<LabeledAudioChannel>> GetChannelLabels()
        {
            var request = new GetChannelLabelsRequest { UserData = 0 };
            try
            {
                // Uses the same blocking pattern, and the labels are copied into a new list.
                var response = await Task.FromResult(_client.GetChannelLabels(request));
                return response.Channels.ToList();
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }
    }
}
