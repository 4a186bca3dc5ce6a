// CoreStandIn: the stand-in core's AuthService - the keys the server creates are held, listed and
// revoked, and a confirmed restart is recorded. The auth mode, the caller and the controller are in
// AuthServiceControl.cs. See Program.cs.
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class AuthServiceImpl(CoreState state, AuthState auth) : AuthService.AuthServiceBase
{
    /// <summary>Keys are held, listed and revoked; the auth mode says whether calls need one.</summary>
    public override Task<CreateApiKeyResponse> CreateApiKey(CreateApiKeyRequest request, ServerCallContext context)
    {
        var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        var info = new ApiKeyInfo { Id = Guid.NewGuid().ToString("N")[..12], Name = request.Name, Role = request.Role, CreatedUnixMs = now,
            ExpiresUnixMs = request.LifetimeSeconds > 0 ? now + request.LifetimeSeconds * 1000 : 0 };
        var key = "ak_" + info.Id + "." + Guid.NewGuid().ToString("N");
        lock (state.Gate) state.ApiKeys.Add(info);
        lock (auth.Gate) auth.KeyOf[info.Id] = key;
        return Task.FromResult(new CreateApiKeyResponse { UserData = request.UserData, Status = AudioActionStatus.Success, ApiKey = key, Info = info });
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

    /// <summary>A restart is asked for, then confirmed with the token handed out; the stand-in
    /// records the confirmed restart's reason instead of restarting.</summary>
    public override Task<RequestRestartResponse> RequestRestart(RequestRestartRequest request, ServerCallContext context)
    {
        var token = Guid.NewGuid().ToString("N");
        lock (state.Gate) state.PendingRestart = (token, request.Reason);
        return Task.FromResult(new RequestRestartResponse { UserData = request.UserData, Status = AudioActionStatus.Success, Token = token, ExpiresUnixMs = DateTimeOffset.UtcNow.AddMinutes(1).ToUnixTimeMilliseconds() });
    }

    public override Task<ConfirmRestartResponse> ConfirmRestart(ConfirmRestartRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            if (state.PendingRestart is not { } pending || pending.Token != request.Token)
                return Task.FromResult(new ConfirmRestartResponse { UserData = request.UserData, Status = AudioActionStatus.Fail, Error = "No restart was asked for with this token." });
            state.PendingRestart = null;
            state.Restarts.Add(pending.Reason);
        }
        return Task.FromResult(new ConfirmRestartResponse { UserData = request.UserData, Status = AudioActionStatus.Success });
    }
}
