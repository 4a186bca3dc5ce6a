/*
 * Client for a link-test gRPC service built on the channel held by BaseGrpcService. It offers one
 * bidirectional streaming call that runs a test and two unary calls that build and list reports.
 * The unary calls set their own deadlines and send an RpcException to HandleRpcException before
 * rethrowing it. The streaming call has no deadline and does no exception handling.
 */
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;
using System.Threading;

namespace ValbeLia.Services
{
    public class LinkTestGrpcService : BaseGrpcService
    {
        /// <summary>
        /// Service path prefix in the `package.Service/` form, onto which a method name is
        /// appended.
        /// </summary>
        public const string Rpc = "audio_worker.LinkTestService/";
        private readonly LinkTestService.LinkTestServiceClient _client;

        public LinkTestGrpcService(GrpcChannel channel) : base(channel)
        {
            _client = new LinkTestService.LinkTestServiceClient(_channel);
        }

        /// <summary>
        /// Returns the live duplex call without awaiting it. The caller owns its request and
        /// response streams and its disposal, and only the token can end it early.
        /// </summary>
        public AsyncDuplexStreamingCall<LinkTestCommand, LinkTestUpdate> Run(CancellationToken cancellationToken)
        {
            return _client.RunLinkTest(cancellationToken: cancellationToken);
        }

        public async Task<BuildLinkTestReportResponse> BuildReport(BuildLinkTestReportRequest request, CancellationToken cancellationToken)
        {
            try
            {
                // The 30-second deadline is measured from the moment the call starts.
                return await _client.BuildLinkTestReportAsync(request, deadline: DateTime.UtcNow.AddSeconds(30), cancellationToken: cancellationToken);
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                // Plain `throw` keeps the original RpcException and stack after the shared handler
                // has seen it.
                throw;
            }
        }

        public async Task<GetLinkTestReportsResponse> GetReports(uint limit, CancellationToken cancellationToken)
        {
            try
            {
                // The limit is passed unchanged and has a shorter 10-second deadline than
                // BuildReport.
                return await _client.GetLinkTestReportsAsync(new GetLinkTestReportsRequest { Limit = limit }, deadline: DateTime.UtcNow.AddSeconds(10), cancellationToken: cancellationToken);
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }
    }
}
