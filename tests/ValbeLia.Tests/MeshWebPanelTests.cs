using ValbeLia.Protos;
using ValbeLia.Services;

namespace ValbeLia.Tests;

// The rules the web panel sync and the mesh overview rest on: what WebPanelCoreReconciler sends a core,
// and how MeshStatusBuilder reads the cores' answers.
public class MeshWebPanelTests
{
    // A core's web-user service held in memory; every write is logged in order.
    private sealed class MemoryCore : IWebUserCore
    {
        public Dictionary<string, WebUser> Users { get; } = [];
        public Dictionary<uint, WebRole> Roles { get; } = [];
        public DirectoryConfig? Directory { get; set; }
        /// <summary>
        /// Each write appends "verb id" here, so tests can assert both which writes happened and
        /// their order.
        /// </summary>
        public List<string> Calls { get; } = [];
        public HashSet<string> RefuseCreate { get; } = [];

        private static Task<(WebUserActionStatus Status, string Error)> Ok() =>
            Task.FromResult((WebUserActionStatus.Success, ""));

        /// <summary>
        /// Clones are handed out, so the stored users change only through the write methods below.
        /// </summary>
        public Task<IReadOnlyList<WebUser>> GetUsers(CancellationToken cancellationToken) =>
            Task.FromResult<IReadOnlyList<WebUser>>(Users.Values.Select(u => u.Clone()).ToList());

        public Task<IReadOnlyList<WebRole>> GetRoles(CancellationToken cancellationToken) =>
            Task.FromResult<IReadOnlyList<WebRole>>(Roles.Values.Select(r => r.Clone()).ToList());

        public Task<(WebUserActionStatus Status, string Error)> CreateUser(string userId, CancellationToken cancellationToken)
        {
            Calls.Add("create " + userId);
            // The refusal text is what the reconciler must report, as "Create anna: no room".
            if (RefuseCreate.Contains(userId)) return Task.FromResult((WebUserActionStatus.Fail, "no room"));
            Users[userId] = new WebUser { UserId = userId, PasswordIsReset = true };
            return Ok();
        }

        public Task<(WebUserActionStatus Status, string Error)> DeleteUser(string userId, CancellationToken cancellationToken)
        {
            Calls.Add("delete " + userId);
            Users.Remove(userId);
            return Ok();
        }

        public Task<(WebUserActionStatus Status, string Error)> ResetUser(string userId, CancellationToken cancellationToken)
        {
            Calls.Add("reset " + userId);
            return Ok();
        }

        public Task<(WebUserActionStatus Status, string Error)> UpdateUser(DesiredWebUser user, CancellationToken cancellationToken)
        {
            Calls.Add("update " + user.UserId);
            // Throws when the user was never created, so an update without a prior create fails
            // the test.
            var u = Users[user.UserId];
            u.RoleIds.Clear();
            u.RoleIds.AddRange(user.RoleIds);
            u.ForcedRoleId = user.ForcedRoleId;
            u.AuthSource = user.AuthSource;
            return Ok();
        }

        public Task<(WebUserActionStatus Status, string Error)> SetRoles(IReadOnlyList<WebRole> roles, CancellationToken cancellationToken)
        {
            Calls.Add("roles " + string.Join(",", roles.Select(r => r.RoleId)));
            foreach (var r in roles) Roles[r.RoleId] = r.Clone();
            return Ok();
        }

        public Task<(WebUserActionStatus Status, string Error)> RemoveRoles(IReadOnlyList<uint> roleIds, CancellationToken cancellationToken)
        {
            Calls.Add("remove roles " + string.Join(",", roleIds));
            foreach (var id in roleIds) Roles.Remove(id);
            return Ok();
        }

        /// <summary>
        /// Directory stays null for a core that has no directory support; the caller receives that
        /// null.
        /// </summary>
        public Task<DirectoryConfig> GetDirectoryConfig(CancellationToken cancellationToken) => Task.FromResult(Directory!);

        public Task<(WebUserActionStatus Status, string Error)> SetDirectoryConfig(DirectoryConfig config, CancellationToken cancellationToken)
        {
            Calls.Add("directory");
            Directory = config;
            return Ok();
        }
    }

    private static DesiredWebUser User(string id, uint role, WebUserAuthSource source = WebUserAuthSource.Local) =>
        new(id, [role], 0, false, false, AuthSource: source);

    [Fact]
    public async Task ReconcileWritesRolesFirstDropsStaleLoginsAndRolesLast()
    {
        var core = new MemoryCore();
        core.Roles[9] = new WebRole { RoleId = 9, Name = "Old" };
        core.Users["gone"] = new WebUser { UserId = "gone" };

        // The core holds role 9 and user "gone", neither of them wanted; role 1 and anna are
        // wanted.
        var result = await WebPanelCoreReconciler.Reconcile(core,
            [new WebRole { RoleId = 1, Name = "Crew" }], [User("anna", 1)], CancellationToken.None);

        Assert.True(result.Ok);
        // Roles are written before the users that reference them; the stale login is deleted
        // before the stale role is removed.
        Assert.Equal(["roles 1", "create anna", "update anna", "delete gone", "remove roles 9"], core.Calls);
        var anna = Assert.Single(result.Users);
        // The result lists anna as read back, holding the one role she was given.
        Assert.Equal([1u], anna.RoleIds);
    }

    [Fact]
    public async Task UnchangedRolesAndLoginsCostNoWrite()
    {
        // The core already matches the wanted state exactly.
        var core = new MemoryCore();
        core.Roles[1] = new WebRole { RoleId = 1, Name = "Crew" };
        core.Users["anna"] = new WebUser { UserId = "anna", RoleIds = { 1 } };

        var result = await WebPanelCoreReconciler.Reconcile(core,
            [new WebRole { RoleId = 1, Name = "Crew" }], [User("anna", 1)], CancellationToken.None);

        Assert.True(result.Ok);
        Assert.Empty(core.Calls);
    }

    [Fact]
    public async Task CoreWithoutDirectorySkipsDirectoryLoginsAndSaysSo()
    {
        // A null directory makes this a core that can't take directory logins.
        var core = new MemoryCore { Directory = null };

        var result = await WebPanelCoreReconciler.Reconcile(core, [],
            [User("anna", 1), User("ldap.bob", 1, WebUserAuthSource.Directory)], CancellationToken.None,
            new DirectoryConfig { Enabled = true });

        // Asking for a directory on such a core is reported as an error, and the directory login
        // is skipped while the local one is still created.
        Assert.Contains(result.Errors, e => e.Contains("doesn't support it"));
        Assert.DoesNotContain("create ldap.bob", core.Calls);
        Assert.Contains("create anna", core.Calls);
    }

    [Fact]
    public async Task RefusedCreateIsReportedAndNotUpdated()
    {
        var core = new MemoryCore();
        core.RefuseCreate.Add("anna");

        // A core that refuses the create leaves nothing to update.
        var result = await WebPanelCoreReconciler.Reconcile(core, [], [User("anna", 1)], CancellationToken.None);

        Assert.Equal(["Create anna: no room"], result.Errors);
        Assert.DoesNotContain("update anna", core.Calls);
    }

    [Fact]
    public void MeshStatusNamesTheInstanceBehindEachRaftIdOfAFailoverGroup()
    {
        var failover = new GetFailoverStatusResponse();
        failover.Groups.Add(new FailoverGroupStatus
        {
            Group = new FailoverGroup { CoreId = 1, PrimaryInstanceId = 11, StandbyInstanceId = 12, HoldMs = 500 },
            ActiveInstanceId = 12
        });
        // Each reading pairs an instance id with its raft server id: instance 100 is raft 11,
        // instance 200 is raft 12.
        MeshCoreReading Reading(long instance, int raft, uint members, GetFailoverStatusResponse? f) =>
            new(instance, "core" + instance, true, true, null,
                new IntermeshNodeStatus { RaftServerId = raft, Members = members }, f, null, 0);

        // Only instance 100 reports the failover group, given in raft ids.
        var status = MeshStatusBuilder.Build([Reading(100, 11, 2, failover), Reading(200, 12, 2, null)]);

        Assert.Equal(2, status.Cores.Count);
        var group = Assert.Single(status.Groups);
        // Raft ids map back to instances: primary 11 becomes 100, standby 12 becomes 200, and
        // active 12 becomes 200.
        Assert.Equal(100, group.PrimaryInstanceId);
        Assert.Equal(200, group.StandbyInstanceId);
        Assert.Equal(200, group.ActiveInstanceId);
        Assert.Equal(2u, status.Members);
    }
}
