// CoreStandIn: the stand-in core's AuthService - it runs without gRPC authentication (mode OFF),
// so the server sends it no keys. See Program.cs.
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed class AuthServiceImpl(CoreState state) : AuthService.AuthServiceBase
{
    public override Task<AuthStatus> GetAuthStatus(Empty request, ServerCallContext context) =>
        Task.FromResult(new AuthStatus { Mode = GrpcAuthMode.Off, CoreId = state.CoreId, Tls = false });
}
