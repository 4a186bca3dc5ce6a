// CoreStandIn: the stand-in core's AuthService - it runs without gRPC authentication (mode OFF),
// so it checks no keys; the keys the server creates are held, listed and revoked. See Program.cs.
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed class AuthServiceImpl(CoreState state) : AuthService.AuthServiceBase
{
    public override Task<AuthStatus> GetAuthStatus(Empty request, ServerCallContext context) =>
        Task.FromResult(new AuthStatus { Mode = GrpcAuthMode.Off, CoreId = state.CoreId, Tls = false });
    /// <summary>Keys are held, listed and revoked; the stand-in checks none of them (mode OFF).</summary>
    public override Task<CreateApiKeyResponse> CreateApiKey(CreateApiKeyRequest request, ServerCallContext context)
    {
        var info = new ApiKeyInfo { Id = Guid.NewGuid().ToString("N")[..12], Name = request.Name, Role = request.Role, CreatedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
        lock (state.Gate) state.ApiKeys.Add(info);
        return Task.FromResult(new CreateApiKeyResponse { UserData = request.UserData, Status = AudioActionStatus.Success, ApiKey = "ak_" + info.Id + "." + Guid.NewGuid().ToString("N"), Info = info });
    }

    public override Task<ListApiKeysResponse> ListApiKeys(Empty request, ServerCallContext context)
    {
        lock (state.Gate) return Task.FromResult(new ListApiKeysResponse { Keys = { state.ApiKeys.Select(k => k.Clone()) } });
    }

    public override Task<RevokeApiKeyResponse> RevokeApiKey(RevokeApiKeyRequest request, ServerCallContext context)
    {
        bool found;
        lock (state.Gate) found = state.ApiKeys.RemoveAll(k => k.Id == request.Id) > 0;
        return Task.FromResult(new RevokeApiKeyResponse { UserData = request.UserData, Status = found ? AudioActionStatus.Success : AudioActionStatus.Fail });
    }
}
