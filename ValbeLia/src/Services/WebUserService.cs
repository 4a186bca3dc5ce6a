/*
 * Wraps the generated web-user gRPC client in task-returning methods for managing users, roles,
 * directory sign-in settings and panel sessions. Each method builds its request message (or Empty,
 * or passes the caller's request as is), starts the matching async RPC with the caller's
 * cancellation token, and hands the response task to Call. Most calls also carry a deadline taken
 * from Deadline. Call sends any RpcException to the base class's HandleRpcException and then
 * rethrows it.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services;

public class WebUserService : BaseGrpcService
{
    private readonly Protos.WebUserService.WebUserServiceClient _client;

    public WebUserService(GrpcChannel channel) : base(channel)
    {
        // The client is built once on the channel held by the base class and reused by every call
        // on this instance.
        _client = new Protos.WebUserService.WebUserServiceClient(_channel);
    }

    /// <summary>
    /// This is recomputed on each read, so every RPC gets 15 seconds counted from when Call runs
    /// its lambda, not from when the service was constructed.
    /// </summary>
    private static DateTime Deadline => DateTime.UtcNow.AddSeconds(15);

    public Task<GetWebUsersResponse> GetUsers(CancellationToken cancellationToken = default) =>
        Call(() => _client.GetUsersAsync(new Empty(), deadline: Deadline,
            cancellationToken: cancellationToken).ResponseAsync);

    public Task<GetWebRolesResponse> GetRoles(CancellationToken cancellationToken = default) =>
        Call(() => _client.GetRolesAsync(new Empty(), deadline: Deadline,
            cancellationToken: cancellationToken).ResponseAsync);

    public Task<CreateWebUserResponse> CreateUser(string userId, CancellationToken cancellationToken = default) =>
        Call(() => _client.CreateUserAsync(new CreateWebUserRequest { UserId = userId },
            deadline: Deadline, cancellationToken: cancellationToken).ResponseAsync);

    public Task<DeleteWebUserResponse> DeleteUser(string userId, CancellationToken cancellationToken = default) =>
        Call(() => _client.DeleteUserAsync(new DeleteWebUserRequest { UserId = userId },
            deadline: Deadline, cancellationToken: cancellationToken).ResponseAsync);

    public Task<ResetWebUserResponse> ResetUser(string userId, CancellationToken cancellationToken = default) =>
        Call(() => _client.ResetUserAsync(new ResetWebUserRequest { UserId = userId },
            deadline: Deadline, cancellationToken: cancellationToken).ResponseAsync);

    /// <summary>
    /// Delegates to the fuller overload with defaultRoleId set to 0 and authSource left at Local.
    /// For example, UpdateUser("u", [1, 2], 3, true) sends RoleIds 1 and 2, ForcedRoleId 3,
    /// DefaultRoleId 0 and AllowEmptyPassword true.
    /// </summary>
    public Task<UpdateWebUserResponse> UpdateUser(string userId, IEnumerable<uint> roleIds,
        uint forcedRoleId, bool allowEmptyPassword, CancellationToken cancellationToken = default) =>
        UpdateUser(userId, roleIds, forcedRoleId, 0, allowEmptyPassword,
            cancellationToken: cancellationToken);

    /// <summary>
    /// RoleIds = { roleIds } is a collection initializer on the protobuf repeated field, so it adds
    /// every supplied id to the request rather than replacing the field.
    /// </summary>
    public Task<UpdateWebUserResponse> UpdateUser(string userId, IEnumerable<uint> roleIds,
        uint forcedRoleId, uint defaultRoleId, bool allowEmptyPassword,
        WebUserAuthSource authSource = WebUserAuthSource.Local,
        CancellationToken cancellationToken = default) =>
        Call(() => _client.UpdateUserAsync(new UpdateWebUserRequest
        {
            UserId = userId, RoleIds = { roleIds }, ForcedRoleId = forcedRoleId,
            DefaultRoleId = defaultRoleId, AllowEmptyPassword = allowEmptyPassword,
            AuthSource = authSource
        }, deadline: Deadline, cancellationToken: cancellationToken).ResponseAsync);

    public Task<SetWebRolesResponse> SetRoles(IEnumerable<WebRole> roles, CancellationToken cancellationToken = default) =>
        Call(() => _client.SetRolesAsync(new SetWebRolesRequest { Roles = { roles } },
            deadline: Deadline, cancellationToken: cancellationToken).ResponseAsync);

    public Task<RemoveWebRolesResponse> RemoveRoles(IEnumerable<uint> roleIds, CancellationToken cancellationToken = default) =>
        Call(() => _client.RemoveRolesAsync(new RemoveWebRolesRequest { RoleIds = { roleIds } },
            deadline: Deadline, cancellationToken: cancellationToken).ResponseAsync);

    /// <summary>
    /// No deadline is passed here, unlike the other calls, so this RPC ends only when it completes,
    /// fails or the token is cancelled.
    /// </summary>
    public Task<CreateMonitorTokenResponse> CreateMonitorToken(string requestedBy, CancellationToken cancellationToken = default) =>
        Call(() => _client.CreateMonitorTokenAsync(new CreateMonitorTokenRequest { RequestedBy = requestedBy },
            cancellationToken: cancellationToken).ResponseAsync);

    public Task<DirectoryConfig> GetDirectoryConfig(CancellationToken cancellationToken = default) =>
        Call(() => _client.GetDirectoryConfigAsync(new Empty(), deadline: Deadline,
            cancellationToken: cancellationToken).ResponseAsync);

    public Task<SetDirectoryConfigResponse> SetDirectoryConfig(DirectoryConfig config,
        CancellationToken cancellationToken = default) =>
        Call(() => _client.SetDirectoryConfigAsync(new SetDirectoryConfigRequest { Config = config },
            deadline: Deadline, cancellationToken: cancellationToken).ResponseAsync);

    public Task<TestDirectorySignInResponse> TestDirectorySignIn(string userId, string password,
        CancellationToken cancellationToken = default) =>
        Call(() => _client.TestDirectorySignInAsync(
            new TestDirectorySignInRequest { UserId = userId, Password = password },
            deadline: Deadline, cancellationToken: cancellationToken).ResponseAsync);

    public Task<GetWebPanelSessionsResponse> GetPanelSessions(CancellationToken cancellationToken = default) =>
        Call(() => _client.GetPanelSessionsAsync(new Empty(), deadline: Deadline,
            cancellationToken: cancellationToken).ResponseAsync);

    public Task<GetPanelKeyStatesResponse> GetPanelKeyStates(string webUserId, CancellationToken cancellationToken = default) =>
        Call(() => _client.GetPanelKeyStatesAsync(new GetPanelKeyStatesRequest { WebUserId = webUserId },
            deadline: Deadline, cancellationToken: cancellationToken).ResponseAsync);

    public Task<RemoteMicKillResponse> RemoteMicKill(RemoteMicKillRequest request, CancellationToken cancellationToken = default) =>
        Call(() => _client.RemoteMicKillAsync(request, deadline: Deadline,
            cancellationToken: cancellationToken).ResponseAsync);

    /// <summary>
    /// Call takes a factory rather than a ready task so that the RPC is started inside the try
    /// block. An RpcException thrown while the call is being created is then handled the same way
    /// as one thrown from the awaited response.
    /// </summary>
    private async Task<T> Call<T>(Func<Task<T>> call)
    {
        try
        {
            return await call();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            // The bare throw keeps the original stack trace. Callers still receive the same
            // RpcException after HandleRpcException has run, unless that method throws first.
            throw;
        }
    }
}
