/*
 * Exposes the gRPC calls for listing, creating and revoking API keys. Each call hands its request
 * to one shared ApiKeysManager and wraps the manager's synchronous result in an already completed
 * task.
 */
using System.Net.Sockets;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using ValbeLia;
using ValbeLia.Data;
using ValbeLia.Protos;

public class ApiKeysServer : global::ValbeLia.Protos.ApiKeys.ApiKeysBase {
    private readonly ApiKeysManager _mgr;

    public ApiKeysServer(ApiKeysManager mgr) {
        _mgr = mgr;
    }

    /// <summary>
    /// The request is not read; the manager lists every cached key on its own.
    /// </summary>
    public override Task<ListApiKeysResponse> ListApiKeys(global::ValbeLia.Protos.ListApiKeysRequest request, ServerCallContext context) {
        return Task.FromResult(_mgr.ListApiKeys());
    }

    public override Task<CreateApiKeyResponse> CreateApiKey(CreateApiKeyRequest request, ServerCallContext context) {
        return Task.FromResult(_mgr.CreateApiKey(request));
    }

    public override Task<RevokeApiKeyResponse> RevokeApiKey(RevokeApiKeyRequest request, ServerCallContext context) {
        return Task.FromResult(_mgr.RevokeApiKey(request));
    }
}
