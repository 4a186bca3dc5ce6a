// CoreStandIn: the web-user calls of the stand-in core beside the user and role lists - a
// password reset, the directory sign-in settings and remote mic kill, kept in memory. No panel
// session runs here, so a remote mic kill reaches no one; it is recorded. See Program.cs.
using System.Security.Cryptography;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class WebUserServiceImpl
{
    /// <summary>The user has to set a new password: the old one is gone and a new reset token is issued.</summary>
    public override Task<ResetWebUserResponse> ResetUser(ResetWebUserRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var user = state.Configuration.PanelUsers.FirstOrDefault(u => u.UserId == request.UserId);
            if (user == null)
                return Task.FromResult(new ResetWebUserResponse { UserData = request.UserData, Status = WebUserActionStatus.Fail,
                    Error = $"There is no user named '{request.UserId}'." });
            user.PasswordIsReset = true;
            user.PasswordHash = "";
            user.ResetToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            return Task.FromResult(new ResetWebUserResponse { UserData = request.UserData, Status = WebUserActionStatus.Success, ResetToken = user.ResetToken });
        }
    }

    public override Task<DirectoryConfig> GetDirectoryConfig(Empty request, ServerCallContext context)
    {
        lock (state.Gate) return Task.FromResult(state.WebPanelDirectory?.Clone() ?? new DirectoryConfig());
    }

    public override Task<SetDirectoryConfigResponse> SetDirectoryConfig(SetDirectoryConfigRequest request, ServerCallContext context)
    {
        lock (state.Gate) state.WebPanelDirectory = request.Config?.Clone();
        return Task.FromResult(new SetDirectoryConfigResponse { UserData = request.UserData, Status = WebUserActionStatus.Success });
    }

    public override Task<RemoteMicKillResponse> RemoteMicKill(RemoteMicKillRequest request, ServerCallContext context)
    {
        lock (state.Gate) state.RemoteMicKills.Add(request.Clone());
        return Task.FromResult(new RemoteMicKillResponse());
    }
}
